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
            // Every exception in this handler is swallowed unless its text contains "Msg1", which
            // is the only case that shows a message.
            try
            {
                TestDataGrid.Items.Refresh();
                // Demo mode lets a test start with no open port.
                if (ComPort.IsOpen || isDemoMode)
                {
                    // Clears the state of every row, not just the selected range, so earlier
                    // results are not left beside the new run.
                    foreach (TestDataModel mes in ThisTestDataModels)
                    {
                        mes.State = "";
                    }
                    TestDataGrid.Items.Refresh();
                    // The three fields are normalised in place before they are parsed, so the
                    // int.Parse calls below read the adjusted text.
                    CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
                    TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
                    TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
                    // The start step must not be past the stop step; equal values run a single
                    // step.
                    if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
                    {
                        ShowMsgBox("Tips-title1", "Tips-content67");
                        return;
                    }
                    // nowStatus values used here are 1 for started, 4 for paused and 3 for
                    // resumed. Pause accepts 1 or 3, and resume accepts only 4.
                    nowStatus = 1;
                    // When isAutoMode is not set, starting goes through
                    // SearchSignlePortAndChange(true) rather than calling StartTestRun directly.
                    if (!isAutoMode)
                    {
                        SearchSignlePortAndChange(true);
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
                // Same filter as above: any exception whose text lacks "Msg1" ends the start
                // silently.
                if (ex.ToString().Contains("Msg1"))
                {
                    ShowMsgBox("Tips-title1", "Msg2");
                    return;
                }
            }
        }

        /// <summary>
        /// Begins the sequence at the start step. NowSteps is 1-based, so row index is NowSteps -
        /// 1; a start of 3 sends row index 2.
        /// </summary>
        private void StartTestRun()
        {
            try
            {
                AllCycleTimes = int.Parse(CycleTimesText.Text);
                NowCycleText.Text = GetJudgeValue("0", 200, 0, 0, 3);
                NowSteps = int.Parse(TestStartText.Text);
                // Marks rows start..stop inclusive as waiting. For example, 3..5 marks indices 2,
                // 3 and 4.
                MarkStepsWaiting(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                if (isMultipleRefresh)
                {
                    RefreshModelGridData(this.FindResource("TestStatus_Working").ToString());
                }
                else
                {
                    RefreshSignleModelGridData(this.FindResource("TestStatus_Working").ToString());
                }
                // Locks the other controls and swaps the lamps: Start goes grey, End and Pause
                // turn blue.
                ThisCutOutButton(false);
                AutomaticStartBorder.IsEnabled = false;
                AutomaticStartBorder.Background = ChangeSignalLamp("#FF828282");
                TestEndBorder1.IsEnabled = true;
                TestEndBorder1.Background = ChangeSignalLamp("#FF1BA1E2");
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                // The timer is stopped while the set-point frame for the current step is built and
                // sent, then started again after the send.
                pollTimer.Stop();
                isPollRunning = false;
                // Delayed must parse as an integer, or the exception ends the start here, after
                // the buttons have already been switched; the catch starts the timer again.
                ThisTestDataModels[NowSteps - 1].State = int.Parse(ThisTestDataModels[NowSteps - 1].Delayed) + this.FindResource("TestDataState_DelayTime").ToString();
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = NowSteps - 1;
                NowStepsText.Text = GetJudgeValue(NowSteps.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(ThisTestDataModels[NowSteps - 1]);
                // The set-point frame carries the current row's voltage and current.
                byte[] bytes = BuildSetPointFrame(ThisTestDataModels[NowSteps - 1].Voltage, ThisTestDataModels[NowSteps - 1].Current);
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
                // Pause is only accepted while running (1) or after a resume (3); in any other
                // state the click does nothing.
                if (nowStatus == 1 || nowStatus == 3)
                {
                    // The status becomes paused even when the port check below fails.
                    nowStatus = 4;
                    if (ComPort.IsOpen || isDemoMode)
                    {
                        AutomaticStartBorder.IsEnabled = false;
                        TestStartPauseBorder.IsEnabled = false;
                        TestStartPauseBorder.Background = ChangeSignalLamp("#FF828282");
                        CarryOnBorder.IsEnabled = true;
                        CarryOnBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                        System.Windows.Style style = new System.Windows.Style();
                        if (isMultipleRefresh)
                        {
                            RefreshModelGridData(this.FindResource("TestStatus_Pausing").ToString());
                        }
                        else
                        {
                            RefreshSignleModelGridData(this.FindResource("TestStatus_Pausing").ToString());
                        }
                        // Only with isAutoMode set is it told to stop.
                        if (isAutoMode)
                        {
                            SearchSignlePortAndChange(false);
                        }
                        // The timer keeps running while paused, so readings continue during the
                        // pause.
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
                // Resume is only accepted from the paused state (4).
                if (nowStatus == 4)
                {
                    nowStatus = 3;
                    if (ComPort.IsOpen || isDemoMode)
                    {
                        if (!isAutoMode)
                        {
                            SearchSignlePortAndChange(true);
                        }
                        else
                        {
                            // Resumes with isAutoMode already set; the current step is sent
                            // again.
                            EnterPausedState();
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
        private void EnterPausedState()
        {
            try
            {
                TestDataGrid.Items.Refresh();
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("#FF1BA1E2");
                CarryOnBorder.IsEnabled = false;
                CarryOnBorder.Background = ChangeSignalLamp("#FF828282");
                if (isMultipleRefresh)
                {
                    RefreshModelGridData(this.FindResource("TestStatus_Continuous").ToString());
                }
                else
                {
                    RefreshSignleModelGridData(this.FindResource("TestStatus_Continuous").ToString());
                }
                pollTimer.Stop();
                isPollRunning = false;
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = NowSteps - 1;
                NowStepsText.Text = GetJudgeValue(NowSteps.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(ThisTestDataModels[NowSteps - 1]);
                byte[] bytes = BuildSetPointFrame(ThisTestDataModels[NowSteps - 1].Voltage, ThisTestDataModels[NowSteps - 1].Current);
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
                ReloadTestData();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// a is a 1-based start and b is an inclusive 1-based end. a must be at least 1 and b no
        /// more than the row count, or indexing throws.
        /// </summary>
        private void MarkStepsWaiting(int a, int b)
        {
            for (int i = a - 1; i < b; i++)
            {
                ThisTestDataModels[i].State = this.FindResource("TestValueType_Wait").ToString();
            }
            TestDataGrid.Items.Refresh();
        }

        //导出
        private void OnExportDataClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string ser = ThisTestDataModels.ToString();
                string pathFolder = DataDirectory + @"Data\";
                string path = DataDirectory + @"Data\TempData.xml";

                // The old file is deleted and an empty one recreated, so the appending
                // StreamWriter below writes onto an empty file and the output holds only the
                // current rows.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                // The folder is created before File.Create, which fails if the folder is missing.
                if (!Directory.Exists(pathFolder))
                {
                    Directory.CreateDirectory(pathFolder);
                }
                File.Create(path).Close();
                // Any failure in the steps above ends in the error message rather than the success
                // one.
                var xmlser = new XmlSerializer(typeof(List<TestDataModel>));
                StreamWriter sw = new StreamWriter(path, true);
                xmlser.Serialize(sw, ThisTestDataModels);
                sw.Close();
                ShowMsgBox("Tips-title1", "Tips-content18");
            }
            catch (Exception ex)
            {
                ShowMsgBox("Tips-title3", "Tips-content17");
            }
        }


        //外部线程调用UI方法========================================================
        /// <summary>
        /// （编辑多路数据状态）
        /// </summary>
        /// <param name="GridNum"></param>
        /// <param name="b"></param>
        private void UpdateGridRowColor(int GridNum, string b = "#FF1BA1E2")
        {
            // Dispatcher.Invoke at Send priority blocks the calling thread until the UI thread has
            // run the delegate. The same pattern is used in the three wrappers below.
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdateGridRowDelegate(HighlightRow), GridNum, b);
        }
        /// <summary>
        /// 外部线程调用（编辑多路数据）
        /// </summary>
        /// <param name="mes"></param>
        /// <param name="b"></param>
        private void UpdatePortModelOnUi(MultiplePortModel mes, string b = "#FF1BA1E2")
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePortModelDelegate(RefreshPortRow), mes, b);
        }
        /// <summary>
        /// （编辑多路设备状态）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="Brus"></param>
        /// <param name="brush"></param>
        /// <param name="Burs"></param>
        /// <param name="IsChange"></param>
        private void UpdatePortStatus(int value, string Brus, Brush brush, string Burs = "#FF1BA1E2", bool IsChange = false)
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePortStatusDelegate(SetStatusLabel), value, Brus, brush, Burs, IsChange);
        }
        private void StopMultipleOnUi(bool IsChange = false)
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new StopMultipleDelegate(ResetMultipleState), IsChange);
        }

        //多路操作===============================================================================
        /// <summary>
        /// 多路单击按钮状态
        /// </summary>
        /// <param name="a">状态码</param>
        private void ProcessMultipleStage(int a)
        {
            try
            {
                NowMultiStatus = a;
                IsMultiMeasure = true;
                IsChangeQuickSet = false;
                QuickSetCanvas.IsEnabled = false;
                CustomSetCanvas.IsEnabled = false;
                FeaturesCanvas.IsEnabled = false;
                MultiplePortComBox.IsEnabled = false;
                MultipleBaudRateComBox.IsEnabled = false;
                SearchBorder.IsEnabled = false;
                MultipleOnlineBorder.IsEnabled = false;
                MultipleOpenBorder.IsEnabled = false;
                MultipleCloseBorder.IsEnabled = false;
                MulMONETtingsTimer01.Stop();
                PollTimer.Stop();
                // The scroll position is reset before the grid is rebuilt or refreshed.
                if (AutoScrollEnabled)
                {
                    MultScrollViewer.ScrollToVerticalOffset(0);
                }
                switch (a)
                {
                    case 0:
                        // The search only starts if the baud-rate text passes the check. If it
                        // fails, the controls stay disabled.
                        if (CheckSerialPortBaundRate(baudRateCombobox.Text))
                        {
                            if (AutoScrollEnabled)
                            {
                                MultScrollViewer.ScrollToHorizontalOffset(0);
                            }
                            CheckSerialPortSearchMultiple = false;
                            MultipleLoading.Visibility = Visibility.Visible;
                            // The counter is reset so row numbers (GridNum) restart at 001 for the
                            // new search.
                            ALLMulPortNums = 0;
                            IndicatorLabels = new List<System.Windows.Controls.Label>();
                            PortModels.Clear();
                            ClearGrid();
                            ThisSerialPorts.Clear();
                            SearchBorder.Background = ChangeSignalLamp("Im1");
                            // This frame is kept in PendingCommand while MulToSingleTestTimer
                            // works through the address list.
                            byte[] ThisSearchs = { 0x00, 0x03, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00 };
                            PendingCommand = ThisSearchs;
                            SetAddressList = new List<int>();
                            // Candidate slave addresses are 1 through 32 inclusive.
                            for (int i = 1; i <= 32; i++)
                            {
                                SetAddressList.Add(i);
                            }
                            MulToSingleTestTimer.Start();
                        }
                        break;
                    case 1:
                        // Case 1 acts only when multi-port running is already set.
                        if (IsMultiPortRunning)
                        {
                            if (CheckSerialPortBaundRate(baudRateCombobox.Text))
                            {
                                MultipleOnlineBorder.IsEnabled = false;
                                MultipleOnlineBorder.Background = ChangeSignalLamp("Im1");
                                MultipleOnlineButton.Content = this.FindResource("BuMulPort_StopMeasure").ToString();
                                HandleMultipleOnlineState(1);
                            }
                        }
                        break;
                    case 2:
                        MultipleOpenBorder.Background = ChangeSignalLamp("Im1");
                        MulToSingleTestTimer.Start();
                        break;
                    case 3:
                        MultipleSetVoltageBorder.Background = ChangeSignalLamp("Im1");
                        MulToSingleTestTimer.Start();
                        break;
                    case 4:
                        MultipleSetCurrentBorder.Background = ChangeSignalLamp("Im1");
                        MulToSingleTestTimer.Start();
                        break;
                    case 5:
                        MulToSingleTestTimer.Start();
                        break;
                    case 6:
                        MultipleCloseBorder.Background = ChangeSignalLamp("Im1");
                        MulToSingleTestTimer.Start();
                        break;
                    default:
                        break;
                }

            }
            catch (Exception er)
            {
                string s = er.Message;
            }
        }

        /// <summary>
        /// 多路单击开启在线状态
        /// </summary>
        /// <param name="a">状态码</param>
        private void HandleMultipleOnlineState(int a)
        {
            // Case 1 toggles online measuring on IsMultiPortRunning; every other code starts
            // BtnClickedMOZeroTime.
            try
            {
                switch (a)
                {
                    case 1:
                        if (!IsMultiPortRunning)
                        {
                            // Stopping resets all multi-port state first; each row is then marked
                            // unchecked on the UI thread.
                            StopMultipleOnUi(false);
                            foreach (var mes in PortModels)
                            {
                                mes.StatusStr = this.FindResource("BuMulPort_NoCheck").ToString();
                                mes.StatusStrColor = ChangeSignalLamp("Im4");
                                UpdatePortStatus(int.Parse(mes.GridNum), mes.StatusStr, mes.StatusStrColor, "Im1", false);
                            }
                            UpdateGridRowColor(1, "Im1");
                        }
                        else
                        {
                            QuickSetCanvas.IsEnabled = true;
                            CustomSetCanvas.IsEnabled = true;
                            SearchBorder.IsEnabled = true;
                            MultipleOpenBorder.IsEnabled = true;
                            MultipleCloseBorder.IsEnabled = true;
                            MultipleOnlineBorder.IsEnabled = true;
                            SetNowSearchMultipleInt = 0;
                            IsChangeQuickSet = true;
                            // The new list is replaced at once by GetMultiplePort.
                            MultiplePorts = new List<int>();
                            MultiplePorts = GetMultiplePort();
                            MulMONETtingsTimer01.Start();
                        }
                        break;
                    default:
                        BtnClickedMOZeroTime.Start();
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// All timers are stopped before state is cleared, so no tick runs against half-reset
        /// fields.
        /// </summary>
        private void ResetMultipleState(bool IsBoderBackground = false)
        {
            try
            {
                StopSingleRun();
                MulMONETtingsTimer01.Stop();
                MulToSingleTestTimer.Stop();
                PollTimer.Stop();
                BtnClickedMOZeroTime.Stop();
                // Rows and ports are only cleared when requested; otherwise the grid keeps its
                // last contents.
                if (IsBoderBackground)
                {
                    PortModels.Clear();
                    ClearGrid();
                    ThisSerialPorts.Clear();
                }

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
                IsMultiPortRunning = false;
                CheckSerialPortSearchMultiple = true;
                IsChangeQuickSet = false;
                // -1 means no multi-port stage is active.
                NowMultiStatus = -1;
                SetAddressList = new List<int>();
                // PendingCommand is reset to 64 zero bytes rather than to null.
                PendingCommand = new byte[64];
                SetNowSearchMultipleInt = 0;
                MultiplePorts = new List<int>();
                GetDataGridMOStatus = 0;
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
