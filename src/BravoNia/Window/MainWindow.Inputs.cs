/*
 * Handles the main window's input fields and test-sequence control, and sends a
 * network-configuration frame as UDP packets whose lengths carry the data. SendFramedPacket first
 * sends rounds of fixed-length packets, then fills the static wifiConfigFrame and sends each field
 * through SendRegisterPair. SendRegisterPair splits a value and its CRC8 into three packet lengths
 * and hands them to SendUdpPacket, which cycles the destination address through a shared counter.
 * The step-sequence methods share currentStep, remainingCycles, primaryStepCount and the testData
 * rows: AdvanceTestStep moves to the next row and sends its setpoint frame from
 * BuildSetpointFrame, and EndTestSequence marks the last row and resets the run. The LostFocus,
 * arrow-click and cell-edit handlers pass typed values through GetJudgeValue or GetStepValue with
 * each field's range before they are shown or sent.
 */
using BravoNia.Tool;
using System;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace BravoNia.Window
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : System.Windows.Window, IComponentConnector
	{

#pragma warning disable HAA0401
#pragma warning disable HAA0301
#pragma warning disable HAA0204
#pragma warning disable HAA0501
#pragma warning disable HAA0502
#pragma warning disable HAA0504
#pragma warning disable HAA0506
#pragma warning disable HAA0503
#pragma warning disable HAA0603
#pragma warning disable HAA0101
#pragma warning disable HAA0102
#pragma warning disable HAA0603
#pragma warning disable HAA0302
#pragma warning disable HAA0601

#pragma warning disable HAA0505

        /// <summary>
        /// Sends the configuration in a set order: 39 rounds of padding packets, then the frame
        /// length, SSID length, password CRC8 and a table constant, then the checksum and the four
        /// IP octets, and last one pair per SSID byte and per password byte at positions counting
        /// up from 9. Any failure is caught and ends the method without notice, and packets sent
        /// before it stay sent. Such failures include a frameLength too short for 9 header bytes
        /// plus the SSID and password, or a non-numeric IP part.
        /// </summary>
        private static void SendFramedPacket(int frameLength, string ssid, string password)
		{
			try
			{

				byte[] padding = new byte[515];

				// Each round sends lengths 515, 514, 513 and 512. Only the first advances the
				// address counter, so all four go to one address. Resetting padding to 515 at the
				// end makes the next round start with 515 again.
				for (int i = 0;i <39; i++)
				{
					SendUdpPacket(padding, true);
					padding = new byte[ 514];
					SendUdpPacket(padding, false);
					padding = new byte[513];
					SendUdpPacket(padding, false);
					padding = new byte[512];
					SendUdpPacket(padding, false);
					padding = new byte[  515];
				}
				// The frame is a static field replaced on each call. Within this method its bytes
				// feed the checksum below, which sums the whole frame, so bytes beyond those
				// written stay zero and add nothing.
				MainWindow.wifiConfigFrame = new byte[frameLength];
				SendRegisterPair(frameLength.ToString(), StringResources.StringTable.Get(1442));
				SendRegisterPair(ssid.Length.ToString(), StringResources.StringTable.Get(1320));
				byte[] passwordBytes = Encoding.Default.GetBytes(password);
				SendRegisterPair(Tool.Tool.CRC8(passwordBytes).ToString(), StringResources.StringTable.Get(4796));
				SendRegisterPair(StringResources.StringTable.Get(6388), StringResources.StringTable.Get(4804));
				// The local address is split on dots; the octets go into frame bytes 5–8 and are
				// sent as separate pairs after the checksum.
				string[] ipParts = MainWindow.localIpAddress.Split(new char[]
				{
					'.'
				});
				byte[] ssidBytes = Encoding.Default.GetBytes(ssid);
				MainWindow.wifiConfigFrame[0] = (byte)frameLength;
				MainWindow.wifiConfigFrame[1] = (byte)ssid.Length;
				MainWindow.wifiConfigFrame[2] = Tool.Tool.CRC8(passwordBytes);
				MainWindow.wifiConfigFrame[3] = (byte)int.Parse(StringResources.StringTable.Get(6388));
				MainWindow.wifiConfigFrame[4] = 0;
				// With fewer than four parts the method stops here, after the first four pairs
				// have been sent and before the checksum and the SSID and password bytes.
				if (ipParts.Length < 4)
				{
					return;
				}
				MainWindow.wifiConfigFrame[5] = (byte)int.Parse(ipParts[0]);
				MainWindow.wifiConfigFrame[6] = (byte)int.Parse(ipParts[1]);
				MainWindow.wifiConfigFrame[7] = (byte)int.Parse(ipParts[2]);
				MainWindow.wifiConfigFrame[8] = (byte)int.Parse(ipParts[3]);
				// SSID bytes start at offset 9 and the password bytes follow directly. For "ab"
				// and "xyz" the SSID takes 9–10 and the password 11–13, so frameLength must be at
				// least 14.
				for (int j = 0; j < ssid.Length; j++)
				{
					MainWindow.wifiConfigFrame[9 + j] = ssidBytes[j];
				}
				for (int k = 0; k < password.Length; k++)
				{
					MainWindow.wifiConfigFrame[9 + ssid.Length + k] = passwordBytes[k];
				}
				// The checksum is the low byte of the sum of every frame byte, so that it stays
				// within 0–255 as SendRegisterPair needs. It goes through a table format string and
				// is parsed back as hex.
				int checksum = MainWindow.wifiConfigFrame.Aggregate(0, (int current, byte item) => current + item) & 0xFF;
				string checksumHex = string.Format(StringResources.StringTable.Get(6398), checksum);
				string checksumText = Convert.ToInt32(checksumHex, 16).ToString();
				SendRegisterPair(checksumText, StringResources.StringTable.Get(4812));
				SendRegisterPair(ipParts[0], StringResources.StringTable.Get(4820));
				SendRegisterPair(ipParts[1], StringResources.StringTable.Get(6414));
				SendRegisterPair(ipParts[2], StringResources.StringTable.Get(6422));
				SendRegisterPair(ipParts[3], StringResources.StringTable.Get(6430));
				// Position carries on across both loops, so the SSID and password bytes get the
				// same offsets here as in the frame. ToString and PadLeft build strings that
				// SendRegisterPair parses back with int.Parse.
				int position = 9;
				foreach (byte ssidByte in ssidBytes)
				{
					SendRegisterPair(ssidByte.ToString().PadLeft(2, '0'), position.ToString().PadLeft(2, '0'));
					position++;
				}
				foreach (byte passwordByte in passwordBytes)
				{
					SendRegisterPair(passwordByte.ToString().PadLeft(2, '0'), position.ToString().PadLeft(2, '0'));
					position++;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sends one datagram to port 7001 at an address built from table strings and
		/// udpAddressCounter, which appears three times in the string. The counter goes up only
		/// when advanceAddress is true and stays between 1 and 100: from 100 it reaches 101 and is
		/// reset to 1. Failures are swallowed and nothing is sent, including an address string that
		/// IPAddress.Parse rejects.
		/// </summary>
		private static void SendUdpPacket(byte[] data , bool advanceAddress = false)
		{
			try
			{
                if (advanceAddress)
                {
                    MainWindow.udpAddressCounter++; 
                }
                if (!(MainWindow.udpAddressCounter < 101))
                {
                    MainWindow.udpAddressCounter = 1;
                }
				string address = StringResources.StringTable.Get(6438) + MainWindow.udpAddressCounter.ToString() + StringResources.StringTable.Get(1314) + MainWindow.udpAddressCounter.ToString() + StringResources.StringTable.Get(1314) + MainWindow.udpAddressCounter.ToString();
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(address), 7001);
				MainWindow.udpClient.Send(data, data.Length, remoteEP);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Encodes one value byte and its index as three packet lengths. The value is read as a
		/// decimal string and must fit 0–255 so its hex form has two digits, and CRC8 is taken over
		/// the value byte and the index byte. The first packet carries the high nibbles of CRC and
		/// value, the second 296 plus the index, and the third the low nibbles. If CRC8 gave 0xA7
		/// for value 5 at index 3, valueHex is "05" and the lengths are 40+0xA0=200, 299 and
		/// 40+0x75=157.
		/// </summary>
		private static void SendRegisterPair(string value , string index)
		{
			try
			{
				byte[] crcInput = new byte[2];
				string valueHex = Convert.ToString(int.Parse(value), 16).PadLeft(2, '0');
				crcInput[0] = (byte)Convert.ToInt32(valueHex, 16);
				crcInput[1] = (byte)int.Parse(index);
				string crcHex = Tool.Tool.CRC8(crcInput).ToString();
				crcHex = Convert.ToString(int.Parse(crcHex), 16).PadLeft(2, '0');
				string highNibbles = crcHex.Substring(0, 1) + valueHex.Substring(0, 1);
				valueHex = crcHex.Substring(1, 1) + valueHex.Substring(1, 1);
				byte[] packet = new byte[40 + Convert.ToInt32(highNibbles, 16)];
				// Only the first of the three packets advances the address, so all three of a pair
				// share one destination address.
				SendUdpPacket(packet, true);
				packet = new byte[296 + int.Parse(index)];
				SendUdpPacket(packet, false);
				packet = new byte[40 + Convert.ToInt32(valueHex, 16)];
				SendUdpPacket(packet, false);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Setting Handled rejects the typed text, so the table pattern describes what is refused,
		/// not what is allowed.
		/// </summary>
		private void OnNumericTextInput(object sender , TextCompositionEventArgs e)
		{
			e.Handled = new Regex(StringResources.StringTable.Get(6450)).IsMatch(e.Text);
		}

		/// <summary>
		/// Finishes or cancels a run: marks the row that last ran, re-enables the editing controls,
		/// turns the run buttons off, resets the step state and sends a fixed command. Without an
		/// open serial port or a Wi-Fi connection nothing changes and a message is shown.
		/// </summary>
		private void EndTestSequence()
		{
			try
			{
				if (this.serialPort.IsOpen || this.isWifiConnected)
				{
					// When AdvanceTestStep has wrapped back to the start row with no cycles left,
					// the row that just ran is the stop row. Otherwise it is the row before
					// currentStep: currentStep 5 marks testData[3], and currentStep 1 marks
					// testData[0] because index -1 does not exist.
					if (this.currentStep == int.Parse(this.TestStartText.Text) && this.remainingCycles == 0)
					{
						this.testData[int.Parse(this.TestStopText.Text) - 1].State = StringResources.StringTable.Get(4376);
					}
					else
					{
						if (this.currentStep - 2 < 0)
						{
							this.testData[this.currentStep - 1].State = StringResources.StringTable.Get(4376);
					}
					else
					{
						this.testData[this.currentStep - 2].State = StringResources.StringTable.Get(4376);
						}
					}
					this.TestDataGrid.Items.Refresh();
					this.AutomaticStartBorder.IsEnabled = true;
					this.AutomaticStartBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(600));
					this.SetControlsEnabled(true);
					this.TestStartPauseBorder.IsEnabled = false;
					this.TestStartPauseBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
					this.TestEndBorder1.IsEnabled = false;
					this.TestEndBorder1.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
					this.TestEndBorder2.IsEnabled = false;
					this.TestEndBorder2.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
					this.CarryOnBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
					this.CarryOnBorder.IsEnabled = false;
					this.currentStep = 0;
					this.stepDelayRemaining = 0;
					// The step counter starts again at 0, also when a run is cancelled part-way through a row.
					this.primaryStepCount = 0;
					// A fresh 13-byte zero frame replaces the last setpoint frame, and isNewRun
					// and primaryTestMode are set back to their start values.
					this.currentSetpointFrame = new byte[13];
					this.isNewRun = true;
					this.primaryTestMode = -1;
					this.NowCycleText.Text = this.NowStepsText.Text = StringResources.StringTable.Get(1450);
					// The grid goes back to the start row, so TestStartText must hold a number
					// from 1 to the row count. Otherwise the catch ends the method here and leaves
					// the rest of the reset undone.
					this.TestDataGrid.SelectedIndex = int.Parse(this.TestStartText.Text) - 1;
					this.TestDataGrid.ScrollIntoView(this.testData[int.Parse(this.TestStartText.Text) - 1]);
					AppendPatternText((this.FindResource(StringResources.StringTable.Get(6472))).ToString());
					Style style;
					// The poll timer is stopped while the fixed command is sent and started again
					// afterwards, with isPollRunning kept in step with it.
					this.pollTimer.Stop();
					this.isPollRunning = false;
					style = (Style)this.FindResource(StringResources.StringTable.Get(1628));
					this.OpenButton.Style = style;
					this.OpenBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(600));
					this.isOutputOn = false;
					byte[] command = new byte[]
					{
						1,
						6,
						0,
						18,
						0,
						0,
						0,
						0
					};
					this.SendPortData(command, false, true);
					this.pollTimer.Start();
					this.isPollRunning = true;
				}
				else
				{
					this.ShowMessage(StringResources.StringTable.Get(1136), StringResources.StringTable.Get(3768));
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds a 13-byte frame whose bytes 7–8 hold the voltage and 9–10 the current as 16-bit
		/// integers, scaled by 10^decimals and rounded by adding 0.5 before the cast. BitConverter
		/// bytes are written in reverse, which puts the high byte first on a little-endian machine.
		/// For "12.34" with voltageDecimal 2, 1234.5 casts to 1234 = 0x04D2, so frame[7] = 0x04 and
		/// frame[8] = 0xD2. If either string fails to parse, those bytes stay zero and the template
		/// frame is still returned.
		/// </summary>
		private byte[] BuildSetpointFrame(string voltage , string current)
		{
			byte[] frame = new byte[]
			{
				1,
				16,
				0,
				8,
				0,
				2,
				4,
				0,
				0,
				0,
				0,
				0,
				0
			};
			try
			{
				byte[] voltageBytes = BitConverter.GetBytes((short)(double.Parse(voltage) * Math.Pow(10.0, this.voltageDecimal) + 0.5));
				byte[] currentBytes = BitConverter.GetBytes((short)(double.Parse(current) * Math.Pow(10.0, this.currentDecimal) + 0.5));
				if (voltageBytes.Length == 2 && currentBytes.Length == 2)
				{
					frame[7] = voltageBytes[1];
					frame[8] = voltageBytes[0];
					frame[9] = currentBytes[1];
					frame[10] = currentBytes[0];
				}
			}
			catch (Exception)
			{
			}
			return frame;
		}

		/// <summary>
		/// Enables or disables the run-setup and connection controls together. The firmware and
		/// logo upgrade buttons are enabled only when the serial port is open and productCode
		/// differs from the table value, but they are always disabled when enabled is false. The
		/// scan lamps and border colours switch between table colours, and both stop lamps get the
		/// same colour either way.
		/// </summary>
		private void SetControlsEnabled(bool enabled)
		{
			this.TestStopCanvas.IsEnabled = enabled;
			this.TestStartCanvas.IsEnabled = enabled;
			this.CycleCanvas.IsEnabled = enabled;
			this.ManualButton.IsEnabled = enabled;
			this.AutomaticButton.IsEnabled = enabled;
			this.TestDataGrid.IsEnabled = enabled;
			this.BasicButton.IsEnabled = enabled;
			this.MoreButton.IsEnabled = enabled;
			this.OpenBorder.IsEnabled = enabled;
			this.OnlineBorder.IsEnabled = enabled;
			this.WifiwifiConnectBorder.IsEnabled = enabled;
			this.WifiConnectBorder.IsEnabled = enabled;
			if (enabled)
			{
				if (this.serialPort.IsOpen && this.productCode != StringResources.StringTable.Get(4496))
				{
					this.FirmUpgradeButton.IsEnabled = enabled;
					this.LogoUpgradeButton.IsEnabled = enabled;
				}
			}
			else
			{
				this.FirmUpgradeButton.IsEnabled = enabled;
				this.LogoUpgradeButton.IsEnabled = enabled;
			}
			if (enabled)
			{
				this.SaveToLocalBorder.IsEnabled = true;
				this.SaveToLocalBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(600));
				this.TestBorder.BorderBrush = ChangeSignalLamp(StringResources.StringTable.Get(600));
				this.VoltageScanRunBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(600));
				this.VoltageScanStopBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
				this.ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(600));
				this.ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
			}
			else
			{
				this.SaveToLocalBorder.IsEnabled = false;
				this.SaveToLocalBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
				this.TestBorder.BorderBrush = ChangeSignalLamp(StringResources.StringTable.Get(6500));
				this.VoltageScanRunBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
				this.VoltageScanStopBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
				this.ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
				this.ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringResources.StringTable.Get(3412));
			}
			this.VoltageScanCanvas.IsEnabled = enabled;
			this.CurrentScanCanvas.IsEnabled = enabled;
		}

		/// <summary>
		/// Steps the cycle count, up to 999, through GetStepValue at the caret position. When the
		/// returned text has a different length the caret moves one place right, otherwise it
		/// stays, so the caret follows the change in length.
		/// </summary>
		private void CycleTimesUpClick(object sender , RoutedEventArgs e)
		{
			try
			{
				int length = this.CycleTimesText.Text.Length;
				int selectionStart = this.CycleTimesText.SelectionStart;
				string text = this.GetStepValue(this.CycleTimesText.Text, selectionStart, 0, 999.0, 1.0, 1, 3);
				this.CycleTimesText.Text = text;
				if (length != this.CycleTimesText.Text.Length)
				{
					this.CycleTimesText.SelectionStart = selectionStart + 1;
				}
				else
				{
					this.CycleTimesText.SelectionStart = selectionStart;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Mirrors the up handler, but when the length changes the caret moves one place left.
		/// </summary>
		private void CycleTimesDownClick(object sender , RoutedEventArgs e)
		{
			try
			{
				int length = this.CycleTimesText.Text.Length;
				int selectionStart = this.CycleTimesText.SelectionStart;
				string text = this.GetStepValue(this.CycleTimesText.Text, selectionStart, 0, 999.0, 1.0, -1, 3);
				this.CycleTimesText.Text = text;
				if (length != this.CycleTimesText.Text.Length)
				{
					this.CycleTimesText.SelectionStart = selectionStart - 1;
				}
				else
				{
					this.CycleTimesText.SelectionStart = selectionStart;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same pattern as the cycle handlers, with an upper bound of 200; the TestStop pair below
		/// differs only in its field.
		/// </summary>
		private void TestStartUpClick(object sender , RoutedEventArgs e)
		{
			try
			{
				int length = this.TestStartText.Text.Length;
				int selectionStart = this.TestStartText.SelectionStart;
				string text = this.GetStepValue(this.TestStartText.Text, selectionStart, 0, 200.0, 1.0, 1, 3);
				this.TestStartText.Text = text;
				if (length != this.TestStartText.Text.Length)
				{
					this.TestStartText.SelectionStart = selectionStart + 1;
				}
				else
				{
					this.TestStartText.SelectionStart = selectionStart;
				}
			}
			catch (Exception)
			{
			}
		}

		private void TestStartDownClick(object sender , RoutedEventArgs e)
		{
			try
			{
				int length = this.TestStartText.Text.Length;
				int selectionStart = this.TestStartText.SelectionStart;
				string text = this.GetStepValue(this.TestStartText.Text, selectionStart, 0, 200.0, 1.0, -1, 3);
				this.TestStartText.Text = text;
				if (length != this.TestStartText.Text.Length)
				{
					this.TestStartText.SelectionStart = selectionStart - 1;
				}
				else
				{
					this.TestStartText.SelectionStart = selectionStart;
				}
			}
			catch (Exception)
			{
			}
		}

		private void TestStopUpClick(object sender , RoutedEventArgs e)
		{
			try
			{
				int length = this.TestStopText.Text.Length;
				int selectionStart = this.TestStopText.SelectionStart;
				string text = this.GetStepValue(this.TestStopText.Text, selectionStart, 0, 200.0, 1.0, 1, 3);
				this.TestStopText.Text = text;
				if (length != this.TestStopText.Text.Length)
				{
					this.TestStopText.SelectionStart = selectionStart + 1;
				}
				else
				{
					this.TestStopText.SelectionStart = selectionStart;
				}
			}
			catch (Exception)
			{
			}
		}

		private void TestStopDownClick(object sender , RoutedEventArgs e)
		{
			try
			{
				int length = this.TestStopText.Text.Length;
				int selectionStart = this.TestStopText.SelectionStart;
				string text = this.GetStepValue(this.TestStopText.Text, selectionStart, 0, 200.0, 1.0, -1, 3);
				this.TestStopText.Text = text;
				if (length != this.TestStopText.Text.Length)
				{
					this.TestStopText.SelectionStart = selectionStart - 1;
				}
				else
				{
					this.TestStopText.SelectionStart = selectionStart;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Pressing Return moves focus to inVoltage. Any other key is ignored and not marked
		/// handled.
		/// </summary>
		private void OnReturnKeyFocusVoltage(object sender , KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				try
				{
					this.inVoltage.Focus();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Bounds the stop step to a whole number up to 200. If GetJudgeValue throws, the text
		/// stays as typed and an error message is shown. The cycle, start and slave-address
		/// handlers below follow the same pattern with bounds 999, 200 and 255.
		/// </summary>
		private void TestStopTextLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				this.TestStopText.Text = this.GetJudgeValue(this.TestStopText.Text, 200.0, 1.0, 0, 3);
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		private void CycleTimesLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				this.CycleTimesText.Text = this.GetJudgeValue(this.CycleTimesText.Text, 999.0, 1.0, 0, 3);
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		private void TestStartLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				this.TestStartText.Text = this.GetJudgeValue(this.TestStartText.Text, 200.0, 1.0, 0, 3);
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		private void SlaveAddressLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				this.SlaveAddress.Text = this.GetJudgeValue(this.SlaveAddress.Text, 255.0, 1.0, 0, 3);
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		private void WifiSlaveAddressLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				this.WifiSlaveAddress.Text = this.GetJudgeValue(this.WifiSlaveAddress.Text, 255.0, 1.0, 0, 3);
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		/// <summary>
		/// The upper bound is the product voltage limit from ClampVoltageLimit, capped again by
		/// maxVoltageValue, the scale maximum set by VoltageMaxLostFocus. After bounding, the
		/// needle moves, the setting is sent and voltageInputLocked is cleared. A parse failure at
		/// any step shows the error message and leaves the lock as it was.
		/// </summary>
		private void VoltageSetLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				double limit = this.ClampVoltageLimit(this.maxVoltageValue0);
				if (limit > this.maxVoltageValue)
				{
					limit = this.maxVoltageValue;
				}
				this.VoltageSetText.Text = this.GetJudgeValue(this.VoltageSetText.Text, limit, this.minVoltageValue, this.voltageDecimal, this.displayDigits);
				this.voltageNeedleRotate.Angle = this.CalculateNeedleAngle(this.maxVoltageValue, this.minVoltageValue, double.Parse(this.VoltageSetText.Text));
				this.SendVoltageSetting();
				this.voltageInputLocked = false;
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		/// <summary>
		/// For the product named by the table entry the limit is maxVoltageValue0. Otherwise, when
		/// inVoltage exceeds 6, the limit is kept 1.01 below the input voltage: with a limit of 30,
		/// input 24 gives 22.99 and input 40 gives maxVoltageValue0. At 6 or below the limit passes
		/// through unchanged, and a non-numeric inVoltage throws to the caller.
		/// </summary>
		private double ClampVoltageLimit(double limit)
		{
			double result = limit;
			if (this.selectedProduct.name.Equals(StringResources.StringTable.Get(4138)))
			{
				result = this.maxVoltageValue0;
			}
			else if (double.Parse(this.inVoltage.Text) > 6.0)
			{
				if (result > double.Parse(this.inVoltage.Text) - 1.01)
				{
					result = double.Parse(this.inVoltage.Text) - 1.01;
				}
				else
				{
					result = this.maxVoltageValue0;
				}
			}
			return result;
		}

		/// <summary>
		/// After the check, the new maximum is bounded between minVoltageValue and
		/// maxVoltageValue0, and the voltmeter scale is cleared and redrawn. maxVoltageValue is
		/// updated before the needle angle is computed from the unchanged set value, so the angle
		/// uses the new scale.
		/// </summary>
		private void VoltageMaxLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				// A maximum equal to the minimum only shows a tip and is not applied.
				if (double.Parse(this.VoltageMaxText.Text) == this.minVoltageValue0)
				{
					this.ShowMessage(StringResources.StringTable.Get(1136), StringResources.StringTable.Get(6526));
					return;
				}
				else
				{
					this.VoltageMaxText.Text = this.GetJudgeValue(this.VoltageMaxText.Text, this.maxVoltageValue0, this.minVoltageValue, this.voltageDecimal, this.displayDigits);
				}
				this.VoltmeterCanvas.Children.Clear();
				this.DrawVoltmeterScale(this.minVoltageValue, double.Parse(this.VoltageMaxText.Text));
				this.maxVoltageValue = double.Parse(this.VoltageMaxText.Text);
				this.voltageNeedleRotate.Angle = this.CalculateNeedleAngle(this.maxVoltageValue, this.minVoltageValue, double.Parse(this.VoltageSetText.Text));
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		/// <summary>
		/// Unlike the voltage handler, this one restarts the poll timer after sending the current
		/// setting.
		/// </summary>
		private void CurrentSetLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				this.CurrentSetText.Text = this.GetJudgeValue(this.CurrentSetText.Text, this.maxCurrentValue, this.minCurrentValue, this.currentDecimal, this.displayDigits);
				this.currentNeedleRotate.Angle = this.CalculateNeedleAngle(this.maxCurrentValue, this.minCurrentValue, double.Parse(this.CurrentSetText.Text));
				this.SendCurrentSetting();
				this.currentInputLocked = false;
				this.pollTimer.Start();
				this.isPollRunning = true;
			}
			catch (Exception)
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		/// <summary>
		/// Mirrors VoltageMaxLostFocus for current, bounded by maxCurrentValue0 and
		/// minCurrentValue; a value equal to minCurrentValue0 only shows the tip.
		/// </summary>
		private void CurrentMaxLostFocus(object sender , RoutedEventArgs e)
		{
			try
			{
				double limit = this.maxCurrentValue0;
				if (double.Parse(this.CurrentMaxText.Text) == this.minCurrentValue0)
				{
					this.ShowMessage(StringResources.StringTable.Get(1136), StringResources.StringTable.Get(6526));
					return;
				}
				else
				{
					this.CurrentMaxText.Text = this.GetJudgeValue(this.CurrentMaxText.Text, limit, this.minCurrentValue, this.currentDecimal, this.displayDigits);
				}
				this.CurrenterCanvas.Children.Clear();
				this.DrawCurrentScale(this.minCurrentValue, double.Parse(this.CurrentMaxText.Text));
				this.maxCurrentValue = double.Parse(this.CurrentMaxText.Text);
				this.currentNeedleRotate.Angle = this.CalculateNeedleAngle(this.maxCurrentValue, this.minCurrentValue, double.Parse(this.CurrentSetText.Text));
			}
			catch
			{
				this.ShowMessage(StringResources.StringTable.Get(1882), StringResources.StringTable.Get(5514));
			}
		}

		/// <summary>
		/// Stores the column being edited for CellEditEnding, which picks its bounds by this index,
		/// so this handler must run first for each edit.
		/// </summary>
		private void BeginCellEdit(object sender , DataGridBeginningEditEventArgs e)
		{
			try
			{
				this.editingColumnIndex = this.TestDataGrid.CurrentColumn.DisplayIndex;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The voltage column limit is kept 1.01 below an input voltage above 6, capped at
		/// maxVoltageValue0, and exempt for the table-named product; input 24 with a limit of 30
		/// gives 22.99. Column 0 is voltage, 1 current, and 2 a whole number from 1 to 9999, while
		/// other columns keep the typed text. A non-numeric inVoltage or a non-TextBox editor
		/// throws before the text is written back, so the cell keeps what was typed.
		/// </summary>
		private void CellEditEnding(object sender , DataGridCellEditEndingEventArgs e)
		{
			try
			{
				double voltageLimit = this.maxVoltageValue0;
				if (double.Parse(this.inVoltage.Text) > 6.0)
				{
					if (this.selectedProduct.name.Equals(StringResources.StringTable.Get(4138)))
					{
						voltageLimit = this.maxVoltageValue0;
					}
					else if (voltageLimit > double.Parse(this.inVoltage.Text) - 1.01)
					{
						voltageLimit = double.Parse(this.inVoltage.Text) - 1.01;
						if (voltageLimit > this.maxVoltageValue0)
						{
							voltageLimit = this.maxVoltageValue0;
						}
					}
				}
				string text = (e.EditingElement as TextBox).Text;
				if (this.editingColumnIndex == 0)
				{
					text = this.GetJudgeValue(text, voltageLimit, this.minVoltageValue0, this.voltageDecimal, this.displayDigits);
				}
				else if (this.editingColumnIndex == 1)
				{
					text = this.GetJudgeValue(text, this.maxCurrentValue0, this.minCurrentValue, this.currentDecimal, this.displayDigits);
				}
				else if (this.editingColumnIndex == 2)
				{
					text = this.GetJudgeValue(text, 9999.0, 1.0, 0, this.displayDigits);
				}
				(e.EditingElement as TextBox).Text = text;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Moves the run to the next row of the step range and sends that row's setpoints;
		/// currentStep is 1-based, so row currentStep-1 is the one now running. Passing the stop
		/// step uses up one cycle and wraps to the start step, and when remainingCycles reaches
		/// zero the run ends through EndTestSequence instead. Take start 1, stop 3, remainingCycles
		/// 2 and currentStep 3: cycles drop to 1, NowCycleText goes up by one and currentStep
		/// becomes 1. Row 0 then shows its delay, the stop row is marked and MarkStepsPending gets
		/// 1 and 3.
		/// </summary>
		private void AdvanceTestStep()
		{
			try
			{
				this.pollTimer.Stop();
				this.isPollRunning = false;
				this.primaryStepCount = 0;
				if (this.currentStep + 1 > int.Parse(this.TestStopText.Text))
				{
					this.remainingCycles--;
					if (this.remainingCycles != 0)
					{
						this.NowCycleText.Text = this.GetJudgeValue((int.Parse(this.NowCycleText.Text) + 1).ToString(), 999.0, 0.0, 0, 3);
					}
					this.currentStep = int.Parse(this.TestStartText.Text);
				}
				else
				{
					this.currentStep++;
				}
				if (this.remainingCycles == 0)
				{
					this.EndTestSequence();
				}
				else
				{
					// The new row shows its Delayed count with a table suffix. The row before it
					// gets the same state EndTestSequence uses, or after a wrap the stop row does,
					// since that row ran last.
					this.testData[this.currentStep - 1].State = int.Parse(this.testData[this.currentStep - 1].Delayed).ToString() + StringResources.StringTable.Get(6546);
					if (this.currentStep != int.Parse(this.TestStartText.Text))
					{
						this.testData[this.currentStep - 2].State = StringResources.StringTable.Get(4376);
					}
					else
					{
						this.testData[int.Parse(this.TestStopText.Text) - 1].State = StringResources.StringTable.Get(4376);
						this.MarkStepsPending(int.Parse(this.TestStartText.Text), int.Parse(this.TestStopText.Text));
					}
					this.TestDataGrid.Items.Refresh();
					this.TestDataGrid.SelectedIndex = this.currentStep - 1;
					this.NowStepsText.Text = this.GetJudgeValue(this.currentStep.ToString(), 200.0, 0.0, 0, 3);
					this.TestDataGrid.ScrollIntoView(this.testData[this.currentStep - 1]);
					// stepDelayRemaining is loaded from the row's Delayed value before the frame
					// is sent and polling restarts.
					this.stepDelayRemaining = int.Parse(this.testData[this.currentStep - 1].Delayed);
					this.currentSetpointFrame = this.BuildSetpointFrame(this.testData[this.currentStep - 1].Voltage, this.testData[this.currentStep - 1].Current);
					this.SendPortData(this.currentSetpointFrame, false, true);
					this.pollTimer.Start();
					this.isPollRunning = true;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Shows the selected row's remaining delay as Delayed minus primaryStepCount, so 10 and 3
		/// give 7 with the table suffix, and returns the selected index. With no selection
		/// SelectedIndex is -1, the indexing throws and -1 is still returned. A non-numeric Delayed
		/// returns the index with no change.
		/// </summary>
		private int RefreshSelectedStepState()
		{
			int index = 0;
			try
			{
				index = this.TestDataGrid.SelectedIndex;
				this.testData[index].State = (int.Parse(this.testData[index].Delayed) - this.primaryStepCount).ToString() + StringResources.StringTable.Get(6546);
				this.TestDataGrid.Items.Refresh();
			}
			catch (Exception)
			{
			}
			return index;
		}
	}


}
