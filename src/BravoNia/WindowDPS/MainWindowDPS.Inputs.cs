/*
 * Event handlers that check numbers typed into the panel's text boxes, write back the result of
 * GetJudgeValue, and show the "Scope_Outof_Max_Min" prompt if any step throws. Each call to
 * GetJudgeValue passes a maximum, a minimum, a decimal count and a fourth value of 3 or 4. The
 * VMAX and IMAX handlers redraw a meter scale and store the new upper limit in maxVoltageValue or
 * maxCurrentValue. The VSET and ISET handlers then use that limit as a cap, move the pointer and
 * resend the setting. Several voltage handlers also lower their ceiling from the number in
 * inVoltage.
 */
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
        #region 按钮事件
        private void SlaveAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The address is bounded to 1..255 with zero decimals. If anything throws, the box
                // keeps the text as typed and only the prompt appears.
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
                // The ceiling starts at the device maximum. It is lowered to inVoltage minus 1.01
                // only when inVoltage is above 6, and is then capped by the user's VMAX. Example:
                // device max 30, inVoltage 12, VMAX 8 gives 30, then 10.99, then 8. With inVoltage
                // 5 the input rule is skipped and the ceiling is min(30, VMAX).
                double maxValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6)
                {
                    if (maxValue > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxValue = double.Parse(inVoltage.Text) - 1.01;
                    }
                }
                if (maxValue > maxVoltageValue)
                {
                    maxValue = maxVoltageValue;
                }
                VoltageSetText.Text = GetJudgeValue(VoltageSetText.Text, maxValue, minVoltageValue, voltageDecimal, 4);
                // The pointer angle is scaled against maxVoltageValue, the drawn meter range, not
                // the tighter maxValue. This keeps the pointer consistent with the scale from
                // VMAX.
                voltagePointerRotate.Angle = GetPointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
                // The setting is resent only after the text has been replaced by the checked
                // value. If an earlier step throws, nothing is resent and isVoltageEditing stays
                // true.
                ResendVoltageSetting();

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
                // VMAX is bounded only by the device limits maxVoltageValue0 and minVoltageValue;
                // inVoltage is not considered here.
                VoltageMaxText.Text = GetJudgeValue(VoltageMaxText.Text, maxVoltageValue0, minVoltageValue, voltageDecimal, 4);
                // The old tick marks are cleared first; otherwise the new scale would be drawn on
                // top of them.
                VoltmeterCanvas.Children.Clear();
                DrawVoltmeterScale(minVoltageValue, double.Parse(VoltageMaxText.Text));
                // The new maximum is stored after the scale is drawn. It becomes the cap that the
                // next VSET click uses. If VoltageSetText does not parse on the next line, the new
                // scale and maximum are still kept and the prompt appears.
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
                // ISET is capped by maxCurrentValue, the IMAX last applied, rather than by the
                // device maximum.
                CurrentSetText.Text = GetJudgeValue(CurrentSetText.Text, maxCurrentValue, minCurrentValue, currentDecimal, 4);
                currentPointerRotate.Angle = GetPointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
                ResendCurrentSetting();

                // The editing flag is cleared only on success; when an exception is caught it
                // keeps its value.
                isCurrentEditing = false;
            }
            catch (Exception ex)
            {
                ShowMessage("PromptBox", "Scope_Outof_Max_Min");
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
                // IMAX is capped only by the device maximum; unlike VSET, no inVoltage rule
                // applies to current.
                double maxValue = maxCurrentValue0;
                // An IMAX equal to the device minimum shows a prompt and is not applied.
                if (double.Parse(CurrentMaxText.Text) == minCurrentValue0)
                {
                    ShowMessage("PromptBox", "Min");
                    return;
                }
                else
                {
                    // The lower bound is minCurrentValue, not the device minimum compared above.
                    CurrentMaxText.Text = GetJudgeValue(CurrentMaxText.Text, maxValue, minCurrentValue, currentDecimal, 4);
                }

                // Same order as VMAX: clear the canvas, redraw, store the new maximum, then move
                // the pointer. A later failure leaves the redrawn scale in place.
                CurrenterCanvas.Children.Clear();
                DrawCurrentScale(minCurrentValue, double.Parse(CurrentMaxText.Text));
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
        private void VScanOutCurrentText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Scan current fields use the fixed device limits, so a smaller IMAX does not
                // restrict them.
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
        private void VScanStartVoltageText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same inVoltage rule as VSET, but without the VMAX cap. The lower bound is the
                // device minimum minVoltageValue0. Example: device max 30 and inVoltage 20 give a
                // ceiling of 18.99.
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
                // The result replaces the text only if nothing above threw; a non-numeric
                // inVoltage triggers the prompt and leaves the entry unchanged.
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
        private void VScanStopVoltageText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stop voltage gets the same ceiling as the start voltage, so both ends of the
                // scan stay within the same window.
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
                // No start/stop ordering is checked here; each value is bounded independently.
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
        private void VScanProgressVoltageText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The step voltage uses the full voltage window as its range. It is not limited to
                // the span between start and stop.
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
        private void VScanDelayText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The delay is a whole number from 1 to 9999 (zero decimals).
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
        private void CScanOutVoltageText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The CC scan output voltage uses the same inVoltage-derived ceiling as the CV
                // scan fields.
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
        private void CScanStartCurrentText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // CC scan currents are bounded by the device limits, independent of IMAX and ISET.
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
        private void CScanStopCurrentText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stop current is bounded the same way as the start current; their order is
                // not compared.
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
        private void CScanProgressCurrentText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The step current shares the full device range, just like the start and stop
                // values.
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
        private void CScanDelayText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same 1 to 9999 whole-number range as the CV scan delay.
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
