/*
 * Runs a table of test rows, each with a voltage, a current and a delay, over the serial port in
 * two modes, single-step and continuous, and starts or stops voltage and current scans. The
 * handlers share fields. currentStep is a 1-based row number and remainingCycles counts the cycles
 * still to run. testState is 1 after a continuous start, 4 while paused, 3 after continuing and -1
 * after a stop or reset, and singleStepIdle is true until a single-step run begins. Every path
 * that sends a row or scan command first stops readTimer and clears readTimerRunning, then sends
 * through SendPortData and starts the timer again. Progress shows as resource strings written into
 * each row's State, followed by a TestDataGrid refresh.
 */
using Microsoft.Win32;
using BravoNia.Model;
using BravoNia.WindowSettingsPagesDPS;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Security.Policy;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace BravoNia.WindowDPS
{
    /// <summary>
    /// MainWindowDPS.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowDPS
    {
        /// <summary>
        /// 重置单步测试
        /// </summary>
        private void OnTestResetClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // testState is set to -1 and the single-step end button is greyed out before the
                // port check, so these two changes happen even when the port is closed, while
                // nothing else is reset.
                testState = -1;
                TestEndBorder2.IsEnabled = false;
                TestEndBorder2.Background = ChangeSignalLamp("DarkGray");
                if (serial.IsOpen)
                {
                    // In single-step mode currentStep names the row to run next, so the row last
                    // marked as testing sits at index currentStep - 2. Once the final cycle has
                    // run, currentStep has wrapped back to the start row with remainingCycles at
                    // 0, and the row last run is the stop row. For example, a stop row of 5 clears
                    // index 4.
                    if (currentStep == int.Parse(TestStartText.Text) && remainingCycles == 0)
                    {
                        testDataList[int.Parse(TestStopText.Text) - 1].State = "";
                    }
                    else
                    {
                        // With currentStep at 1 the index currentStep - 2 would be -1, so index 0
                        // is cleared instead.
                        if (currentStep - 2 < 0)
                        {
                            testDataList[currentStep - 1].State = "";
                        }
                        else
                        {
                            testDataList[currentStep - 2].State = "";
                        }
                    }
                    if (outputEnabled)
                    {
                        SetOutputEnabled(false);
                    }
                    TestDataGrid.Items.Refresh();
                    SetTestInputsEnabled(true);
                    // Setting currentStep to 0 and singleStepIdle to true makes the next
                    // single-step press run the setup in ExecuteTestStep again.
                    currentStep = 0;
                    stepDelaySeconds = 0;
                    singleStepIdle = true;
                    NowCycleText.Text = NowStepsText.Text = "——";
                    TestDataGrid.SelectedIndex = int.Parse(TestStartText.Text) - 1;
                    TestDataGrid.ScrollIntoView(testDataList[int.Parse(TestStartText.Text) - 1]);
                    PatternText.AppendText(this.FindResource("MainWindowTestRunning").ToString() + "\r");
                    PatternText.ScrollToEnd();
                    TestSingleButton.IsEnabled = true;
                    readTimer.Start();
                    readTimerRunning = true;
                }
                else
                {
                    ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 单步测试
        /// </summary>
        private void ExecuteTestStep()
        {
            // Each call runs one row. Trace with start 1, stop 3 and 2 cycles: calls one to three
            // send rows 1, 2 and 3 and leave currentStep at 2, 3 and then 1, with remainingCycles
            // at 1. Calls four to six send rows 1 to 3 again and show cycle 2. The seventh call
            // finds remainingCycles at 0 and currentStep at the start row, shows the running
            // message and sends nothing.
            try
            {
                if (singleStepIdle)
                {
                    // Setup for a new run enables the end button, clears every row's State, and
                    // rewrites the cycle, start and stop texts through GetJudgeValue before they
                    // are parsed.
                    TestEndBorder2.IsEnabled = true;
                    TestEndBorder2.Background = ChangeSignalLamp("Transparent");
                    foreach (var item in testDataList)
                    {
                        item.State = "";
                    }
                    TestDataGrid.Items.Refresh();
                    CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
                    TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
                    TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
                    // A start row after the stop row ends the call here, with singleStepIdle still
                    // true and the read timer not yet stopped.
                    if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
                    {
                        ShowMessage("PromptBox", "MainWindowStartLargerThanEnd");
                        return;
                    }
                    MarkRangePending(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                    PatternText.AppendText(this.FindResource("MainWindowMovedSingleStepTest").ToString() + "\r");
                    PatternText.ScrollToEnd();
                }
                // The read timer is halted and the thread waits 300 ms before anything is sent.
                // The early return, the normal end and the catch each start the timer again.
                readTimerRunning = false;
                readTimer.Stop();
                Thread.Sleep(300);
                if (remainingCycles != 0)
                {
                    // The cycle shown is the number of cycles already finished plus one: with 3
                    // cycles and 2 remaining it shows 2.
                    NowCycleText.Text = GetJudgeValue((int.Parse(CycleTimesText.Text) - remainingCycles + 1).ToString(), 999, 0, 0, 3);
                }
                // All cycles are done, because currentStep has wrapped to the start row and
                // remainingCycles has reached 0, so nothing more is sent.
                if (remainingCycles == 0 && currentStep == int.Parse(TestStartText.Text))
                {
                    readTimer.Start();
                    readTimerRunning = true;
                    ShowMessage("PromptBox", "MainWindowTestRunning");
                    return;
                }
                if (singleStepIdle)
                {
                    // First step of a run: the inputs are locked, the start row becomes the
                    // current row, and the cycle counter is loaded from the cycle text.
                    singleStepIdle = false;
                    SetTestInputsEnabled(false);
                    currentStep = int.Parse(TestStartText.Text);
                    testDataList[currentStep - 1].State = this.FindResource("MainWindowTesting").ToString();
                    TestDataGrid.Items.Refresh();
                    remainingCycles = int.Parse(CycleTimesText.Text);
                    NowCycleText.Text = "1";
                }
                else
                {
                    // currentStep equal to the start row means the previous call finished the stop
                    // row. That row is cleared and the whole range is marked pending again before
                    // the start row is marked as testing.
                    if (currentStep == int.Parse(TestStartText.Text))
                    {
                        testDataList[int.Parse(TestStopText.Text) - 1].State = "";
                        MarkRangePending(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                    }
                    else
                    {
                        testDataList[currentStep - 2].State = "";
                    }
                    testDataList[currentStep - 1].State = this.FindResource("MainWindowTesting").ToString();
                    TestDataGrid.Items.Refresh();
                }
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testDataList[currentStep - 1]);
                var command = BuildOutputCommand(testDataList[currentStep - 1].Voltage, testDataList[currentStep - 1].Current);
                SendPortData(command, false);
                readTimer.Start();
                readTimerRunning = true;
                // currentStep moves past the row just sent. After the stop row it wraps to the
                // start row and one cycle is counted off, so after this call currentStep is the
                // next row to run.
                if (currentStep + 1 > int.Parse(TestStopText.Text))
                {
                    remainingCycles -= 1;
                    currentStep = int.Parse(TestStartText.Text);
                }
                else
                {
                    currentStep += 1;
                }
            }
            catch (Exception e)
            {
                // Restarts the read timer, which may have been stopped in the try block, so a
                // failed parse or index does not leave it stopped.
                readTimer.Start();
                readTimerRunning = true;
                // Only exceptions whose text names HandleProcessCorruptedStateExceptionsAttribute
                // produce this message. All others show the invalid number message.
                if (e.ToString().Contains("HandleProcessCorruptedStateExceptionsAttribute"))
                {
                    ShowMessage("PromptBox", "MainWindow29");
                    return;
                }
                ShowMessage("PromptBox", "数字无效");
            }

        }

        /// <summary>
        /// 连续测试按钮
        /// </summary>
        private void OnAutomaticStartClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Continuous testing needs exactly 200 rows; any other count shows a message and
                // starts nothing.
                if (testDataList.Count != 200)
                {
                    ShowMessage("PromptBox", "Maindps36");
                    return;
                }
                TestDataGrid.Items.Refresh();
                if (serial.IsOpen)
                {
                    // Clears every row's State and rewrites the cycle, start and stop texts
                    // through GetJudgeValue, as the single-step setup does.
                    foreach (var item in testDataList)
                    {
                        item.State = "";
                    }
                    TestDataGrid.Items.Refresh();
                    CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
                    TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
                    TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
                    if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
                    {
                        ShowMessage("PromptBox", "MainWindowStartLargerThanEnd");
                        return;
                    }
                    // testState 1 marks a continuous run as started. With the output off, only
                    // SetOutputEnabled(true) is called here, and StartAutomaticTest is not called
                    // in that branch.
                    testState = 1;
                    if (!outputEnabled)
                    {
                        SetOutputEnabled(true);
                    }
                    else
                    {
                        StartAutomaticTest();
                    }
                }
                else
                {
                    ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                }
            }
            catch (Exception ex)
            {
                // Only exceptions whose text names HandleProcessCorruptedStateExceptionsAttribute
                // show a message. Any other exception, such as a failed parse, ends the handler
                // silently.
                if (ex.ToString().Contains("HandleProcessCorruptedStateExceptionsAttribute"))
                {
                    ShowMessage("PromptBox", "MainWindow29");
                    return;
                }
            }
        }

        /// <summary>
        /// 正式连续测试开始
        /// </summary>
        private void StartAutomaticTest()
        {
            try
            {
                // Unlike single-step mode, currentStep here is the row being run, not the next
                // one, and AdvanceTestStep moves it on. stepElapsedSeconds is reset so the
                // countdown in UpdateDelayedState starts from the full Delayed value.
                remainingCycles = int.Parse(CycleTimesText.Text);
                NowCycleText.Text = GetJudgeValue("1", 200, 0, 0, 3);
                currentStep = int.Parse(TestStartText.Text);
                stepElapsedSeconds = 0;
                MarkRangePending(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                PatternText.AppendText(this.FindResource("MainWindowStaringLoopTest").ToString() + "\r");
                PatternText.ScrollToEnd();
                // Locks the inputs, enables the end and pause buttons, and disables the start
                // button until StopTest enables it again.
                SetTestInputsEnabled(false);
                TestEndBorder1.IsEnabled = true;
                TestEndBorder1.Background = ChangeSignalLamp("Transparent");
                AutomaticStartBorder.IsEnabled = false;
                AutomaticStartBorder.Background = ChangeSignalLamp("DarkGray");
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("Transparent");
                readTimerRunning = false;
                readTimer.Stop();
                Thread.Sleep(300);
                // State holds the step's delay in whole seconds followed by the text of the
                // resource "MainWindow8". Delayed must parse as an int, or the catch below ends the
                // start.
                testDataList[currentStep - 1].State = int.Parse(testDataList[currentStep - 1].Delayed).ToString() + this.FindResource("MainWindow8").ToString();
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testDataList[currentStep - 1]);
                testDataList[currentStep - 1].State = int.Parse(testDataList[currentStep - 1].Delayed).ToString() + this.FindResource("MainWindow8").ToString();
                TestDataGrid.Items.Refresh();
                var command = BuildOutputCommand(testDataList[currentStep - 1].Voltage, testDataList[currentStep - 1].Current);
                SendPortData(command, false);
                readTimer.Start();
                readTimerRunning = true;
            }
            catch (Exception e)
            {
                // Apart from the one named case, exceptions end the start with no message.
                if (e.ToString().Contains("HandleProcessCorruptedStateExceptionsAttribute"))
                {
                    ShowMessage("PromptBox", "MainWindow29");
                    return;
                }
            }
        }

        /// <summary>
        /// 暂停测试
        /// </summary>
        private void OnPauseClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A pause is accepted only while a continuous run is started (1) or continued (3).
                // testState becomes 4 even when the port is closed.
                if (testState == 1 || testState == 3)
                {
                    testState = 4;
                    if (serial.IsOpen)
                    {
                        AutomaticStartBorder.IsEnabled = false;
                        TestStartPauseBorder.IsEnabled = false;
                        TestStartPauseBorder.Background = ChangeSignalLamp("DarkGray");
                        CarryOnBorder.IsEnabled = true;
                        CarryOnBorder.Background = ChangeSignalLamp("Transparent");
                        PatternText.AppendText(this.FindResource("MainWindowTestPause").ToString() + "\r");
                        PatternText.ScrollToEnd();
                        // The output is switched off while currentStep and remainingCycles stay as
                        // they are, so ResumeTest can send the same row again.
                        if (outputEnabled)
                        {
                            SetOutputEnabled(false);
                        }
                        readTimer.Start();
                        readTimerRunning = true;
                    }
                    else
                    {
                        ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                    }
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// 继续测试
        /// </summary>
        private void OnCarryOnClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a paused run (testState 4) can be continued. It is marked 3, a state that
                // OnPauseClicked also accepts.
                if (testState == 4)
                {
                    testState = 3;
                    if (serial.IsOpen)
                    {
                        // When the output is off, this only switches it on and ResumeTest is not
                        // called here. ResumeTest sends the current step's voltage and current
                        // again.
                        if (!outputEnabled)
                        {
                            SetOutputEnabled(true);
                        }
                        else
                        {
                            ResumeTest();
                        }
                    }
                    else
                    {
                        ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 继续测试正式进行中
        /// </summary>
        private void ResumeTest()
        {
            // Swaps the pause and continue buttons back, then halts the read timer, reselects the
            // current row and sends its voltage and current again. stepElapsedSeconds is not reset
            // here.
            try
            {
                TestDataGrid.Items.Refresh();
                TestStartPauseBorder.IsEnabled = true;
                TestStartPauseBorder.Background = ChangeSignalLamp("Transparent");
                CarryOnBorder.IsEnabled = false;
                CarryOnBorder.Background = ChangeSignalLamp("DarkGray");
                PatternText.AppendText(this.FindResource("MainWindowTestContinued").ToString() + "\r");
                PatternText.ScrollToEnd();
                // Unlike the other send paths, there is no 300 ms wait between stopping the timer
                // and sending.
                readTimerRunning = false;
                readTimer.Stop();
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = currentStep - 1;
                NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testDataList[currentStep - 1]);
                var command = BuildOutputCommand(testDataList[currentStep - 1].Voltage, testDataList[currentStep - 1].Current);
                SendPortData(command, false);
                readTimer.Start();
                readTimerRunning = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The continuous-test end button leads to StopTest, which AdvanceTestStep also calls when
        /// the last cycle ends.
        /// </summary>
        private void OnTestStopClicked(object sender, RoutedEventArgs e)
        {
            StopTest();
        }

        /// <summary>
        /// 结束自动测试
        /// </summary>
        private void StopTest()
        {
            // Does the same reset as OnTestResetClicked and also returns the continuous-test
            // buttons to idle: start is enabled, and pause, end and continue are greyed out and
            // disabled. With the port closed, only a message is shown and no state changes.
            try
            {
                if (serial.IsOpen)
                {
                    // After AdvanceTestStep finishes the last cycle, currentStep is the start row
                    // and remainingCycles is 0, so the stop row is the one cleared; a stop row of
                    // 4 clears index 3.
                    if (currentStep == int.Parse(TestStartText.Text) && remainingCycles == 0)
                    {
                        testDataList[int.Parse(TestStopText.Text) - 1].State = "";
                    }
                    else
                    {
                        // Otherwise the row before currentStep is cleared, or index 0 when
                        // currentStep is 1.
                        if (currentStep - 2 < 0)
                        {
                            testDataList[currentStep - 1].State = "";
                        }
                        else
                        {
                            testDataList[currentStep - 2].State = "";
                        }
                    }
                    if (outputEnabled)
                    {
                        SetOutputEnabled(false);
                    }
                    TestDataGrid.Items.Refresh();
                    testState = -1;
                    AutomaticStartBorder.IsEnabled = true;
                    AutomaticStartBorder.Background = ChangeSignalLamp("Transparent");
                    SetTestInputsEnabled(true);
                    TestStartPauseBorder.IsEnabled = false;
                    TestEndBorder1.IsEnabled = false;
                    TestEndBorder1.Background = ChangeSignalLamp("DarkGray");
                    TestStartPauseBorder.Background = ChangeSignalLamp("DarkGray");
                    CarryOnBorder.Background = ChangeSignalLamp("DarkGray");
                    CarryOnBorder.IsEnabled = false;
                    // currentStep 0 and singleStepIdle true also reset the single-step state, so
                    // the next single-step press starts a fresh run.
                    currentStep = 0;
                    stepDelaySeconds = 0;
                    singleStepIdle = true;
                    NowCycleText.Text = NowStepsText.Text = "——";
                    TestDataGrid.SelectedIndex = int.Parse(TestStartText.Text) - 1;
                    TestDataGrid.ScrollIntoView(testDataList[int.Parse(TestStartText.Text) - 1]);
                    PatternText.AppendText(this.FindResource("MainWindowTestRunning").ToString() + "\r");
                    PatternText.ScrollToEnd();
                    TestSingleButton.IsEnabled = true;
                    readTimer.Start();
                    readTimerRunning = true;
                }
                else
                {
                    ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 时间变动
        /// </summary>
        private void UpdateDelayedState()
        {
            int selectedIndex = 0;
            try
            {
                selectedIndex = TestDataGrid.SelectedIndex;
                // Shows the remaining seconds for the row selected in the grid, which the test
                // keeps at currentStep - 1. A Delayed of 10 with 3 seconds elapsed shows 7 and the
                // "MainWindow8" text. With no selection the index is -1 and the catch skips the
                // update.
                testDataList[selectedIndex].State = (int.Parse(testDataList[selectedIndex].Delayed) - stepElapsedSeconds).ToString() + this.FindResource("MainWindow8").ToString();
                TestDataGrid.Items.Refresh();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 列进行，进入下一列
        /// </summary>
        private void AdvanceTestStep()
        {
            // Moves a continuous run to its next row and sends it, or ends the run through
            // StopTest once the last cycle is done. Trace with start 2, stop 4, 2 cycles and
            // currentStep 4: row 5 is past the stop row, so remainingCycles goes from 2 to 1, the
            // cycle shown goes from 1 to 2, and currentStep wraps to 2. The next time currentStep
            // is 4, remainingCycles reaches 0 and StopTest is called.
            try
            {
                readTimerRunning = false;
                readTimer.Stop();
                // Elapsed seconds restart from 0 for the row about to run.
                stepElapsedSeconds = 0;
                if (currentStep + 1 > int.Parse(TestStopText.Text))
                {
                    remainingCycles -= 1;
                    // The cycle display moves on only when another cycle follows, so the last
                    // cycle number stays shown until StopTest replaces it.
                    if (remainingCycles != 0)
                    {
                        NowCycleText.Text = GetJudgeValue((int.Parse(NowCycleText.Text) + 1).ToString(), 999, 0, 0, 3);
                    }
                    currentStep = int.Parse(TestStartText.Text);
                }
                else
                {
                    currentStep += 1;
                }
                // With no cycles left, currentStep already equals the start row, which makes
                // StopTest clear the stop row.
                if (remainingCycles == 0)
                {
                    StopTest();
                }
                else
                {
                    testDataList[currentStep - 1].State = int.Parse(testDataList[currentStep - 1].Delayed).ToString() + this.FindResource("MainWindow8").ToString();
                    // On a wrap, the stop row is cleared and the range is marked pending again.
                    // Otherwise only the row just finished, at index currentStep - 2, is cleared.
                    if (currentStep == int.Parse(TestStartText.Text))
                    {
                        testDataList[int.Parse(TestStopText.Text) - 1].State = "";
                        MarkRangePending(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
                    }
                    else
                    {
                        testDataList[currentStep - 2].State = "";
                    }
                    TestDataGrid.Items.Refresh();
                    TestDataGrid.SelectedIndex = currentStep - 1;
                    NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
                    TestDataGrid.ScrollIntoView(testDataList[currentStep - 1]);
                    // stepDelaySeconds takes the new row's Delayed value in seconds; text that
                    // does not parse as an int goes to the catch.
                    stepDelaySeconds = int.Parse(testDataList[currentStep - 1].Delayed);
                    var command = BuildOutputCommand(testDataList[currentStep - 1].Voltage, testDataList[currentStep - 1].Current);
                    SendPortData(command, false);
                    readTimer.Start();
                    readTimerRunning = true;
                }
            }
            catch (Exception)
            {
                // Restarts the timer stopped above and reports an invalid number, for example a
                // Delayed text that is not an integer. currentStep may already have moved on by
                // then.
                readTimer.Start();
                readTimerRunning = true;
                ShowMessage("PromptBox", "数字无效");
            }
        }

        /// <summary>
        /// 颜色初始化
        /// </summary>
        /// <param name="startRow">列表index</param>
        /// <param name="stopRow">列表index</param>
        private void MarkRangePending(int startRow, int stopRow)
        {
            // startRow and stopRow are 1-based and inclusive, so 3 and 5 mark indices 2, 3 and 4.
            // stopRow must not exceed the row count.
            for (int i = startRow - 1; i < stopRow; i++)
            {
                // Every row in the range gets the same pending text, replacing any State set
                // before, such as a countdown or a testing mark.
                testDataList[i].State = this.FindResource("MainWindowTVolitSettedS").ToString();
            }
            TestDataGrid.Items.Refresh();
        }

        /// <summary>
        /// 参数另存为
        /// </summary>
        private void OnSaveDataClicked(object sender, RoutedEventArgs e)
        {
            // Writes the whole testDataList to Maindpsfile.xml under dataFolder, replacing any
            // earlier save, and creates the folder if it is missing.
            try
            {
                string folder = dataFolder + @"\";
                string path = dataFolder + @"\Maindpsfile.xml";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // The file is recreated empty and its handle closed before the StreamWriter opens
                // it, so the append mode (true) writes into an empty file.
                File.Create(path).Close();
                //创建一个序列化类
                XmlSerializer xs = new XmlSerializer(typeof(List<TestDataModel>));
                //创建一个文件流
                StreamWriter sw = new StreamWriter(path, true);
                //序列化流中
                xs.Serialize(sw, testDataList);
                // Closing the writer flushes the XML to disk. Success and any failure each show
                // their own message.
                sw.Close();
                ShowMessage("PromptBox", "MainWindowTestNData2");
            }
            catch (Exception)
            {
                ShowMessage("PromptBox", "MainWindowTestNData3");
            }
        }

        /// <summary>
        /// 开始电压扫描
        /// </summary>
        private void OnVoltageScanStartClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (serial.IsOpen)
                {
                    // A step of zero or less is refused. Text that does not parse throws, and the
                    // catch ends the handler silently.
                    if (double.Parse(VScanProgressVoltageText.Text) <= 0)
                    {
                        ShowMessage("PromptBox", "MaindpsvoltageProgress");
                        return;
                    }
                    // scanMode 1 selects voltage scanning. With the output off, only
                    // SetOutputEnabled(true) is called here and StartVoltageScan is not.
                    scanMode = 1;
                    if (!outputEnabled)
                    {
                        SetOutputEnabled(true);
                    }
                    else
                    {
                        StartVoltageScan();
                    }
                }
                else
                {
                    ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 电压扫描的初始化工作
        /// </summary>
        private void StartVoltageScan()
        {
            // A parse failure here starts the read timer again and tells the user.
            readTimerRunning = false;
            readTimer.Stop();
            Thread.Sleep(300);
            byte[] command;
            try
            {
                // All four scan inputs are parsed and the first command is built before any
                // control changes, so bad input leaves the window as it was. scanPoint starts at
                // the start voltage, scanStep holds the value of VScanProgressVoltageText, and
                // scanElapsedSeconds restarts at 0.
                scanDelaySeconds = int.Parse(VScanDelayText.Text);
                scanElapsedSeconds = 0;
                scanPoint = double.Parse(VScanStartVoltageText.Text);
                scanStep = double.Parse(VScanProgressVoltageText.Text);
                // The first command pairs the start voltage with the scan's output current.
                command = BuildOutputCommand(VScanStartVoltageText.Text, VScanOutCurrentText.Text);
            }
            catch (Exception)
            {
                readTimer.Start();
                readTimerRunning = true;
                ShowMessage("PromptBox", "数字无效");
                return;
            }
            // While a voltage scan runs, its lamp and border turn red and
            // SetControlsEnabled(false) is called. Its run button is disabled and its stop button
            // enabled. The current-scan buttons are greyed out and CurrentScanCanvas is disabled.
            VoltageScanningLamp.Background = ChangeSignalLamp("Red");
            SetControlsEnabled(false);
            VoltageScanBorder.BorderBrush = ChangeSignalLamp("Red");
            VoltageScanRunBorder.Background = ChangeSignalLamp("DarkGray");
            VoltageScanRunBorder.IsEnabled = false;
            VoltageScanStopBorder.Background = ChangeSignalLamp("Transparent");
            VoltageScanStopBorder.IsEnabled = true;
            ElectricCurrentRunBorder.Background = ChangeSignalLamp("DarkGray");
            ElectricCurrentStopBorder.Background = ChangeSignalLamp("DarkGray");
            CurrentScanCanvas.IsEnabled = false;
            SendPortData(command, false);
            readTimer.Start();
            readTimerRunning = true;
        }

        /// <summary>
        /// 停止电压扫描
        /// </summary>
        private void OnVoltageScanStopClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // StopVoltageScan is called only with the port open; otherwise a message is shown.
                if (serial.IsOpen)
                {
                    StopVoltageScan();
                }
                else
                {
                    ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 开始电流扫描
        /// </summary>
        private void OnCurrentScanStartClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (serial.IsOpen)
                {
                    // Mirrors the voltage scan start: the current step must be above zero, and a
                    // refused step shows the same message key.
                    if (double.Parse(CScanProgressCurrentText.Text) <= 0)
                    {
                        ShowMessage("PromptBox", "MaindpsvoltageProgress");
                        return;
                    }
                    // scanMode 2 selects current scanning. With the output off, only the output is
                    // switched on here and StartCurrentScan is not called.
                    scanMode = 2;
                    if (!outputEnabled)
                    {
                        SetOutputEnabled(true);
                    }
                    else
                    {
                        StartCurrentScan();
                    }
                }
                else
                {
                    ShowMessage("PromptBox", "MaindpsSerialPortClosed");
                }
            }
            catch (Exception) { }
        }
    }
}
