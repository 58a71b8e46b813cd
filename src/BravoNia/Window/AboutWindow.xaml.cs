using System.ComponentModel;

namespace BravoNia.Window
{
    /// <summary>
    /// 版本信息窗口
    /// </summary>
    public partial class AboutWindow : System.Windows.Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
