/*
 * Keeps the main window's serial port lists in step with the ports Windows reports. When a port
 * disappears, it closes whichever connection used it: the main port, the DPS window's, the RK
 * window's or a polling session. It also fills the text of the child dialogs from the window's
 * localized resources. Timer handlers poll the device with a fixed request, end the Wi-Fi loading
 * pages, run a countdown and hide the information dialog, while other handlers exit, drag,
 * minimize and maximize the window. StartFirmwareUpgrade downloads the image and then, depending
 * on timerStatus, sends the device to its bootloader or asks for its version. State is shared
 * through fields such as isSerialConnected, isPollRunning and timerStatus, and every method except
 * OnCountdownTick wraps its body in a try, most of them with an empty catch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using static BravoNia.Serial.MyBaseProtocol;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// 不断扫描端口，将当前端口与之前端口比对，不一样则变更端口号展示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckSerialPortChanged(object sender, EventArgs e)
        {
            // The branches are tried in order and at most one runs: a connected main port first,
            // then the DPS window's connection, then the RK window's, then a polling or not-ready
            // main port, and only when none of these applies are the lists rebuilt. Any exception
            // from enumeration or a list update is discarded, and a later call starts afresh.
            try
            {
                // One snapshot of the ports present now; every branch below compares against it.
                string[] portNames = SerialPort.GetPortNames();

                // Removes the lost port (the main window's, unless another is named) from the given
                // list and moves that list's selection back to its first entry.
                void RemovePort(ComboBox comboBox, string portName = null)
                {
                    // With portName null the main serialPort's name is removed, which the
                    // main-connection and polling branches rely on by passing only the list.
                    comboBox.Items.Remove(portName ?? serialPort.PortName);
                    // Selecting index 0 afterwards leaves each list on its first remaining entry
                    // instead of the removed one.
                    comboBox.SelectedIndex = 0;
                }

                if (isSerialConnected)
                {
                    // While this port is still listed the method returns here, so as long as the
                    // main port is connected, other changes in the port list are not picked up.
                    if (portNames.Contains(serialPort.PortName)) return;
                    // The lost port leaves all four lists, the DPS and RK windows' lists included,
                    // before the connection is closed and the user is told.
                    RemovePort(mainWindowDps.portNamesCombobox);
                    RemovePort(rkWindow.portNamesCombobox);
                    RemovePort(portNamesCombobox);
                    RemovePort(MultiplePortComBox);
                    CloseConnection();
                    // ShowInformation shows a modal dialog, so this handler returns only after
                    // that notice ends.
                    ShowInformation("PromptTitle", "SerialPortDisconnected");
                }
                else if (mainWindowDps.isOnline)
                {
                    // The DPS window has its own serial object, so its port name is checked apart
                    // from the main serialPort.
                    if (portNames.Contains(mainWindowDps.serial.PortName)) return;
                    // The name is passed explicitly here; the RK window's list is left as it is in
                    // this branch.
                    RemovePort(mainWindowDps.portNamesCombobox, mainWindowDps.serial.PortName);
                    RemovePort(portNamesCombobox, mainWindowDps.serial.PortName);
                    RemovePort(MultiplePortComBox, mainWindowDps.serial.PortName);
                    // The DPS window's OnlineCloseConfig takes the place of CloseConnection for
                    // this connection.
                    mainWindowDps.OnlineCloseConfig();
                    ShowInformation("PromptTitle", "SerialPortDisconnected");
                }
                else if (rkWindow.isOnline)
                {
                    // Reached only when neither the main port nor the DPS window is online; the
                    // DPS window's list is not touched here.
                    if (portNames.Contains(rkWindow.serial.PortName)) return;
                    RemovePort(rkWindow.portNamesCombobox, rkWindow.serial.PortName);
                    RemovePort(portNamesCombobox, rkWindow.serial.PortName);
                    RemovePort(MultiplePortComBox, rkWindow.serial.PortName);
                    rkWindow.OnlineCloseConfig();
                    ShowInformation("PromptTitle", "SerialPortDisconnected");
                }
                else if (IsPolling || !isPortReady)
                {
                    // Reached when the main port is polling or not ready without being connected;
                    // the name to look for still comes from serialPort.
                    if (portNames.Contains(serialPort.PortName)) return;
                    RemovePort(mainWindowDps.portNamesCombobox);
                    RemovePort(rkWindow.portNamesCombobox);
                    RemovePort(portNamesCombobox);
                    RemovePort(MultiplePortComBox);
                    // Instead of closing a connection, this branch resets the multiple-port part
                    // of the UI.
                    ResetMultipleUiAsync(false);
                    ShowInformation("PromptTitle", "SerialPortDisconnected");
                }
                else if (portNamesCombobox.Items.Count != portNames.Length)
                {
                    //新插入的端口排在前面
                    string[] sortedPorts = new string[portNames.Length];
                    // Only a change in count, measured against the main list, starts a rebuild, so
                    // one port swapped for another between two calls leaves the lists as they
                    // were. When ports were added, new names go first and known ones follow.
                    // Example: list [COM1, COM3], system [COM3, COM1, COM5] gives added [COM5] and
                    // kept [COM3, COM1], so the lists become [COM5, COM3, COM1].
                    if (portNamesCombobox.Items.Count < portNames.Length)
                    {
                        // The combo box holds objects, so their names are copied as strings for
                        // the comparisons below.
                        List<string> existingPorts = new List<string>();
                        foreach (object item in portNamesCombobox.Items)
                        {
                            existingPorts.Add(item.ToString());
                        }
                        // Intersect keeps the order of portNames and drops repeated names.
                        string[] keptPorts = portNames.Intersect(existingPorts).ToArray();
                        string[] addedPorts = portNames.Where(p => !existingPorts.Contains(p)).ToArray();
                        if (addedPorts.Length != 0)
                        {
                            // New ports take the front slots of sortedPorts and kept ones follow
                            // right after them.
                            addedPorts.CopyTo(sortedPorts, 0);
                            keptPorts.CopyTo(sortedPorts, addedPorts.Length);
                        }
                    }
                    else
                    {
                        // With fewer ports than list entries, the system's own order is used as it
                        // is.
                        sortedPorts = portNames;
                    }

                    // All four lists are cleared and refilled in the same order, so the main, DPS,
                    // RK and multiple-port lists stay identical.
                    mainWindowDps.portNamesCombobox.Items.Clear();
                    rkWindow.portNamesCombobox.Items.Clear();
                    portNamesCombobox.Items.Clear();
                    MultiplePortComBox.Items.Clear();
                    // The bound is the system's port count, which is also the length of
                    // sortedPorts in both branches.
                    for (int i = 0; i < portNames.Length; i++)
                    {
                        mainWindowDps.portNamesCombobox.Items.Add(sortedPorts[i]);
                        rkWindow.portNamesCombobox.Items.Add(sortedPorts[i]);
                        portNamesCombobox.Items.Add(sortedPorts[i]);
                        MultiplePortComBox.Items.Add(sortedPorts[i]);
                    }
                    // Each selection returns to the first entry, which after an addition is a
                    // newly found port.
                    mainWindowDps.portNamesCombobox.SelectedIndex = 0;
                    rkWindow.portNamesCombobox.SelectedIndex = 0;
                    portNamesCombobox.SelectedIndex = 0;
                    MultiplePortComBox.SelectedIndex = 0;
                    // This notice uses the info title and appears when the count grows and when it
                    // shrinks.
                    ShowInformation("InfoTitle", "SerialPortChanged");
                }
            }
            catch (Exception) { }
        }

        #region 窗口右键菜单

        /// <summary>
        /// 窗口右击简介
        /// </summary>
        private void LocalizeStartWindow()
        {
            // Sets only the start window's titles; its owner and position are set when
            // OnStartClick shows it.
            try
            {
                // FindResource throws for a missing key; the catch then ends the method, and any
                // assignment after the failing one is skipped.
                startWindow.Title = this.FindResource("Introduction").ToString();
                startWindow.TitleLable.Content = this.FindResource("Introduction").ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 选着了右键菜单的版本信息
        /// </summary>
        private void LocalizeAboutWindow()
        {
            try
            {
                // Owner and centring are set with the text, so the about window opens centred on
                // the main window.
                aboutWindow.Owner = this;
                aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                aboutWindow.Title = this.FindResource("VersionInformation").ToString();
                aboutWindow.AboutLable.Content = this.FindResource("VersionInformation").ToString();
                aboutWindow.aboutText1.Text= this.FindResource("AboutWindowText1").ToString();
                aboutWindow.aboutText2.Text = this.FindResource("AboutWindowText2").ToString();
                aboutWindow.aboutText3.Text = this.FindResource("AboutWindowText3").ToString();
                aboutWindow.aboutText4.Text = this.FindResource("AboutWindowText4").ToString();
                aboutWindow.aboutText5.Text = this.FindResource("AboutWindowText5").ToString();
                aboutWindow.aboutText6.Text = this.FindResource("AboutWindowText6").ToString();
                aboutWindow.aboutText7.Text = this.FindResource("AboutWindowText7").ToString();
            }
            catch (Exception) { }
        }

        private void LocalizeFirmWareWindow()
        {
            try
            {
                // Sets the firmware dialog's owner, centring and the localized titles, version
                // labels, Now and Next captions and stuck-device note.
                firmWareWindow.Owner = this;
                firmWareWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                firmWareWindow.Title = this.FindResource("FirmwareUpgrade").ToString();
                firmWareWindow.TitleLable.Content = this.FindResource("FirmwareUpgrade").ToString();
                firmWareWindow.CurrentFirmwareVersion.Text = this.FindResource("CurrentFirmwareVersion").ToString();
                firmWareWindow.LatestFirmwareVersion.Text = this.FindResource("LatestFirmwareVersion").ToString();
                firmWareWindow.NowButton.Content = this.FindResource("Now").ToString();
                firmWareWindow.NextButton.Content = this.FindResource("Next").ToString();
                // The same FirmStuckInfo key is reused by the logo upgrade window's note.
                firmWareWindow.FirmStuckInfoText.Text = this.FindResource("FirmStuckInfo").ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 升级完成提示窗口
        /// </summary>
        /// <param name="titleKey">标题资源</param>
        /// <param name="textKey">内容资源</param>
        private void ShowInformation(string titleKey, string textKey)
        {
            // Every notice in this file goes through here; a title or text key missing from the
            // resources throws before ShowDialog, so nothing appears.
            try
            {
                // The single dialog instance is hidden first because ShowDialog throws on a window
                // that is already visible.
                informationWindow.Hide();
                informationWindow.Owner = this;
                informationWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                informationWindow.Title = this.FindResource(titleKey).ToString();
                informationWindow.TitleLable.Content = this.FindResource(titleKey).ToString();
                informationWindow.showText.Text = this.FindResource(textKey).ToString();
                informationWindow.SureButton.Content = this.FindResource("Sure").ToString();
                // ShowDialog blocks the caller, so code after a ShowInformation call runs only
                // once the dialog ends.
                informationWindow.ShowDialog();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 界面语言窗口
        /// </summary>
        private void LocalizeLanguageWindow()
        {
            // Only the language window's titles are localized; no owner or position is set here.
            try
            {
                languageWindow.Title = this.FindResource("LanguageSet").ToString();
                languageWindow.LanguageLable.Content = this.FindResource("LanguageSet").ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 更改开机图标图片
        /// </summary>
        private void LocalizeLogoUpgradeWindow()
        {
            try
            {
                logoUpgradeWindow.Owner = this;
                logoUpgradeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                logoUpgradeWindow.Title = this.FindResource("ChangeScreenImage").ToString();
                logoUpgradeWindow.TitleLable.Content = this.FindResource("ChangeScreenImage").ToString();
                logoUpgradeWindow.SelectFileButton.Content = this.FindResource("SelectImage").ToString();
                logoUpgradeWindow.PictureName.Content = this.FindResource("Image").ToString();
                logoUpgradeWindow.LogoImportButton.Content = this.FindResource("ImportImage").ToString();
                logoUpgradeWindow.CancelButton.Content = this.FindResource("Cancel").ToString();
                logoUpgradeWindow.PictureNotesText.Text = this.FindResource("PictureNotes").ToString();
                logoUpgradeWindow.StuckInfoText.Text = this.FindResource("FirmStuckInfo").ToString();
                // This caption shares the ImageProcessing key with the image processing window's
                // title.
                logoUpgradeWindow.ImageProcessingButton.Content = this.FindResource("ImageProcessing").ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 软件升级提示窗口
        /// </summary>
        private void LocalizeShortcutArrayWindow()
        {
            try
            {
                shortcutArrayWindow.Owner = this;
                shortcutArrayWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                shortcutArrayWindow.Title = this.FindResource("SoftwareUpgrade").ToString();
                shortcutArrayWindow.TitleLable.Content = this.FindResource("SoftwareUpgrade").ToString();
                shortcutArrayWindow.SureButton.Content = this.FindResource("Upgrade").ToString();
                shortcutArrayWindow.SureWriteButton.Content = this.FindResource("ContinueWriting").ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 软件更新
        /// </summary>
        private void LocalizeSoftWindow()
        {
            try
            {
                softWindow.Owner = this;
                softWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                softWindow.Title = this.FindResource("SoftwareUpdate").ToString();
                softWindow.TitleLable.Content = this.FindResource("SoftwareUpdate").ToString();
                softWindow.CurrentSoftVersion.Content = this.FindResource("CurrentSoftVersion").ToString();
                softWindow.LatestSoftVersion.Content = this.FindResource("LatestSoftVersion").ToString();
                softWindow.DownloadAddressLable.Content = this.FindResource("DownloadAddress").ToString();
                softWindow.DownloadInfoText.Text = this.FindResource("DownloadInfo").ToString();
                softWindow.VersionInfoLable.Content = this.FindResource("VersionInfo").ToString();
                softWindow.ToDownloadButton.Content = this.FindResource("ToDownload").ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private void LocalizeCheckWindow()
        {
            try
            {
                checkWindow.Owner = this;
                checkWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                checkWindow.Title = this.FindResource("CheckForUpdates").ToString();
                checkWindow.TitleLable.Content = this.FindResource("CheckForUpdates").ToString();
                checkWindow.SureButton.Content = this.FindResource("Sure").ToString();
                checkWindow.MsgText.Text = this.FindResource("UpdatesExistText").ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 图像处理窗口及设置
        /// </summary>
        private void LocalizeImageProcessWindow()
        {
            try
            {
                // ShowImageProcessWindow sets the same owner and centring again before showing, so
                // that window opens centred even if this method has not run.
                imageProcessWindow.Owner = this;
                imageProcessWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                imageProcessWindow.Title = this.FindResource("ImageProcessing").ToString();
                imageProcessWindow.TitleLable.Content = this.FindResource("ImageProcessing").ToString();
                imageProcessWindow.ImageOriginaleLable.Content = this.FindResource("ImageOriginale").ToString();
                imageProcessWindow.ProcessedImageLable.Content = this.FindResource("ProcessedImage").ToString();
                imageProcessWindow.SelectButton.Content = this.FindResource("SelectImage").ToString();
                imageProcessWindow.SpinButton.Content = this.FindResource("Spin ").ToString();
                imageProcessWindow.FlipVertiallyButton.Content = this.FindResource("Flip_Vertially").ToString();
                imageProcessWindow.HorizontalFlipButton.Content = this.FindResource("Horizontal_Flip").ToString();
                imageProcessWindow.SaveImageButton.Content = this.FindResource("SaveImage").ToString();
                imageProcessWindow.FineTuningLable.Content = this.FindResource("FineTuning").ToString();
                imageProcessWindow.OriginalBackgroundColorLable.Content = this.FindResource("OriginalBackgroundColor").ToString();
                imageProcessWindow.BoxColorLable.Content = this.FindResource("BoxColor").ToString();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// 图像处理窗口
        /// </summary>
        private void ShowImageProcessWindow()
        {
            try
            {
                // Blocks until the image processing window closes; a call while it is already
                // showing throws and is discarded.
                imageProcessWindow.Owner = this;
                imageProcessWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                imageProcessWindow.ShowDialog();
            }
            catch (Exception) { }
        }



        #endregion

        /// <summary>
        /// 定时隐藏信息窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HideInformationOnTick(object sender, EventArgs e)
        {
            try
            {
                // Works on whichever DispatcherTimer raised the tick: it stops that timer and
                // unsubscribes itself, so the information window is hidden once per subscription.
                DispatcherTimer timer = (DispatcherTimer)sender;
                timer.Stop();
                timer.Tick -= HideInformationOnTick;
                informationWindow.Hide();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 定时读取设备状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPollTick(object sender, EventArgs e)
        {
            try
            {
                // A tick sends the read request only while a serial or Wi-Fi link exists,
                // isPollRunning is set and timerStatus is not -1. StartFirmwareUpgrade sets
                // timerStatus to -1, which pauses the requests without stopping the timer.
                if (isSerialConnected || isWifiConnected)
                {
                    if (isPollRunning)
                    {
                        if (timerStatus != -1)
                        {
                            // A fixed eight-byte request, sent with the opposite pair of flags to
                            // the version read in StartFirmwareUpgrade.
                            byte[] data = new byte[] { 1, 3, 0, 4, 0, 38, 0, 0 };
                            SendPortData(data, false, true);
                        }
                    }
                }
                else
                {
                    // The poll stops itself once there is neither a serial nor a Wi-Fi
                    // connection. isPollRunning is cleared, so polling only resumes when something
                    // starts the timer again.
                    pollTimer.Stop();
                    isPollRunning = false;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 打开wifi和热点加载页面超时关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageTick(object sender, EventArgs e)
        {
            // Two flags say which Wi-Fi page timed out; each handled page clears its flag and
            // stops messageTimer, so each start of the timer is acted on once.
            try
            {

                //热点页面
                if (showSecondMessage == true)
                {
                    wifiNetworkWindow.LoadCanvas.Visibility = Visibility.Hidden;
                    // A fixed English string, not a resource, so this text does not follow the
                    // interface language.
                    this.wifiNetworkWindow.CountText.Content = "Start Scanning...";
                    this.wifiNetworkWindow.SecondMsgText.Text = this.FindResource("FiveSecondClose").ToString();
                    showSecondMessage = false;
                    messageTimer.Stop();
                }

                //启动设备信息页面
                if (showFirstMessage == true)
                {
                    wifiNetworkWindow.LoadCanvas.Visibility = Visibility.Hidden;
                    this.wifiNetworkWindow.CountText.Content = "Start Scanning...";
                    // On the device information page the initialization border is enabled again
                    // and given the MainWindowNotEnableBorder brush.
                    this.wifiNetworkWindow.InitializationBorder.IsEnabled = true;
                    this.wifiNetworkWindow.InitializationBorder.Background = ChangeSignalLamp("MainWindowNotEnableBorder");
                    this.wifiNetworkWindow.FirstMsgText.Text = this.FindResource("ConnectEquipmentTip").ToString();
                    showFirstMessage = false;
                    messageTimer.Stop();

                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// 倒计时显示，计时结束停止定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCountdownTick(object sender, EventArgs e)
        {
            // If the countdown timer and the Wi-Fi window share a dispatcher, the queued update
            // runs after this handler returns, when countdownSeconds has already been lowered.
            this.wifiNetworkWindow.CountText.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateCountdownText));
            countdownSeconds--;
            // The timer stops on the tick that brings the count to zero or below: starting at 5 it
            // runs five ticks, and a start of 0 still gives one tick.
            if (countdownSeconds <= 0)
            {
                countdownTimer.Stop();
            }
        }



        /// <summary>
        /// 退出程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Environment.Exit ends the process at once with code 0, whatever child windows
                // are still open or hidden.
                System.Environment.Exit(0);
            }
            catch (Exception) { }

        }

        /// <summary>
        /// 窗口即将关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            try
            {
                // The close is cancelled and the process ended instead, so closing the main window
                // shuts the whole program, as OnExitClick does.
                e.Cancel = true;
                System.Environment.Exit(0);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 窗口右击简介
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Owner and centring are set on each opening; the titles come from
                // LocalizeStartWindow.
                startWindow.Owner = this;
                startWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                startWindow.ShowDialog();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 窗口右击帮助
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start treats this name as a file or program to open; if nothing by that
                // name can be started, the exception is discarded and nothing happens.
                System.Diagnostics.Process.Start("SafetyGuideline");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMinimizeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowState = WindowState.Minimized;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 最大化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaximizeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Style style;
                // isMaximized, not WindowState, decides the direction; OnTitleBarDoubleClick also
                // clears it, keeping the two handlers in step.
                if (this.isMaximized == false)
                {
                    this.WindowState = WindowState.Maximized; //双击窗口最大化
                    // The button carries the shrink style while maximized and the expand style
                    // otherwise.
                    style= (Style)this.FindResource("ShrinkRoundButton");
                    this.isMaximized = true;
                }
                else
                {
                    this.WindowState = WindowState.Normal;//双击窗口默认化大小
                    style = (Style)this.FindResource("ExpandRoundButton");
                    this.isMaximized = false;
                }
                BigButton.Style = style;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, so a press with another button
                // ends here in the catch.
                this.DragMove();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 双击还原窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTitleBarDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Style style;
                // A single click does nothing here; only the second click of a double click acts.
                if (e.ClickCount == 2)
                {
                    //双击窗口放大缩小
                    if (this.WindowState != WindowState.Maximized)
                    {
                        // When not maximized, a double click does not maximize: it restores the
                        // fixed 1020 by 610 size at savedTop and savedLeft.
                        this.Width = 1020;
                        this.Height = 610;
                        this.Top = savedTop;
                        this.Left = savedLeft;
                        style = (Style)this.FindResource("ExpandRoundButton");
                        this.isMaximized = false;
                        BigButton.Style = style;
                    }
                    else
                    {
                        // When maximized it returns to normal size; both paths end with the expand
                        // style and isMaximized false.
                        this.WindowState = WindowState.Normal;//双击窗口默认化大小
                        style = (Style)this.FindResource("ExpandRoundButton");
                        this.isMaximized = false;
                        BigButton.Style = style;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 开始升级固件
        /// </summary>
        private async void StartFirmwareUpgrade()
        {
            try
            {

                // Steps run in order: prepare, disable the buttons, show progress at 0, then call
                // HttpDownloadFile directly, without await, filling upgradeBytes and storing its
                // result in upgradeLength.
                PrepareUpgrade();
                SetFirmwareButtonsEnabled(false);
                UpdateUpgradeProgress(0, STRING_VALUES.USB_UPDATA_FILE);
                upgradeLength = HttpDownloadFile(latestFirmVersion.DownloadUri, upgradeBytes);
                // This is reached only if HttpDownloadFile returned without throwing. On an
                // exception the flag stays false, none of the device steps below run and the
                // catch gives the buttons back.
                isFirmwareDownloaded = true;
                // The Now and Next borders are greyed and disabled before any device command goes
                // out.
                firmWareWindow.NowBorder.Background = ChangeSignalLamp("DisableLampBorder");
                firmWareWindow.NowBorder.IsEnabled = false;
                firmWareWindow.NextBorder.Background = ChangeSignalLamp("DisableLampBorder");
                firmWareWindow.NextBorder.IsEnabled = false;
                //如果获取product model == 1时需要进入bootloader模式
                if (timerStatus == 1)
                {
                    //进入bootloader
                    byte[] loaderCommand = new byte[] { 1, 6, 1, 0, 22, 1, 0, 0 };
                    // Sent before the switch notice; the version read below follows only after the
                    // five-second wait.
                    SendPortData(loaderCommand, false, true);
                    //提示用户更改拨码开关
                    ShowTimedNotice(this.FindResource("BullhornString").ToString());
                    // The notice is drawn first; the windows go on responding during the five
                    // seconds' wait.
                    this.Dispatcher.Invoke(new Action(delegate { }), DispatcherPriority.Background);
                    await Task.Delay(5000);
                    // With timerStatus at -1, OnPollTick stops sending its requests, and a later
                    // upgrade call takes the -1 branch straight to the version read.
                    timerStatus = -1;
                    //读取固件版本
                    byte[] versionRequest = ReadSoftVersionData(InstructionsReadVersion);
                    // The response timer is given five seconds before the version request is sent;
                    // the -1 branch sets the same value.
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    SendPortData(versionRequest, true, false);
                }
                else if (timerStatus == -1)
                {
                    //读取固件版本
                    byte[] versionRequest = ReadSoftVersionData(InstructionsReadVersion);
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    SendPortData(versionRequest, true, false);
                }
                else
                {
                    // Any other timerStatus ends the upgrade here: the download flag is cleared
                    // again, the buttons come back and the failure notice is shown.
                    isFirmwareDownloaded = false;
                    SetFirmwareButtonsEnabled(true);
                    ShowInformation("PromptTitle", "SoftwareUpgradeFaiFalse");
                }
            }
            catch (Exception)
            {
                // The download failed: the dialog's buttons come back.
                SetFirmwareButtonsEnabled(true);
                ShowInformation("PromptTitle", "SoftwareUpgradeFaiFalse");
            }
        }
    }
}
