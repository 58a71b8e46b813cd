using System;
using System.Windows;
using System.Windows.Controls;
using BravoNia;
using BravoNia.Model;
using System.Windows.Threading;

namespace BravoNia.WindowDPS
{
    /// <summary>
    /// MainWindowDPS.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowDPS : System.Windows.Window
    {
        #region 处理委托

        /// <summary>
        /// 异常控制器设置
        /// </summary>
        /// <param name="a"></param>
        private void ControllerSetting(byte[] a)
        {
            try
            {
                // Only 8-byte replies count. Bytes 2 and 3 form a big-endian code, and only codes
                // from 0x50 to 0xE0 copy the written values into the shown fields and turn the
                // write buttons back on.
                if (a.Length == 8)
                {
                    int setV = a[2] << 8 | a[3];
                    if ((setV >= 0x50 && setV <= 0xE0))
                    {
                        settingsWindow.VSETDataText.Text = settingsWindow.VSETDataTextW.Text;
                        settingsWindow.ISETDataText.Text = settingsWindow.ISETDataTextW.Text;
                        settingsWindow.SOVPDataText.Text = settingsWindow.SOVPDataTextW.Text;
                        settingsWindow.SOCPDataText.Text = settingsWindow.SOCPDataTextW.Text;
                        settingsWindow.SOPPDataText.Text = settingsWindow.SOPPDataTextW.Text;
                        settingsWindow.BLEDDataText.Text = settingsWindow.BLEDDataTextW.Text;
                        settingsWindow.MPREDataText.Text = settingsWindow.MPREDataTextW.Text;
                        settingsWindow.SINTDataText.Text = settingsWindow.SINTDataTextW.Text;
                        settingsWindow.SureButton.IsEnabled = true;
                        settingsWindow.WriteButtonBorder.IsEnabled = true;
                        settingsWindow.WriteButtonBorder.Background = ChangeSignalLamp("#2979ff");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 数据读取方法操作
        /// </summary>
        /// <param name="a"></param>
        private void ControllerDataRead(byte[] a)
        {
            // Raw values are divided by 10 to the power of the decimal count. For example, 1234
            // with 2 decimals becomes "12.34". This needs at least 19 bytes, and a shorter packet
            // throws to the caller.
            string voltageSettingTemp = ((a[3] << 8 | a[4])
                / Math.Pow(10.0, voltageDecimal)).ToString($"f{voltageDecimal}");

            string currentSettingTemp = ((a[5] << 8 | a[6])
                / Math.Pow(10.0, currentDecimal)).ToString($"f{currentDecimal}");

            string voltageOutTemp = ((a[7] << 8 | a[8])
                / Math.Pow(10.0, voltageDecimal)).ToString($"f{voltageDecimal}");

            string currentOutTemp = ((a[9] << 8 | a[10])
                / Math.Pow(10.0, currentDecimal)).ToString($"f{currentDecimal}");

            // Bytes 11 and 12 hold tenths. For example, 1234 becomes 123.4, clamped to 0..999.9
            // and then cut to 5 characters.
            string temperatureManagementTemp = GetJudgeValue((((a[11] << 8) | a[12]) / 10.0).ToString(), 999.9, 0, 1, 4);

            if (temperatureManagementTemp.Length > 5)
            {
                temperatureManagementTemp = temperatureManagementTemp.Substring(0, 5);
            }
            string brightnessAdjustmentTemp = (a[13] << 8 | a[14]).ToString();
            string infoPromptSoundTemp = (a[15] << 8 | a[16]).ToString();
            string effectConductorTemp = (a[17] << 8 | a[18]).ToString();


            // Each field and its W copy get the same clamped value, so ControllerSetting can later
            // restore the shown fields from the W copies.
            settingsWindow.VSETDataText.Text = settingsWindow.VSETDataTextW.Text =
                GetJudgeValue(voltageSettingTemp, maxVoltageValue0, minVoltageValue0, voltageDecimal, 4);

            settingsWindow.ISETDataText.Text = settingsWindow.ISETDataTextW.Text =
                GetJudgeValue(currentSettingTemp, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);

            // The protection limits may go one voltage unit and 0.1 current unit above the set
            // range, with 0 as the lower bound.
            settingsWindow.SOVPDataText.Text = settingsWindow.SOVPDataTextW.Text =
                GetJudgeValue(voltageOutTemp, maxVoltageValue0 + 1, 0, voltageDecimal, 4);

            settingsWindow.SOCPDataText.Text = settingsWindow.SOCPDataTextW.Text =
                GetJudgeValue(currentOutTemp, maxCurrentValue0 + 0.1, 0, currentDecimal, 4);

            settingsWindow.SOPPDataText.Text = settingsWindow.SOPPDataTextW.Text =
                temperatureManagementTemp;

            settingsWindow.BLEDDataText.Text = settingsWindow.BLEDDataTextW.Text =
                GetJudgeValue(brightnessAdjustmentTemp, 5, 0, 0, 1);

            settingsWindow.MPREDataText.Text = settingsWindow.MPREDataTextW.Text =
                GetJudgeValue(infoPromptSoundTemp, 1, 0, 0, 1);

            settingsWindow.SINTDataText.Text = settingsWindow.SINTDataTextW.Text =
                GetJudgeValue(effectConductorTemp, 1, 0, 0, 1);

            settingsWindow.DataNum.Content = "No." + dataNumber;
            settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            settingsWindow.Owner = this;
            // This blocks until the dialog closes. No further packets are handled in this method
            // until then.
            settingsWindow.ShowDialog();
        }


        #endregion

        #region 按钮事件
        private void SlaveAddress_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The slave address is held to the range 1 to 255, with at most 3 characters.
                SlaveAddress.Text = GetJudgeValue(SlaveAddress.Text, 255, 1, 0, 3);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        ///VSET 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VoltageSureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxValue = maxVoltageValue0;
                // The input voltage cap applies only above 6 V. At or below 6 V, only the VMAX
                // value limits the entry.
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (maxValue > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxValue = double.Parse(inVoltage.Text) - 1.01;
                    }
                }
                // The lower of the input cap and the VMAX dial maximum wins.
                if (maxValue > maxVoltageValue)
                {
                    maxValue = maxVoltageValue;
                }
                VoltageSetText.Text = GetJudgeValue(VoltageSetText.Text, maxValue, minVoltageValue, voltageDecimal, 4);
                voltagePointerRotate.Angle = GetPointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
                ResendVoltageSetting();

                // Clearing this flag lets later reads overwrite the voltage text box with the
                // device's set value.
                isVoltageEditing = false;
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// VMAX
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VMaxSureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // VMAX is limited by the device maximum. The dial is rebuilt before
                // maxVoltageValue changes, so the scale and the needle use the new top.
                VoltageMaxText.Text = GetJudgeValue(VoltageMaxText.Text, maxVoltageValue0, minVoltageValue, voltageDecimal, 4);
                VoltmeterCanvas.Children.Clear();
                DownloadVoltageMap(minVoltageValue, double.Parse(VoltageMaxText.Text));
                maxVoltageValue = (double.Parse(VoltageMaxText.Text));

                voltagePointerRotate.Angle = GetPointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// ISET
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentSureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This uses the dial maximum, not the device maximum, so ISET can never go above
                // IMAX.
                CurrentSetText.Text = GetJudgeValue(CurrentSetText.Text, maxCurrentValue, minCurrentValue, currentDecimal, 4);
                currentPointerRotate.Angle = GetPointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
                ResendCurrentSetting();

                // Clearing this flag lets later reads overwrite the current text box with the
                // device's set value.
                isCurrentEditing = false;
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// IMAX
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentMaxSureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxValue = maxCurrentValue0;
                // An IMAX equal to the device minimum shows a prompt and is kept as typed. The
                // dial is still rebuilt with that value.
                if (double.Parse(CurrentMaxText.Text) == minCurrentValue0)
                {
                    ShowMessage("PromptBox", "Min");
                }
                else
                {
                    CurrentMaxText.Text = GetJudgeValue(CurrentMaxText.Text, maxValue, minCurrentValue, currentDecimal, 4);
                }

                CurrenterCanvas.Children.Clear();
                DownloadCurrentMap(minCurrentValue, double.Parse(CurrentMaxText.Text));
                maxCurrentValue = (double.Parse(CurrentMaxText.Text));
                currentPointerRotate.Angle = GetPointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// CV扫描扫描电流
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanOutCurrentText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                VScanOutCurrentText.Text = GetJudgeValue(VScanOutCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        ///CV扫描起始电压设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStartVoltageText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Scan voltages use the same input voltage cap as VSET but ignore the VMAX dial.
                // The inner check cannot lower the value further, because maxValue is already
                // below maxVoltageValue0.
                double maxValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (maxValue > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxValue = double.Parse(inVoltage.Text) - 1.01;
                        if (maxValue > maxVoltageValue0)
                        {
                            maxValue = maxVoltageValue0;
                        }
                    }
                }
                VScanStartVoltageText.Text = GetJudgeValue(VScanStartVoltageText.Text, maxValue, minVoltageValue0, voltageDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        ///CV扫描结束电压设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStopVoltageText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (maxValue > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxValue = double.Parse(inVoltage.Text) - 1.01;
                        if (maxValue > maxVoltageValue0)
                        {
                            maxValue = maxVoltageValue0;
                        }
                    }
                }
                VScanStopVoltageText.Text = GetJudgeValue(VScanStopVoltageText.Text, maxValue, minVoltageValue0, voltageDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        ///CV扫描步进电压设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanProgressVoltageText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (maxValue > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxValue = double.Parse(inVoltage.Text) - 1.01;
                        if (maxValue > maxVoltageValue0)
                        {
                            maxValue = maxVoltageValue0;
                        }
                    }
                }
                // The step voltage uses the same bounds as the start and stop voltages, so its
                // smallest value is the device minimum voltage.
                VScanProgressVoltageText.Text = GetJudgeValue(VScanProgressVoltageText.Text, maxValue, minVoltageValue0, voltageDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// CV扫描时间设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanDelayText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The delay is a whole count from 1 to 9999. Each scan step waits for this many
                // reads.
                VScanDelayText.Text = GetJudgeValue(VScanDelayText.Text, 9999, 1, 0, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// CC扫描起始电压设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanOutVoltageText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (maxValue > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxValue = double.Parse(inVoltage.Text) - 1.01;
                        if (maxValue > maxVoltageValue0)
                        {
                            maxValue = maxVoltageValue0;
                        }
                    }
                }
                CScanOutVoltageText.Text = GetJudgeValue(CScanOutVoltageText.Text, maxValue, minVoltageValue0, voltageDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// CC扫描起始电流设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStartCurrentText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanStartCurrentText.Text = GetJudgeValue(CScanStartCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// CC扫描结束电流设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStopCurrentText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanStopCurrentText.Text = GetJudgeValue(CScanStopCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// CC扫描步进电流设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanProgressCurrentText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanProgressCurrentText.Text = GetJudgeValue(CScanProgressCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        /// <summary>
        /// CC扫描时间设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanDelayText_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanDelayText.Text = GetJudgeValue(CScanDelayText.Text, 9999, 1, 0, 4);
            }
            catch
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
            }
        }
        #endregion

    }
}
