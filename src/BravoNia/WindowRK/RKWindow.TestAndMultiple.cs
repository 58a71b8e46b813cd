/*
 * Runs a step-by-step test on a serial-connected supply and drives the multi-unit panel in the
 * same window. A test start checks the cycle count and step range, marks the chosen steps untested
 * and sets runState to 1. It then either switches output on or calls StartStepTest, which sends
 * the first step's voltage and current while pollTimer is stopped. Pause and resume move runState
 * between 1 or 3 and 4, switching output off and on, and export writes the whole step table to
 * XML. SetMultiMode locks the multi-unit controls and starts a scan, a reading round or scanTimer;
 * HandleMultiState and ResetSearchUi restore them, and the load methods fill the quick-set boxes
 * and the unit list from XML files under dataDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using BravoNia.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace BravoNia.WindowRK
{
    public partial class RKWindow : System.Windows.Window
    {
        /// <summary>
        /// 开始测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartTestClick(object sender, RoutedEventArgs e)
        {
            // A message is shown only when the exception text contains "PS500"; any other
            // exception ends the click with no feedback.
            try
            {
                TestDataGrid.Items.Refresh();
                if (serial.IsOpen)
                {
                    // Every row's State is cleared first, so results from an earlier run do not
                    // stay beside the rows of this run.
                    foreach (TestDataModel item in testDataItems)
                    {
                        item.State = "";
                    }
                    TestDataGrid.Items.Refresh();

                    // The three settings are run through GetJudgeValue and written back to their
                    // boxes, so the values parsed below and in StartStepTest are the normalized
                    // ones.
                    CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
                    TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
                    TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
                    // A range whose start is above its stop is rejected before any state changes;
                    // for example, start 5 and stop 3 shows the range message and leaves runState
                    // as it was.
                    if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
                    {
                        ShowMessage("RcStr4title", "RcStr4pleaseCheckSetRange4startingStep1127");
                        return;
                    }
                    // runState 1 marks a fresh run; OnPauseTestClick accepts it, and 3 is what a
                    // resumed run uses.
                    runState = 1;
                    // When output is off, this handler only calls SwitchOutput(true);
                    // StartStepTest is called from here only when output is already on.
                    if (!isOutputEnabled)
                    {
                        SwitchOutput(true);
                    }
                    else
                    {
                        StartStepTest();
                    }
                }
                else
                {
                    ShowMessage("RcStr4title", "RcStr4connPlease1127");
                }
            }
            catch (Exception ex)
            {
                if (ex.ToString().Contains("PS500"))
                {
                    ShowMessage("RcStr4title", "RcStr4readDeviceErrorMsg1127");
                    return;
                }
            }
        }
        /// <summary>
        /// Prepares a run from the text boxes. It reads the cycle count, resets the cycle display
        /// to 1, takes the first step, marks the range untested, locks the function controls and
        /// sends that step's setpoint. pollTimer is stopped for this and then restarted.
        /// </summary>
        private void StartStepTest()
        {
            try
            {
                // cycleCount is taken from the box that OnStartTestClick has already normalized.
                cycleCount = int.Parse(CycleTimesText.Text);
                NowCycleText.Text = GetJudgeValue("1", 200, 0, 0, 3);
                currentStep = int.Parse(TestStartText.Text);
                // Marking the range before any frame is sent means the rows between start and stop
                // all read untested while the first one is being set.
                MarkStepRange(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                ShowLog(this.FindResource("RcStr4testIng1127").ToString());
                // Only the stop and pause lamps stay active during the run; automatic start is
                // greyed out until something else re-enables it.
                SetFunctionControlsEnabled(false);
                AutomaticStartBorder.IsEnabled = false;
                AutomaticStartBorder.Background = ChangeSignalLamp(DisabledColor);
                TestEndBorder1.IsEnabled = true;
                TestEndBorder1.Background = ChangeSignalLamp(EnabledColor);
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp(EnabledColor);
                // The poll timer is stopped so its ticks do not run while the step row is selected
                // and its setpoint frame is sent. It is started again at the end, or in the catch
                // if a step fails.
                pollTimer.Stop();
                isPollTimerRunning = false;
                // currentStep is 1-based and the list is 0-based; starting at step 3 shows item
                // index 2. A Delayed value that is not an integer makes int.Parse throw, and the
                // catch then starts the poll timer again and tells the user.
                testDataItems[currentStep - 1].State = int.Parse(testDataItems[currentStep - 1].Delayed) + "  " + this.FindResource("RcStr4RunTestingtext1127").ToString();
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep + "", 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testDataItems[currentStep - 1]);
                // The frame is built from the current row's Voltage and Current strings, so a row
                // edited in the grid is sent as edited.
                byte[] setpointFrame = BuildSetpointFrame(testDataItems[currentStep - 1].Voltage, testDataItems[currentStep - 1].Current);
                SendPortData(setpointFrame, false, true);
                pollTimer.Start();
                isPollTimerRunning = true;
            }
            catch (Exception ex)
            {
                // The poll timer is restarted even on failure, so polling goes on after a bad step
                // value or a device error.
                pollTimer.Start();
                isPollTimerRunning = true;
                if (ex.ToString().Contains("PS500"))
                {
                    ShowMessage("RcStr4title", "RcStr4readDeviceErrorMsg1127");
                    return;
                }
                // Any failure without "PS500" in its text, such as an unparsable Delayed value, is
                // reported as an invalid number.
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Pause is accepted only while runState is 1 or 3; any other state makes the click do
        /// nothing.
        /// </summary>
        private void OnPauseTestClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (runState == 1 || runState == 3)
                {
                    // runState is set to 4 before the port check, so it stays 4 even when the
                    // closed-port message is shown instead.
                    runState = 4;
                    if (serial.IsOpen)
                    {
                        AutomaticStartBorder.IsEnabled = false;
                        TestStartPauseBorder.IsEnabled = false;
                        TestStartPauseBorder.Background = ChangeSignalLamp(DisabledColor);
                        CarryOnBorder.IsEnabled = true;
                        CarryOnBorder.Background = ChangeSignalLamp(EnabledColor);
                        // When skipStatusUpdate is set, the safety tip is not written to the log;
                        // the output and lamps still change.
                        if (!skipStatusUpdate)
                        {
                            ShowLog(this.FindResource("RcStr4safeTipBtnCurcuitTestStr1205").ToString());
                        }
                        if (isOutputEnabled == true)
                        {
                            SwitchOutput(false);
                        }
                        // Polling goes on while paused, so readings keep arriving with the output
                        // off.
                        pollTimer.Start();
                        isPollTimerRunning = true;
                    }
                    else
                    {
                        //温馨提示-串口未打开
                        ShowMessage("RcStr4title", "RcStr4connPlease1127");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Resume is accepted only from runState 4, the paused state, and moves it to 3 so that
        /// pause can be used again.
        /// </summary>
        private void OnResumeTestClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (runState == 4)
                {
                    runState = 3;
                    if (serial.IsOpen)
                    {
                        // With output off, only SwitchOutput(true) is called here;
                        // ResumePausedStep is called directly only when output is already on.
                        if (!isOutputEnabled)
                        {
                            SwitchOutput(true);
                        }
                        else
                        {
                            ResumePausedStep();
                        }
                    }
                    else
                    {
                        //温馨提示-串口未打开
                        ShowMessage("RcStr4title", "RcStr4connPlease1127");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sends the current step's setpoint again without changing currentStep or the row marks,
        /// so the run carries on at the step where it was paused. The lamps flip back to
        /// pause-enabled and resume-disabled.
        /// </summary>
        private void ResumePausedStep()
        {
            try
            {
                TestDataGrid.Items.Refresh();
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp(EnabledColor);
                CarryOnBorder.IsEnabled = false;
                CarryOnBorder.Background = ChangeSignalLamp(DisabledColor);//续行
                ShowLog(this.FindResource("RcStr4testIngSetControlValueMsg1201").ToString());
                pollTimer.Stop();
                isPollTimerRunning = false;
                TestDataGrid.Items.Refresh();
                // currentStep is 1-based, so step 4 selects and scrolls to row index 3.
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep + "", 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testDataItems[currentStep - 1]);
                byte[] setpointFrame = BuildSetpointFrame(testDataItems[currentStep - 1].Voltage, testDataItems[currentStep - 1].Current);
                SendPortData(setpointFrame, false, true);
                pollTimer.Start();
                isPollTimerRunning = true;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Exceptions from the port scan are swallowed, so a failed scan leaves the port list as it
        /// was with no message.
        /// </summary>
        private void OnScanClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ScanSerialPorts();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// start and end are 1-based and inclusive, while the loop index is 0-based; for start 2
        /// and end 4, rows 1, 2 and 3 are marked untested.
        /// </summary>
        private void MarkStepRange(int start, int end)
        {
            for (int i = start - 1; i < end; i++)
            {
                testDataItems[i].State = this.FindResource("RcStr4Untesttext1127").ToString();
            }
            TestDataGrid.Items.Refresh();
        }
        /// <summary>
        /// The export file is deleted, the directory is made if absent, and the file is created
        /// again before serialization. Any failure on the way shows the save-permission message.
        /// </summary>
        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // These paths join dataDirectory with a leading "/", unlike the load methods
                // below, which append their file names directly.
                string path = dataDirectory + "/测试";
                string filePath = dataDirectory + "/测试/自动测试数据.xml";
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The created stream is closed at once so the StreamWriter below can open the same
                // file.
                File.Create(filePath).Close();

                XmlSerializer xs = new XmlSerializer(typeof(List<TestDataModel>));
                // The writer appends, but the file was just recreated empty, so the file holds
                // exactly one serialized list.
                StreamWriter sw = new StreamWriter(filePath, true);
                xs.Serialize(sw, testDataItems);
                sw.Close();
                ShowMessage("RcStr4title", "RcStr4saveSuccess1127");

            }
            catch (Exception ex)
            {
                ShowMessage("RcStr4errorTitle", "RcStr4saveFilePermission1205");
            }
        }
        #region 界面刷新
        /// <summary>
        /// Dispatcher.Invoke at Send priority runs UpdateRowHighlight on the UI thread and blocks
        /// the caller until it returns. This lets timer or serial callbacks recolour a row; row and
        /// color are forwarded as the delegate's arguments.
        /// </summary>
        private void SetPortLabelColor(int row, string color = "#FF1BA1E2")
        {
            this.Dispatcher.Invoke(DispatcherPriority.Send, new PortLabelUpdater(UpdateRowHighlight), row, new object[] { color });
        }

        /// <summary>
        /// 更新多网格产品列表的控件信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="color"></param>
        private void UpdatePortModelAsync(Model.MultiplePortModel model, string color = "#FF1BA1E2")
        {
            // Like SetPortLabelColor, this blocks until RefreshPortValues has run on the UI thread
            // with the model and colour.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new PortModelUpdater(RefreshPortValues), model, new object[] { color });
        }
        /// <summary>
        /// 多网格控制界面按钮状态以及相关属性的设置
        /// </summary>
        /// <param name="row"></param>
        /// <param name="text"></param>
        /// <param name="textColor"></param>
        /// <param name="rowColor"></param>
        /// <param name="recolorRow"></param>
        private void SetLabelStatusAsync(int row, string text, Brush textColor, string rowColor = "#FF1BA1E2", bool recolorRow = false)
        {
            // text, textColor, rowColor and recolorRow are forwarded in that order, after row, to
            // SetLabelStatus on the UI thread.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new GridRowUpdater(SetLabelStatus), row, new object[] { text, textColor, rowColor, recolorRow });
        }
        /// <summary>
        /// 按钮状态切换刷新的公共方法
        /// </summary>
        /// <param name="clear"></param>
        private void ResetSearchUiAsync(bool clear = false)
        {
            // Blocks until ResetSearchUi has run on the UI thread; passing true also clears the
            // unit list and grid.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new SearchResetHandler(ResetSearchUi), clear);
        }
        #endregion
        #region 多网格 专属
        /// <summary>
        /// 多网格控制界面点击按钮使能状态
        /// </summary>
        /// <param name="mode"></param>
        private void SetMultiMode(int mode)
        {
            // Records the mode, sets isMultiMode and clears isReadRoundRunning, then disables the
            // setting canvases and the port, baud, search, online, open and close controls. It
            // does this before choosing what to start.
            try
            {
                multiSearchMode = mode;
                isMultiMode = true;
                isReadRoundRunning = false;
                QuickSetCanvas.IsEnabled = false;
                CustomSetCanvas.IsEnabled = false;
                FeaturesCanvas.IsEnabled = false;
                MultiplePortComBox.IsEnabled = false;
                MultipleBaudRateComBox.IsEnabled = false;
                SearchBorder.IsEnabled = false;
                MultipleOnlineBorder.IsEnabled = false;
                MultipleOpenBorder.IsEnabled = false;
                MultipleCloseBorder.IsEnabled = false;
                // Both periodic timers are stopped so the chosen operation does not overlap a
                // reading round or a status poll.
                readRoundTimer.Stop();
                portStatusTimer.Stop();
                if (scrollResetEnabled)
                {
                    MultScrollViewer.ScrollToVerticalOffset(0d);
                }
                // The mode: 0 starts a full rescan, 1 starts the reading round only
                // while online reading is on, and 2 to 6 light their own button and start scanTimer.
                // The controls disabled above are re-enabled by ResetSearchUi, or by
                // HandleMultiState(1) while online reading is on.
                switch (mode)
                {
                    case 0:
                        // Case 0 uses baudRateCombobox for the baud rate. If the port does not
                        // open, nothing below runs and the controls disabled above stay disabled.
                        if (OpenSerialPort(baudRateCombobox.Text))
                        {
                            if (scrollResetEnabled)
                            {
                                MultScrollViewer.ScrollToHorizontalOffset(0d);
                            }
                            isMultiIdle = false;
                            MultipleLoading.Visibility = Visibility.Visible;
                            // multiPortIndex restarts at 0 because LoadMultiPortData builds each
                            // GridNum from it, so a rescan numbers rows again from "001".
                            multiPortIndex = 0;
                            dataLabels = new List<Label>();
                            multiPorts.Clear();
                            ClearPortGrid();
                            multiCategories.Clear();
                            SearchBorder.Background = ChangeSignalLamp(ScanningColor);
                            scanFrame = new byte[] { 0x00, 0x03, 0X00, 0x00, 0x00, 0x01, 0x00, 0x00 };
                            // scanAddresses is filled with 1 to 32 inclusive, 32 entries, before
                            // scanTimer starts.
                            scanAddresses = new List<int>();
                            for (int i = 1; i <= 32; i++)
                            {
                                scanAddresses.Add(i);
                            }
                            scanTimer.Start();
                        }
                        break;
                    case 1:
                        if (isMultiOnline)
                        {
                            if (OpenSerialPort(baudRateCombobox.Text))
                            {
                                MultipleOnlineBorder.IsEnabled = false;
                                MultipleOnlineBorder.Background = ChangeSignalLamp(ScanningColor);
                                MultipleOnlineButton.Content = this.FindResource("RcStr4SearchingHexin1201").ToString();
                                // This path is reached only while isMultiOnline is true, so
                                // HandleMultiState takes its reading-round branch.
                                HandleMultiState(1);
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    case 2:
                        MultipleOpenBorder.Background = ChangeSignalLamp(ScanningColor);
                        scanTimer.Start();
                        break;

                    case 3:
                        MultipleSetVoltageBorder.Background = ChangeSignalLamp(ScanningColor);
                        scanTimer.Start();
                        break;

                    case 4:
                        MultipleSetCurrentBorder.Background = ChangeSignalLamp(ScanningColor);
                        scanTimer.Start();
                        break;
                    case 5://实时刷新
                        scanTimer.Start();
                        break;
                    case 6:
                        MultipleCloseBorder.Background = ChangeSignalLamp(ScanningColor);
                        scanTimer.Start();
                        break;

                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 串口 设备在线 状态处理
        /// </summary>
        /// <param name="state"></param>
        private void HandleMultiState(int state)
        {
            try
            {
                switch (state)
                {
                    case 1:
                        // With online reading off, every known unit is marked offline and the
                        // search controls are reset. The unit list itself is kept, because
                        // ResetSearchUiAsync is passed false.
                        if (!isMultiOnline)
                        {
                            ResetSearchUiAsync(false);
                            foreach (Model.MultiplePortModel port in multiPorts)
                            {
                                port.StatusStr = this.FindResource("RcStr4offLineIsMsg1201").ToString();
                                port.StatusStrColor = ChangeSignalLamp("#FF185292");
                                SetLabelStatusAsync(int.Parse(port.GridNum), port.StatusStr, port.StatusStrColor, "#FFFF8C00", false);
                            }
                            // Row 1 is recoloured with the same orange passed for each unit row
                            // above.
                            SetPortLabelColor(1, "#FFFF8C00");
                        }
                        else
                        {
                            QuickSetCanvas.IsEnabled = true;
                            CustomSetCanvas.IsEnabled = true;
                            SearchBorder.IsEnabled = true;
                            MultipleOpenBorder.IsEnabled = true;
                            MultipleCloseBorder.IsEnabled = true;
                            MultipleOnlineBorder.IsEnabled = true;
                            // The reading round restarts from the first address returned by
                            // GetReadSlaveAddresses.
                            readIndex = 0;
                            isReadRoundRunning = true;
                            // The empty list is replaced at once by GetReadSlaveAddresses' result,
                            // so readAddresses holds just those addresses when readRoundTimer
                            // starts.
                            readAddresses = new List<int>();
                            readAddresses = GetReadSlaveAddresses();
                            readRoundTimer.Start();
                        }
                        break;
                    default:
                        // Any id other than 1 only starts the search end timer.
                        searchEndTimer.Start();
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 多网格界面控件状态值重置
        /// </summary>
        private void ResetSearchUi(bool clear = false)
        {
            // Closes the port and stops all four timers before touching controls, so no tick can
            // run against the state being reset here.
            try
            {
                ClosePort();
                readRoundTimer.Stop();
                scanTimer.Stop();
                portStatusTimer.Stop();
                searchEndTimer.Stop();
                // The unit list, the grid and the categories are dropped only when clear is true;
                // otherwise the units found so far stay on screen.
                if (clear)
                {
                    multiPorts.Clear();
                    ClearPortGrid();
                    multiCategories.Clear();
                }
                MultipleOnlineBorder.IsEnabled = true;
                MultipleOnlineBorder.Background = ChangeSignalLamp(EnabledColor);
                MultipleOnlineButton.Content = this.FindResource("RcStr4searchDevice1127").ToString();//查找设备
                MultipleOpenBorder.IsEnabled = true;
                MultipleOpenBorder.Background = ChangeSignalLamp(EnabledColor);
                MultipleCloseBorder.IsEnabled = true;
                MultipleCloseBorder.Background = ChangeSignalLamp(EnabledColor);
                MultipleBaudRateComBox.IsEnabled = true;
                MultiplePortComBox.IsEnabled = true;
                QuickSetCanvas.IsEnabled = true;
                CustomSetCanvas.IsEnabled = true;
                FeaturesCanvas.IsEnabled = true;
                // The online, idle and read-round flags go back to off, idle and not running. Any
                // later SetMultiMode(1) then does nothing until online reading is turned on again.
                isMultiOnline = false;
                isMultiIdle = true;
                isReadRoundRunning = false;
                // -1 matches none of the modes 0 to 6 that SetMultiMode handles.
                multiSearchMode = -1;
                scanAddresses = new List<int>();
                // scanFrame becomes 64 zero bytes; a rescan through SetMultiMode(0) builds its own
                // 8-byte frame.
                scanFrame = new byte[64];
                readIndex = 0;
                readAddresses = new List<int>();
                scanAddressIndex = 0;
                multiPortIds = new List<int>();
                MultipleLoading.Visibility = Visibility.Hidden;
                SearchBorder.IsEnabled = true;
                SearchBorder.Background = ChangeSignalLamp(EnabledColor);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 读取多网格产品快速设置电压电流组xml文件数据
        /// </summary>
        private void LoadQuickSetData()
        {
            // The list is replaced before the try, so a failed read leaves it empty or holding
            // only the entries read before the failure.
            quickDataItems = new List<MultiQuickData>();
            string path = dataDirectory + "MultiQuickSetting.xml";
            try
            {
                // With no file, six defaults numbered 1 to 6 are built; nothing is written to disk
                // here.
                if (!System.IO.File.Exists(path))
                {
                    for (int w = 0; w < 6; w++)
                    {
                        // Each default current comes from GetJudgeValue applied to
                        // maxCurrentValue0 with the channel's current limits and digit settings.
                        string current = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);

                        MultiQuickData data = new MultiQuickData();
                        data.Num = (w + 1).ToString();
                        // The default voltage is 1.5 written with the current decimal separator,
                        // for example "1,5" where the separator is a comma.
                        data.Voltage = "1" + decimalSeparator + "5";
                        data.Current = current;
                        quickDataItems.Add(data);
                    }
                }
                else
                {
                    XElement root = XElement.Load(path);

                    // Each quickSetData element must have num, voltage and current children. A
                    // missing child makes Element return null, so reading .Value throws and the
                    // catch keeps only the entries read so far.
                    var items = from element in root.Elements("quickSetData")
                                select element;
                    foreach (var item in items)
                    {
                        MultiQuickData data = new MultiQuickData();
                        data.Num = item.Element("num").Value;
                        data.Voltage = item.Element("voltage").Value;
                        data.Current = item.Element("current").Value;
                        quickDataItems.Add(data);
                    }
                }
            }
            catch (Exception ec)
            {

            }
        }
        /// <summary>
        /// 多网格界面
        /// 产品数据加载
        /// </summary>
        private void LoadMultiPortData()
        {
            try
            {
                // Quick-set data is loaded only while the list is empty, so later calls keep what
                // is already in the text boxes.
                if (quickDataItems.Count == 0)
                {
                    LoadQuickSetData();
                    List<TextBox> textBoxes = FindVisualChild<TextBox>(MultiQuickCanvas);
                    TextBox[] voltageBoxes = textBoxes.Where(PropertyUtils.VoltageTextBoxWhere).ToArray();
                    TextBox[] currentBoxes = textBoxes.Where(PropertyUtils.CurrentTextBoxWhere).ToArray();
                    // The boxes are filled only when exactly six entries exist. Each entry's Num
                    // picks its box, so Num "3" fills voltageBoxes[2] and currentBoxes[2], and a
                    // repeated Num lets the later entry win.
                    if (quickDataItems.Count == 6)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            // A Num that is not an integer throws to the outer catch, which also
                            // skips loading the unit list below.
                            int num = int.Parse(quickDataItems[i].Num);
                            if (num >= 1 && num <= 6)
                            {

                                voltageBoxes[num - 1].Text = quickDataItems[i].Voltage;
                                currentBoxes[num - 1].Text = quickDataItems[i].Current;
                            }
                        }
                    }

                }
                // The unit file is read only when no units are held, so a list from an earlier
                // load or scan is kept.
                if (multiPorts.Count == 0)
                {
                    multiPorts = new List<Model.MultiplePortModel>();
                    try
                    {
                        if (System.IO.File.Exists(dataDirectory + "MultiProDataController.xml"))
                        {
                            if (scrollResetEnabled)
                            {
                                MultScrollViewer.ScrollToVerticalOffset(0d);
                            }
                            XElement root = XElement.Load(dataDirectory + "MultiProDataController.xml");
                            var items = from element in root.Elements("dataGridData")
                                        select element;
                            foreach (var item in items)
                            {
                                Model.MultiplePortModel port = new Model.MultiplePortModel();
                                // multiPortIndex is not reset here, so numbering continues from
                                // its current value; an index of 4 gives GridNum "005".
                                port.GridNum = (multiPortIndex + 1).ToString().PadLeft(3, '0');
                                port.isRead = ParseBoolText(item.Element("isReadSetting").Value);
                                port.isSet = ParseBoolText(item.Element("isSetSetting").Value);
                                port.SlaveAddress = item.Element("slaveAddress").Value;
                                port.RemarksString = item.Element("remarks").Value;
                                // Every set, measured and identity field starts from the same
                                // strArrays[48] entry until the unit reports real values.
                                port.Vset = strArrays[48];
                                port.Iset = strArrays[48];
                                port.OutputVoltage = strArrays[48];
                                port.OutputCurrent = strArrays[48];
                                port.OutputPower = strArrays[48];
                                port.InputVoltage = strArrays[48];
                                port.StatusStr = this.FindResource("RcStr4offLineIsMsg1201").ToString();
                                port.StatusStrColor = ChangeSignalLamp("#FF185292");
                                port.SerialNumber = strArrays[48];
                                port.FirmwareVersion = strArrays[48];
                                port.ProductModelName = item.Element("product").Value;
                                port.IsOpen = -1;
                                multiPorts.Add(port);
                                // Each unit is added to the grid as soon as it is built, so a
                                // failure part-way through the file leaves the earlier rows both
                                // shown and in multiPorts.
                                ShowMultipleData(port);
                                multiPortIndex++;
                            }
                        }
                    }
                    catch (Exception es)
                    {

                    }
                }
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Only the exact text "False" gives false; any other text, including lowercase "false",
        /// gives true.
        /// </summary>
        private bool ParseBoolText(string text)
        {
            bool value = true;
            if (text == "True")
            {
                value = true;
            }
            else if (text == "False")
            {
                value = false;
            }
            return value;
        }
        #endregion
    }
}
