/*
 * One quick-set slot as text; ApplyProductModel parses Num as slot 1 to 6.
 */
namespace BravoNia.Model
{
    public class MultiQuickData
    {
        public string Num { get; set; }

        public string Voltage { get; set; }

        public string Current { get; set; }
    }
}
