/*
 * Drives what the RK window shows and how its controls respond. It fills the firmware labels after
 * a connection, subscribes handlers to the child windows' events, and draws the voltmeter and
 * ammeter dials onto their canvases. It turns mouse drags and wheel turns on those dials into
 * set-point text, shows upgrade progress on the firmware or logo window, and switches channels by
 * sending a register-read frame while the poll timer is paused. RedrawScales stores
 * maxVoltageValue and maxCurrentValue, and the dial handlers later read them, so the scales should
 * be drawn before the dials are used. Every method catches and discards any exception, so a
 * failure partway leaves the earlier assignments in place.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using BravoNia.Window;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// RKWindow.xaml 交互逻辑
    /// </summary>
    public partial class RKWindow : System.Windows.Window
    {
        #region 成员变量
        #endregion
        
        #region 成员方法
        
        /// <summary>
        /// 连接成功后给窗口赋值
        /// </summary>
        /// <param name="ver"></param>
        private void UpdateFirmwareInfoView(string ver = "V0.00")
        {
            try
            {
                // When skipStatusUpdate is true the call changes nothing: no labels, no firmware
                // check and no button state.
                if (skipStatusUpdate == false)
                {
                    ProductNameText.Text = currentProduct.name;
                    SerialNumberText.Text = productCode;
                    FirmVersionNumberText.Text = ver;

                    // Runs on every update that is not skipped, after the product, serial and
                    // version labels are filled and before the upgrade buttons are enabled.
                    CheckFirmwareUpdate();

                    // If the connected id equals this resource key, a language-change notice and
                    // an upgrade confirmation are logged, and the two upgrade buttons are enabled
                    // only when portIndex is -1. Any other id enables them without condition.
                    if (connectedDeviceId == "changeWindowLanguageID")
                    {
                        ShowLog(FindResource("changeWindowLanguageID").ToString() + "\r" + FindResource("sureUpgradeID").ToString() + "\r");
                        
                        if (portIndex == -1)
                        {
                            // FindResource throws when the key is missing; that exception is
                            // caught, so both buttons keep their old style and enabled state.
                            Style style = (Style)FindResource("NormalButton");

                            FirmUpgradeButton.Style = style;
                            LogoUpgradeButton.Style = style;

                            FirmUpgradeButton.IsEnabled = true;
                            LogoUpgradeButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        Style style = (Style)FindResource("NormalButton");

                        FirmUpgradeButton.Style = style;
                        LogoUpgradeButton.Style = style;

                        FirmUpgradeButton.IsEnabled = true;
                        LogoUpgradeButton.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 委托
        /// </summary>
        private void WireUpEvents()
        {
            try
            {
                // Each += adds one more handler. Calling WireUpEvents twice would make every
                // handler run twice per event. A null child window throws here, and every
                // subscription after it is skipped.
                firmwareWindow.changeButtonStyle += new FirmWareWindowRK.ChangeButtonStyle(OnFirmwareWindowClosed);
                logoUpgradeWindow.changeButtonStyle += new LogoUpgradeWindowRK.ChangeButtonStyle(OnLogoWindowClosed);

                informationWindow.ExitInfo += new Window.InformationWindow.SetSure(ResetPollingFlag);

                // The firmware window's start request is sent to DealStartFirmwareUpdateRK. The
                // logo window's requests go to ShowMessage, DealLogoUpdateRK and
                // DealOpenImageProcessWindowRK.
                firmwareWindow.startFirmwareUpdate += new FirmWareWindowRK.StartFirmwareUpdate(DealStartFirmwareUpdateRK);
                logoUpgradeWindow.openInfoWindow += new LogoUpgradeWindowRK.OpenInfoWindow(ShowMessage);

                logoUpgradeWindow.logoUpdate += new LogoUpgradeWindowRK.LogoUpdate(DealLogoUpdateRK);

                logoUpgradeWindow.openImageProcessWindow += new LogoUpgradeWindowRK.OpenImageProcessWindow(DealOpenImageProcessWindowRK);

                // The shortcut-group window reports its range, data, exit, write and judge-value
                // requests back to this window through these five subscriptions.
                shortcutArrayWindow.setGroupIoutRange += new ShortcutArrayWindowRK.SetGroupIoutRange(SetGroupIoutRangeWindowRK);
                shortcutArrayWindow.setQuickdData += new ShortcutArrayWindowRK.SetQuickdData(OnSetQuickData);
                shortcutArrayWindow.exitQuickdData += new ShortcutArrayWindowRK.ExitQuickdData(OnExitQuickData);

                checkWindow.writeSure += new Window.CheckWindow.WriteSure(DealWriteSureWindowRK);

                languageWindow.changeWindowLanguage += new Window.LanguageWindow.ChangeWindowLanguage(OnChangeWindowLanguage);

                imageProcessWindow.selectPicture += new ImageProcessWindowRK.SelectPicture(ShowSelectedImage);

                // The start window's two switch requests are sent to SwitchToRDWindow and
                // SwitchToDPSWindow.
                startWindow.changeRDwindow += new WindowDPS.StartWindow.ChangeRDwindow(SwitchToRDWindow);
                startWindow.changeDPSwindow += new WindowDPS.StartWindow.ChangeDPSwindow(SwitchToDPSWindow);

                shortcutArrayWindow.sureWriteData += new ShortcutArrayWindowRK.SureWriteData(WritePresetWindowRK);
                shortcutArrayWindow.getShortJudgeValue += new ShortcutArrayWindowRK.GetShortJudgeValue(DealShortJudgeValueRK);

                // The port-info window's yes and no answers are sent to ExitSureWindowRK and
                // ExitCancelWindow respectively.
                portInfoWindow.yesCloseProcess += new PortInfoWindow.YesCloseProcess(ExitSureWindowRK);
                portInfoWindow.noCloseProcess += new PortInfoWindow.NoCloseProcess(ExitCancelWindow);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 显示选择的图片
        /// </summary>
        /// <param name="path"></param>
        private void ShowSelectedImage(string path)
        {
            try
            {
                // The GDI+ bitmap is opened only to read the pixel size. It is disposed before the
                // WPF image loads, so the file is not held open by this object.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(path);  //获取图片的宽和高
                // The preview is placed at canvas position (80, 183) in the logo window. Its width
                // and height are set to the pixel size so the image is shown without scaling.
                logoUpgradeWindow.imageImage.SetValue(Canvas.LeftProperty, double.Parse("80"));    //设置图片位置、宽高
                logoUpgradeWindow.imageImage.SetValue(Canvas.TopProperty, double.Parse("183"));
                logoUpgradeWindow.imageImage.Width = bitmap.Width;
                logoUpgradeWindow.imageImage.Height = bitmap.Height;
                bitmap.Dispose();
                // new Uri(path) needs an absolute path. A relative one throws, which is caught
                // after the width and height have already been changed, and the file name text
                // then stays as it was.
                logoUpgradeWindow.imageImage.Source = new BitmapImage(new Uri(path));
                logoUpgradeWindow.SelectFileName.Text = path;
                // The processing window is hidden rather than closed, so the same instance can be
                // shown again.
                imageProcessWindow.Hide();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        private void ResetDisplayValues()
        {
            try
            {
                SetScreenBrightnessPercent(currentFirmwareVersion);

                // Builds a zero string as wide as significantDigits, then inserts the separator to
                // match each quantity's decimals. For example, with 4 digits and 2 voltage
                // decimals, "0000" becomes "00.00". If decimals exceed digits the index is
                // negative, Insert throws, and every later reset is skipped.
                string strValue = 0.ToString().PadLeft(significantDigits, '0');
                // Both minimums are passed as 0. This also stores maxVoltageValue0 and
                // maxCurrentValue0 in the fields the dial handlers scale by.
                RedrawScales(0, maxVoltageValue0, 0, maxCurrentValue0);
                CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, significantDigits);
                VoltageMaxText.Text = GetJudgeValue(maxVoltageValue0.ToString(), maxVoltageValue0, minVoltageValue, voltageDecimal, significantDigits);
                VoltageSetText.Text = strValue.Insert(significantDigits - voltageDecimal, decimalSeparator);
                CurrentSetText.Text = strValue.Insert(significantDigits - currentDecimal, decimalSeparator);
                // Angle 40 is the dial's lowest stop and matches the minimum value. The drag and
                // wheel handlers keep pointers between 40 and 320.
                VoltageIndicator.Angle = 40;
                CurrentIndicator.Angle = 40;
                BrightSlider.Value = 0;
                VScanStartVoltageText.Text = VScanStopVoltageText.Text = strValue.Insert(significantDigits - voltageDecimal, decimalSeparator);
                VScanProgressVoltageText.Text = CScanOutVoltageText.Text = strValue.Insert(significantDigits - voltageDecimal, decimalSeparator);
                VScanOutCurrentText.Text = CScanStartCurrentText.Text = strValue.Insert(significantDigits - currentDecimal, decimalSeparator);
                CScanStopCurrentText.Text = CScanProgressCurrentText.Text = strValue.Insert(significantDigits - currentDecimal, decimalSeparator);
                inVoltage.Text = outVoltage.Text = strValue.Insert(significantDigits - voltageDecimal, decimalSeparator);
                outCurrent.Text = strValue.Insert(significantDigits - currentDecimal, decimalSeparator);
                shortcutArrayWindow.u_setText.Text = shortcutArrayWindow.UsetDataTextW.Text = shortcutArrayWindow.s_ovpText.Text = shortcutArrayWindow.SovpDataTextW.Text = strValue.Insert(significantDigits - voltageDecimal, decimalSeparator);
                shortcutArrayWindow.i_setText.Text = shortcutArrayWindow.IsetDataTextW.Text = shortcutArrayWindow.s_ocpText.Text = shortcutArrayWindow.SocpDataTextW.Text = strValue.Insert(significantDigits - currentDecimal, decimalSeparator);
                MultipleSetVoltageText.Text = strValue.Insert(significantDigits - voltageDecimal, decimalSeparator);
                MultipleSetCurrentText.Text = strValue.Insert(significantDigits - currentDecimal, decimalSeparator);

                //多功能配置界面判断值
                for (int i = 0; i < testDataItems.Count; i++)
                {
                    // Each row's voltage and current text is rewritten in place through
                    // GetJudgeValue against the stored limits. The grid is then refreshed because
                    // editing items does not redraw it.
                    testDataItems[i].Voltage = GetJudgeValue(testDataItems[i].Voltage, maxVoltageValue0, minVoltageValue0, voltageDecimal, significantDigits);
                    testDataItems[i].Current = GetJudgeValue(testDataItems[i].Current, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
                }
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = 0;

                //绘制界面弧形初始化
                Point voltageOrigin = new Point(0,0);
                // One (0,0) point is appended on every reset, so repeated calls add more origin
                // points. The same voltagePoints object is assigned to both voltage lines, so they
                // always draw the same data.
                voltagePoints.Add(voltageOrigin);

                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;

                //绘制界面弧形初始化
                Point currentOrigin = new Point(0, 0);
                // Same as the voltage setup: one origin point is added, and currentPoints is
                // shared by both current lines.
                currentPoints.Add(currentOrigin);

                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;

            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// 设置固件升级窗口按键可用状态
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetFirmwareButtonsEnabled(bool isEnabled)
        {
            try
            {
                // All three firmware-window buttons follow the one flag together.
                firmwareWindow.NowButton.IsEnabled = isEnabled;
                firmwareWindow.NextButton.IsEnabled = isEnabled;
                firmwareWindow.ExitButton.IsEnabled = isEnabled;
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// 锁定logo窗口按键
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetLogoButtonsEnabled(bool isEnabled)
        {
            try
            {
                // All five logo-window buttons are switched by the single flag.
                logoUpgradeWindow.SelectFileButton.IsEnabled = isEnabled;
                logoUpgradeWindow.LogoImportButton.IsEnabled = isEnabled;
                logoUpgradeWindow.ImageProcessingButton.IsEnabled = isEnabled;
                logoUpgradeWindow.CancelButton.IsEnabled = isEnabled;
                logoUpgradeWindow.ExitButton.IsEnabled = isEnabled;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 设置界面升级进度条的值
        /// </summary>
        private void UpdateUpgradeProgress(double percent, string window)
        {
            try
            {
                // The window string selects the target: "fufWindow" is the firmware window,
                // "lfufWindow" the logo window, and any other value changes nothing. For example,
                // 37.5 shows "37.50 %" with the sending text.
                if (window == "fufWindow")
                {
                    firmwareWindow.UpProgressBar.Value = percent;
                    firmwareWindow.UpFirmUpPercent.Content = percent.ToString("0.00") + " %";
                    // The checks are exact double comparisons. Only exactly 100 gives the finished
                    // text, and a value such as 99.999 still counts as sending.
                    if (percent == 100)
                    {
                        firmwareWindow.UpStateLable.Content = (string)FindResource("endFirmwareUpgradeID");
                    }
                    else if (percent == 0)
                    {
                        firmwareWindow.UpStateLable.Content = "";
                    }
                    else if (percent < 0)
                    {
                        firmwareWindow.UpFirmUpPercent.Content = 0.ToString("0.00") + " %";
                        firmwareWindow.UpStateLable.Content = "";
                    }
                    else
                    {
                        firmwareWindow.UpStateLable.Content = (string)FindResource("inSendDataID");
                    }
                }
                else if (window == "lfufWindow")
                {
                    // Same rules as the firmware branch, applied to the logo window's bar and
                    // labels.
                    logoUpgradeWindow.UpProgressBar.Value = percent;
                    logoUpgradeWindow.UpFirmUpPercent.Content = percent.ToString("0.00") + " %";
                    if (percent == 100)
                    {
                        logoUpgradeWindow.UpStateLable.Content = (string)FindResource("endFirmwareUpgradeID");
                    }
                    else if (percent == 0)
                    {
                        logoUpgradeWindow.UpStateLable.Content = "";
                    }
                    else if (percent < 0)
                    {
                        logoUpgradeWindow.UpFirmUpPercent.Content = 0.ToString("0.00") + " %";
                        logoUpgradeWindow.UpStateLable.Content = "";
                    }
                    else
                    {
                        logoUpgradeWindow.UpStateLable.Content = (string)FindResource("inSendDataID");
                    }
                }                
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 打开快捷组窗口
        /// </summary>
        /// <param name="u_setText"></param>
        /// <param name="iResult"></param>
        /// <param name="svpResult"></param>
        /// <param name="socpResult"></param>
        private void ShowShortcutDialog(string u_setText, string iResult, string svpResult, string socpResult)
        {
            try
            {
                // The four texts are filled before ShowDialog, which blocks until the dialog
                // closes. Handlers subscribed in WireUpEvents run while it is open.
                shortcutArrayWindow.u_setText.Text = u_setText;
                shortcutArrayWindow.i_setText.Text = iResult;
                shortcutArrayWindow.s_ovpText.Text = svpResult;
                shortcutArrayWindow.s_ocpText.Text = socpResult;
                shortcutArrayWindow.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 电压表
        /// </summary>
        private void DrawVoltmeterScale(double minVoltageX, double maxVoltageX)
        {
            try
            {
                // Counts major ticks, so it is the label index: 0 for the first label, 10 for the
                // last.
                int labelIndex = 0;
                // Steps of 5.4 degrees from -45 give 51 ticks, indexes 0 to 50. After 50 steps the
                // angle is 225, and the next step, 230.4, ends the loop, so the arc spans 270
                // degrees.
                for (double angle = -45; angle <= 230; angle += 5.4)
                {
                    Line line = new Line();
                    line.Stroke = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));

                    // Recovers the tick index from the angle. Rounding absorbs the floating error
                    // that builds up from repeatedly adding 5.4.
                    double i = Math.Round((angle + 45)/5.4);
                    // Every fifth tick, indexes 0, 5 and so on up to 50, is a major tick. That
                    // gives 11 labelled ticks.
                    if (i%5 == 0)
                    {
                        line.StrokeThickness = 1;

                        // Points are placed around centre (116, 100) by subtracting cos and sin.
                        // Angle 0 lies left of centre, 90 straight up, -45 lower left and 225
                        // lower right, so values increase clockwise. Major ticks reach radius 73,
                        // minor ticks 70.
                        line.X2 = 50 - 73 * Math.Cos(angle * Math.PI / 180) + 66;
                        line.Y2 = 50 - 73 * Math.Sin(angle * Math.PI / 180) + 50;

                        line.Stroke = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                        line.StrokeThickness = 1;

                        //添加刻度盘数值
                        TextBlock label = new TextBlock();
                        // Equals the range divided by 10, one step per labelled tick. For example,
                        // min 0 and max 30 give 3, so the labels read 0 to 30 with voltageDecimal
                        // places, e.g. "3.00" for "F2".
                        double labelStep = (maxVoltageX - minVoltageX) / 50 * 5;
                        label.Text = (minVoltageX + labelIndex * labelStep).ToString("F" + voltageDecimal.ToString());
                        label.FontSize = 10;
                        label.Foreground = ChangeSignalLamp("#DD808080");
                        VoltmeterCanvas.Children.Add(label);
                        // Labels sit at radius 90 from a centre offset 10 pixels up and left, then
                        // nudged 3 left and 5 down.
                        Canvas.SetLeft(label, 40 - 90 * Math.Cos(angle * Math.PI / 180) + 66 - 3);
                        Canvas.SetTop(label, 40 - 90 * Math.Sin(angle * Math.PI / 180) + 50 + 5);

                        labelIndex++;
                    }
                    else
                    {
                        line.StrokeThickness = 1;
                        line.X2 = 50 - 70 * Math.Cos(angle * Math.PI / 180) + 66;
                        line.Y2 = 50 - 70 * Math.Sin(angle * Math.PI / 180) + 50;
                    }
                    // Every tick starts at radius 60. Only the outer end differs between major and
                    // minor ticks.
                    line.X1 = 50 - 60 * Math.Cos(angle * Math.PI / 180) + 66;
                    line.Y1 = 50 - 60 * Math.Sin(angle * Math.PI / 180) + 50;
                    VoltmeterCanvas.Children.Add(line);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 电流表
        /// </summary>
        private void DrawCurrentScale(double minCurrentX, double maxCurrentX)
        {
            try
            {
                int labelIndex = 0;
                for (double angle = -45; angle <= 230; angle += 5.4)
                {
                    Line line = new Line();
                    line.Stroke = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));

                    // The tick layout matches the voltmeter, but this centre is one pixel further
                    // right, at x 117.
                    double i = Math.Round((angle + 45)/5.4);
                    if (i % 5 == 0)
                    {
                        line.StrokeThickness = 1;

                        line.X2 = 50 - 73 * Math.Cos(angle * Math.PI / 180) + 67;
                        line.Y2 = 50 - 73 * Math.Sin(angle * Math.PI / 180) + 50;

                        line.Stroke = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                        line.StrokeThickness = 1;

                        //添加刻度盘数值
                        TextBlock label = new TextBlock();
                        double labelStep = (maxCurrentX - minCurrentX) / 50 * 5;
                        // The label value is labelIndex times the step, with minCurrentX used only
                        // inside the step. For example, min 0 and max 5 give 0.0, 0.5 up to 5.0
                        // with one decimal.
                        label.Text = (labelIndex * labelStep).ToString("F" + currentDecimal.ToString());
                        label.FontSize = 10;
                        label.Foreground = ChangeSignalLamp("#DD808080");
                        CurrenterCanvas.Children.Add(label);
                        Canvas.SetLeft(label, 40 - 90 * Math.Cos(angle * Math.PI / 180) + 67 - 3);
                        Canvas.SetTop(label, 40 - 90 * Math.Sin(angle * Math.PI / 180) + 50 + 5);
                        labelIndex++;
                    }
                    else
                    {
                        line.StrokeThickness = 1;
                        line.X2 = 50 - 70 * Math.Cos(angle * Math.PI / 180) + 67;
                        line.Y2 = 50 - 70 * Math.Sin(angle * Math.PI / 180) + 50;
                    }
                    line.X1 = 50 - 60 * Math.Cos(angle * Math.PI / 180) + 67;
                    line.Y1 = 50 - 60 * Math.Sin(angle * Math.PI / 180) + 50;
                    CurrenterCanvas.Children.Add(line);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 绘制界面和振荡波界面的电压电流表
        /// </summary>
        /// <param name="minVoltage"></param>
        /// <param name="maxVoltage"></param>
        /// <param name="minCurrent"></param>
        /// <param name="maxCurrent"></param>
        private void RedrawScales(double minVoltage, double maxVoltage, double minCurrent, double maxCurrent)
        {
            try
            {
                // The drag and wheel handlers scale by these maximums. The minimum fields are not
                // changed here.
                maxCurrentValue = maxCurrent;
                maxVoltageValue = maxVoltage;

                //电压表   
                VoltmeterCanvas.Children.Clear();
                DrawVoltmeterScale(minVoltage, maxVoltage);

                //电流表
                CurrenterCanvas.Children.Clear();
                DrawCurrentScale(minCurrent, maxCurrent);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 拖大电压指针
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VoltageDialMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Only moves made while the left button is held change the set value.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    isVoltageSetChanged = true;

                    //获取最大电压减去当前输入电压-1
                    double maxVoltageX = maxVoltageValue;
                    // When the input voltage minus 1.01 is positive, the drag limit becomes the
                    // lower of that figure and the maximum. For example, input 24 and max 30 give
                    // 22.99. Text that is not numeric throws and the move is ignored.
                    if (Convert.ToDouble(inVoltage.Text) - 1.01 > 0)
                    {
                        if (maxVoltageX > Convert.ToDouble(inVoltage.Text) - 1.01)
                            maxVoltageX = Convert.ToDouble(inVoltage.Text) - 1.01;
                        else
                            maxVoltageX = maxVoltageValue;
                    }

                    //鼠标现在位置
                    var currentPoint = Mouse.GetPosition(VoltmeterCanvas);
                    //指针中心坐标
                    var circleCenterPoint = VoltageEllipse.TranslatePoint(new Point(), VoltmeterCanvas);

                    //计算中心坐标到当前鼠标的坐标
                    var p = Math.Atan2(circleCenterPoint.Y + 45 - currentPoint.Y, circleCenterPoint.X + 45 - currentPoint.X) * 180 / Math.PI;
                    // atan2 gives degrees in (-180, 180]. Values up to -90 get 450 added and the
                    // rest get 90, so up maps to 180 and left to 90. The jump from 360 to 0 falls
                    // straight below the centre, inside the unused gap below 40 and above 320.
                    double oldAngle = VoltageIndicator.Angle;
                    double newAngle = p;
                    if (p <= -90)
                    {
                        newAngle = p + 180 + 270;
                    }
                    else
                    {
                        newAngle = p + 90;
                    }

                    // Only the indicator is clamped here. newAngle itself is not changed, and the
                    // value clamps below correct it.
                    if (newAngle <= 40)
                    {
                        VoltageIndicator.Angle = 40;
                    }
                    else if (newAngle >= 320)
                    {
                        VoltageIndicator.Angle = 320;
                    }

                    // A 280-degree sweep covers the full range. For example, 0 to 30 V gives about
                    // 0.107 V per degree, so angle 180 reads 15 V.
                    double valuePerDegree = (maxVoltageValue - minVoltageValue) / 280;
                    double voltageValue = minVoltageValue + (newAngle - 40) * valuePerDegree;

                    if (voltageValue <= minVoltageValue)
                    {
                        newAngle = 40;
                        VoltageIndicator.Angle = newAngle;
                        voltageValue = minVoltageValue;
                        VoltageSetText.Text = ChangeValue(voltageValue, voltageDecimal, significantDigits);
                    }

                    // Values at or above the drag limit are pinned to it, and the pointer is moved
                    // to that value's angle.
                    if (voltageValue >= maxVoltageX)
                    {
                        // CalculatePointerAngle supplies the pointer angle for the capped value, so
                        // the pointer stops at the cap rather than at 320.
                        newAngle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, maxVoltageX);
                        VoltageIndicator.Angle = newAngle;
                        voltageValue = maxVoltageX;
                        VoltageSetText.Text = ChangeValue(voltageValue, voltageDecimal, significantDigits);
                    }
                    // If the pointer would move forward by 140 degrees or more in one event, it
                    // stays at the old angle and the value is taken from it. For example, old 50
                    // and new 300 stays at 50. Large backward moves are not held back.
                    if (oldAngle - newAngle <= -140)
                    {
                        VoltageIndicator.Angle = oldAngle;
                        voltageValue = minVoltageValue + (oldAngle - 40) * valuePerDegree;
                    }
                    else
                    {
                        VoltageIndicator.Angle = newAngle;
                    }

                    // Written on every pressed move, replacing any text set by the clamp branches
                    // above.
                    VoltageSetText.Text = ChangeValue(voltageValue, voltageDecimal, significantDigits);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 拖动电流指针
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDialMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Same angle mapping and 40 to 320 sweep as the voltage drag, but with no
                    // limit taken from the input voltage, so the pointer can reach 320.
                    isCurrentSetChanged = true;
                    //鼠标现在位置
                    var currentPoint = Mouse.GetPosition(CurrenterCanvas);
                    //指针中心坐标
                    var circleCenterPoint = CurrentEllipse.TranslatePoint(new Point(), CurrenterCanvas);

                    //计算中心坐标到当前鼠标的坐标
                    var p = Math.Atan2(circleCenterPoint.Y + 45 - currentPoint.Y, circleCenterPoint.X + 45 - currentPoint.X) * 180 / Math.PI;
                    double oldAngle = CurrentIndicator.Angle;
                    double newAngle = p;
                    if (p <= -90)
                    {
                        newAngle = p + 180 + 270;
                    }
                    else
                    {
                        newAngle = p + 90;
                    }

                    if (newAngle <= 40)
                    {
                        CurrentIndicator.Angle = 40;
                    }
                    else if (newAngle >= 320)
                    {
                        CurrentIndicator.Angle = 320;
                    }

                    // For example, 0 to 5 A gives about 0.0179 A per degree across the 280-degree
                    // sweep.
                    double valuePerDegree = (maxCurrentValue - minCurrentValue) / 280;
                    double currentValue = minCurrentValue + (newAngle - 40) * valuePerDegree;

                    if (currentValue <= minCurrentValue)
                    {
                        newAngle = 40;
                        currentValue = minCurrentValue;
                        CurrentIndicator.Angle = newAngle;
                        CurrentSetText.Text = ChangeValue(currentValue, currentDecimal, significantDigits);
                    }


                    if (currentValue >= maxCurrentValue)
                    {
                        newAngle = 320;
                        currentValue = maxCurrentValue;
                        CurrentIndicator.Angle = 320;
                        CurrentSetText.Text = ChangeValue(currentValue, currentDecimal, significantDigits);
                    }
                    // Same forward-jump guard as the voltage dial: a move of 140 degrees or more
                    // keeps the old angle.
                    if (oldAngle - newAngle <= -140)
                    {
                        CurrentIndicator.Angle = oldAngle;
                        currentValue = minCurrentValue + (oldAngle - 40) * valuePerDegree;
                    }
                    else
                    {
                        CurrentIndicator.Angle = newAngle;
                    }
                    CurrentSetText.Text = ChangeValue(currentValue, currentDecimal, significantDigits);


                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 鼠标滚轮改变指针-电压
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VoltageDialMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            try
            {
                // Lowers the stored maximum to the value in the max text box. The field stays
                // lowered after this event.
                if (maxVoltageValue > Convert.ToDouble(VoltageMaxText.Text))
                {
                    maxVoltageValue = Convert.ToDouble(VoltageMaxText.Text);
                }
                isVoltageSetChanged = true;

                double oldAngle = VoltageIndicator.Angle;
                // A standard wheel notch of 120 moves the pointer 2.8 degrees. On a 0 to 30 V dial
                // that is 0.3 V per notch.
                double newAngle = VoltageIndicator.Angle + e.Delta / 42.8571;
                if (newAngle <= 40)
                {
                    newAngle = 40;
                }
                else if (newAngle >= 320)
                {
                    newAngle = 320;
                }

                double valuePerDegree = (maxVoltageValue - minVoltageValue) / 280;
                double voltageValue = minVoltageValue + (newAngle - 40) * valuePerDegree;

                // The wheel applies the input-voltage limit only when the input reads 6 or more.
                // For example, input 12 caps the value at 10.99, and the pointer is moved to that
                // value's angle.
                if (Convert.ToDouble(inVoltage.Text) >= 6)
                {
                    if (voltageValue > Convert.ToDouble(inVoltage.Text) - 1.01)
                    {
                        voltageValue = Convert.ToDouble(inVoltage.Text) - 1.01;
                        newAngle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, voltageValue);
                    }
                }
                VoltageIndicator.Angle = newAngle;
                VoltageSetText.Text = ChangeValue(voltageValue, voltageDecimal, significantDigits);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 鼠标滚轮改变指针-电流
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDialMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            try
            {
                isCurrentSetChanged = true;

                double oldAngle = CurrentIndicator.Angle;
                // Same 2.8-degree notch as the voltage wheel, with no input-based limit.
                double newAngle = CurrentIndicator.Angle + e.Delta / 42.8571;
                // The stored current maximum is lowered to the max text box value if that is
                // smaller, and it stays lowered afterwards.
                if (maxCurrentValue>Convert.ToDouble(CurrentMaxText.Text))
                {
                    maxCurrentValue =Convert.ToDouble(CurrentMaxText.Text);
                }
                if (newAngle <= 40)
                {
                    newAngle = 40;
                }
                else if (newAngle >= 320)
                {
                    newAngle = 320;
                }

                double valuePerDegree = (maxCurrentValue - minCurrentValue) / 280;
                double currentValue = minCurrentValue + (newAngle - 40) * valuePerDegree;
                CurrentIndicator.Angle = newAngle;
                CurrentSetText.Text = ChangeValue(currentValue, currentDecimal, significantDigits);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 电源一按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel1Click(object sender, RoutedEventArgs e)
        {
            // Each of the nine channel buttons passes its own number, 1 to 9, to SelectChannel.
            SelectChannel(1);
        }

        /// <summary>
        /// 电源二按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel2Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(2);
        }

        /// <summary>
        /// 电源三按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel3Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(3);
        }

        /// <summary>
        /// 电源四按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel4Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(4);
        }

        /// <summary>
        /// 电源五按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel5Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(5);
        }

        /// <summary>
        /// 电源六按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel6Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(6);
        }

        /// <summary>
        /// 电源七按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel7Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(7);
        }
        
        /// <summary>
        /// 电源八按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel8Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(8);
        }

        /// <summary>
        /// 电源九按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectChannel9Click(object sender, RoutedEventArgs e)
        {
            SelectChannel(9);
        }

        /// <summary>
        /// 通道切换
        /// </summary>
        /// <param name="channel"></param>
        private void SelectChannel(int channel)
        {
            try
            {
                // When offline no frame is sent, and a not-connected message is shown through
                // ShowMessage.
                if (isOnline)
                {
                    // Polling is paused while the channel request is sent and resumed afterwards.
                    // isPollTimerRunning tracks the timer.
                    pollTimer.Stop();
                    isPollTimerRunning = false;
                    quickLamp.Background = ChangeSignalLamp("#FF2F2F2F");
                    if (connectedDeviceId == "com")
                    {
                        // For the "com" device, CommandState 1 marks a five-register read. Other
                        // devices use CommandState 0 with four registers.
                        CommandState = 1;
                        // The frame follows the Modbus read-holding-registers layout: unit (SendPortData
                        // puts the chosen address there), function 3, start register in bytes 2 and 3, a count of five registers
                        // in bytes 4 and 5, and two trailing bytes left at zero here.
                        byte[] buf = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x05, 0, 0 };
                        // The start register is 0x0050 plus five per channel; for example, channel
                        // 3 gives 0x005F. On a little-endian host GetBytes puts the low byte
                        // first, so index 1 (high) goes to buf[2] and index 0 (low) to buf[3].
                        byte[] registerBytes = System.BitConverter.GetBytes((Int16)(0x0050 + 5 * channel));
                        if (registerBytes.Length == 2)
                        {
                            buf[2] = registerBytes[1];
                            buf[3] = registerBytes[0];
                        }
                        // selectedChannel already holds the new channel before SendPortData is
                        // called.
                        selectedChannel = channel;
                        SendPortData(buf, false, true);
                    }
                    else
                    {
                        CommandState = 0;
                        // Four registers per channel here. For example, channel 3 starts at 0x005C
                        // and reads registers 0x005C to 0x005F.
                        byte[] buf = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x04, 0, 0 };
                        byte[] registerBytes = System.BitConverter.GetBytes((Int16)(0x0050 + 4 * channel));
                        if (registerBytes.Length == 2)
                        {
                            buf[2] = registerBytes[1];
                            buf[3] = registerBytes[0];
                        }
                        selectedChannel = channel;
                        SendPortData(buf, false, true);
                    }
                    // The timer restarts after the send call returns, or not at all if the send
                    // throws, since the exception skips to the catch.
                    pollTimer.Start();
                    isPollTimerRunning = true;
                }
                else
                {
                    ShowMessage("windowNoticeID", "notConnetSet1ID");
                }

            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
