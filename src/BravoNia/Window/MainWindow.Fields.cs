/*
 * Holds the main window's shared state. This covers mode and dialog flags, language and number
 * format, and the chosen product with its decimals and limits. It also covers list-test and scan
 * progress, update and upgrade buffers, the serial link with its timers, the multi-port table with
 * its row controls, and the Wi-Fi and UDP sockets. The frame handlers read and write these fields
 * on the UI thread. The exception is the receive buffers, which the serial thread fills.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using BravoNia.Model;

namespace BravoNia.Window
{
    /// <summary>
    /// The main window's state. The child windows are declared in MainWindow.Startup.cs.
    /// </summary>
    public partial class MainWindow
    {
        // Views and dialogs
        private bool isFirstShow;
        private bool isBasicMode;
        private bool isSeniorMode;
        private bool isMoreMode;
        private bool isProcessCheckPending;
        private string processIdText;
        private bool isFirmDialogShown;
        private bool isLogoDialogShown;
        private bool isChildWindowActive;
        private bool isAwaitingReply;
        private int lastSelectedIndex;
        private List<string> textItems;
        private int dataCount;
        private bool isMaximized;
        private bool isFirstConnect;
        private bool isRecording;
        private int timerStatus;
        private bool useCommaSeparator;
        private Process targetProcess;
        private string dataFolder;
        private bool hasModelLoaded;
        private bool isTracking;
        private double savedTop;
        private double savedLeft;
        private int modeSwitchCount;
        private bool showFirstMessage;
        private bool showSecondMessage;
        private int countdownSeconds;
        private bool wifiFYState_yq;

        // Language and number format
        private string languageCode;
        private string cultureName;
        /// <summary>
        /// ApplyProductModel inserts this into the zero-filled set texts, before the last decimal
        /// places.
        /// </summary>
        private string decimalSeparator;
        /// <summary>
        /// Total digits shown for set and measured values, taken from the product's
        /// significantDigits.
        /// </summary>
        private int displayDigits;

        // Product, limits and displays
        private List<ProductModel> productList;
        private ProductModel selectedProduct;
        private string productCode;
        private string deviceSerialNumber;
        private string currentFirmwareVersion;
        /// <summary>
        /// Decimal places of the active product; HandleDeviceDataFrame formats raw readings with 10
        /// to these powers as the scale.
        /// </summary>
        private int currentDecimal;
        private int voltageDecimal;
        private int powerDecimal;
        /// <summary>
        /// The 0 limits are the product's own limits, used to check the quick-set slots;
        /// maxCurrentValue and maxVoltageValue start equal to them.
        /// </summary>
        private double maxCurrentValue0;
        private double maxVoltageValue0;
        private double maxTextVoltageValue;
        private double minCurrentValue0;
        private double minVoltageValue0;
        private double maxCurrentValue;
        private double maxVoltageValue;
        private double minCurrentValue;
        private double minVoltageValue;
        private int IOUT_Range;
        private int IOUT_Range_Group;
        private int currentDecimalGroup;
        private int CommandState;
        private int groupNumber;
        private bool voltageSetPending;
        private bool currentSetPending;
        private bool voltageInputLocked;
        private bool currentInputLocked;
        private int chartPointCount;
        private PointCollection voltagePoints;
        private PointCollection currentPoints;
        private int sampleIndex;
        private List<ExcelDataModel> excelRecords;

        // List test and scans
        private List<TestDataModel> testData;
        private bool isNewRun;
        private int remainingCycles;
        private int primaryStepCount;
        private int primaryTestMode;
        private int currentStep;
        private int stepDelayRemaining;
        private byte[] currentSetpointFrame;
        private int editingColumnIndex;
        private int pendingMode;
        private int secondaryStepCount;
        private int secondaryStepLimit;
        // During a scan: the value now set and the step.
        private double scanStep;
        private double scanValue;

        // Updates and upgrades
        private LatestFirmVersionModel latestFirmVersion;
        private LatestFirmVersionModel latestSoftVersion;
        private string parameterFilePath;
        private byte[] parameterFileBytes;
        private int parameterFileLength;
        private int parameterFileOffset;
        private bool parameterTransferActive;
        private bool isFirmwareDownloaded;
        private int upgradeOffset;
        private byte[] upgradeBytes;
        private int upgradeLength;

        // Serial link
        private SerialPort serialPort;
        private string SelectedPortName;
        private int slaveAddress;
        private bool isSerialConnected;
        private bool isSerialClosing;
        private bool isWifiConnected;
        private bool useWifi;
        private bool isOutputOn;
        private bool isWifiLocked;
        private byte[] commandFrame;
        private int frameLength;
        /// <summary>
        /// Filled on the serial thread: receiveBuffer normally, altReceiveBuffer while
        /// multipleOperation is 1.
        /// </summary>
        private byte[] receiveBuffer;
        private byte[] altReceiveBuffer;
        private int receivedLength;
        /// <summary>
        /// Starts as an empty array rather than null, so its Length can be read before any frame
        /// arrives.
        /// </summary>
        private byte[] receivedFrame = new byte[0];
        private bool isPollRunning;
        private DispatcherTimer refreshTimer;
        private DispatcherTimer responseTimer;
        private DispatcherTimer pollTimer;
        private DispatcherTimer messageTimer;
        private DispatcherTimer countdownTimer;
        private DispatcherTimer reconnectTimer;

        // Multi-port (RS-485) mode
        private int multipleOperation;
        private bool IsPolling;
        private bool isPortReady;
        private bool isPollingActive;
        /// <summary>
        /// Number of rows built so far; the next row's GridNum is this value plus one.
        /// </summary>
        private int multiplePortCount;
        private int selectedRowIndex;
        private List<int> PendingSetAddresses;
        private Border highlightBorder;
        /// <summary>
        /// HandleProductInfo accepts a 7-byte reply only while bytes 1 and 3 of this array are 3
        /// and 0.
        /// </summary>
        private byte[] PendingFrame;
        private int pollIndex;
        private string CurrentModelName;
        private byte[] readRequestTemplate;
        private List<int> onlinePorts;
        private int foundCount;
        private bool IsMultiPortStarted;
        private bool isMultiBusy;
        /// <summary>
        /// One model per registered device, added in GridNum order; the status and data handlers
        /// look ports up here.
        /// </summary>
        private List<MultiplePortModel> multiplePorts;
        /// <summary>
        /// Gets the address of every data frame, even when no row matches it.
        /// </summary>
        private List<int> pendingPorts;
        /// <summary>
        /// Device count per product type; its Num forms part of each new row's remark.
        /// </summary>
        private List<MultiProductCategory> productCategories;
        /// <summary>
        /// The quick-set slots; ApplyProductModel re-checks them only when there are exactly six.
        /// </summary>
        private List<MultiQuickData> quickDataItems;
        private DispatcherTimer onlineTimer;
        private DispatcherTimer commandTimer;
        private DispatcherTimer multiPollTimer;
        private DispatcherTimer retryTimer;
        /// <summary>
        /// These four lists grow in build order by a fixed number of controls per row, so an index
        /// into them depends on the row's position.
        /// </summary>
        private List<Label> SlaveLabels;
        private List<Label> LampLabels;
        private List<CheckBox> RowCheckBoxes;
        private List<TextBox> RowTextBoxes;
        private int HighlightedRow;
        private bool AutoScrollEnabled;
        private const string _ColorGreen = "Green";
        private const string _ColorRed = "Red";
        private const string _ColorNASignal = "Gray";
        private const string _ColorLightBlue = "LightBlue";
        private const string _MessageBoxWarningTitle = "Error";
        private const string _MessageBoxError = "输入框设置错误";

        // Wi-Fi and UDP
        private string hostName;
        private IPHostEntry hostEntry;
        private Thread udpSendThread;
        private List<Socket> clientSockets;
        private byte[] udpBuffer;
        private IPEndPoint localEndPoint;
        private Socket udpSocket;
        private TcpListener wifiListener;
        private static byte[] wifiConfigFrame;
        private static string localIpAddress;
        private static int udpAddressCounter;
        /// <summary>
        /// Static and created once with the type, so every MainWindow instance shares this
        /// UdpClient, like the other static fields above.
        /// </summary>
        private static UdpClient udpClient = new UdpClient();
    }
}
