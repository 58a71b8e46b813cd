using System.ComponentModel;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// 信息提示窗口
    /// </summary>
    public partial class InformationWindow : System.Windows.Window
    {
        public delegate void SetSure();

        // setSure answers the message with OK; ExitInfo tells that it was dismissed.
        public event SetSure setSure;

        public event SetSure ExitInfo;

        public InformationWindow()
        {
            InitializeComponent();
        }

        private void OnSureButtonClick(object sender, RoutedEventArgs e)
        {
            Hide();
            setSure?.Invoke();
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            ExitInfo?.Invoke();
        }
    }
}
