/*
 * Drives the single-channel step test and the multi-port panel of the main window. The step test
 * moves through nowStatus. OnStartClick validates the cycle count and step range and sets 1, then
 * either SetOutput(true) or StartTestRun sends the first step's set-point. OnPauseClick sets 4,
 * OnCarryOnClick sets 3, and ResumeTest resends the current step, with currentStep as the 1-based
 * index into testData that these methods share. The multi-port half disables the panel, records
 * NowMultiStatus and hands work to commandTimer, onlineTimer or retryTimer; ResetMultipleState
 * stops the four multi-port timers and restores controls and fields, and the Dispatcher wrappers
 * let other threads run grid and status updates on the UI thread.
 */
using BravoNia.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        //启动测试================================================
        private void OnStartClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TestDataGrid.Items.Refresh();
                // Starting needs either an open ComPort or demo mode; otherwise only the
                // Tips-content20 message is shown and no test state changes.
                if (ComPort.IsOpen || isDemoMode)
                {
                    foreach (TestDataModel testDataRow in testData)
                    {
                        // Every row's State is cleared before validation, so a start refused below
                        // still leaves the grid without its previous results.
                        testDataRow.State = "";
                    }
                    TestDataGrid.Items.Refresh();
                    // The cycle count and both step numbers are normalised through GetJudgeValue
                    // and written back to their text boxes before being parsed, with 999 as the
                    // cycle argument and 200 for the steps.
                    CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
                    TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
                    TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
                    // A start after the stop is refused: start 5 with stop 3 shows Tips-content67
                    // and returns before nowStatus is set, so no run begins.
                    if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
                    {
                        ShowMsgBox("Tips-title1", "Tips-content67");
                        return;
                    }
                    // nowStatus 1 marks a running test; OnPauseClick accepts it along with 3.
                    nowStatus = 1;
                    // When isOutputOn is not set, starting goes through
                    // SetOutput(true) rather than calling StartTestRun directly.
                    if (!isOutputOn)
                    {
                        SetOutput(true);
                    }
                    else
                    {
                        StartTestRun();
                    }
                }
                else
                {
                    ShowMsgBox("Tips-title1", "Tips-content20");
                }
            }
            catch (Exception ex)
            {
                // Only an exception whose text contains "Msg1" produces a message box; any other
                // exception ends the click with no visible result.
                if (ex.ToString().Contains("Msg1"))
                {
                    ShowMsgBox("Tips-title1", "Msg2");
                    return;
                }
            }
        }

        /// <summary>
        /// Begins the sequence at the start step. currentStep is 1-based, so row index is
        /// currentStep - 1; a start of 3 sends row index 2.
        /// </summary>
        private void StartTestRun()
        {
            try
            {
                // Relies on the text boxes already holding integers, as OnStartClick leaves them;
                // a non-integer makes int.Parse throw into the catch below.
                remainingCycles = int.Parse(CycleTimesText.Text);
                // The cycle display restarts at "0" for each new run.
                NowCycleText.Text = GetJudgeValue("0", 200, 0, 0, 3);
                currentStep = int.Parse(TestStartText.Text);
                // Rows from the start step to the stop step, both inclusive, show as waiting; rows
                // outside the range keep the empty State set by OnStartClick.
                MarkStepsWaiting(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                // IsWifiOver picks which status area shows the text; pausing and continuing make
                // the same choice.
                if (IsWifiOver)
                {
                    ShowWifiStatusMessage(this.FindResource("TestStatus_Working").ToString());
                }
                else
                {
                    ShowStatusMessage(this.FindResource("TestStatus_Working").ToString());
                }
                // Grey (#FF828282) goes with a disabled border and blue (#FF1BA1E2) with an
                // enabled one: during a run automatic start is off while end and pause are on.
                SetControlsEnabled(false);
                AutomaticStartBorder.IsEnabled = false;
                AutomaticStartBorder.Background = ChangeSignalLamp("#FF828282");
                TestEndBorder1.IsEnabled = true;
                TestEndBorder1.Background = ChangeSignalLamp("#FF1BA1E2");
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                // pollTimer is halted and isPollRunning cleared before the step is sent, and both
                // are restored after SendPortData, so the flag follows the timer.
                pollTimer.Stop();
                isPollRunning = false;
                // Delayed must parse as an integer, or the exception ends the start here, after
                // the buttons have already been switched; the catch starts the timer again.
                testData[currentStep - 1].State = int.Parse(testData[currentStep - 1].Delayed) + this.FindResource("TestDataState_DelayTime").ToString();
                TestDataGrid.Items.Refresh();
                // Selecting and scrolling to row currentStep - 1 keeps the active step in view;
                // start 3 selects index 2.
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testData[currentStep - 1]);
                // The set-point frame is built from the current row's Voltage and Current and sent
                // with the flags false, true.
                byte[] bytes = BuildSetPointFrame(testData[currentStep - 1].Voltage, testData[currentStep - 1].Current);
                SendPortData(bytes, false, true);
                pollTimer.Start();
                isPollRunning = true;
            }
            catch (Exception ex)
            {
                pollTimer.Start();
                isPollRunning = true;
                ShowMsgBox("Tips-title1", "Msg2");
            }
        }

        //暂停========================================================
        private void OnPauseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pause applies only while running (nowStatus 1) or resumed (3); in any other
                // state the click does nothing.
                if (nowStatus == 1 || nowStatus == 3)
                {
                    // nowStatus becomes 4 before the port check, so it changes even when the port
                    // is closed and Tips-content20 is shown.
                    nowStatus = 4;
                    if (ComPort.IsOpen || isDemoMode)
                    {
                        // Pause and automatic start are disabled and carry-on is enabled as the
                        // way to resume; the end border keeps the state StartTestRun gave it.
                        AutomaticStartBorder.IsEnabled = false;
                        TestStartPauseBorder.IsEnabled = false;
                        TestStartPauseBorder.Background = ChangeSignalLamp("#FF828282");
                        CarryOnBorder.IsEnabled = true;
                        CarryOnBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                        if (IsWifiOver)
                        {
                            ShowWifiStatusMessage(this.FindResource("TestStatus_Pausing").ToString());
                        }
                        else
                        {
                            ShowStatusMessage(this.FindResource("TestStatus_Pausing").ToString());
                        }
                        // Only with isOutputOn set does SetOutput(false) run.
                        if (isOutputOn)
                        {
                            SetOutput(false);
                        }
                        // pollTimer is started after the pause, so polling carries on while the
                        // run is held.
                        pollTimer.Start();
                        isPollRunning = true;
                    }
                    else
                    {
                        ShowMsgBox("Tips-title1", "Tips-content20");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        //继续========================================================
        private void OnCarryOnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resume is accepted only from the paused state 4; nowStatus becomes 3, which
                // OnPauseClick accepts again.
                if (nowStatus == 4)
                {
                    nowStatus = 3;
                    if (ComPort.IsOpen || isDemoMode)
                    {
                        // As on start, with isOutputOn clear the output is switched on through
                        // SetOutput(true) rather than resuming directly here.
                        if (!isOutputOn)
                        {
                            SetOutput(true);
                        }
                        else
                        {
                            // Resumes with isOutputOn already set; the current step is sent
                            // again.
                            ResumeTest();
                        }
                    }
                    else
                    {
                        ShowMsgBox("Tips-title1", "Tips-content20");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        //继续测量
        private void ResumeTest()
        {
            try
            {
                TestDataGrid.Items.Refresh();
                // The buttons go back to the running layout: pause enabled, carry-on disabled.
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                CarryOnBorder.IsEnabled = false;
                CarryOnBorder.Background = ChangeSignalLamp("#FF828282");
                if (IsWifiOver)
                {
                    ShowWifiStatusMessage(this.FindResource("TestStatus_Continuous").ToString());
                }
                else
                {
                    ShowStatusMessage(this.FindResource("TestStatus_Continuous").ToString());
                }
                // The same stop, send and restart pattern as StartTestRun, but without marking
                // rows, touching the cycle count or writing the row's State.
                pollTimer.Stop();
                isPollRunning = false;
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testData[currentStep - 1]);
                byte[] bytes = BuildSetPointFrame(testData[currentStep - 1].Voltage, testData[currentStep - 1].Current);
                SendPortData(bytes, false, true);
                pollTimer.Start();
                isPollRunning = true;
            }
            catch (Exception ex)
            {

            }
        }

        //重新加载
        private void OnReloadClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from ReloadTestData ends the click without a message.
                ReloadTestData();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// start and end are 1-based and end is inclusive. start must be at least 1 and end no
        /// more than the row count, or indexing throws.
        /// </summary>
        private void MarkStepsWaiting(int start, int end)
        {
            // start 3 and end 5 give i = 2, 3, 4, three rows; with start greater than end the loop
            // runs zero times and only the refresh happens.
            for (int i = start - 1; i < end; i++)
            {
                testData[i].State = this.FindResource("TestValueType_Wait").ToString();
            }
            TestDataGrid.Items.Refresh();
        }

        //导出
        private void OnExportDataClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // DataDirectory is joined by plain concatenation, so it has to end with a path
                // separator for the file to land in its Data folder.
                string pathFolder = DataDirectory + @"Data\";
                string path = DataDirectory + @"Data\TempData.xml";

                // Any earlier TempData.xml is deleted and an empty file is created, so the
                // appending StreamWriter below starts from zero bytes and the file holds one
                // serialized list.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (!Directory.Exists(pathFolder))
                {
                    Directory.CreateDirectory(pathFolder);
                }
                File.Create(path).Close();
                // The serializer is built for List<TestDataModel>, so testData is written as a
                // single list document with one element per row.
                var xmlser = new XmlSerializer(typeof(List<TestDataModel>));
                StreamWriter sw = new StreamWriter(path, true);
                xmlser.Serialize(sw, testData);
                sw.Close();
                ShowMsgBox("Tips-title1", "Tips-content18");
            }
            catch (Exception ex)
            {
                // A failure in deleting, creating or writing shows Tips-content17 under
                // Tips-title3 instead of the success message.
                ShowMsgBox("Tips-title3", "Tips-content17");
            }
        }


        //外部线程调用UI方法========================================================
        /// <summary>
        /// （编辑多路数据状态）
        /// </summary>
        /// <param name="GridNum"></param>
        /// <param name="color"></param>
        private void UpdateGridRowColor(int GridNum, string color = "#FF1BA1E2")
        {
            // Dispatcher.Invoke with DispatcherPriority.Send runs HighlightRow on the UI thread
            // and blocks the caller until it returns; called from the UI thread itself, it runs at
            // once.
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdateGridRowDelegate(HighlightRow), GridNum, color);
        }
        /// <summary>
        /// 外部线程调用（编辑多路数据）
        /// </summary>
        /// <param name="model"></param>
        /// <param name="color"></param>
        private void UpdatePortModelOnUi(MultiplePortModel model, string color = "#FF1BA1E2")
        {
            // The same pattern for RefreshPortRow, passing the model and colour through unchanged.
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePortModelDelegate(RefreshPortRow), model, color);
        }
        /// <summary>
        /// （编辑多路设备状态）
        /// </summary>
        /// <param name="gridNum"></param>
        /// <param name="statusStr"></param>
        /// <param name="statusColor"></param>
        /// <param name="foreColor"></param>
        /// <param name="updateRowColor"></param>
        private void UpdatePortStatus(int gridNum, string statusStr, Brush statusColor, string foreColor = "#FF1BA1E2", bool updateRowColor = false)
        {
            // The five arguments reach SetStatusLabel in the order they arrive.
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePortStatusDelegate(SetStatusLabel), gridNum, statusStr, statusColor, foreColor, updateRowColor);
        }
        /// <summary>
        /// Runs ResetMultipleState on the UI thread; clearPorts true also empties PortModels, the
        /// grid and productCategories.
        /// </summary>
        private void StopMultipleOnUi(bool clearPorts = false)
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new StopMultipleDelegate(ResetMultipleState), clearPorts);
        }

        //多路操作===============================================================================
        /// <summary>
        /// 多路单击按钮状态
        /// </summary>
        /// <param name="stage">状态码</param>
        private void ProcessMultipleStage(int stage)
        {
            try
            {
                // NowMultiStatus keeps the stage until ResetMultipleState sets it back to -1.
                NowMultiStatus = stage;
                isMultiBusy = true;
                isPollingActive = false;
                // The whole panel is disabled at the start of every stage; stage 1 re-enables part
                // of it through HandleMultipleOnlineState, and ResetMultipleState restores the
                // rest.
                QuickSetCanvas.IsEnabled = false;
                CustomSetCanvas.IsEnabled = false;
                FeaturesCanvas.IsEnabled = false;
                MultiplePortComBox.IsEnabled = false;
                MultipleBaudRateComBox.IsEnabled = false;
                SearchBorder.IsEnabled = false;
                MultipleOnlineBorder.IsEnabled = false;
                MultipleOpenBorder.IsEnabled = false;
                MultipleCloseBorder.IsEnabled = false;
                // onlineTimer and multiPollTimer are stopped for every stage, including an
                // unrecognised one.
                onlineTimer.Stop();
                multiPollTimer.Stop();
                if (AutoScrollEnabled)
                {
                    MultScrollViewer.ScrollToVerticalOffset(0);
                }
                switch (stage)
                {
                    case 0:
                        // If the baud check fails nothing is started, and the controls stay
                        // disabled as set above.
                        if (CheckSerialPortBaudRate(baudRateCombobox.Text))
                        {
                            if (AutoScrollEnabled)
                            {
                                MultScrollViewer.ScrollToHorizontalOffset(0);
                            }
                            IsConnected = false;
                            MultipleLoading.Visibility = Visibility.Visible;
                            // A search resets what the previous scan left: port count, indicator
                            // labels, port models, grid and categories.
                            multiplePortCount = 0;
                            IndicatorLabels = new List<System.Windows.Controls.Label>();
                            PortModels.Clear();
                            ClearGrid();
                            productCategories.Clear();
                            SearchBorder.Background = ChangeSignalLamp("Im1");
                            // This frame is kept in PendingCommand while commandTimer
                            // works through the address list.
                            byte[] searchFrame = { 0x00, 0x03, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00 };
                            PendingCommand = searchFrame;
                            SetAddressList = new List<int>();
                            // Addresses 1 through 32 are queued, 32 entries in all.
                            for (int i = 1; i <= 32; i++)
                            {
                                SetAddressList.Add(i);
                            }
                            commandTimer.Start();
                        }
                        break;
                    case 1:
                        // Stage 1 acts only when IsMultiPortRunning is already true and the baud
                        // check passes; it then relabels the button and calls
                        // HandleMultipleOnlineState(1).
                        if (IsMultiPortRunning)
                        {
                            if (CheckSerialPortBaudRate(baudRateCombobox.Text))
                            {
                                MultipleOnlineBorder.IsEnabled = false;
                                MultipleOnlineBorder.Background = ChangeSignalLamp("Im1");
                                MultipleOnlineButton.Content = this.FindResource("BuMulPort_StopMeasure").ToString();
                                HandleMultipleOnlineState(1);
                            }
                        }
                        break;
                    case 2:
                        // Stages 2 to 6 differ only in which border lamp changes (stage 5 changes
                        // none) before commandTimer starts; none of them sets PendingCommand here.
                        MultipleOpenBorder.Background = ChangeSignalLamp("Im1");
                        commandTimer.Start();
                        break;
                    case 3:
                        MultipleSetVoltageBorder.Background = ChangeSignalLamp("Im1");
                        commandTimer.Start();
                        break;
                    case 4:
                        MultipleSetCurrentBorder.Background = ChangeSignalLamp("Im1");
                        commandTimer.Start();
                        break;
                    case 5:
                        commandTimer.Start();
                        break;
                    case 6:
                        MultipleCloseBorder.Background = ChangeSignalLamp("Im1");
                        commandTimer.Start();
                        break;
                    // Any other stage leaves the panel disabled with no timer started.
                    default:
                        break;
                }

            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// 多路单击开启在线状态
        /// </summary>
        /// <param name="code">状态码</param>
        private void HandleMultipleOnlineState(int code)
        {
            // Case 1 toggles online measuring on IsMultiPortRunning; every other code starts
            // retryTimer.
            try
            {
                switch (code)
                {
                    case 1:
                        if (!IsMultiPortRunning)
                        {
                            // StopMultipleOnUi(false) resets timers and controls but keeps
                            // PortModels, so each port can then be marked as not checked.
                            StopMultipleOnUi(false);
                            foreach (var port in PortModels)
                            {
                                port.StatusStr = this.FindResource("BuMulPort_NoCheck").ToString();
                                port.StatusStrColor = ChangeSignalLamp("Im4");
                                // GridNum is parsed as an integer; a non-numeric value throws, the
                                // catch swallows it, and later ports keep their old status.
                                UpdatePortStatus(int.Parse(port.GridNum), port.StatusStr, port.StatusStrColor, "Im1", false);
                            }
                            UpdateGridRowColor(1, "Im1");
                        }
                        else
                        {
                            // The search, open, close and online controls come back, but the port
                            // and baud combo boxes and FeaturesCanvas stay disabled from
                            // ProcessMultipleStage.
                            QuickSetCanvas.IsEnabled = true;
                            CustomSetCanvas.IsEnabled = true;
                            SearchBorder.IsEnabled = true;
                            MultipleOpenBorder.IsEnabled = true;
                            MultipleCloseBorder.IsEnabled = true;
                            MultipleOnlineBorder.IsEnabled = true;
                            // pollIndex returns to 0 and isPollingActive is set before onlineTimer
                            // starts.
                            pollIndex = 0;
                            isPollingActive = true;
                            // The new list is replaced at once by GetReadAddresses.
                            onlinePorts = new List<int>();
                            onlinePorts = GetReadAddresses();
                            onlineTimer.Start();
                        }
                        break;
                    default:
                        // Any code other than 1 only starts retryTimer; nothing is disabled or
                        // reset.
                        retryTimer.Start();
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void ResetMultipleState(bool clearPorts = false)
        {
            try
            {
                // StopMultipleScan runs first, then all four multi-port timers stop before any
                // state is reset.
                StopMultipleScan();
                onlineTimer.Stop();
                commandTimer.Stop();
                multiPollTimer.Stop();
                retryTimer.Stop();
                if (clearPorts)
                {
                    PortModels.Clear();
                    ClearGrid();
                    productCategories.Clear();
                }

                // Every control that ProcessMultipleStage disabled is enabled again, with lamps
                // back to blue and the online button back to its start label.
                MultipleOnlineBorder.IsEnabled = true;
                MultipleOnlineBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                MultipleOnlineButton.Content = this.FindResource("BuMulPort_MeasureStart").ToString();
                MultipleOpenBorder.IsEnabled = true;
                MultipleOpenBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                MultipleCloseBorder.IsEnabled = true;
                MultipleCloseBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                MultipleBaudRateComBox.IsEnabled = true;
                MultiplePortComBox.IsEnabled = true;
                QuickSetCanvas.IsEnabled = true;
                CustomSetCanvas.IsEnabled = true;
                FeaturesCanvas.IsEnabled = true;
                // IsMultiPortRunning false and NowMultiStatus -1 mark the idle state; IsConnected
                // becomes true again after a search set it false.
                IsMultiPortRunning = false;
                IsConnected = true;
                isPollingActive = false;
                NowMultiStatus = -1;
                SetAddressList = new List<int>();
                // PendingCommand becomes a zeroed 64-byte array, and the address lists, counters
                // and pollIndex are emptied so the next stage starts from nothing.
                PendingCommand = new byte[64];
                pollIndex = 0;
                onlinePorts = new List<int>();
                foundCount = 0;
                SlaveAddresses = new List<int>();
                MultipleLoading.Visibility = Visibility.Hidden;
                SearchBorder.IsEnabled = true;
                SearchBorder.Background = ChangeSignalLamp("#FF1BA1E2");
            }
            catch (Exception ex)
            {

            }
        }

    }
}
