/*
 * Describes one supported product: its identifiers, the decimal places for voltage, current and
 * power, the number of digits shown, and its voltage and current limits; ApplyProductModel copies
 * these into the window.
 */
namespace BravoNia.Model
{
    public class ProductModel
    {
        public string name { get; set; }

        public string displayValue { get; set; }

        public string productType { get; set; }

        public string productValue { get; set; }

        public int voltageDecimal { get; set; }

        public int currentDecimal { get; set; }

        public int powerDecimal { get; set; }

        /// <summary>
        /// Total digits shown; the decimal separator goes before the last voltageDecimal or
        /// currentDecimal of them.
        /// </summary>
        public int significantDigits { get; set; }

        public double maxVoltageValue { get; set; }

        public double minVoltageValue { get; set; }

        public double maxCurrentValue { get; set; }

        public double minCurrentValue { get; set; }
    }
}
