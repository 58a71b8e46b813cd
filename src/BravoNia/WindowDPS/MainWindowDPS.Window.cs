using BravoNia.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace BravoNia.WindowDPS
{
    public partial class MainWindowDPS
    {
        public delegate void ChangLanguage();
        public delegate void Changewindow();
        public delegate void Changewindowrd();
        public delegate void Changewindowrk();
        public delegate void FrameHandler(byte[] bReceMsg);

        public event ChangLanguage changLanguage;
        public event ChangLanguage showLanguagePage;
        public event Changewindow changewindow;
        public event Changewindowrd changewindowrd;
        public event Changewindowrk changewindowrk;

        public MainWindowDPS()
        {
            productModelList = CreateProductModels();
            testDataList = LoadTestData();
            serial.DataReceived += OnSerialDataReceived;
            settingsWindow.SureButton.Click += OnSettingsSureClicked;
            settingsWindow.IsVisibleChanged += OnSettingsWindowVisibleChanged;
            InitializeComponent();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                readTimer.Interval = TimeSpan.FromSeconds(1);
                readTimer.Tick += OnReadTimerTick;
                timeOut.Interval = TimeSpan.FromSeconds(1);
                timeOut.Tick += OnTimeOutTick;
                TestDataGrid.ItemsSource = testDataList;
                // The slider handles the mouse-up itself, so handled events must be taken too.
                BrightSlider.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnBrightSliderChanged), true);
                foreach (string portName in SerialPort.GetPortNames())
                {
                    portNamesCombobox.Items.Add(portName);
                }
                portNamesCombobox.SelectedIndex = 0;
            }
            catch (Exception)
            {
            }
        }

        // The window is created once and shown again, so closing hides it and goes back to the main window.
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            changewindow?.Invoke();
        }

        /// <summary>
        /// 产品型号列表
        /// </summary>
        private List<ProductModel> CreateProductModels()
        {
            // The models that the code names for this window. productValue is the product code of
            // the identification reply as decimal text; no file gives it, so it is taken from the
            // digits of the model name.
            string[,] models = { { "LD-DP121", "121" }, { "IPS-3203D", "3203" } };
            List<ProductModel> listInfo = new List<ProductModel>();
            for (int i = 0; i < models.GetLength(0); i++)
            {
                ProductModel dataInfo = new ProductModel();
                dataInfo.name = models[i, 0];
                dataInfo.productValue = models[i, 1];
                dataInfo.currentDecimal = 3;
                dataInfo.voltageDecimal = 2;
                dataInfo.powerDecimal = 2;
                dataInfo.maxCurrentValue = 6.1;
                dataInfo.maxVoltageValue = 60;
                dataInfo.minCurrentValue = 0;
                dataInfo.minVoltageValue = 0;
                listInfo.Add(dataInfo);
            }
            return listInfo;
        }

        /// <summary>
        /// 读取测试数据
        /// </summary>
        private List<TestDataModel> LoadTestData()
        {
            // The table saved by OnSaveDataClicked, else 200 default rows.
            try
            {
                using (StreamReader sr = new StreamReader(dataFolder + @"\Maindpsfile.xml"))
                {
                    return (List<TestDataModel>)new XmlSerializer(typeof(List<TestDataModel>)).Deserialize(sr);
                }
            }
            catch (Exception)
            {
            }
            List<TestDataModel> rows = new List<TestDataModel>();
            for (int i = 1; i <= 200; i++)
            {
                TestDataModel row = new TestDataModel();
                row.Num = GetJudgeValue(i.ToString(), 200, 1, 0, 3);
                row.Voltage = "0";
                row.Current = "0";
                row.Delayed = "1";
                row.State = "";
                rows.Add(row);
            }
            return rows;
        }

        // Each language button carries the culture name that becomes currentLang; the main window
        // switches the dictionary (changLanguage).
        private void OnLanguageClicked(object sender, RoutedEventArgs e)
        {
            currentLang = ((Button)sender).Content.ToString();
            changLanguage?.Invoke();
        }

        private void OnLanguagePageClicked(object sender, RoutedEventArgs e)
        {
            showLanguagePage?.Invoke();
        }

        // The window hides before the owner shows the next one, which may be modal.
        private void OnRdWindowClicked(object sender, RoutedEventArgs e)
        {
            Hide();
            changewindowrd?.Invoke();
        }

        private void OnRkWindowClicked(object sender, RoutedEventArgs e)
        {
            Hide();
            changewindowrk?.Invoke();
        }
    }
}
