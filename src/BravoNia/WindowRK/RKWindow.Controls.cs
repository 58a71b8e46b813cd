using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// Handlers of the view's controls that the other RK files do not hold, and the helpers of
    /// the list test and the scans.
    /// </summary>
    public partial class RKWindow
    {
        /// <summary>
        /// Output on/off. The echo of register 0x0012 (HandleCommandFrame) sets the button.
        /// </summary>
        private void OnOpenButtonClick(object sender, RoutedEventArgs e)
        {
            if (serial.IsOpen)
            {
                SwitchOutput(!isOutputEnabled);
            }
            else
            {
                ShowMessage("RcStr4title", "RcStr4connPlease1127");
            }
        }

        /// <summary>
        /// Locks or unlocks the device panel (register 0x000F, read back as the lock state of
        /// each readout). lockText offers "Unlock" while the panel is locked.
        /// </summary>
        private void OnLockButtonClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (serial.IsOpen)
                {
                    bool locked = lockText.Content.ToString() == this.FindResource("UnlockText").ToString();
                    SendRegister(0x000F, locked ? 0 : 1);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// While a set value box has the focus, the readout leaves its text alone
        /// (HandleMonitorFrame); leaving the box sends its value and clears the flag.
        /// </summary>
        private void OnSetTextGotFocus(object sender, RoutedEventArgs e)
        {
            isEditingVoltageSet = sender == VoltageSetText;
            isEditingCurrentSet = sender == CurrentSetText;
        }

        private void OnSlaveAddressAddClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SlaveAddress.Text = GetJudgeValue((int.Parse(SlaveAddress.Text) + 1).ToString(), 255, 1, 0, 3);
            }
            catch (Exception)
            {
            }
        }

        private void OnSlaveAddressReduceClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SlaveAddress.Text = GetJudgeValue((int.Parse(SlaveAddress.Text) - 1).ToString(), 255, 1, 0, 3);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends the running list test (StopTest resets it and switches the output off).
        /// </summary>
        private void OnStopTestClick(object sender, RoutedEventArgs e)
        {
            StopTest();
        }

        /// <summary>
        /// Writes the brightness (register 0x0048) when the slider is let go.
        /// </summary>
        private void BrightSlider_Change(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SendRegister(0x0048, BrightSlider.Value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Attached to the button release: the grid scrolls to the unit being read again.
        /// </summary>
        private void OnSliderMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                scrollResetEnabled = true;
                Slider slider = sender as Slider;
                slider.Background = ChangeSignalLamp("#FF005788");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Attached to the button press: the grid stays where the user scrolls it.
        /// </summary>
        private void OnSliderMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                scrollResetEnabled = false;
                Slider slider = sender as Slider;
                slider.Background = ChangeSignalLamp("#FF006EC7");
            }
            catch (Exception)
            {
            }
        }

        private void OnVoltageChartClick(object sender, MouseButtonEventArgs e)
        {
            VoltageChartPopup.IsOpen = true;
        }

        private void OnCurrentChartClick(object sender, MouseButtonEventArgs e)
        {
            CurrentChartPopup.IsOpen = true;
        }

        /// <summary>
        /// Return in the password box sends the password to the calibration lock (register
        /// 0x0036); the device's echo opens and reads the calibration values.
        /// </summary>
        private void OnPasswordKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            try
            {
                if (serial.IsOpen)
                {
                    SendRegister(0x0036, int.Parse(PasswordText.Text));
                }
                else
                {
                    ShowMessage("RcStr4title", "RcStr4connPlease1127");
                }
            }
            catch (Exception)
            {
                ShowMessage("提示", "数字无效");
            }
        }

        /// <summary>
        /// Asks for confirmation; DealWriteSureWindowRK writes the calibration values.
        /// </summary>
        private void OnCalibrationWriteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                checkWindow.Owner = this;
                checkWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                checkWindow.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The chooser of the RD and DPS windows (SwitchToRDWindow, SwitchToDPSWindow).
        /// </summary>
        private void OnSwitchWindowClick(object sender, RoutedEventArgs e)
        {
            try
            {
                startWindow.Owner = this;
                startWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                startWindow.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The window is reused, so closing only asks (ExitSureWindowRK, ExitCancelWindow).
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            try
            {
                portInfoWindow.Owner = this;
                portInfoWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                portInfoWindow.Title = this.FindResource("RcStr4title").ToString();
                portInfoWindow.TitleLable.Content = portInfoWindow.Title;
                portInfoWindow.showText.Text = this.FindResource("IsCloseWindow").ToString();
                portInfoWindow.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks the main window for its language page.
        /// </summary>
        private void OnShowLanguagePageClick(object sender, RoutedEventArgs e)
        {
            showLanguagePage?.Invoke();
        }

        /// <summary>
        /// Shows the view of several units on one bus; the single-port link is closed first and
        /// the port is opened again with the multi-port receive handler.
        /// </summary>
        private void OnMultiplePortButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isOnline)
                {
                    OnlineCloseConfig();
                }
                BasicButton.Style = (Style)this.FindResource("titleButtonStyle");
                SeniorButton.Style = (Style)this.FindResource("titleButtonStyle");
                SinglePortCanvas.Visibility = Visibility.Hidden;
                MultiplePortCanvas.Visibility = Visibility.Visible;
                isBasicMode = false;
                isSeniorMode = false;
                isMultiPortView = true;
                LoadMultiPortData();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Puts the scan controls back after a scan and forgets the scan.
        /// </summary>
        private void ResetScanState()
        {
            activeScan = -1;
            scanReadingCount = 0;
            scanReadingsPerStep = 0;
            VoltageScanningLamp.Background = ChangeSignalLamp(DisabledColor);
            CurrentScanningLamp.Background = ChangeSignalLamp(DisabledColor);
            VoltageScanBorder.BorderBrush = ChangeSignalLamp(EnabledColor);
            CurrentScanBorder.BorderBrush = ChangeSignalLamp(EnabledColor);
            VoltageScanRunBorder.IsEnabled = true;
            VoltageScanRunBorder.Background = ChangeSignalLamp(EnabledColor);
            VoltageScanStopBorder.IsEnabled = false;
            VoltageScanStopBorder.Background = ChangeSignalLamp(DisabledColor);
            ElectricCurrentRunBorder.IsEnabled = true;
            ElectricCurrentRunBorder.Background = ChangeSignalLamp(EnabledColor);
            ElectricCurrentStopBorder.IsEnabled = false;
            ElectricCurrentStopBorder.Background = ChangeSignalLamp(DisabledColor);
            VoltageScanCanvas.IsEnabled = true;
            CurrentScanCanvas.IsEnabled = true;
            SetScanControlsEnabled(true);
        }

        /// <summary>
        /// Shows the output as off.
        /// </summary>
        private void ResetOutputState()
        {
            isOutputEnabled = false;
            OpenButton.Style = (Style)this.FindResource("OpenButton");
            OpenBorder.Background = ChangeSignalLamp("#FF666666");
        }

        /// <summary>
        /// Ends a scan: the output goes off and the scan controls come back.
        /// </summary>
        private void StopScan()
        {
            ResetScanState();
            SwitchOutput(false);
        }

        /// <summary>
        /// Next scan step, after scanReadingsPerStep readouts at the current one. scanValue holds
        /// the value sent last and scanStep the step; past the stop value the scan ends.
        /// </summary>
        private void NextScanStep()
        {
            try
            {
                scanReadingCount = 0;
                scanValue = Math.Round(scanValue + scanStep, activeScan == 1 ? voltageDecimal : currentDecimal);
                if (activeScan == 1)
                {
                    if (scanValue > double.Parse(VScanStopVoltageText.Text))
                    {
                        StopScan();
                        return;
                    }
                    SendPortData(BuildSetpointFrame(ChangeValue(scanValue, voltageDecimal, significantDigits), VScanOutCurrentText.Text), false, true);
                }
                else if (activeScan == 2)
                {
                    if (scanValue > double.Parse(CScanStopCurrentText.Text))
                    {
                        StopScan();
                        return;
                    }
                    SendPortData(BuildSetpointFrame(CScanOutVoltageText.Text, ChangeValue(scanValue, currentDecimal, significantDigits)), false, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brightness can be set only while the device runs its firmware; "/2^/" marks a device
        /// without one (HandleModelFrame).
        /// </summary>
        private void SetScreenBrightnessPercent(string firmwareVersion)
        {
            BrightSlider.IsEnabled = firmwareVersion != "/2^/";
        }
    }
}
