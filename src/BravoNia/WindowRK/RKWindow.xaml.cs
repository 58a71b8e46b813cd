/*
 * Holds the state of a WPF window that talks to a serial-connected device and sets up its
 * connection lifecycle. The state includes the child windows, mode flags, range limits, transfer
 * buffers and DispatcherTimers. InitTimers sets timer intervals and handlers.
 * OnWindowContentRendered then saves the window position, wires events, detects the culture, scans
 * serial ports and, unless the startup dialogs end the pass, loads the test grid. ToggleOnline
 * either builds and sends a first frame to the chosen port and address, or runs OnlineCloseConfig.
 * GoOnline locks the connection controls before opening the port, and GoOffline unlocks them and
 * resets transfer, scan, run and display state to its starting values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using BravoNia.Window;
using System.Windows.Media;
using BravoNia.Model;
using Label = System.Windows.Controls.Label;
using System.Windows.Input;

// application
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Diagnostics;
using BravoNia.WindowDPS;

namespace BravoNia.WindowRK
{
	/// <summary>
	/// RKWindow.xaml 的交互逻辑
	/// </summary>
	public partial class RKWindow : System.Windows.Window
	{
		/// <summary>
		/// These child windows are created once with this window and reused. GoOffline only hides
		/// them, so their controls keep their objects between sessions.
		/// </summary>
		AboutWindow aboutWindow = new AboutWindow();
		CheckWindow checkWindow = new CheckWindow();
		FirmWareWindowRK firmwareWindow = new FirmWareWindowRK();
		InformationWindow informationWindow = new InformationWindow();
		LanguageWindow languageWindow = new LanguageWindow();
		LogoUpgradeWindowRK logoUpgradeWindow = new LogoUpgradeWindowRK();
		SoftWindow softwareWindow = new SoftWindow();
		ShortcutArrayWindowRK shortcutArrayWindow = new ShortcutArrayWindowRK();
		ImageProcessWindowRK imageProcessWindow = new ImageProcessWindowRK();
		MainWindowDPS dpsWindow = new MainWindowDPS();
		BravoNia.WindowDPS.StartWindow startWindow = new BravoNia.WindowDPS.StartWindow();
		PortInfoWindow portInfoWindow = new PortInfoWindow();
		WifiNetWorkWindow wifiNetWorkWindow = new WifiNetWorkWindow();
		private bool isBasicMode = true;
		private bool isSeniorMode = false;
		private bool isMultiPortView = false;
		private bool isPollingPaused = false;
		private string productNameKey = "";
		private bool isFirmwareWindowShown = false;
		private bool isLogoWindowShown = false;
		private bool isTestDataReady = false;
		private bool isFirmwareChecked = false;
		private int editColumnIndex = -1;

		// 多路异常恢复
		private bool isDeviceLocked = false;
		/// <summary>
		/// ToggleOnline and GoOffline both set this back to true before a new connection attempt.
		/// </summary>
		private bool isPortAutoDetect = true;
		private bool isOutputOn = false;
		private int portIndex = 0;
		private bool isDotDecimal = false;

		//导入导出
		public List<TestDataModel> testDataItems = new List<TestDataModel>();
		public List<ExcelDataModel> excelDataItems = new List<ExcelDataModel>();
		private Process externalProcess = new Process();
		/// <summary>
		/// The application's base directory.
		/// </summary>
		string dataDirectory = AppDomain.CurrentDomain.BaseDirectory;

		LatestFirmVersionModel latestFirmwareInfo = new LatestFirmVersionModel(); //最新固件
		LatestFirmVersionModel latestSoftwareInfo = new LatestFirmVersionModel();
		/// <summary>
		/// The logo and firmware buffers are fixed at 1024 * 256 = 262,144 bytes each. GoOffline
		/// resets the offsets and transferring flags to 0/false but does not touch the lengths.
		/// </summary>
		public byte[] logoBytes = new byte[1024 * 256];
		public int logoLength = 0;
		public int logoOffset = 0;
		public bool isLogoTransferring = false;
		public bool isFirmwareTransferring = false;
		public int firmwareOffset = 0;
		public byte[] firmwareBytes = new byte[1024 * 256];
		public int firmwareLength = 0;

		//过压过流
		public int CommandState = 0;
		//设置面板
		int currentDecimal = 3;//显示数据时压哪位小数
		/// <summary>
		/// With significantDigits of 4, each decimal count sets where the separator is inserted in
		/// a zero display: 4 - 2 = index 2 for voltage and power, 4 - 3 = index 1 for current.
		/// </summary>
		int voltageDecimal = 2;//显示数据时压哪位小数
		int powerDecimal = 2;//显示数据时压哪位小数
		/// <summary>
		/// The maximum values are the ones RefreshJudgeTexts writes into CurrentMaxText and
		/// VoltageMaxText. The narrower set-range values are passed alongside them as lower bounds.
		/// </summary>
		double maxCurrentValue0 = 6.1;  //最大档位电流
		double maxVoltageValue0 = 60;	//最大档位电压
		double maxTextVoltageValue = 60;
		double minCurrentValue0 = 0;  //最小档位电流
		double minVoltageValue0 = 0;	//最小档位电压
		double maxCurrentValue = 5; //设置范围的最大电流
		double maxVoltageValue = 10; //设置范围的最大电压
		double minCurrentValue = 0; //设置范围的最小电流
		double minVoltageValue = 0; //设置范围的最小电压
		int IOUT_Range = 1;   //迭代档位 0为低档  1为高档
		int IOUT_Range_Group = 1; //组合后档位
		int currentDecimalGroup = 3;//组合后显示数据时压哪位小数
		//设置面板

		int significantDigits = 4;
		private bool isVoltageSetChanged = false;
		private bool isCurrentSetChanged = false;
		private bool isEditingVoltageSet = false;
		private bool isEditingCurrentSet = false;
		private int selectedChannel = 0;
		/// <summary>
		/// GoOffline clears both point collections and sets readoutNumber back to 1.
		/// </summary>
		private PointCollection voltagePoints = new PointCollection();
		private PointCollection currentPoints = new PointCollection();
		private int readoutNumber = 1;
		public string currentLang = "Chinese";
		private string cultureName = "";
		private string decimalSeparator = "";
		private bool isFreshRun = true;
		private int cycleCount = 1;
		private int cycleStepIndex = 0;
		private int runState = -1;
		private bool skipStatusUpdate = false;
		public bool isOnline = false;
		private bool isOutputEnabled = false;
		/// <summary>
		/// OpenSerialPort replaces this with a new SerialPort on every call.
		/// </summary>
		public SerialPort serial = new SerialPort();
		private string portName = "";
		/// <summary>
		/// Starts at 1, and GoOffline restores it to 1. ToggleOnline overwrites it with the parsed
		/// SlaveAddress text.
		/// </summary>
		private int slaveAddress = int.Parse("1");
		private List<ProductModel> products = new List<ProductModel>();
		private ProductModel currentProduct = new ProductModel();
		private bool isVerbose = false;
		/// <summary>
		/// GoOffline replaces this with a fresh 13-byte array and zeroes stepDelay and currentStep.
		/// </summary>
		private byte[] stepFrame = new byte[13];
		private int stepDelay = 0;
		private int currentStep = 0;
		private bool isPollTimerRunning = true;
		private bool isSaving = false;
		private double windowTop = 0;
		private double windowLeft = 0;
		private double scanStep = 0;
		private double scanValue = 0;
		private int activeScan = -1;
		private int scanReadingCount = 0;
		private int scanReadingsPerStep = 0;
		/// <summary>
		/// InitTimers sets the interval and Tick handler of each timer it names, and starts none of
		/// them.
		/// </summary>
		DispatcherTimer connectTimer = new DispatcherTimer();
		DispatcherTimer transferTimer = new DispatcherTimer();
		DispatcherTimer pollTimer = new DispatcherTimer();
		DispatcherTimer uploadTimer = new DispatcherTimer();
		DispatcherTimer sampleTimer = new DispatcherTimer();
		DispatcherTimer timeoutTimer = new DispatcherTimer();

		/*60秒倒计时*/
		private int timeoutSeconds = 60;
		private int automaticSelectCount = 0;

		private bool isMultiOnline = false;
		private bool isMultiIdle = true;
		private bool isReadRoundRunning = false;
		byte[] rxBuffer = new byte[1];
		public int multiPortIndex = 0;
		byte[] txBuffer = new byte[1];
		public int txIndex = 0;
		private int multiSearchMode = -1;

		List<int> scanAddresses = new List<int>();
		Border borderError = new Border();

		/// <summary>
		/// Fixed 64-byte frame buffer.
		/// </summary>
		public byte[] scanFrame = new byte[64];
		int readIndex = 0;
		private string lastResponse = "";
		private byte[] queryFrame = new byte[] { 0, 3, 0, 1, 0, 18, 0, 0 };
		private List<int> readAddresses = new List<int>();
		private int scanAddressIndex = 0;
		private bool isChannelEnabled = true;
		private bool isMultiMode = true;
		private List<MultiplePortModel> multiPorts = new List<MultiplePortModel>();
		private List<int> multiPortIds = new List<int>();
		private List<MultiProductCategory> multiCategories = new List<MultiProductCategory>();
		private List<MultiQuickData> quickDataItems = new List<MultiQuickData>();
		DispatcherTimer readRoundTimer = new DispatcherTimer();
		DispatcherTimer scanTimer = new DispatcherTimer();
		DispatcherTimer portStatusTimer = new DispatcherTimer();
		DispatcherTimer searchEndTimer = new DispatcherTimer();
		private List<Label> dataLabels = new List<Label>();
		private List<Label> lampLabels = new List<Label>();
		private List<CheckBox> checkBoxes = new List<CheckBox>();
		private List<TextBox> remarkTextBoxes = new List<TextBox>();
		private int lastLabelIndex = -1;
		private bool scrollResetEnabled = true;

        #region RKWindow构造
        /// <summary>
        /// Only builds the XAML tree. Timers, handlers, culture and ports are set up later in
        /// InitTimers and OnWindowContentRendered.
        /// </summary>
        public RKWindow()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Only sets intervals and subscribes handlers; no timer is started here. Calling it twice
        /// would subscribe every Tick handler a second time. Scan and read-round timers tick every 300 ms,
        /// timeout every 3 s, the rest every 1 s.
        /// </summary>
        private void InitTimers(object sender, RoutedEventArgs e)
		{
			try
			{
				transferTimer.Interval = TimeSpan.FromSeconds(1);
				transferTimer.Tick += new EventHandler(OnTransferTimerTick);

				pollTimer.Interval = new TimeSpan(0, 0, 0, 1);
				pollTimer.Tick += new EventHandler(OnPollTimerTick);

				sampleTimer.Interval = new TimeSpan(0, 0, 0, 1);
				sampleTimer.Tick += new EventHandler(OnSampleTimerTick);

				timeoutTimer.Interval = new TimeSpan(0, 0, 0, 3);
				timeoutTimer.Tick += new EventHandler(OnTimeoutTimerTick);

				scanTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
				scanTimer.Tick += new EventHandler(OnScanTimerTick);

				readRoundTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
				readRoundTimer.Tick += new EventHandler(OnReadRoundTimerTick);

				portStatusTimer.Interval = new TimeSpan(0, 0, 0, 1);
				portStatusTimer.Tick += new EventHandler(OnPortStatusTimerTick);

				searchEndTimer.Interval = new TimeSpan(0, 0, 0, 1);
				searchEndTimer.Tick += new EventHandler(OnSearchEndTimerTick);

				// Passing true as handledEventsToo makes these handlers run even when the slider
				// has already marked the mouse event handled. Without it the button press and
				// release on a slider could go unseen.
				BrightSlider.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(BrightSlider_Change), true);
				HorizontalSlider.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnSliderMouseUp), true);
				HorizontalSlider.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnSliderMouseDown), true);
				VerticalSlider.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnSliderMouseUp), true);
				VerticalSlider.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnSliderMouseDown), true);

			}
			catch (Exception ex)
			{

			}
		}

        /// <summary>
        /// Runs the startup sequence in a fixed order: position, events, culture, ports, dialogs,
        /// grid. Any exception stops the rest silently.
        /// </summary>
        private void OnWindowContentRendered(object sender, EventArgs e)
		{
			try
			{
				// Saves the first on-screen position before anything else can move the window.
				windowTop = Top;
				windowLeft = Left;

				WireUpEvents();

				// Culture runs before the port scan and the grid so that language resources and
				// display boxes are already set.
				DetectCulture();

				ScanSerialPorts();

				// When ShowStartupDialogs returns true, the pass ends here and the test grid is
				// not loaded.
				if (ShowStartupDialogs())
				{
					return;
				}

				InitTestGrid();
			}
			catch (Exception ex)
			{
			}
		}

        /*				 测试组初始化（用于按键区测试）        */
        private void InitTestGrid()
		{
			// Products are built before the test data is loaded.
			products = CreateProductModels();
			testDataItems = LoadTestData();
			TestDataGrid.ItemsSource = testDataItems;
			TestDataGrid.Items.Refresh();
			// Selects the first row after the refresh so the grid shows a current item.
			TestDataGrid.SelectedIndex = 0;
			if (isTestDataReady)
			{
				isTestDataReady = false;
			}
		}

        //									全匹配模式对应（区分中英文）				//
        private void DetectCulture()
		{
			// Culture detection runs only while isTestDataReady is false. InitTestGrid clears the
			// flag after loading, so a later pass detects the culture again.
			if (!isTestDataReady)
			{
				// The name comes from the current thread's culture, for example "zh-CN" or
				// "de-DE".
				cultureName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
				if (cultureName == "zh-CN")
				{
					isDotDecimal = false;
					currentLang = "Chinese";
					languageWindow.Chinese.IsChecked = true;
				}
				else if (cultureName == "zh-HK" || cultureName.Contains("Hant")) //繁体
				{
					//判断是中文，且为繁体
					isDotDecimal = true;
					currentLang = "English";
					languageWindow.English.IsChecked = true;
				}
				else if (cultureName == "fr-FR" || cultureName.Contains("fr")) //判断是法语
				{
					isDotDecimal = false;
					currentLang = "French";
					languageWindow.French.IsChecked = true;
				}
				else if (cultureName == "de-DE" || cultureName.Contains("de")) //判断是德语
				{
					isDotDecimal = false;
					currentLang = "German";
					languageWindow.German.IsChecked = true;
				}
				else
				{
					isDotDecimal = false;
					currentLang = "English";
					languageWindow.English.IsChecked = true;
				}

				// Chinese needs no ApplyLanguage call; every other language does.
				if (currentLang != "Chinese")
				{
					ApplyLanguage(currentLang); //修改语言
				}
			}

			// ToString uses the current culture, so the probe shows the real separator: "2.456"
			// under en-US, "2,456" under de-DE. This result alone sets isDotDecimal.
			string test = 2.456.ToString();
			if (test.Contains("."))
			{
				isDotDecimal = true;
			}
			else
			{
				isDotDecimal = false;
			}
			// Only the dot case sets decimalSeparator and fills the display boxes through
			// RefreshJudgeTexts, which draws the same 0–10 and 0–5 scales. The other case only
			// draws the scales.
			if (isDotDecimal)  //是否为小数点格式
			{
				decimalSeparator = ".";
				RefreshJudgeTexts();
			}
			else
			{
				RedrawScales(0, 10, 0, 5);
			}
		}

        //										UI赋初始值		（这里给的是数据值，未经过小数点转换）								//
        private void RefreshJudgeTexts()
		{
			try
			{
				RedrawScales(0d, 10d, 0d, 5d);

				// "0" padded to significantDigits, which is "0000" at the default of 4. Every zero
				// display below is this string with the separator inserted.
				string voltSetStr = (0).ToString().PadLeft(significantDigits, '0');
				// The maximum boxes show the range's full value, held within the range bounds.
				CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, significantDigits);//最大电流数值使用档位实际数值
				// Same pattern as the current maximum, using the voltage range values and
				// voltageDecimal.
				VoltageMaxText.Text = GetJudgeValue(maxVoltageValue0.ToString(), maxVoltageValue0, minVoltageValue, voltageDecimal, significantDigits);//最大电压数值使用档位实际数值
				// With voltageDecimal 2 this gives "00.00"; the current box, with 3 decimals,
				// gives "0.000".
				VoltageSetText.Text = voltSetStr.Insert(significantDigits - voltageDecimal, decimalSeparator);
				CurrentSetText.Text = voltSetStr.Insert(significantDigits - currentDecimal, decimalSeparator);
				// Chained assignments give each group of boxes the same string.
				inVoltage.Text = outVoltage.Text = voltSetStr.Insert(significantDigits - voltageDecimal, decimalSeparator);
				outCurrent.Text = voltSetStr.Insert(significantDigits - currentDecimal, decimalSeparator);
				outPower.Text = voltSetStr.Insert(significantDigits - powerDecimal, decimalSeparator);
				VScanStartVoltageText.Text = VScanStopVoltageText.Text = voltSetStr.Insert(significantDigits - voltageDecimal, decimalSeparator);
				VScanProgressVoltageText.Text = CScanOutVoltageText.Text = voltSetStr.Insert(significantDigits - voltageDecimal, decimalSeparator);
				VScanOutCurrentText.Text = CScanStartCurrentText.Text = voltSetStr.Insert(significantDigits - currentDecimal, decimalSeparator);
				CScanStopCurrentText.Text = CScanProgressCurrentText.Text = voltSetStr.Insert(significantDigits - currentDecimal, decimalSeparator);
				shortcutArrayWindow.u_setText.Text = shortcutArrayWindow.s_ovpText.Text = voltSetStr.Insert(significantDigits - voltageDecimal, decimalSeparator); //过压过流设置初始化设定值
				shortcutArrayWindow.i_setText.Text = shortcutArrayWindow.s_ocpText.Text = voltSetStr.Insert(significantDigits - currentDecimal, decimalSeparator);
				shortcutArrayWindow.UsetDataTextW.Text = shortcutArrayWindow.SovpDataTextW.Text = voltSetStr.Insert(significantDigits - voltageDecimal, decimalSeparator);
				shortcutArrayWindow.IsetDataTextW.Text = shortcutArrayWindow.SocpDataTextW.Text = voltSetStr.Insert(significantDigits - currentDecimal, decimalSeparator);


				// 初始化设置组合界面的数据
				MultipleSetVoltageText.Text = voltSetStr.Insert(significantDigits - voltageDecimal, decimalSeparator);
				MultipleSetCurrentText.Text = voltSetStr.Insert(significantDigits - currentDecimal, decimalSeparator);
				// 初始化设置组合界面的数据
			}
			catch (Exception ex)
			{
			}
		}
		#endregion

		/// <summary>
		/// Switches on isOnline. When offline it starts a connection attempt; when online it runs
		/// OnlineCloseConfig.
		/// </summary>
		private void ToggleOnline(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!isOnline)
				{
					// Cleared at each new connection attempt.
					skipStatusUpdate = false;
					// int.Parse throws on non-numeric text, and the catch tells the user. In that
					// case no frame is sent and the window stays offline.
					slaveAddress = int.Parse(SlaveAddress.Text);
					// Takes the port from the combobox text. OpenSerialPort later reads it from
					// the portName field.
					portName = portNamesCombobox.Text;
					PrepareConnection();
					isPortAutoDetect = true;
					byte[] frame = BuildCommandFrame("");
					// The transfer timer is set back to 1 s before the first frame goes out.
					// GoOffline restores the same interval.
					transferTimer.Interval = TimeSpan.FromSeconds(1);
					// isOnline is not set here; GoOnline sets it.
					SendPortData(frame, true, false);
				}
				else
				{
					OnlineCloseConfig();
				}
			}
			catch (FormatException)
			{
				ShowMessage("提示", "数字无效");
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Sets isOnline first, then disables canvas, port, baud and address controls so they
		/// cannot change during a session. The serial port is opened last.
		/// </summary>
		private void GoOnline()
		{
			try
			{
				isOnline = true;
				AllCanvas.IsEnabled = false;
				portNamesCombobox.IsEnabled = false;
				baudRateCombobox.IsEnabled = false;
				SlaveAddress.IsEnabled = false;
				SlaveAddressAdd.IsEnabled = false;
				SlaveAddressReduce.IsEnabled = false;
				OnlineBorder.Background = ChangeSignalLamp("Red");
				OnlineButton.Content = this.FindResource("IsOnline").ToString();
				// Passes 255 and 1 in the positions where RefreshJudgeTexts passes a range maximum
				// and minimum, with zero decimals and three digits.
				SlaveAddress.Text = GetJudgeValue(SlaveAddress.Text, 255, 1, 0, 3);
				// The open uses the baud rate text. If it fails, OpenSerialPort's own catch runs
				// the teardown and shows the message.
				OpenSerialPort(baudRateCombobox.Text);
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Reverses GoOnline and returns almost all session state to its starting values. It stops
		/// polling, re-enables the controls, and resets the upgrade, scan, run and display values
		/// and the child windows.
		/// </summary>
		private void GoOffline()
		{
			try
			{
				AllCanvas.IsEnabled = true;
				// The poll timer stops before isOnline goes false, and its running flag is kept in
				// step.
				pollTimer.Stop();
				isPollTimerRunning = false;
				isOnline = false;


				portNamesCombobox.IsEnabled = true;
				baudRateCombobox.IsEnabled = true;
				SlaveAddress.IsEnabled = true;
				SlaveAddressAdd.IsEnabled = true;
				SlaveAddressReduce.IsEnabled = true;

				lockText.Content = this.FindResource("IsBootman").ToString();
				ButtonLamp.Background = ChangeSignalLamp("Remindblue");
				OnlineBorder.Background = ChangeSignalLamp("Green");
				OnlineButton.Content = this.FindResource("IsDown").ToString();

				BasicCanvas.IsEnabled = true;
				OutMsgCanvas.IsEnabled = true;
				SeniorButton.IsEnabled = true;
				BasicButton.IsEnabled = true;
				SeniorCanvas.IsEnabled = true;

				firmwareWindow.NowBorder.Background = ChangeSignalLamp("LightGray");
				firmwareWindow.NowBorder.IsEnabled = true;
				firmwareWindow.NextBorder.Background = ChangeSignalLamp("LightGray");
				firmwareWindow.NextBorder.IsEnabled = true;
				logoUpgradeWindow.SelectFileBorder.Background = ChangeSignalLamp("LightGray");
				logoUpgradeWindow.SelectFileBorder.IsEnabled = true;
				logoUpgradeWindow.StartButtonBorder.Background = ChangeSignalLamp("LightGray");
				logoUpgradeWindow.StartButtonBorder.IsEnabled = true;
				logoUpgradeWindow.ExitButtonBorder.Background = ChangeSignalLamp("LightGray");
				logoUpgradeWindow.ExitButtonBorder.IsEnabled = true;
				logoUpgradeWindow.ImageProcessingButtonBorder.Background = ChangeSignalLamp("LightGray");
				logoUpgradeWindow.ImageProcessingButtonBorder.IsEnabled = true;

				shortcutArrayWindow.SureButton.IsEnabled = true;
				shortcutArrayWindow.WriteButtonBorder.IsEnabled = true;
				shortcutArrayWindow.WriteButtonBorder.Background = ChangeSignalLamp("Green");

				// isVerbose is true only while ResetScanState and ResetOutputState run.
				isVerbose = true;
				ResetScanState();
				ResetOutputState();
				isFirmwareWindowShown = false;
				isLogoWindowShown = false;
				// Both gauge needles go back to 40 degrees.
				VoltageIndicator.Angle = 40;
				CurrentIndicator.Angle = 40;

				isVerbose = false;

				// 多路异常恢复
				isDeviceLocked = false;
				isPortAutoDetect = true;
				isOutputOn = false;
				portIndex = 0;

				// A fresh model drops any fetched firmware information.
				latestFirmwareInfo = new LatestFirmVersionModel();
				logoFilePath = "";
				isFirmwareTransferring = false;
				firmwareOffset = 0;
				isLogoTransferring = false;
				logoOffset = 0;

				isOnline = false;//离线
				isFirmwareChecked = false;
				portName = "";
				slaveAddress = int.Parse("1");
				// Device identity fields go back to NoDeviceId and "---".
				connectedDeviceId = NoDeviceId;
				productCode = "---";
				currentFirmwareVersion = "---";
				isEditingVoltageSet = isEditingCurrentSet = false;
				isPollingPaused = false;
				productNameKey = "";

				ProductNameText.Text = "--";
				SerialNumberText.Text = "---";
				FirmVersionNumberText.Text = "--";
				ShowLog("");

				BrightSlider.Value = 0;


				// Scale and zero texts for output and readback all reset to "1".
				OutVoltageScaleText.Text = OutVoltageZeroText.Text = BackVoltageScaleText.Text = BackVoltageZeroText.Text = "1";
				OutCurrentScaleText.Text = OutCurrentZeroText.Text = BackCurrentScaleText.Text = BackCurrentZeroText.Text = "1";

				// Shows the password step again and hides the check panel, with the password text
				// cleared.
				CheckPasswordCanvas.Visibility = Visibility.Visible;
				CheckCanvas.Visibility = Visibility.Hidden;
				PasswordText.Text = "";

				VoltageChartPopup.IsOpen = false;
				CurrentChartPopup.IsOpen = false;

				readoutNumber = 1;
				currentPoints.Clear();
				voltagePoints.Clear();

				excelDataItems = new List<ExcelDataModel>();

				// LogoUpgradeButton first gets Slider3 and is then set to Slider4. In the end the
				// firmware button uses Slider3 and the logo button uses Slider4.
				Style firmwareStyle = (Style)FindResource("Slider3");
				FirmUpgradeButton.Style = firmwareStyle;
				LogoUpgradeButton.Style = firmwareStyle;

				Style logoStyle = (Style)FindResource("Slider4");
				LogoUpgradeButton.Style = logoStyle;
				// Zeroes the progress shown in both upgrade windows.
				UpdateUpgradeProgress(0.00, "fufWindow");
				UpdateUpgradeProgress(0.00, "lfufWindow");
				SetLogoButtonsEnabled(true);
				SetFirmwareButtonsEnabled(true);

				runState = -1;
				AutomaticStartBorder.IsEnabled = true;
				AutomaticStartBorder.Background = ChangeSignalLamp("Green");

				SetFunctionControlsEnabled(true);

				NowCycleText.Text = NowStepsText.Text = "--";
				stepFrame = new byte[13];
				stepDelay = 0;
				currentStep = 0;

				//初始化从机和主机应答判断为接收
				isFreshRun = true;
				cycleCount = 1;
				cycleStepIndex = 0;

				// Both upgrade buttons end up disabled here even though the button groups were
				// just re-enabled.
				FirmUpgradeButton.IsEnabled = false;
				LogoUpgradeButton.IsEnabled = false;
				BasicButton.IsEnabled = true;

				// Clears each test row's state so no result from the last session remains.
				foreach (TestDataModel model in testDataItems)
				{
					model.State = "";
				}
				TestDataGrid.Items.Refresh();

				// Takes a snapshot of the window collection before hiding any windows. Every
				// window whose Title differs from this one is hidden, not closed, so the child
				// windows stay reusable.
				System.Windows.Window[] AllWindows = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().ToArray();
				for (int i = AllWindows.Length - 1; i >= 0; i--)
				{
					System.Windows.Window window = AllWindows[i];
					if (window.Title != Title)
						window.Hide();
				}
				// Restores the 1 s transfer interval.
				transferTimer.Interval = TimeSpan.FromSeconds(1);
				// Rewrites every zero display box with the current separator and decimals.
				RefreshJudgeTexts();
			}
			catch (Exception ex)
			{
			}
		}
		/// <summary>
		/// Opens the port named by portName at the given baud rate, with 8 data bits and one stop
		/// bit. Returns true on success and false after cleaning up on failure.
		/// </summary>
		private bool OpenSerialPort(string baudRate = "115200")
		{
			try
			{
				// A new SerialPort each call means the DataReceived handler below is attached to
				// that object only, so handlers do not pile up across reconnects.
				serial = new SerialPort();
				if (serial.IsOpen) //如果打开状态，则先关闭一下
				{
					serial.DiscardOutBuffer();
					serial.DiscardInBuffer();
					serial.Close();
				}
				serial.PortName = portName;
				serial.ReceivedBytesThreshold = 1;  //设置端口读取的字节数
				// Convert.ToInt32 throws on non-numeric baud text, and the catch then handles it
				// like a failed open.
				serial.BaudRate = Convert.ToInt32(baudRate);
				serial.DataBits = Convert.ToInt16("8");
				// Parses to StopBits.One.
				serial.StopBits = (StopBits)Enum.Parse(typeof(StopBits), "1");

				/*设置COM口读写时间*/
				serial.ReadTimeout = 5000;
				serial.WriteTimeout = 8000;

				/*设置COM口的读写缓存*/
				serial.ReadBufferSize = 1024;
				serial.WriteBufferSize = 1024;
				serial.Encoding = Encoding.Default;

				/*使用事件触发的方式来接收数据 */
				if (!isMultiPortView)
				{
					serial.DataReceived += new SerialDataReceivedEventHandler(OnSerialDataReceived);
				}
				else
				{
					serial.DataReceived += new SerialDataReceivedEventHandler(OnMultiSerialDataReceived);
				}
				serial.Open();
				// Both buffers are emptied right after opening so no stale bytes reach the
				// handler.
				serial.DiscardOutBuffer();
				serial.DiscardInBuffer();
				return true;

			}
			catch (Exception ex)
			{
				// A failed open in the multi-port view resets the search UI instead of
				// running the normal offline teardown.
				if (!isMultiPortView)
				{
					OnlineCloseConfig();
				}
				else
				{
					ResetSearchUiAsync(false);
				}
				// The two arguments are resource keys for the message text and title.
				ShowMessage("Constant_portset", "Constant_alarm"); //连接信息
				return false;
			}
		}
	}
}
