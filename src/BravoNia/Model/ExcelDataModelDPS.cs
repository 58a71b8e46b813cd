/*
 * The same sample row without Ah and Wh: a sequence number plus time, output voltage and current
 * as text.
 */
namespace BravoNia.Model
{
    public class ExcelDataModelDPS
    {
        public int ReadNum { get; set; }

        public string ReadTime { get; set; }

        public string OutVoltage { get; set; }

        public string OutCurrent { get; set; }
    }
}
