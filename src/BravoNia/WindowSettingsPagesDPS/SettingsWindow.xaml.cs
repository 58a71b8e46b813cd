using System.ComponentModel;

namespace BravoNia.WindowSettingsPagesDPS
{
    /// <summary>
    /// DPS 设置窗口: the …DataText fields show the device's settings, the …DataTextW boxes take
    /// the values to write.
    /// </summary>
    public partial class SettingsWindow : System.Windows.Window
    {
        public SettingsWindow()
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
