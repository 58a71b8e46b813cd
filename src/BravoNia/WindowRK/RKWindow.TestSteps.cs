/*
 * Drives the automatic step-list test. ResumeTest starts or continues a run over the grid rows
 * from TestStartText to TestStopText, AdvanceTestStep moves the run on by one row each time it is
 * called, and StopTest ends the run and restores the controls. They share currentStep, cycleCount,
 * isFreshRun, stepDelay and stepFrame; row numbers are one-based, so row n is testDataItems[n -
 * 1]. Each step's Voltage and Current text becomes a frame through BuildSetpointFrame, and
 * SendPortData sends it while pollTimer is stopped; the timer is started again after the send. Two
 * mode handlers switch between the automatic and manual panels.
 */
using System;
using System.Linq;
using System.Text;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// RKWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RKWindow
    {
        /// <summary>
        /// 结束自动测试并复位运行状态
        /// </summary>
        private void StopTest()
        {
            // Every exception is swallowed, so a failure partway through leaves the controls and
            // fields only partly reset.
            try
            {
                // With the port closed nothing is reset; only a message is shown.
                if (this.serial.IsOpen)
                {
                    // Chooses the row whose State is cleared. When currentStep is back at the
                    // start row with no cycles left, the run has just wrapped, so the row last run
                    // is the stop row. For example, with start 3 and stop 5, index 4 is cleared.
                    if (this.currentStep == int.Parse(TestStartText.Text) && this.cycleCount == 0)
                    {
                        testDataItems[int.Parse(TestStopText.Text) - 1].State = @"KYdFKtfv2M";
                    }
                    else if (this.currentStep - 2 < 0)
                    {
                        // When currentStep - 2 would be negative, the row at index currentStep - 1
                        // is cleared instead, for example index 0 when currentStep is 1.
                        testDataItems[this.currentStep - 1].State = @"KYdFKtfv2M";
                    }
                    else
                    {
                        testDataItems[this.currentStep - 2].State = @"KYdFKtfv2M";
                    }
                    // The grid is refreshed so that the State changes above are shown.
                    TestDataGrid.Items.Refresh();
                    // The controls return to the idle layout: automatic start is enabled, pause,
                    // both end borders and carry-on are disabled, and
                    // SetFunctionControlsEnabled(true) re-enables the function controls.
                    AutomaticStartBorder.IsEnabled = true;
                    AutomaticStartBorder.Background = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");
                    SetFunctionControlsEnabled(true);
                    TestStartPauseBorder.IsEnabled = false;
                    TestStartPauseBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                    TestEndBorder1.IsEnabled = false;
                    TestEndBorder1.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                    TestEndBorder2.IsEnabled = false;
                    TestEndBorder2.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                    CarryOnBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                    CarryOnBorder.IsEnabled = false;
                    // The run counters are cleared, and stepFrame becomes 13 zero bytes, the same
                    // length as the frames that BuildSetpointFrame returns.
                    this.currentStep = 0;
                    this.cycleStepIndex = 0;
                    this.stepDelay = 0;
                    this.stepFrame = new byte[13];
                    // With isFreshRun true, the next ResumeTest treats the run as fresh: it clears
                    // the states, checks the ranges and resets currentStep to the start row.
                    this.isFreshRun = true;
                    // runState -1 differs from the 2 that OnManualStartTestClick sets when a start
                    // is requested.
                    this.runState = -1;
                    NowCycleText.Text = NowStepsText.Text = StringResources.StringTable.KYdFKtfv2M(1450);
                    // The selection goes back to the start row. If TestStartText does not parse as
                    // a number, the catch ends the reset here.
                    TestDataGrid.SelectedIndex = int.Parse(TestStartText.Text) - 1;
                    TestDataGrid.ScrollIntoView(testDataItems[int.Parse(TestStartText.Text) - 1]);
                    ShowLog(this.FindResource(StringResources.StringTable.KYdFKtfv2M(6472)).ToString());
                    // Polling pauses while the fixed output frame is sent. Clearing
                    // isOutputEnabled means the next start from OnManualStartTestClick goes
                    // through SwitchOutput again.
                    this.pollTimer.Stop(); this.isPollTimerRunning = false;
                    OpenButton.Style = (System.Windows.Style)this.FindResource(StringResources.StringTable.KYdFKtfv2M(1628));
                    OpenBorder.Background = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");
                    this.isOutputEnabled = false;
                    byte[] outputOffFrame = new byte[] { 0x01, 0x06, 0x00, 0x12, 0x00, 0x00, 0x00, 0x00 };
                    SendPortData(outputOffFrame, false, true);
                    this.pollTimer.Start(); this.isPollTimerRunning = true;
                }
                else
                { ShowMessage(@"KYdFKtfv2M", @"4S4qJIsBKmmcMtBsFXFi"); }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 计时器，当选项插入计时器后运行
        /// </summary>
        private void AdvanceTestStep()
        {
            // Any exception, such as non-numeric start, stop or Delayed text, restarts the poll
            // timer and shows a message, so polling carries on.
            try
            {
                // cycleStepIndex restarts at 0 for the new step; MarkSelectedStep subtracts it
                // from the step's delay.
                this.pollTimer.Stop(); this.isPollTimerRunning = false;
                this.cycleStepIndex = 0;
                // Past the stop row the run wraps to the start row and one cycle is used up. When
                // the count reaches 0 the test ends through StopTest and no frame is sent.
                if (currentStep + 1 > int.Parse(TestStopText.Text))
                {
                    this.cycleCount--;
                    // NowCycleText shows the next cycle number only while cycles remain. For
                    // example, "1" becomes "2" when cycleCount drops from 3 to 2.
                    if (this.cycleCount != 0)
                    {
                        NowCycleText.Text = GetJudgeValue((int.Parse(NowCycleText.Text) + 1).ToString(), 999, 0, 0, 3);
                    }
                    this.currentStep = int.Parse(TestStartText.Text);
                }
                else
                {
                    this.currentStep++;
                }
                // A count of 0, reached on the last wrap, ends the run without sending a frame.
                if (this.cycleCount == 0)
                {
                    this.StopTest();
                }
                else
                {
                    // The new row's State starts as its Delayed value followed by a fixed suffix;
                    // MarkSelectedStep later rewrites the number as a remaining count.
                    testDataItems[this.currentStep - 1].State = int.Parse(testDataItems[this.currentStep - 1].Delayed).ToString() + @"GtHAb7t0tvksk3ULP9cLfaYn62T9GVX2nDb1";
                    // After a normal advance the previous row, at index currentStep - 2, is
                    // cleared. After a wrap the stop row is cleared instead, and MarkStepRange
                    // marks the start-to-stop range again for the new cycle.
                    if (this.currentStep != int.Parse(TestStartText.Text))
                    {
                        testDataItems[this.currentStep - 2].State = @"KYdFKtfv2M";
                    }
                    else
                    {
                        testDataItems[int.Parse(TestStopText.Text) - 1].State = @"KYdFKtfv2M";
                        MarkStepRange(int.Parse(this.TestStartText.Text), int.Parse(TestStopText.Text));
                    }
                    // The selection, NowStepsText (max 200, no decimals) and the scroll position
                    // follow the new row.
                    TestDataGrid.Items.Refresh(); TestDataGrid.SelectedIndex = this.currentStep - 1;
                    NowStepsText.Text = GetJudgeValue(this.currentStep.ToString(), 200, 0, 0, 3);
                    TestDataGrid.ScrollIntoView(testDataItems[this.currentStep - 1]);
                    // stepDelay receives the step's delay in the units of the Delayed column.
                    this.stepDelay = int.Parse(testDataItems[this.currentStep - 1].Delayed);
                    // The frame is kept in stepFrame as well as sent.
                    this.stepFrame = BuildSetpointFrame(testDataItems[this.currentStep - 1].Voltage, testDataItems[this.currentStep - 1].Current);
                    SendPortData(this.stepFrame, false, true); this.pollTimer.Start();
                    this.isPollTimerRunning = true;
                }
            }
            catch(Exception)
            {
                this.pollTimer.Start(); this.isPollTimerRunning = true;
                ShowMessage("提示", "数字无效");
            }
        }

        /// <summary>
        /// 循环运行行状态
        /// </summary>
        private int MarkSelectedStep()
        {
            // If the update below throws, the selected index already read is still returned.
            int selectIndex = 0;
            try
            {
                selectIndex = this.TestDataGrid.SelectedIndex;
                // The remaining time is the delay minus the elapsed count. For example, Delayed
                // "10" with cycleStepIndex 3 shows 7. If the update fails, the index read so
                // far is still returned.
                testDataItems[selectIndex].State = (int.Parse(testDataItems[selectIndex].Delayed) - cycleStepIndex).ToString() + @"GtHAb7t0tvksk3ULP9cLfaYn62T9GVX2nDb1";
                TestDataGrid.Items.Refresh();
            }
            catch (Exception)
            {

            }
            // ResumeTest and AdvanceTestStep keep the selected index at currentStep - 1, so this
            // normally names the row being run.
            return selectIndex;
        }

        /// <summary>
        /// 当鼠标点击自动时
        /// </summary>
        private void OnAutomaticModeSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            // Any exception is swallowed, so the panels simply stay as they were.
            try
            {
                // The first call only bumps automaticSelectCount; the automatic panel appears from the
                // second call on.
                if (this.automaticSelectCount >= 1)
                {
                    // The automatic panel is shown, the manual one is hidden, and TestEditBox
                    // becomes editable.
                    AutomaticCanvas.Visibility = System.Windows.Visibility.Visible;
                    ManualCanvas.Visibility = System.Windows.Visibility.Hidden;
                    TestEditBox.IsReadOnly = false;
                    TestEditBox.Foreground = ChangeSignalLamp(@"KYdFKtfv2M");
                }
                else
                {
                    this.automaticSelectCount++;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 当鼠标点击手动时
        /// </summary>
        private void OnManualModeSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Unlike the automatic handler, there is no call counter here, so every call
                // switches to the manual panel and makes TestEditBox read-only.
                AutomaticCanvas.Visibility = System.Windows.Visibility.Hidden;
                ManualCanvas.Visibility = System.Windows.Visibility.Visible;
                TestEditBox.IsReadOnly = true;
                TestEditBox.Foreground = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");
            }
            catch
            {

            }
        }

        /// <summary>
        /// 自动开始循环运行
        /// </summary>
        private void OnManualStartTestClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                TestDataGrid.Items.Refresh();
                if (this.serial.IsOpen)
                {
                    // isOutputEnabled decides between SwitchOutput for the first
                    // start and ResumeTest afterwards.
                    this.runState = 2;
                    // The first start switches the output on through SwitchOutput; later starts go
                    // straight to ResumeTest.
                    if (!this.isOutputEnabled) { SwitchOutput(true); }
                    else { ResumeTest(); }
                }
                else
                { ShowMessage(@"KYdFKtfv2M", @"4S4qJIsBKmmcMtBsFXFi"); }

            }
            catch (Exception ex)
            {
                // A message is shown only when the exception text contains a fixed marker; any
                // other exception is ignored.
                if (ex.ToString().Contains(@"KBe6EBzYld"))
                {
                    ShowMessage(@"KYdFKtfv2M", @"GtHAb7t0tvksk3ULP9cLfaYn62T9GVX2nDb1");
                    return;
                }
            }
        }

        /// <summary>
        /// 自动开始运行后
        /// </summary>
        private void ResumeTest()
        {
            try
            {
                // The end border is enabled first, so it stays enabled even when the range check
                // below returns early.
                TestEndBorder2.IsEnabled = true;
                TestEndBorder2.Background = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");
                // isFreshRun marks a fresh run: all states are cleared, the three fields are
                // normalised, and start must not exceed stop.
                if (this.isFreshRun)
                {
                    foreach (var item in testDataItems)
                    {
                        item.State = "";
                    }
                    this.TestDataGrid.Items.Refresh();
                    // The cycle count (max 999) and both row numbers (max 200) are normalised as
                    // whole numbers with a minimum of 1.
                    this.CycleTimesText.Text = GetJudgeValue(this.CycleTimesText.Text, 999, 1, 0, 3);
                    this.TestStartText.Text = GetJudgeValue(this.TestStartText.Text, 200, 1, 0, 3);
                    this.TestStopText.Text = GetJudgeValue(this.TestStopText.Text, 200, 1, 0, 3);
                    // For example, start 5 and stop 3 shows a message and returns with isFreshRun
                    // still true, so the next call repeats the fresh-run preparation.
                    if (int.Parse(this.TestStartText.Text) > int.Parse(this.TestStopText.Text))
                    {
                        ShowMessage(@"KYdFKtfv2M", @"bynAvSd5q8nciJIpePp5GFNMWebbXcm06mTIxRkUeKb"); return;
                    }
                    MarkStepRange(int.Parse(this.TestStartText.Text), int.Parse(TestStopText.Text));
                    ShowLog(this.FindResource(@"6CS6zdpSt7").ToString());
                }
                // The timer is stopped before the send; the early return below restarts it.
                this.pollTimer.Stop(); this.isPollTimerRunning = false;
                if (this.cycleCount != 0)
                {
                    // The shown cycle is the total minus the remaining count plus 1. For example,
                    // CycleTimesText "5" with cycleCount 3 shows 3.
                    NowCycleText.Text = GetJudgeValue((int.Parse(this.CycleTimesText.Text) - this.cycleCount + 1).ToString(), 999, 0, 0, 3);
                }
                // This return happens once the wrap below has used up the last cycle. StopTest
                // leaves currentStep at 0, so a fresh run passes this check unless the start row
                // is 0.
                if (this.cycleCount == 0 && this.currentStep == int.Parse(this.TestStartText.Text))
                {
                    pollTimer.Start(); this.isPollTimerRunning = true;
                    ShowMessage(@"KYdFKtfv2M", @"3z6Yh6mnY0w");
                    return;
                }
                if (this.isFreshRun)
                {
                    // isFreshRun is cleared, and its new value false also disables the function
                    // controls for the run.
                    isFreshRun = false; SetFunctionControlsEnabled(isFreshRun);
                    this.currentStep = int.Parse(this.TestStartText.Text);
                    testDataItems[this.currentStep - 1].State = this.FindResource(@"正运行").ToString();
                    TestDataGrid.Items.Refresh();
                    // cycleCount is loaded only on a fresh run; continuing runs keep the remaining
                    // count.
                    this.cycleCount = int.Parse(CycleTimesText.Text);
                    this.NowCycleText.Text = @"O7SYjR8V4Ixm3EUsvq";
                }
                else
                {
                    // A continuing run clears the previous row, or the stop row after a wrap and
                    // then re-marks the range, before marking the current row.
                    if (this.currentStep != int.Parse(this.TestStartText.Text))
                    {
                        testDataItems[this.currentStep - 2].State = @"KYdFKtfv2M";
                    }
                    else
                    {
                        testDataItems[int.Parse(TestStopText.Text) - 1].State = @"KYdFKtfv2M";
                        MarkStepRange(int.Parse(this.TestStartText.Text), int.Parse(TestStopText.Text));
                    }
                    testDataItems[this.currentStep - 1].State = this.FindResource(@"6CS6zdpSt7").ToString();
                    TestDataGrid.Items.Refresh();
                }
                // The selection and scroll follow the row being sent.
                TestDataGrid.SelectedIndex = this.currentStep - 1;
                NowStepsText.Text = GetJudgeValue(this.currentStep.ToString(), 200, 0, 0, 3);
                TestDataGrid.ScrollIntoView(testDataItems[this.currentStep - 1]);
                byte[] setpointFrame = BuildSetpointFrame(testDataItems[this.currentStep - 1].Voltage, testDataItems[this.currentStep - 1].Current);
                SendPortData(setpointFrame, false, true);
                pollTimer.Start(); this.isPollTimerRunning = true;
                // currentStep advances after the send, so between calls it names the next step;
                // StopTest's -2 offset depends on this. Past the stop row it wraps to the start
                // row and uses up one cycle.
                if (this.currentStep + 1 > int.Parse(TestStopText.Text))
                {
                    this.cycleCount--;
                    this.currentStep = int.Parse(this.TestStartText.Text);
                }
                else
                {
                    this.currentStep++;
                }
            }
            catch(Exception ex)
            {
                if (ex.ToString().Contains(@"KBe6EBzYld"))
                {
                    ShowMessage(@"KYdFKtfv2M", @"GtHAb7t0tvksk3ULP9cLfaYn62T9GVX2nDb1");
                    return;
                }
            }
        }

        /// <summary>
        /// 生成写入电压电流设置值的指令
        /// </summary>
        private byte[] BuildSetpointFrame(string voltageText, string currentText)
        {
            // Only bytes 7 to 10 are filled in below; bytes 0 to 6 are fixed, and bytes 11 and 12
            // stay 0 here.
            byte[] frame = new byte[] { 0x01, 0x10, 0x00, 0x08, 0x00, 0x02, 0x04, 0, 0, 0, 0, 0, 0 };
            try
            {
                // The text is scaled by 10 to the power of the decimal count, and 0.5 is added
                // before the cast truncates, so non-negative values round to the nearest unit. For
                // example, "12.34" with voltageDecimal 2 gives 1234.5, which becomes 1234.
                byte[] voltageBytes = BitConverter.GetBytes((short)(double.Parse(voltageText) * Math.Pow(10, this.voltageDecimal) + 0.5));
                byte[] currentBytes = BitConverter.GetBytes((short)(double.Parse(currentText) * Math.Pow(10, this.currentDecimal) + 0.5));
                // A short always converts to 2 bytes, so this check passes whenever both parses
                // succeed.
                if (voltageBytes.Length == 2 && currentBytes.Length == 2)
                {
                    // Each value is written high byte first on a little-endian host. For example,
                    // 1234 = 0x04D2 puts 0x04 in byte 7 and 0xD2 in byte 8.
                    frame[7] = voltageBytes[1];
                    frame[8] = voltageBytes[0];
                    frame[9] = currentBytes[1];
                    frame[10] = currentBytes[0];
                }
            }
            catch(Exception)
            { }
            // If either text fails to parse, the frame is returned with its value bytes still 0.
            return frame;
        }
    }
}
