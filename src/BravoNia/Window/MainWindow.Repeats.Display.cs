/*
 * Handles the display side of the main window: upgrade-button styling and dialog guards, the
 * software-version dialog, device details, wiring of child-window events, resetting shown values,
 * upgrade progress, and drawing and dragging the voltage and current dials. RedrawMeters stores
 * the maximum values in maxVoltageValue and maxCurrentValue, and the dial drag handlers read those
 * fields to turn an angle into a setpoint. isFirmDialogShown and isLogoDialogShown are set when a
 * dialog opens and cleared by the reset methods, which the child windows reach only after
 * SubscribeWindowEvents has wired them. Each method wraps its body in a try with an empty catch,
 * so a failure partway leaves the earlier updates in place and reports nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Web.Script.Serialization;
using BravoNia.Model;
using BravoNia.WindowDPS;
using Line = System.Windows.Shapes.Line;
using Windows = System.Windows;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// 恢复固件升级按钮样式
        /// </summary>
        private void ResetFirmUpgradeButtonStyle()
        {
            // Reached through firmWareWindow.changeButtonStyle, which SubscribeWindowEvents wires.
            // It also resumes the poll timer, and isPollRunning records that so the timer is not
            // started twice.
            try
            {
                // The poll timer is restarted only if it was stopped and timerStatus is not -1.
                // The logo counterpart below does not check timerStatus.
                if (isPollRunning == false && timerStatus != -1)
                {
                    pollTimer.Start();
                    isPollRunning = true;
                }
                // FindResource throws if the key is missing, and the empty catch then leaves the
                // button in its pressed style with isFirmDialogShown still true.
                Style buttonStyle = (Style)this.FindResource("ButtonStyle");
                FirmUpgradeButton.Style = buttonStyle;
                // Clearing the flag lets the firmware dialog open again on the next click.
                isFirmDialogShown = false;
            }
            catch (Exception ex)
            { }

        }

        /// <summary>
        /// 鼠標点下背景图片升级按钮（開窗）
        /// </summary>
        private void OnLogoUpgradeButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Owner and CenterOwner must be set before ShowDialog, because WPF uses them only
                // when the window opens.
                logoUpgradeWindow.Owner = this;
                logoUpgradeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The flag stays true until ResetLogoUpgradeButtonStyle clears it, so further
                // clicks do nothing while the dialog is marked open. The pressed style
                // ButtonStyle_Down stays until that reset as well.
                if (isLogoDialogShown == false)
                {
                    isLogoDialogShown = true;
                    Style buttonStyle = (Style)this.FindResource("ButtonStyle_Down");
                    LogoUpgradeButton.Style = buttonStyle;
                    // ShowDialog blocks this handler until the logo window closes or hides.
                    logoUpgradeWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            { }

        }
        /// <summary>
        /// 恢复背景图片升级按钮样式
        /// </summary>
        private void ResetLogoUpgradeButtonStyle()
        {
            try
            {
                // Unlike the firmware reset above, the timer is restarted whenever it is stopped,
                // even when timerStatus is -1.
                if (isPollRunning == false)
                {
                    pollTimer.Start();
                    isPollRunning = true;
                }
                Style buttonStyle = (Style)this.FindResource("ButtonStyle");
                LogoUpgradeButton.Style = buttonStyle;
                // Clearing the flag lets OnLogoUpgradeButtonClick open the dialog again.
                isLogoDialogShown = false;
            }
            catch (Exception ex)
            { }

        }

        /// <summary>
        /// 检查最新软件版本（开窗）
        /// </summary>
        private void CheckLatestSoftwareVersion(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The old result is cleared first, so a failed lookup does not leave stale version
                // data behind the placeholder text.
                softWindow.versionData.Text = "";
                softWindow.DownloadAddressText.Text = "";
                string url = "https://updates.example/softversion";
                softWindow.LatestSoftVersionText.Text = "FindOutVersion";
                // HttpGet runs on the UI thread, so the window does not respond until the request
                // returns or throws.
                string str = HttpGet(url);
                JavaScriptSerializer jsonser = new JavaScriptSerializer();
                // The reply is parsed into LatestFirmVersionModel. A null Version, DownloadUri or
                // UpdateContent throws at its ToString call, and the fields already filled by then
                // keep their text.
                latestSoftVersion = jsonser.Deserialize<LatestFirmVersionModel>(str);
                softWindow.LatestSoftVersionText.Text = "FindVersion" + latestSoftVersion.Version.ToString();
                softWindow.DownloadAddressText.Text = latestSoftVersion.DownloadUri.ToString();
                softWindow.versionData.Text = latestSoftVersion.UpdateContent.ToString() + "\n";
            }
            catch (Exception ex)
            { }
            // These lines are outside the try, so the dialog opens even when the lookup or the
            // parsing failed, showing whatever text was set before the failure.
            softWindow.Owner = this;
            softWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            softWindow.ShowDialog();
        }

        /// <summary>
        /// Adds one line to PatternText and scrolls to it, or clears the box when given an empty
        /// string. A null text is not treated as empty; it appends a bare carriage return.
        /// </summary>
        private void AppendPatternText(string text)
        {
            try
            {
                if (text != "")
                {
                    PatternText.AppendText(text + "\r");
                    PatternText.ScrollToEnd();
                }
                else
                {
                    PatternText.Text = "";
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// 通信成功可获得仪器信息
        /// </summary>
        /// <param name="firmwareVersion">电源固件版本</param>
        private void UpdateDeviceInfo(string firmwareVersion = "V0.00")
        {
            try
            {
                // IsWifiOver picks which panel gets the details. The Wi-Fi branch fills only its
                // three text blocks and leaves the range controls and button states untouched.
                if (IsWifiOver == false)
                {
                    ProductNameText.Text = selectedProduct.name;
                    SerialNumberText.Text = firmwareDeviceSn;
                    FirmVersionNumberText.Text = firmwareVersion;
                    // CheckFirmwareUpdate runs after the version text is filled and before the
                    // protocol branches, so it runs for every protocol on the non-Wi-Fi path.
                    CheckFirmwareUpdate();
                    // The Modbus branch returns early. The current-range controls keep their
                    // earlier visibility, and the upgrade buttons are enabled only when
                    // timerStatus is -1.
                    if (firmwareProtocol == "Modbus")
                    {
                        DebugInfo(this.FindResource("Modbus").ToString() + "\r" + this.FindResource("FirmWare").ToString() + "\r");
                        if (timerStatus == -1)
                        {
                            Style buttonStyle1 = (Style)this.FindResource("ButtonStyle");
                            FirmUpgradeButton.Style = buttonStyle1;
                            LogoUpgradeButton.Style = buttonStyle1;
                            FirmUpgradeButton.IsEnabled = true;
                            LogoUpgradeButton.IsEnabled = true;
                        }
                        return;
                    }
                    else if (firmwareProtocol == "Bacnet")
                    {
                        // Bacnet is the only protocol that shows the output-current range button,
                        // its twin in the shortcut window, and the 12A zero and scale calibration
                        // grids and canvases.
                        IoutRangeButton.Visibility = Windows.Visibility.Visible;
                        shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = Windows.Visibility.Visible;
                        OutCurrentZero12AGrid.Visibility = Windows.Visibility.Visible;
                        OutCurrentZero12ACanvas.Visibility = Windows.Visibility.Visible;
                        OutCurrentScale12AGrid.Visibility = Windows.Visibility.Visible;
                        OutCurrentScale12ACanvas.Visibility = Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Hidden, unlike Collapsed, keeps the space these controls take in the
                        // layout, so the rest of the panel does not shift.
                        IoutRangeButton.Visibility = Windows.Visibility.Hidden;
                        shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = Windows.Visibility.Hidden;
                        OutCurrentZero12AGrid.Visibility = Windows.Visibility.Hidden;
                        OutCurrentZero12ACanvas.Visibility = Windows.Visibility.Hidden;
                        OutCurrentScale12AGrid.Visibility = Windows.Visibility.Hidden;
                        OutCurrentScale12ACanvas.Visibility = Windows.Visibility.Hidden;
                    }
                    // For every protocol except Modbus, both upgrade buttons are restyled and
                    // enabled with no timerStatus check.
                    Style buttonStyle = (Style)this.FindResource("ButtonStyle");
                    FirmUpgradeButton.Style = buttonStyle;
                    LogoUpgradeButton.Style = buttonStyle;
                    FirmUpgradeButton.IsEnabled = true;
                    LogoUpgradeButton.IsEnabled = true;
                }
                else
                {
                    // The Wi-Fi panel gets the same product name, serial number and firmware
                    // version as the main panel, only in separate controls.
                    WifiProductNameText.Text = selectedProduct.name;
                    WifiSerialNumberText.Text = firmwareDeviceSn;
                    WifiFirmVersionNumberText.Text = firmwareVersion;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 订阅各子窗口事件
        /// </summary>
        private void SubscribeWindowEvents()
        {
            try
            {
                // Each child window raises these delegates, and the handlers named here run on
                // this window. Using += means that calling this method a second time attaches
                // every handler again, so each event would then run its handler twice.
                firmWareWindow.changeButtonStyle += new FirmWareWindow.ChangeButtonStyle(ResetFirmUpgradeButtonStyle);
                logoUpgradeWindow.changeButtonStyle += new LogoUpgradeWindow.ChangeButtonStyle(ResetLogoUpgradeButtonStyle);
                // Both informationWindow events use the SetSure delegate type. Confirming runs
                // CheckDuplicateProcess, and leaving runs ClearProcessCheckFlag.
                informationWindow.setSure += new InformationWindow.SetSure(CheckDuplicateProcess);
                informationWindow.ExitInfo += new InformationWindow.SetSure(ClearProcessCheckFlag);
                firmWareWindow.startFirmwareUpdate += new FirmWareWindow.StartFirmwareUpdate(OnStartFirmwareUpdate);
                logoUpgradeWindow.openInfoWindow += new LogoUpgradeWindow.OpenInfoWindow(OnOpenInfoWindow);
                logoUpgradeWindow.logoUpdate += new LogoUpgradeWindow.LogoUpdate(OnLogoUpdate);
                logoUpgradeWindow.openImageProcessWindow += new LogoUpgradeWindow.OpenImageProcessWindow(OnOpenImageProcessWindow);
                shortcutArrayWindow.setGroupIoutRange += new ShortcutArrayWindow.SetGroupIoutRange(OnSetGroupIoutRange);
                shortcutArrayWindow.setQuickdData += new ShortcutArrayWindow.SetQuickdData(OnSetQuickData);
                shortcutArrayWindow.exitQuickdData += new ShortcutArrayWindow.ExitQuickdData(OnExitQuickData);
                checkWindow.writeSure += new CheckWindow.WriteSure(OnCheckWriteSure);
                languageWindow.changeWindowLanguage += new LanguageWindow.ChangeWindowLanguage(OnChangeWindowLanguage);
                imageProcessWindow.selectPicture += new ImageProcessWindow.SelectPicture(ShowSelectedImage);
                StartupWindow.changeDPSwindow += new StartWindow.ChangeDPSwindow(ShowDpsWindowModal);
                StartupWindow.changeDPSSoftwindow += new StartWindow.ChangeDPSSoftwindow(ShowDpsWindow);
                DpsWindow.changLanguage += new MainWindowDPS.ChangLanguage(ApplyCurrentLanguage);
                DpsWindow.changewindow += new MainWindowDPS.Changewindow(ShowMainDialog);
                DpsWindow.showLanguagePage += new MainWindowDPS.ChangLanguage(ShowLanguageSettings);
                shortcutArrayWindow.sureWriteData += new ShortcutArrayWindow.SureWriteData(OnSureWriteData);
                shortcutArrayWindow.getShortJudgeValue += new ShortcutArrayWindow.GetShortJudgeValue(OnGetShortJudgeValue);
                // Two different shortcut-window events, getShortJudgeValue and dataValueEntered,
                // both run OnGetShortJudgeValue.
                shortcutArrayWindow.dataValueEntered += new ShortcutArrayWindow.DataValueEntered(OnGetShortJudgeValue);
                portInfoWindow.yesCloseProcess += new PortInfoWindow.YesCloseProcess(OnYesCloseProcess);
                portInfoWindow.noCloseProcess += new PortInfoWindow.NoCloseProcess(OnNoCloseProcess);
                wifiNetworkWindow.sendLocalIp += new WifiNetWorkWindow.SendLocalIp(OnSendLocalIp);
                wifiNetworkWindow.sendWifiMsg += new WifiNetWorkWindow.SendWifiMsg(OnSendWifiMsg);
                wifiNetworkWindow.unConfigure += new WifiNetWorkWindow.UnConfigure(OnUnConfigure);
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// 显示选中的图片
        /// </summary>
        /// <param name="fileName">图片路径</param>
        private void ShowSelectedImage(string fileName)
        {
            try
            {
                // System.Drawing.Bitmap is used only to read the pixel size, so the image control
                // matches the picture one to one.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(fileName);
                // The image is pinned at left 35 and top 183 on the logo window's canvas.
                logoUpgradeWindow.imageImage.SetValue(Canvas.LeftProperty, 35d);
                logoUpgradeWindow.imageImage.SetValue(Canvas.TopProperty, 183d);
                logoUpgradeWindow.imageImage.Width = bitmap.Width;
                logoUpgradeWindow.imageImage.Height = bitmap.Height;
                // The bitmap is disposed right after its size is read, which releases the handle
                // it holds on the file before WPF opens the same file.
                bitmap.Dispose();
                // new Uri needs an absolute path. A relative name throws here, which skips setting
                // the file name text and hiding imageProcessWindow.
                logoUpgradeWindow.imageImage.Source = new BitmapImage(new Uri(fileName));
                logoUpgradeWindow.SelectFileName.Text = fileName;
                // Hide, not Close, keeps imageProcessWindow alive so it can be shown again.
                imageProcessWindow.Hide();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// 恢复默认显示值
        /// </summary>
        private void ResetTestValues()
        {
            try
            {
                // ApplyProductModel runs before any limit field is read, so whatever it changes in
                // them is used by the redraw and the formatting below.
                ApplyProductModel(currentProductModel);
                // A zero padded to SignificantDigits, e.g. SignificantDigits 5 gives "00000".
                string zeroText = 0.ToString().PadLeft(SignificantDigits, '0');
                RedrawMeters(0, maxVoltageValue0, 0, maxCurrentValue0);
                CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, SignificantDigits);
                VoltageMaxText.Text = GetJudgeValue(maxVoltageValue0.ToString(), maxVoltageValue0, minVoltageValue, voltageDecimal, SignificantDigits);
                // The separator goes before the last voltageDecimal digits. With SignificantDigits
                // 5, voltageDecimal 2 and a "." separator: index 3 gives "000.00". With
                // currentDecimal 3 the current text is "00.000". A decimal count larger than
                // SignificantDigits makes Insert throw, and nothing below is reset.
                string zeroVoltage = zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                VoltageSetText.Text = zeroVoltage;
                string zeroCurrent = zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);
                CurrentSetText.Text = zeroCurrent;
                BatteryVoltageText.Text = "0.0" + DecimalSeparator + "0.0";
                // 40 degrees is the lowest needle angle the dial drag handlers allow, so both
                // needles return to the minimum position.
                voltageNeedleRotate.Angle = 40;
                currentNeedleRotate.Angle = 40;
                BrightSlider.Value = 0;

                VScanStopVoltageText.Text = zeroVoltage;
                VScanStartVoltageText.Text = zeroVoltage;
                CScanOutVoltageText.Text = zeroVoltage;
                VScanProgressVoltageText.Text = zeroVoltage;
                CScanStartCurrentText.Text = zeroCurrent;
                VScanOutCurrentText.Text = zeroCurrent;
                CScanProgressCurrentText.Text = zeroCurrent;
                CScanStopCurrentText.Text = zeroCurrent;
                outVoltage.Text = zeroVoltage;
                inVoltage.Text = zeroVoltage;
                outCurrent.Text = zeroCurrent;

                shortcutArrayWindow.SovpDataTextW.Text = zeroVoltage;
                shortcutArrayWindow.s_ovpText.Text = zeroVoltage;
                shortcutArrayWindow.UsetDataTextW.Text = zeroVoltage;
                shortcutArrayWindow.u_setText.Text = zeroVoltage;
                shortcutArrayWindow.SocpDataTextW.Text = zeroCurrent;
                shortcutArrayWindow.s_ocpText.Text = zeroCurrent;
                shortcutArrayWindow.IsetDataTextW.Text = zeroCurrent;
                shortcutArrayWindow.i_setText.Text = zeroCurrent;

                MultipleSetVoltageText.Text = zeroVoltage;
                MultipleSetCurrentText.Text = zeroCurrent;
                // Each stored test row is reformatted and bounded by GetJudgeValue against the
                // model's zero-suffixed limits. The grid is refreshed afterwards because the rows
                // are changed in place.
                for (int i = 0; i < testData.Count; i++)
                {
                    testData[i].Voltage = GetJudgeValue(testData[i].Voltage, maxVoltageValue0, minVoltageValue0, voltageDecimal, SignificantDigits);
                    testData[i].Current = GetJudgeValue(testData[i].Current, maxCurrentValue0, minCurrentValue0, currentDecimal, SignificantDigits);
                }
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = 0;

                // A (0,0) point is appended to the existing collection rather than replacing it.
                // The same collection is given to both the primary and the secondary chart line,
                // so they draw the same points.
                voltagePoints.Add(new Point(0, 0));
                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;
                currentPoints.Add(new Point(0, 0));
                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        ///  串口打开成功时不可操作控件
        /// </summary>
        private void SetNavigationButtonsEnabled(bool enabled)
        {
            try
            {
                // Turns the firmware window's navigation and exit buttons on or off together.
                firmWareWindow.NowButton.IsEnabled = enabled;
                firmWareWindow.NextButton.IsEnabled = enabled;
                firmWareWindow.ExitButton.IsEnabled = enabled;
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Turns on or off, together, the logo window's file, import, image-processing, cancel and
        /// exit buttons.
        /// </summary>
        private void SetLogoButtonsEnabled(bool enabled)
        {
            try
            {
                logoUpgradeWindow.SelectFileButton.IsEnabled = enabled;
                logoUpgradeWindow.LogoImportButton.IsEnabled = enabled;
                logoUpgradeWindow.ImageProcessingButton.IsEnabled = enabled;
                logoUpgradeWindow.CancelButton.IsEnabled = enabled;
                logoUpgradeWindow.ExitButton.IsEnabled = enabled;
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// 更改固件进度条显示值（更新中）（升级退出碼）
        /// </summary>
        /// <param name="value">进度条值</param>
        /// <param name="target">是升级固件窗口还是升级Logo窗口</param>
        private void UpdateUpgradeProgress(double value, string target)
        {
            try
            {
                // The target string picks the firmware window or the logo window. Any other string
                // updates nothing.
                if (target == "升级固件窗口")
                {
                    firmWareWindow.UpProgressBar.Value = value;
                    firmWareWindow.UpFirmUpPercent.Content = value.ToString("0.0") + "%";
                    // The value is compared exactly, so the success text appears only at exactly
                    // 100. For example, 99.99 still shows the in-progress text, and values above
                    // 100 also fall through to the in-progress branch. The percent label uses one
                    // decimal, so 37.46 shows "37.5%".
                    if (value == 100)
                    {
                        firmWareWindow.UpStateLable.Content = this.FindResource("FirmwareUpprogramSucceed");
                    }
                    else if (value == 0)
                    {
                        firmWareWindow.UpStateLable.Content = "";
                    }
                    else if (value < 0)
                    {
                        // A negative value shows "0.0%" and clears the status. The bar itself
                        // still gets the negative value, which a WPF ProgressBar coerces to its
                        // Minimum.
                        firmWareWindow.UpFirmUpPercent.Content = 0.0.ToString("0.0") + "%";
                        firmWareWindow.UpStateLable.Content = "";
                    }
                    else
                    {
                        // Every value between 0 and 100 that is not 0 or 100 shows the in-progress
                        // resource text.
                        firmWareWindow.UpStateLable.Content = this.FindResource("FirmwareUpprografamming");
                    }
                }
                else if (target == "升级Logo窗口")
                {
                    // Same steps as the firmware branch, applied to the logo window's bar, percent
                    // label and status label.
                    logoUpgradeWindow.UpProgressBar.Value = value;
                    logoUpgradeWindow.UpFirmUpPercent.Content = value.ToString("0.0") + "%";
                    if (value == 100)
                    {
                        logoUpgradeWindow.UpStateLable.Content = this.FindResource("FirmwareUpprogramSucceed");
                    }
                    else if (value == 0)
                    {
                        logoUpgradeWindow.UpStateLable.Content = "";
                    }
                    else if (value < 0)
                    {
                        logoUpgradeWindow.UpFirmUpPercent.Content = 0.0.ToString("0.0") + "%";
                        logoUpgradeWindow.UpStateLable.Content = "";
                    }
                    else
                    {
                        logoUpgradeWindow.UpStateLable.Content = this.FindResource("FirmwareUpprografamming");
                    }
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Fills the four setpoint text boxes of the shortcut window with the values passed in,
        /// then opens it modally.
        /// </summary>
        private void ShowShortcutArrayDialog(string v_set, string i_set, string ovp_set, string ocp_set)
        {
            try
            {
                shortcutArrayWindow.u_setText.Text = v_set;
                shortcutArrayWindow.i_setText.Text = i_set;
                shortcutArrayWindow.s_ovpText.Text = ovp_set;
                shortcutArrayWindow.s_ocpText.Text = ocp_set;
                // ShowDialog blocks until the shortcut window closes or hides, so the caller
                // resumes only after that.
                shortcutArrayWindow.ShowDialog();
            }
            catch (Exception ex)
            { }

        }
        /// <summary>
        /// 显示圆表盘文字
        /// </summary>
        /// <param name="min_set"></param>
        /// <param name="max_set"></param>
        private void DrawVoltmeterScale(double min_set, double max_set)
        {
            try
            {
                // labelIndex counts only the major ticks, so it runs 0 to 10 and picks each
                // label's value.
                int labelIndex = 0;
                // i goes from -45 in steps of 5.4, giving 51 ticks at -45, -39.6, and so on up to
                // 225. The next step, 230.4, is past the 230 bound.
                for (double i = -45; i <= 230.0; i = i + 5.4)
                {
                    Line line = new Line();
                    line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                    // tickIndex recovers the tick number 0 to 50 from the angle. Rounding absorbs
                    // the small error that builds up from adding 5.4 repeatedly.
                    double tickIndex = Math.Round((i + 45) / 5.4);
                    //主刻度及数值
                    if (((tickIndex) % 5) == 0)
                    {
                        line.StrokeThickness = 1;
                        // Points lie on circles around (116, 100): x = 116 - r·cos(i) and y = 100
                        // - r·sin(i). So -45 lands lower left, 90 at the top and 225 lower right,
                        // and the scale sweeps 270 degrees clockwise. Major ticks reach radius 73,
                        // minor ticks 70.
                        line.X2 = 50 - 73 * Math.Cos(i * Math.PI / 180) + 66;
                        line.Y2 = 50 - 73 * Math.Sin(i * Math.PI / 180) + 50;
                        line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                        line.StrokeThickness = 1;
                        TextBlock scaleText = new TextBlock();
                        // The step is a tenth of the range, so the 11 labels run from min_set to
                        // max_set. For example, min 0 and max 30 give 0, 3, 6, and so on up to 30,
                        // printed with voltageDecimal places, such as "3.00".
                        double step = (max_set - min_set) / 50 * 5;
                        scaleText.Text = (min_set + labelIndex * step).ToString("F" + voltageDecimal.ToString());
                        scaleText.FontSize = 10;
                        scaleText.Foreground = ChangeSignalLamp("White");
                        VoltmeterCanvas.Children.Add(scaleText);
                        // Each label's top-left corner sits on a radius-90 circle around (103,
                        // 95), which is 13 left of and 5 above the tick centre.
                        Canvas.SetLeft(scaleText, 40 - 90 * Math.Cos(i * Math.PI / 180) + 66 - 3);
                        Canvas.SetTop(scaleText, 40 - 90 * Math.Sin(i * Math.PI / 180) + 50 + 5);
                        labelIndex++;
                    }
                    else
                    {
                        line.StrokeThickness = 1;
                        line.X2 = 50 - 70 * Math.Cos(i * Math.PI / 180) + 66;
                        line.Y2 = 50 - 70 * Math.Sin(i * Math.PI / 180) + 50;
                    }
                    // Every tick, major or minor, starts on the radius-60 circle, so tick lengths
                    // differ only at the outer end.
                    line.X1 = 50 - 60 * Math.Cos(i * Math.PI / 180) + 66;
                    line.Y1 = 50 - 60 * Math.Sin(i * Math.PI / 180) + 50;

                    // Lines are only added here. Calling this again without clearing the canvas
                    // draws a second scale over the first, which is why RedrawMeters clears first.
                    VoltmeterCanvas.Children.Add(line);
                }
            }
            catch (Exception ex)
            { }

        }
        /// <summary>
        /// 显示圆表盘文字
        /// </summary>
        /// <param name="min_set"></param>
        /// <param name="max_set"></param>
        private void DrawCurrentScale(double min_set, double max_set)
        {
            try
            {
                int labelIndex = 0;
                for (double i = -45; i <= 230.0; i = i + 5.4)
                {
                    Line line = new Line();
                    line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                    double tickIndex = Math.Round((i + 45) / 5.4);
                    //主刻度及数值
                    if (((tickIndex) % 5) == 0)
                    {
                        line.StrokeThickness = 1;
                        line.X2 = 50 - 73 * Math.Cos(i * Math.PI / 180) + 67;
                        line.Y2 = 50 - 73 * Math.Sin(i * Math.PI / 180) + 50;
                        line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                        line.StrokeThickness = 1;
                        TextBlock scaleText = new TextBlock();
                        double step = (max_set - min_set) / 50 * 5;
                        // The label here is labelIndex times the step, with no min_set added. So
                        // with min 1 and max 6 the labels read 0.0 to 5.0, from 0 to max_set minus
                        // min_set.
                        scaleText.Text = (labelIndex * step).ToString("F" + currentDecimal.ToString());
                        scaleText.FontSize = 10;
                        scaleText.Foreground = ChangeSignalLamp("White");
                        Canvas.SetLeft(scaleText, 40 - 90 * Math.Cos(i * Math.PI / 180) + 67 - 3);
                        Canvas.SetTop(scaleText, 40 - 90 * Math.Sin(i * Math.PI / 180) + 50 + 5);
                        CurrenterCanvas.Children.Add(scaleText);
                        labelIndex++;
                    }
                    else
                    {
                        line.StrokeThickness = 1;
                        line.X2 = 50 - 70 * Math.Cos(i * Math.PI / 180) + 67;
                        line.Y2 = 50 - 70 * Math.Sin(i * Math.PI / 180) + 50;
                    }
                    // Same geometry as the voltmeter, except the centre is at x 117 instead of
                    // 116.
                    line.X1 = 50 - 60 * Math.Cos(i * Math.PI / 180) + 67;
                    line.Y1 = 50 - 60 * Math.Sin(i * Math.PI / 180) + 50;

                    CurrenterCanvas.Children.Add(line);
                }
            }
            catch (Exception ex)
            { }

        }
        /// <summary>
        /// 绘制圆表盘
        /// </summary>
        private void RedrawMeters(double minVoltageValue_cur, double maxVoltageValue_cur, double minCurrentValue_cur, double maxCurrentValue_cur)
        {
            try
            {
                // These fields are what the drag handlers read as the dial's top value. The
                // minimum fields are not set here.
                maxCurrentValue = maxCurrentValue_cur;
                maxVoltageValue = maxVoltageValue_cur;
                // Each canvas is cleared before it is redrawn, so repeated calls replace the scale
                // instead of stacking ticks and labels.
                VoltmeterCanvas.Children.Clear();
                DrawVoltmeterScale(minVoltageValue_cur, maxVoltageValue_cur);
                CurrenterCanvas.Children.Clear();
                DrawCurrentScale(minCurrentValue_cur, maxCurrentValue_cur);
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// 拖动目标电压值调整旋钮
        /// </summary>
        private void OnVoltageDialMouseMove(object sender, MouseEventArgs e)
        {

            try
            {
                // Only a drag with the left button held changes the setpoint. voltageSetPending
                // marks that the shown value came from the dial.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    voltageSetPending = true;
                    double max_voltage = maxVoltageValue;
                    // When inVoltage is above 1.010, the reachable maximum is capped at inVoltage
                    // minus 1.010. For example, "12.000" with maxVoltageValue 30 caps the top at
                    // 10.99, while maxVoltageValue 5 stays 5. Text that does not parse throws
                    // here, and the move is dropped with voltageSetPending already set.
                    if (double.Parse(inVoltage.Text) - 1.010 > 0)
                    {
                        if (max_voltage > (double.Parse(inVoltage.Text) - 1.010))
                        {
                            max_voltage = double.Parse(inVoltage.Text) - 1.010;
                        }
                        else
                        {
                            max_voltage = maxVoltageValue;
                        }
                    }
                    // The pivot is the point 45 units right of and below VoltageEllipse's top-left
                    // corner in canvas coordinates. Atan2 of pivot minus mouse gives the mouse
                    // direction in degrees.
                    Point new_load_point = Mouse.GetPosition(VoltmeterCanvas);
                    Point current_load_point = VoltageEllipse.TranslatePoint(new Windows.Point(), VoltmeterCanvas);
                    double Angle_load = Math.Atan2(current_load_point.Y + 45 - new_load_point.Y, (current_load_point.X + 45) - new_load_point.X) * 180 / Math.PI;
                    double last_angle_load = voltageNeedleRotate.Angle;
                    double cur_angle_load = Angle_load;
                    // Maps the direction to a dial angle that grows clockwise from the bottom.
                    // Mouse directly left gives 0, so the angle is 90. Directly above gives 90, so
                    // 180. Directly right gives 180, so 270. Directly below gives -90, so 360.
                    if (Angle_load <= -90)
                    {
                        cur_angle_load = Angle_load + 180 + 270;

                    }
                    else
                    {
                        cur_angle_load = Angle_load + 90;
                    }
                    if (cur_angle_load <= 40)
                    {
                        voltageNeedleRotate.Angle = 40;
                    }
                    else if (cur_angle_load >= 320)
                    {
                        voltageNeedleRotate.Angle = 320;
                    }
                    // The value runs linearly over the 280 degrees from 40 to 320, using the full
                    // maxVoltageValue and not the capped one. For example, min 0 and max 28 give
                    // 0.1 per degree, so the angle 180 (mouse above) gives 14.0.
                    double scal_load = (maxVoltageValue - minVoltageValue) / 280;
                    double cur_load = minVoltageValue + (cur_angle_load - 40) * scal_load;
                    if (cur_load <= minVoltageValue)
                    {
                        cur_angle_load = 40;
                        voltageNeedleRotate.Angle = cur_angle_load;
                        cur_load = minVoltageValue;
                        VoltageSetText.Text = FormatDialValue(cur_load, voltageDecimal, SignificantDigits);
                    }
                    // Past the cap, the value is held at max_voltage and the needle goes to the
                    // angle GetDialAngle returns for it. With the 10.99 cap on a 0 to 28 dial, the
                    // needle can stop well short of 320.
                    if (cur_load >= max_voltage)
                    {
                        cur_angle_load = GetDialAngle(maxVoltageValue, minVoltageValue, max_voltage);
                        voltageNeedleRotate.Angle = cur_angle_load;
                        cur_load = max_voltage;
                        VoltageSetText.Text = FormatDialValue(cur_load, voltageDecimal, SignificantDigits);
                    }
                    // If the new angle is 140 degrees or more above the previous one, the needle
                    // stays put and the value is taken from the old angle. For example, a swing
                    // across the bottom gap from 60 to 350 gives 60 minus 320, which is -260, so
                    // the dial keeps 60 instead of snapping to the top. Only upward jumps are
                    // held.
                    if ((last_angle_load - cur_angle_load) <= -140)
                    {
                        voltageNeedleRotate.Angle = last_angle_load;
                        cur_load = minVoltageValue + (last_angle_load - 40) * scal_load;
                    }
                    else
                    {
                        voltageNeedleRotate.Angle = cur_angle_load;
                    }
                    VoltageSetText.Text = FormatDialValue(cur_load, voltageDecimal, SignificantDigits);
                }
            }
            catch (Exception ex)
            { }

        }
        /// <summary>
        /// 拖动目标电流值调整旋钮
        /// </summary>
        private void OnCurrentDialMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    currentSetPending = true;
                    // Same angle mapping as the voltage dial, with the pivot 45 units right of and
                    // below CurrentEllipse's top-left corner on CurrenterCanvas.
                    Point new_load_point = Mouse.GetPosition(CurrenterCanvas);
                    Point current_load_point = CurrentEllipse.TranslatePoint(new Windows.Point(), CurrenterCanvas);
                    double Angle_load = Math.Atan2(current_load_point.Y + 45 - new_load_point.Y, (current_load_point.X + 45) - new_load_point.X) * 180 / Math.PI;
                    double last_angle_load = currentNeedleRotate.Angle;
                    double cur_angle_load = Angle_load;
                    if (Angle_load <= -90)
                    {
                        cur_angle_load = Angle_load + 180 + 270;

                    }
                    else
                    {
                        cur_angle_load = Angle_load + 90;
                    }
                    if (cur_angle_load <= 40)
                    {
                        currentNeedleRotate.Angle = 40;
                    }
                    else if (cur_angle_load >= 320)
                    {
                        currentNeedleRotate.Angle = 320;
                    }
                    // There is no input-voltage cap here; the value spans minCurrentValue to
                    // maxCurrentValue over 280 degrees. For example, min 0 and max 5.6 give 0.02
                    // per degree, so the angle 250 gives 4.2.
                    double scal_load = (maxCurrentValue - minCurrentValue) / 280;
                    double cur_load = minCurrentValue + (cur_angle_load - 40) * scal_load;
                    if (cur_load <= minCurrentValue)
                    {
                        cur_angle_load = 40;
                        cur_load = minCurrentValue;
                        currentNeedleRotate.Angle = cur_angle_load;
                        CurrentSetText.Text = FormatDialValue(cur_load, currentDecimal, SignificantDigits);
                    }
                    // Any value at or above the maximum pins the needle to 320 and the value to
                    // maxCurrentValue.
                    if (cur_load >= maxCurrentValue)
                    {
                        cur_angle_load = 320;
                        cur_load = maxCurrentValue;
                        currentNeedleRotate.Angle = 320;
                        CurrentSetText.Text = FormatDialValue(cur_load, currentDecimal, SignificantDigits);
                    }
                    // The same 140-degree jump guard as the voltage dial. A swing from 60 across
                    // the bottom to the clamped 320 leaves the needle and value at 60.
                    if ((last_angle_load - cur_angle_load) <= -140)
                    {
                        currentNeedleRotate.Angle = last_angle_load;
                        cur_load = minCurrentValue + (last_angle_load - 40) * scal_load;
                    }
                    else
                    {
                        currentNeedleRotate.Angle = cur_angle_load;
                    }
                    // The text is always written from the final cur_load, so it matches the needle
                    // position chosen just above.
                    CurrentSetText.Text = FormatDialValue(cur_load, currentDecimal, SignificantDigits);
                }
            }

            catch (Exception ex)
            { }
        }
    }
}
