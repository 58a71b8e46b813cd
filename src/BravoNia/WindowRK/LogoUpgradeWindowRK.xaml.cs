using System.ComponentModel;
using System.Windows;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// 开机图片升级窗口
    /// </summary>
    public partial class LogoUpgradeWindowRK : System.Windows.Window
    {
        public delegate void OpenInfoWindow(string titleKey, string textKey);

        public delegate void LogoUpdate();

        public delegate void OpenImageProcessWindow();

        public delegate void ChangeButtonStyle();

        public event OpenInfoWindow openInfoWindow;

        public event LogoUpdate logoUpdate;

        public event OpenImageProcessWindow openImageProcessWindow;

        // Raised whenever the window is left, so the owner can reset its upgrade button.
        public event ChangeButtonStyle changeButtonStyle;

        public LogoUpgradeWindowRK()
        {
            InitializeComponent();
        }

        // The picture is chosen in the image process window, whose selectPicture the owner puts
        // into SelectFileName and imageImage.
        private void OnImageProcessingButtonClick(object sender, RoutedEventArgs e)
        {
            openImageProcessWindow?.Invoke();
        }

        //导入图片
        private void OnLogoImportButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectFileName.Text == "")
            {
                openInfoWindow?.Invoke("windowNoticeID", "ChooseTheRightLogoUpgradeFile");
            }
            else
            {
                logoUpdate?.Invoke();
            }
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
