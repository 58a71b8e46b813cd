using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;

namespace BravoNia.Window
{
    /// <summary>
    /// 图像处理窗口
    /// </summary>
    public partial class ImageProcessWindow : System.Windows.Window
    {
        public delegate void SelectPicture(string pathFileName);

        public event SelectPicture selectPicture;

        public ImageProcessWindow()
        {
            InitializeComponent();
        }

        //选择图片
        private void OnSelectButtonClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "*.bmp;*.jpg;*.jpeg;*.png|*.bmp;*.jpg;*.jpeg;*.png";
            // FileName is the absolute path, which the owner turns into a Uri.
            if (dialog.ShowDialog(this) == true)
            {
                selectPicture?.Invoke(dialog.FileName);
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
