using System.ComponentModel;
using System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// 界面语言窗口
    /// </summary>
    public partial class LanguageWindow : System.Windows.Window
    {
        public delegate void ChangeWindowLanguage();

        public event ChangeWindowLanguage changeWindowLanguage;

        public LanguageWindow()
        {
            InitializeComponent();
        }

        // Click, not Checked: the owners tick the current language in code before showing the
        // window, and that must not switch the language.
        private void OnLanguageClick(object sender, RoutedEventArgs e)
        {
            changeWindowLanguage?.Invoke();
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
