/*
 * Drives the main window's dial meters and its upgrade dialogs. It fetches release info into a
 * reusable dialog, fills the product panels, wires child-window events to handlers in this class,
 * shows a chosen logo picture, resets displayed values, reports firmware or logo upgrade progress,
 * and draws and reads the voltage and current dials. RedrawMeters is the hub of the dial path: it
 * stores the scale ends in maxVoltageValue and maxCurrentValue, clears both canvases and redraws
 * the ticks. The two drag handlers then map needle angles to values using those same fields.
 * ResetTestValues calls RedrawMeters with the product's zero-based ranges and returns both needles
 * to 40 degrees, the low end the drag handlers use. Each method runs its main work inside a try
 * block with an empty catch, so a failure partway keeps the UI changes already made and skips the
 * rest.
 */
using System;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using BravoNia.Model;
using BravoNia.WindowDPS;
using BravoNia.WindowRK;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Fetches the newest release description and shows it in softWindow. The dialog opens
        /// whether or not the fetch or parse succeeds, because ShowDialog sits outside the try
        /// block.
        /// </summary>
        private void CheckLatestVersion(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the previous result first means a failed check does not leave the last
                // version's notes and download link on screen.
                softWindow.versionData.Text = "";
                softWindow.DownloadAddressText.Text = "";
                string url = StringResources.StringTable.KYdFKtfv2M(5104);
                // Set before the request, so this text remains if GetJsonURL or the
                // deserialization throws.
                softWindow.LatestSoftVersionText.Text = StringResources.StringTable.KYdFKtfv2M(1696);
                string result = GetJsonURL(url);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The parsed result is kept in the latestSoftVersion field. If the request or the
                // parse throws, the field keeps whatever it held from an earlier call.
                latestSoftVersion = serializer.Deserialize<LatestFirmVersionModel>(result);
                // ToString is called on each model member. A null member throws here, so the texts
                // after it stay empty while the dialog still opens.
                softWindow.LatestSoftVersionText.Text = StringResources.StringTable.KYdFKtfv2M(3954) + latestSoftVersion.Version.ToString();
                softWindow.DownloadAddressText.Text = latestSoftVersion.DownloadUri.ToString();
                softWindow.versionData.Text = latestSoftVersion.UpdateContent.ToString() + StringResources.StringTable.KYdFKtfv2M(5044);
            }
            catch (Exception ex)
            {
            }

            // softWindow is reused on every call, so it must be hidden rather than closed between
            // checks; WPF cannot show a closed window again.
            softWindow.Owner = this;
            softWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            softWindow.ShowDialog();
        }

        /// <summary>
        /// A non-empty val is appended with a table suffix, and the box scrolls so the newest entry
        /// is visible. An empty string clears the whole box instead, so callers use "" as a reset
        /// signal.
        /// </summary>
        private void AppendPatternText(string val)
        {
            try
            {
                // A null val is not equal to "", so it takes the append branch; concatenating null
                // with a string yields just the suffix.
                if (val != "")
                {
                    PatternText.AppendText(val + StringResources.StringTable.KYdFKtfv2M(3534));
                    PatternText.ScrollToEnd();
                }
                else
                {
                    PatternText.Text = "";
                }
            }
            catch (Exception ex)
            {
            }
        }

        //产品信息显示
        private void UpdateDeviceInfo(string val = "V0.00")
        {
            try
            {
                // useWifi picks the panel. False fills the main product panel and adjusts the
                // controls; true only fills the Wi-Fi panel texts. val is "V0.00" when no version
                // is passed.
                if (!useWifi)
                {
                    
                    ProductNameText.Text = selectedProduct.name;
                    SerialNumberText.Text = deviceSerialNumber;
                    FirmVersionNumberText.Text = val;
                    // The firmware check runs before the product-code branch, so every product on
                    // the non-Wi-Fi path triggers it, including the one that returns early below.
                    CheckFirmwareUpdate();
                    
                    
                    Style _style;
                    // This product code only logs two resource strings to the pattern box and
                    // returns early. The Iout range button and the 12A grids and canvases
                    // therefore keep whatever visibility an earlier call left them with.
                    if (productCode == StringResources.StringTable.KYdFKtfv2M(4496))
                    {
                        //DPS设置盘修改
                        AppendPatternText(this.FindResource(StringResources.StringTable.KYdFKtfv2M(4496)).ToString() + StringResources.StringTable.KYdFKtfv2M(3534) + this.FindResource(StringResources.StringTable.KYdFKtfv2M(5458)).ToString() + StringResources.StringTable.KYdFKtfv2M(3534));

                        // Here the upgrade buttons are restyled and enabled only when timerStatus
                        // is -1; for any other value they stay in their current state.
                        if (timerStatus == -1)
                        {
                            Style buttonStyle = (Style)this.FindResource(StringResources.StringTable.KYdFKtfv2M(1794));
                            FirmUpgradeButton.Style = buttonStyle;

                            LogoUpgradeButton.Style = buttonStyle;

                            FirmUpgradeButton.IsEnabled = true;

                            LogoUpgradeButton.IsEnabled = true;
                        }
                        return;
                    }
                    else if (productCode == StringResources.StringTable.KYdFKtfv2M(4178))
                    {
                        // The range button is shown both here and in the shortcut dialog, together
                        // with the 12A zero and scale grids and canvases, so the two windows stay
                        // consistent.
                        IoutRangeButton.Visibility = System.Windows.Visibility.Visible;
                        shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = System.Windows.Visibility.Visible;
                        OutCurrentZero12AGrid.Visibility = System.Windows.Visibility.Visible;
                        OutCurrentZero12ACanvas.Visibility = System.Windows.Visibility.Visible;
                        OutCurrentScale12AGrid.Visibility = System.Windows.Visibility.Visible;
                        OutCurrentScale12ACanvas.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Hidden rather than Collapsed keeps the layout space of these controls,
                        // so the surrounding layout does not shift between products.
                        IoutRangeButton.Visibility = System.Windows.Visibility.Hidden;



                        shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = System.Windows.Visibility.Hidden;
                        OutCurrentZero12AGrid.Visibility = System.Windows.Visibility.Hidden;
                        OutCurrentZero12ACanvas.Visibility = System.Windows.Visibility.Hidden;
                        OutCurrentScale12AGrid.Visibility = System.Windows.Visibility.Hidden;
                        OutCurrentScale12ACanvas.Visibility = System.Windows.Visibility.Hidden;
                    }
                    // Every product that reaches this point gets the upgrade buttons styled and
                    // enabled unconditionally, unlike the timerStatus check in the early-return
                    // branch.
                    _style = (Style)this.FindResource(StringResources.StringTable.KYdFKtfv2M(1794));
                    FirmUpgradeButton.Style = _style;
                    LogoUpgradeButton.Style = _style;
                    FirmUpgradeButton.IsEnabled = true;
                    LogoUpgradeButton.IsEnabled = true;
                }
                else
                {
                    // The Wi-Fi path only writes the three texts; it neither runs the firmware
                    // check nor touches the buttons or range controls.
                    WifiProductNameText.Text = selectedProduct.name;
                    WifiSerialNumberText.Text = deviceSerialNumber;
                    WifiFirmVersionNumberText.Text = val;
                }
            }
            catch (Exception ex)
            {
            }
        }

        //事件注册
        private void SubscribeWindowEvents()
        {
            // Each += adds one more handler, so calling this method twice would attach every
            // handler twice and run each one twice per event. The child window fields must already
            // be assigned: a null one throws, and every subscription after it is skipped.
            try
            {
                firmWareWindow.changeButtonStyle += new FirmWareWindow.ChangeButtonStyle(ResetFirmUpgradeButton);
                logoUpgradeWindow.changeButtonStyle += new LogoUpgradeWindow.ChangeButtonStyle(ResetLogoUpgradeButton);

                // Confirming the information dialog runs CheckRunningProcess, while leaving it
                // resets the process-check flag, the same handler the port dialog's "no" uses
                // further down.
                informationWindow.setSure += new InformationWindow.SetSure(CheckRunningProcess);
                informationWindow.ExitInfo += new InformationWindow.SetSure(ResetProcessCheckFlag);
                firmWareWindow.startFirmwareUpdate += new FirmWareWindow.StartFirmwareUpdate(StartFirmwareUpgrade);
                //开启升级logo弹窗
                logoUpgradeWindow.openInfoWindow += new LogoUpgradeWindow.OpenInfoWindow(ShowInformation);

                logoUpgradeWindow.logoUpdate += new LogoUpgradeWindow.LogoUpdate(OnLogoUpdate);

                logoUpgradeWindow.openImageProcessWindow += new LogoUpgradeWindow.OpenImageProcessWindow(ShowImageProcessWindow);

                shortcutArrayWindow.setGroupIoutRange += new ShortcutArrayWindow.SetGroupIoutRange(OnSetGroupIoutRange);

                shortcutArrayWindow.setQuickdData += new ShortcutArrayWindow.SetQuickdData(OnSetQuickData);

                shortcutArrayWindow.exitQuickdData += new ShortcutArrayWindow.ExitQuickdData(OnExitQuickData);

                checkWindow.writeSure += new CheckWindow.WriteSure(OnCheckWriteSure);

                languageWindow.changeWindowLanguage += new LanguageWindow.ChangeWindowLanguage(OnChangeWindowLanguage);

                imageProcessWindow.selectPicture += new ImageProcessWindow.SelectPicture(ShowSelectedPicture);
                startWindow.changeRDwindow += new StartWindow.ChangeRDwindow(ShowMainWindow);
                startWindow.changeDPSwindow += new StartWindow.ChangeDPSwindow(OpenDpsWindow);
                startWindow.changeRKwindow += new StartWindow.ChangeRKwindow(OpenRkWindow);
                // The two Soft variants route to ShowDpsWindow and ShowRkWindow, while the plain
                // DPS and RK events route to OpenDpsWindow and OpenRkWindow.
                startWindow.changeDPSSoftwindow += new StartWindow.ChangeDPSSoftwindow(ShowDpsWindow);
                startWindow.changeRKSoftwindow += new StartWindow.ChangeRKSoftwindow(ShowRkWindow);

                mainWindowDps.changLanguage += new MainWindowDPS.ChangLanguage(ApplyDpsLanguage);
                // Both changewindow and changewindowrd return to this window through the same
                // ShowMainWindow handler.
                mainWindowDps.changewindow += new MainWindowDPS.Changewindow(ShowMainWindow);
                mainWindowDps.changewindowrd += new MainWindowDPS.Changewindowrd(ShowMainWindow);
                mainWindowDps.changewindowrk += new MainWindowDPS.Changewindowrk(OpenRkWindow);
                // showLanguagePage is declared with the ChangLanguage delegate type, which is why
                // ShowLanguageDialog must match that signature.
                mainWindowDps.showLanguagePage += new MainWindowDPS.ChangLanguage(ShowLanguageDialog);

                rkWindow.changLanguage += new RKWindow.ChangLanguage(ApplyRkLanguage);
                rkWindow.changewindowrd += new RKWindow.Changewindowrd(ShowMainWindow);
                rkWindow.changewindowdps += new RKWindow.Changewindowdps(OpenDpsWindow);
                rkWindow.showLanguagePage += new RKWindow.ChangLanguage(ShowLanguageDialog);

                shortcutArrayWindow.sureWriteData += new ShortcutArrayWindow.SureWriteData(OnSureWriteData);

                shortcutArrayWindow.getShortJudgeValue += new ShortcutArrayWindow.GetShortJudgeValue(OnGetShortJudgeValue);

                // Entering a data value and requesting the judge value both end in
                // OnGetShortJudgeValue, so the two delegate types must share one signature.
                shortcutArrayWindow.dataValueEntered += new ShortcutArrayWindow.DataValueEntered(OnGetShortJudgeValue);
                portInfoWindow.yesCloseProcess += new PortInfoWindow.YesCloseProcess(OnYesCloseProcess);
                portInfoWindow.noCloseProcess += new PortInfoWindow.NoCloseProcess(ResetProcessCheckFlag);

                wifiNetworkWindow.sendLocalIp += new WifiNetWorkWindow.SendLocalIp(OnSendLocalIp);
                wifiNetworkWindow.sendWifiMsg += new WifiNetWorkWindow.SendWifiMsg(OnSendWifiMsg);
                wifiNetworkWindow.unConfigure += new WifiNetWorkWindow.UnConfigure(OnUnConfigure);
            }
            catch (Exception ex)
            {
            }
        }

        private void ShowSelectedPicture(string pathFileName)
        {
            try
            {
                // System.Drawing.Bitmap is opened only to read the pixel size, so the WPF image is
                // shown at the file's natural width and height at the fixed canvas point (35,
                // 183).
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(pathFileName);
                logoUpgradeWindow.imageImage.SetValue(Canvas.LeftProperty, 35.0);
                logoUpgradeWindow.imageImage.SetValue(Canvas.TopProperty, 183.0);
                logoUpgradeWindow.imageImage.Width = bitmap.Width;
                logoUpgradeWindow.imageImage.Height = bitmap.Height;
                // Disposing before the BitmapImage is built releases the file lock that
                // System.Drawing holds while a Bitmap is open.
                bitmap.Dispose();
                // new Uri on a relative path throws. In that case the file-name text is not
                // updated and the image window stays open.
                System.Uri uri = new Uri(pathFileName);
                logoUpgradeWindow.imageImage.Source = (new BitmapImage(uri));
                logoUpgradeWindow.SelectFileName.Text = pathFileName;
                // The image-processing window is hidden only after the picture loaded; any failure
                // above leaves it showing.
                imageProcessWindow.Hide();
            }
            catch (Exception ex)
            {
            }
        }

        #region 界面信息

        private void ResetTestValues()
        {
            try
            {
                ApplyProductModel(selectedProduct.name);
                // "0" is padded to displayDigits digits, and the decimal separator is then inserted at
                // displayDigits minus the decimal count. Example: displayDigits 4 and two decimals give
                // "00" + decimalSeparator + "00". A decimal count above displayDigits or below zero makes
                // Insert throw, and the rest of the reset is skipped.
                string _str = 0.ToString().PadLeft(displayDigits, '0');
                // Besides redrawing both scales from 0, RedrawMeters copies the two ends into
                // maxVoltageValue and maxCurrentValue, which the drag handlers read.
                RedrawMeters(0, maxVoltageValue0, 0, maxCurrentValue0);
                CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, displayDigits);
                VoltageMaxText.Text = GetJudgeValue(maxVoltageValue0.ToString(), maxVoltageValue0, minVoltageValue, voltageDecimal, displayDigits);
                VoltageSetText.Text = _str.Insert(displayDigits - voltageDecimal, decimalSeparator);
                CurrentSetText.Text = _str.Insert(displayDigits - currentDecimal, decimalSeparator);
                BatteryVoltageText.Text = StringResources.StringTable.KYdFKtfv2M(1442) + decimalSeparator + StringResources.StringTable.KYdFKtfv2M(1442);
                // 40 degrees is the angle both drag handlers treat as the minimum end of the dial,
                // so the needles read zero after a reset.
                voltageNeedleRotate.Angle = 40;
                currentNeedleRotate.Angle = 40;
                BrightSlider.Value = 0;
                VScanStartVoltageText.Text = VScanStopVoltageText.Text = VScanProgressVoltageText.Text = CScanOutVoltageText.Text = _str.Insert(displayDigits - voltageDecimal, decimalSeparator);
                VScanOutCurrentText.Text = CScanStartCurrentText.Text = CScanStopCurrentText.Text = CScanProgressCurrentText.Text = _str.Insert(displayDigits - currentDecimal, decimalSeparator);
                inVoltage.Text = outVoltage.Text = _str.Insert(displayDigits - voltageDecimal, decimalSeparator);
                outCurrent.Text = _str.Insert(displayDigits - currentDecimal, decimalSeparator);
                shortcutArrayWindow.u_setText.Text = shortcutArrayWindow.UsetDataTextW.Text = shortcutArrayWindow.s_ovpText.Text = shortcutArrayWindow.SovpDataTextW.Text = _str.Insert(displayDigits - voltageDecimal, decimalSeparator);
                shortcutArrayWindow.i_setText.Text = shortcutArrayWindow.IsetDataTextW.Text = shortcutArrayWindow.s_ocpText.Text = shortcutArrayWindow.SocpDataTextW.Text = _str.Insert(displayDigits - currentDecimal, decimalSeparator);
                MultipleSetVoltageText.Text = _str.Insert(displayDigits - voltageDecimal, decimalSeparator);
                MultipleSetCurrentText.Text = _str.Insert(displayDigits - currentDecimal, decimalSeparator);
                // Each test row's voltage and current strings are run back through GetJudgeValue
                // against the product's limits; Refresh then makes the grid redraw rows from the
                // edited items.
                for (int i = 0; i < testData.Count; i++)
                {
                    testData[i].Voltage = GetJudgeValue(testData[i].Voltage, maxVoltageValue0, minVoltageValue0, voltageDecimal, displayDigits);
                    testData[i].Current = GetJudgeValue(testData[i].Current, maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
                }
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = 0;

                Point _pt = new Point(0, 0);
                // The point is appended, not substituted, so each reset adds another (0,0) to the
                // points already in the collection. Both chart lines are given the same collection
                // object.
                voltagePoints.Add(_pt);
                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;

                Point _pt2 = new Point(0, 0);
                currentPoints.Add(_pt2);
                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// One flag drives all three firmware dialog buttons. Passing false also disables its Exit
        /// button; passing true also gives back the borders that StartFirmwareUpgrade disables.
        /// </summary>
        private void SetFirmwareButtonsEnabled(bool enabled)
        {
            try
            {
                firmWareWindow.NowButton.IsEnabled = enabled;
                firmWareWindow.NextButton.IsEnabled = enabled;
                firmWareWindow.ExitButton.IsEnabled = enabled;
                firmWareWindow.NowBorder.IsEnabled = enabled;
                firmWareWindow.NextBorder.IsEnabled = enabled;
                // When disabled, both borders get the brush ChangeSignalLamp returns for
                // "DisableLampBorder". When enabled they get null, which leaves them with no
                // background brush.
                firmWareWindow.NowBorder.Background = firmWareWindow.NextBorder.Background = enabled ? null : ChangeSignalLamp("DisableLampBorder");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// All five logo dialog controls, Cancel and Exit included, follow the one flag. Unlike the
        /// firmware version, no border backgrounds change.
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
            {
            }
        }

        //升级进度
        private void UpdateUpgradeProgress(double percent, string operationType)
        {
            // operationType selects the firmware or the logo dialog; any other value changes
            // nothing. Exactly 100 shows the completion text, exactly 0
            // clears the status, and a negative value shows 0 percent with an empty status.
            // Everything else, including values above 100, shows the in-progress text. The test is
            // exact, so 99.999 still counts as in progress.
            try
            {
                if (operationType== StringResources.StringTable.KYdFKtfv2M(1846))
                {
                    // ProgressBar coerces Value into its Minimum to Maximum range, while the label
                    // formats the raw percent, so out-of-range input can make bar and label
                    // disagree.
                    firmWareWindow.UpProgressBar.Value = percent;
                    firmWareWindow.UpFirmUpPercent.Content = percent.ToString(StringResources.StringTable.KYdFKtfv2M(1442)) + StringResources.StringTable.KYdFKtfv2M(5480);
                    if (percent == 100)
                    {
                        firmWareWindow.UpStateLable.Content = (this.FindResource(StringResources.StringTable.KYdFKtfv2M(5486)));
                    }
                    else if (percent == 0)
                    {
                        firmWareWindow.UpStateLable.Content = "";
                    }
                    else if (percent < 0)
                    {
                        firmWareWindow.UpFirmUpPercent.Content = (0.ToString(StringResources.StringTable.KYdFKtfv2M(1442)) + StringResources.StringTable.KYdFKtfv2M(5480));

                        firmWareWindow.UpStateLable.Content = "";
                    }
                    else
                    {
                        firmWareWindow.UpStateLable.Content = (this.FindResource(StringResources.StringTable.KYdFKtfv2M(5500)));
                    }
                }
                else if (operationType == StringResources.StringTable.KYdFKtfv2M(1858))
                {
                    // The logo branch repeats the firmware branch step for step, only against
                    // logoUpgradeWindow's controls.
                    logoUpgradeWindow.UpProgressBar.Value = percent;
                    logoUpgradeWindow.UpFirmUpPercent.Content = percent.ToString(StringResources.StringTable.KYdFKtfv2M(1442)) + StringResources.StringTable.KYdFKtfv2M(5480);
                    if (percent == 100)
                    {
                        logoUpgradeWindow.UpStateLable.Content = (this.FindResource(StringResources.StringTable.KYdFKtfv2M(5486)));
                    }
                    else if (percent == 0)
                    {
                        logoUpgradeWindow.UpStateLable.Content = "";
                    }
                    else if(percent<0)
                    {
                        logoUpgradeWindow.UpFirmUpPercent.Content = (0.ToString(StringResources.StringTable.KYdFKtfv2M(1442)) + StringResources.StringTable.KYdFKtfv2M(5480));

                        logoUpgradeWindow.UpStateLable.Content = "";
                    }
                    else
                    {
                        logoUpgradeWindow.UpStateLable.Content = (this.FindResource(StringResources.StringTable.KYdFKtfv2M(5500)));
                    }
                }
            }
            catch (Exception ex)
            {
            }
            
            
        }

        /// <summary>
        /// The four texts are filled before ShowDialog, which blocks the caller until the shortcut
        /// dialog closes or hides.
        /// </summary>
        private void ShowShortcutDialog(string voltage, string current, string ovp, string ocp)
        {
            try
            {
                shortcutArrayWindow.u_setText.Text = voltage;
                shortcutArrayWindow.i_setText.Text = current;
                shortcutArrayWindow.s_ovpText.Text = ovp;
                shortcutArrayWindow.s_ocpText.Text = ocp;
                shortcutArrayWindow.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }

        private void DrawVoltmeterScale(double volt_start, double volt_stop)
        {
            try
            {
                int number = 0;
                // i steps from -45 by 5.4 degrees, giving 51 ticks (k = 0..50, the last at about
                // 225) across a 270-degree arc. The next step, 230.4, exceeds 230 and ends the
                // loop.
                for (double i = -45.0; i <= 230.0; i += 5.4)
                {
                    Line line = new Line();
                    line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                    // tickIndex recovers the tick number k from the angle. Rounding absorbs the
                    // drift from adding 5.4 repeatedly, so every fifth tick (k = 0, 5, ... 50) is
                    // a major one, 11 in all.
                    double tickIndex = Math.Round((i + 45) / 5.4);
                    if (tickIndex % 5 == 0)
                    {
                        line.StrokeThickness = 1;
                        // Points are placed with x = centre - r·cos and y = centre - r·sin around
                        // (116, 100). Example: i = -45 lands lower left, i = 90 straight up, and i
                        // = 225 lower right.
                        line.X2 = 50 - 73 * Math.Cos(i * Math.PI / 180.0) + 66;
                        line.Y2 = 50 - 73 * Math.Sin(i * Math.PI / 180.0) + 50;
                        line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                        line.StrokeThickness = 1;


                        TextBlock text = new TextBlock();
                        // Each major step is a tenth of the span, so label n reads start +
                        // n·span/10. Example: start 0 and stop 30 give labels 0, 3, ... 30.
                        double v_difference = (volt_stop - volt_start) / 50 * 5;
                        // The format string is a table entry followed by the voltageDecimal count,
                        // so labels show the same number of decimals as the voltage fields.
                        text.Text = (volt_start + number * v_difference).ToString(StringResources.StringTable.KYdFKtfv2M(3642) + voltageDecimal.ToString());
                        text.FontSize = 10;
                        text.Foreground = ChangeSignalLamp(StringResources.StringTable.KYdFKtfv2M(586));
                        VoltmeterCanvas.Children.Add(text);
                        // Labels sit on radius 90 around (106, 90), shifted 3 left and 5 down,
                        // just outside the 73-radius major ticks.
                        Canvas.SetLeft(text, 40 - 90 * Math.Cos(i * Math.PI / 180.0) + 66 - 3);
                        Canvas.SetTop(text, 40 - 90 * Math.Sin(i * Math.PI / 180.0) + 50 + 5);
                        number++;
                    }
                    else
                    {
                        line.StrokeThickness = 1;
                        line.X2 = 50 - 70 * Math.Cos(i * Math.PI / 180.0) + 66;
                        line.Y2 = 50 - 70 * Math.Sin(i * Math.PI / 180.0) + 50;
                    }
                    // Every tick starts at radius 60. Majors end at 73 and minors at 70, so only
                    // the length tells them apart.
                    line.X1 = 50 - 60 * Math.Cos(i * Math.PI / 180.0) + 66;
                    line.Y1 = 50 - 60 * Math.Sin(i * Math.PI / 180.0) + 50;
                    VoltmeterCanvas.Children.Add(line);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void DrawCurrentScale(double cur_start, double cur_stop)
        {
            try
            {
                int number = 0;
                for (double i = -45.0; i <= 230.0; i += 5.4)
                {
                    Line line = new Line();
                    line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                    double tickIndex = Math.Round((i + 45) / 5.4);
                    if (tickIndex % 5 == 0)
                    {
                        line.StrokeThickness = 1;
                        // The geometry matches the voltmeter, except that the centre sits one unit
                        // further right at x = 117.
                        line.X2 = 50 - 73 * Math.Cos(i * Math.PI / 180.0) + 67;
                        line.Y2 = 50 - 73 * Math.Sin(i * Math.PI / 180.0) + 50;
                        line.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                        line.StrokeThickness = 1;

                        TextBlock text = new TextBlock();
                        double c_difference = (cur_stop - cur_start) / 50 * 5;
                        // Unlike the voltmeter, the label does not add cur_start, so labels run
                        // from 0 to cur_stop - cur_start.
                        text.Text = (number * c_difference).ToString(StringResources.StringTable.KYdFKtfv2M(3642) + currentDecimal.ToString());
                        text.FontSize = 10;
                        text.Foreground = ChangeSignalLamp(StringResources.StringTable.KYdFKtfv2M(586));
                        Canvas.SetLeft(text, 40 - 90 * Math.Cos(i * Math.PI / 180.0) + 67 - 3);
                        Canvas.SetTop(text, 40 - 90 * Math.Sin(i * Math.PI / 180.0) + 50 + 5);
                        CurrenterCanvas.Children.Add(text);
                        number++;
                    }
                    else
                    {
                        line.StrokeThickness = 1;
                        line.X2 = 50 - 70 * Math.Cos(i * Math.PI / 180.0) + 67;
                        line.Y2 = 50 - 70 * Math.Sin(i * Math.PI / 180.0) + 50;
                    }
                    line.X1 = 50 - 60 * Math.Cos(i * Math.PI / 180.0) + 67;
                    line.Y1 = 50 - 60 * Math.Sin(i * Math.PI / 180.0) + 50;
                    CurrenterCanvas.Children.Add(line);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void RedrawMeters(double startVoltage, double endVoltage, double startCurrent, double endCurrent)
        {
            try
            {
                // The stored ends bound the drag handlers' value mapping; the minimum fields are
                // not changed here.
                maxCurrentValue = endCurrent;
                maxVoltageValue = endVoltage;
                // Each canvas is cleared before redrawing because the draw methods only add
                // children; without this, every call would stack another full set of ticks and
                // labels.
                VoltmeterCanvas.Children.Clear();
                DrawVoltmeterScale(startVoltage, endVoltage);
                CurrenterCanvas.Children.Clear();
                DrawCurrentScale(startCurrent, endCurrent);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region 鼠标拖动事件
        private void OnVoltageKnobDrag(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // The flag is raised on each pressed move before any parsing, so it stays true
                    // even if the handler then throws.
                    voltageSetPending = true;
                    double _maxvoltage = maxVoltageValue;
                    // The cap depends on the input reading. When inVoltage minus 1.01 is positive,
                    // one named product uses maxVoltageValue0; every other product uses the lower
                    // of maxVoltageValue and that margin. Example: input 20.00 and max 30 cap the
                    // value at 18.99. If inVoltage.Text does not parse, the handler stops here
                    // with nothing else changed.
                    if ((double.Parse(inVoltage.Text) - 1.01) > 0)
                    {
                        if (selectedProduct.name.Equals(StringResources.StringTable.KYdFKtfv2M(4138)))
                        {
                            _maxvoltage = maxVoltageValue0;
                        }
                        else
                        {
                            if (_maxvoltage > (double.Parse(inVoltage.Text) - 1.01))
                            {
                                _maxvoltage = (double.Parse(inVoltage.Text) - 1.01);
                            }
                            else
                            {
                                _maxvoltage = maxVoltageValue;
                            }
                        }
                    }
                    System.Windows.Point _position = Mouse.GetPosition(VoltmeterCanvas);
                    System.Windows.Point _center = VoltageEllipse.TranslatePoint(new System.Windows.Point(), VoltmeterCanvas);
                    // The pivot is taken 45 units right of and below the ellipse's origin on the
                    // canvas; atan2 of pivot minus pointer gives an angle in (-180, 180].
                    double _currentAngle = Math.Atan2(_center.Y + 45 - _position.Y, _center.X + 45 - _position.X) * 180 / Math.PI;
                    double _oldAngle = voltageNeedleRotate.Angle;
                    double _newAngle = _currentAngle;
                    // The shift maps the pointer to 90 on the left, 180 above, 270 on the right
                    // and 360 below. The needle's 40 to 320 travel thus leaves an 80-degree gap at
                    // the bottom.
                    if (_currentAngle <= -90)
                    {
                        _newAngle = _currentAngle + 180 + 270;           
                    }
                    else
                    {
                        _newAngle = _currentAngle + 90;
                    }
                    // These clamp writes are provisional; _newAngle is unchanged and the final
                    // Angle assignment below decides where the needle rests.
                    if (_newAngle <= 40)
                    {
                        voltageNeedleRotate.Angle = 40;
                    }
                    else if (_newAngle >= 320)
                    {
                        voltageNeedleRotate.Angle = 320;
                    }
                    // The 280 degrees from 40 to 320 span the range linearly. Example: min 0 and
                    // max 28 give 0.1 per degree, so a pointer straight up (180) yields 14.
                    double unit = (maxVoltageValue - minVoltageValue) / 280;
                    double _currentValue = minVoltageValue + (_newAngle - 40) * unit;
                    if (_currentValue <= minVoltageValue)
                    {
                        _newAngle = 40;
                        voltageNeedleRotate.Angle = _newAngle;
                        _currentValue = minVoltageValue;
                        VoltageSetText.Text = FormatValue(_currentValue, 1, voltageDecimal, displayDigits, 1);
                    }
                    if (_currentValue >= _maxvoltage)
                    {
                        // Above the cap, the needle is parked at the angle CalculateNeedleAngle returns for
                        // _maxvoltage, and the value is held at the cap.
                        _newAngle = CalculateNeedleAngle(maxVoltageValue, minVoltageValue, _maxvoltage);
                        voltageNeedleRotate.Angle = _newAngle;
                        _currentValue = _maxvoltage;
                        VoltageSetText.Text = FormatValue(_currentValue, 1, voltageDecimal, displayDigits, 1);
                    }
                    // A jump of 140 degrees or more upward is refused: the needle stays and the
                    // value is recomputed from the old angle. Crossing the bottom gap from the low
                    // end, such as old 45 to new 350, therefore does not leap to the top. Falls of
                    // any size are accepted.
                    if (_oldAngle - _newAngle <= -140)
                    {
                        voltageNeedleRotate.Angle = _oldAngle;
                        _currentValue = minVoltageValue + (_oldAngle - 40) * unit;
                    }
                    else
                    {
                        voltageNeedleRotate.Angle = _newAngle;
                    }
                    VoltageSetText.Text = FormatValue(_currentValue, 1, voltageDecimal, displayDigits, 1);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// This uses the same angle mapping as the voltage dial, but without any input-derived cap:
        /// values clamp to minCurrentValue at 40 and maxCurrentValue at 320. Example: min 0 and max
        /// 5.6 give 0.02 per degree, so 180 yields 2.8.
        /// </summary>
        private void OnCurrentKnobDrag(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    currentSetPending = true;
                    System.Windows.Point _position = Mouse.GetPosition(CurrenterCanvas);
                    System.Windows.Point _center = CurrentEllipse.TranslatePoint(new System.Windows.Point(), CurrenterCanvas);
                    double _currentAngle = Math.Atan2(_center.Y + 45 - _position.Y, _center.X + 45 - _position.X) * 180 / Math.PI;
                    double _oldAngle = currentNeedleRotate.Angle;
                    double _newAngle = _currentAngle;
                    if (_currentAngle <= -90)
                    {
                        _newAngle = _currentAngle + 180 + 270;
                    }
                    else
                    {
                        _newAngle = _currentAngle + 90;
                    }
                    if (_newAngle <= 40)
                    {
                        currentNeedleRotate.Angle = 40;
                    }
                    else if (_newAngle >= 320)
                    {
                        currentNeedleRotate.Angle = 320;
                    }
                    double unit = (maxCurrentValue - minCurrentValue) / 280;
                    double _currentValue = minCurrentValue + (_newAngle - 40) * unit;
                    if (_currentValue <= minCurrentValue)
                    {
                        _newAngle = 40;
                        _currentValue = minCurrentValue;
                        currentNeedleRotate.Angle = _newAngle;
                        CurrentSetText.Text = FormatValue(_currentValue, 1, currentDecimal, displayDigits, 1);
                    }
                    if (_currentValue >= maxCurrentValue)
                    {
                        _newAngle = 320;
                        _currentValue = maxCurrentValue;
                        currentNeedleRotate.Angle = 320;
                        CurrentSetText.Text = FormatValue(_currentValue, 1, currentDecimal, displayDigits, 1);
                    }
                    // The same 140-degree upward-jump guard as on the voltage dial: old 50 to new
                    // 340 keeps the needle at 50 and its value at 0.2 in the example above.
                    if (_oldAngle - _newAngle <= -140)
                    {
                        currentNeedleRotate.Angle = _oldAngle;
                        _currentValue = minCurrentValue + (_oldAngle - 40) * unit;
                    }
                    else
                    {
                        currentNeedleRotate.Angle = _newAngle;
                    }
                    CurrentSetText.Text = FormatValue(_currentValue, 1, currentDecimal, displayDigits, 1);

                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
