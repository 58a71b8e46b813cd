/*
 * Serial-port reads, reply-driven firmware and logo uploads, a built-in product list, loading of
 * the test table, update checks against remote JSON, and the window's mode and dialog buttons. The
 * firmware and logo handlers are called with one device reply at a time; a matching reply makes
 * them send the next 64-byte chunk, with their offset, length and transferring flag carrying the
 * state between calls. Each dialog opener sets a shown flag and highlights its button, and the
 * matching closed handler clears the flag, restores the button style and can restart pollTimer.
 * Nearly every method swallows its own exceptions, so a failure leaves fields and UI as far as
 * they got.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using BravoNia.Model;
using System.Xml.Linq;
using System.Web.Script.Serialization;
using Window = System.Windows.Window;
using BravoNia.Window;
using BravoNia.WindowDPS;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// RKWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RKWindow
    {

        #region Universal method

        /// <summary>
        /// Returns whatever is waiting on the port. It returns a fresh 64-byte buffer of zeros when
        /// nothing is waiting or when the port throws, so callers get a non-null array in every
        /// case.
        /// </summary>
        private byte[] ReadSerialData()
        {
            byte[] emptyBuff = new byte[64];
            try
            {
                if (serial.BytesToRead == 0)
                {
                    return emptyBuff;
                }
                // The short pause lets the rest of a frame arrive before BytesToRead is sampled.
                // Bytes that come in after the sample stay in the port for the next call.
                Thread.Sleep(10);
                int readCount = serial.BytesToRead;
                byte[] readBuff = new byte[readCount];
                serial.Read(readBuff, 0, readCount);
                return readBuff;
            }
            catch (Exception ex)
            {
                return emptyBuff;
            }
        }

        /// <summary>
        /// 升级固件
        /// </summary>
        /// <param name="reply"></param>
        private void ProcessFirmwareResponse(byte[] reply)
        {
            // Called once per device reply during a firmware upload. The reply's hex text and
            // firmwareOffset together pick one of three branches, and a reply that matches none of
            // them is ignored. Every branch that sends writes exactly 64 bytes.
            try
            {
                
                // Stopped on every reply, including one that matches no branch, so no tick fires
                // until something restarts it. The sending branches only change its interval to
                // five seconds.
                transferTimer.Stop();
                string hexStr = BytesToHexStr(reply);
                // Start of the transfer: this branch runs only for reply 3300 while nothing has
                // been sent yet. Here the offset is advanced before the send.
                if (hexStr == "3300" && firmwareOffset == 0)
                {
                    transferTimer.Interval = TimeSpan.FromSeconds(5);
                    //显示升级进度
                    ShowLog(this.FindResource("FirmwareUpgradeState").ToString() + this.FindResource("Upgradeover").ToString() + "  " + this.FindResource("YouNeedToResetTheDeviceInTheNext5Second").ToString() + "...");
                    byte[] sendBytes = new byte[64];
                    Buffer.BlockCopy(firmwareBytes, firmwareOffset, sendBytes, 0, 64);
                    firmwareOffset += 64;
                    // Progress after the first chunk is one chunk of the whole, for example 64 /
                    // 6400 * 100 = 1 for a 6400-byte image.
                    double progressValue = (double)64 / (double)firmwareLength * 100;
                    UpdateUpgradeProgress(progressValue, "fufWindow");
                    SendPortData(sendBytes, true, false);
                }
                else if (hexStr == "3433" && firmwareOffset < firmwareLength)
                {
                    // Continuation: reply 3433 sends the chunk at the current offset while bytes
                    // remain. Progress is computed from the offset before it is advanced, so it
                    // reports what had been sent before this chunk.
                    transferTimer.Interval = TimeSpan.FromSeconds(5);
                    Thread.Sleep(1);
                    byte[] sendBytes = new byte[64];
                    // BlockCopy takes a full 64 bytes, so firmwareBytes must hold at least
                    // firmwareOffset + 64 bytes. If it does not, the call throws and the empty
                    // catch ends handling of this reply.
                    Buffer.BlockCopy(firmwareBytes, firmwareOffset, sendBytes, 0, 64);
                    double tempProgressValue = (double)firmwareOffset / (double)firmwareLength * 100;
                    UpdateUpgradeProgress(tempProgressValue, "fufWindow");
                    SendPortData(sendBytes, true, false);
                    firmwareOffset += 64;
                    // With a 6400-byte image, sending the chunk at 6272 moves the offset to 6336.
                    // Since 6336 >= 6400 - 64, the bar shows 100 while the chunk at 6336 is still
                    // to go.
                    if (firmwareOffset >= firmwareLength - 64)
                    {
                        UpdateUpgradeProgress(100d, "fufWindow");
                    }

                }
                else if (firmwareOffset >= firmwareLength)
                {
                    // Reached by any reply once the offset has passed the length, including a 3433
                    // that arrives after the last chunk. The sleep blocks the calling thread for
                    // three seconds before OnlineCloseConfig runs.
                    isFirmwareTransferring = false;
                    UpdateUpgradeProgress(100d, "fufWindow");
                    ShowLog(this.FindResource("endFirmwareUpgradeID").ToString());
                    Thread.Sleep(3000);
                    OnlineCloseConfig();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same chunked protocol as the firmware upload but for the logo file. The opening reply is
        /// 3500, it uses the logo offset, length and flag, and it reports progress to the logo
        /// window.
        /// </summary>
        private void ProcessLogoResponse(byte[] reply)
        {
            try
            {
                // This check comes before transferTimer.Stop, so when the file is missing the
                // timer is left as it was and no chunk is sent.
                if (!File.Exists(logoFilePath))
                {
                    ShowLog(this.FindResource("ChooseTheRightLogoUpgradeFile").ToString());
                    return;
                }
                transferTimer.Stop();
                string hexStr = BytesToHexStr(reply);
                // The first chunk is taken at offset 0 and the offset becomes 64 before sending,
                // as in the firmware path.
                if (hexStr == "3500" && logoOffset == 0)
                {
                    transferTimer.Interval = TimeSpan.FromSeconds(5);
                    //显示升级进度
                    ShowLog(this.FindResource("FirmwareUpgradeState").ToString() + this.FindResource("SettingPage").ToString() + "  " + this.FindResource("YouNeedToResetTheDeviceInTheNext5Second").ToString() + "...");
                    byte[] sendBytes = new byte[64];
                    Buffer.BlockCopy(logoBytes, logoOffset, sendBytes, 0, 64);
                    logoOffset += 64;
                    double progressValue = (double)64 / (double)logoLength * 100;
                    UpdateUpgradeProgress(progressValue, "lfufWindow");
                    SendPortData(sendBytes, true, false);
                }
                else if (hexStr == "3433" && logoOffset < logoLength)
                {
                    transferTimer.Interval = TimeSpan.FromSeconds(5);
                    Thread.Sleep(1);
                    byte[] sendBytes = new byte[64];
                    Buffer.BlockCopy(logoBytes, logoOffset, sendBytes, 0, 64);
                    double tempProgressValue = (double)logoOffset / (double)logoLength * 100;
                    UpdateUpgradeProgress(tempProgressValue, "lfufWindow");
                    SendPortData(sendBytes, true, false);

                    // Unlike the firmware path, this test runs before the offset is advanced. With
                    // a 6400-byte logo it first holds when sending the chunk at 6336, which is the
                    // last one.
                    if (logoOffset >= logoLength - 64)
                    {
                        UpdateUpgradeProgress(100d, "lfufWindow");
                    }
                    logoOffset += 64;
                }
                else if (logoOffset >= logoLength)
                {
                    isLogoTransferring = false;
                    UpdateUpgradeProgress(100d, "lfufWindow");
                    ShowLog(this.FindResource("endFirmwareUpgradeID").ToString());
                    Thread.Sleep(3000);
                    OnlineCloseConfig();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the fixed model list, one entry per loop pass. Both entries carry identical
        /// decimals, limits and significant digits and differ only in name and display text.
        /// </summary>
        private List<BravoNia.Model.ProductModel> CreateProductModels()
        {
            List<BravoNia.Model.ProductModel> listInfo = new List<BravoNia.Model.ProductModel>();
            for (int i = 0; i < 2; i++)
            {
                ProductModel dataInfo = new ProductModel();
                switch (i)
                {
                    case 0:
                        dataInfo.displayValue = "RKC1060";
                        dataInfo.name = "RKC1060";
                        dataInfo.currentDecimal = 3;
                        dataInfo.voltageDecimal = 2;
                        dataInfo.powerDecimal = 2;
                        dataInfo.maxCurrentValue = 6.1;
                        dataInfo.maxVoltageValue = 60;
                        dataInfo.minCurrentValue = 0;
                        dataInfo.minVoltageValue = 0;
                        dataInfo.significantDigits = 4;
                        break;
                    case 1:
                        dataInfo.displayValue = "RKC1090";
                        dataInfo.name = "RKC1090";
                        dataInfo.currentDecimal = 3;
                        dataInfo.voltageDecimal = 2;
                        dataInfo.powerDecimal = 2;
                        dataInfo.maxCurrentValue = 6.1;
                        dataInfo.maxVoltageValue = 60;
                        dataInfo.minCurrentValue = 0;
                        dataInfo.minVoltageValue = 0;
                        dataInfo.significantDigits = 4;
                        break;
                }
                listInfo.Add(dataInfo);
            }
            return listInfo;
        }

        /// <summary>
        /// Fills and returns the testDataItems field. The field is replaced at the start, so an
        /// exception part-way returns the rows built so far, and it returns an empty list if the
        /// first step fails.
        /// </summary>
        private List<BravoNia.Model.TestDataModel> LoadTestData()
        {
            testDataItems = new List<BravoNia.Model.TestDataModel>();
            try
            {
                if (!File.Exists(dataDirectory + "TestItemData.xml"))
                {
                    // Without a saved file, 200 placeholder rows are made whose voltage and
                    // current text is the decimal separator alone. Each row's number comes from
                    // GetJudgeValue applied to the 1-based index.
                    for (int i = 0; i < 200; i++)
                    {
                        int tempD = i % 10;
                        BravoNia.Model.TestDataModel testDataInfo = new BravoNia.Model.TestDataModel();
                        testDataInfo.Num = GetJudgeValue((i + 1).ToString(), 200, 1, 0, 3);
                        testDataInfo.Voltage = "" + decimalSeparator + "";
                        testDataInfo.Current = "" + decimalSeparator + "";
                        testDataInfo.Delayed = "";
                        testDataInfo.State = "";
                        testDataItems.Add(testDataInfo);
                        switch (tempD)
                        {
                            case 0:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 1:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 2:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 3:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 4:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 5:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 6:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 7:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 8:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                            case 9:
                                testDataInfo.Voltage = "" + decimalSeparator + "";
                                break;
                        }
                    }
                }
                else
                {
                    // Only direct TestItem children of the root are read, in document order. State
                    // is always reset to empty whatever the file holds.
                    XElement rootElement = XElement.Load(dataDirectory + "TestItemData.xml");
                    IEnumerable<XElement> itemElements = from item in rootElement.Elements("TestItem") select item;
                    foreach (XElement itemElement in itemElements)
                    {
                        BravoNia.Model.TestDataModel testDataInfo = new BravoNia.Model.TestDataModel();
                        // Element returns null for a missing child, so an item without Num,
                        // Voltage, Current or Delayed throws here. Loading then stops at that item
                        // and keeps the earlier rows.
                        testDataInfo.Num = itemElement.Element("Num").Value;
                        testDataInfo.Voltage = itemElement.Element("Voltage").Value;
                        testDataInfo.Current = itemElement.Element("Current").Value;
                        testDataInfo.Delayed = itemElement.Element("Delayed").Value;
                        testDataInfo.State = "";
                        testDataItems.Add(testDataInfo);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return testDataItems;
        }

        /// <summary>
        /// Fills the firmware dialog with the current version and the latest published version and
        /// notes, without opening it.
        /// </summary>
        private void ShowLatestFirmwareVersion()
        {
            try
            {
                // Both a NoDeviceId value and null skip the whole lookup.
                if (connectedDeviceId != NoDeviceId && connectedDeviceId != null)
                {
                    string url = "https://updates.example/rkc/en/vertion/rkc.json";
                    try
                    {
                        //显示当前固件版本号以及获取最高版本号
                        firmwareWindow.versionData.Text = "";
                        // Set before the network call, so the current version shows even when the
                        // fetch or parse fails.
                        firmwareWindow.CurrentFirmwareVersionText.Text = currentFirmwareVersion;
                        string reply = GetLatestFirmInfo(url);
                        JavaScriptSerializer serialize = new JavaScriptSerializer();
                        // The reply is read as JSON into LatestFirmVersionModel. A null Version or
                        // UpdateContent throws on ToString and leaves the later fields unfilled.
                        latestFirmwareInfo = serialize.Deserialize<BravoNia.Model.LatestFirmVersionModel>(reply);
                        firmwareWindow.LatestFirmwareVersionText.Text = "" + latestFirmwareInfo.Version.ToString();
                        firmwareWindow.versionData.AppendText(latestFirmwareInfo.UpdateContent.ToString() + "\r\n");
                    }
                    catch (Exception ex)
                    {
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same lookup as ShowLatestFirmwareVersion, but it opens the firmware dialog itself when a
        /// different version is published.
        /// </summary>
        private void CheckFirmwareUpdate()
        {
            try
            {
                if (connectedDeviceId != NoDeviceId && connectedDeviceId != null)
                {
                    string url = "https://updates.example/rkc/en/vertion/rkc.json";
                    try
                    {
                        //显示当前固件版本号以及获取最高版本号
                        firmwareWindow.versionData.Text = "";
                        string reply = GetLatestFirmInfo(url);
                        // An empty reply leaves the dialog cleared and skips both the parse and
                        // the prompt.
                        if (reply.Length > 0)
                        {
                            JavaScriptSerializer serialize = new JavaScriptSerializer();
                            latestFirmwareInfo = serialize.Deserialize<BravoNia.Model.LatestFirmVersionModel>(reply);
                            firmwareWindow.CurrentFirmwareVersionText.Text = currentFirmwareVersion;
                            firmwareWindow.LatestFirmwareVersionText.Text = "" + latestFirmwareInfo.Version.ToString();
                            firmwareWindow.versionData.AppendText(latestFirmwareInfo.UpdateContent.ToString() + "\r\n");
                            // The versions are compared as plain text, so any difference in the
                            // two strings counts. A latest version that reads 无 never opens the
                            // dialog.
                            if (firmwareWindow.CurrentFirmwareVersionText.Text != firmwareWindow.LatestFirmwareVersionText.Text && firmwareWindow.LatestFirmwareVersionText.Text != "无")
                            {
                                firmwareWindow.Owner = this;
                                firmwareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                System.Windows.Style style = new System.Windows.Style();
                                // The flag is set and the button highlighted before the modal
                                // call, matching what OnFirmUpgradeButtonClick does.
                                // OnFirmwareWindowClosed in this file clears it again.
                                isFirmwareWindowShown = true;
                                style = (System.Windows.Style)this.FindResource("patternButtonStyle");
                                FirmUpgradeButton.Style = style;

                                firmwareWindow.ShowDialog();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Fills the software dialog from the remote JSON and opens it only when the published
        /// version text differs from CurrentSoftVersionText.
        /// </summary>
        private void CheckSoftwareUpdate()
        {
            string url = "https://updates.example/softwareset/RKCSoftware/win10/rkc.json";
            try
            {
                softwareWindow.versionData.Text = "";
                softwareWindow.DownloadAddressText.Text = "";
                // The placeholder is written before the fetch. A failed fetch or parse therefore
                // leaves 无 in place, and the comparison below excludes that value.
                softwareWindow.LatestSoftVersionText.Text = "无";
                string reply = GetLatestFirmInfo(url);
                if (reply.Length > 0)
                {
                    JavaScriptSerializer serialize = new JavaScriptSerializer();
                    latestSoftwareInfo = serialize.Deserialize<BravoNia.Model.LatestFirmVersionModel>(reply);
                    softwareWindow.LatestSoftVersionText.Text = "" + latestSoftwareInfo.Version.ToString();
                    softwareWindow.DownloadAddressText.Text = "" + latestSoftwareInfo.DownloadUri.ToString();
                    softwareWindow.versionData.Text = latestSoftwareInfo.UpdateContent.ToString() + "\r\n";
                    // Unlike the firmware path, the notes replace versionData's text rather than
                    // being appended.
                    if (softwareWindow.LatestSoftVersionText.Text != softwareWindow.CurrentSoftVersionText.Text && softwareWindow.LatestSoftVersionText.Text != "无")
                    {
                        softwareWindow.Owner = this;
                        softwareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        softwareWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 单端口界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBasicButtonClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when basic mode is already active. Otherwise the active button gets
            // patternButtonStyle and the other gets titleButtonStyle.
            if (!isBasicMode)
            {
                System.Windows.Style style = (System.Windows.Style)this.FindResource("patternButtonStyle");
                BasicButton.Style = style;
                style = (System.Windows.Style)this.FindResource("titleButtonStyle");
                SeniorButton.Style = style;

                // Leaving the multi-port view stops its bus work and frees the port; the rows stay.
                if (isMultiPortView)
                {
                    ResetSearchUi(false);
                }
                // Both modes share SinglePortCanvas and hide MultiplePortCanvas; only the inner
                // Basic or Senior canvas differs. isBasicMode and isSeniorMode are always set as
                // opposites here.
                SinglePortCanvas.Visibility = Visibility.Visible;
                MultiplePortCanvas.Visibility = Visibility.Hidden;
                SeniorCanvas.Visibility = Visibility.Hidden;
                BasicCanvas.Visibility = Visibility.Visible;

                isSeniorMode = false;
                isBasicMode = true;
                // Switching in either direction leaves the multi-port view.
                isMultiPortView = false;
            }
        }


        /// <summary>
        /// 高级界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSeniorButtonClick(object sender, RoutedEventArgs e)
        {
            // Mirror of OnBasicButtonClick: the styles, the Senior and Basic canvases and the two
            // mode flags are swapped.
            if (!isSeniorMode)
            {
                System.Windows.Style style = (System.Windows.Style)this.FindResource("titleButtonStyle");
                BasicButton.Style = style;
                style = (System.Windows.Style)this.FindResource("patternButtonStyle");
                SeniorButton.Style = style;

                // Leaving the multi-port view stops its bus work and frees the port; the rows stay.
                if (isMultiPortView)
                {
                    ResetSearchUi(false);
                }
                SinglePortCanvas.Visibility = Visibility.Visible;
                MultiplePortCanvas.Visibility = Visibility.Hidden;
                SeniorCanvas.Visibility = Visibility.Visible;
                BasicCanvas.Visibility = Visibility.Hidden;
                isSeniorMode = true;
                isBasicMode = false;
                isMultiPortView = false;
            }
        }


        /// <summary>
        /// Only clears isPollingPaused.
        /// </summary>
        private void ResetPollingFlag()
        {
            try
            {
                isPollingPaused = false;
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// 关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAboutButtonClick(object sender, RoutedEventArgs e)
        {
            // Shows the about window modally, owned by and centred on this window.
            try
            {
                aboutWindow.Owner = this;
                aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                aboutWindow.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 语言选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLanguageButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                languageWindow.Owner = this;
                languageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                languageWindow.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The radio buttons are set after the modal dialog closes, so they show
        /// dpsWindow.currentLang the next time the dialog opens.
        /// </summary>
        private void ShowLanguageWindowAndApply()
        {
            try
            {
                languageWindow.Owner = this;
                languageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                languageWindow.ShowDialog();
                SelectCurrentLanguageItem();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Marks the language option matching dpsWindow.currentLang by substring. Any value without
        /// zh-CN, fr-FR or de-DE selects English.
        /// </summary>
        private void SelectCurrentLanguageItem()
        {
            try
            {
                // A null currentLang makes Contains throw, and then no option is changed.
                string tempLanguage = dpsWindow.currentLang;
                if (tempLanguage.Contains("zh-CN"))
                {
                    languageWindow.Chinese.IsChecked = true;
                }
                else if (tempLanguage.Contains("fr-FR"))
                {
                    languageWindow.French.IsChecked = true;
                }
                else if (tempLanguage.Contains("de-DE"))
                {
                    languageWindow.German.IsChecked = true;
                }
                else
                {
                    languageWindow.English.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 升级固件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFirmUpgradeButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only NoDeviceId is excluded here. A null id still opens the dialog, but
                // ShowLatestFirmwareVersion then skips the lookup and leaves the dialog's fields
                // as they were.
                if (connectedDeviceId != NoDeviceId)
                {
                    firmwareWindow.Owner = this;
                    firmwareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    System.Windows.Style style = new System.Windows.Style();

                    // While the shown flag is set, another click does nothing. The flag stays set
                    // until OnFirmwareWindowClosed runs.
                    if (!isFirmwareWindowShown)
                    {
                        isFirmwareWindowShown = true;
                        style = (System.Windows.Style)this.FindResource("patternButtonStyle");
                        FirmUpgradeButton.Style = style;

                        ShowLatestFirmwareVersion();

                        firmwareWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Undoes what the firmware dialog openers set. pollTimer is restarted only when the manual
        /// isPollTimerRunning flag says it is stopped, and that flag is set together with Start so
        /// the two stay in step.
        /// </summary>
        private void OnFirmwareWindowClosed()
        {
            //改变导航栏背景色
            try
            {
                if (!isPollTimerRunning)
                {
                    if (portIndex != -1)
                    {//不是-1才开始计时器
                        pollTimer.Start();
                        isPollTimerRunning = true;
                    }

                }
                System.Windows.Style style = (System.Windows.Style)this.FindResource("titleButtonStyle");
                FirmUpgradeButton.Style = style;
                // Clearing the flag lets the next button click or update check open the dialog
                // again.
                isFirmwareWindowShown = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 更改Logo页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLogoUpgradeButtonClick(object sender, RoutedEventArgs e)
        {
            // Unlike the firmware button, no device check is made. The isLogoWindowShown flag
            // blocks a second opening until OnLogoWindowClosed clears it.
            try
            {
                logoUpgradeWindow.Owner = this;
                logoUpgradeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                System.Windows.Style style = new System.Windows.Style();
                if (!isLogoWindowShown)
                {
                    isLogoWindowShown = true;
                    style = (System.Windows.Style)this.FindResource("patternButtonStyle");
                    LogoUpgradeButton.Style = style;
                    logoUpgradeWindow.ShowDialog();
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 改变更改Logo按钮的颜色
        /// </summary>
        private void OnLogoWindowClosed()
        {
            try
            {
                // Unlike OnFirmwareWindowClosed, pollTimer is restarted here even when portIndex
                // is -1.
                if (!isPollTimerRunning)
                {
                    pollTimer.Start();
                    isPollTimerRunning = true;
                }

                System.Windows.Style style = (System.Windows.Style)this.FindResource("titleButtonStyle");
                LogoUpgradeButton.Style = style;
                isLogoWindowShown = false;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 检查更新按钮按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSoftwareUpdateButtonClick(object sender, RoutedEventArgs e)
        {
            // Manual check: it fetches like CheckSoftwareUpdate but without the empty-reply test
            // and without comparing versions.
            try
            {
                softwareWindow.versionData.Text = "";
                softwareWindow.DownloadAddressText.Text = "";
                string url = "https://updates.example/softwareset/RKCSoftware/win10/rkc.json";
                softwareWindow.LatestSoftVersionText.Text = "无";
                string reply = GetLatestFirmInfo(url);
                JavaScriptSerializer serialize = new JavaScriptSerializer();
                latestSoftwareInfo = serialize.Deserialize<BravoNia.Model.LatestFirmVersionModel>(reply);
                softwareWindow.LatestSoftVersionText.Text = "" + latestSoftwareInfo.Version.ToString();
                softwareWindow.DownloadAddressText.Text = "" + latestSoftwareInfo.DownloadUri.ToString();
                softwareWindow.versionData.Text = latestSoftwareInfo.UpdateContent.ToString() + "\r\n";
            }
            catch (Exception ex)
            {
            }
            // Placed outside the try, so the dialog opens even after a failed fetch, showing 无 and
            // empty fields. Exceptions from ShowDialog itself are not caught here.
            softwareWindow.Owner = this;
            softwareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            softwareWindow.ShowDialog();
        }

        /// <summary>
        /// Appends a line to the log box and scrolls to it.
        /// </summary>
        private void ShowLog(string text)
        {
            try
            {
                // An empty string clears the log instead of appending, so ShowLog("") is the way
                // to empty it. A null text appends a blank line, since null + "\r\n" is just the
                // line break.
                if (text != "")
                {
                    PatternText.AppendText(text + "\r\n");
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

        #endregion
    }
}
