/*
 * Builds the main window's startup state and handles the first connection step. The constructor
 * creates each child window and sets default values for serial, Wi-Fi/UDP, parameter and upgrade
 * transfers, scanning and multi-port polling, and calls InitializeComponent last. The Loaded
 * handler configures the timers, binds the UDP socket and attaches the slider handlers.
 * ContentRendered then applies the culture's language and number format, and refreshes the test
 * grid unless the startup window is shown. The USB button opens the serial port and sends a first
 * command, and UpdateConnectionState locks the controls of whichever transport is in use. Each
 * handler catches every exception, so a failure partway through silently skips the steps after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Win32;
using BravoNia.Model;
using BravoNia.Window;
using BravoNia.WindowDPS;
using BravoNia.WindowRK;

namespace BravoNia.Window
{
	public partial class MainWindow : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// Every field is assigned before InitializeComponent runs, and the named XAML controls
		/// exist only after that call, so no control may be touched earlier in this constructor.
		/// </summary>
		public MainWindow()
		{
			this.aboutWindow = new AboutWindow();
			this.checkWindow = new CheckWindow();
			this.firmWareWindow = new FirmWareWindow();
			this.informationWindow = new InformationWindow();
			this.languageWindow = new LanguageWindow();
			this.logoUpgradeWindow = new LogoUpgradeWindow();
			this.softWindow = new SoftWindow();
			this.shortcutArrayWindow = new ShortcutArrayWindow();
			this.imageProcessWindow = new ImageProcessWindow();
			this.mainWindowDps = new global::BravoNia.WindowDPS.MainWindowDPS();
			this.rkWindow = new global::BravoNia.WindowRK.RKWindow();
			this.startWindow = new global::BravoNia.WindowDPS.StartWindow();
			this.portInfoWindow = new PortInfoWindow();
			this.wifiNetworkWindow = new WifiNetWorkWindow();
			this.isFirstShow = true;
			this.isSeniorMode = false;
			this.isMoreMode = false;
			this.isProcessCheckPending = false;
			this.processIdText = StringResources.StringTable.GetString(1306);
			this.isFirmDialogShown = false;
			this.isLogoDialogShown = false;
			this.isChildWindowActive = false;
			this.isAwaitingReply = false;
			// -1 is the starting value here and for selectedRowIndex, HighlightedRow,
			// primaryTestMode and pendingMode.
			this.lastSelectedIndex = -1;
			this.textItems = new List<string>();
			this.dataCount = 0;
			this.isMaximized = false;
			this.isFirstConnect = true;
			this.isRecording = false;
			this.timerStatus = 0;
			this.useCommaSeparator = false;
			this.testData = new List<TestDataModel>();
			this.excelRecords = new List<ExcelDataModel>();
			this.targetProcess = new Process();
			this.dataFolder = AppDomain.CurrentDomain.BaseDirectory;
			this.latestFirmVersion = new LatestFirmVersionModel();
			this.latestSoftVersion = new LatestFirmVersionModel();
			// Fixed 262144-byte (256 KiB) buffer, with its length and offset counters starting at
			// zero. The upgrade buffer further down uses the same size.
			this.parameterFileBytes = new byte[262144];
			this.parameterFileLength = 0;
			this.parameterFileOffset = 0;
			this.parameterTransferActive = false;
			this.isFirmwareDownloaded = false;
			this.upgradeOffset = 0;
			this.upgradeBytes = new byte[262144];
			this.upgradeLength = 0;
			this.CommandState = 0;
			// With displayDigits 4, three current decimals leave one integer digit ("0.000"), and
			// two voltage or power decimals leave two ("00.00").
			this.currentDecimal = 3;
			this.voltageDecimal = 2;
			this.powerDecimal = 2;
			// The "0" limits (6.1 A, 60 V) are the upper bounds that ResetDisplayValues passes for
			// the maximum texts. The plain limits (5 A, 10 V) match the meter range drawn by
			// RedrawMeters(0, 10, 0, 5).
			this.maxCurrentValue0 = 6.1;
			this.maxVoltageValue0 = 60.0;
			this.maxTextVoltageValue = 60.0;
			this.minCurrentValue0 = 0.0;
			this.minVoltageValue0 = 0.0;
			this.maxCurrentValue = 5.0;
			this.maxVoltageValue = 10.0;
			this.minCurrentValue = 0.0;
			this.minVoltageValue = 0.0;
			this.IOUT_Range = 1;
			this.IOUT_Range_Group = 1;
			this.currentDecimalGroup = 3;
			// displayDigits serves as the digit width of the zero-filled display strings, so every
			// decimal count must stay at or below it.
			this.displayDigits = 4;
			this.voltageSetPending = false;
			this.currentSetPending = false;
			this.voltageInputLocked = false;
			this.currentInputLocked = false;
			this.chartPointCount = 0;
			this.voltagePoints = new PointCollection();
			this.currentPoints = new PointCollection();
			this.sampleIndex = 1;
			this.languageCode = StringResources.StringTable.GetString(882);
			this.cultureName = "";
			this.decimalSeparator = StringResources.StringTable.GetString(1314);
			this.isNewRun = true;
			this.remainingCycles = 1;
			this.primaryStepCount = 0;
			this.primaryTestMode = -1;
			this.hostName = Dns.GetHostName();
			this.useWifi = false;
			this.isWifiConnected = false;
			// The thread is only constructed here. SendIpUdpData runs only after something calls
			// Start.
			this.udpSendThread = new Thread(new ThreadStart(this.SendIpUdpData));
			this.clientSockets = new List<Socket>();
			this.isWifiLocked = false;
			this.isSerialConnected = false;
			this.isOutputOn = false;
			this.serialPort = new SerialPort();
			this.SelectedPortName = "";
			// Starting slave address. OnUsbConnectClick replaces it with the value typed in the
			// SlaveAddress box.
			this.slaveAddress = int.Parse(StringResources.StringTable.GetString(1320));
			this.productList = new List<ProductModel>();
			this.selectedProduct = new ProductModel();
			this.isSerialClosing = false;
			this.commandFrame = new byte[13];
			this.frameLength = 0;
			this.currentStep = 0;
			this.isPollRunning = true;
			this.hasModelLoaded = false;
			this.isTracking = false;
			this.savedTop = 0.0;
			this.savedLeft = 0.0;
			this.scanStep = 0.0;
			this.scanValue = 0.0;
			this.pendingMode = -1;
			this.secondaryStepCount = 0;
			this.secondaryStepLimit = 0;
			this.refreshTimer = new DispatcherTimer();
			this.responseTimer = new DispatcherTimer();
			this.pollTimer = new DispatcherTimer();
			this.messageTimer = new DispatcherTimer();
			this.countdownTimer = new DispatcherTimer();
			this.reconnectTimer = new DispatcherTimer();
			this.countdownSeconds = 60;
			this.modeSwitchCount = 0;
			this.IsPolling = false;
			this.isPortReady = true;
			this.isPollingActive = false;
			this.altReceiveBuffer = new byte[1];
			this.multiplePortCount = 0;
			this.receiveBuffer = new byte[1];
			this.receivedLength = 0;
			this.selectedRowIndex = -1;
			this.PendingSetAddresses = new List<int>();
			this.highlightBorder = new Border();
			this.PendingFrame = new byte[64];
			this.pollIndex = 0;
			this.CurrentModelName = "";
			this.readRequestTemplate = new byte[] { 0, 3, 0, 1, 0, 18, 0, 0 };
			this.onlinePorts = new List<int>();
			this.foundCount = 0;
			this.IsMultiPortStarted = true;
			this.isMultiBusy = true;
			this.multiplePorts = new List<MultiplePortModel>();
			this.pendingPorts = new List<int>();
			this.productCategories = new List<MultiProductCategory>();
			this.quickDataItems = new List<MultiQuickData>();
			this.onlineTimer = new DispatcherTimer();
			this.commandTimer = new DispatcherTimer();
			this.multiPollTimer = new DispatcherTimer();
			this.retryTimer = new DispatcherTimer();
			this.SlaveLabels = new List<Label>();
			this.LampLabels = new List<Label>();
			this.RowCheckBoxes = new List<CheckBox>();
			this.RowTextBoxes = new List<TextBox>();
			this.HighlightedRow = -1;
			this.AutoScrollEnabled = true;
			this.udpBuffer = new byte[11];
			// Covers every local IPv4 interface on UDP port 18266. The socket is created here but
			// bound only in OnWindowLoaded.
			this.localEndPoint = new IPEndPoint(IPAddress.Any, 18266);
			this.udpSocket = new Socket(AddressFamily.InterNetwork, global::System.Net.Sockets.SocketType.Dgram, ProtocolType.Udp);
			this.InitializeComponent();
		}

		/// <summary>
		/// The whole body shares one try, so an exception in FillPortLists or the timer wiring also
		/// skips the socket bind, the IP lookup and the slider handlers. The timers only get
		/// intervals and Tick handlers here and none is started.
		/// </summary>
		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// The range button and the 12 A zero and scale elements start hidden.
				this.IoutRangeButton.Visibility = Visibility.Hidden;
				this.OutCurrentZero12AGrid.Visibility = Visibility.Hidden;
				this.OutCurrentZero12ACanvas.Visibility = Visibility.Hidden;
				this.OutCurrentScale12AGrid.Visibility = Visibility.Hidden;
				this.OutCurrentScale12ACanvas.Visibility = Visibility.Hidden;
				this.FillPortLists();
				this.responseTimer.Interval = TimeSpan.FromSeconds(1);
				this.responseTimer.Tick += this.OnResponseTick;
				this.pollTimer.Interval = new TimeSpan(0, 0, 0, 1);
				this.pollTimer.Tick += this.OnPollTick;
				this.messageTimer.Interval = new TimeSpan(0, 0, 0, 1);
				this.messageTimer.Tick += this.OnMessageTick;
				this.countdownTimer.Interval = new TimeSpan(0, 0, 0, 1);
				this.countdownTimer.Tick += this.OnCountdownTick;
				this.reconnectTimer.Interval = new TimeSpan(0, 0, 0, 3);
				this.reconnectTimer.Tick += this.OnReconnectTick;
				// The command and online timers tick every 300 ms. Most of the others tick every
				// second, and the reconnect timer ticks every 3 seconds.
				this.commandTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
				this.commandTimer.Tick += this.OnCommandTick;
				this.onlineTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
				this.onlineTimer.Tick += this.OnOnlineTick;
				this.multiPollTimer.Interval = new TimeSpan(0, 0, 0, 1);
				this.multiPollTimer.Tick += this.OnMultiPollTick;
				this.retryTimer.Interval = new TimeSpan(0, 0, 0, 1);
				this.retryTimer.Tick += this.OnRetryTick;
				// If Bind throws (for example, port 18266 is already taken), the user is told and
				// the local IP lookup and slider handlers below still run.
				try
				{
					this.udpSocket.Bind(this.localEndPoint);
				}
				catch (SocketException ex)
				{
					this.ShowMessage(MainWindow._MessageBoxWarningTitle, ex.Message);
				}
				// The last entry of the host's address list is taken as the local IP. If the list
				// is empty, indexing throws and the outer catch skips the slider handlers below.
				this.hostEntry = Dns.GetHostByName(this.hostName);
				IPAddress ipaddress = this.hostEntry.AddressList[this.hostEntry.AddressList.Length - 1];
				MainWindow.localIpAddress = ipaddress.ToString();
				this.wifiNetworkWindow.LocalIpText.Text = MainWindow.localIpAddress;
				// Passing true makes the handler run even when the slider has already marked the
				// mouse event as handled, so releasing a drag still reaches these methods.
				this.BrightSlider.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.BrightSlider_Change), true);
				this.HorizontalSlider.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnSliderMouseUp), true);
				this.HorizontalSlider.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnSliderMouseDown), true);
				this.VerticalSlider.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnSliderMouseUp), true);
				this.VerticalSlider.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnSliderMouseDown), true);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The window position is saved before anything else, so the values recorded are the ones
		/// first rendered.
		/// </summary>
		private void OnWindowContentRendered(object sender, EventArgs e)
		{
			try
			{
				this.savedTop = base.Top;
				this.savedLeft = base.Left;
				this.SubscribeWindowEvents();
				this.ApplyCultureLanguage();
				// The grid is refreshed here only when ShowStartupWindow returns false.
				if (!this.ShowStartupWindow())
				{
					this.RefreshTestDataGrid();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Loads the product models and test data, binds the data to TestDataGrid and selects the
		/// first row. The software update check runs only when isChildWindowActive is false. When
		/// the flag is set, the check is skipped and the flag is cleared, so it suppresses a single
		/// check.
		/// </summary>
		private void RefreshTestDataGrid()
		{
			// An empty line is appended before the resource text.
			this.AppendPatternText("");
			this.AppendPatternText(base.FindResource(StringResources.StringTable.GetString(1328)).ToString());
			this.productList = this.GetProductModels();
			this.testData = this.LoadTestData();
			this.TestDataGrid.ItemsSource = this.testData;
			this.TestDataGrid.Items.Refresh();
			this.TestDataGrid.SelectedIndex = 0;
			if (!this.isChildWindowActive)
			{
				this.CheckSoftwareUpdate();
				return;
			}
			this.isChildWindowActive = false;
		}

		/// <summary>
		/// The language is chosen only when no child window is active. The current thread's culture
		/// name is compared to string-table values, by exact match or by substring, and the last
		/// branch falls back to the same code as the second. ChangeLanguage runs only when the
		/// result differs from the code the constructor set as default.
		/// </summary>
		private void ApplyCultureLanguage()
		{
			if (!this.isChildWindowActive)
			{
				this.cultureName = Thread.CurrentThread.CurrentCulture.Name;
				if (this.cultureName == StringResources.StringTable.GetString(1354))
				{
					this.useCommaSeparator = false;
					this.languageCode = StringResources.StringTable.GetString(882);
					this.languageWindow.Chinese.IsChecked = true;
				}
				else if (this.cultureName == StringResources.StringTable.GetString(1368) || this.cultureName.Contains(StringResources.StringTable.GetString(1376)))
				{
					this.useCommaSeparator = true;
					this.languageCode = StringResources.StringTable.GetString(864);
					this.languageWindow.English.IsChecked = true;
				}
				else if (this.cultureName == StringResources.StringTable.GetString(1386) || this.cultureName.Contains(StringResources.StringTable.GetString(1394)))
				{
					this.useCommaSeparator = false;
					this.languageCode = StringResources.StringTable.GetString(900);
					this.languageWindow.French.IsChecked = true;
				}
				else if (this.cultureName == StringResources.StringTable.GetString(1404) || this.cultureName.Contains(StringResources.StringTable.GetString(1412)))
				{
					this.useCommaSeparator = false;
					this.languageCode = StringResources.StringTable.GetString(916);
					this.languageWindow.German.IsChecked = true;
				}
				else
				{
					this.useCommaSeparator = false;
					this.languageCode = StringResources.StringTable.GetString(864);
					this.languageWindow.English.IsChecked = true;
				}
				if (this.languageCode != StringResources.StringTable.GetString(882))
				{
					this.ChangeLanguage(this.languageCode);
				}
			}
			// The separator flag chosen per culture above is always overwritten here. It becomes
			// true only if formatting 2.456 with the current culture produces the separator
			// string.
			if (2.456.ToString().Contains(StringResources.StringTable.GetString(1422)))
			{
				this.useCommaSeparator = true;
			}
			else
			{
				this.useCommaSeparator = false;
			}
			// The comma path returns without calling RedrawMeters, so ResetDisplayValues alone
			// must bring the meters up to date.
			if (this.useCommaSeparator)
			{
				// The decimal separator is replaced only on this path. Otherwise it keeps the
				// value set in the constructor.
				this.decimalSeparator = StringResources.StringTable.GetString(1422);
				this.ResetDisplayValues();
				return;
			}
			// The non-comma path only redraws the meters (voltage 0 to 10, current 0 to 5) and
			// leaves the text fields as they are.
			this.RedrawMeters(0.0, 10.0, 0.0, 5.0);
		}

		/// <summary>
		/// Redraws the meters, then writes zeroed values into the main window, the scan panels, the
		/// multiple-set fields and the shortcutArrayWindow fields, all using the current decimal
		/// separator.
		/// </summary>
		private void ResetDisplayValues()
		{
			try
			{
				this.RedrawMeters(0.0, 10.0, 0.0, 5.0);
				// With displayDigits 4 this gives "0000". Inserting decimalSeparator at displayDigits minus the
				// decimal count gives "00" + decimalSeparator + "00" for 2 decimals and "0" + decimalSeparator
				// + "000" for 3. A decimal count above displayDigits makes Insert throw, and the catch
				// then leaves every later field unset.
				string text = 0.ToString().PadLeft(this.displayDigits, '0');
				// The maximum texts get the "0" upper limits and the plain lower limits, with
				// their decimal counts and displayDigits as width.
				this.CurrentMaxText.Text = this.GetJudgeValue(StringResources.StringTable.GetString(1428), this.maxCurrentValue0, this.minCurrentValue, this.currentDecimal, this.displayDigits);
				this.VoltageMaxText.Text = this.GetJudgeValue(StringResources.StringTable.GetString(1434), this.maxVoltageValue0, this.minVoltageValue, this.voltageDecimal, this.displayDigits);
				this.VoltageSetText.Text = text.Insert(this.displayDigits - this.voltageDecimal, this.decimalSeparator);
				this.CurrentSetText.Text = text.Insert(this.displayDigits - this.currentDecimal, this.decimalSeparator);
				// The battery texts are two string-table pieces joined by the decimal separator,
				// so they follow the current culture too.
				this.BatteryVoltageText.Text = StringResources.StringTable.GetString(1442) + this.decimalSeparator + StringResources.StringTable.GetString(1442);
				this.BatteryAhText.Text = (this.BatteryWhText.Text = StringResources.StringTable.GetString(1450) + this.decimalSeparator + StringResources.StringTable.GetString(1450));
				// A chained assignment gives both fields the same zeroed string. The paired
				// assignments below work the same way.
				this.inVoltage.Text = (this.outVoltage.Text = text.Insert(this.displayDigits - this.voltageDecimal, this.decimalSeparator));
				this.outCurrent.Text = text.Insert(this.displayDigits - this.currentDecimal, this.decimalSeparator);
				this.outPower.Text = text.Insert(this.displayDigits - this.powerDecimal, this.decimalSeparator);
				this.VScanStartVoltageText.Text = (this.VScanStopVoltageText.Text = text.Insert(this.displayDigits - this.voltageDecimal, this.decimalSeparator));
				this.VScanProgressVoltageText.Text = (this.CScanOutVoltageText.Text = text.Insert(this.displayDigits - this.voltageDecimal, this.decimalSeparator));
				this.VScanOutCurrentText.Text = (this.CScanStartCurrentText.Text = text.Insert(this.displayDigits - this.currentDecimal, this.decimalSeparator));
				this.CScanStopCurrentText.Text = (this.CScanProgressCurrentText.Text = text.Insert(this.displayDigits - this.currentDecimal, this.decimalSeparator));
				this.shortcutArrayWindow.u_setText.Text = (this.shortcutArrayWindow.s_ovpText.Text = text.Insert(this.displayDigits - this.voltageDecimal, this.decimalSeparator));
				this.shortcutArrayWindow.i_setText.Text = (this.shortcutArrayWindow.s_ocpText.Text = text.Insert(this.displayDigits - this.currentDecimal, this.decimalSeparator));
				this.shortcutArrayWindow.UsetDataTextW.Text = (this.shortcutArrayWindow.SovpDataTextW.Text = text.Insert(this.displayDigits - this.voltageDecimal, this.decimalSeparator));
				this.shortcutArrayWindow.IsetDataTextW.Text = (this.shortcutArrayWindow.SocpDataTextW.Text = text.Insert(this.displayDigits - this.currentDecimal, this.decimalSeparator));
				this.MultipleSetVoltageText.Text = text.Insert(this.displayDigits - this.voltageDecimal, this.decimalSeparator);
				this.MultipleSetCurrentText.Text = text.Insert(this.displayDigits - this.currentDecimal, this.decimalSeparator);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Acts as a toggle. When serial is not connected it reads the slave address and port name,
		/// opens the port and sends the first command, and otherwise it closes the connection.
		/// </summary>
		private void OnUsbConnectClick(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!this.isSerialConnected)
				{
					// The Wi-Fi selector is disabled so the transport stays on USB during this
					// attempt.
					this.USBSelect.IsEnabled = true;
					this.WifiSelect.IsEnabled = false;
					// Clearing useWifi makes UpdateConnectionState take the serial branch for
					// this connection.
					this.useWifi = false;
					// int.Parse throws on empty or non-numeric text. The catch then skips opening
					// the port and sending the first command, and tells the user.
					this.slaveAddress = int.Parse(this.SlaveAddress.Text);
					this.SelectedPortName = this.portNamesCombobox.Text;
					this.OpenSerialPort();
					// Set again before every attempt, not only at the first connection.
					this.isFirstConnect = true;
					byte[] array = this.BuildCommand(StringResources.StringTable.GetString(1460));
					// The response timer interval goes back to one second before the first command
					// is sent.
					this.responseTimer.Interval = TimeSpan.FromSeconds(1);
					this.SendPortData(array, true, false);
				}
				else
				{
					this.CloseConnection();
				}
			}
			catch (FormatException)
			{
				// Only a FormatException, such as from the slave address parse, shows a message.
				// Every other exception is swallowed.
				this.ShowMessage(MainWindow._MessageBoxWarningTitle, MainWindow._MessageBoxError);
			}
			catch (Exception)
			{
			}
		}

		private void UpdateConnectionState()
		{
			try
			{
				// useWifi picks the transport here: false locks the serial controls, true
				// locks the Wi-Fi controls. Only the serial branch sets isSerialConnected, so the
				// USB button's connect/disconnect toggle reflects serial state only.
				if (!this.useWifi)
				{
					this.isSerialConnected = true;
					this.AllCanvas.IsEnabled = false;
					this.portNamesCombobox.IsEnabled = false;
					this.baudRateCombobox.IsEnabled = false;
					this.SlaveAddress.IsEnabled = false;
					this.SlaveAddressAdd.IsEnabled = false;
					this.SlaveAddressReduce.IsEnabled = false;
					this.OnlineBorder.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1480));
					this.OnlineButton.Content = this.FindResource(StringResources.StringTable.GetString(1502)).ToString();
					// Uses the same argument order as the GetJudgeValue calls in
					// ResetDisplayValues: upper 255, lower 1, no decimals, width 3.
					this.SlaveAddress.Text = this.GetJudgeValue(this.SlaveAddress.Text, 255.0, 1.0, 0, 3);
					// The baud rate combo box is already disabled, so the rate it shows cannot
					// change while the port is being opened.
					this.OpenAtBaudRate(this.baudRateCombobox.Text);
				}
				else
				{
					// isWifiConnected is the Wi-Fi link's counterpart of an open serial port.
					this.isWifiConnected = true;
					this.AllCanvas.IsEnabled = false;
					this.wifiNetworkWindow.WifiNameText.IsReadOnly = true;
					this.wifiNetworkWindow.WifiPasswordText.IsReadOnly = true;
					this.WifiwifiConnectButton.IsEnabled = false;
					this.WifiSlaveAddress.IsEnabled = false;
					this.WifiSlaveAddressAdd.IsEnabled = false;
					this.WifiSlaveAddressReduce.IsEnabled = false;
					this.WifiConnectBorder.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1480));
					this.WifiConnectButton.Content = this.FindResource(StringResources.StringTable.GetString(1516)).ToString();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The child windows are created once in the constructor and reused. Other code such as
		/// ApplyCultureLanguage and ResetDisplayValues writes to their controls even while they are
		/// not shown.
		/// </summary>
		internal AboutWindow aboutWindow;

		internal CheckWindow checkWindow;

		internal FirmWareWindow firmWareWindow;

		internal InformationWindow informationWindow;

		internal LanguageWindow languageWindow;

		internal LogoUpgradeWindow logoUpgradeWindow;

		internal SoftWindow softWindow;

		internal ShortcutArrayWindow shortcutArrayWindow;

		internal ImageProcessWindow imageProcessWindow;

		internal global::BravoNia.WindowDPS.MainWindowDPS mainWindowDps;

		internal global::BravoNia.WindowRK.RKWindow rkWindow;

		internal global::BravoNia.WindowDPS.StartWindow startWindow;

		internal PortInfoWindow portInfoWindow;

		internal WifiNetWorkWindow wifiNetworkWindow;
	}
}
