/*
 * One row of the multi-device table: the device address, remarks, identity, set and measured
 * values as display text, and status text with its brush. HandleProductInfo fills it with the same
 * string-table text, and HandleDeviceDataFrame later overwrites those values.
 */
using System.Windows.Media;

namespace BravoNia.Model
{
    public class MultiplePortModel
    {
        /// <summary>
        /// Three-digit, 1-based row number; BuildPortRow parses it to get the grid row.
        /// </summary>
        public string GridNum { get; set; }

        public bool isRead { get; set; }

        public bool isSet { get; set; }

        public string SlaveAddress { get; set; }

        public string RemarksString { get; set; }

        public string ProductModelName { get; set; }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public string Vset { get; set; }

        public string Iset { get; set; }

        public string InputVoltage { get; set; }

        public string OutputVoltage { get; set; }

        public string OutputCurrent { get; set; }

        public string OutputPower { get; set; }

        public string StatusStr { get; set; }

        public Brush StatusStrColor { get; set; }

        /// <summary>
        /// Raw 16-bit output state from bytes 37–38 of a data frame.
        /// </summary>
        public int IsOpen { get; set; }
    }
}
