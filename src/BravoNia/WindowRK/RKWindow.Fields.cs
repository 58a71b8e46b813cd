using System.Linq;
using System.Windows.Media;
using BravoNia.Model;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// Fields, delegates and events that the RK files use and RKWindow.xaml.cs does not declare.
    /// </summary>
    public partial class RKWindow
    {
        public delegate void ChangLanguage();
        public delegate void Changewindowrd();
        public delegate void Changewindowdps();
        private delegate void FrameHandler(byte[] data);
        private delegate void PortLabelUpdater(int row, string color);
        private delegate void PortModelUpdater(MultiplePortModel model, string color);
        private delegate void GridRowUpdater(int row, string text, Brush textColor, string rowColor, bool recolorRow);
        private delegate void SearchResetHandler(bool clear);

        public event ChangLanguage changLanguage;
        public event ChangLanguage showLanguagePage;
        public event Changewindowrd changewindowrd;
        public event Changewindowdps changewindowdps;

        private const string ScanningColor = "#FFFF8C00";
        private const string EnabledColor = "#FF32b3de";
        private const string DisabledColor = "#FF185292";
        private const string NoDeviceId = "";

        private string connectedDeviceId = "";
        private string currentFirmwareVersion = "";
        private string productCode = "";
        private string logoFilePath = "";
        // Stand-in for the hidden string array that the protected build decrypts at run time (the text of the empty
        // multi-port cells). It is left undecoded on purpose, as stubs/StringResources.cs is: each item holds its
        // index's digits. No value is looked up or guessed here.
        private string[] strArrays = Enumerable.Range(0, 49).Select(i => i.ToString()).ToArray();
    }
}
