/*
 * Builds and wires up the main window. The constructor creates the child windows, default limits,
 * buffers, timers and an unbound UDP socket, then loads the XAML. The Loaded handler gives the
 * timers their intervals and Tick handlers, binds the socket, reads the local IP and attaches the
 * slider mouse handlers. The location-change handler stores the position, picks the language and
 * number format, may show the startup window, and otherwise rebuilds the product and test-data
 * tables. The serial button opens the port and sends a first command, or closes the link once
 * connected, and UpdateOnlineState locks either the serial or the WiFi controls depending on
 * IsWifiOver.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using BravoNia.Model;

namespace BravoNia.Window
{
    /// <summary>
    /// 程序主界面
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// 程序主界面初始化
        /// </summary>
        public MainWindow()
        {
            // The child windows are built before anything else because later steps write straight
            // into their controls: OnLoadedSetupTimers sets wifiNetworkWindow.LocalIpText,
            // DetectCultureAndLanguage ticks boxes on languageWindow, and ResetDisplayText fills
            // shortcutArrayWindow fields.
            aboutWindow = new AboutWindow();
            checkWindow = new CheckWindow();
            firmWareWindow = new FirmWareWindow();
            informationWindow = new InformationWindow();
            languageWindow = new LanguageWindow();
            logoUpgradeWindow = new LogoUpgradeWindow();
            softWindow = new SoftWindow();
            shortcutArrayWindow = new ShortcutArrayWindow();
            imageProcessWindow = new ImageProcessWindow();
            DpsWindow = new WindowDPS.MainWindowDPS();
            StartupWindow = new WindowDPS.StartWindow();
            portInfoWindow = new PortInfoWindow();
            wifiNetworkWindow = new WifiNetWorkWindow();
            OnlineButtonIsChecked = true;
            isSeniorMode = false;
            isMoreMode = false;
            isProcessCheckPending = false;
            processIdText = "100";
            isFirmDialogShown = false;
            isLogoDialogShown = false;
            IsShowingDps = false;
            isAwaitingReply = false;
            lastSelectedIndex = -1;
            QuickStoreValue = new List<string>();
            maxMinuteTextLength = 0;
            isMaximized = false;
            IsAddressVerify = true;
            RecoveryMemoryIsChecked = false;
            timerStatus = 0;
            useCommaSeparator = false;
            testData = new List<TestDataModel>();
            excelDataModels = new List<ExcelDataModel>();
            targetProcess = new System.Diagnostics.Process();
            DataDirectory = AppDomain.CurrentDomain.BaseDirectory;
            latestFirmVersion = new LatestFirmVersionModel();
            latestSoftVersion = new LatestFirmVersionModel();
            // The parameter-file and upgrade buffers are both fixed at 262144 bytes (256 KiB).
            // Data longer than that does not fit.
            parameterFileBytes = new byte[262144];
            parameterFileLength = 0;
            parameterFileOffset = 0;
            parameterTransferActive = false;
            isFirmwareDownloaded = false;
            upgradeOffset = 0;
            upgradeBytes = new byte[262144];
            upgradeLength = 0;
            CommandState = 0;
            // Decimal places per quantity, used with SignificantDigits (4) by ResetDisplayText to
            // place the separator: voltage with 2 decimals becomes "00" + separator + "00", and
            // current with 3 becomes "0" + separator + "000".
            currentDecimal = 3;
            voltageDecimal = 2;
            powerDecimal = 2;
            // The "0"-suffixed maxima (6.1 for current, 60 for voltage) are the ones
            // ResetDisplayText passes for the limit labels; the unsuffixed pair starts lower, at 5
            // and 10.
            maxCurrentValue0 = 6.1;
            maxVoltageValue0 = 60;
            maxTextVoltageValue = 60;
            minCurrentValue0 = 0;
            minVoltageValue0 = 0;
            maxCurrentValue = 5;
            maxVoltageValue = 10;
            minCurrentValue = 0;
            minVoltageValue = 0;
            IOUT_Range = 1;
            IOUT_Range_Group = 1;
            currentDecimalGroup = 3;
            SignificantDigits = 4;
            voltageSetPending = false;
            currentSetPending = false;
            voltageInputLocked = false;
            currentInputLocked = false;
            voltageCompensation = 0;
            VoltagePointCollection = new PointCollection();
            CurrentPointCollection = new PointCollection();
            sampleIndex = 1;
            // Starts as the Chinese resource name, which is also the one value for which
            // DetectCultureAndLanguage does not call ChangeLanguage.
            languageCode = "zh-CN.xaml";
            cultureName = "";
            DecimalSeparator = "1000000";
            isNewRun = true;
            remainingCycles = 1;
            primaryStepCount = 0;
            primaryTestMode = -1;
            // The host name is read once here; OnLoadedSetupTimers resolves it to find the local
            // address shown in the WiFi window.
            hostName = System.Net.Dns.GetHostName();
            IsWifiOver = false;
            isDemoMode = false;
            // The thread object is only constructed here, not started.
            udpSendThread = new System.Threading.Thread(SendIpUdpData);
            socketList = new List<System.Net.Sockets.Socket>();
            isWifiLocked = false;
            isSerialConnected = false;
            isOutputOn = false;
            // One SerialPort object is created up front; OnSerialConnectClick sets
            // SelectedPortName just before it calls OpenSerialPort.
            ComPort = new SerialPort();
            SelectedPortName = "";
            DeviceAddress = int.Parse("1");
            productList = new List<ProductModel>();
            selectedProduct = new ProductModel();
            IsDeviceOpened = false;
            headArray = new byte[13];
            frameLength = 0;
            currentStep = 0;
            isPollRunning = true;
            IsDpsOpened = false;
            savedTop = 0;
            savedLeft = 0;
            scanTargetValue = 0;
            scanStartValue = 0;
            activeScanKind = -1;
            scanStepIndex = 0;
            scanDelaySeconds = 0;
            // Timers are created here with no interval or handler. OnLoadedSetupTimers sets both
            // for every timer except refreshTimer, and none of them is started in that setup.
            refreshTimer = new DispatcherTimer();
            responseTimer = new DispatcherTimer();
            pollTimer = new DispatcherTimer();
            messageTimer = new DispatcherTimer();
            countdownTimer = new DispatcherTimer();
            reconnectTimer = new DispatcherTimer();
            countdownSeconds = 60;
            modeSwitchCount = 0;
            IsMultiPortRunning = false;
            IsConnected = true;
            isPollingActive = false;
            altReceiveBuffer = new byte[1];
            multiplePortCount = 0;
            receiveBuffer = new byte[1];
            receivedLength = 0;
            addressIndex = -1;
            SetAddressList = new List<int>();
            highlightBorder = new System.Windows.Controls.Border();
            PendingCommand = new byte[64];
            pollIndex = 0;
            ModelConfig = "";
            readRequestTemplate = new byte[] { 0x00, 0x03, 0x00, 0x01, 0x00, 0x12, 0x00, 0x00 };
            onlinePorts = new List<int>();
            foundCount = 0;
            IsPollingEnabled = true;
            isMultiBusy = true;
            PortModels = new List<MultiplePortModel>();
            SlaveAddresses = new List<int>();
            productCategories = new List<MultiProductCategory>();
            QuickDataItems = new List<MultiQuickData>();
            onlineTimer = new DispatcherTimer();
            commandTimer = new DispatcherTimer();
            multiPollTimer = new DispatcherTimer();
            retryTimer = new DispatcherTimer();
            IndicatorLabels = new List<Label>();
            LampLabels = new List<Label>();
            CheckBoxes = new List<CheckBox>();
            RemarkBoxes = new List<System.Windows.Controls.TextBox>();
            PreviousRow = -1;
            AutoScrollEnabled = true;
            udpBuffer = new byte[11];
            // Port 18266 on any local IPv4 interface; the socket below is created unbound and is
            // only bound in OnLoadedSetupTimers.
            localEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 18266);
            udpSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
            // InitializeComponent runs last, after every field above has a value, so the named
            // XAML controls exist only from here on; the Loaded and location handlers use both the
            // fields and the controls.
            InitializeComponent();
        }

        /// <summary>
        /// 加载完成事件
        /// </summary>
        private void OnLoadedSetupTimers(object sender, System.Windows.RoutedEventArgs e)
        {
            // Any exception other than a failed socket bind ends the remaining setup at that step
            // with no message, so the timers or handlers after it stay unset.
            try
            {
                IoutRangeButton.Visibility = Visibility.Hidden;
                OutCurrentZero12AGrid.Visibility = Visibility.Hidden;
                OutCurrentZero12ACanvas.Visibility = Visibility.Hidden;
                OutCurrentScale12AGrid.Visibility = Visibility.Hidden;
                OutCurrentScale12ACanvas.Visibility = Visibility.Hidden;
                FillPortLists();
                // The timers only get their intervals and Tick handlers here; nothing in this
                // method starts them.
                responseTimer.Interval = TimeSpan.FromSeconds(1);

                responseTimer.Tick += OnResponseTick;
                pollTimer.Interval = new TimeSpan(0, 0, 0, 1);
                pollTimer.Tick += OnPollTick;
                messageTimer.Interval = new TimeSpan(0, 0, 0, 1);
                messageTimer.Tick += OnMessageTick;
                countdownTimer.Interval = new TimeSpan(0, 0, 0, 1);
                countdownTimer.Tick += OnCountdownTick;
                // The reconnect timer ticks every 3 seconds. The command and online timers tick
                // every 300 ms. The rest tick every second.
                reconnectTimer.Interval = new TimeSpan(0, 0, 0, 3);
                reconnectTimer.Tick += OnReconnectTick;
                commandTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                commandTimer.Tick += OnCommandTick;
                onlineTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                onlineTimer.Tick += OnOnlineTick;
                multiPollTimer.Interval = new TimeSpan(0, 0, 0, 1);
                multiPollTimer.Tick += OnMultiPollTick;
                retryTimer.Interval = new TimeSpan(0, 0, 0, 1);
                retryTimer.Tick += OnRetryTick;
                // Binds the UDP socket to every local interface on port 18266. If another process
                // holds the port, Bind throws; the user is told, and the address lookup and slider
                // handlers below still run.
                try
                {
                    udpSocket.Bind(localEndPoint);
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    OpenADialogBox(StringResources.StringLookup.ReturnString(1136), ex.Message);
                }
                // The last entry of the host's address list is taken as the local IP. An empty
                // list makes the index -1, which throws into the outer catch and skips the slider
                // handlers.
                ipHostEntry = System.Net.Dns.GetHostByName(hostName);
                System.Net.IPAddress[] ipAddress = ipHostEntry.AddressList;
                localIp = ipAddress[ipAddress.Length - 1].ToString();
                wifiNetworkWindow.LocalIpText.Text = localIp;
                // Passing true as handledEventsToo makes the handler run even after the slider's
                // own parts have marked the mouse event handled, which would otherwise keep a
                // normal handler from firing.
                BrightSlider.AddHandler(MouseLeftButtonUpEvent,
                    new System.Windows.Input.MouseButtonEventHandler(BrightSlider_Change), true);
                // The horizontal and vertical sliders share the same pair of mouse-down and
                // mouse-up handlers.
                HorizontalSlider.AddHandler(MouseLeftButtonUpEvent,
                    new System.Windows.Input.MouseButtonEventHandler(OnSliderMouseUp), true);
                HorizontalSlider.AddHandler(MouseLeftButtonDownEvent,
                    new System.Windows.Input.MouseButtonEventHandler(OnSliderMouseDown), true);
                VerticalSlider.AddHandler(MouseLeftButtonUpEvent,
                    new System.Windows.Input.MouseButtonEventHandler(OnSliderMouseUp), true);
                VerticalSlider.AddHandler(MouseLeftButtonDownEvent,
                    new System.Windows.Input.MouseButtonEventHandler(OnSliderMouseDown), true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 窗口位置变化时触发的事件
        /// </summary>
        private void OnWindowLocationChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The position is saved first so it is recorded even when a later call throws and
                // the catch ends the handler.
                savedTop = Top;
                savedLeft = Left;
                SubscribeWindowEvents();
                DetectCultureAndLanguage();
                // When ShowStartupWindow returns true, this pass ends without refreshing the
                // tables.
                if (ShowStartupWindow())
                {
                    return;
                }

                RefreshProductTables();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 刷新产品和测试数据表
        /// </summary>
        private void RefreshProductTables()
        {
            ShowMessage("");
            ShowMessage(this.FindResource("C_Header_Language").ToString());

            // Both lists are rebuilt, the grid is rebound to the new test list, Items.Refresh
            // redraws it, and the first row is selected.
            productList = BuildProductModels();
            testData = LoadTestData();
            TestDataGrid.ItemsSource = testData;
            TestDataGrid.Items.Refresh();
             TestDataGrid.SelectedIndex = 0;

            // IsShowingDps acts as a one-shot skip. When it is set, this pass skips the software
            // version check and clears the flag, so the next refresh checks again.
            if (IsShowingDps == false)
            {
                CheckSoftwareVersion();
            }
            else
            {
                IsShowingDps = false;
            }
        }

        /// <summary>
        /// 获得当前的系统的语言，并根据语言选择设置下次打开要使用的语言包
        /// </summary>
        private void DetectCultureAndLanguage()
        {
            // The language is chosen only while IsShowingDps is false; the number-format part
            // below runs either way.
            if (IsShowingDps == false)
            {
                #region 获得选择的语言并保存到文件中

                cultureName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                // Order matters. Exact "zh-CN" is tested first, so any other Chinese culture such
                // as "zh-TW" reaches the English branch through Contains("zh"). Contains matches
                // anywhere in the name, so "fr-CA" picks French and "de-AT" German, while a name
                // like "ja-JP" falls to the last branch and gets English.
                if (cultureName == "zh-CN")
                {
                    // "中文（中国）"
                    useCommaSeparator = false;
                    languageCode = "zh-CN.xaml";
                    //修改语言界面的复选框的状态
                    languageWindow.Chinese.IsChecked = true;
                }
                else if (cultureName == "en-US" || cultureName.Contains("zh"))
                {
                    useCommaSeparator = true;
                    languageCode = "en.xaml";
                    languageWindow.English.IsChecked = true;
                }
                else if (cultureName == "fr-FR" || cultureName.Contains("fr"))
                {
                    useCommaSeparator = false;
                    languageCode = "fr.xaml";
                    languageWindow.French.IsChecked = true;
                }
                else if (cultureName == "de-DE" || cultureName.Contains("de"))
                {
                    useCommaSeparator = false;
                    languageCode = "de.xaml";
                    languageWindow.German.IsChecked = true;
                }
                else
                {
                    useCommaSeparator = false;
                    languageCode = "en.xaml";
                    languageWindow.English.IsChecked = true;
                }


                // ChangeLanguage is called for every choice except the Chinese file.
                if (languageCode != null && languageCode != "zh-CN.xaml")
                {
                    #region 设置语言类型
                    ChangeLanguage(languageCode);
                    #endregion
                }

                #endregion
            }

            #region 第一次默认显示的电压电流值

            // 2.456 is formatted with the current thread culture and checked for a comma. "2,456"
            // under de-DE or fr-FR takes the comma path, and "2.456" under en-US takes the other.
            // The result replaces whatever useCommaSeparator the language branches set.
            string s = 2.456.ToString();
            if (s.Contains(","))
            {
                useCommaSeparator = true;
            }
            else
            {
                useCommaSeparator = false;
            }

            if (useCommaSeparator == true)
            {
                DecimalSeparator = ",";
                ApplyDecimalComma();
            }
            else
            {
                RedrawMeters(0, 10, 0, 5);
            }

            #endregion
        }

        /// <summary>
        /// 重置界面显示的数值
        /// </summary>
        private void ResetDisplayText()
        {
            try
            {
                RedrawMeters(0, 10, 0, 5);
                // zeroText is SignificantDigits zeros ("0000" for 4). Each field inserts the
                // separator SignificantDigits minus its decimals characters in, so with ","
                // voltage (2) reads "00,00", current (3) "0,000" and power (2) "00,00". Decimals
                // above SignificantDigits give a negative index; Insert then throws into the
                // catch, and the later fields keep their old text.
                string zeroText = 0.ToString().PadLeft(SignificantDigits, '0');
                CurrentMaxText.Text = GetJudgeValue("Size64电流：0-", maxCurrentValue0, minCurrentValue, currentDecimal, SignificantDigits);
                VoltageMaxText.Text = GetJudgeValue("电压：0-", maxVoltageValue0, minVoltageValue, voltageDecimal, SignificantDigits);
                VoltageSetText.Text = zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                CurrentSetText.Text = zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);
                // The battery fields use a fixed one-decimal zero that does not depend on
                // SignificantDigits.
                BatteryVoltageText.Text = "0" + DecimalSeparator + "0";
                BatteryWhText.Text = BatteryAhText.Text = "0" + DecimalSeparator + "0";
                inVoltage.Text = outVoltage.Text = zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                outCurrent.Text = zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);
                outPower.Text = zeroText.Insert(SignificantDigits - powerDecimal, DecimalSeparator);
                VScanStartVoltageText.Text = VScanStopVoltageText.Text =
                    zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                VScanProgressVoltageText.Text = CScanOutVoltageText.Text =
                    zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                VScanOutCurrentText.Text = CScanStartCurrentText.Text =
                    zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);
                CScanStopCurrentText.Text = CScanProgressCurrentText.Text =
                    zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);
                shortcutArrayWindow.u_setText.Text = shortcutArrayWindow.s_ovpText.Text =
                    zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                shortcutArrayWindow.i_setText.Text = shortcutArrayWindow.s_ocpText.Text =
                    zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);
                shortcutArrayWindow.UsetDataTextW.Text = shortcutArrayWindow.SovpDataTextW.Text = zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                shortcutArrayWindow.IsetDataTextW.Text = shortcutArrayWindow.SocpDataTextW.Text = zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);
                MultipleSetVoltageText.Text = zeroText.Insert(SignificantDigits - voltageDecimal, DecimalSeparator);
                MultipleSetCurrentText.Text = zeroText.Insert(SignificantDigits - currentDecimal, DecimalSeparator);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// USB连接模式
        /// </summary>
        private void OnSerialConnectClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same button toggles behaviour. Before a connection it starts the serial
                // connect; once isSerialConnected is set, it closes the loop instead.
                if (!isSerialConnected)
                {
                    // Choosing USB disables the WiFi selector and clears IsWifiOver, which sends
                    // UpdateOnlineState into its serial branch.
                    USBSelect.IsEnabled = true;
                    WifiSelect.IsEnabled = false;
                    IsWifiOver = false;
                    // int.Parse throws on a blank or non-numeric address. The catch then tells the
                    // user and leaves the port name and device state untouched; nothing is sent.
                    DeviceAddress = int.Parse(SlaveAddress.Text);
                    SelectedPortName = portNamesCombobox.Text;
                    OpenSerialPort();
                    // IsAddressVerify and the one-second response interval are set before
                    // SendPortData, so both are in place when the first command goes out.
                    IsAddressVerify = true;
                    byte[] newdata = BuildCommand("");
                    responseTimer.Interval = TimeSpan.FromSeconds(1);
                    SendPortData(newdata, true, false);
                }
                else
                {
                    CloseConnection();
                }
            }
            catch (FormatException ex)
            {
                // Only a FormatException reaches the user. An address too large for int throws
                // OverflowException, and the next catch drops it silently.
                OpenADialogBox(StringResources.StringLookup.ReturnString(1136), ex.Message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 切换到连接状态，界面转换成非编辑模式
        /// </summary>
        private void UpdateOnlineState()
        {
            try
            {
                if (!IsWifiOver)
                {
                    // Setting isSerialConnected makes the next click of the serial button close
                    // the connection instead of opening one. The WiFi branch leaves this flag
                    // alone.
                    isSerialConnected = true;
                    AllCanvas.IsEnabled = false;
                    portNamesCombobox.IsEnabled = false;
                    baudRateCombobox.IsEnabled = false;
                    SlaveAddress.IsEnabled = false;
                    SlaveAddressAdd.IsEnabled = false;
                    SlaveAddressReduce.IsEnabled = false;
                    OnlineBorder.Background = ChangeSignalLamp("1");
                    OnlineButton.Content = this.FindResource("C_Uart_Back").ToString();
                    // The address text is rewritten through GetJudgeValue with 255, 1, 0 and 3, in
                    // the same argument positions ResetDisplayText uses for the limit labels.
                    SlaveAddress.Text = GetJudgeValue(SlaveAddress.Text, 255, 1, 0, 3);
                    ApplyBaudRate(baudRateCombobox.Text);
                }
                else
                {
                    // In the WiFi branch the name and password boxes become read-only rather than
                    // disabled, so their text stays visible and selectable. The lamp and button
                    // text switch as in the serial branch.
                    AllCanvas.IsEnabled = false;
                    wifiNetworkWindow.WifiNameText.IsReadOnly = true;
                    wifiNetworkWindow.WifiPasswordText.IsReadOnly = true;
                    WifiwifiConnectButton.IsEnabled = false;
                    WifiSlaveAddress.IsEnabled = false;
                    WifiSlaveAddressAdd.IsEnabled = false;
                    WifiSlaveAddressReduce.IsEnabled = false;
                    WifiConnectBorder.Background = ChangeSignalLamp("1");
                    WifiConnectButton.Content = this.FindResource("C_Wifi_Back").ToString();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
