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
        private void HandleFirmwareUpgradeResponse(byte[] bytes)
        {
            try
            {
                if (!File.Exists(FirmwareFilePath))
                {
                    ShowMessage("Error", "The device is not connected!");
                    return;
                }
                UpgradeTimer.Stop();
                string strolSet = BytesToHexString(bytes);
                if (strolSet == "040101000004" && FirmwareOffset == 0)
                {
                    UpgradeTimer.Interval = TimeSpan.FromSeconds(5);
                    ShowUpgradeStatus(FindResource("TheFirmwareIsBeingUpgraded").ToString() + FindResource("RestartTheDevice").ToString() + "."
                        + FindResource("WaitingForResponse").ToString() + "...");
                    byte[] bytes1 = new byte[64];
                    Buffer.BlockCopy(FirmwareData, FirmwareOffset, bytes1, 0, 64);
                    FirmwareOffset += 64;
                    double progressValue = ((64.0) / FirmwareLength) * 100;
                    UpProgressBar(progressValue, "Device reset");
                    SendPortData(bytes1, true, false);
                }
                else if (strolSet == "040101950045" && FirmwareOffset < FirmwareLength)
                {
                    UpgradeTimer.Interval = TimeSpan.FromSeconds(5);
                    Thread.Sleep(1);
                    byte[] bytes1 = new byte[64];
                    Buffer.BlockCopy(FirmwareData, FirmwareOffset, bytes1, 0, 64);
                    double progressValue = ((FirmwareOffset * 1.0) / FirmwareLength) * 100;
                    UpProgressBar(progressValue, "Device reset");
                    SendPortData(bytes1, true, false);
                    if (FirmwareOffset >= FirmwareLength - 64) { UpProgressBar(100, "Device reset"); }
                    FirmwareOffset += 64;
                    return;

                }
                else  if(FirmwareOffset >= FirmwareLength)
                {
                    IsUpgrading = false;
                    double progressValue = 100;
                    UpProgressBar(progressValue, "Device reset");
                    FinishUpgrade(true);
                    Thread.Sleep(3000);
                    RefreshPorts();
                    return;
                }
            }
            catch (System.Exception)
            {
                UpgradeTimer.Start();
            }
        }
        private List<Model.ProductModel> BuildProductModels()
        {
            List<Model.ProductModel> productModels = new List<Model.ProductModel>();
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
        private List<Model.TestDataModel> LoadTestData()
        {
            TestDataList = new List<Model.TestDataModel>();
            try
            {
                if (!File.Exists(DataDirectory + @"TestData.xml"))
                {
                    for (int j = 0; j < 200; j++)
                    {
                        int n = j % 10;
                        Model.TestDataModel dataModel = new Model.TestDataModel();
                        dataModel.Num = GetJudgeValue((j + 1).ToString(), 200, 1, 0, 3);
                        dataModel.Voltage = "0" + DecimalSeparator + "0";
                        dataModel.Current = "0" + DecimalSeparator + "00";
                        dataModel.Delayed = "0.00";
                        dataModel.State = "";
                        TestDataList.Add(dataModel);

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
                    XElement rootNode = XElement.Load(DataDirectory + @"TestData.xml");
                    IEnumerable<XElement> elements = rootNode.Elements("Test").Select(element => element);
                    foreach (XElement element in elements)
                    {
                        Model.TestDataModel dataModel = new Model.TestDataModel();
                        dataModel.Num = element.Element("Num").Value;
                        dataModel.Voltage = element.Element("Voltage").Value;
                        dataModel.Current = element.Element("Current").Value;
                        dataModel.Delayed = element.Element("Delayed").Value;
                        dataModel.State = "";
                        TestDataList.Add(dataModel);
                    }
                }
            }
            catch (System.Exception)
            {
                ;
            }
            return TestDataList;
        }
        private void CheckFirmwareVersion()
        {
            try
            {
                if (DeviceModelId != "" && DeviceModelId != null)
                {
                    string url = @"http://updates.example/upLoadFile/versionCfg/softwareVersion/RPS002/" + DeviceModelId + @"/" + DeviceModelId + @"/latestSoftVersion.json";
                    try
                    {
                        FirmwareUpgradeWindow.versionData.Text = "";
                        //固件版本
                        FirmwareUpgradeWindow.CurrentFirmwareVersionText.Text = CurrentFirmwareVersion;
                        string strPostData = HttpGet(url);

                        JavaScriptSerializer js = new JavaScriptSerializer();

                        LatestFirmwareVersion = js.Deserialize<LatestFirmVersionModel>(strPostData);
                        FirmwareUpgradeWindow.LatestFirmwareVersionText.Text = "V" + LatestFirmwareVersion.Version.ToString();
                        FirmwareUpgradeWindow.versionData.AppendText(LatestFirmwareVersion.UpdateContent.ToString() + "\r\n");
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
        private void CheckFirmwareUpdate()
        {
            try
            {
                if (DeviceModelId != "" && DeviceModelId != null)
                {
                    string url = @"http://updates.example/upLoadFile/versionCfg/softwareVersion/RPS002/" + DeviceModelId + @"/" + DeviceModelId + @"/latestSoftVersion.json";

                    try
                    {
                        FirmwareUpgradeWindow.versionData.Text = "";
                        string strPostData = HttpGet(url);
                        if (strPostData.Length > 0)
                        {
                            JavaScriptSerializer js = new JavaScriptSerializer();
                            LatestFirmwareVersion = js.Deserialize<LatestFirmVersionModel>(strPostData);
                            FirmwareUpgradeWindow.CurrentFirmwareVersionText.Text = CurrentFirmwareVersion;
                            FirmwareUpgradeWindow.LatestFirmwareVersionText.Text = "V" + LatestFirmwareVersion.Version.ToString();
                            FirmwareUpgradeWindow.versionData.AppendText(LatestFirmwareVersion.UpdateContent.ToString() + "\r\n");

                            if (FirmwareUpgradeWindow.CurrentFirmwareVersionText.Text != FirmwareUpgradeWindow.LatestFirmwareVersionText.Text && FirmwareUpgradeWindow.LatestFirmwareVersionText.Text != "Error")
                            {
                                FirmwareUpgradeWindow.Owner = this;
                                FirmwareUpgradeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                Style style = new Style();
                                IsFirmwareUpgradeShown = true;
                                style = (Style)FindResource("StopButtonStyle");
                                FirmUpgradeButton.Style = style;
                                FirmwareUpgradeWindow.ShowDialog();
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
        private void CheckSoftwareVersion()
        {
            string url = @"http://updates.example/upLoadFile/versionCfg/softwareVersion/RPS001/latestSoftVersion.json";

            try
            {
                SoftwareUpdateWindow.versionData.Text = "";
                SoftwareUpdateWindow.DownloadAddressText.Text = "";
                SoftwareUpdateWindow.LatestSoftVersionText.Text = "Error";
                string strPostData = HttpGet(url);
                if (strPostData.Length > 0)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    LatestSoftwareVersion = js.Deserialize<LatestFirmVersionModel>(strPostData);
                    SoftwareUpdateWindow.LatestSoftVersionText.Text = "V" + LatestSoftwareVersion.Version.ToString();
                    SoftwareUpdateWindow.DownloadAddressText.Text = LatestSoftwareVersion.DownloadUri.ToString();
                    SoftwareUpdateWindow.versionData.Text = LatestSoftwareVersion.UpdateContent.ToString() + "\r\n";

                    if (SoftwareUpdateWindow.LatestSoftVersionText.Text != SoftwareUpdateWindow.CurrentSoftVersionText.Text && SoftwareUpdateWindow.LatestSoftVersionText.Text != "Error")
                    {
                        SoftwareUpdateWindow.Owner = this;
                        SoftwareUpdateWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        SoftwareUpdateWindow.ShowDialog();
                    }
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        private void ShowBasicMode(object a, RoutedEventArgs b)
        {
            if (!IsBasicMode)
            {
                Style style = new Style();
                style = (Style)FindResource("StopButtonStyle");
                BasicButton.Style = style;
                style = (Style)FindResource("GreenButtonStyle");
                SeniorButton.Style = style;
                MoreButton.Style = style;
                SinglePortCanvas.Visibility = Visibility.Visible;
                MultiplePortCanvas.Visibility = Visibility.Hidden;
                SeniorCanvas.Visibility = Visibility.Hidden;
                BasicCanvas.Visibility = Visibility.Visible;
                IsSeniorMode = false;
                IsBasicMode = true;
                IsMultiplePortMode = false;
            }
        }
        private void ShowSeniorMode(object a, RoutedEventArgs b)
        {
            if (!IsSeniorMode)
            {
                Style style = new Style();
                style = (Style)FindResource("GreenButtonStyle");
                BasicButton.Style = style;
                MoreButton.Style = style;
                style = (Style)FindResource("StopButtonStyle");
                SeniorButton.Style = style;
                SinglePortCanvas.Visibility = Visibility.Visible;
                MultiplePortCanvas.Visibility = Visibility.Hidden;
                SeniorCanvas.Visibility = Visibility.Visible;
                BasicCanvas.Visibility = Visibility.Hidden;
                IsSeniorMode = true;
                IsBasicMode = false;
                IsMultiplePortMode = false;
            }
        }
        private void ShowMultiplePortMode(object a, RoutedEventArgs b)
        {
            try
            {
                if (!IsMultiplePortMode)
                {
                    IsMultiplePortMode = true;
                    LoadMultipleConfiguration();
                    RefreshPorts();
                    Style style = new Style();
                    style = (Style)FindResource("StopButtonStyle");
                    MoreButton.Style = style;
                    style = (Style)FindResource("GreenButtonStyle");
                    SeniorButton.Style = style;
                    BasicButton.Style = style;
                    SinglePortCanvas.Visibility = Visibility.Hidden;
                    MultiplePortCanvas.Visibility = Visibility.Visible;
                    IsSeniorMode = false;
                    IsBasicMode = false;
                    ShowMessage("Error", "The serial port in use cannot be scanned");
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        private void ClearProcessCheckFlag()
        {
            try
            {
                IsProcessCheckPending = false;
            }
            catch (Exception)
            {

                ;
            }
        }
        private void CheckDuplicateProcess()
        {
            try
            {
                if (IsProcessCheckPending)
                {
                    IsProcessCheckPending = false;
                    if (IsPortOccupied(8080))
                    {
                        int judge = int.Parse(OccupyingProcessId);
                        OccupyingProcess = System.Diagnostics.Process.GetProcessById(judge);
                        if (OccupyingProcess.ProcessName.Contains("WinISP"))
                        {
                            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
                            if (judge == current.Id)
                            {
                                return;
                            }
                        }
                        OccupiedDialog.Owner = this;
                        OccupiedDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        OccupiedDialog.TitleLable.Content = FindResource("DeviceOccupied").ToString();
                        OccupiedDialog.showText.Text = "";
                        OccupiedDialog.Show();
                        SetOccupiedDialogText(FindResource("CauseOfOccupancy").ToString());
                        AppendOccupiedDialogText(FindResource("OccupiedProcessName").ToString() + OccupyingProcessId);
                        AppendOccupiedDialogText(FindResource("OccupyingProcessName").ToString() + OccupyingProcess.ProcessName);
                        AppendOccupiedDialogText(FindResource("DoYouWantToTerminateTheProcess").ToString());
                        OccupiedDialog.Title = FindResource("DeviceOccupied").ToString();
                        OccupiedDialog.YesButton.Content = FindResource("Yes").ToString();
                        OccupiedDialog.NoButton.Content = FindResource("No").ToString();
                        OccupiedDialog.isCloseCanvas.Visibility = Visibility.Visible;
                    }
                    if (OccupyingProcessId == "Scan completed")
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
        private void ResetMoreButton()
        {
            try
            {
                Style style = new Style();
                style = (Style)FindResource("GreenButtonStyle");
                MoreButton.Style = style;
                IsMultiplePortMode = false;
            }
            catch (Exception)
            {

                ;
            }
        }
        private void ShowAboutDialog(object a, RoutedEventArgs b)
        {
            try
            {
                AboutWindow.Owner = this;
                AboutWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                AboutWindow.ShowDialog();
            }
            catch (Exception)
            {

                ;
            }
        }
        private void ShowLanguageDialog(object a, RoutedEventArgs b)
        {
            try
            {
                LanguageWindow.Owner = this;
                LanguageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                LanguageWindow.ShowDialog();
            }
            catch (Exception)
            {

                ;
            }
        }
        private void ShowLanguageSettings()
        {
            try
            {
                LanguageWindow.Owner = this;
                LanguageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                LanguageWindow.ShowDialog();
                SyncLanguageSelection();
            }
            catch (Exception)
            {

                ;
            }
        }
        private void SyncLanguageSelection()
        {
            try
            {
                string currentLanguage = DpsWindow.currentLang;
                if (currentLanguage.Contains("zh-"))
                {
                    LanguageWindow.Chinese.IsChecked = true;
                }
                else if (currentLanguage.Contains("fr-"))
                {
                    LanguageWindow.French.IsChecked = true;
                }
                else if (currentLanguage.Contains("de-"))
                {
                    LanguageWindow.German.IsChecked = true;
                }
                else
                {
                    LanguageWindow.English.IsChecked = true;
                }
            }
            catch (Exception)
            {

                ;
            }
        }
        private void ShowFirmwareUpgrade(object a, RoutedEventArgs b)
        {
            try
            {
                if (DeviceModelId != "")
                {

                    FirmwareUpgradeWindow.Owner = this;
                    FirmwareUpgradeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    Style style = new Style();

                    if (!IsFirmwareUpgradeShown)
                    {
                        IsFirmwareUpgradeShown = true;
                        style = (Style)FindResource("StopButtonStyle");
                        FirmUpgradeButton.Style = style;
                        CheckFirmwareVersion();
                        FirmwareUpgradeWindow.ShowDialog();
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
