/*
 * One recorded sample row: a sequence number plus time, output voltage, current, Ah and Wh, all
 * kept as text.
 */
namespace BravoNia.Model
{
    public class ExcelDataModel
    {
        public int ReadNum { get; set; }

        public string ReadTime { get; set; }

        public string OutVoltage { get; set; }

        public string OutCurrent { get; set; }

        public string OutAh { get; set; }

        public string OutWh { get; set; }
    }
}
