/*
 * Counts devices per product type; HandleProductInfo raises Num for each device found.
 */
namespace BravoNia.Model
{
    public class MultiProductCategory
    {
        public string ProductType { get; set; }

        public int Num { get; set; }
    }
}
