/*
 * Streams a firmware file to the device one 64-byte block per device reply. It also builds the
 * fixed table of supported product models, loads or seeds the list-test steps, and fetches version
 * JSON over HTTP to fill the firmware and software update dialogs. Toolbar handlers switch the
 * three view modes by swapping button styles and canvas visibility, react to a pending
 * port-occupancy check, and open the about and language dialogs. The transfer shares
 * parameterFileBytes, parameterFileOffset and parameterFileLength with the rest of the window.
 * Each reply stops responseTimer, and within this method it is started again only when handling
 * throws.
 */
using Microsoft.Win32;
using BravoNia.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Moves the transfer forward one step per reply. The first reply code, seen while the
        /// offset is zero, sends block 0 and moves the offset to 64. Each later matching reply
        /// sends the block at the current offset and then adds 64. Once the offset reaches the file
        /// length, any reply that matches neither code clears the transfer flag, reports completion
        /// and rescans ports after a pause.
        /// </summary>
        private void HandleFirmwareUpgradeResponse(byte[] bytes)
        {
            try
            {
                // The firmware file must exist before anything else happens; on a missing file
                // this returns before responseTimer.Stop, so the timer keeps its current state.
                if (!File.Exists(FirmwareFilePath))
                {
                    ShowMessage("Error", "The device is not connected!");
                    return;
                }
                // Stopped on every reply that gets this far; none of the success branches below
                // restart it, only the catch does.
                responseTimer.Stop();
                // Replies are matched as hex strings against fixed codes, so any extra or missing
                // byte makes every comparison fail.
                string nowRec = BytesToHexString(bytes);
                // Tied to offset zero, so the same reply arriving mid-transfer falls through to
                // the later checks.
                if (nowRec == "040101000004" && parameterFileOffset == 0)
                {
                    // The next reply window is set to five seconds, but the timer stays stopped
                    // until something starts it.
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    ShowUpgradeStatus(FindResource("TheFirmwareIsBeingUpgraded").ToString() + FindResource("RestartTheDevice").ToString() + "."
                        + FindResource("WaitingForResponse").ToString() + "...");
                    byte[] buffer = new byte[64];
                    // BlockCopy throws if parameterFileBytes holds fewer than 64 bytes past the
                    // offset; the catch then restarts responseTimer and nothing is sent.
                    Buffer.BlockCopy(parameterFileBytes, parameterFileOffset, buffer, 0, 64);
                    parameterFileOffset += 64;
                    // Progress after the first block is 64 / length × 100; for a 6400-byte file
                    // that gives 1 percent.
                    double progressValue = ((64.0) / parameterFileLength) * 100;
                    UpProgressBar(progressValue, "Device reset");
                    SendPortData(buffer, true, false);
                }
                else if (nowRec == "040101950045" && parameterFileOffset < parameterFileLength)
                {
                    // Each matching reply triggers the next block. Because the condition is offset
                    // < length, a reply that arrives after the last block was sent skips this
                    // branch and lands in the completion branch instead.
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    Thread.Sleep(1);
                    byte[] buffer = new byte[64];
                    Buffer.BlockCopy(parameterFileBytes, parameterFileOffset, buffer, 0, 64);
                    // Progress is computed from the offset before it advances, so it trails by one
                    // block. For example, offset 3200 of 6400 shows 50 percent while the block
                    // starting at 3200 is sent.
                    double progressValue = ((parameterFileOffset * 1.0) / parameterFileLength) * 100;
                    UpProgressBar(progressValue, "Device reset");
                    SendPortData(buffer, true, false);
                    // Once this is the last full block (offset ≥ length − 64, e.g. 6336 for 6400
                    // bytes), the bar is forced to 100 before the offset moves past the end.
                    if (parameterFileOffset >= parameterFileLength - 64) { UpProgressBar(100, "Device reset"); }
                    // Advancing after the send means the next reply sees offset ≥ length and
                    // reaches the completion branch.
                    parameterFileOffset += 64;
                    return;

                }
                else  if(parameterFileOffset >= parameterFileLength)
                {
                    // The transfer flag is cleared before FinishUpgrade is called, so completion
                    // is reported with the transfer already marked inactive.
                    parameterTransferActive = false;
                    double progressValue = 100;
                    UpProgressBar(progressValue, "Device reset");
                    FinishUpgrade(true);
                    // This blocks the calling thread for three seconds, and the port list is
                    // rebuilt only after that pause.
                    Thread.Sleep(3000);
                    RefreshPorts();
                    return;
                }
            }
            catch (System.Exception)
            {
                // Any failure above, such as a short block in BlockCopy, restarts the timer so its
                // timeout handling runs again.
                responseTimer.Start();
            }
        }
        /// <summary>
        /// Returns eight new ProductModel entries in a fixed order, one per loop index, so any code
        /// that picks a model by position depends on this order. Each ".2" variant has one more
        /// decimal place for current, voltage and power than its base model, and five significant
        /// digits instead of four.
        /// </summary>
        private List<Model.ProductModel> BuildProductModels()
        {
            List<Model.ProductModel> productModels = new List<Model.ProductModel>();
            // The loop bound must match the number of switch cases; an index with no case would
            // add a model holding only default field values.
            for (int i = 0; i < 8; i++)
            {
                Model.ProductModel productModel = new Model.ProductModel();
                switch (i)
                {
                    case 0:
                        productModel.displayValue = "RD6006P";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 3;//小数点
                        productModel.voltageDecimal = 2;
                        productModel.powerDecimal = 2;
                        // Current limits sit 0.1 above round values (6.1, 12.1, 18.1, 24.1), and
                        // voltage limits are 60 or 61; the minimums are always 0.
                        productModel.maxCurrentValue = 6.1;
                        productModel.maxVoltageValue = 60;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 4;
                        break;
                    case 1:
                        productModel.displayValue = "RD6006";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 3;//小数点
                        productModel.voltageDecimal = 2;
                        productModel.powerDecimal = 2;
                        productModel.maxCurrentValue = 6.1;
                        productModel.maxVoltageValue = 60;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 4;
                        break;
                    case 2:
                        productModel.displayValue = "RD6012";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 2;//小数点
                        productModel.voltageDecimal = 2;
                        productModel.powerDecimal = 2;
                        productModel.maxCurrentValue = 12.1;
                        productModel.maxVoltageValue = 60;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 4;
                        break;
                    case 3:
                        productModel.displayValue = "RD6018";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 2;//小数点
                        productModel.voltageDecimal = 2;
                        productModel.powerDecimal = 2;
                        productModel.maxCurrentValue = 18.1;
                        productModel.maxVoltageValue = 61;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 4;
                        break;
                    case 4:
                        productModel.displayValue = "RD6006.2";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 4;//小数点
                        productModel.voltageDecimal = 3;
                        productModel.powerDecimal = 3;
                        productModel.maxCurrentValue = 6.1;
                        productModel.maxVoltageValue = 61;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 5;
                        break;
                    case 5:
                        productModel.displayValue = "RD6012.2";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 3;//小数点
                        productModel.voltageDecimal = 3;
                        productModel.powerDecimal = 3;
                        productModel.maxCurrentValue = 12.1;
                        productModel.maxVoltageValue = 61;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 5;
                        break;
                    case 6:
                        productModel.displayValue = "RD6018.2";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 3;//小数点
                        productModel.voltageDecimal = 3;
                        productModel.powerDecimal = 3;
                        productModel.maxCurrentValue = 18.1;
                        productModel.maxVoltageValue = 61;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 5;
                        break;
                    case 7:
                        productModel.displayValue = "RD6024";
                        productModel.name = "Stmicro";
                        productModel.currentDecimal = 2;//小数点
                        productModel.voltageDecimal = 2;
                        productModel.powerDecimal = 2;
                        productModel.maxCurrentValue = 24.1;
                        productModel.maxVoltageValue = 61;
                        productModel.minCurrentValue = 0;
                        productModel.minVoltageValue = 0;
                        productModel.significantDigits = 4;
                        break;
                }
                productModels.Add(productModel);
            }
            return productModels;
        }
        /// <summary>
        /// Replaces the shared testData list and returns it. If TestData.xml is missing under
        /// DataDirectory, it seeds 200 default steps; otherwise it reads one step per Test element.
        /// Because the list is replaced before the try, an error keeps any steps added up to that
        /// point.
        /// </summary>
        private List<Model.TestDataModel> LoadTestData()
        {
            testData = new List<Model.TestDataModel>();
            try
            {
                if (!File.Exists(DataDirectory + @"TestData.xml"))
                {
                    // The default steps repeat a ten-step voltage ramp, 0,1,2,3,4,5,4,3,2,1,
                    // across 200 rows, each using the culture's decimal separator.
                    for (int j = 0; j < 200; j++)
                    {
                        // n = j % 10 picks the position in the ramp; row j = 13 gives n = 3 and a
                        // voltage of 3, separator, 0.
                        int n = j % 10;
                        Model.TestDataModel dataModel = new Model.TestDataModel();
                        // Numbering is one-based, so row j = 0 passes "1".
                        dataModel.Num = GetJudgeValue((j + 1).ToString(), 200, 1, 0, 3);
                        dataModel.Voltage = "0" + DecimalSeparator + "0";
                        dataModel.Current = "0" + DecimalSeparator + "00";
                        dataModel.Delayed = "0.00";
                        dataModel.State = "";
                        testData.Add(dataModel);

                        switch (n)
                        {
                            case 0: dataModel.Voltage = "0" + DecimalSeparator + "0"; break;
                            case 1: dataModel.Voltage = "1" + DecimalSeparator + "0"; break;
                            case 2: dataModel.Voltage = "2" + DecimalSeparator + "0"; break;
                            case 3: dataModel.Voltage = "3" + DecimalSeparator + "0"; break;
                            case 4: dataModel.Voltage = "4" + DecimalSeparator + "0"; break;
                            case 5: dataModel.Voltage = "5" + DecimalSeparator + "0"; break;
                            case 6: dataModel.Voltage = "4" + DecimalSeparator + "0"; break;
                            case 7: dataModel.Voltage = "3" + DecimalSeparator + "0"; break;
                            case 8: dataModel.Voltage = "2" + DecimalSeparator + "0"; break;
                            case 9: dataModel.Voltage = "1" + DecimalSeparator + "0"; break;
                        }
                    }
                }
                else
                {
                    // XElement.Load throws on an unreadable or malformed file; the catch swallows
                    // this and the list comes back empty.
                    XElement rootNode = XElement.Load(DataDirectory + @"TestData.xml");
                    IEnumerable<XElement> elements = rootNode.Elements("Test").Select(element => element);
                    foreach (XElement element in elements)
                    {
                        Model.TestDataModel dataModel = new Model.TestDataModel();
                        // If a Test element lacks Num, Voltage, Current or Delayed, Element
                        // returns null and .Value throws, which stops reading at that element.
                        dataModel.Num = element.Element("Num").Value;
                        dataModel.Voltage = element.Element("Voltage").Value;
                        dataModel.Current = element.Element("Current").Value;
                        dataModel.Delayed = element.Element("Delayed").Value;
                        // State is always reset to empty, so no run status is restored from the
                        // file.
                        dataModel.State = "";
                        testData.Add(dataModel);
                    }
                }
            }
            catch (System.Exception)
            {
                ;
            }
            return testData;
        }
        /// <summary>
        /// Fills the firmware dialog with the current version, plus the latest version and change
        /// notes fetched for DeviceModelId, and stores the parsed result in latestFirmVersion. It
        /// never opens the dialog and does nothing when DeviceModelId is empty or null.
        /// </summary>
        private void CheckFirmwareVersion()
        {
            try
            {
                if (DeviceModelId != "" && DeviceModelId != null)
                {
                    // The request path is built from DeviceModelId, so each model queries its own
                    // version file.
                    string url = @"http://updates.example/upLoadFile/versionCfg/softwareVersion/RPS002/" + DeviceModelId + @"/" + DeviceModelId + @"/latestSoftVersion.json";
                    try
                    {
                        // The notes box is cleared and the current version set before the request,
                        // so a failed fetch still shows the current version and leaves the notes
                        // empty.
                        firmWareWindow.versionData.Text = "";
                        //固件版本
                        firmWareWindow.CurrentFirmwareVersionText.Text = CurrentFirmwareVersion;
                        string strPostData = HttpGet(url);

                        JavaScriptSerializer js = new JavaScriptSerializer();

                        // Any exception from the request, from parsing, or from a null Version or
                        // UpdateContent goes to the inner catch and leaves the remaining labels
                        // unchanged.
                        latestFirmVersion = js.Deserialize<LatestFirmVersionModel>(strPostData);
                        firmWareWindow.LatestFirmwareVersionText.Text = "V" + latestFirmVersion.Version.ToString();
                        firmWareWindow.versionData.AppendText(latestFirmVersion.UpdateContent.ToString() + "\r\n");
                    }
                    catch (Exception)
                    {

                        ;
                    }
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Fills the same fields as CheckFirmwareVersion but only after a non-empty response. It
        /// then opens the firmware dialog modally when the shown current version differs from "V"
        /// plus the latest version.
        /// </summary>
        private void CheckFirmwareUpdate()
        {
            try
            {
                if (DeviceModelId != "" && DeviceModelId != null)
                {
                    string url = @"http://updates.example/upLoadFile/versionCfg/softwareVersion/RPS002/" + DeviceModelId + @"/" + DeviceModelId + @"/latestSoftVersion.json";

                    try
                    {
                        firmWareWindow.versionData.Text = "";
                        string strPostData = HttpGet(url);
                        // An empty response skips parsing, the label updates and the dialog.
                        if (strPostData.Length > 0)
                        {
                            JavaScriptSerializer js = new JavaScriptSerializer();
                            latestFirmVersion = js.Deserialize<LatestFirmVersionModel>(strPostData);
                            firmWareWindow.CurrentFirmwareVersionText.Text = CurrentFirmwareVersion;
                            firmWareWindow.LatestFirmwareVersionText.Text = "V" + latestFirmVersion.Version.ToString();
                            firmWareWindow.versionData.AppendText(latestFirmVersion.UpdateContent.ToString() + "\r\n");

                            // The comparison is between display strings, so CurrentFirmwareVersion
                            // must use the same "V" prefix and format for equal versions to match.
                            // For example, "V1.2" against "V1.2" suppresses the dialog.
                            if (firmWareWindow.CurrentFirmwareVersionText.Text != firmWareWindow.LatestFirmwareVersionText.Text && firmWareWindow.LatestFirmwareVersionText.Text != "Error")
                            {
                                firmWareWindow.Owner = this;
                                firmWareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                // The flag and button style are set before ShowDialog, which
                                // blocks until the dialog closes; ShowFirmwareUpgrade checks this
                                // same flag before opening the dialog.
                                isFirmDialogShown = true;
                                Style style = (Style)FindResource("StopButtonStyle");
                                FirmUpgradeButton.Style = style;
                                firmWareWindow.ShowDialog();
                            }
                        }
                    }
                    catch (Exception)
                    {

                        ;
                    }
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Fetches the latest software version JSON and fills the software dialog, then opens it
        /// modally when the latest version text differs from the current one shown.
        /// </summary>
        private void CheckSoftwareVersion()
        {
            string url = @"http://updates.example/upLoadFile/versionCfg/softwareVersion/RPS001/latestSoftVersion.json";

            try
            {
                softWindow.versionData.Text = "";
                softWindow.DownloadAddressText.Text = "";
                // "Error" stays displayed when the request throws or returns nothing, since this
                // label is overwritten only after a successful parse.
                softWindow.LatestSoftVersionText.Text = "Error";
                string strPostData = HttpGet(url);
                if (strPostData.Length > 0)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    latestSoftVersion = js.Deserialize<LatestFirmVersionModel>(strPostData);
                    softWindow.LatestSoftVersionText.Text = "V" + latestSoftVersion.Version.ToString();
                    softWindow.DownloadAddressText.Text = latestSoftVersion.DownloadUri.ToString();
                    // Notes are assigned through Text, which replaces any earlier content rather
                    // than appending.
                    softWindow.versionData.Text = latestSoftVersion.UpdateContent.ToString() + "\r\n";

                    if (softWindow.LatestSoftVersionText.Text != softWindow.CurrentSoftVersionText.Text && softWindow.LatestSoftVersionText.Text != "Error")
                    {
                        softWindow.Owner = this;
                        softWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        softWindow.ShowDialog();
                    }
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Switches to the basic view. It marks BasicButton with StopButtonStyle, resets the other
        /// two buttons, shows the single-port and basic canvases, and sets the three mode flags so
        /// exactly one is true. Clicking while already in basic mode does nothing.
        /// </summary>
        private void ShowBasicMode(object sender, RoutedEventArgs e)
        {
            if (!IsBasicMode)
            {
                Style style = (Style)FindResource("StopButtonStyle");
                BasicButton.Style = style;
                style = (Style)FindResource("GreenButtonStyle");
                SeniorButton.Style = style;
                MoreButton.Style = style;
                SinglePortCanvas.Visibility = Visibility.Visible;
                MultiplePortCanvas.Visibility = Visibility.Hidden;
                SeniorCanvas.Visibility = Visibility.Hidden;
                BasicCanvas.Visibility = Visibility.Visible;
                isSeniorMode = false;
                IsBasicMode = true;
                isMoreMode = false;
            }
        }
        /// <summary>
        /// Follows the basic-mode pattern for the senior view, showing SeniorCanvas instead of
        /// BasicCanvas; MultiplePortCanvas is hidden in both single-port modes.
        /// </summary>
        private void ShowSeniorMode(object sender, RoutedEventArgs e)
        {
            if (!isSeniorMode)
            {
                Style style = (Style)FindResource("GreenButtonStyle");
                BasicButton.Style = style;
                MoreButton.Style = style;
                style = (Style)FindResource("StopButtonStyle");
                SeniorButton.Style = style;
                SinglePortCanvas.Visibility = Visibility.Visible;
                MultiplePortCanvas.Visibility = Visibility.Hidden;
                SeniorCanvas.Visibility = Visibility.Visible;
                BasicCanvas.Visibility = Visibility.Hidden;
                isSeniorMode = true;
                IsBasicMode = false;
                isMoreMode = false;
            }
        }
        /// <summary>
        /// Switches to the multi-port view. isMoreMode is set before the saved configuration is
        /// loaded and ports are rescanned, so if either throws, the flag stays true, the styles and
        /// canvases are left unchanged, and later clicks do nothing.
        /// </summary>
        private void ShowMultiplePortMode(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isMoreMode)
                {
                    isMoreMode = true;
                    LoadMultipleConfiguration();
                    RefreshPorts();
                    Style style = (Style)FindResource("StopButtonStyle");
                    MoreButton.Style = style;
                    style = (Style)FindResource("GreenButtonStyle");
                    SeniorButton.Style = style;
                    BasicButton.Style = style;
                    SinglePortCanvas.Visibility = Visibility.Hidden;
                    MultiplePortCanvas.Visibility = Visibility.Visible;
                    isSeniorMode = false;
                    IsBasicMode = false;
                    ShowMessage("Error", "The serial port in use cannot be scanned");
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Clears the pending flag that CheckDuplicateProcess consumes, so a check that has not yet
        /// run is cancelled.
        /// </summary>
        private void ClearProcessCheckFlag()
        {
            try
            {
                isProcessCheckPending = false;
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Runs at most once per pending request, because the flag is cleared before any work and a
        /// failure is not retried. If the port is reported occupied, the process whose id is in
        /// processIdText is looked up. That process is skipped only when its name contains the
        /// checked substring and it is this same process; otherwise the non-modal occupancy dialog
        /// asks whether to end it.
        /// </summary>
        private void CheckDuplicateProcess()
        {
            try
            {
                if (isProcessCheckPending)
                {
                    isProcessCheckPending = false;
                    if (IsPortOccupied(8080))
                    {
                        // processIdText must hold a number here, or int.Parse throws. The catch
                        // then skips both the dialog and the scan-completed check.
                        int processId = int.Parse(processIdText);
                        targetProcess = System.Diagnostics.Process.GetProcessById(processId);
                        // Both conditions must hold to return quietly, so another process with a
                        // matching name is still reported.
                        if (targetProcess.ProcessName.Contains("WinISP"))
                        {
                            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
                            if (processId == current.Id)
                            {
                                return;
                            }
                        }
                        portInfoWindow.Owner = this;
                        portInfoWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        portInfoWindow.TitleLable.Content = FindResource("DeviceOccupied").ToString();
                        portInfoWindow.showText.Text = "";
                        // The window is opened with Show, not ShowDialog, so the text lines below
                        // are added while it is already visible and this method does not wait for
                        // the answer.
                        portInfoWindow.Show();
                        SetOccupiedDialogText(FindResource("CauseOfOccupancy").ToString());
                        AppendOccupiedDialogText(FindResource("OccupiedProcessName").ToString() + processIdText);
                        AppendOccupiedDialogText(FindResource("OccupyingProcessName").ToString() + targetProcess.ProcessName);
                        AppendOccupiedDialogText(FindResource("DoYouWantToTerminateTheProcess").ToString());
                        portInfoWindow.Title = FindResource("DeviceOccupied").ToString();
                        portInfoWindow.YesButton.Content = FindResource("Yes").ToString();
                        portInfoWindow.NoButton.Content = FindResource("No").ToString();
                        portInfoWindow.isCloseCanvas.Visibility = Visibility.Visible;
                    }
                    // The scan-completed check is reached only when the port is free or the dialog
                    // was shown without error.
                    if (processIdText == "Scan completed")
                    {
                        OnScanCompleted();
                    }
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Returns the multi-port button to its normal style and clears isMoreMode so the next
        /// ShowMultiplePortMode call runs its body again; canvas visibility is left unchanged.
        /// </summary>
        private void ResetMoreButton()
        {
            try
            {
                Style style = (Style)FindResource("GreenButtonStyle");
                MoreButton.Style = style;
                isMoreMode = false;
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Shows the about dialog modally, centred over the main window; any exception is
        /// swallowed.
        /// </summary>
        private void ShowAboutDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                aboutWindow.Owner = this;
                aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                aboutWindow.ShowDialog();
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Opens the language dialog modally from the toolbar; unlike ShowLanguageSettings, it does
        /// not resync the language choices afterwards.
        /// </summary>
        private void ShowLanguageDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                languageWindow.Owner = this;
                languageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                languageWindow.ShowDialog();
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// After the modal dialog closes, the checked option is set again from the current culture
        /// name.
        /// </summary>
        private void ShowLanguageSettings()
        {
            try
            {
                languageWindow.Owner = this;
                languageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                languageWindow.ShowDialog();
                SyncLanguageSelection();
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Picks the language option by substring of the culture name: "zh-" for Chinese, "fr-" for
        /// French, "de-" for German, and anything else for English. For example, "de-AT" checks
        /// German and "ja-JP" falls back to English. A null name throws and is swallowed, leaving
        /// the selection unchanged.
        /// </summary>
        private void SyncLanguageSelection()
        {
            try
            {
                string currentLanguage = DpsWindow.currentLang;
                if (currentLanguage.Contains("zh-"))
                {
                    languageWindow.Chinese.IsChecked = true;
                }
                else if (currentLanguage.Contains("fr-"))
                {
                    languageWindow.French.IsChecked = true;
                }
                else if (currentLanguage.Contains("de-"))
                {
                    languageWindow.German.IsChecked = true;
                }
                else
                {
                    languageWindow.English.IsChecked = true;
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        /// <summary>
        /// Opens the firmware dialog once. When a model id is set and the flag is clear, it sets
        /// the flag, styles the button, refreshes the version info and shows the dialog modally. A
        /// null DeviceModelId passes the check here, but CheckFirmwareVersion then returns without
        /// filling anything. This method never clears the flag, so later clicks do nothing until
        /// isFirmDialogShown is reset.
        /// </summary>
        private void ShowFirmwareUpgrade(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DeviceModelId != "")
                {

                    firmWareWindow.Owner = this;
                    firmWareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    if (!isFirmDialogShown)
                    {
                        isFirmDialogShown = true;
                        Style style = (Style)FindResource("StopButtonStyle");
                        FirmUpgradeButton.Style = style;
                        CheckFirmwareVersion();
                        firmWareWindow.ShowDialog();
                    }
                }
            }
            catch (Exception)
            {

                ;
            }
        }
    }
}
