using System.ComponentModel;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// 写入确认窗口
    /// </summary>
    public partial class CheckWindow : System.Windows.Window
    {
        public delegate void WriteSure();

        public event WriteSure writeSure;

        public CheckWindow()
        {
            InitializeComponent();
        }

        private void OnSureButtonClick(object sender, RoutedEventArgs e)
        {
            Hide();
            writeSure?.Invoke();
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
