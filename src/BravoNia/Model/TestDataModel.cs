/*
 * One step of a list test: step number, voltage, current, delay and state, as text.
 */
namespace BravoNia.Model
{
    public class TestDataModel
    {
        public string Num { get; set; }

        public string Voltage { get; set; }

        public string Current { get; set; }

        public string Delayed { get; set; }

        public string State { get; set; }
    }
}
