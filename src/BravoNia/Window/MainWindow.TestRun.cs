/*
 * Drives a step-by-step power test over the rows of testData and a multi-port device panel, all
 * from the main window. Single-step, automatic, pause and resume share the fields currentStep,
 * remainingCycles and primaryTestMode. Each step's setpoint frame is built from that row's Voltage
 * and Current and sent while pollTimer is briefly stopped. When the output is off, each handler
 * only calls SetOutput(true) and sends nothing in that call. The multi-port part disables the
 * panel, stops its timers and sets its pending fields, and ResetMultipleUi restores all of them;
 * the Dispatcher helpers let other threads make these UI updates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using BravoNia.Model;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// 自动测试
        /// </summary>
        private void OnAutomaticModeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first call only increments modeSwitchCount and switches nothing; from the
                // second call on, the count is at least 1 and the canvases swap.
                if (modeSwitchCount >= 1)
                {
                    AutomaticCanvas.Visibility = Visibility.Visible;
                    ManualCanvas.Visibility = Visibility.Hidden;
                    // SetValueColumn can be edited only in automatic mode; manual mode sets it
                    // back to read-only.
                    SetValueColumn.IsReadOnly = false;
                    SetValueColumn.Foreground = ChangeSignalLamp("#343536");
                }
                else
                {
                    modeSwitchCount++;
                }
            }
            catch { }
        }
        /// <summary>
        /// 手动测试
        /// </summary>
        private void OnManualModeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomaticCanvas.Visibility = Visibility.Hidden;
                ManualCanvas.Visibility = Visibility.Visible;
                SetValueColumn.IsReadOnly = true;
                SetValueColumn.Foreground = ChangeSignalLamp("#363639");
            }
            catch { }
        }

        /// <summary>
        /// 单步执行
        /// </summary>
        private void OnStepTestClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TestDataGrid.Items.Refresh();
                // Steps are sent only when either the serial port is open or the Wi-Fi link is up;
                // otherwise the user is prompted and nothing changes.
                if (serialPort.IsOpen || isWifiConnected)
                {
                    // Mode 2 marks single-step; automatic start uses 1, resume 3 and pause 4.
                    primaryTestMode = 2;
                    // With the output off, this call only switches it on and no step is executed;
                    // the step is sent directly only when the output is already on.
                    if (!isOutputOn)
                    {
                        SetOutput(true);
                    }
                    else
                    {
                        ExecuteTestStep();
                    }
                }
                else
                {
                    ModifyPromptDisplay("请先连接机器！", "Error");
                }
            }
            catch (Exception ex)
            {
                // Only exceptions whose text names System.FormatException produce a prompt; any
                // other exception is swallowed silently.
                if (ex.ToString().Contains("System.FormatException"))
                {
                    ModifyPromptDisplay("请先连接机器！", "Error01");
                    return;
                }
            }
        }
        /// <summary>
        /// 执行当前步骤
        /// </summary>
        private void ExecuteTestStep()
        {
            // currentStep is the 1-based number of the step to send on this call, and
            // remainingCycles counts the cycles not yet finished; each call sends exactly one step
            // or reports completion.
            try
            {
                TestEndBorder2.IsEnabled = true;
                TestEndBorder2.Background = ChangeSignalLamp("#363639");
                // On the first call of a run the states are cleared, the three inputs are
                // normalised through GetJudgeValue and the start..stop range is marked Waiting.
                if (isNewRun)
                {
                    foreach (var item in testData)
                    {
                        item.State = "";
                    }
                    TestDataGrid.Items.Refresh();
                    CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
                    TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
                    TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
                    // For example, start 5 and stop 3 returns here with isNewRun still true, so
                    // the next click validates again.
                    if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
                    {
                        ModifyPromptDisplay("开始数据大于停止数据！", "missInput");
                        return;
                    }
                    MarkStepsPending(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                    AppendPatternText(this.FindResource("TestBegins").ToString());
                }
                // The poll timer is stopped while the frame is built and sent and started again
                // afterwards, so polling never interleaves with the setpoint write.
                pollTimer.Stop();
                isPollRunning = false;
                if (remainingCycles != 0)
                {
                    // Shown cycle = total cycles - remaining + 1, e.g. 3 cycles with 2 remaining
                    // shows "2"; this runs before the new-run block assigns remainingCycles, so it
                    // reads the value left by earlier calls.
                    NowCycleText.Text = GetJudgeValue((int.Parse(CycleTimesText.Text) - remainingCycles + 1).ToString(), 999, 0, 0, 3) ;
                }
                // After the stop step of the final cycle, the wrap at 164 sets remainingCycles to
                // 0 and currentStep to start, so the next call lands here, restarts polling and
                // reports success without sending a frame.
                if (remainingCycles == 0 && currentStep == int.Parse(TestStartText.Text))
                {
                    pollTimer.Start();
                    isPollRunning = true;
                    ModifyPromptDisplay("测试完成！", "Success");
                    return;
                }
                if (isNewRun)
                {
                    isNewRun = false;
                    SetControlsEnabled(false);
                    // The new run starts at the start row and loads remainingCycles from the cycle
                    // count text.
                    currentStep = int.Parse(TestStartText.Text);
                    testData[currentStep - 1].State = this.FindResource("Testing").ToString();
                    TestDataGrid.Items.Refresh();
                    remainingCycles = int.Parse(CycleTimesText.Text);
                    NowCycleText.Text = "1";
                }
                else
                {
                    // In the middle of a cycle, row currentStep-1 (index currentStep-2) was the
                    // last one sent, so it is marked Done.
                    if (currentStep != int.Parse(TestStartText.Text))
                    {
                        testData[currentStep - 2].State = "Done";
                    }
                    else
                    {
                        // When currentStep equals start, a cycle has just wrapped: the stop row is
                        // marked Done, then the whole range is reset to Waiting, so the stop row
                        // shows Waiting again.
                        testData[int.Parse(TestStopText.Text) - 1].State = "Done";
                        MarkStepsPending(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                    }
                    testData[currentStep - 1].State = this.FindResource("Testing").ToString();
                    TestDataGrid.Items.Refresh();
                }
                // Selection, step counter and scroll all follow the row being sent, at 0-based
                // index currentStep-1.
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testData[currentStep - 1]);
                byte[] setpointFrame = BuildSetpointFrame(testData[currentStep - 1].Voltage, testData[currentStep - 1].Current);
                SendPortData(setpointFrame, false, true);
                pollTimer.Start();
                isPollRunning = true;
                // Advance or wrap: with start 2, stop 4 and 2 cycles, calls send 2,3,4 and then,
                // after remainingCycles drops to 1 and currentStep returns to 2, they send 2,3,4
                // again; the next call reports completion.
                if (currentStep + 1 > int.Parse(TestStopText.Text))
                {
                    remainingCycles -= 1;
                    currentStep = int.Parse(TestStartText.Text);
                }
                else
                {
                    currentStep++;
                }
            }
            catch (Exception ex)
            {
                if (ex.ToString().Contains("System.FormatException"))
                {
                    ModifyPromptDisplay("请先连接机器！", "Error01");
                    return;
                }
            }
        }
        /// <summary>
        /// 开始测试按钮
        /// </summary>
        private void OnStartTestClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TestDataGrid.Items.Refresh();
                if (serialPort.IsOpen || isWifiConnected)
                {
                    // Unlike single-step, the states are cleared and the inputs validated on every
                    // start click, before the output is switched on.
                    foreach (var item in testData)
                    {
                        item.State = "";
                    }
                    TestDataGrid.Items.Refresh();
                    CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
                    TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
                    TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
                    if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
                    {
                        ModifyPromptDisplay("开始数据大于停止数据！", "missInput");
                        return;
                    }
                    // Mode 1 marks an automatic run; pause accepts it and stores 4.
                    primaryTestMode = 1;
                    if (!isOutputOn)
                    {
                        SetOutput(true);
                    }
                    else
                    {
                        StartAutomaticRun();
                    }
                }
                else
                {
                    ModifyPromptDisplay("请先连接机器！", "Error");
                }
            }
            catch (Exception ex)
            {
                if (ex.ToString().Contains("System.FormatException"))
                {
                    ModifyPromptDisplay("请先连接机器！", "Error01");
                    return;
                }
            }
        }

        /// <summary>
        /// 循环执行
        /// </summary>
        private void StartAutomaticRun()
        {
            try
            {
                // Each call resets the cycle and step counters to their starting values and sends
                // only the first row's setpoint; nothing in this method sends the later rows.
                remainingCycles = int.Parse(CycleTimesText.Text);
                NowCycleText.Text = GetJudgeValue("1", 200, 0, 0, 3);
                currentStep = int.Parse(TestStartText.Text);
                MarkStepsPending(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                AppendPatternText(this.FindResource("TestBegins").ToString());
                SetControlsEnabled(false);
                // The start button is disabled with a different background, while stop and pause
                // are enabled with the normal one.
                AutomaticStartBorder.IsEnabled = false;
                AutomaticStartBorder.Background = ChangeSignalLamp("#805A39");
                TestEndBorder1.IsEnabled = true;
                TestEndBorder1.Background = ChangeSignalLamp("#363639");
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("#363639");
                pollTimer.Stop();
                isPollRunning = false;
                // The state shows the row's delay as a whole number with "ms", e.g. "0500" becomes
                // "500ms"; a non-integer Delayed throws FormatException and leads to the connect
                // prompt.
                testData[currentStep - 1].State = int.Parse(testData[currentStep - 1].Delayed).ToString() + "ms";
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testData[currentStep - 1]);
                byte[] setpointFrame = BuildSetpointFrame(testData[currentStep - 1].Voltage, testData[currentStep - 1].Current);
                SendPortData(setpointFrame, false, true);
                pollTimer.Start();
                isPollRunning = true;
            }
            catch (Exception ex)
            {
                if (ex.ToString().Contains("System.FormatException"))
                {
                    ModifyPromptDisplay("请先连接机器！", "Error01");
                    return;
                }
            }
        }

        /// <summary>
        /// 暂停测试
        /// </summary>
        private void OnPauseTestClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pause acts only in mode 1 (automatic) or 3 (resumed); in single-step mode 2 the
                // click does nothing.
                if (primaryTestMode == 1 || primaryTestMode == 3)
                {
                    // The mode becomes 4 before the connection check, so it stays 4 even when the
                    // connect prompt is shown.
                    primaryTestMode = 4;
                    if (serialPort.IsOpen || isWifiConnected)
                    {
                        AutomaticStartBorder.IsEnabled = false;
                        TestStartPauseBorder.IsEnabled = false;
                        TestStartPauseBorder.Background = ChangeSignalLamp("#805A39");
                        CarryOnBorder.IsEnabled = true;
                        CarryOnBorder.Background = ChangeSignalLamp("#363639");
                        AppendPatternText(this.FindResource("TestInitiated").ToString());
                        // The output is switched off while paused, and the poll timer keeps
                        // running so readings still update.
                        if (isOutputOn)
                        {
                            SetOutput(false);
                        }
                        pollTimer.Start();
                        isPollRunning = true;
                    }
                    else
                    {
                        ModifyPromptDisplay("请先连接机器！", "Error");
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 继续测试
        /// </summary>
        private void OnResumeTestClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resume acts only from the paused mode 4 and switches to mode 3, which pause
                // accepts again.
                if (primaryTestMode == 4)
                {
                    primaryTestMode = 3;
                    if (serialPort.IsOpen || isWifiConnected)
                    {
                        // As with start, an output that is off is only switched on here;
                        // ResumeTest runs directly only when the output is already on.
                        if (!isOutputOn)
                        {
                            SetOutput(true);
                        }
                        else
                        {
                            ResumeTest();
                        }
                    }
                    else
                    {
                        ModifyPromptDisplay("请先连接机器！", "Error");
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 从当前步骤继续执行
        /// </summary>
        private void ResumeTest()
        {
            // Resends the setpoint of the row currentStep points to, leaving currentStep and
            // remainingCycles unchanged, and swaps the enabled states of the pause and continue
            // buttons.
            try
            {
                TestDataGrid.Items.Refresh();
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("#363639");
                CarryOnBorder.IsEnabled = false;
                CarryOnBorder.Background = ChangeSignalLamp("#805A39");
                AppendPatternText(this.FindResource("Pause").ToString());
                pollTimer.Stop();
                isPollRunning = false;
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testData[currentStep - 1]);
                byte[] setpointFrame = BuildSetpointFrame(testData[currentStep - 1].Voltage, testData[currentStep - 1].Current);
                SendPortData(setpointFrame, false, true);
                pollTimer.Start();
                isPollRunning = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 取消测试
        /// </summary>
        private void OnCancelTestClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // All stop handling sits in EndTestSequence; any exception from it is discarded.
                EndTestSequence();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 记录备注显示
        /// </summary>
        private void MarkStepsPending(int DataStart, int DataStop)
        {
            // The 1-based bounds are inclusive: (2, 4) marks indices 1, 2 and 3. There is no try
            // here, so an out-of-range bound throws to the caller's catch.
            for (var index = DataStart - 1; index < DataStop; index++)
            {
                testData[index].State = this.FindResource("Waiting").ToString();
            }
            TestDataGrid.Items.Refresh();
        }

        /// <summary>
        /// 测试数据保存
        /// </summary>
        private void OnExportDataClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both paths are built by plain concatenation, so dataFolder must end with a
                // separator for the folder to sit inside it.
                var dataDirectory = dataFolder + @"测试数据";
                var datapath = dataFolder + @"测试数据/测试数据.xml";
                // Any earlier export is deleted first, so each save holds only the current
                // testData.
                if (File.Exists(datapath))
                {
                    File.Delete(datapath);
                }
                if (!Directory.Exists(dataDirectory))
                {
                    Directory.CreateDirectory(dataDirectory);
                }
                // The file is created empty and closed before the writer opens it in append mode,
                // so the serialized list is the only content.
                File.Create(datapath).Close();
                // The serializer is built for List<TestDataModel>, so testData must be of that
                // exact type for Serialize to succeed.
                XmlSerializer mySerializer = new XmlSerializer(typeof(List<TestDataModel>));
                StreamWriter myWriter = new StreamWriter(datapath, true);
                mySerializer.Serialize(myWriter, testData);
                myWriter.Close();
                ModifyPromptDisplay("保存成功！", "Success");
            }
            catch (Exception)
            {
                // Any failure, such as the file being locked by another program, ends here with
                // the close-the-file prompt.
                ModifyPromptDisplay("保存失败,请关闭文件后再试！", "fileerror");
            }
        }

        /// <summary>
        /// 在界面线程上设置端口行颜色
        /// </summary>
        /// <param name="index">端口序号</param>
        /// <param name="color">16进制色值</param>
        private void SetPortColor(int index, string color = "#FF1BA1E2")
        {
            // Dispatcher.Invoke is synchronous at Send priority, so a background caller waits
            // until HighlightRow has finished on the UI thread.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new SetPortColorDelegate(HighlightRow), index, color);
        }

        /// <summary>
        /// 在界面线程上刷新端口显示
        /// </summary>
        /// <param name="model">端口数据</param>
        /// <param name="color">16进制色值</param>
        private void SetPortModelColor(MultiplePortModel model, string color = "#FF1BA1E2")
        {
            // Same synchronous hand-off, for RefreshPortDisplay with the port model and colour.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new SetPortModelColorDelegate(RefreshPortDisplay), model, color);
        }

        /// <summary>
        /// 在界面线程上设置端口状态显示
        /// </summary>
        private void SetPortStatusDisplay(int index, string status, Brush statusColor, string color = "#FF1BA1E2", bool highlight = false)
        {
            // Passes all five arguments, in order, to SetSlaveStatus on the UI thread.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new SetPortStatusDelegate(SetSlaveStatus), index, status, statusColor, color, highlight);
        }

        /// <summary>
        /// 在界面线程上复位多端口界面
        /// </summary>
        private void ResetMultipleUiAsync(bool clearPorts = false)
        {
            // Lets code off the UI thread run ResetMultipleUi; the caller blocks until the reset
            // is done.
            this.Dispatcher.Invoke(DispatcherPriority.Send, new ResetMultipleUiDelegate(ResetMultipleUi), clearPorts);
        }

        /// <summary>
        /// 执行多端口操作
        /// </summary>
        /// <param name="value">操作类型</param>
        private void StartMultipleOperation(int value)
        {
            try
            {
                // The operation code stays in multipleOperation until ResetMultipleUi sets it back to -1.
                multipleOperation = value;
                // Every panel control is disabled and the online and multi-poll timers stopped, so
                // no other command can start while this one runs.
                isMultiBusy = true;
                isPollingActive = false;
                QuickSetCanvas.IsEnabled = false;
                CustomSetCanvas.IsEnabled = false;
                FeaturesCanvas.IsEnabled = false;
                MultiplePortComBox.IsEnabled = false;
                MultipleBaudRateComBox.IsEnabled = false;
                SearchBorder.IsEnabled = false;
                MultipleOnlineBorder.IsEnabled = false;
                MultipleOpenBorder.IsEnabled = false;
                MultipleCloseBorder.IsEnabled = false;
                onlineTimer.Stop();
                multiPollTimer.Stop();
                // Scrolling is reset only when AutoScrollEnabled is set, so the rows in the list
                // move into view.
                if (AutoScrollEnabled)
                {
                    MultScrollViewer.ScrollToVerticalOffset(0);
                }
                // Codes: 0 scans addresses, 1 starts online polling, 2 to 6 highlight their button
                // (5 none) and start commandTimer; any other code only leaves the panel disabled.
                switch (value)
                {
                    case 0:
                        // A scan needs the port opened at the chosen baud rate; the port list,
                        // grid, labels and categories are emptied before the scan.
                        if (OpenAtBaudRate(MultipleBaudRateComBox.Text))
                        {
                            if (AutoScrollEnabled)
                            {
                                MultScrollViewer.ScrollToHorizontalOffset(0);
                            }
                            isPortReady = false;
                            MultipleLoading.Visibility = Visibility.Visible;
                            multiplePortCount = 0;
                            SlaveLabels = new List<Label>();
                            multiplePorts.Clear();
                            ClearMultiPortGrid();
                            productCategories.Clear();
                            SearchBorder.Background = ChangeSignalLamp("#3675C6");
                            // The 8-byte frame template and the address list 1 to 32 are filled
                            // before commandTimer starts, so both are ready on its first tick.
                            PendingFrame = new byte[] { 0x00, 0x03, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00 };
                            //扫描1到32号地址
                            PendingSetAddresses = new List<int>();
                            for (int i = 1; i <= 32; i++)
                            {
                                PendingSetAddresses.Add(i);
                            }
                            commandTimer.Start();
                        }
                        break;
                    case 1:
                        // Code 1 does something only when IsPolling is already true, and then
                        // continues in HandleSearchCompleted(1).
                        if (IsPolling)
                        {
                            if (OpenAtBaudRate(MultipleBaudRateComBox.Text))
                            {
                                MultipleOnlineBorder.IsEnabled = false;
                                MultipleOnlineBorder.Background = ChangeSignalLamp("#3675C6");
                                MultipleOnlineButton.Content = this.FindResource("SearchDevice").ToString();
                                HandleSearchCompleted(1);
                            }
                        }
                        break;
                    case 2:
                        MultipleOpenBorder.Background = ChangeSignalLamp("#3675C6");
                        commandTimer.Start();
                        break;
                    case 3:
                        MultipleSetVoltageBorder.Background = ChangeSignalLamp("#3675C6");
                        commandTimer.Start();
                        break;
                    case 4:
                        MultipleSetCurrentBorder.Background = ChangeSignalLamp("#3675C6");
                        commandTimer.Start();
                        break;
                    case 5:
                        commandTimer.Start();
                        break;
                    case 6:
                        MultipleCloseBorder.Background = ChangeSignalLamp("#3675C6");
                        commandTimer.Start();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 搜索完成后的处理
        /// </summary>
        /// <param name="value">1.开始在线轮询</param>
        private void HandleSearchCompleted(int value)
        {
            try
            {
                // With value 1 and polling off, the panel is reset and every known port is shown
                // Offline with row 1 highlighted; with polling on, the controls come back and
                // online polling starts from index 0.
                if (value == 1)
                {
                    if (!IsPolling)
                    {
                        // The reset runs first because it clears the timers and pending lists that
                        // the Offline marking then works after.
                        ResetMultipleUiAsync(false);
                        foreach (var item in multiplePorts)
                        {
                            item.StatusStr = this.FindResource("Offline").ToString();
                            item.StatusStrColor = ChangeSignalLamp("#FFFF0000");
                            // GridNum is a zero-padded string such as "012", and int.Parse turns
                            // it into the row index 12.
                            SetPortStatusDisplay(int.Parse(item.GridNum), item.StatusStr, item.StatusStrColor, "#3675C6", false);
                        }
                        SetPortColor(1, "#3675C6");
                    }
                    else
                    {
                        QuickSetCanvas.IsEnabled = true;
                        CustomSetCanvas.IsEnabled = true;
                        SearchBorder.IsEnabled = true;
                        MultipleOpenBorder.IsEnabled = true;
                        MultipleCloseBorder.IsEnabled = true;
                        MultipleOnlineBorder.IsEnabled = true;
                        pollIndex = 0;
                        isPollingActive = true;
                        onlinePorts = new List<int>();
                        // The list of addresses to poll is rebuilt from GetReadSlaveAddresses
                        // before onlineTimer starts, so its first tick sees it.
                        onlinePorts = GetReadSlaveAddresses();
                        onlineTimer.Start();
                    }
                }
                else
                {
                    // Any value other than 1 only starts retryTimer, which ResetMultipleUi stops
                    // again.
                    retryTimer.Start();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 复位多端口界面与状态
        /// </summary>
        /// <param name="clearPorts">是否清空端口列表</param>
        private void ResetMultipleUi(bool clearPorts = false)
        {
            try
            {
                // All five timers and the scan are stopped first, so no tick can act on the fields
                // cleared below.
                StopMultipleScan();
                onlineTimer.Stop();
                commandTimer.Stop();
                multiPollTimer.Stop();
                retryTimer.Stop();
                // The port list is emptied only on request; otherwise the found ports and their
                // rows stay.
                if (clearPorts)
                {
                    multiplePorts.Clear();
                    ClearMultiPortGrid();
                    productCategories.Clear();
                }
                MultipleOnlineBorder.IsEnabled = true;
                MultipleOnlineBorder.Background = ChangeSignalLamp("#363639");
                MultipleOnlineButton.Content = this.FindResource("SearchMachine").ToString();//搜索机器
                MultipleOpenBorder.IsEnabled = true;
                MultipleOpenBorder.Background = ChangeSignalLamp("#363639");
                MultipleCloseBorder.IsEnabled = true;
                MultipleCloseBorder.Background = ChangeSignalLamp("#363639");
                MultipleBaudRateComBox.IsEnabled = true;
                MultiplePortComBox.IsEnabled = true;
                QuickSetCanvas.IsEnabled = true;
                CustomSetCanvas.IsEnabled = true;
                FeaturesCanvas.IsEnabled = true;
                // Polling, pending addresses, poll index, online list, found count and pending
                // ports go back to empty or zero, and PendingFrame becomes a fresh 64-byte buffer.
                IsPolling = false;
                isPortReady = true;
                isPollingActive = false;
                multipleOperation = -1;
                PendingSetAddresses = new List<int>();
                PendingFrame = new byte[64];
                pollIndex = 0;
                onlinePorts = new List<int>();
                foundCount = 0;
                pendingPorts = new List<int>();
                MultipleLoading.Visibility = Visibility.Hidden;
                SearchBorder.IsEnabled = true;
                SearchBorder.Background = ChangeSignalLamp("#363639");
            }
            catch (Exception) { }
        }

        //多路导入
        private void LoadMultiQuickData()
        {
            // The list is replaced before the try, so a failed read leaves only the entries added
            // before the failure.
            quickDataItems = new List<MultiQuickData>();
            try
            {
                if (!File.Exists(dataFolder + @"Data\" + @"MoreDxSetData.xml"))
                {
                    // With no saved file, six presets are made, each with zero voltage in the
                    // current decimal separator (e.g. "0.00" when it is ".") and the maximum
                    // current passed through GetJudgeValue.
                    for (int i = 0; i < 6; i++)
                    {
                        string maxCurrent = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
                        MultiQuickData preset = new MultiQuickData();
                        preset.Num = (i + 1).ToString();
                        preset.Voltage = "0" + decimalSeparator + "00";
                        preset.Current = maxCurrent;
                        quickDataItems.Add(preset);
                    }
                }
                else
                {
                    XElement root = XElement.Load(dataFolder + @"Data\" + @"MoreDxSetData.xml");
                    // Only direct Temp1 children are read; a missing Num, Voltage or Current
                    // element throws and the catch stops the loop.
                    var entries = from element in root.Elements("Temp1") select element;
                    foreach (var entry in entries)
                    {
                        MultiQuickData preset = new MultiQuickData();
                        preset.Num = entry.Element("Num").Value;
                        preset.Voltage = entry.Element("Voltage").Value;
                        preset.Current = entry.Element("Current").Value;
                        quickDataItems.Add(preset);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 载入多路端口信息
        /// </summary>
        private void LoadMultipleConfiguration()
        {
            try
            {
                // Quick data is loaded only once, while the list is still empty.
                if (quickDataItems.Count == 0)
                {
                    LoadMultiQuickData();
                    var textBoxes = FindVisualChild<System.Windows.Controls.TextBox>(MultiQuickCanvas);
                    // Voltage and current boxes are matched by position in the order
                    // FindVisualChild returns them, so at least six of each must exist in
                    // MultiQuickCanvas.
                    var voltageBoxes = textBoxes.Where(PredicateCache.ElementSelectors.IsVoltageBox).ToArray();
                    var currentBoxes = textBoxes.Where(PredicateCache.ElementSelectors.IsCurrentBox).ToArray();
                    // The boxes are filled only when exactly six entries exist; Num picks the
                    // slot, so the file order does not matter and values outside 1..6 are skipped.
                    if (quickDataItems.Count == 6)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            int slot = int.Parse(quickDataItems[i].Num);
                            if (slot >= 1 && slot <= 6)
                            {
                                voltageBoxes[slot - 1].Text = quickDataItems[i].Voltage;
                                currentBoxes[slot - 1].Text = quickDataItems[i].Current;
                            }
                        }
                    }
                }
                // Ports are read from file only when none are loaded; the headers are built first
                // so the rows added below appear under them.
                if (multiplePorts.Count == 0)
                {
                    multiplePorts = new List<MultiplePortModel>();
                    BuildGridHeaders();
                    try
                    {
                        if (File.Exists(dataFolder + @"Data\" + @"MultipleMOModels.xml"))
                        {
                            if (AutoScrollEnabled)
                            {
                                MultScrollViewer.ScrollToVerticalOffset(0);
                            }
                            XElement root = XElement.Load(dataFolder + @"Data\" + @"MultipleMOModels.xml");
                            var entries = from element in root.Elements("Temp1") select element;
                            foreach (var entry in entries)
                            {
                                MultiplePortModel port = new MultiplePortModel();
                                // Row numbers continue from multiplePortCount, which is not reset
                                // here: count 0 gives "001", count 11 gives "012".
                                port.GridNum = (multiplePortCount + 1).ToString().PadLeft(3, '0');
                                // Yes/no flags are stored as text in the file and turned into
                                // booleans by ParseYesNoFlag.
                                port.isRead = ParseYesNoFlag(entry.Element("IsReadPort").Value);
                                port.isSet = ParseYesNoFlag(entry.Element("IsSendOnlinePort").Value);
                                port.SlaveAddress = entry.Element("SlaveAddress").Value;
                                port.RemarksString = entry.Element("Remarks").Value;
                                // Live values start as "--" and the status as Offline; only the
                                // settings, address, remarks and model name come from the file.
                                port.Vset = "--";
                                port.Iset = "--";
                                port.OutputVoltage = "--";
                                port.OutputCurrent = "--";
                                port.OutputPower = "--";
                                port.InputVoltage = "--";
                                port.StatusStr = this.FindResource("Offline").ToString();
                                port.StatusStrColor = ChangeSignalLamp("#FFFF0000");
                                port.SerialNumber = "--";
                                port.FirmwareVersion = "--";
                                port.ProductModelName = entry.Element("ProductModelName").Value;
                                // IsOpen -1 stands apart from any state a device reports.
                                port.IsOpen = -1;
                                multiplePorts.Add(port);
                                BuildPortRow(port);
                                multiplePortCount++;
                            }
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }



            }
            catch (Exception e)
            {
            }

        }
        /// <summary>
        /// Only "否" gives false; "是", an empty string or any other text gives true.
        /// </summary>
        private bool ParseYesNoFlag(string text)
        {
            bool value = true;
            if (text == "是")
            {
                value = true;
            }
            else if (text == "否")
            {
                value = false;
            }
            return value;
        }
    }
}
