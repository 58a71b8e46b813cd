/*
 * Runs single test steps and current scans of the supply over the serial port, and locks or frees
 * the window's inputs around them. StartCurrentScan pauses the read timer, reads the start point
 * and step into scanPoint and scanStep, and sends the first setpoint. AdvanceScanStep then moves
 * scanPoint one step per call, for a voltage or a current scan as scanMode says, until it passes
 * the stop value. Both stop methods set scanMode to -1 and write 0 to one register, and the click
 * handlers swallow any exception.
 */
using System;
using System.Threading;
using System.Windows;

namespace BravoNia.WindowDPS
{
    public partial class MainWindowDPS
    {
        /// <summary>
        /// 单步测试按钮
        /// </summary>
        private void OnTestSingleClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is sent unless the port is open; any exception in the handler is caught
                // and dropped without a message.
                if (serial.IsOpen)
                {
                    // As for the list test, a step waits for the output-on echo when the output is off.
                    testState = 2;
                    if (!outputEnabled)
                    {
                        SetOutputEnabled(true);
                    }
                    else
                    {
                        ExecuteTestStep();
                    }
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
        /// Only the list-test inputs are switched here; TestDataGrid is also switched by
        /// SetControlsEnabled, so whichever of the two runs last decides its state.
        /// </summary>
        private void SetTestInputsEnabled(bool enabled)
        {
            CycleTimesText.IsEnabled = enabled;
            TestStartText.IsEnabled = enabled;
            TestStopText.IsEnabled = enabled;
            TestDataGrid.IsEnabled = enabled;
        }

        // false locks the manual, test and scan-start controls while a scan runs; true frees them.
        private void SetControlsEnabled(bool enabled)
        {
            VoltageSetText.IsEnabled = enabled;
            CurrentSetText.IsEnabled = enabled;
            VoltageMaxText.IsEnabled = enabled;
            CurrentMaxText.IsEnabled = enabled;
            OpenBorder.IsEnabled = enabled;
            AutomaticStartBorder.IsEnabled = enabled;
            TestSingleButton.IsEnabled = enabled;
            TestDataGrid.IsEnabled = enabled;
            VoltageScanRunBorder.IsEnabled = enabled;
            ElectricCurrentRunBorder.IsEnabled = enabled;
            // Disabled run borders are painted DarkGray and enabled ones Transparent, so their
            // look follows their enabled state.
            VoltageScanRunBorder.Background = ChangeSignalLamp(enabled ? "Transparent" : "DarkGray");
            ElectricCurrentRunBorder.Background = ChangeSignalLamp(enabled ? "Transparent" : "DarkGray");
        }

        /// <summary>
        /// 电流扫描的初始化工作
        /// </summary>
        private void StartCurrentScan()
        {
            // Polling stops and 300 ms pass before anything is parsed or sent; every way out of
            // this method starts the read timer again.
            readTimerRunning = false;
            readTimer.Stop();
            Thread.Sleep(300);
            byte[] command;
            try
            {
                // A field that fails to parse jumps to the catch, which restarts polling and shows
                // a message without sending; fields parsed before the failure keep their new
                // values.
                scanDelaySeconds = int.Parse(CScanDelayText.Text);
                scanElapsedSeconds = 0;
                // The current scan keeps its present point and step in the same fields as the
                // voltage scan.
                scanPoint = double.Parse(CScanStartCurrentText.Text);
                scanStep = double.Parse(CScanProgressCurrentText.Text);
                command = BuildOutputCommand(CScanOutVoltageText.Text, CScanStartCurrentText.Text);
            }
            catch (Exception)
            {
                readTimer.Start();
                readTimerRunning = true;
                ShowMessage("PromptBox", "数字无效");
                return;
            }
            // From here the scan is committed: its lamp and border turn red, the manual controls
            // are locked, only the current-scan stop border stays usable, and the voltage-scan
            // side is greyed out.
            CurrentScanningLamp.Background = ChangeSignalLamp("Red");
            SetControlsEnabled(false);
            CurrentScanBorder.BorderBrush = ChangeSignalLamp("Red");
            ElectricCurrentStopBorder.Background = ChangeSignalLamp("Transparent");
            ElectricCurrentStopBorder.IsEnabled = true;
            VoltageScanStopBorder.Background = ChangeSignalLamp("DarkGray");
            VoltageScanCanvas.IsEnabled = false;
            // The first point, the start current at the fixed output voltage, goes out now; later
            // points come from AdvanceScanStep.
            SendPortData(command, false);
            readTimer.Start();
            readTimerRunning = true;
        }

        /// <summary>
        /// 扫描下一点，超过终点时停止
        /// </summary>
        private void AdvanceScanStep()
        {
            try
            {
                // scanElapsedSeconds restarts at 0 whenever a new point is taken, as it does in
                // StartCurrentScan.
                scanElapsedSeconds = 0;
                // Rounding to the display decimals keeps the sum from drifting: with 2 decimals,
                // 0.1 + 0.2 gives 0.3 instead of 0.30000000000000004.
                scanPoint = Math.Round(scanPoint + scanStep, scanMode == 1 ? voltageDecimal : currentDecimal);
                if (scanMode == 1)
                {
                    // The scan stops only when the new point exceeds the stop value, so a point
                    // equal to it is still sent: start 1.0, step 0.5 and stop 2.0 send 1.0, 1.5
                    // and 2.0, then stop at 2.5.
                    if (scanPoint > double.Parse(VScanStopVoltageText.Text))
                    {
                        StopVoltageScan();
                    }
                    else
                    {
                        SendPortData(BuildOutputCommand(scanPoint.ToString(), VScanOutCurrentText.Text), false);
                    }
                }
                else if (scanPoint > double.Parse(CScanStopCurrentText.Text))
                {
                    StopCurrentScan();
                }
                else
                {
                    SendPortData(BuildOutputCommand(CScanOutVoltageText.Text, scanPoint.ToString()), false);
                }
            }
            catch (Exception)
            {
            }
        }

        // The echo of register 73 restores the scan controls (HandleStatusFrame).
        private void StopVoltageScan()
        {
            scanMode = -1;
            // A Modbus function 6 frame that writes the value 0 to register 73 of unit 1.
            byte[] sendMsg = new byte[8] { 1, 6, 0, 73, 0, 0, 0, 0 };
            SendPortData(sendMsg, false);
        }

        // The echo of register 79 restores the scan controls (HandleStatusFrame).
        private void StopCurrentScan()
        {
            scanMode = -1;
            // A Modbus function 6 frame that writes the value 0 to register 79 of unit 1.
            byte[] sendMsg = new byte[8] { 1, 6, 0, 79, 0, 0, 0, 0 };
            SendPortData(sendMsg, false);
        }

        /// <summary>
        /// 停止电流扫描
        /// </summary>
        private void OnCurrentScanStopClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // With the port closed, only a message is shown and scanMode keeps its value.
                if (serial.IsOpen)
                {
                    StopCurrentScan();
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
    }
}
