using System.ComponentModel;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// 固件升级窗口
    /// </summary>
    public partial class FirmWareWindow : System.Windows.Window
    {
        public delegate void StartFirmwareUpdate();

        public delegate void ChangeButtonStyle();

        public event StartFirmwareUpdate startFirmwareUpdate;

        // Raised whenever the window is left, so the owner can reset its upgrade button.
        public event ChangeButtonStyle changeButtonStyle;

        public FirmWareWindow()
        {
            InitializeComponent();
        }

        //立即升级
        private void OnNowButtonClick(object sender, RoutedEventArgs e)
        {
            startFirmwareUpdate?.Invoke();
        }

        private void OnExitButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // The window has no title bar, so it is left only through the buttons the owner disables
        // during an upgrade. It is created once and shown again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            changeButtonStyle?.Invoke();
        }
    }
}
