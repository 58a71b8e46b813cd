using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing.Imaging;
using System.Web.Script.Serialization;
using System.IO.Ports;
using System.Windows.Threading;
using System.Windows.Resources;

namespace BravoNia.WindowRK
{
    public partial class RKWindow : System.Windows.Window
    {
        /// <summary>
        /// Steps the voltage scan output current up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanOutCurrentIncrement(object sender, RoutedEventArgs e)
        {
            // All step handlers work the same way. They step the value through FormatNumber within
            // a minimum and maximum, write the result back, then put the caret back. Any exception
            // is swallowed, so a failure inside FormatNumber leaves the box unchanged and shows no
            // prompt.
            try
            {
                // The length is read before the rewrite so the caret can be corrected if
                // FormatNumber adds or drops a character.
                var length = VScanOutCurrentText.Text.Length;
                var selectionStart = VScanOutCurrentText.SelectionStart;
                // The caret position is passed in, so the result depends on where the caret sits.
                // The last argument is the direction, +1 here.
                var text = FormatNumber(VScanOutCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, significantDigits);
                VScanOutCurrentText.Text = text;
                // A carry can lengthen the text, for example 9.99 becoming 10.00. Moving the caret
                // one place right keeps the same distance from the end of the text.
                if (length != VScanOutCurrentText.Text.Length)
                {
                    VScanOutCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    VScanOutCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan output current down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanOutCurrentDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = VScanOutCurrentText.Text.Length;
                var selectionStart = VScanOutCurrentText.SelectionStart;
                var text = FormatNumber(VScanOutCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, significantDigits);
                VScanOutCurrentText.Text = text;
                // A borrow can shorten the text, for example 10.00 becoming 9.99, so the caret
                // moves one place left to keep its distance from the end.
                if (length != VScanOutCurrentText.Text.Length)
                {
                    VScanOutCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    VScanOutCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan start voltage up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanStartVoltageIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                // This starts from the fixed ceiling and lowers it only when the input voltage
                // calls for it.
                double maxVoltage = maxVoltageValue0;
                // When the input voltage reads above 6.0, the ceiling drops to 1.01 below it. An
                // input of 24.0 caps the setpoint at 22.99 unless maxVoltageValue0 is already
                // lower. At 6.0 or below, maxVoltageValue0 applies unchanged. If inVoltage is
                // empty or not a number, the parse throws into the empty catch and the box keeps
                // its old text.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                var length = VScanStartVoltageText.Text.Length;
                var selectionStart = VScanStartVoltageText.SelectionStart;
                var text = FormatNumber(VScanStartVoltageText.Text, selectionStart, voltageDecimal, maxVoltage, minVoltageValue0, 1, significantDigits);
                VScanStartVoltageText.Text = text;
                if (length != VScanStartVoltageText.Text.Length)
                {
                    VScanStartVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    VScanStartVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan start voltage down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanStartVoltageDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = VScanStartVoltageText.Text.Length;
                var selectionStart = VScanStartVoltageText.SelectionStart;
                // Stepping down uses maxVoltageValue0 as the ceiling, not the input-dependent one.
                var text = FormatNumber(VScanStartVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, significantDigits);
                VScanStartVoltageText.Text = text;
                if (length != VScanStartVoltageText.Text.Length)
                {
                    VScanStartVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    VScanStartVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan stop voltage up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanStopVoltageIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxVoltage = maxVoltageValue0;
                // Same ceiling as the start voltage: 1.01 below an input above 6.0, and never
                // above maxVoltageValue0.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                var length = VScanStopVoltageText.Text.Length;
                var selectionStart = VScanStopVoltageText.SelectionStart;
                var text = FormatNumber(VScanStopVoltageText.Text, selectionStart, voltageDecimal, maxVoltage, minVoltageValue0, 1, significantDigits);
                VScanStopVoltageText.Text = text;
                if (length != VScanStopVoltageText.Text.Length)
                {
                    VScanStopVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    VScanStopVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan stop voltage down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanStopVoltageDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = VScanStopVoltageText.Text.Length;
                var selectionStart = VScanStopVoltageText.SelectionStart;
                var text = FormatNumber(VScanStopVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, significantDigits);
                VScanStopVoltageText.Text = text;
                if (length != VScanStopVoltageText.Text.Length)
                {
                    VScanStopVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    VScanStopVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan step voltage up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanProgressVoltageIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxVoltage = maxVoltageValue0;
                // The step voltage shares the same input-dependent ceiling as the start and stop
                // voltages.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                var length = VScanProgressVoltageText.Text.Length;
                var selectionStart = VScanProgressVoltageText.SelectionStart;
                var text = FormatNumber(VScanProgressVoltageText.Text, selectionStart, voltageDecimal, maxVoltage, minVoltageValue0, 1, significantDigits);
                VScanProgressVoltageText.Text = text;
                if (length != VScanProgressVoltageText.Text.Length)
                {
                    VScanProgressVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    VScanProgressVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan step voltage down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanProgressVoltageDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = VScanProgressVoltageText.Text.Length;
                var selectionStart = VScanProgressVoltageText.SelectionStart;
                var text = FormatNumber(VScanProgressVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, significantDigits);
                VScanProgressVoltageText.Text = text;
                if (length != VScanProgressVoltageText.Text.Length)
                {
                    VScanProgressVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    VScanProgressVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan delay up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanDelayIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = VScanDelayText.Text.Length;
                var selectionStart = VScanDelayText.SelectionStart;
                // The delay is a whole number from 1 to 9999 with no decimals. StartVoltageScan
                // reads it with int.Parse, which throws on a decimal point.
                var text = FormatNumber(VScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, 1, significantDigits);
                VScanDelayText.Text = text;
                if (length != VScanDelayText.Text.Length)
                {
                    VScanDelayText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    VScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the voltage scan delay down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void VScanDelayDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = VScanDelayText.Text.Length;
                var selectionStart = VScanDelayText.SelectionStart;
                // Same 1 to 9999 whole-number range as stepping up.
                var text = FormatNumber(VScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, -1, significantDigits);
                VScanDelayText.Text = text;
                if (length != VScanDelayText.Text.Length)
                {
                    VScanDelayText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    VScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan output voltage up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanOutVoltageIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxVoltage = maxVoltageValue0;
                // The fixed output voltage of the current scan is held under the same
                // input-dependent ceiling as the voltage scan setpoints.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                var length = CScanOutVoltageText.Text.Length;
                var selectionStart = CScanOutVoltageText.SelectionStart;
                var text = FormatNumber(CScanOutVoltageText.Text, selectionStart, voltageDecimal, maxVoltage, minVoltageValue0, 1, significantDigits);
                CScanOutVoltageText.Text = text;
                if (length != CScanOutVoltageText.Text.Length)
                {
                    CScanOutVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    CScanOutVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan output voltage down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanOutVoltageDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanOutVoltageText.Text.Length;
                var selectionStart = CScanOutVoltageText.SelectionStart;
                var text = FormatNumber(CScanOutVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, significantDigits);
                CScanOutVoltageText.Text = text;
                if (length != CScanOutVoltageText.Text.Length)
                {
                    CScanOutVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    CScanOutVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan start current up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanStartCurrentIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanStartCurrentText.Text.Length;
                var selectionStart = CScanStartCurrentText.SelectionStart;
                // Current boxes use maxCurrentValue0 and minCurrentValue0 with currentDecimal
                // places; no input-voltage limit applies to them.
                var text = FormatNumber(CScanStartCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, significantDigits);
                CScanStartCurrentText.Text = text;
                if (length != CScanStartCurrentText.Text.Length)
                {
                    CScanStartCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    CScanStartCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan start current down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanStartCurrentDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanStartCurrentText.Text.Length;
                var selectionStart = CScanStartCurrentText.SelectionStart;
                var text = FormatNumber(CScanStartCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, significantDigits);
                CScanStartCurrentText.Text = text;
                if (length != CScanStartCurrentText.Text.Length)
                {
                    CScanStartCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    CScanStartCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan stop current up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanStopCurrentIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanStopCurrentText.Text.Length;
                var selectionStart = CScanStopCurrentText.SelectionStart;
                var text = FormatNumber(CScanStopCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, significantDigits);
                CScanStopCurrentText.Text = text;
                if (length != CScanStopCurrentText.Text.Length)
                {
                    CScanStopCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    CScanStopCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan stop current down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanStopCurrentDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanStopCurrentText.Text.Length;
                var selectionStart = CScanStopCurrentText.SelectionStart;
                var text = FormatNumber(CScanStopCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, significantDigits);
                CScanStopCurrentText.Text = text;
                if (length != CScanStopCurrentText.Text.Length)
                {
                    CScanStopCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    CScanStopCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan step current up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanProgressCurrentIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanProgressCurrentText.Text.Length;
                var selectionStart = CScanProgressCurrentText.SelectionStart;
                var text = FormatNumber(CScanProgressCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, significantDigits);
                CScanProgressCurrentText.Text = text;
                if (length != CScanProgressCurrentText.Text.Length)
                {
                    CScanProgressCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    CScanProgressCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan step current down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanProgressCurrentDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanProgressCurrentText.Text.Length;
                var selectionStart = CScanProgressCurrentText.SelectionStart;
                var text = FormatNumber(CScanProgressCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, significantDigits);
                CScanProgressCurrentText.Text = text;
                if (length != CScanProgressCurrentText.Text.Length)
                {
                    CScanProgressCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    CScanProgressCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan delay up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanDelayIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanDelayText.Text.Length;
                var selectionStart = CScanDelayText.SelectionStart;
                // The current scan delay has the same whole-number 1 to 9999 range, because
                // StartCurrentScan also reads it with int.Parse.
                var text = FormatNumber(CScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, 1, significantDigits);
                CScanDelayText.Text = text;
                if (length != CScanDelayText.Text.Length)
                {
                    CScanDelayText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    CScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Steps the current scan delay down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CScanDelayDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                var length = CScanDelayText.Text.Length;
                var selectionStart = CScanDelayText.SelectionStart;
                var text = FormatNumber(CScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, -1, significantDigits);
                CScanDelayText.Text = text;
                if (length != CScanDelayText.Text.Length)
                {
                    CScanDelayText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    CScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Validates the voltage scan output current.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateVScanOutCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetJudgeValue checks the text against the range and decimal count. If it throws,
                // the text stays as typed and the invalid-number prompt appears.
                VScanOutCurrentText.Text = GetJudgeValue(VScanOutCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the voltage scan start voltage.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateVScanStartVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                // A non-numeric input voltage also lands in the catch, so the invalid-number
                // prompt can appear even when this box holds a valid number.
                double maxVoltage = maxVoltageValue0;
                // The ceiling here must match the one used by the step-up handler, or typing and
                // stepping would accept different maxima.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                VScanStartVoltageText.Text = GetJudgeValue(VScanStartVoltageText.Text, maxVoltage, minVoltageValue0, voltageDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the voltage scan stop voltage.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateVScanStopVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxVoltage = maxVoltageValue0;
                // Same input-dependent ceiling as the stop voltage step-up handler.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                VScanStopVoltageText.Text = GetJudgeValue(VScanStopVoltageText.Text, maxVoltage, minVoltageValue0, voltageDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the voltage scan step voltage.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateVScanProgressVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxVoltage = maxVoltageValue0;
                // Same input-dependent ceiling as the step voltage step-up handler.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                VScanProgressVoltageText.Text = GetJudgeValue(VScanProgressVoltageText.Text, maxVoltage, minVoltageValue0, voltageDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the voltage scan delay.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateVScanDelay(object sender, RoutedEventArgs e)
        {
            try
            {
                // The delay is checked as an integer from 1 to 9999, with zero decimals.
                VScanDelayText.Text = GetJudgeValue(VScanDelayText.Text, 9999.0, 1.0, 0, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the current scan output voltage.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateCScanOutVoltage(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxVoltage = maxVoltageValue0;
                // Same input-dependent ceiling as the output voltage step-up handler.
                if (double.Parse(inVoltage.Text) > 6.0 && maxVoltage > double.Parse(inVoltage.Text) - 1.01)
                {
                    maxVoltage = double.Parse(inVoltage.Text) - 1.01;
                    if (maxVoltage > maxVoltageValue0)
                    {
                        maxVoltage = maxVoltageValue0;
                    }
                }
                CScanOutVoltageText.Text = GetJudgeValue(CScanOutVoltageText.Text, maxVoltage, minVoltageValue0, voltageDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the current scan start current.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateCScanStartCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanStartCurrentText.Text = GetJudgeValue(CScanStartCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the current scan stop current.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateCScanStopCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanStopCurrentText.Text = GetJudgeValue(CScanStopCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the current scan step current.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateCScanProgressCurrent(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanProgressCurrentText.Text = GetJudgeValue(CScanProgressCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Validates the current scan delay.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ValidateCScanDelay(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same 1 to 9999 whole-number check as the voltage scan delay.
                CScanDelayText.Text = GetJudgeValue(CScanDelayText.Text, 9999.0, 1.0, 0, significantDigits);
            }
            catch
            {
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Starts the voltage scan.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnVoltageScanRunClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is sent unless the port is open; otherwise the operator is asked to
                // connect first.
                if (serial.IsOpen)
                {
                    // A zero or negative step is refused before anything is sent. If the step box
                    // is not a number, the parse throws into the outer catch, which shows the
                    // invalid number prompt.
                    if (double.Parse(VScanProgressVoltageText.Text) <= 0.0)
                    {
                        ShowMessage("错误", "变化电压不能为 0 ");
                    }
                    else
                    {
                        // This is set before either branch, so it already reads 1 when
                        // SwitchOutput or StartVoltageScan runs. The current scan
                        // uses 2.
                        activeScan = 1;
                        // With the output off, SwitchOutput(true) is called
                        // instead of starting the scan directly.
                        if (!isOutputEnabled)
                        {
                            SwitchOutput(true);
                        }
                        else
                        {
                            StartVoltageScan();
                        }
                    }
                }
                else
                {
                    ShowMessage("错误", "请先连接串口");
                }
            }
            catch (Exception)
            {
                pollTimer.Start();
                isPollTimerRunning = true;
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Sends the first voltage scan setpoint and switches the controls to scanning state.
        /// </summary>
        private void StartVoltageScan()
        {
            // The poll timer is stopped and its flag cleared before the scan state is reset and
            // the first frame is sent. It is restarted only after the send, so no tick fires in
            // between.
            isPollTimerRunning = false;
            pollTimer.Stop();
            // The delay is parsed as an integer. If this throws, the timer is already stopped, no
            // frame has been sent, and the exception propagates to the caller.
            scanReadingsPerStep = int.Parse(VScanDelayText.Text);
            // scanReadingCount restarts at 0 for every scan.
            scanReadingCount = 0;
            // scanValue takes the start value and scanStep the step. The current scan reuses
            // the same two fields for its start current and step.
            scanValue = double.Parse(VScanStartVoltageText.Text);
            scanStep = double.Parse(VScanProgressVoltageText.Text);
            // The first frame pairs the start voltage with the fixed output current.
            byte[] outputMessage = BuildSetpointFrame(VScanStartVoltageText.Text, VScanOutCurrentText.Text);
            // The lamp and border switch to the scanning colour before the send, so they show the
            // scan even if SendPortData is slow to return.
            VoltageScanningLamp.Background = ChangeSignalLamp(ScanningColor);
            SetScanControlsEnabled(false);
            VoltageScanBorder.BorderBrush = ChangeSignalLamp(ScanningColor);
            // Run is greyed and disabled, and Stop enabled, so this scan cannot be started twice.
            VoltageScanRunBorder.Background = ChangeSignalLamp(DisabledColor);
            VoltageScanRunBorder.IsEnabled = false;
            VoltageScanStopBorder.Background = ChangeSignalLamp(EnabledColor);
            VoltageScanStopBorder.IsEnabled = true;
            // The current scan's buttons are greyed and its canvas disabled, so it cannot be
            // started alongside this one.
            ElectricCurrentStopBorder.Background = ChangeSignalLamp(DisabledColor);
            ElectricCurrentRunBorder.Background = ChangeSignalLamp(DisabledColor);
            CurrentScanCanvas.IsEnabled = false;
            // This is sent after the controls switch over. The timer restarts only once the first
            // setpoint is out.
            SendPortData(outputMessage, false, true);
            pollTimer.Start();
            isPollTimerRunning = true;
        }
        /// <summary>
        /// Starts the current scan.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnCurrentScanRunClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The open-port check and the zero-step check mirror the voltage scan's run
                // handler.
                if (serial.IsOpen)
                {
                    // A zero or negative step current is refused. A non-numeric step is swallowed
                    // by the outer catch with no prompt.
                    if (double.Parse(CScanProgressCurrentText.Text) <= 0.0)
                    {
                        ShowMessage("错误", "变化电流不能为 0 ");
                    }
                    else
                    {
                        // A value of 2 marks the current scan and is set before either branch
                        // runs.
                        activeScan = 2;
                        if (!isOutputEnabled)
                        {
                            SwitchOutput(true);
                        }
                        else
                        {
                            StartCurrentScan();
                        }
                    }
                }
                else
                {
                    ShowMessage("错误", "请先连接串口");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends the first current scan setpoint and switches the controls to scanning state.
        /// </summary>
        private void StartCurrentScan()
        {
            // Unlike StartVoltageScan, failures here are caught inside. A parse error after the
            // timer stops starts it again and shows the invalid number prompt.
            try
            {
                // The timer is stopped before the state reset, as in StartVoltageScan, and
                // restarted only after the first frame is sent.
                isPollTimerRunning = false;
                pollTimer.Stop();
                // The delay must be a whole number for int.Parse. The validator and the step
                // buttons keep it within 1 to 9999 with no decimals.
                scanReadingsPerStep = int.Parse(CScanDelayText.Text);
                scanReadingCount = 0;
                // The start current goes into scanValue and the step current into scanStep,
                // the same fields the voltage scan uses.
                scanValue = double.Parse(CScanStartCurrentText.Text);
                scanStep = double.Parse(CScanProgressCurrentText.Text);
                // The first frame pairs the fixed output voltage with the start current, the
                // reverse of the voltage scan.
                byte[] outputMessage = BuildSetpointFrame(CScanOutVoltageText.Text, CScanStartCurrentText.Text);
                CurrentScanningLamp.Background = ChangeSignalLamp(ScanningColor);
                SetScanControlsEnabled(false);
                CurrentScanBorder.BorderBrush = ChangeSignalLamp(ScanningColor);
                ElectricCurrentRunBorder.Background = ChangeSignalLamp(DisabledColor);
                // Run is greyed and disabled, and Stop enabled, so a second start needs a stop
                // first.
                ElectricCurrentRunBorder.IsEnabled = false;
                ElectricCurrentStopBorder.Background = ChangeSignalLamp(EnabledColor);
                ElectricCurrentStopBorder.IsEnabled = true;
                // The voltage scan's buttons are greyed and its canvas disabled, so only one scan
                // runs at a time.
                VoltageScanRunBorder.Background = ChangeSignalLamp(DisabledColor);
                VoltageScanStopBorder.Background = ChangeSignalLamp(DisabledColor);
                VoltageScanCanvas.IsEnabled = false;
                // Sending comes after the control switch-over. The timer restarts only after this
                // call returns.
                SendPortData(outputMessage, false, true);
                pollTimer.Start();
                isPollTimerRunning = true;
            }
            catch (Exception)
            {
                pollTimer.Start();
                isPollTimerRunning = true;
                ShowMessage("提示", "数字无效");
            }
        }
        /// <summary>
        /// Stops the voltage scan.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnVoltageScanStopClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both stop buttons call StopScan, and stopping requires the port to be open.
                if (serial.IsOpen)
                {
                    StopScan();
                }
                else
                {
                    ShowMessage("错误", "请先连接串口");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Stops the current scan.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnCurrentScanStopClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same stop path as the voltage scan; the open-port check is the only guard.
                if (serial.IsOpen)
                {
                    StopScan();
                }
                else
                {
                    ShowMessage("错误", "请先连接串口");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Enables or disables the test and scan controls.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> the controls can be used.</param>
        //设置控件的状态 enabled true 可点击状态   enabled false 为不可点击状态
        private void SetScanControlsEnabled(bool enabled)
        {
            // Pass false to lock these controls, true to release them. The scan add canvases, the
            // test grid and the upgrade buttons all follow the flag.
            TestDataGrid.IsEnabled = enabled;
            TestSelectCanvas.IsEnabled = enabled;
            SaveToLocalBorder.IsEnabled = enabled;
            AutomaticStartBorder.IsEnabled = enabled;
            TestSingleBorder.IsEnabled = enabled;
            OnlineBorder.IsEnabled = enabled;
            VoltageScanCanvasAdd.IsEnabled = enabled;
            CurrentScanCanvasAdd.IsEnabled = enabled;
            OpenBorder.IsEnabled = enabled;
            BasicButton.IsEnabled = enabled;
            if (enabled)//如果是可以状态
            {
                // When enabling, the upgrade buttons come back only with the port open and a
                // device identified. Otherwise they keep whatever state they already had.
                if (serial.IsOpen && connectedDeviceId != NoDeviceId)
                {
                    FirmUpgradeButton.IsEnabled = enabled;
                    LogoUpgradeButton.IsEnabled = enabled;
                }
            }
            else
            {
                // Disabling always turns the upgrade buttons off, whatever the port or device
                // state.
                FirmUpgradeButton.IsEnabled = enabled;
                LogoUpgradeButton.IsEnabled = enabled;
            }
            if (enabled)//如果是可以状态
            {
                // Only these three borders are recoloured; the other controls change through
                // IsEnabled alone.
                SaveToLocalBorder.Background = ChangeSignalLamp(EnabledColor);
                AutomaticStartBorder.Background = ChangeSignalLamp(EnabledColor);
                TestSingleBorder.Background = ChangeSignalLamp(EnabledColor);
            }
            else
            {
                SaveToLocalBorder.Background = ChangeSignalLamp(DisabledColor);
                AutomaticStartBorder.Background = ChangeSignalLamp(DisabledColor);
                TestSingleBorder.Background = ChangeSignalLamp(DisabledColor);
            }
        }
    }
}
