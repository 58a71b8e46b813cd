/*
 * Handles the numeric entry boxes of a voltage-scan panel and a current-scan panel. Each plus or
 * minus button handler follows the same path: read the box's text and caret index, ask
 * GetStepValue for the stepped text within that field's limits, write the result back, then put
 * the caret back. Voltage increases take a ceiling from the inVoltage box, while voltage
 * decreases, current fields and delay fields use fixed limits from the shared fields. Other
 * handlers choose a language key for LoadLanguage, re-check the voltage scan's output current box
 * through GetJudgeValue, and move focus to inVoltage on Return. Every handler keeps its working
 * values in locals, so nothing carries over from one call to the next.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using StringResources;

namespace BravoNia.Window
{
    /// <summary>
    /// 主界面:扫描输出相关逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 替换语言
        /// </summary>
        private void ApplyCurrentLanguage()
        {
            // Reduces the language setting to one lookup key before loading. The four keys are
            // tested in order, and the first one that DpsWindow.currentLang contains replaces the
            // whole value, so a longer setting that merely contains a key is cut down to that key.
            // A setting that contains none of them is passed on unchanged.
            try
            {
                // If currentLang is null, Contains throws and the empty catch ends the method.
                // LoadLanguage is then not called and whatever language was loaded before stays in
                // effect.
                string lang = DpsWindow.currentLang;
                // Only the first branch that matches runs. If a setting contains two keys, the
                // earlier test wins, so reordering these branches can change which language is
                // loaded.
                if (lang.Contains(StringLookup.PeCew8rt4g(882)))
                {
                    lang = StringLookup.PeCew8rt4g(882);
                }
                else if (lang.Contains(StringLookup.PeCew8rt4g(864)))
                {
                    lang = StringLookup.PeCew8rt4g(864);
                }
                else if (lang.Contains(StringLookup.PeCew8rt4g(900)))
                {
                    lang = StringLookup.PeCew8rt4g(900);
                }
                else if (lang.Contains(StringLookup.PeCew8rt4g(916)))
                {
                    lang = StringLookup.PeCew8rt4g(916);
                }
                // Reached on every path that does not throw, with either the matched key or the
                // original setting text.
                LoadLanguage(lang);
            }
            catch (Exception) { }
        }

        #region 电压扫描事件


        /// <summary>
        /// 电压扫描 电流 加按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanOutCurrentIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the voltage scan's output current by one step. GetStepValue receives the
            // current text, the caret index, currentDecimal places, the limits maxCurrentValue0
            // and minCurrentValue0, a direction of +1 and SignificantDigits, and its return value
            // replaces the box text.
            try
            {
                // The length and caret are read before the text is replaced, because after the
                // assignment only the new text is available. The old length is what shows whether
                // stepping added a character.
                int length = VScanOutCurrentText.Text.Length;
                int selectionStart = VScanOutCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanOutCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanOutCurrentText.Text = nextText;
                //设置光标点
                if (length != VScanOutCurrentText.Text.Length)
                {
                    // If the text grew, the caret moves right by one so it keeps its distance from
                    // the end of the text. For example, a 4-character text that becomes 5
                    // characters with the caret at index 1 leaves the caret at index 2. This step
                    // has to follow the Text assignment, because the index applies to the new
                    // text.
                    VScanOutCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    // When the length is unchanged, no character was added or removed before the
                    // caret, so the original index still points at the same place.
                    VScanOutCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电压扫描电流 减按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanOutCurrentDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the voltage scan's output current. It mirrors the increase handler, with the
            // same current limits and decimals but a direction of -1.
            try
            {
                int length = VScanOutCurrentText.Text.Length;
                int selectionStart = VScanOutCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanOutCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanOutCurrentText.Text = nextText;
                //设置光标点
                if (length != VScanOutCurrentText.Text.Length)
                {
                    // Any change in length moves the caret left by one here. For example, a
                    // 5-character text that becomes 4 characters with the caret at index 2 leaves
                    // the caret at index 1.
                    VScanOutCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    VScanOutCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStartVoltageIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the start voltage using a ceiling that depends on the input voltage. If
            // inVoltage is above 6.0 and maxVoltageValue0 exceeds inVoltage minus 1.01, the
            // ceiling drops to inVoltage minus 1.01. Otherwise it stays at maxVoltageValue0.
            try
            {
                // Starts from the fixed maximum. This value is kept unless the input-voltage rule
                // below lowers it.
                double maxSetValue = maxVoltageValue0;
                // inVoltage.Text is parsed with double.Parse here and again below. Text that does
                // not parse throws, the catch ends the handler, and the start voltage box is left
                // as it was. An input of 6.0 or less leaves the ceiling at maxVoltageValue0.
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    // Example: with inVoltage 12.0 and maxVoltageValue0 30, 30 > 10.99, so the
                    // ceiling becomes 10.99. With inVoltage 40, 38.99 is not below 30, so the
                    // ceiling stays 30.
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        // The lowered ceiling is passed to GetStepValue as its maximum in place of
                        // maxVoltageValue0. For example, an input of 9.5 gives 8.49.
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int length = VScanStartVoltageText.Text.Length;
                //本来位置
                int selectionStart = VScanStartVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanStartVoltageText.Text, selectionStart, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanStartVoltageText.Text = nextText;
                //设置光标点
                if (length != VScanStartVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStartVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    VScanStartVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 电压起始 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStartVoltageDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the start voltage. Only the increase handlers derive a ceiling from
            // inVoltage, so this one uses the fixed maxVoltageValue0 and never reads inVoltage. It
            // still works when that box holds text that does not parse.
            try
            {
                //本来长度
                int length = VScanStartVoltageText.Text.Length;
                //本来位置
                int selectionStart = VScanStartVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanStartVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanStartVoltageText.Text = nextText;
                //设置光标点
                if (length != VScanStartVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStartVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    VScanStartVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 结束 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStopVoltageIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the stop voltage with the same input-voltage ceiling as the start voltage.
            // Both ends of the voltage scan can therefore only be raised to inVoltage minus 1.01
            // once inVoltage is above 6.0.
            try
            {
                // This is the default ceiling when inVoltage is 6.0 or less, or when inVoltage
                // minus 1.01 is not below it.
                double maxSetValue = maxVoltageValue0;
                // Example: an input of exactly 6.0 fails the strict comparison, so the ceiling
                // stays at maxVoltageValue0 even though 6.0 minus 1.01 would be 4.99.
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        // Example: with inVoltage 20.0 and maxVoltageValue0 24, the result is
                        // 18.99, which becomes the limit for this step.
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int length = VScanStopVoltageText.Text.Length;
                //本来位置
                int selectionStart = VScanStopVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanStopVoltageText.Text, selectionStart, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanStopVoltageText.Text = nextText;
                //设置光标点
                if (length != VScanStopVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStopVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    VScanStopVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 结束 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStopVoltageDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the stop voltage with the fixed voltage limits and voltageDecimal places,
            // using a direction of -1. No input voltage is read.
            try
            {
                //本来长度
                int length = VScanStopVoltageText.Text.Length;
                //本来位置
                int selectionStart = VScanStopVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanStopVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanStopVoltageText.Text = nextText;
                //设置光标点
                if (length != VScanStopVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStopVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    VScanStopVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 步进 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanProgressVoltageIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the step voltage of the voltage scan. The step size is limited by the same
            // input-voltage ceiling as the start and stop values, not by a separate limit.
            try
            {
                // The fixed maximum stays in place unless the check below lowers it.
                double maxSetValue = maxVoltageValue0;
                // A non-numeric input voltage throws here. The catch then leaves the step box
                // unchanged, so the plus button has no effect until inVoltage holds a number.
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        // Example: with inVoltage 7.0, the ceiling becomes 5.99, provided
                        // maxVoltageValue0 is above that.
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int length = VScanProgressVoltageText.Text.Length;
                //本来位置
                int selectionStart = VScanProgressVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanProgressVoltageText.Text, selectionStart, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanProgressVoltageText.Text = nextText;
                //设置光标点
                if (length != VScanProgressVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanProgressVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    VScanProgressVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 步进 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanProgressVoltageDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the step voltage with the fixed limits minVoltageValue0 and maxVoltageValue0
            // and a direction of -1.
            try
            {
                //本来长度
                int length = VScanProgressVoltageText.Text.Length;
                //本来位置
                int selectionStart = VScanProgressVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanProgressVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanProgressVoltageText.Text = nextText;
                //设置光标点
                if (length != VScanProgressVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanProgressVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    VScanProgressVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 延时 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanDelayIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the voltage scan delay. It passes 0 decimal places and the literal limits 1.0
            // and 9999.0, so the delay is stepped as a whole number that does not depend on the
            // voltage or current settings. SignificantDigits is still passed through.
            try
            {
                //本来长度
                int length = VScanDelayText.Text.Length;
                //本来位置
                int selectionStart = VScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanDelayText.Text = nextText;
                //设置光标点
                if (length != VScanDelayText.Text.Length)
                {
                    //长度不相符
                    VScanDelayText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    VScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 延时 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanDelayDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the voltage scan delay with the same whole-number range of 1 to 9999 and a
            // direction of -1.
            try
            {
                //本来长度
                int length = VScanDelayText.Text.Length;
                //本来位置
                int selectionStart = VScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(VScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanDelayText.Text = nextText;
                //设置光标点
                if (length != VScanDelayText.Text.Length)
                {
                    //长度不相符
                    VScanDelayText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    VScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region 电流扫描事件
        /// <summary>
        /// 输出电压 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanOutVoltageIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the current scan's output voltage with the same inVoltage-based ceiling as
            // the voltage-scan fields. In both scan modes, a voltage raised by the button stays at
            // or below inVoltage minus 1.01 once the input is above 6.0.
            try
            {
                // Default ceiling, used when the input voltage does not lower it.
                double maxSetValue = maxVoltageValue0;
                // If inVoltage does not parse, the exception is caught below and the output
                // voltage box keeps its text.
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    // Example: with inVoltage 8.0 and maxVoltageValue0 10, 10 > 6.99, so the
                    // ceiling becomes 6.99.
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        // Only this lowered value, not maxVoltageValue0, reaches GetStepValue as
                        // the maximum for this step.
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int length = CScanOutVoltageText.Text.Length;
                //本来位置
                int selectionStart = CScanOutVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanOutVoltageText.Text, selectionStart, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanOutVoltageText.Text = nextText;
                //设置光标点
                if (length != CScanOutVoltageText.Text.Length)
                {
                    //长度不相符
                    CScanOutVoltageText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    CScanOutVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 输出电压 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanOutVoltageDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the current scan's output voltage against the fixed maxVoltageValue0 and
            // minVoltageValue0, so inVoltage is not read.
            try
            {
                //本来长度
                int length = CScanOutVoltageText.Text.Length;
                //本来位置
                int selectionStart = CScanOutVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanOutVoltageText.Text, selectionStart, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanOutVoltageText.Text = nextText;
                //设置光标点
                if (length != CScanOutVoltageText.Text.Length)
                {
                    //长度不相符
                    CScanOutVoltageText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    CScanOutVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电流扫描 电流 起始值 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStartCurrentIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the current scan's start current with the current limits and currentDecimal
            // places. No input-voltage rule applies to current fields, so inVoltage text is never
            // parsed here.
            try
            {
                //本来长度
                int length = CScanStartCurrentText.Text.Length;
                //本来位置
                int selectionStart = CScanStartCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanStartCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanStartCurrentText.Text = nextText;
                //设置光标点
                if (length != CScanStartCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStartCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    CScanStartCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电流扫描 电流 起始值 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStartCurrentDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the start current within minCurrentValue0 to maxCurrentValue0, using a
            // direction of -1.
            try
            {
                //本来长度
                int length = CScanStartCurrentText.Text.Length;
                //本来位置
                int selectionStart = CScanStartCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanStartCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanStartCurrentText.Text = nextText;
                //设置光标点
                if (length != CScanStartCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStartCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    CScanStartCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 电流扫描 电流 停止值 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStopCurrentIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the stop current with the same fixed current limits as the start current.
            try
            {
                //本来长度
                int length = CScanStopCurrentText.Text.Length;
                //本来位置
                int selectionStart = CScanStopCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanStopCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanStopCurrentText.Text = nextText;
                //设置光标点
                if (length != CScanStopCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStopCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    CScanStopCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电流扫描 电流 停止值 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStopCurrentDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the stop current. The caret moves left by one only if the text length
            // changed.
            try
            {
                //本来长度
                int length = CScanStopCurrentText.Text.Length;
                //本来位置
                int selectionStart = CScanStopCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanStopCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanStopCurrentText.Text = nextText;
                //设置光标点
                if (length != CScanStopCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStopCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    CScanStopCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电流扫描 电流 步进值 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanProgressCurrentIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the current step size. It has the same range as the start and stop currents,
            // minCurrentValue0 to maxCurrentValue0.
            try
            {
                //本来长度
                int length = CScanProgressCurrentText.Text.Length;
                //本来位置
                int selectionStart = CScanProgressCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanProgressCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanProgressCurrentText.Text = nextText;
                //设置光标点
                if (length != CScanProgressCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanProgressCurrentText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    CScanProgressCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电流扫描 电流 步进值 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanProgressCurrentDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the current step size with the fixed current limits and a direction of -1.
            try
            {
                //本来长度
                int length = CScanProgressCurrentText.Text.Length;
                //本来位置
                int selectionStart = CScanProgressCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanProgressCurrentText.Text, selectionStart, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanProgressCurrentText.Text = nextText;
                //设置光标点
                if (length != CScanProgressCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanProgressCurrentText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    CScanProgressCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电流扫描 延时 加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanDelayIncrease(object sender, RoutedEventArgs e)
        {
            // Raises the current scan delay with 0 decimals and the literal range 1.0 to 9999.0,
            // the same as the voltage scan delay.
            try
            {
                //本来长度
                int length = CScanDelayText.Text.Length;
                //本来位置
                int selectionStart = CScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanDelayText.Text = nextText;
                //设置光标点
                if (length != CScanDelayText.Text.Length)
                {
                    //长度不相符
                    CScanDelayText.SelectionStart = selectionStart + 1;
                }
                else
                {
                    //长度相符
                    CScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 电流扫描 延时 减
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanDelayDecrease(object sender, RoutedEventArgs e)
        {
            // Lowers the current scan delay within the range 1 to 9999, using a direction of -1.
            try
            {
                //本来长度
                int length = CScanDelayText.Text.Length;
                //本来位置
                int selectionStart = CScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetStepValue(CScanDelayText.Text, selectionStart, 0, 9999.0, 1.0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanDelayText.Text = nextText;
                //设置光标点
                if (length != CScanDelayText.Text.Length)
                {
                    //长度不相符
                    CScanDelayText.SelectionStart = selectionStart - 1;
                }
                else
                {
                    //长度相符
                    CScanDelayText.SelectionStart = selectionStart;
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region 电压扫描-界面变动判断
        /// <summary>
        /// 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanOutCurrentValidate(object sender, RoutedEventArgs e)
        {
            // Re-checks the voltage scan's output current text. GetJudgeValue takes the text
            // first, then maxCurrentValue0, minCurrentValue0, currentDecimal and
            // SignificantDigits. Its argument order differs from GetStepValue, where the decimal
            // count comes before the limits.
            try
            {
                // The returned text overwrites the box. Unlike the step handlers, this handler
                // does not save or restore the caret.
                VScanOutCurrentText.Text = GetJudgeValue(VScanOutCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, SignificantDigits);
            }
            catch
            {
                // If GetJudgeValue or the assignment throws, the box keeps the text the user
                // typed. A message built from two lookup strings is shown instead.
                ShowMessage(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 全局取消焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnInVoltageKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return has any effect; all other keys are ignored. e.Handled is never set, so
            // the key event keeps routing to any other handlers.
            if (e.Key == Key.Return)
            {
                // Moves keyboard focus to the input voltage box. Any exception from Focus is
                // discarded, and the handler simply ends.
                try
                {
                    inVoltage.Focus();
                }
                catch { }
            }
        }

        #endregion
    }
}
