/*
 * Runs a stepped test sequence over the rows of testData and handles the controls that set it up.
 * RunTestSequence and AdvanceToNextStep pick a row, turn its voltage and current text into a
 * 13-byte frame through BuildSetPointFrame, and pass it to SendPortData. They stop pollTimer
 * before each send and start it again afterwards. They share currentStep, remainingCycles and
 * isNewTestRun with StopTestRun, which clears them and sets isNewTestRun so the next run begins
 * again from the start step. The remaining handlers clamp typed or stepped values through
 * GetJudgeValue and GetStepValue, redraw the two dial scales and move their needles.
 */
using BravoNia.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region 自动测试
        /// <summary>
        /// 自动测试
        /// </summary>
        private void StopTestRun()
        {
            // Ends a run. It marks the step that last ran with the finished state, unlocks the
            // setup controls, clears the run state and sends one fixed 8-byte frame. Any exception
            // is swallowed, so a failure partway through leaves the later steps undone.
            try
            {
				// In demo mode the whole stop path runs without an open serial port; otherwise
				// only a dialog is shown.
				if (ComPort.IsOpen || isDemoMode)
				{
					// currentStep already points one past the step that was sent. If it has
					// wrapped to the start step with no cycles left, the step that ran last is the
					// stop step, so row index stop minus one gets the state.
					if (currentStep == int.Parse(TestStartText.Text) && remainingCycles == 0)
					{
						testData[int.Parse(TestStopText.Text) - 1].State = StringResources.StringLookup.ReturnString(4310);
					}
					else
					{
						// Otherwise the sent step is currentStep minus one, at row index
						// currentStep minus two. When currentStep is 1 that index would be
						// negative, so row 0 is marked instead.
						if (currentStep - 2 < 0)
						{
							testData[currentStep - 1].State = StringResources.StringLookup.ReturnString(4310);
						}
						else
						{
							testData[currentStep - 2].State = StringResources.StringLookup.ReturnString(4310);
						}
					}
					TestDataGrid.Items.Refresh();
					AutomaticStartBorder.IsEnabled = true;
					AutomaticStartBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
					SetControlsEnabled(true);
					TestStartPauseBorder.IsEnabled = false;
					TestStartPauseBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
					TestEndBorder1.IsEnabled = false;
					TestEndBorder1.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
					TestEndBorder2.IsEnabled = false;
					TestEndBorder2.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
					CarryOnBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
					CarryOnBorder.IsEnabled = false;
					// Zeroing currentStep and setting isNewTestRun makes the next RunTestSequence
					// call clear all row states and start from the start step, rather than resume.
					currentStep = 0;
					stepDelay = 0;
					stepFrame = new byte[13];
					isNewTestRun = true;
					runMode = -1;
					NowCycleText.Text = NowStepsText.Text = StringResources.StringLookup.ReturnString(1450);
					// Selection and scroll go back to the start row, so the grid shows where the
					// next run begins.
					TestDataGrid.SelectedIndex = int.Parse(TestStartText.Text) - 1;
					TestDataGrid.ScrollIntoView(testData[int.Parse(TestStartText.Text) - 1]);
					if (isNetworkMode)
					{
						ShowWifiStatusMessage(this.FindResource(StringResources.StringLookup.ReturnString(6354)).ToString());
					}
					else
					{
						ShowStatusMessage(this.FindResource(StringResources.StringLookup.ReturnString(6354)).ToString());
					}
					pollTimer.Stop();
					isPollRunning = false;
					Style style = (Style)this.FindResource(StringResources.StringLookup.ReturnString(1628));
					OpenButton.Style = style;
					OpenBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
					// isOutputOn is cleared here, so the next OnStepTestClick calls
					// SetOutput(true) before any step is sent.
					isOutputOn = false;
					// This frame is sent on its own, without going through BuildSetPointFrame. The
					// poll timer is stopped around the send and restarted afterwards.
					byte[] sendData = new byte[8] { 1, 6, 0, 18, 0, 0, 0, 0 };
					SendPortData(sendData, false, true);
					pollTimer.Start();
					isPollRunning = true;
				}
				else
				{
					OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(3720));
				}
			}
            catch (Exception)
            {
            }
        }

        //组合需要发的数据
        private byte[] BuildSetPointFrame(string str_vPreset, string str_iPreset)
        {
            // Builds a 13-byte frame whose bytes 7 to 10 carry the scaled voltage and current. The
            // other bytes are fixed, and the last two stay zero in this method.
            byte[] result = new byte[13] { 1, 16, 0, 8, 0, 2, 4, 0, 0, 0, 0, 0, 0 };
            try
            {
                // Each text is scaled to an integer count of its smallest unit, then rounded by
                // adding 0.5 before the cast truncates. For example, "12.34" with voltageDecimal 2
                // gives 1234.5, which casts to 1234 (0x04D2).
                byte[] vPreset = BitConverter.GetBytes((short)(double.Parse(str_vPreset) * Math.Pow(10, voltageDecimal) + 0.5));
                byte[] iPreset = BitConverter.GetBytes((short)(double.Parse(str_iPreset) * Math.Pow(10, currentDecimal) + 0.5));
                if (vPreset.Length == 2 && iPreset.Length == 2)
                {
                    // BitConverter gives the low byte first on a little-endian host, so the two
                    // bytes are stored swapped to put the high byte first. For 1234, result[7]
                    // becomes 0x04 and result[8] becomes 0xD2.
                    result[7] = vPreset[1];
                    result[8] = vPreset[0];
                    result[9] = iPreset[1];
                    result[10] = iPreset[0];
                }
            }
            catch (Exception)
            {
            }
            // If either text fails to parse, the exception is swallowed before any value byte is
            // written, and the frame comes back with zeros in bytes 7 to 10.
            return result;
        }
        #endregion

        #region 界面通用函数
        /// <summary>
        /// 手动测试部分按钮是否允许操作
        /// </summary>
        /// <param name="openPanel"></param>
        private void SetControlsEnabled(bool openPanel)
        {
            // Enables or locks all the setup and connection controls together, so the sequence,
            // its range and the link cannot change while a run holds them locked.
            TestStopCanvas.IsEnabled = openPanel;
            TestStartCanvas.IsEnabled = openPanel;
            CycleCanvas.IsEnabled = openPanel;
            ManualButton.IsEnabled = openPanel;
            AutomaticButton.IsEnabled = openPanel;
            TestDataGrid.IsEnabled = openPanel;
            BasicButton.IsEnabled = openPanel;
            MoreButton.IsEnabled = openPanel;
            OpenBorder.IsEnabled = openPanel;
            OnlineBorder.IsEnabled = openPanel;
            WifiwifiConnectBorder.IsEnabled = openPanel;
            WifiConnectBorder.IsEnabled = openPanel;
            // Enabling turns the two upgrade buttons on only when the serial port is open and
            // productCode differs from the looked-up value; otherwise they keep their current
            // state. Disabling always turns them off.
            if (openPanel)
            {
				if (ComPort.IsOpen && productCode != StringResources.StringLookup.ReturnString(4430))
				{
					FirmUpgradeButton.IsEnabled = openPanel;
					LogoUpgradeButton.IsEnabled = openPanel;
				}
			}
            else
            {
                FirmUpgradeButton.IsEnabled = openPanel;
                LogoUpgradeButton.IsEnabled = openPanel;
            }
            // The lamps follow the same flag. Enabling gives the save lamp, the run lamps and the
            // test border one resource and both stop lamps another. Disabling gives every lamp
            // that second resource, except the test border, which takes a third.
            if (openPanel)
            {
                SaveToLocalBorder.IsEnabled = true;
                SaveToLocalBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
                TestBorder.BorderBrush = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
                VoltageScanRunBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
                VoltageScanStopBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
                ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
                ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
            }
            else
            {
                SaveToLocalBorder.IsEnabled = false;
                SaveToLocalBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
                TestBorder.BorderBrush = ChangeSignalLamp(StringResources.StringLookup.ReturnString(6382));

                VoltageScanRunBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
                VoltageScanStopBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
                ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
                ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(3364));
            }
            VoltageScanCanvas.IsEnabled = openPanel;
            CurrentScanCanvas.IsEnabled = openPanel;
        }

        private void CycleTimesUp(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes the text and caret position to GetStepValue with a 0 to 999 range and +1.
                // The six spin handlers differ only in their text box, their range and the sign of
                // the sixth argument.
                int length = CycleTimesText.Text.Length;
                int selectionStart = CycleTimesText.SelectionStart;
                string str = GetStepValue(CycleTimesText.Text, selectionStart, 0, 999, 1, 1, 3);
                CycleTimesText.Text = str;
                // SelectionStart counts from the left. When the new text is longer, for example 99
                // becoming 100, the caret moves right by one so it stays at the same place counted
                // from the right end.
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
        private void CycleTimesDown(object sender, RoutedEventArgs e)
        {
            try
            {
                int length = CycleTimesText.Text.Length;
                int selectionStart = CycleTimesText.SelectionStart;
                // Same as CycleTimesUp but with -1, so a shorter result, such as 100 becoming 99,
                // moves the caret left by one.
                string str = GetStepValue(CycleTimesText.Text, selectionStart, 0, 999, 1, -1, 3);
                CycleTimesText.Text = str;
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
		private void TestStartUp(object sender, RoutedEventArgs e)
		{
			try
			{
				int length = TestStartText.Text.Length;
				int selectionStart = TestStartText.SelectionStart;
				// The start step spins within 0 to 200, and the caret is kept in place the same
				// way as for the cycle count.
				string str = GetStepValue(TestStartText.Text, selectionStart, 0, 200, 1, 1, 3);
				TestStartText.Text = str;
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
		private void TestStartDown(object sender, RoutedEventArgs e)
		{
			try
			{
				int length = TestStartText.Text.Length;
				int selectionStart = TestStartText.SelectionStart;
				string str = GetStepValue(TestStartText.Text, selectionStart, 0, 200, 1, -1, 3);
				TestStartText.Text = str;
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
		private void TestStopUp(object sender, RoutedEventArgs e)
		{
			try
			{
				int length = TestStopText.Text.Length;
				int selectionStart = TestStopText.SelectionStart;
				// The stop step uses the same 0 to 200 range as the start step.
				string str = GetStepValue(TestStopText.Text, selectionStart, 0, 200, 1, 1, 3);
				TestStopText.Text = str;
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
		private void TestStopDown(object sender, RoutedEventArgs e)
		{
			try
			{
				int length = TestStopText.Text.Length;
				int selectionStart = TestStopText.SelectionStart;
				string str = GetStepValue(TestStopText.Text, selectionStart, 0, 200, 1, -1, 3);
				TestStopText.Text = str;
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
		private void ReturnKeyFocusVoltageFirst(object sender, KeyEventArgs e)
        {
			// All three Return-key handlers behave the same: pressing Return moves focus to the
			// inVoltage box, and any exception from Focus is ignored.
			if (e.Key == Key.Return)
			{
				try
				{
					inVoltage.Focus();
				}
				catch
				{
				}
			}
		}
		private void ReturnKeyFocusVoltageSecond(object sender, KeyEventArgs e)
        {
			if (e.Key == Key.Return)
			{
				try
				{
					inVoltage.Focus();
				}
				catch
				{
				}
			}
		}
		private void ReturnKeyFocusVoltageThird(object sender, KeyEventArgs e)
        {
			if (e.Key == Key.Return)
			{
				try
				{
					inVoltage.Focus();
				}
				catch
				{
				}
			}
		}
		private void ValidateTestStopText(object sender, RoutedEventArgs e)
		{
			try
			{
				// GetJudgeValue gets 200 and 1, in the max-then-min order used in ApplyVoltageSet,
				// with 0 decimals. If it throws, the error dialog opens and the text is left as
				// typed.
				TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void ValidateCycleTimesText(object sender, RoutedEventArgs e)
		{
			try
			{
				// The cycle count is limited to 999 here, with a minimum of 1.
				CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void ValidateTestStartText(object sender, RoutedEventArgs e)
		{
			try
			{
				TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void ValidateSlaveAddress(object sender, RoutedEventArgs e)
		{
			try
			{
				// Slave addresses are limited to 1 to 255, for the serial and the network address
				// boxes alike.
				SlaveAddress.Text = GetJudgeValue(SlaveAddress.Text, 255, 1, 0, 3);
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void ValidateWifiSlaveAddress(object sender, RoutedEventArgs e)
		{
			try
			{
				WifiSlaveAddress.Text = GetJudgeValue(WifiSlaveAddress.Text, 255, 1, 0, 3);
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void ApplyVoltageSet(object sender, RoutedEventArgs e)
		{
			try
			{
				// The set voltage is capped twice: first by ClampMaxVoltage against the input
				// voltage, then by the dial maximum maxVoltageValue. The cap passed on is
				// therefore never above the drawn scale.
				double max = ClampMaxVoltage(maxVoltageValue0);
				if (max > maxVoltageValue)
				{
					max = maxVoltageValue;
				}
				VoltageSetText.Text = GetJudgeValue(VoltageSetText.Text, max, minVoltageValue, voltageDecimal, SignificantDigits);
				// The needle is set from the clamped text before the value is sent.
				// isVoltageEdited is cleared only if SendVoltageSetting returns without throwing.
				voltageNeedleRotate.Angle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
				SendVoltageSetting();
				isVoltageEdited = false;
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		//电压上限限制
		private double ClampMaxVoltage(double maxVolValue)
		{
			double max = maxVolValue;
			// Above an input of 6, the cap is kept 1.01 below the input voltage. With input 24 and
			// a cap of 30, 22.99 is returned. Non-numeric inVoltage text throws out to the caller.
			if (double.Parse(inVoltage.Text) > 6d)
			{
				if (max > double.Parse(inVoltage.Text) - 1.01)
				{
					max = double.Parse(inVoltage.Text) - 1.01;
				}
				else
				{
					// When the given cap is already at or below input minus 1.01, maxVoltageValue0
					// is returned rather than the argument; with input 40 and cap 30, that is what
					// comes back. At an input of 6 or less, the argument is returned unchanged.
					max = maxVoltageValue0;
				}
			}
			return max;
		}
		private void ApplyVoltageMax(object sender, RoutedEventArgs e)
		{
			try
			{
				// A maximum equal to the minimum is refused, because the dial would have a zero
				// span.
				if (double.Parse(VoltageMaxText.Text) == minVoltageValue0)
				{
					OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(6408));
					return;
				}
				else
				{
					VoltageMaxText.Text = GetJudgeValue(VoltageMaxText.Text, maxVoltageValue0, minVoltageValue, voltageDecimal, SignificantDigits);
				}
				// The scale is cleared and redrawn from the clamped text before maxVoltageValue is
				// stored. The needle angle is computed only afterwards, so it uses the new
				// maximum.
				VoltmeterCanvas.Children.Clear();
				DrawVoltmeterScale(minVoltageValue, double.Parse(VoltageMaxText.Text));
				maxVoltageValue = double.Parse(VoltageMaxText.Text);
				voltageNeedleRotate.Angle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void ApplyCurrentSet(object sender, RoutedEventArgs e)
		{
			try
			{
				// The set current has no input-voltage cap, only maxCurrentValue and
				// minCurrentValue. The poll timer is started and isPollRunning set only after the
				// setting has been sent.
				CurrentSetText.Text = GetJudgeValue(CurrentSetText.Text, maxCurrentValue, minCurrentValue, currentDecimal, SignificantDigits);
				currentNeedleRotate.Angle = CalculatePointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
				SendCurrentSetting();
				pollTimer.Start();
				isPollRunning = true;
			}
			catch (Exception)
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void ApplyCurrentMax(object sender, RoutedEventArgs e)
		{
			try
			{
				// Same zero-span refusal and the same redraw order as ApplyVoltageMax, applied to
				// the current dial.
				if (double.Parse(CurrentMaxText.Text) == minCurrentValue0)
				{
					OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(6408));
					return;
				}
				else
				{
					CurrentMaxText.Text = GetJudgeValue(CurrentMaxText.Text, maxCurrentValue0, minCurrentValue, currentDecimal, SignificantDigits);
				}
				CurrenterCanvas.Children.Clear();
				DrawCurrentScale(minCurrentValue, double.Parse(CurrentMaxText.Text));
				maxCurrentValue = double.Parse(CurrentMaxText.Text);
				currentNeedleRotate.Angle = CalculatePointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
			}
			catch
			{
				OpenADialogBox(StringResources.StringLookup.ReturnString(1882), StringResources.StringLookup.ReturnString(5396));
			}
		}
		private void RecordEditingColumn(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
		{
			try
			{
				// The column's display index is stored so that ValidateCellEdit, which runs when
				// the edit ends, knows which limits to apply. If no column is current, the
				// previous index stays.
				editingColumnIndex = TestDataGrid.CurrentColumn.DisplayIndex;
			}
			catch (Exception)
			{
			}
		}
		private void ValidateCellEdit(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
		{
			try
			{
				// Voltage cells get the same input-voltage cap as ClampMaxVoltage, but not the
				// dial maximum maxVoltageValue, and their lower bound is minVoltageValue0.
				double max = maxVoltageValue0;
				if (double.Parse(inVoltage.Text) > 6d)
				{
					if (max > double.Parse(inVoltage.Text) - 1.01)
					{
						max = double.Parse(inVoltage.Text) - 1.01;
                        if (max > maxVoltageValue0)
                        {
							max = maxVoltageValue0;
						}
					}
				}
				// The clamped text is written back into the editor TextBox before the edit
				// commits, so the row takes the clamped value. Column 2 takes whole numbers from 1
				// to 9999. Columns beyond 2 are written back unchanged, and an editor that is not
				// a TextBox throws and is ignored.
				string str = ((TextBox)e.EditingElement).Text;
				if (editingColumnIndex == 0)
				{
					str = GetJudgeValue(str, max, minVoltageValue0, voltageDecimal, SignificantDigits);
				}
				else if (editingColumnIndex == 1)
				{
					str = GetJudgeValue(str, maxCurrentValue0, minCurrentValue, currentDecimal, SignificantDigits);
				}
				else if (editingColumnIndex == 2)
				{
					str = GetJudgeValue(str, 9999, 1, 0, SignificantDigits);
				}
				((TextBox)e.EditingElement).Text = str;
			}
			catch (Exception)
			{
			}
		}
		#endregion
		#region Timer定时器中断程序
		private void AdvanceToNextStep()
		{
			try
			{
				// Moves the run on by one step. The timer is stopped and elapsedTime reset; then
				// currentStep either advances or, past the stop step, wraps to the start step and
				// uses up one cycle.
				pollTimer.Stop();
				isPollRunning = false;
				elapsedTime = 0;
				if (currentStep + 1 > int.Parse(TestStopText.Text))
				{
					remainingCycles--;
					// The cycle display goes up only while cycles remain. When remainingCycles
					// reaches 0, the run is passed to StopTestRun and nothing is sent.
					if (remainingCycles != 0)
					{
						NowCycleText.Text = GetJudgeValue((int.Parse(NowCycleText.Text) + 1).ToString(), 999, 0, 0, 3);
					}
					currentStep = int.Parse(TestStartText.Text);
				}
				else
				{
					currentStep++;
				}
				if (remainingCycles == 0)
				{
					StopTestRun();
				}
				else
				{
					// The new row shows its Delayed value followed by a looked-up suffix. With
					// start 3 and stop 5, moving on from step 5 wraps to 3, marks row index 4
					// finished and resets rows 3 to 5 through MarkStepsWaiting; otherwise only the
					// row before is marked.
					testData[currentStep - 1].State = int.Parse(testData[currentStep - 1].Delayed) + StringResources.StringLookup.ReturnString(6428);
					if (currentStep == int.Parse(TestStartText.Text))
					{
						testData[int.Parse(TestStopText.Text) - 1].State = StringResources.StringLookup.ReturnString(4310);
						MarkStepsWaiting(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
					}
					else
					{
						testData[currentStep - 2].State = StringResources.StringLookup.ReturnString(4310);
					}
					TestDataGrid.Items.Refresh();
					TestDataGrid.SelectedIndex = currentStep - 1;
					NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
					TestDataGrid.ScrollIntoView(testData[currentStep - 1]);
					// stepDelay and stepFrame hold the values for the step now running. The timer
					// code reads them, and they are reset in StopTestRun.
					stepDelay = int.Parse(testData[currentStep - 1].Delayed);
					stepFrame = BuildSetPointFrame(testData[currentStep - 1].Voltage, testData[currentStep - 1].Current);
					// The frame is sent while the timer is stopped, and the timer restarts only
					// after SendPortData returns.
					SendPortData(stepFrame, false, true);
					pollTimer.Start();
					isPollRunning = true;
				}
			}
			catch (Exception)
			{
			}
		}

		private int RefreshSelectedStepIndex()
		{
			int index = 0;
			try
			{
				// Shows the remaining delay in the selected row as Delayed minus elapsedTime, so
				// "10" with 3 elapsed shows 7 plus the suffix. With no row selected the index is
				// -1, the list access throws, and -1 is still returned.
				index = TestDataGrid.SelectedIndex;
				testData[index].State = (int.Parse(testData[index].Delayed) - elapsedTime).ToString() + StringResources.StringLookup.ReturnString(6428);
				TestDataGrid.Items.Refresh();
			}
			catch (Exception)
			{
			}
			return index;
		}
		#endregion
		#region 自动测试界面手动测试调用
        private void SwitchToAutomaticMode(object sender, RoutedEventArgs e)
        {
			try
			{
				// While modeSwitchCount is below 1, a call only counts up and changes nothing on
				// screen. Later calls show the automatic canvas and make the set-value column
				// editable.
				if (modeSwitchCount >= 1)
				{
					AutomaticCanvas.Visibility = Visibility.Visible;
					ManualCanvas.Visibility = Visibility.Hidden;
					SetValueColumn.IsReadOnly = false;
					SetValueColumn.Foreground = ChangeSignalLamp(StringResources.StringLookup.ReturnString(6434));
				}
				else
				{
					modeSwitchCount++;
				}
			}
			catch
			{
			}
		}
		private void SwitchToManualMode(object sender, RoutedEventArgs e)
		{
			try
			{
				// Switching to manual hides the automatic canvas, locks the set-value column and
				// gives it the other colour resource.
				AutomaticCanvas.Visibility = Visibility.Hidden;
				ManualCanvas.Visibility = Visibility.Visible;
				SetValueColumn.IsReadOnly = true;
				SetValueColumn.Foreground = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
			}
			catch
			{
			}
		}
		private void OnStepTestClick(object sender, RoutedEventArgs e)
		{
			try
			{
				TestDataGrid.Items.Refresh();
				if (ComPort.IsOpen || isDemoMode)
				{
					// runMode is set to 2 before either branch runs; StopTestRun sets it back to
					// -1.
					runMode = 2;
					// If isOutputOn is not set, SetOutput(true) runs first. The test sequence
					// itself runs on a later click.
					if (!isOutputOn)
					{
						SetOutput(true);
					}
					else
					{
						RunTestSequence();
					}
				}
				else
				{
					OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(3720));
				}
			}
			catch (Exception ex)
			{
				// Only an exception whose text contains the looked-up string opens a dialog; any
				// other exception is dropped without a message.
				if (ex.ToString().Contains(StringResources.StringLookup.ReturnString(6448)))
				{
					OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(6466));
					return;
				}
			}
		}
		private void RunTestSequence()
		{
			try
			{
				// Sends one step per call. Trace with start 3, stop 5 and 2 cycles: the first call
				// sets currentStep to 3 and remainingCycles to 2, sends row 3 and leaves
				// currentStep at 4.
				TestEndBorder2.IsEnabled = true;
				TestEndBorder2.Background = ChangeSignalLamp(StringResources.StringLookup.ReturnString(600));
				byte[] sendData;
				if (isNewTestRun)
				{
					// On a new run, every row State is cleared and the three range boxes are
					// clamped before the range is checked.
					foreach (TestDataModel testdatamodel in testData)
					{
						testdatamodel.State = "";
					}
					TestDataGrid.Items.Refresh();
					CycleTimesText.Text = GetJudgeValue(CycleTimesText.Text, 999, 1, 0, 3);
					TestStartText.Text = GetJudgeValue(TestStartText.Text, 200, 1, 0, 3);
					TestStopText.Text = GetJudgeValue(TestStopText.Text, 200, 1, 0, 3);
					// The start and stop values are clamped to 1..200 first, but each is still
					// checked only against the other. A value above the number of rows in
					// testData would throw when the list is indexed.
					if (int.Parse(TestStartText.Text) > int.Parse(TestStopText.Text))
					{
						OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(6486));
						return;
					}
					MarkStepsWaiting(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
					if (isNetworkMode)
					{
						ShowWifiStatusMessage(this.FindResource(StringResources.StringLookup.ReturnString(6522)).ToString());
					}
					else
					{
						ShowStatusMessage(this.FindResource(StringResources.StringLookup.ReturnString(6522)).ToString());
					}
				}
				pollTimer.Stop();
				isPollRunning = false;
				if (remainingCycles != 0)
				{
					// This matters only on a resumed run; on a new run remainingCycles is set
					// below and NowCycleText is overwritten. With 2 cycles and 1 left, it shows 2.
					NowCycleText.Text = GetJudgeValue((int.Parse(CycleTimesText.Text) - remainingCycles + 1).ToString(), 999, 0, 0, 3);
				}
				// The cursor has already wrapped to the start step with no cycles left, which
				// means the sequence is complete. The timer is restarted so polling goes on, and
				// no frame is sent.
				if (remainingCycles == 0 && currentStep == int.Parse(TestStartText.Text))
				{
					// Until StopTestRun sets isNewTestRun and zeroes currentStep, every later call
					// ends here with the completion dialog.
					pollTimer.Start();
					isPollRunning = true;
					OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(6542));
					return;
				}
				if (isNewTestRun)
				{
					// isNewTestRun is cleared here, so later calls take the resume branch until
					// StopTestRun sets it again. The setup controls stay locked for the whole run.
					isNewTestRun = false;
					SetControlsEnabled(false);
					currentStep = int.Parse(TestStartText.Text);
					testData[currentStep - 1].State = this.FindResource(StringResources.StringLookup.ReturnString(6568)).ToString();
					TestDataGrid.Items.Refresh();
					remainingCycles = int.Parse(CycleTimesText.Text);
					NowCycleText.Text = StringResources.StringLookup.ReturnString(6586);
				}
				else
				{
					// On a resumed call, the previous row is marked finished. When the cursor has
					// wrapped, the stop row is marked and the range reset, as in
					// AdvanceToNextStep.
					if (currentStep == int.Parse(TestStartText.Text))
					{
						testData[int.Parse(TestStopText.Text) - 1].State = StringResources.StringLookup.ReturnString(4310);
						MarkStepsWaiting(int.Parse(TestStartText.Text), int.Parse(TestStopText.Text));
					}
					else
					{
						testData[currentStep - 2].State = StringResources.StringLookup.ReturnString(4310);
					}
					testData[currentStep - 1].State = this.FindResource(StringResources.StringLookup.ReturnString(6568)).ToString();
					TestDataGrid.Items.Refresh();
				}
				TestDataGrid.SelectedIndex = currentStep - 1;
				NowStepsText.Text = GetJudgeValue(currentStep.ToString(), 200, 0, 0, 3);
				TestDataGrid.ScrollIntoView(testData[currentStep - 1]);
				sendData = BuildSetPointFrame(testData[currentStep - 1].Voltage, testData[currentStep - 1].Current);
				SendPortData(sendData, false, true);
				pollTimer.Start();
				isPollRunning = true;
				// currentStep advances after the send, so between calls it names the next step to
				// send. In the trace, sending row 5 sets remainingCycles to 1 and currentStep to
				// 3. The next pass sends 3, 4 and 5 again and leaves remainingCycles at 0, so the
				// call after that shows the completion dialog.
				if (currentStep + 1 > int.Parse(TestStopText.Text))
				{
					remainingCycles--;
					currentStep = int.Parse(TestStartText.Text);
				}
				else
				{
					currentStep++;
				}
			}
			catch (Exception ex)
			{
				if (ex.ToString().Contains(StringResources.StringLookup.ReturnString(6448)))
				{
					OpenADialogBox(StringResources.StringLookup.ReturnString(1136), StringResources.StringLookup.ReturnString(6466));
					return;
				}
			}
		}
		#endregion
	}
}
