/*
 * Handles the window's parameter inputs and the function-control lock. The spin handlers step the
 * cycle count and the start and stop rows through FormatNumber. The validators rewrite text boxes
 * through GetJudgeValue, and the setpoint and maximum handlers redraw the meter scales, move the
 * pointers and send setpoints. SetFunctionControlsEnabled enables or disables the controls a
 * running test must not touch, and StopTest and ResumeTest call it. When inVoltage is above 6, the
 * voltage limit is capped at inVoltage minus 1.01, both for the setpoint and for grid edits. Grid
 * edits are checked per column, using the column index that RecordEditColumn saved when editing
 * began.
 */
using System;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// RKWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RKWindow
    {
        /// <summary>
        /// 功能复位
        /// </summary>
        private void SetFunctionControlsEnabled(bool noOrYes)
        {
            // Each listed control simply takes the flag.
            TestStopCanvas.IsEnabled = noOrYes;
            TestStartCanvas.IsEnabled = noOrYes;
            CycleCanvas.IsEnabled = noOrYes;
            ManualButton.IsEnabled = noOrYes;
            AutomaticButton.IsEnabled = noOrYes;
            TestDataGrid.IsEnabled = noOrYes;
            BasicButton.IsEnabled = noOrYes;
            OpenBorder.IsEnabled = noOrYes;
            OnlineBorder.IsEnabled = noOrYes;

            // The upgrade buttons are enabled only when the port is open and connectedDeviceId
            // differs from a fixed string, but disabling always applies. A true call with the port
            // closed leaves them as they were.
            if (noOrYes)
            {
                if (this.serial.IsOpen && this.connectedDeviceId != @"O7SYjR8V4Ixm3EUsvq")
                {
                    FirmUpgradeButton.IsEnabled = noOrYes;
                    LogoUpgradeButton.IsEnabled = noOrYes;
                }
            }
            else
            {
                FirmUpgradeButton.IsEnabled = noOrYes;
                LogoUpgradeButton.IsEnabled = noOrYes;
            }
            // When enabling, SaveToLocalBorder and both run borders get the same lamp argument,
            // and both stop borders get the other. When disabling, all of them get the stop-border
            // argument. TestBorder gets the same brush in either case.
            if (noOrYes)
            {
                SaveToLocalBorder.IsEnabled = true;
                SaveToLocalBorder.Background = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");
                TestBorder.BorderBrush = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");

                VoltageScanRunBorder.Background = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");
                VoltageScanStopBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                ElectricCurrentRunBorder.Background = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");
                ElectricCurrentStopBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
            }
            else
            {
                SaveToLocalBorder.IsEnabled = false;
                SaveToLocalBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                TestBorder.BorderBrush = ChangeSignalLamp(@"O7SYjR8V4Ixm3EUsvq");

                VoltageScanRunBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                VoltageScanStopBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                ElectricCurrentRunBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
                ElectricCurrentStopBorder.Background = ChangeSignalLamp(@"KYdFKtfv2M");
            }
            // The scan canvases follow the flag like the controls above.
            VoltageScanCanvas.IsEnabled = noOrYes;
            CurrentScanCanvas.IsEnabled = noOrYes;
        }

        /// <summary>
        /// 自动循环加1
        /// </summary>
        private void CycleTimesIncrease(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The length and caret position are read before reformatting. If FormatNumber
                // changes the text's length, the caret moves one place right to stay on the same
                // digit; otherwise it stays where it was. The range here is 0 to 999.
                int length = CycleTimesText.Text.Length;
                int selectionStart = CycleTimesText.SelectionStart;
                string text = FormatNumber(CycleTimesText.Text, selectionStart, 0, 999, 1, 1, 3);
                CycleTimesText.Text = text;
                if (length != CycleTimesText.Text.Length)
                {
                    CycleTimesText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    CycleTimesText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 自动循环减1
        /// </summary>
        private void CycleTimesDecrease(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int length = CycleTimesText.Text.Length;
                int selectionStart = CycleTimesText.SelectionStart;

                // The same pattern as the increase handler, with a step of -1, and the caret moves
                // one place left when the length changes.
                string text = FormatNumber(CycleTimesText.Text, selectionStart, 0, 999, 1, -1, 3);
                CycleTimesText.Text = text;
                if (length != CycleTimesText.Text.Length)
                {
                    CycleTimesText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    CycleTimesText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 实时设置起始数据加1
        /// </summary>
        private void TestStartIncrease(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int length = TestStartText.Text.Length;
                int selectionStart = TestStartText.SelectionStart;

                // The same caret handling as CycleTimesIncrease, with the range 0 to 200 used for
                // row numbers.
                string text = FormatNumber(TestStartText.Text, selectionStart, 0, 200, 1, 1, 3);
                TestStartText.Text = text;
                if (length != TestStartText.Text.Length)
                {
                    TestStartText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    TestStartText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 实时设置起始数据减1
        /// </summary>
        private void TestStartDecrease(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int length = TestStartText.Text.Length;
                int selectionStart = TestStartText.SelectionStart;

                // Decreasing the start row moves the caret left when the text length changes.
                string text = FormatNumber(TestStartText.Text, selectionStart, 0, 200, 1, -1, 3);
                TestStartText.Text = text;
                if (length != TestStartText.Text.Length)
                {
                    TestStartText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    TestStartText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 实时设置截止数据加1
        /// </summary>
        private void TestStopIncrease(object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                int length = TestStopText.Text.Length;
                int selectionStart = TestStopText.SelectionStart;

                // Uses the same 0 to 200 range as the start row; ResumeTest later rejects a start
                // greater than the stop.
                string text = FormatNumber(TestStopText.Text, selectionStart, 0, 200, 1, 1, 3);
                TestStopText.Text = text;
                if (length != TestStopText.Text.Length)
                {
                    TestStopText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    TestStopText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 实时设置截止数据减1
        /// </summary>
        private void TestStopDecrease(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int length = TestStopText.Text.Length;
                int selectionStart = TestStopText.SelectionStart;

                // Decreasing the stop row moves the caret left when the text length changes.
                string text = FormatNumber(TestStopText.Text, selectionStart, 0, 200, 1, -1, 3);
                TestStopText.Text = text;
                if (length != TestStopText.Text.Length)
                {
                    TestStopText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    TestStopText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {

            }
        }

        private void OnReturnKeyFocusInVoltage(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return is handled; it moves focus to inVoltage, so the edited box loses focus.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                try { inVoltage.Focus(); }
                catch { }
            }
        }

        /// <summary>
        /// 实时数据截止实时输入框判断
        /// </summary>
        private void ValidateTestStop(object sender, System.Windows.RoutedEventArgs e)
        {
            // Normalised to a whole row number from 1 to 200. If GetJudgeValue throws, the text
            // stays as typed and a message is shown.
            try
            { TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3); }
            catch
            { ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq"); }
        }

        /// <summary>
        /// 自动循环输入框判断
        /// </summary>
        private void ValidateCycleTimes(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cycle count is normalised to a whole number from 1 to 999.
            try
            { CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3); }
            catch
            { ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq"); }
        }

        /// <summary>
        /// 实时数据开始输入框判断
        /// </summary>
        private void ValidateTestStart(object sender, System.Windows.RoutedEventArgs e)
        {
            // The start row uses the same 1 to 200 range as the stop row.
            try
            { TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3); }
            catch
            { ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq"); }
        }

        /// <summary>
        /// 地址输入框判断
        /// </summary>
        private void ValidateSlaveAddress(object sender, System.Windows.RoutedEventArgs e)
        {
            // The slave address is normalised to a whole number from 1 to 255.
            try
            { SlaveAddress.Text = GetJudgeValue(SlaveAddress.Text, 255, 1, 0, 3); }
            catch
            { ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq"); }
        }

        /// <summary>
        /// 电压设置值输入框判断
        /// </summary>
        private void ApplyVoltageSetpoint(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The limit is ClampMaxVoltage of maxVoltageValue0, then capped at
                // maxVoltageValue, the meter maximum. For example, inVoltage 12 and
                // maxVoltageValue0 30 give 10.99, and a maxVoltageValue of 8 then gives 8.
                double maxVInput = ClampMaxVoltage(this.maxVoltageValue0);
                if (maxVInput > this.maxVoltageValue) { maxVInput = this.maxVoltageValue; }
                VoltageSetText.Text = GetJudgeValue(VoltageSetText.Text, maxVInput, this.minVoltageValue, this.voltageDecimal, this.significantDigits);
                // The pointer angle comes from the meter range and the normalised setpoint.
                VoltageIndicator.Angle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
                // isVoltageSetChanged and isEditingVoltageSet are cleared only after the send, so an exception
                // above leaves them set.
                SendVoltageSetpoint(); isVoltageSetChanged = false; isEditingVoltageSet = false;
            }
            catch
            { ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq"); }
        }

        /// <summary>
        /// 输入电压是否大于或等于输出控制电压规范来控制max电压大小
        /// </summary>
        private double ClampMaxVoltage(double inputDefault)
        {
            double maxVInput = inputDefault;
            // Only an input voltage above 6 changes the limit. For example, inVoltage 12 caps any
            // larger inputDefault at 10.99. Otherwise the result is maxVoltageValue0, whatever
            // inputDefault was. Non-numeric inVoltage text throws to the caller.
            if (double.Parse(inVoltage.Text) > 6)
            {
                if (maxVInput > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVInput = double.Parse(inVoltage.Text) - 1.01;
                }
                else
                {
                    maxVInput = this.maxVoltageValue0;
                }
            }
            return maxVInput;
        }

        /// <summary>
        /// 电压最大值输入框判断
        /// </summary>
        private void ApplyMaxVoltage(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // An entry equal to minVoltageValue0 raises a warning and is not applied.
                if (double.Parse(VoltageMaxText.Text) == this.minVoltageValue0)
                {
                    ShowMessage(@"KYdFKtfv2M", @"A9yKCCeZNX15NJQ1SV5R1rW7l0hI4NqSqxAdrnN7");
                    return;
                }
                else
                {
                    // Clamped between minVoltageValue and maxVoltageValue0; unlike the setpoint,
                    // the input-voltage cap is not applied here.
                    VoltageMaxText.Text = GetJudgeValue(VoltageMaxText.Text, this.maxVoltageValue0, this.minVoltageValue, this.voltageDecimal, this.significantDigits);
                }
                // The canvas is cleared so that DrawVoltmeterScale draws the new scale on an empty
                // canvas.
                VoltmeterCanvas.Children.Clear();
                DrawVoltmeterScale(this.minVoltageValue, double.Parse(VoltageMaxText.Text));
                // maxVoltageValue is updated only after the redraw succeeds. ApplyVoltageSetpoint
                // uses it as a cap.
                maxVoltageValue = double.Parse(VoltageMaxText.Text);
                // The pointer is recalculated against the new range, keeping the current setpoint.
                VoltageIndicator.Angle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
            }
            catch
            { ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq"); }
        }

        /// <summary>
        /// 电流设置值输入框判断
        /// </summary>
        private void ApplyCurrentSetpoint(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A failure shows the voltage handler's message; the poll timer restarts only
                // after a successful send.
                CurrentSetText.Text = GetJudgeValue(CurrentSetText.Text, maxCurrentValue, minCurrentValue, currentDecimal, this.significantDigits);
                CurrentIndicator.Angle = CalculatePointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
                SendCurrentSetpoint(); isEditingCurrentSet = false;
                this.pollTimer.Start(); this.isPollTimerRunning = true;

            }
            catch (Exception)
            {
                ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq");
            }
        }

        /// <summary>
        /// 电流最大值输入框判断
        /// </summary>
        private void ApplyMaxCurrent(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The current maximum has no input-voltage cap; its upper bound is always
                // maxCurrentValue0.
                double maxCInput = this.maxCurrentValue0;
                // An entry equal to minCurrentValue0 raises a warning and is not applied.
                if (double.Parse(CurrentMaxText.Text) == this.minCurrentValue0)
                {
                    ShowMessage(@"KYdFKtfv2M", @"GtHAb7t0tvksk3ULP9cLfaYn62T9GVX2nDb1");
                    return;
                }
                else
                {
                    CurrentMaxText.Text = GetJudgeValue(CurrentMaxText.Text, maxCInput, minCurrentValue, currentDecimal, this.significantDigits);
                }
                // The redraw follows the same order as the voltage maximum: clear, draw, store
                // maxCurrentValue, then move the pointer.
                CurrenterCanvas.Children.Clear();
                DrawCurrentScale(minCurrentValue, double.Parse(CurrentMaxText.Text));
                maxCurrentValue = double.Parse(CurrentMaxText.Text);
                CurrentIndicator.Angle = CalculatePointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
            }
            catch
            { ShowMessage(@"B9oKBurfQ7", @"O7SYjR8V4Ixm3EUsvq"); }
        }

        /// <summary>
        /// 当编辑单元格正在开始
        /// </summary>
        private void RecordEditColumn(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            try
            {
                // DisplayIndex is the column's on-screen position, so reordering columns changes
                // which rule ValidateCellEdit applies.
                editColumnIndex = TestDataGrid.CurrentColumn.DisplayIndex;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 当编辑单元格刚刚结束
        /// </summary>
        private void ValidateCellEdit(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Caps the voltage limit in the same way as ClampMaxVoltage, but it keeps
                // maxVoltageValue0 when that is already lower and does not apply the meter
                // maximum.
                double maxVInput = this.maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (maxVInput > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxVInput = double.Parse(inVoltage.Text) - 1.01;
                        if (maxVInput > this.maxVoltageValue0) { maxVInput = this.maxVoltageValue0; }
                    }
                }
                // If the editor is not a TextBox the cast yields null, the exception is swallowed,
                // and the edit is left unchanged.
                string inputStr = ((e.EditingElement as System.Windows.Controls.TextBox).Text);
                // Column 0 takes a voltage and column 1 a current, each with its decimal count.
                // Column 2 takes a whole number from 1 to 9999. Other columns are written back
                // unchanged.
                switch (editColumnIndex)
                {
                    case 0:
                        inputStr = GetJudgeValue(inputStr, maxVInput, minVoltageValue0, this.voltageDecimal, this.significantDigits);
                        break;
                    case 1:
                        inputStr = GetJudgeValue(inputStr, maxCurrentValue0, minCurrentValue, this.currentDecimal, this.significantDigits);
                        break;
                    case 2:
                        inputStr = GetJudgeValue(inputStr, 9999, 1, 0, this.significantDigits);
                        break;
                }
                (e.EditingElement as System.Windows.Controls.TextBox).Text = inputStr;
            }
            catch (Exception)
            {

            }
        }

    }
}
