namespace BravoNia.Document
{
    public static class MyDocument
    {
        // Update server: WebUrlPath + "?Model=" + code + FirmWarePath + code + ".json" for firmware,
        // WebUrlPath + SoftwarePath + SoftWareName for the software.
        public const string WebUrlPath = "http://updates.example/upLoadFile/versionCfg/softwareVersion/";

        public const string FirmWarePath = "&File=RPS002/";

        public const string SoftwarePath = "RPS001/";

        public const string SoftWareName = "latestSoftVersion.json";

        // The test table that the export writes with XmlSerializer (MainWindow.TestRun.cs) and MainWindow.Toolbar.cs reads back.
        public const string DataXmlName = @"测试数据/测试数据.xml";

        // Decimal digits of a default current value.
        public const string currentUint = "000";

        public static readonly TestDataElements TestData = new TestDataElements();

        public class TestDataElements
        {
            public readonly string TestData = "TestDataModel";

            public readonly string Num = "Num";

            public readonly string SetVoltage = "Voltage";

            public readonly string SetCurrent = "Current";

            public readonly string SetDelayed = "Delayed";
        }
    }
}
