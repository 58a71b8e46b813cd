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
            // Any exception here, including a null currentLang, is swallowed and the language
            // stays as it was.
            try
            {
                // currentLang may be a longer culture tag. It is cut down to the first listed key
                // it contains, tested in this order, so a tag that contains more than one key
                // resolves to the earlier one.
                string lang = DpsWindow.currentLang;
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
                // A tag that matches none of the keys is passed on unchanged.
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
            try
            {
                // The length and caret position are taken before the text changes, so the caret
                // can be put back on the same digit afterwards.
                int textLength0 = VScanOutCurrentText.Text.Length;
                int textLength1 = VScanOutCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanOutCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanOutCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanOutCurrentText.Text.Length)
                {
                    VScanOutCurrentText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    VScanOutCurrentText.SelectionStart = textLength1;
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
            try
            {
                // Same caret bookkeeping as the increase handler, but the step direction is -1.
                int textLength0 = VScanOutCurrentText.Text.Length;
                int textLength1 = VScanOutCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanOutCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanOutCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanOutCurrentText.Text.Length)
                {
                    // When a decrease drops a digit (10.00 to 9.99), the digits shift left by one,
                    // so the caret shifts left to stay on the same digit.
                    VScanOutCurrentText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    VScanOutCurrentText.SelectionStart = textLength1;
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
            try
            {
                // The voltage ceiling depends on the input voltage. Above 6 V of input, the set
                // voltage may not exceed input minus 1.01, and never exceeds maxVoltageValue0. For
                // example, input 24 with maxVoltageValue0 30 gives a ceiling of 22.99. Input 6 or
                // below leaves the ceiling at maxVoltageValue0.
                double maxSetValue = maxVoltageValue0;
                // inVoltage must hold a parsable number. Otherwise Parse throws, the catch below
                // swallows it, and the box keeps its old text.
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int textLength0 = VScanStartVoltageText.Text.Length;
                //本来位置
                int textLength1 = VScanStartVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanStartVoltageText.Text.ToString(), textLength1, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanStartVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanStartVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStartVoltageText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    VScanStartVoltageText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = VScanStartVoltageText.Text.Length;
                //本来位置
                int textLength1 = VScanStartVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanStartVoltageText.Text.ToString(), textLength1, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanStartVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanStartVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStartVoltageText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    VScanStartVoltageText.SelectionStart = textLength1;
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
            try
            {
                // Same input-dependent ceiling as the start value: above 6 V of input, the ceiling
                // is input minus 1.01.
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int textLength0 = VScanStopVoltageText.Text.Length;
                //本来位置
                int textLength1 = VScanStopVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanStopVoltageText.Text.ToString(), textLength1, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanStopVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanStopVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStopVoltageText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    VScanStopVoltageText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = VScanStopVoltageText.Text.Length;
                //本来位置
                int textLength1 = VScanStopVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanStopVoltageText.Text.ToString(), textLength1, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanStopVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanStopVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanStopVoltageText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    VScanStopVoltageText.SelectionStart = textLength1;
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
            try
            {
                // The step size shares the set-voltage ceiling. With input 12, a step may be at
                // most 10.99.
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int textLength0 = VScanProgressVoltageText.Text.Length;
                //本来位置
                int textLength1 = VScanProgressVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanProgressVoltageText.Text.ToString(), textLength1, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanProgressVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanProgressVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanProgressVoltageText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    VScanProgressVoltageText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = VScanProgressVoltageText.Text.Length;
                //本来位置
                int textLength1 = VScanProgressVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanProgressVoltageText.Text.ToString(), textLength1, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanProgressVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanProgressVoltageText.Text.Length)
                {
                    //长度不相符
                    VScanProgressVoltageText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    VScanProgressVoltageText.SelectionStart = textLength1;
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
            // The delay is a whole number of seconds from 1 to 9999 (zero decimals), the same
            // range the validate handler enforces.
            try
            {
                //本来长度
                int textLength0 = VScanDelayText.Text.Length;
                //本来位置
                int textLength1 = VScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanDelayText.Text.ToString(), textLength1, 0, 9999.0, 1.0, 1, SignificantDigits);
                //进行赋值给文本框
                VScanDelayText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanDelayText.Text.Length)
                {
                    //长度不相符
                    VScanDelayText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    VScanDelayText.SelectionStart = textLength1;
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
            // Stepping down stops at the lower bound of 1. The delay can never reach zero through
            // the buttons.
            try
            {
                //本来长度
                int textLength0 = VScanDelayText.Text.Length;
                //本来位置
                int textLength1 = VScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(VScanDelayText.Text.ToString(), textLength1, 0, 9999.0, 1.0, -1, SignificantDigits);
                //进行赋值给文本框
                VScanDelayText.Text = nextText;
                //设置光标点
                if (textLength0 != VScanDelayText.Text.Length)
                {
                    //长度不相符
                    VScanDelayText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    VScanDelayText.SelectionStart = textLength1;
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
            try
            {
                // In the current scan, the fixed output voltage is capped by the same
                // input-minus-1.01 rule.
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                //本来长度
                int textLength0 = CScanOutVoltageText.Text.Length;
                //本来位置
                int textLength1 = CScanOutVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanOutVoltageText.Text.ToString(), textLength1, voltageDecimal, maxSetValue, minVoltageValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanOutVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanOutVoltageText.Text.Length)
                {
                    //长度不相符
                    CScanOutVoltageText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    CScanOutVoltageText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = CScanOutVoltageText.Text.Length;
                //本来位置
                int textLength1 = CScanOutVoltageText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanOutVoltageText.Text.ToString(), textLength1, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanOutVoltageText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanOutVoltageText.Text.Length)
                {
                    //长度不相符
                    CScanOutVoltageText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    CScanOutVoltageText.SelectionStart = textLength1;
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
            // The start, stop and step current boxes all share the range minCurrentValue0 to
            // maxCurrentValue0 with currentDecimal places.
            try
            {
                //本来长度
                int textLength0 = CScanStartCurrentText.Text.Length;
                //本来位置
                int textLength1 = CScanStartCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanStartCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanStartCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanStartCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStartCurrentText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    CScanStartCurrentText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = CScanStartCurrentText.Text.Length;
                //本来位置
                int textLength1 = CScanStartCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanStartCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanStartCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanStartCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStartCurrentText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    CScanStartCurrentText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = CScanStopCurrentText.Text.Length;
                //本来位置
                int textLength1 = CScanStopCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanStopCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanStopCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanStopCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStopCurrentText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    CScanStopCurrentText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = CScanStopCurrentText.Text.Length;
                //本来位置
                int textLength1 = CScanStopCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanStopCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanStopCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanStopCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanStopCurrentText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    CScanStopCurrentText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = CScanProgressCurrentText.Text.Length;
                //本来位置
                int textLength1 = CScanProgressCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanProgressCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanProgressCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanProgressCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanProgressCurrentText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    CScanProgressCurrentText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = CScanProgressCurrentText.Text.Length;
                //本来位置
                int textLength1 = CScanProgressCurrentText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanProgressCurrentText.Text.ToString(), textLength1, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanProgressCurrentText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanProgressCurrentText.Text.Length)
                {
                    //长度不相符
                    CScanProgressCurrentText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    CScanProgressCurrentText.SelectionStart = textLength1;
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
            // The current-scan delay uses the same 1 to 9999 whole-second range as the
            // voltage-scan delay.
            try
            {
                //本来长度
                int textLength0 = CScanDelayText.Text.Length;
                //本来位置
                int textLength1 = CScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanDelayText.Text.ToString(), textLength1, 0, 9999.0, 1.0, 1, SignificantDigits);
                //进行赋值给文本框
                CScanDelayText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanDelayText.Text.Length)
                {
                    //长度不相符
                    CScanDelayText.SelectionStart = textLength1 + 1;
                }
                else
                {
                    //长度相符
                    CScanDelayText.SelectionStart = textLength1;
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
            try
            {
                //本来长度
                int textLength0 = CScanDelayText.Text.Length;
                //本来位置
                int textLength1 = CScanDelayText.SelectionStart;
                //直接调用增加减少按钮判断模块
                string nextText = GetNextIncreaseOrDecrease(CScanDelayText.Text.ToString(), textLength1, 0, 9999.0, 1.0, -1, SignificantDigits);
                //进行赋值给文本框
                CScanDelayText.Text = nextText;
                //设置光标点
                if (textLength0 != CScanDelayText.Text.Length)
                {
                    //长度不相符
                    CScanDelayText.SelectionStart = textLength1 - 1;
                }
                else
                {
                    //长度相符
                    CScanDelayText.SelectionStart = textLength1;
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
            // Runs when the box loses focus. GetJudgeValue rewrites the text as a value inside the
            // current limits.
            try
            {
                // Text that cannot be judged throws. The catch shows a message and leaves the
                // entered text as it is.
                VScanOutCurrentText.Text = GetJudgeValue(VScanOutCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电压起始 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStartVoltageValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // The ceiling is recomputed on every validation, so a changed input voltage takes
                // effect the next time this box loses focus.
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                // A value above the input-dependent ceiling is brought back within range here, not
                // when the scan starts.
                VScanStartVoltageText.Text = GetJudgeValue(VScanStartVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电压  结束  失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanStopVoltageValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                VScanStopVoltageText.Text = GetJudgeValue(VScanStopVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电压步进 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanProgressVoltageValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                VScanProgressVoltageText.Text = GetJudgeValue(VScanProgressVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电压延时 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VScanDelayValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // The arguments are ordered max, min, decimals: 9999 max, 1 min, and 0 decimals,
                // so the delay is always a whole number.
                VScanDelayText.Text = GetJudgeValue(VScanDelayText.Text, 9999.0, 1.0, 0, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }
        #endregion

        #region 电流扫描-界面变动判断
        /// <summary>
        /// 电流扫描 输出电压 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanOutVoltageValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the current-scan output voltage, limited by the same input-dependent
                // ceiling as the voltage-scan fields.
                double maxSetValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) > 6.0d)
                {
                    if (maxSetValue > (double.Parse(inVoltage.Text) - 1.01d))
                    {
                        maxSetValue = double.Parse(inVoltage.Text) - 1.01d;
                        if (maxSetValue > maxVoltageValue0)
                        {
                            maxSetValue = maxVoltageValue0;
                        }
                    }
                }
                CScanOutVoltageText.Text = GetJudgeValue(CScanOutVoltageText.Text, maxSetValue, minVoltageValue0, voltageDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描  电流起始值 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStartCurrentValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // The start current is checked only against the device range, not against the stop
                // value.
                CScanStartCurrentText.Text = GetJudgeValue(CScanStartCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描 电流停止 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanStopCurrentValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanStopCurrentText.Text = GetJudgeValue(CScanStopCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描 电流步进 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanProgressCurrentValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanProgressCurrentText.Text = GetJudgeValue(CScanProgressCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }

        /// <summary>
        /// 电流扫描 电流 延时 失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CScanDelayValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                CScanDelayText.Text = GetJudgeValue(CScanDelayText.Text, 9999.0, 1.0, 0, SignificantDigits);
            }
            catch
            {
                Show(StringLookup.PeCew8rt4g(1882), StringLookup.PeCew8rt4g(5396));
            }
        }
        #endregion

        /// <summary>
        /// 全局取消焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnInVoltageKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to inVoltage. This makes the box being edited lose focus, which
            // runs its validate handler and commits the value.
            if (e.Key == Key.Return)
            {
                try
                {
                    inVoltage.Focus();
                }
                catch { }
            }
        }

        #region 电压扫描逻辑

        /// <summary>
        /// 启动电压扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVoltageScanRunClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A scan can start only with the port open or in demo mode. Otherwise a message is
                // shown and nothing changes.
                if (ComPort.IsOpen || isDemoMode)
                {
                    // A zero or negative step would never advance the scan, so it is refused
                    // before any state changes.
                    if (double.Parse(VScanProgressVoltageText.Text) <= 0.0d)
                    {
                        Show(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(8584));
                        return;
                    }
                    // activeScanKind is set before Run so that the code run through Run(true) can
                    // see which scan was requested: 1 for voltage, 2 for current.
                    activeScanKind = 1;
                    // If the output is not yet running, Run(true) is called instead of
                    // BeginVoltageScan. Only when it is already running does the scan begin here.
                    if (!isScanRunning)
                    {
                        Run(true);
                    }
                    else
                    {
                        BeginVoltageScan();
                    }
                }
                else
                {
                    Show(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 开始扫描
        /// </summary>
        private void BeginVoltageScan()
        {
            // isScanActive is false for the whole reset and set true only after the timer
            // restarts, so the flag never reads true while the values are half-initialised.
            isScanActive = false;
            //先停掉定时器
            scanTimer.Stop();
            //先运用数值
            scanDelaySeconds = int.Parse(VScanDelayText.Text);
            // Every new scan restarts from step 0, even if a previous scan was stopped part-way.
            scanStepIndex = 0;
            scanStartValue = double.Parse(VScanStartVoltageText.Text);
            // scanTargetValue takes the step size from the progress box, not the stop value.
            scanTargetValue = double.Parse(VScanProgressVoltageText.Text);
            // The first frame sets the start voltage together with the fixed output current.
            byte[] sendBytes = BuildSetPointFrame(VScanStartVoltageText.Text, VScanOutCurrentText.Text);
            VoltageScanningLamp.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
            // The current-scan controls are locked so that only one scan can run at a time.
            CSwitch(false);
            VoltageScanBorder.BorderBrush = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
            VoltageScanRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
            VoltageScanRunBorder.IsEnabled = false;
            VoltageScanStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(600));
            VoltageScanStopBorder.IsEnabled = true;
            ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
            ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
            CurrentScanCanvas.IsEnabled = false;
            // The set-point is sent only after the controls have been switched, then the timer
            // starts stepping from it.
            SendPortData(sendBytes, false, true);
            scanTimer.Start();
            isScanActive = true;
        }


        /// <summary>
        /// 停止电压扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVoltageScanStopClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ComPort.IsOpen || isDemoMode)
                {
                    // Stopping needs the same open-port or demo-mode condition as starting.
                    SendStop();
                }
                else
                {
                    Show(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region 电流扫描逻辑


        /// <summary>
        /// 启动电流扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentScanRunClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ComPort.IsOpen || isDemoMode)
                {
                    if (double.Parse(CScanProgressCurrentText.Text) <= 0.0d)
                    {
                        Show(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(8584));
                        return;
                    }
                    activeScanKind = 2;
                    if (!isScanRunning)
                    {
                        Run(true);
                    }
                    else
                    {
                        BeginCurrentScan();
                    }
                }
                else
                {
                    Show(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 开始扫描
        /// </summary>
        private void BeginCurrentScan()
        {
            try
            {
                // Same ordering as the voltage scan: the flag is cleared, the timer stopped, the
                // values reloaded, the frame sent, and then the timer restarted.
                isScanActive = false;
                //先停掉定时器
                scanTimer.Stop();
                //先运用数值
                scanDelaySeconds = int.Parse(CScanDelayText.Text);
                scanStepIndex = 0;
                scanStartValue = double.Parse(CScanStartCurrentText.Text);
                // As with the voltage scan, this holds the step size, here taken from the step
                // current box.
                scanTargetValue = double.Parse(CScanProgressCurrentText.Text);
                // The first frame pairs the fixed output voltage with the start current.
                byte[] sendBytes = BuildSetPointFrame(CScanOutVoltageText.Text, CScanStartCurrentText.Text);
                CurrentScanningLamp.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
                CSwitch(false);
                CurrentScanBorder.BorderBrush = ChangeSignalLamp(StringLookup.PeCew8rt4g(634));
                ElectricCurrentRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
                ElectricCurrentRunBorder.IsEnabled = false;
                ElectricCurrentStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(600));
                ElectricCurrentStopBorder.IsEnabled = true;
                VoltageScanRunBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
                VoltageScanStopBorder.Background = ChangeSignalLamp(StringLookup.PeCew8rt4g(3364));
                // The voltage-scan panel is locked while a current scan runs.
                VoltageScanCanvas.IsEnabled = false;
                SendPortData(sendBytes, false, true);
                scanTimer.Start();
                isScanActive = true;
            }
            catch (Exception) { }
        }


        /// <summary>
        /// 停止电流扫描
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentScanStopClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ComPort.IsOpen || isDemoMode)
                {
                    // One SendStop serves both scan kinds.
                    SendStop();
                }
                else
                {
                    Show(StringLookup.PeCew8rt4g(1136), StringLookup.PeCew8rt4g(7172));
                }
            }
            catch (Exception) { }
        }
        #endregion
    }
}
