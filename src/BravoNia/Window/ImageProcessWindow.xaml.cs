/*
 * Lets the user load a bitmap, JPEG or PNG and shows it twice. Quarter turns and mirror flips
 * apply to the second copy only. That copy is saved in the format picked in the save dialog. After
 * a successful save, the selectPicture event hands the saved path to any listener. Load and save
 * errors are swallowed, and the pictures shown stay as they were.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace BravoNia.Window
{
    /// <summary>
    /// 图像处理窗口
    /// </summary>
    public partial class ImageProcessWindow : System.Windows.Window
    {
        /// <summary>
        /// Subscribers get only the full path of a file that was just written.
        /// </summary>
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
            try
            {
                if (dialog.ShowDialog(this) == true)
                {
                    // Any failure, such as an unreadable file, is caught below, and both images
                    // keep what they showed before.
                    BitmapImage picture = new BitmapImage(new Uri(dialog.FileName));
                    OriginalImage.Source = picture;
                    // Both controls start with the same bitmap. Transforms replace only
                    // ProcessedImage.Source, so OriginalImage keeps the untouched picture.
                    ProcessedImage.Source = picture;
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnSpinButtonClick(object sender, RoutedEventArgs e)
        {
            // Each click turns the current processed picture another 90 degrees, so four clicks
            // bring back the first orientation.
            TransformProcessedImage(new RotateTransform(90));
        }

        private void OnFlipVertiallyButtonClick(object sender, RoutedEventArgs e)
        {
            TransformProcessedImage(new ScaleTransform(1, -1));
        }

        private void OnHorizontalFlipButtonClick(object sender, RoutedEventArgs e)
        {
            TransformProcessedImage(new ScaleTransform(-1, 1));
        }

        // Turns or mirrors the processed picture, once one is selected.
        private void TransformProcessedImage(Transform transform)
        {
            if (ProcessedImage.Source != null)
            {
                // Wraps the current source, so transforms stack: a turn followed by a flip acts on
                // the already turned picture.
                ProcessedImage.Source = new TransformedBitmap((BitmapSource)ProcessedImage.Source, transform);
            }
        }

        // Writes the processed picture in the type chosen in the dialog and hands the file on.
        private void OnSaveImageButtonClick(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "*.bmp|*.bmp|*.jpg|*.jpg|*.png|*.png";
            try
            {
                if (ProcessedImage.Source != null && dialog.ShowDialog(this) == true)
                {
                    BitmapEncoder[] encoders = { new BmpBitmapEncoder(), new JpegBitmapEncoder(), new PngBitmapEncoder() };
                    // FilterIndex is 1-based and the filter lists BMP, JPEG and PNG in that order,
                    // so index 2 picks encoders[1], the JPEG encoder. The file name's extension is
                    // not checked.
                    BitmapEncoder encoder = encoders[dialog.FilterIndex - 1];
                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)ProcessedImage.Source));
                    // File.Create replaces any existing file of that name.
                    using (FileStream stream = File.Create(dialog.FileName))
                    {
                        encoder.Save(stream);
                    }
                    // FileName is the absolute path, which the owner turns into a Uri.
                    selectPicture?.Invoke(dialog.FileName);
                }
            }
            catch (Exception)
            {
            }
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            // The window object and its pictures persist, so a reopened window still shows the
            // last images.
            e.Cancel = true;
            Hide();
        }
    }
}
