/*
 * Handles the main window's scan page and decides which window appears at start-up. The step
 * buttons pass each scan text box to GetStepValue one step up or down, and the validate handlers
 * clamp the boxes through GetJudgeValue. For voltage boxes the upper limit is tightened from the
 * input-voltage box. The run handlers check the link, set pendingMode, and either switch output on
 * or call StartVoltageScan or StartCurrentScan. Those two stop pollTimer, load scanValue, scanStep
 * and the step limit from the boxes, send the first set-point frame and restart the timer.
 * Start-up reads a model file in dataFolder to pick a window, and the scroll handlers keep two
 * viewers and two sliders in step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;
using BravoNia.WindowDPS;
using BravoNia.Model;
using System.IO.Ports;
using BravoNia.WindowRK;
using StringResources;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Sends the output-enable frame to every slave address returned by GetSetSlaveAddresses.
        /// It needs both an open serial port and IsPolling; without them a "device not connected"
        /// message is shown. Any exception ends the handler with no message.
        /// </summary>
        private void EnableOutput(object sender, RoutedEventArgs e)
        {
            //扫描启动
            try
            {
                if (serialPort.IsOpen && IsPolling)
                {
                    // The list is stored in PendingSetAddresses for the multi-device operation to
                    // use. An empty list means no device has parameters set, so nothing is sent
                    // and a "no parameters set" message appears instead.
                    PendingSetAddresses = GetSetSlaveAddresses();
                    if (PendingSetAddresses.Count>0)
                    {
                        // PendingFrame is shared state and must be assigned before
                        // StartMultipleOperation is called. This frame differs from the one in
                        // DisableOutput in a single byte, and the two handlers also pass different
                        // arguments to StartMultipleOperation.
                        PendingFrame = new byte[] { 0x00, 0x06,0x00,0x12,0x00,0x01,0x00, 0x00 };
                        StartMultipleOperation(2);
                    }
                    else
                    {
                        ShowMessage("未设置任何参数","未设置任何参数");
                    }              
                }
                else
                {
                    ShowMessage("未连接设备", "未连接设备");
                }
            }
            catch (Exception)
            { 

            }
        }

        /// <summary>
        /// Mirrors EnableOutput with the disable frame. It has the same port and IsPolling check,
        /// the same messages for an empty list or a missing link, and the same silent catch.
        /// </summary>
        private void DisableOutput(object sender, RoutedEventArgs e)
        {
            try
            {
                //扫描停止
                if (serialPort.IsOpen && IsPolling)
                {
                    PendingSetAddresses = GetSetSlaveAddresses();
                    if (PendingSetAddresses.Count > 0)
                    {
                        // PendingFrame is overwritten rather than merged, so whichever of the
                        // enable and disable handlers ran last decides the frame held for the next
                        // multi-device operation.
                        PendingFrame = new byte[] {0x00, 0x06,0x00,0x12,0x00,0x00, 0x00, 0x00 };
                        StartMultipleOperation(6);
                    }
                    else
                    {
                        ShowMessage("未设置任何参数", "未设置任何参数");
                    }
                }
                else
                {
                    ShowMessage("未连接设备", "未连接设备");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes two scroll viewers and both sliders follow whichever viewer raised the event.
        /// e.OriginalSource is used rather than sender, so a source that is not a ScrollViewer
        /// makes the cast give null and is ignored.
        /// </summary>
        private void SyncScrollViewers(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
                if (scrollViewer != null)
                {
                    // Only the horizontal offset is copied to MultScrollViewer1 and only the
                    // vertical offset to MultScrollViewer2, so each viewer follows the source on
                    // one axis.
                    MultScrollViewer1.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
                    MultScrollViewer2.ScrollToVerticalOffset(scrollViewer.VerticalOffset);
                    // Offsets map linearly to slider units, where 20 units span 799 vertically and
                    // 324 horizontally. For example, a vertical offset of 399.5 gives 20 × 0.5 =
                    // 10, and a horizontal offset of 81 gives 20 × 0.25 = 5.
                    VerticalSlider.Value = 20 * (scrollViewer.VerticalOffset / 799);
                    HorizontalSlider.Value = 20 * (scrollViewer.HorizontalOffset / 324);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Moves the horizontal slider one unit and scrolls MultScrollViewer to match, using the
        /// inverse of the mapping in SyncScrollViewers. A WPF Slider keeps Value inside its Minimum
        /// and Maximum, so at either end the offset is recomputed from the unchanged value.
        /// </summary>
        private void IncreaseHorizontalScroll(object sender, RoutedEventArgs e)
        {
            try
            {
                //向左
                HorizontalSlider.Value += 1;
                // For example, a slider value of 5 gives temp 0.25 and a horizontal offset of 324
                // × 0.25 = 81.
                double temp = HorizontalSlider.Value / 20;
                MultScrollViewer.ScrollToHorizontalOffset(324 * temp);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Works like IncreaseHorizontalScroll but one unit the other way. A value already at the
        /// slider's minimum stays there, and the offset is set again from that value.
        /// </summary>
        private void DecreaseHorizontalScroll(object sender, RoutedEventArgs e)
        {
            //向右
            try
            {
                HorizontalSlider.Value -= 1;
                double temp = HorizontalSlider.Value / 20;
                MultScrollViewer.ScrollToHorizontalOffset(324 * temp);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Vertical counterpart of the horizontal step handlers. One slider unit is 799 / 20 =
        /// 39.95 offset units, so a value of 3 scrolls to 119.85.
        /// </summary>
        private void DecreaseVerticalScroll(object sender, RoutedEventArgs e)
        {
            //向上
            try
            {
                VerticalSlider.Value -= 1;
                double temp = VerticalSlider.Value / 20;
                MultScrollViewer.ScrollToVerticalOffset(799 * temp);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Steps the vertical slider up by one and scrolls to 799 × value / 20, so a value of 20
        /// gives an offset of 799.
        /// </summary>
        private void IncreaseVerticalScroll(object sender, RoutedEventArgs e)
        {
            //向下
            try
            {
                VerticalSlider.Value += 1;
                double temp = VerticalSlider.Value / 20;
                MultScrollViewer.ScrollToVerticalOffset(799 * temp);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Applies the current horizontal slider value to MultScrollViewer without adding a step,
        /// so dragging the slider moves the content directly. For example, a value of 10 scrolls to
        /// 162.
        /// </summary>
        private void ScrollHorizontalToSlider(object sender, RoutedEventArgs e)
        {
            try
            {
                double temp = HorizontalSlider.Value / 20;
                MultScrollViewer.ScrollToHorizontalOffset(324 * temp);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Vertical counterpart of ScrollHorizontalToSlider, with offset = 799 × value / 20; a
        /// value of 10 gives 399.5.
        /// </summary>
        private void ScrollVerticalToSlider(object sender, RoutedEventArgs e)
        {
            try
            {
                double temp = VerticalSlider.Value / 20;
                MultScrollViewer.ScrollToVerticalOffset(799 * temp);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Colours the slider's background while the mouse is over it. If the sender is not a
        /// Slider, slider is null, the assignment throws, and the catch makes the handler do
        /// nothing.
        /// </summary>
        private void HighlightSliderOnEnter(object sender, MouseEventArgs e)
        {
            try
            {
                Slider slider= sender as Slider;
                slider.Background = ChangeSignalLamp("#FF008FF3");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Restores the resting colour. OnSliderMouseUp sets the same colour, so both hovering and
        /// dragging end in one appearance.
        /// </summary>
        private void ResetSliderOnLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                slider.Background = ChangeSignalLamp("#FF005788");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Attached to the button press: clears AutoScrollEnabled while the slider is dragged.
        /// OnSliderMouseUp sets it again.
        /// </summary>
        private void OnSliderMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                AutoScrollEnabled = false;
                // This pressed colour is separate from the hover colour, so a drag in progress
                // looks different from a plain hover.
                slider.Background = ChangeSignalLamp("#FF006EC7");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Attached to the button release: sets AutoScrollEnabled again. The matching press
        /// handler clears it.
        /// </summary>
        private void OnSliderMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AutoScrollEnabled = true;
                Slider slider = sender as Slider;
                slider.Background = ChangeSignalLamp("#FF005788");
            }
            catch (Exception)
            {

            }
        }

        //启动与显示
        private bool ShowStartupWindow()
        {
            // Picks the first window to show from the model file in dataFolder. The text is tested
            // for model strings with Contains in a fixed order, so if it holds several, the first
            // match in the chain wins. The method returns hasModelLoaded, which only the first
            // branch sets true. The branch that opens rkWindow sets it false, and the start-window
            // paths and any exception leave its earlier value unchanged.
            try
            {
                // dataFolder is joined by plain string concatenation, so it must already end with
                // a path separator for the file to be found.
                string fileName = dataFolder + "overview.max_cfg";
                if (File.Exists(fileName))
                {
                    string temp = File.ReadAllText(fileName);
                    if (temp.Contains("IPS-3203D"))
                    {
                        // Hide runs first so the main window leaves the screen while
                        // mainWindowDps, owned by it and centred on it, takes over. Show is
                        // modeless, so CheckSoftwareUpdate runs straight after it.
                        Hide();
                        hasModelLoaded = true;
                        ModelLabel.Content = "IPS-3203D";
                        mainWindowDps.Owner = this;
                        mainWindowDps.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        mainWindowDps.Show();
                        CheckSoftwareUpdate();
                    }
                    else if (temp.Contains("IPS-3202D"))
                    {
                        // For this model and the next two, the main window itself is used: only
                        // ModelLabel changes, and hasModelLoaded is false when the method returns.
                        hasModelLoaded = false;
                        ModelLabel.Content = "IPS-3202D";
                    }
                    else if (temp.Contains("IPS-3203CAN"))
                    {
                        hasModelLoaded = false;
                        ModelLabel.Content = "IPS-3203CAN";
                    }
                    else if (temp.Contains("IPS-2204C"))
                    {
                        hasModelLoaded = false;
                        ModelLabel.Content = "IPS-2204C";
                    }
                    else if (temp.Contains("IPS-3204C"))
                    {
                        // Opens rkWindow the same modeless way as the first branch, followed by
                        // CheckSoftwareUpdate, but leaves hasModelLoaded false.
                        Hide();
                        hasModelLoaded = false;
                        ModelLabel.Content = "IPS-3204C";
                        rkWindow.Owner = this;
                        rkWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        rkWindow.Show();
                        CheckSoftwareUpdate();
                    }
                    else
                    {
                        // File text with none of the known model strings falls back to the start
                        // window. It is shown modally, so this method does not return until that
                        // window closes.
                        startWindow.Owner = this;
                        startWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        startWindow.ShowDialog();
                    }
                }
                else
                {
                    // A missing model file takes the same modal start-window path as unrecognised
                    // file content.
                    startWindow.Owner = this;
                    startWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    startWindow.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
            return hasModelLoaded;
        }

        //显示主窗口
        private void ShowMainWindow()
        {
            // A missing model file leaves the label as it is; the window is shown all the same.
            try
            {
                // isChildWindowActive is set and the start window hidden before anything else, so
                // only this window is visible once the dialog opens.
                isChildWindowActive = true;
                startWindow.Hide();
                // The test data grid is refreshed before the dialog is shown, so it holds current
                // rows when the window appears.
                RefreshTestDataGrid();
                string fileName = dataFolder + "overview.max_cfg";
                string temp = File.Exists(fileName) ? File.ReadAllText(fileName) : "";
                // These are two independent ifs rather than an else-if chain, so when the file
                // holds both strings the second assignment wins. Any other model leaves the label
                // unchanged.
                if (temp.Contains("IPS-3203CAN"))
                {
                    ModelLabel.Content = "IPS-3203CAN";
                }
                if (temp.Contains("IPS-2204C"))
                {
                    ModelLabel.Content = "IPS-2204C";
                }
                // ShowDialog blocks until the main window closes, so code after this call runs
                // only at that point.
                ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        //此窗口显示儿子窗口
        private void OpenDpsWindow()
        {
            // Hides this window and the start window and clears the start window's choice. It then
            // shows mainWindowDps modally with this window as owner, so the call blocks until that
            // window closes. Unlike ShowDpsWindow, it neither sets hasModelLoaded nor calls
            // CheckSoftwareUpdate.
            try
            {
                isChildWindowActive = true;
                Hide();
                startWindow.Hide();
                ClearStartWindowChoice();
                mainWindowDps.Owner = this;
                mainWindowDps.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mainWindowDps.ShowDialog();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs the same sequence as OpenDpsWindow for rkWindow: hide both windows, clear the start
        /// choice, then show modally owned by this window.
        /// </summary>
        private void OpenRkWindow()
        {
            try
            {
                isChildWindowActive = true;
                Hide();
                startWindow.Hide();
                ClearStartWindowChoice();
                rkWindow.Owner = this;
                rkWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                rkWindow.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        //主窗口显示儿子窗口
        private void ShowDpsWindow()
        {
            // Modeless counterpart of OpenDpsWindow. It sets hasModelLoaded, leaves the start
            // window's choice as it is, and runs CheckSoftwareUpdate as soon as Show returns.
            try
            {
                hasModelLoaded = true;
                isChildWindowActive = true;
                Hide();
                startWindow.Hide();
                mainWindowDps.Owner = this;
                mainWindowDps.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mainWindowDps.Show();
                CheckSoftwareUpdate();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same as ShowDpsWindow but for rkWindow: sets hasModelLoaded, shows modelessly, then runs
        /// CheckSoftwareUpdate.
        /// </summary>
        private void ShowRkWindow()
        {
            try
            {
                hasModelLoaded = true;
                isChildWindowActive = true;
                Hide();
                startWindow.Hide();
                rkWindow.Owner = this;
                rkWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                rkWindow.Show();
                CheckSoftwareUpdate();
            }
            catch (Exception)
            {
            }
        }

        //获取语言
        private void ApplyDpsLanguage()
        {
            // Reduces mainWindowDps.currentLang to one of four culture names before calling
            // ChangeLanguage. A value containing a name is cut down to it, so "x.en-US.y" becomes
            // "en-US", while a value with none of them is passed on unchanged. The checks run in
            // order, so a value holding two names yields the first one tested, and a null value
            // throws into the silent catch.
            try
            {
                string tempLang = mainWindowDps.currentLang;
                if (tempLang.Contains("en-US"))
                {
                    tempLang = "en-US";
                }
                else if (tempLang.Contains("zh-CN"))
                {
                    tempLang = "zh-CN";
                }
                else if (tempLang.Contains("de-DE"))
                {
                    tempLang = "de-DE";
                }
                else if (tempLang.Contains("ru-RU"))
                {
                    tempLang = "ru-RU";
                }
                ChangeLanguage(tempLang);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Performs the same reduction on rkWindow.currentLang, so the main window can take its
        /// language from either child window.
        /// </summary>
        private void ApplyRkLanguage()
        {
            try
            {
                string tempLang = rkWindow.currentLang;
                if (tempLang.Contains("en-US"))
                {
                    tempLang = "en-US";
                }
                else if (tempLang.Contains("zh-CN"))
                {
                    tempLang = "zh-CN";
                }
                else if (tempLang.Contains("de-DE"))
                {
                    tempLang = "de-DE";
                }
                else if (tempLang.Contains("ru-RU"))
                {
                    tempLang = "ru-RU";
                }
                ChangeLanguage(tempLang);
            }
            catch (Exception)
            {
            }
        }

        //扫描设置文本框
        private void IncreaseOutCurrent(object sender, RoutedEventArgs e)
        {
            // Steps the box at the caret position through GetStepValue, using the current decimals
            // and current limits with direction +1. The caret index is saved before the text is
            // replaced and set again afterwards.
            try
            {
                int len = VScanOutCurrentText.Text.Length;
                int index = VScanOutCurrentText.SelectionStart;
                string str = GetStepValue(VScanOutCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, 1, displayDigits);
                VScanOutCurrentText.Text = str;
                // If the stepped text changed length, the caret moves right one place so it keeps
                // its distance from the end. For example, going from 4 to 5 characters with the
                // caret at 1 puts it at 2.
                if (len != VScanOutCurrentText.Text.Length)
                {
                    VScanOutCurrentText.SelectionStart = index + 1;
                }
                else
                {
                    VScanOutCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decrease counterpart of IncreaseOutCurrent. When the length changes, the caret moves
        /// left one place, so 5 to 4 characters with the caret at 2 puts it at 1. With the caret at
        /// 0, setting -1 throws, and the catch ends the handler with the new text already in place.
        /// </summary>
        private void DecreaseOutCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = VScanOutCurrentText.Text.Length;
                int index = VScanOutCurrentText.SelectionStart;
                string str = GetStepValue(VScanOutCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, -1, displayDigits);
                VScanOutCurrentText.Text = str;
                if (len != VScanOutCurrentText.Text.Length)
                {
                    VScanOutCurrentText.SelectionStart = index - 1;
                }
                else
                {
                    VScanOutCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Steps the start voltage up under a capped limit. If the input-voltage box reads above 6
        /// and selectedProduct.name is not the one product exempted here, the maximum becomes input
        /// − 1.01 when that is below maxVoltageValue0. For example, an input of 12 with a maximum
        /// of 30 gives 10.99, while an input of 5 leaves 30.
        /// </summary>
        private void IncreaseStartVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                double tempMax = maxVoltageValue0;
                // An input-voltage text that does not parse throws here, before the box is
                // touched, and the catch drops the step with no message.
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (selectedProduct.name.Equals("IPS-3201N"))
                    {
                        tempMax = maxVoltageValue0;
                    }
                    else
                    {
                        if (tempMax > double.Parse(inVoltage.Text) - 1.01)
                        {
                            tempMax = double.Parse(inVoltage.Text) - 1.01;
                            if (tempMax > maxVoltageValue0)
                            {
                                tempMax = maxVoltageValue0;
                            }
                        }
                    }
                }
                int len = VScanStartVoltageText.Text.Length;
                int index = VScanStartVoltageText.SelectionStart;
                string str = GetStepValue(VScanStartVoltageText.Text, index, voltageDecimal,
                tempMax, minVoltageValue0, 1, displayDigits);
                VScanStartVoltageText.Text = str;
                if (len != VScanStartVoltageText.Text.Length)
                {
                    VScanStartVoltageText.SelectionStart = index + 1;
                }
                else
                {
                    VScanStartVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stepping down uses plain maxVoltageValue0, without the input-voltage cap applied when
        /// stepping up. VScanStartVoltageValidate applies the capped limit.
        /// </summary>
        private void DecreaseStartVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = VScanStartVoltageText.Text.Length;
                int index = VScanStartVoltageText.SelectionStart;
                string str = GetStepValue(VScanStartVoltageText.Text, index, voltageDecimal,
                maxVoltageValue0, minVoltageValue0, -1, displayDigits);
                VScanStartVoltageText.Text = str;
                if (len != VScanStartVoltageText.Text.Length)
                {
                    VScanStartVoltageText.SelectionStart = index - 1;
                }
                else
                {
                    VScanStartVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the same capped increase as IncreaseStartVoltage to the stop-voltage box,
        /// including the product exemption and the caret rule.
        /// </summary>
        private void IncreaseStopVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                double tempMax = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (selectedProduct.name.Equals("IPS-3201N"))
                    {
                        tempMax = maxVoltageValue0;
                    }
                    else
                    {
                        if (tempMax > double.Parse(inVoltage.Text) - 1.01)
                        {
                            tempMax = double.Parse(inVoltage.Text) - 1.01;
                            if (tempMax > maxVoltageValue0)
                            {
                                tempMax = maxVoltageValue0;
                            }
                        }
                    }
                }
                int len = VScanStopVoltageText.Text.Length;
                int index = VScanStopVoltageText.SelectionStart;
                string str = GetStepValue(VScanStopVoltageText.Text, index, voltageDecimal,
                tempMax, minVoltageValue0, 1, displayDigits);
                VScanStopVoltageText.Text = str;
                if (len != VScanStopVoltageText.Text.Length)
                {
                    VScanStopVoltageText.SelectionStart = index + 1;
                }
                else
                {
                    VScanStopVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decreases the stop voltage, limited only by maxVoltageValue0 and minVoltageValue0. The
        /// caret moves left when the length changes.
        /// </summary>
        private void DecreaseStopVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = VScanStopVoltageText.Text.Length;
                int index = VScanStopVoltageText.SelectionStart;
                string str = GetStepValue(VScanStopVoltageText.Text, index, voltageDecimal,
                maxVoltageValue0, minVoltageValue0, -1, displayDigits);
                VScanStopVoltageText.Text = str;
                if (len != VScanStopVoltageText.Text.Length)
                {
                    VScanStopVoltageText.SelectionStart = index - 1;
                }
                else
                {
                    VScanStopVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The voltage step-size box takes the same voltage limits and input-voltage cap as the
        /// start and stop boxes.
        /// </summary>
        private void IncreaseProgressVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                double tempMax = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (selectedProduct.name.Equals("IPS-3201N"))
                    {
                        tempMax = maxVoltageValue0;
                    }
                    else
                    {
                        if (tempMax > double.Parse(inVoltage.Text) - 1.01)
                        {
                            tempMax = double.Parse(inVoltage.Text) - 1.01;
                            if (tempMax > maxVoltageValue0)
                            {
                                tempMax = maxVoltageValue0;
                            }
                        }
                    }
                }
                int len = VScanProgressVoltageText.Text.Length;
                int index = VScanProgressVoltageText.SelectionStart;
                string str = GetStepValue(VScanProgressVoltageText.Text, index, voltageDecimal,
                tempMax, minVoltageValue0, 1, displayDigits);
                VScanProgressVoltageText.Text = str;
                if (len != VScanProgressVoltageText.Text.Length)
                {
                    VScanProgressVoltageText.SelectionStart = index + 1;
                }
                else
                {
                    VScanProgressVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decreases the step size with the plain voltage limits. Whether a step ends up positive
        /// is checked only when the scan is started.
        /// </summary>
        private void DecreaseProgressVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = VScanProgressVoltageText.Text.Length;
                int index = VScanProgressVoltageText.SelectionStart;
                string str = GetStepValue(VScanProgressVoltageText.Text, index, voltageDecimal,
                maxVoltageValue0, minVoltageValue0, -1, displayDigits);
                VScanProgressVoltageText.Text = str;
                if (len != VScanProgressVoltageText.Text.Length)
                {
                    VScanProgressVoltageText.SelectionStart = index - 1;
                }
                else
                {
                    VScanProgressVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The delay box holds whole numbers (0 decimals) from 1 to 9999. The same bounds appear in
        /// VScanDelayValidate and in the current-scan delay handlers.
        /// </summary>
        private void IncreaseVScanDelay(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = VScanDelayText.Text.Length;
                int index = VScanDelayText.SelectionStart;
                string str = GetStepValue(VScanDelayText.Text, index, 0,
                9999, 1, 1, displayDigits);
                VScanDelayText.Text = str;
                if (len != VScanDelayText.Text.Length)
                {
                    VScanDelayText.SelectionStart = index + 1;
                }
                else
                {
                    VScanDelayText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes 1 as the minimum and -1 as the direction, and the caret moves left if the text
        /// gets shorter, for example from 10 to 9.
        /// </summary>
        private void DecreaseVScanDelay(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = VScanDelayText.Text.Length;
                int index = VScanDelayText.SelectionStart;
                string str = GetStepValue(VScanDelayText.Text, index, 0,
                  9999, 1, -1, displayDigits);
                VScanDelayText.Text = str;
                if (len != VScanDelayText.Text.Length)
                {
                    VScanDelayText.SelectionStart = index - 1;
                }
                else
                {
                    VScanDelayText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps up the fixed output voltage used during a current scan, under the same
        /// input-voltage cap and product exemption as the voltage-scan boxes.
        /// </summary>
        private void IncreaseCScanOutVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                double tempMax = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (selectedProduct.name.Equals("IPS-3201N"))
                    {
                        tempMax = maxVoltageValue0;
                    }
                    else
                    {
                        if (tempMax > double.Parse(inVoltage.Text) - 1.01)
                        {
                            tempMax = double.Parse(inVoltage.Text) - 1.01;
                            if (tempMax > maxVoltageValue0)
                            {
                                tempMax = maxVoltageValue0;
                            }
                        }
                    }
                }
                int len = CScanOutVoltageText.Text.Length;
                int index = CScanOutVoltageText.SelectionStart;
                string str = GetStepValue(CScanOutVoltageText.Text, index, voltageDecimal,
                tempMax, minVoltageValue0, 1, displayDigits);
                CScanOutVoltageText.Text = str;
                if (len != CScanOutVoltageText.Text.Length)
                {
                    CScanOutVoltageText.SelectionStart = index + 1;
                }
                else
                {
                    CScanOutVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decreases the current scan's output voltage using the plain voltage limits without the
        /// cap.
        /// </summary>
        private void DecreaseCScanOutVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanOutVoltageText.Text.Length;
                int index = CScanOutVoltageText.SelectionStart;
                string str = GetStepValue(CScanOutVoltageText.Text, index, voltageDecimal,
                maxVoltageValue0, minVoltageValue0, -1, displayDigits);
                CScanOutVoltageText.Text = str;
                if (len != CScanOutVoltageText.Text.Length)
                {
                    CScanOutVoltageText.SelectionStart = index - 1;
                }
                else
                {
                    CScanOutVoltageText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The current boxes use maxCurrentValue0, minCurrentValue0 and currentDecimal. No limit is
        /// derived from the input voltage for currents.
        /// </summary>
        private void IncreaseCScanStartCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanStartCurrentText.Text.Length;
                int index = CScanStartCurrentText.SelectionStart;
                string str = GetStepValue(CScanStartCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, 1, displayDigits);
                CScanStartCurrentText.Text = str;
                if (len != CScanStartCurrentText.Text.Length)
                {
                    CScanStartCurrentText.SelectionStart = index + 1;
                }
                else
                {
                    CScanStartCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decreases the start current with the plain current limits, using the same caret rule as
        /// the other decrease handlers.
        /// </summary>
        private void DecreaseCScanStartCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanStartCurrentText.Text.Length;
                int index = CScanStartCurrentText.SelectionStart;
                string str = GetStepValue(CScanStartCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, -1, displayDigits);
                CScanStartCurrentText.Text = str;
                if (len != CScanStartCurrentText.Text.Length)
                {
                    CScanStartCurrentText.SelectionStart = index - 1;
                }
                else
                {
                    CScanStartCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Increases the stop current within the current limits. The stop value is not read when
        /// the scan starts.
        /// </summary>
        private void IncreaseCScanStopCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanStopCurrentText.Text.Length;
                int index = CScanStopCurrentText.SelectionStart;
                string str = GetStepValue(CScanStopCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, 1, displayDigits);
                CScanStopCurrentText.Text = str;
                if (len != CScanStopCurrentText.Text.Length)
                {
                    CScanStopCurrentText.SelectionStart = index + 1;
                }
                else
                {
                    CScanStopCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decreases the stop current within the same current limits.
        /// </summary>
        private void DecreaseCScanStopCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanStopCurrentText.Text.Length;
                int index = CScanStopCurrentText.SelectionStart;
                string str = GetStepValue(CScanStopCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, -1, displayDigits);
                CScanStopCurrentText.Text = str;
                if (len != CScanStopCurrentText.Text.Length)
                {
                    CScanStopCurrentText.SelectionStart = index - 1;
                }
                else
                {
                    CScanStopCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Increases the current step size. The check that the step is above zero happens in
        /// OnCurrentScanRunClicked.
        /// </summary>
        private void IncreaseCScanProgressCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanProgressCurrentText.Text.Length;
                int index = CScanProgressCurrentText.SelectionStart;
                string str = GetStepValue(CScanProgressCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, 1, displayDigits);
                CScanProgressCurrentText.Text = str;
                if (len != CScanProgressCurrentText.Text.Length)
                {
                    CScanProgressCurrentText.SelectionStart = index + 1;
                }
                else
                {
                    CScanProgressCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decreases the current step size. If it is zero or less when a scan is run, the run
        /// handler refuses to start.
        /// </summary>
        private void DecreaseCScanProgressCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanProgressCurrentText.Text.Length;
                int index = CScanProgressCurrentText.SelectionStart;
                string str = GetStepValue(CScanProgressCurrentText.Text, index, currentDecimal,
                maxCurrentValue0, minCurrentValue0, -1, displayDigits);
                CScanProgressCurrentText.Text = str;
                if (len != CScanProgressCurrentText.Text.Length)
                {
                    CScanProgressCurrentText.SelectionStart = index - 1;
                }
                else
                {
                    CScanProgressCurrentText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The current-scan delay uses the same whole-number range of 1 to 9999 as the voltage-scan
        /// delay.
        /// </summary>
        private void IncreaseCScanDelay(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanDelayText.Text.Length;
                int index = CScanDelayText.SelectionStart;
                string str = GetStepValue(CScanDelayText.Text, index, 0,
                9999, 1, 1, displayDigits);
                CScanDelayText.Text = str;
                if (len != CScanDelayText.Text.Length)
                {
                    CScanDelayText.SelectionStart = index + 1;
                }
                else
                {
                    CScanDelayText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decreases the current-scan delay with 1 as the minimum passed to GetStepValue.
        /// </summary>
        private void DecreaseCScanDelay(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = CScanDelayText.Text.Length;
                int index = CScanDelayText.SelectionStart;
                string str = GetStepValue(CScanDelayText.Text, index, 0,
                9999, 1, -1, displayDigits);
                CScanDelayText.Text = str;
                if (len != CScanDelayText.Text.Length)
                {
                    CScanDelayText.SelectionStart = index - 1;
                }
                else
                {
                    CScanDelayText.SelectionStart = index;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reformats and clamps the box through GetJudgeValue. Unlike the other validate handlers,
        /// it shows literal message text ("input box setting error" / "input error") rather than
        /// StringLookup entries.
        /// </summary>
        private void VScanOutCurrentValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                VScanOutCurrentText.Text = GetJudgeValue(VScanOutCurrentText.Text,
                    maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
            }
            catch
            {
                ShowMessage("输入框设置错误", "输入错误");
            }
        }

        /// <summary>
        /// 电压起始 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStartVoltageValidate(object sender, RoutedEventArgs e)
        {
            // Computes the capped maximum as the step handlers do, but with no product exemption,
            // so every product gets input − 1.01 when the input exceeds 6. For example, an input
            // of 8.5 gives a maximum of 7.49 when maxVoltageValue0 is higher.
            try
            {
                double maxSetValue = maxVoltageValue0;
                // A non-numeric input box throws here, and the catch shows the error message pair
                // while the box keeps its text.
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                VScanStartVoltageText.Text = GetJudgeValue(VScanStartVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电压  结束  失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStopVoltageValidate(object sender, RoutedEventArgs e)
        {
            // Clamps the stop voltage with the same capped maximum, so it cannot exceed input −
            // 1.01 when the input is above 6.
            try
            {
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                VScanStopVoltageText.Text = GetJudgeValue(VScanStopVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电压步进 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanProgressVoltageValidate(object sender, RoutedEventArgs e)
        {
            // Clamps the voltage step with the capped maximum. The rule that the step must be
            // above zero is enforced separately in OnVoltageScanRunClicked.
            try
            {
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                VScanProgressVoltageText.Text = GetJudgeValue(VScanProgressVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电压延时 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanDelayValidate(object sender, RoutedEventArgs e)
        {
            // Clamps the delay to a whole number between 1 and 9999; GetJudgeValue is given 0
            // decimals.
            try
            {
                VScanDelayText.Text = GetJudgeValue(VScanDelayText.Text, 9999.0, 1.0, 0, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        #region 电流扫描-界面变动判断
        /// <summary>
        /// 电流扫描 输出电压 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanOutVoltageValidate(object sender, RoutedEventArgs e)
        {
            // Clamps the current scan's fixed output voltage with the capped maximum, applied to
            // every product.
            try
            {
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                CScanOutVoltageText.Text = GetJudgeValue(CScanOutVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描  电流起始值 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStartCurrentValidate(object sender, RoutedEventArgs e)
        {
            // Clamps the start current to the plain current range with currentDecimal places.
            try
            {
                CScanStartCurrentText.Text = GetJudgeValue(CScanStartCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描 电流停止 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStopCurrentValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clamps the stop current to the same range as the start current.
                CScanStopCurrentText.Text = GetJudgeValue(CScanStopCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描 电流步进 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanProgressCurrentValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clamps the step to the current range; a step of zero or less is rejected later,
                // in OnCurrentScanRunClicked.
                CScanProgressCurrentText.Text = GetJudgeValue(CScanProgressCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描 电流 延时 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanDelayValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clamps the current-scan delay to whole numbers from 1 to 9999, matching the
                // voltage-scan delay.
                CScanDelayText.Text = GetJudgeValue(CScanDelayText.Text, 9999.0, 1.0, 0, displayDigits);
            }
            catch
            {
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }
        #endregion

        #region 电压扫描逻辑

        /// <summary>
        /// 启动电压扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVoltageScanRunClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A scan can start only with the port open or the Wi-Fi link up. Otherwise a message is
                // shown and nothing changes.
                if (serialPort.IsOpen || isWifiConnected)
                {
                    // A step of zero or less is refused before pendingMode or the output state
                    // changes. A non-numeric step throws, and the catch ends the click with no
                    // message.
                    if (double.Parse(VScanProgressVoltageText.Text) <= 0.0d)
                    {
                        ShowMessage(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(8584));
                        return;
                    }
                    // pendingMode is set before SetOutput so that the code run through
                    // SetOutput(true) can see which scan was requested: 1 for voltage, 2 for
                    // current.
                    pendingMode = 1;
                    // If the output is not yet running, SetOutput(true) is called instead of
                    // StartVoltageScan. Only when it is already running does the scan begin here.
                    if (!isOutputOn)
                    {
                        SetOutput(true);
                    }
                    else
                    {
                        StartVoltageScan();
                    }
                }
                else
                {
                    // Shown when neither the serial port nor the Wi-Fi link is available; nothing
                    // else changes.
                    ShowMessage(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 开始扫描
        /// </summary>
        private void StartVoltageScan()
        {
            // isPollRunning is false for the whole reset and set true only after the timer
            // restarts, so the flag never reads true while the values are half-initialised.
            isPollRunning = false;
            //先停掉定时器
            pollTimer.Stop();
            //先运用数值
            secondaryStepLimit = int.Parse(VScanDelayText.Text);
            // If VScanDelayText is not a whole number, the int.Parse just above throws with
            // pollTimer already stopped and isPollRunning false. This method has no catch of its
            // own, so the exception goes to its caller. The counter restarts at 0 for each scan.
            secondaryStepCount = 0;
            // scanValue starts at the start voltage. The stop-voltage box is not read anywhere in
            // this method.
            scanValue = double.Parse(VScanStartVoltageText.Text);
            // scanStep takes the step size from the progress box, not the stop value.
            scanStep = double.Parse(VScanProgressVoltageText.Text);
            // The first set-point frame pairs the start voltage with the fixed output current from
            // VScanOutCurrentText.
            byte[] sendBytes = BuildSetpointFrame(VScanStartVoltageText.Text, VScanOutCurrentText.Text);
            VoltageScanningLamp.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
            // These steps lock the UI into a voltage scan: run is greyed and disabled, stop is lit
            // and enabled, and the current-scan canvas is disabled so a current scan cannot be
            // started from it.
            SetControlsEnabled(false);
            VoltageScanBorder.BorderBrush = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
            VoltageScanRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
            VoltageScanRunBorder.IsEnabled = false;
            VoltageScanStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(600));
            VoltageScanStopBorder.IsEnabled = true;
            ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
            ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
            CurrentScanCanvas.IsEnabled = false;
            // The frame is sent while pollTimer is stopped, so it goes out before any tick of the
            // restarted timer.
            SendPortData(sendBytes, false, true);
            pollTimer.Start();
            isPollRunning = true;
        }


        /// <summary>
        /// 停止电压扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVoltageScanStopClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (serialPort.IsOpen || isWifiConnected)
                {
                    // Stopping needs the same open-port or Wi-Fi condition as starting.
                    SendStop();
                }
                else
                {
                    ShowMessage(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region 电流扫描逻辑


        /// <summary>
        /// 启动电流扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentScanRunClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Follows the same flow as OnVoltageScanRunClicked, with pendingMode 2 and the
                // current step box.
                if (serialPort.IsOpen || isWifiConnected)
                {
                    // A current step of zero or less is refused with the same message pair the
                    // voltage scan uses.
                    if (double.Parse(CScanProgressCurrentText.Text) <= 0.0d)
                    {
                        ShowMessage(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(8584));
                        return;
                    }
                    pendingMode = 2;
                    if (!isOutputOn)
                    {
                        SetOutput(true);
                    }
                    else
                    {
                        StartCurrentScan();
                    }
                }
                else
                {
                    ShowMessage(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 开始扫描
        /// </summary>
        private void StartCurrentScan()
        {
            // Current counterpart of StartVoltageScan with its own catch. A parse failure is
            // absorbed here and leaves pollTimer stopped and isPollRunning false, with the UI not
            // yet changed.
            try
            {
                isPollRunning = false;
                //先停掉定时器
                pollTimer.Stop();
                //先运用数值
                secondaryStepLimit = int.Parse(CScanDelayText.Text);
                secondaryStepCount = 0;
                scanValue = double.Parse(CScanStartCurrentText.Text);
                scanStep = double.Parse(CScanProgressCurrentText.Text);
                // For a current scan the voltage is fixed from CScanOutVoltageText and the start
                // current is sent, the reverse of the voltage scan's pairing.
                byte[] sendBytes = BuildSetpointFrame(CScanOutVoltageText.Text, CScanStartCurrentText.Text);
                CurrentScanningLamp.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
                SetControlsEnabled(false);
                CurrentScanBorder.BorderBrush = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
                ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
                ElectricCurrentRunBorder.IsEnabled = false;
                ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(600));
                ElectricCurrentStopBorder.IsEnabled = true;
                VoltageScanRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
                VoltageScanStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
                // Disables the voltage-scan canvas while a current scan runs, matching the lockout
                // in StartVoltageScan.
                VoltageScanCanvas.IsEnabled = false;
                SendPortData(sendBytes, false, true);
                pollTimer.Start();
                isPollRunning = true;
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 停止电流扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentScanStopClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (serialPort.IsOpen || isWifiConnected)
                {
                    // Both scans stop through the same SendStop call, under the same link
                    // condition as starting.
                    SendStop();
                }
                else
                {
                    ShowMessage(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }
        #endregion
    }
}
