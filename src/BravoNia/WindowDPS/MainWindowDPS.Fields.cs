/*
 * Declares the state shared across the DPS main window: the serial link and reply tracking, the
 * limits and number formats of the identified model, readout and editing flags, and the counters
 * for list tests and voltage or current scans. For testState and scanMode, -1 marks idle,
 * following the section comments.
 */
using BravoNia.Model;
using BravoNia.WindowSettingsPagesDPS;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Windows.Media;
using System.Windows.Threading;

namespace BravoNia.WindowDPS
{
    public partial class MainWindowDPS
    {
        // Port and link.
        internal SerialPort serial = new SerialPort();
        internal bool isOnline = false;
        private bool isWaitingIdentificationReply = false;
        private bool isWaitingLockReply = false;
        /// <summary>
        /// Starts empty and holds incoming bytes across reads.
        /// </summary>
        private List<byte> receiveBuffer = new List<byte>();
        private DispatcherTimer readTimer = new DispatcherTimer();
        private DispatcherTimer timeOut = new DispatcherTimer();
        private bool readTimerRunning = false;

        // Identified model and its limits.
        private List<ProductModel> productModelList;
        private ProductModel currentProductModel;
        private string firmwareVersion = "";
        /// <summary>
        /// The starting decimal places 3, 2 and 2 match the first entry of BuildProductModels.
        /// </summary>
        private int currentDecimal = 3;
        private int voltageDecimal = 2;
        private int powerDecimal = 2;
        /// <summary>
        /// The fields ending in 0 start at the first model's limits of 6.1 and 60, while the
        /// unsuffixed limits start at the narrower values 5 and 10.
        /// </summary>
        private double maxCurrentValue0 = 6.1;
        private double maxVoltageValue0 = 60;
        private double minCurrentValue0 = 0;
        private double minVoltageValue0 = 0;
        private double maxCurrentValue = 5;
        private double maxVoltageValue = 10;
        private double minCurrentValue = 0;
        private double minVoltageValue = 0;
        private double maxTextVoltageValue;

        // Formats.
        private string versionPrefix = "V";
        private string versionFormat = "F1";
        /// <summary>
        /// Read from the culture once, when the window object is created, so a later culture change
        /// is not picked up; currentLang behaves the same way.
        /// </summary>
        private string localSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        private string decimalPoint = ".";
        private string numberFormatPrefix = "F";
        private string integerFormat = "D";
        private string dataNumPrefix = "No.";
        private string powerPlaceholder = "99";
        internal string currentLang = CultureInfo.CurrentCulture.Name;

        // Readout.
        private bool outputEnabled = false;
        private bool isVoltageEditing = false;
        private bool isCurrentEditing = false;
        private bool isVoltageSetPending = false;
        private bool isCurrentSetPending = false;
        private PointCollection voltagePoints = new PointCollection();
        private PointCollection currentPoints = new PointCollection();
        /// <summary>
        /// Starts at 1 rather than 0.
        /// </summary>
        private int readCount = 1;
        private List<ExcelDataModelDPS> excelDataList = new List<ExcelDataModelDPS>();

        // Settings dialog.
        private SettingsWindow settingsWindow = new SettingsWindow();
        private int dataNumber = 0;

        // List test: testState -1 idle, 1 running, 2 single step, 3 resumed, 4 paused.
        private List<TestDataModel> testDataList;
        private string dataFolder = AppDomain.CurrentDomain.BaseDirectory;
        private int testState = -1;
        private int currentStep = 0;
        private int stepElapsedSeconds = 0;
        private int stepDelaySeconds = 0;
        private int remainingCycles = 1;
        private bool singleStepIdle = true;

        // Scans: scanMode -1 none, 1 voltage, 2 current.
        private int scanMode = -1;
        private int scanDelaySeconds = 0;
        private int scanElapsedSeconds = 0;
        private double scanPoint = 0;
        private double scanStep = 0;
    }
}
