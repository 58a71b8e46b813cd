using System.ComponentModel;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// 端口占用提示窗口: asks whether to end the process that holds the device.
    /// </summary>
    public partial class PortInfoWindow : System.Windows.Window
    {
        public delegate void YesCloseProcess();

        public delegate void NoCloseProcess();

        public event YesCloseProcess yesCloseProcess;

        public event NoCloseProcess noCloseProcess;

        public PortInfoWindow()
        {
            InitializeComponent();
        }

        private void OnYesButtonClick(object sender, RoutedEventArgs e)
        {
            Hide();
            yesCloseProcess?.Invoke();
        }

        private void OnNoButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        // Closing it without an answer counts as No.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            noCloseProcess?.Invoke();
        }
    }
}
