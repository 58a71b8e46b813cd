using System.ComponentModel;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// Wi-Fi 配网窗口
    /// </summary>
    public partial class WifiNetWorkWindow : System.Windows.Window
    {
        public delegate void SendLocalIp();

        public delegate void SendWifiMsg();

        public delegate void UnConfigure();

        public event SendLocalIp sendLocalIp;

        // The owner reads the network name and password from WifiNameText and WifiPasswordText.
        public event SendWifiMsg sendWifiMsg;

        public event UnConfigure unConfigure;

        public WifiNetWorkWindow()
        {
            InitializeComponent();
        }

        private void OnSendLocalIpClick(object sender, RoutedEventArgs e)
        {
            sendLocalIp?.Invoke();
        }

        private void OnSendWifiMsgClick(object sender, RoutedEventArgs e)
        {
            sendWifiMsg?.Invoke();
        }

        //初始化
        private void OnUnConfigureClick(object sender, RoutedEventArgs e)
        {
            unConfigure?.Invoke();
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
