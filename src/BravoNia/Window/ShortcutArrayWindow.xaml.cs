using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace BravoNia.Window
{
    /// <summary>
    /// 快捷组数据窗口: the …Text fields show the group as the device holds it, the …DataTextW
    /// boxes take the values to write.
    /// </summary>
    public partial class ShortcutArrayWindow : System.Windows.Window
    {
        public delegate void SetGroupIoutRange();

        public delegate void SetQuickdData();

        public delegate void ExitQuickdData();

        public delegate void SureWriteData();

        public delegate void GetShortJudgeValue();

        public delegate void DataValueEntered();

        public event SetGroupIoutRange setGroupIoutRange;

        public event SetQuickdData setQuickdData;

        public event ExitQuickdData exitQuickdData;

        public event SureWriteData sureWriteData;

        public event GetShortJudgeValue getShortJudgeValue;

        public event DataValueEntered dataValueEntered;

        public ShortcutArrayWindow()
        {
            InitializeComponent();
        }

        //电流档位切换
        private void OnGroupIoutRangeButtonClick(object sender, RoutedEventArgs e)
        {
            setGroupIoutRange?.Invoke();
        }

        //调用该组数据
        private void OnSureButtonClick(object sender, RoutedEventArgs e)
        {
            setQuickdData?.Invoke();
        }

        //写入该组数据
        private void OnSureWriteButtonClick(object sender, RoutedEventArgs e)
        {
            sureWriteData?.Invoke();
        }

        // A value is checked against the model's limits once its box is left.
        private void OnDataTextLostFocus(object sender, RoutedEventArgs e)
        {
            getShortJudgeValue?.Invoke();
        }

        private void OnDataTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                dataValueEntered?.Invoke();
            }
        }

        // The owner creates this window once and shows it again later, so closing only hides it.
        // Leaving it ends the group dialog, so the owner can resume polling.
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            exitQuickdData?.Invoke();
        }
    }
}
