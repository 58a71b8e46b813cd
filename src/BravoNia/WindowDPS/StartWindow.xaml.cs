using System.ComponentModel;
using System.Windows;

namespace BravoNia.WindowDPS
{
    /// <summary>
    /// 启动选择窗口: each choice is handed to the owner, which hides this window and opens the
    /// chosen one.
    /// </summary>
    public partial class StartWindow : System.Windows.Window
    {
        public delegate void ChangeRDwindow();

        public delegate void ChangeDPSwindow();

        public delegate void ChangeRKwindow();

        public delegate void ChangeDPSSoftwindow();

        public delegate void ChangeRKSoftwindow();

        public event ChangeRDwindow changeRDwindow;

        public event ChangeDPSwindow changeDPSwindow;

        public event ChangeRKwindow changeRKwindow;

        public event ChangeDPSSoftwindow changeDPSSoftwindow;

        public event ChangeRKSoftwindow changeRKSoftwindow;

        public StartWindow()
        {
            InitializeComponent();
        }

        private void OnRDClick(object sender, RoutedEventArgs e)
        {
            changeRDwindow?.Invoke();
        }

        private void OnDPSClick(object sender, RoutedEventArgs e)
        {
            changeDPSwindow?.Invoke();
        }

        private void OnDPSSoftClick(object sender, RoutedEventArgs e)
        {
            changeDPSSoftwindow?.Invoke();
        }

        private void OnRKClick(object sender, RoutedEventArgs e)
        {
            changeRKwindow?.Invoke();
        }

        private void OnRKSoftClick(object sender, RoutedEventArgs e)
        {
            changeRKSoftwindow?.Invoke();
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
