/*
 * Supplies the main window's fixed product table and its test-data rows, checks web-hosted JSON
 * for newer firmware and software, and drives the toolbar. The test rows come from the data XML
 * file, or as 200 generated rows when that file is absent. The view buttons switch between the
 * basic, senior and multi-port views by swapping two button styles, canvas visibility and the
 * isBasicMode, isSeniorMode and isMoreMode flags. The firmware and logo buttons open their dialogs
 * once, guarded by isFirmDialogShown and isLogoDialogShown. Those flags stay set until
 * ResetFirmUpgradeButton or ResetLogoUpgradeButton clears them, and those resets also restart
 * pollTimer. Nearly every method catches and drops all exceptions, so a failed step ends that
 * method quietly.
 */
using BravoNia.Document;
using BravoNia.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Xml.Linq;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// 获取产品型号列表
        /// </summary>
        private List<ProductModel> GetProductModels()
        {
            // Builds ten entries in index order 0 to 9, each filled by one switch case. Names
            // repeat: RD6006P appears at 0 and 1, and RD6006 at 4 and 5. Those pairs differ only
            // in displayValue and, for RD6006, the decimals. So name or productValue alone cannot
            // tell them apart.
            List<ProductModel> data = new List<ProductModel>();

            // The loop bound must match the switch cases, because productValue below is derived
            // from the name that only a case sets.
            for (int i = 0; i < 10; i++)
            {
                ProductModel model = new ProductModel();
                switch (i)
                {
                    case 0:
                        {
                            model.displayValue = "5 V 6 A";
                            model.name = "RD6006P";
                            model.currentDecimal = 3;
                            model.voltageDecimal = 2;
                            model.powerDecimal = 2;
                            // Each maximum current is the rated current plus 0.1, so 6 + 0.1 gives
                            // 6.1 here and 12 + 0.1 gives 12.1 for the 12 A entries.
                            model.maxCurrentValue = 6 + 0.1;
                            // Entries 0, 1 and 9 cap voltage at 60, while the other seven use 60 +
                            // 1 = 61.
                            model.maxVoltageValue = 60;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 4; // 保留4位有效数字
                        }
                        break;
                    case 1:
                        {
                            model.displayValue = "15 V 6 A";
                            model.name = "RD6006P";
                            model.currentDecimal = 3;
                            model.voltageDecimal = 2;
                            model.powerDecimal = 2;
                            model.maxCurrentValue = 6 + 0.1;
                            model.maxVoltageValue = 60;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 4; // 保留4位有效数字
                        }
                        break;
                    case 2:
                        {
                            model.displayValue = "30 V 12 A";
                            model.name = "RD6012P";
                            model.currentDecimal = 2;
                            model.voltageDecimal = 2;
                            model.powerDecimal = 2;
                            model.maxCurrentValue = 12 + 0.1;
                            model.maxVoltageValue = 60 + 1;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 4; // 保留4位有效数字
                        }
                        break;
                    case 3:
                        {
                            model.displayValue = "30 V 18 A";
                            model.name = "RD6015P";
                            model.currentDecimal = 2;
                            model.voltageDecimal = 2;
                            model.powerDecimal = 2;
                            model.maxCurrentValue = 18 + 0.1;
                            model.maxVoltageValue = 60 + 1;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 4; // 保留4位有效数字
                        }
                        break;
                    case 4:
                        {
                            model.displayValue = "5 V 6 A";
                            model.name = "RD6006";
                            // The RD6006 5 V entry uses more digits than the RD6006P ones: 4
                            // current decimals, 3 voltage and power decimals and 5 significant
                            // digits, against 3, 2, 2 and 4.
                            model.currentDecimal = 4;
                            model.voltageDecimal = 3;
                            model.powerDecimal = 3;
                            model.maxCurrentValue = 6 + 0.1;
                            model.maxVoltageValue = 60 + 1;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 5; // 保留5位有效数字
                        }
                        break;
                    case 5:
                        {
                            model.displayValue = "15 V 6 A";
                            model.name = "RD6006";
                            model.currentDecimal = 3;
                            model.voltageDecimal = 3;
                            model.powerDecimal = 3;
                            model.maxCurrentValue = 6 + 0.1;
                            model.maxVoltageValue = 60 + 1;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 5; // 保留5位有效数字
                        }
                        break;
                    case 6:
                        {
                            model.displayValue = "30 V 12 A";
                            model.name = "RD6012";
                            model.currentDecimal = 3;
                            model.voltageDecimal = 3;
                            model.powerDecimal = 3;
                            model.maxCurrentValue = 12 + 0.1;
                            model.maxVoltageValue = 60 + 1;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 5; // 保留5位有效数字
                        }
                        break;
                    case 7:
                        {
                            model.displayValue = "30 V 24 A";
                            model.name = "RD6024P";
                            model.currentDecimal = 2;
                            model.voltageDecimal = 2;
                            model.powerDecimal = 2;
                            model.maxCurrentValue = 24 + 0.1;
                            model.maxVoltageValue = 60 + 1;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 4; // 保留4位有效数字
                        }
                        break;
                    case 8:
                        {
                            model.displayValue = "30 V 12 A";
                            model.name = "RD3012P";
                            model.currentDecimal = 3;
                            model.voltageDecimal = 2;
                            model.powerDecimal = 2;
                            model.maxCurrentValue = 12 + 0.1;
                            model.maxVoltageValue = 60 + 1;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 4; // 保留4位有效数字
                        }
                        break;
                    case 9:
                        {
                            model.displayValue = "5 V 6 A";
                            model.name = "RD3006P";
                            model.currentDecimal = 3;
                            model.voltageDecimal = 2;
                            model.powerDecimal = 2;
                            model.maxCurrentValue = 6 + 0.1;
                            model.maxVoltageValue = 60;

                            model.minCurrentValue = 0;
                            model.minVoltageValue = 0;
                            model.significantDigits = 4; // 保留4位有效数字
                        }
                        break;
                }
                // The identification reply's product code is the model name's digits (RD6012P
                // gives 6012), as in the DPS and RK windows.
                model.productValue = new string(model.name.Where(char.IsDigit).ToArray());
                // The list keeps the switch order, so a model's position in it equals the case
                // index that built it.
                data.Add(model);
            }
            return data;
        }

        /// <summary>
        /// 读取测试数据
        /// </summary>
        private List<TestDataModel> LoadTestData()
        {
            // Rebuilds the shared testData field and returns that same list, so the caller and the
            // field hold one object. If anything throws, the catch returns whatever rows were
            // added before the failure.
            try
            {
                // Replacing the list first means a failed load returns a fresh, possibly partial
                // list and never the previous contents.
                testData = new List<TestDataModel>();
                //如果不存在文件，添加默认的测试数据
                if (!File.Exists(dataFolder + MyDocument.DataXmlName))
                {
                    // With no data file, 200 rows are generated and numbered 1 to 200. The numbers
                    // pass through GetJudgeValue with the same arguments for every row.
                    for (int i = 0; i < 200; i++)
                    {
                        // i % 10 repeats a ten-row voltage pattern. Cases 1 to 5 rise, and cases 6
                        // to 9 mirror back down: 6 repeats 4, 7 repeats 3, 8 repeats 2 and 9
                        // repeats 1. Row 13 (i = 12), for example, takes case 2.
                        int modValue = i % 10;
                        TestDataModel model = new TestDataModel();
                        model.Num = GetJudgeValue((i + 1).ToString(), 200, 1, 0, 3);
                        // This default is overwritten by the switch for every modValue, since i %
                        // 10 is always 0 to 9; case 0 sets the same value.
                        model.Voltage = "0" + decimalSeparator + "0";
                        model.Current = "0" + decimalSeparator + MyDocument.currentUint;
                        // Every generated row starts with the delay text "0000" and an empty
                        // state.
                        model.Delayed = "0000";
                        model.State = "";
                        // The model is added before the switch sets its voltage. It is the same
                        // object, so the voltage set later still shows in the list.
                        testData.Add(model);
                        switch (modValue)
                        {
                            case 0:
                                model.Voltage = "0" + decimalSeparator + "0";
                                break;
                            case 1:
                                model.Voltage = "1" + decimalSeparator + "0";
                                break;
                            case 2:
                                model.Voltage = "2.0" + decimalSeparator + "0";
                                break;
                            case 3:
                                model.Voltage = "2.5" + decimalSeparator + "0";
                                break;
                            case 4:
                                model.Voltage = "4.0" + decimalSeparator + "0";
                                break;
                            case 5:
                                model.Voltage = "5.0" + decimalSeparator + "0";
                                break;
                            case 6:
                                model.Voltage = "4.0" + decimalSeparator + "0";
                                break;
                            case 7:
                                model.Voltage = "2.5" + decimalSeparator + "0";
                                break;
                            case 8:
                                model.Voltage = "2.0" + decimalSeparator + "0";
                                break;
                            case 9:
                                model.Voltage = "1" + decimalSeparator + "0";
                                break;
                        }
                    }

                }
                else
                {
                    // XElement.Load throws on a missing or malformed file. The catch then returns
                    // an empty list, because testData was replaced above.
                    XElement myTestDataSheet = XElement.Load(dataFolder + MyDocument.DataXmlName);
                    // Only direct children named by MyDocument.TestData.TestData are read, in
                    // document order; other elements are ignored.
                    IEnumerable<XElement> myTestDataCollection = from XTestData in myTestDataSheet.Elements(MyDocument.TestData.TestData)
                                                                 select XTestData;
                    foreach (var testDataElement in myTestDataCollection)
                    {
                        TestDataModel model = new TestDataModel();
                        // Element returns null when a child is absent, so reading Value throws.
                        // Loading then stops at that row, and the rows before it are kept.
                        model.Num = testDataElement.Element(MyDocument.TestData.Num).Value;
                        model.Voltage = testDataElement.Element(MyDocument.TestData.SetVoltage).Value;
                        model.Current = testDataElement.Element(MyDocument.TestData.SetCurrent).Value;
                        model.Delayed = testDataElement.Element(MyDocument.TestData.SetDelayed).Value;
                        // State is never read from the file; each loaded row starts with an empty
                        // state, as the generated ones do.
                        model.State = "";
                        testData.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return testData;
        }

        /// <summary>
        /// 读取最新固件版本信息
        /// </summary>
        private void FetchFirmwareVersion()
        {
            // Does nothing without a product code. The URL puts the code in the query and again in
            // the file name: a code of 6012 gives WebUrlPath + "?Model=6012" + FirmWarePath +
            // "6012.json".
            if (productCode != "" && !String.IsNullOrEmpty(productCode))
            {
                string fileUrl = MyDocument.WebUrlPath + "?Model=" + productCode + MyDocument.FirmWarePath + productCode + ".json";
                try
                {
                    // The old notes are cleared and the current version is shown before the fetch.
                    // If the fetch fails, the dialog keeps the cleared notes and the current
                    // version.
                    firmWareWindow.versionData.Text = "";
                    firmWareWindow.CurrentFirmwareVersionText.Text = currentFirmwareVersion;
                    string result = GetJsonURL(fileUrl);
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // The result is kept in the shared latestFirmVersion field, overwriting any
                    // earlier check. This method only fills the dialog; OnFirmUpgradeButtonClick
                    // shows it.
                    latestFirmVersion = serializer.Deserialize<LatestFirmVersionModel>(result);
                    firmWareWindow.LatestFirmwareVersionText.Text = "V" + latestFirmVersion.Version.ToString();
                    // The dialog's notes are cleared first, so appending leaves exactly this one
                    // set of update notes.
                    firmWareWindow.versionData.AppendText(latestFirmVersion.UpdateContent.ToString() + "\r\n");
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// 检查固件更新
        /// </summary>
        private void CheckFirmwareUpdate()
        {
            // Uses the same URL as FetchFirmwareVersion. Unlike that method, it parses only a
            // non-empty reply and opens the dialog itself when the versions differ.
            if (productCode != "" && !String.IsNullOrEmpty(productCode))
            {
                string fileUrl = MyDocument.WebUrlPath + "?Model=" + productCode + MyDocument.FirmWarePath + productCode + ".json";
                try
                {
                    firmWareWindow.versionData.Text = "";
                    string result = GetJsonURL(fileUrl);
                    if (result.Length > 0)
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        latestFirmVersion = serializer.Deserialize<LatestFirmVersionModel>(result);
                        firmWareWindow.CurrentFirmwareVersionText.Text = currentFirmwareVersion;
                        firmWareWindow.LatestFirmwareVersionText.Text = "V" + latestFirmVersion.Version.ToString();
                        firmWareWindow.versionData.AppendText(latestFirmVersion.UpdateContent.ToString() + "\r\n");
                        // The versions are compared as text, so any difference opens the dialog;
                        // for example "V1.2" against "V1.3". A latest text of just "V" means the
                        // reply had no version, so no dialog opens.
                        if (firmWareWindow.CurrentFirmwareVersionText.Text != firmWareWindow.LatestFirmwareVersionText.Text && firmWareWindow.LatestFirmwareVersionText.Text != "V")
                        {
                            firmWareWindow.Owner = this;
                            firmWareWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            Style style;
                            // Setting the flag and the highlighted style here keeps
                            // OnFirmUpgradeButtonClick from opening the dialog again.
                            // ResetFirmUpgradeButton clears both.
                            isFirmDialogShown = true;
                            style = (Style)this.FindResource("FirmUpgradeButton");
                            FirmUpgradeButton.Style = style;
                            // ShowDialog blocks until the firmware window closes, so the startup
                            // check waits here.
                            firmWareWindow.ShowDialog();
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// 获取最新软件版本信息
        /// </summary>
        private void CheckSoftwareUpdate()
        {
            // The software check has a fixed URL with no product code, so it runs even before a
            // device is identified.
            string fileUrl = MyDocument.WebUrlPath + MyDocument.SoftwarePath + MyDocument.SoftWareName;
            try
            {
                //清除原有信息
                softWindow.versionData.Text = "";
                softWindow.DownloadAddressText.Text = "";
                // "V" marks the no-result state. The comparison below treats "V" as no version, so
                // an empty or failed fetch never opens the dialog.
                softWindow.LatestSoftVersionText.Text = "V";
                string result = GetJsonURL(fileUrl);
                if (result.Length > 0)
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // The software reply is parsed into the firmware model type and kept in
                    // latestSoftVersion. DownloadUri is read only here.
                    latestSoftVersion = serializer.Deserialize<LatestFirmVersionModel>(result);
                    softWindow.LatestSoftVersionText.Text = "V" + latestSoftVersion.Version.ToString();
                    softWindow.DownloadAddressText.Text = latestSoftVersion.DownloadUri.ToString();
                    // Unlike the firmware dialog, the notes are assigned, which replaces rather
                    // than appends.
                    softWindow.versionData.Text = latestSoftVersion.UpdateContent.ToString() + "\r\n";
                    // CurrentSoftVersionText is not set in this method, so the check depends on
                    // that text already holding the running version with the same "V" prefix.
                    if (softWindow.LatestSoftVersionText.Text != softWindow.CurrentSoftVersionText.Text && softWindow.LatestSoftVersionText.Text != "V")
                    {
                        softWindow.Owner = this;
                        softWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        softWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 点击标准界面控件按钮
        /// </summary>
        private void OnBasicButtonClick(object sender, RoutedEventArgs e)
        {
            // Clicking while already in basic mode does nothing. In every view switch, the
            // FirmUpgradeButton style marks the active button and MeasurePortButton marks the
            // others.
            if (!isBasicMode)
            {
                //按钮和界面调转
                System.Windows.Style style = (Style)this.FindResource("FirmUpgradeButton");
                BasicButton.Style = style;
                style = (Style)this.FindResource("MeasurePortButton");
                SeniorButton.Style = style;
                MoreButton.Style = style;

                // Leaving the multi-port view stops its bus work and frees the port; the rows stay.
                if (isMoreMode)
                {
                    ResetMultipleUi(false);
                }
                // Basic and senior share SinglePortCanvas; BasicCanvas and SeniorCanvas swap
                // inside it.
                SinglePortCanvas.Visibility = System.Windows.Visibility.Visible;
                MultiplePortCanvas.Visibility = System.Windows.Visibility.Hidden;
                SeniorCanvas.Visibility = System.Windows.Visibility.Hidden;
                BasicCanvas.Visibility = System.Windows.Visibility.Visible;

                // Exactly one of the three mode flags is true after a view switch.
                isSeniorMode = false;
                isBasicMode = true;
                isMoreMode = false;
            }
        }

        /// <summary>
        /// 点击高级界面控件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSeniorButtonClick(object sender, RoutedEventArgs e)
        {
            // Mirrors OnBasicButtonClick, but shows SeniorCanvas instead of BasicCanvas and
            // reloads calibration once the flags are set.
            if (!isSeniorMode)
            {
                System.Windows.Style style = (Style)this.FindResource("MeasurePortButton");
                BasicButton.Style = style;
                MoreButton.Style = style;
                style = (Style)this.FindResource("FirmUpgradeButton");
                SeniorButton.Style = style;

                // Leaving the multi-port view stops its bus work and frees the port; the rows stay.
                if (isMoreMode)
                {
                    ResetMultipleUi(false);
                }
                SinglePortCanvas.Visibility = System.Windows.Visibility.Visible;
                MultiplePortCanvas.Visibility = System.Windows.Visibility.Hidden;
                SeniorCanvas.Visibility = System.Windows.Visibility.Visible;
                BasicCanvas.Visibility = System.Windows.Visibility.Hidden;

                isSeniorMode = true;
                isBasicMode = false;
                isMoreMode = false;
                // The calibration boxes take what the device holds (25-byte reply).
                ReloadCalibration();
            }
        }

        /// <summary>
        /// 点击测量多路按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMoreButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is set before any other step. If a later step throws, the catch leaves
                // it true, and further clicks do nothing until ResetMoreButtonStyle or another
                // view button clears it.
                if (!isMoreMode)
                {
                    isMoreMode = true;
                    // Voltage and current reading stops before the saved multi-port configuration
                    // is loaded and the multi-device view is shown.
                    ResetConnection();
                    // The bus is reached over the serial port, also after a Wi-Fi link.
                    useWifi = false;
                    LoadMultipleConfiguration();
                    Style style = (Style)this.FindResource("FirmUpgradeButton");
                    MoreButton.Style = style;
                    style = (Style)this.FindResource("MeasurePortButton");
                    SeniorButton.Style = style;
                    BasicButton.Style = style;

                    // Only the outer canvases change. BasicCanvas and SeniorCanvas keep their
                    // state, and the basic and senior handlers set both again on return.
                    SinglePortCanvas.Visibility = System.Windows.Visibility.Hidden;
                    MultiplePortCanvas.Visibility = System.Windows.Visibility.Visible;

                    // isMoreMode was already set above, so only the other two flags are cleared
                    // here.
                    isSeniorMode = false;
                    isBasicMode = false;
                    ShowMessage("Button_Click", "Button_Click");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 重置进程确认标志
        /// </summary>
        private void ResetProcessCheckFlag()
        {
            try
            {
                // Clearing the flag makes CheckRunningProcess do nothing until the flag is set
                // again.
                isProcessCheckPending = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 确认命令行传递的数据
        /// </summary>
        private void CheckRunningProcess()
        {
            try
            {
                // The flag is cleared before any work. So this runs once per request, even if a
                // later step throws.
                if (isProcessCheckPending)
                {
                    isProcessCheckPending = false;
                    // The prompt appears only when IsPortInUse reports port 8080 as taken.
                    if (IsPortInUse(8080))
                    {
                        // Int32.Parse throws on non-numeric text, and GetProcessById throws when
                        // no process has that id. Either one ends in the catch, with no prompt and
                        // no log.
                        int Id = System.Int32.Parse(processIdText);
                        targetProcess = System.Diagnostics.Process.GetProcessById(Id);
                        // This returns early only when the id is this very process and its name
                        // contains "BravoNia". Any other process, including a second BravoNia
                        // instance, gets the prompt.
                        if (targetProcess.ProcessName.Contains("BravoNia"))
                        {
                            Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                            if (Id == currentProcess.Id)
                            {
                                return;
                            }
                        }
                        // Show opens the prompt without blocking, so the log lines below are
                        // written while it is open; its Yes and No buttons are handled elsewhere.
                        portInfoWindow.Owner = this;
                        portInfoWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        portInfoWindow.TitleLable.Content = this.FindResource("IsOpenProcessHint").ToString();
                        portInfoWindow.showText.Text = "";
                        portInfoWindow.Show();
                        PrintLogTitle(this.FindResource("OpenApplication").ToString());
                        PrintLog(this.FindResource("PID").ToString() + processIdText);
                        PrintLog(this.FindResource("ApplicationName").ToString() + targetProcess.ProcessName);
                        PrintLog(this.FindResource("IsOpenProcess").ToString());
                        portInfoWindow.Title = this.FindResource("IsOpenProcessHint").ToString();
                        portInfoWindow.YesButton.Content = this.FindResource("Yes").ToString();
                        portInfoWindow.NoButton.Content = this.FindResource("No").ToString();
                        portInfoWindow.isCloseCanvas.Visibility = System.Windows.Visibility.Visible;

                    }
                    // This test runs whether or not the port check passed, so an id text of "1024"
                    // hides the prompt window in both cases.
                    if (processIdText == "1024")
                    {
                        HidePortInfoWindow();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 重置多路按钮样式
        /// </summary>
        private void ResetMoreButtonStyle()
        {
            try
            {
                // Only the button style and isMoreMode are reset; the canvases and the other mode
                // flags are left as they are.
                Style style = (Style)this.FindResource("MeasurePortButton");
                MoreButton.Style = style;
                isMoreMode = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 单端口关于按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAboutButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The about window opens modally, centered on this window, and the click handler
                // waits until it closes.
                aboutWindow.Owner = this;
                aboutWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                aboutWindow.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        ///单端口界面语言 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LanguageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the language window modally and, unlike ShowLanguageDialog, does not
                // refresh the selected option afterwards.
                languageWindow.Owner = this;
                languageWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                languageWindow.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 显示语言窗口并更新选中的语言
        /// </summary>
        private void ShowLanguageDialog()
        {
            try
            {
                languageWindow.Owner = this;
                languageWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                languageWindow.ShowDialog();
                // This runs after the dialog closes, so the radio choice reflects currentLang as
                // it stands once the window is dismissed.
                SelectCurrentLanguage();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 语言修改
        /// </summary>
        private void SelectCurrentLanguage()
        {
            try
            {
                // Codes are matched by substring in the order zh, fr, de, so "zh-CN" checks
                // Chinese and "de-DE" checks German. Any other code, such as "ja-JP", falls back
                // to English. A null currentLang throws into the catch, and then no option is set.
                string languageValue = mainWindowDps.currentLang;
                if (languageValue.Contains("zh"))
                {
                    languageWindow.Chinese.IsChecked = true;
                }
                else if (languageValue.Contains("fr"))
                {
                    languageWindow.French.IsChecked = true;
                }
                else if (languageValue.Contains("de"))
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
        /// 单端口界面固件升级按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFirmUpgradeButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The firmware dialog opens only for an identified product and only while
                // isFirmDialogShown is false. A second click does nothing until
                // ResetFirmUpgradeButton runs.
                if (productCode != "")
                {
                    firmWareWindow.Owner = this;
                    firmWareWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    Style style;
                    if (!isFirmDialogShown)
                    {
                        isFirmDialogShown = true;
                        style = (Style)this.FindResource("FirmUpgradeButton");
                        FirmUpgradeButton.Style = style;
                        // The version is fetched before ShowDialog so the window opens already
                        // filled; ShowDialog then blocks until it closes.
                        FetchFirmwareVersion();
                        firmWareWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 重置单端口固件升级按钮状态
        /// </summary>
        private void ResetFirmUpgradeButton()
        {
            try
            {
                // The poll timer restarts only when it is stopped and timerStatus is not -1. The
                // flag is cleared last, which lets the firmware button open the dialog again.
                if (!isPollRunning && (timerStatus != -1))
                {
                    pollTimer.Start();
                    isPollRunning = true;
                }
                Style style = (Style)this.FindResource("MeasurePortButton");
                FirmUpgradeButton.Style = style;
                isFirmDialogShown = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 单端口界面LogoUpgradeButton点击提示
        /// </summary>
        private void OnLogoUpgradeButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                logoUpgradeWindow.Owner = this;
                logoUpgradeWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                Style style;
                // As with firmware, the flag and the highlighted style keep further clicks from
                // reopening the logo dialog until ResetLogoUpgradeButton clears them.
                if (!isLogoDialogShown)
                {
                    isLogoDialogShown = true;
                    style = (Style)this.FindResource("FirmUpgradeButton");
                    LogoUpgradeButton.Style = style;
                    logoUpgradeWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 重置单端口Logo升级按钮状态
        /// </summary>
        private void ResetLogoUpgradeButton()
        {
            try
            {
                // Unlike ResetFirmUpgradeButton, this restarts pollTimer whenever it is stopped,
                // without testing timerStatus.
                if (!isPollRunning)
                {
                    pollTimer.Start();
                    isPollRunning = true;
                }
                Style style = (Style)this.FindResource("MeasurePortButton");
                LogoUpgradeButton.Style = style;
                isLogoDialogShown = false;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
