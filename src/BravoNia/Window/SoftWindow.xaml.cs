using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// 软件更新窗口
    /// </summary>
    public partial class SoftWindow : System.Windows.Window
    {
        public SoftWindow()
        {
            InitializeComponent();
            // The owners compare this text with "V" + the latest version, so it carries the same
            // prefix.
            CurrentSoftVersionText.Text = "V" + Assembly.GetExecutingAssembly().GetName().Version;
        }

        //前往下载
        private void OnToDownloadButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(DownloadAddressText.Text);
            }
            catch (Exception)
            {
            }
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
