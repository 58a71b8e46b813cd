using System;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using static BravoNia.Serial.MyBaseProtocol;

namespace BravoNia.Window
{
    /// <summary>
    /// The serial link of one supply: open, send, receive, time out, close.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Fills the port lists with the ports present now and starts the watch that
        /// CheckSerialPortChanged keeps on them.
        /// </summary>
        private void FillPortLists()
        {
            try
            {
                foreach (string portName in SerialPort.GetPortNames())
                {
                    portNamesCombobox.Items.Add(portName);
                    MultiplePortComBox.Items.Add(portName);
                }
                portNamesCombobox.SelectedIndex = 0;
                MultiplePortComBox.SelectedIndex = 0;
                refreshTimer.Interval = new TimeSpan(0, 0, 0, 1);
                refreshTimer.Tick += CheckSerialPortChanged;
                refreshTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens SelectedPortName at the baud rate of baudRateCombobox, 8N1.
        /// </summary>
        private void OpenSerialPort()
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
            serialPort.DataReceived -= OnSerialDataReceived;
            serialPort.PortName = SelectedPortName;
            serialPort.BaudRate = int.Parse(baudRateCombobox.Text);
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.Parity = Parity.None;
            serialPort.ReceivedBytesThreshold = 1;
            serialPort.DataReceived += OnSerialDataReceived;
            serialPort.Open();
            serialPort.DiscardInBuffer();
            receivedLength = 0;
        }

        /// <summary>
        /// Sets the baud rate and opens the port if it is closed. False when the text is no baud
        /// rate or the port cannot be opened.
        /// </summary>
        private bool OpenAtBaudRate(string baudRate)
        {
            try
            {
                int value = int.Parse(baudRate);
                if (!serialPort.IsOpen)
                {
                    OpenSerialPort();
                }
                serialPort.BaudRate = value;
                return serialPort.IsOpen;
            }
            catch (Exception)
            {
                ShowInformation("PromptTitle", "SerialPortDisconnected");
                return false;
            }
        }

        /// <summary>
        /// Takes the link (serial or Wi-Fi) down and gives the connection controls back.
        /// </summary>
        private void CloseConnection()
        {
            try
            {
                pollTimer.Stop();
                isPollRunning = false;
                responseTimer.Stop();
                isSerialConnected = false;
                AllCanvas.IsEnabled = true;
                portNamesCombobox.IsEnabled = true;
                baudRateCombobox.IsEnabled = true;
                SlaveAddress.IsEnabled = true;
                SlaveAddressAdd.IsEnabled = true;
                SlaveAddressReduce.IsEnabled = true;
                USBSelect.IsEnabled = true;
                WifiSelect.IsEnabled = true;
                BasicCanvas.IsEnabled = true;
                OutMsgCanvas.IsEnabled = true;
                SeniorButton.IsEnabled = true;
                BasicButton.IsEnabled = true;
                SeniorCanvas.IsEnabled = true;
                OnlineBorder.Background = ChangeSignalLamp("#363639");
                OnlineButton.Content = this.FindResource("FFF42HO_CONNECT").ToString();
                isWifiConnected = false;
                wifiNetworkWindow.WifiNameText.IsReadOnly = false;
                wifiNetworkWindow.WifiPasswordText.IsReadOnly = false;
                WifiwifiConnectButton.IsEnabled = true;
                WifiSlaveAddress.IsEnabled = true;
                WifiSlaveAddressAdd.IsEnabled = true;
                WifiSlaveAddressReduce.IsEnabled = true;
                WifiConnectBorder.Background = ChangeSignalLamp("#363639");
                WifiConnectButton.Content = this.FindResource("FFF42HO_CONNECT").ToString();
                // Last: closing a port that has been unplugged can throw.
                serialPort.DataReceived -= OnSerialDataReceived;
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the link and puts every display back to its start values.
        /// </summary>
        private void ResetConnection()
        {
            CloseConnection();
            ResetDisplayValues();
        }

        /// <summary>
        /// The request that the hex bytes of command spell, with the slave address in front and
        /// the CRC-16 behind.
        /// </summary>
        private byte[] BuildCommand(string command)
        {
            byte[] frame = new byte[command.Length / 2 + 3];
            frame[0] = (byte)slaveAddress;
            for (int i = 0; i < command.Length / 2; i++)
            {
                frame[i + 1] = Convert.ToByte(command.Substring(i * 2, 2), 16);
            }
            WriteCrc(frame);
            return frame;
        }

        /// <summary>
        /// Writes one frame. With addCrc the slave address goes into byte 0 and the Modbus CRC-16
        /// into the last two bytes; with awaitReply responseTimer waits for the answer.
        /// </summary>
        private void SendPortData(byte[] frame, bool awaitReply, bool addCrc)
        {
            try
            {
                if (addCrc)
                {
                    frame[0] = (byte)slaveAddress;
                    WriteCrc(frame);
                }
                receivedLength = 0;
                // Started before the write, so a write that fails ends like a missing reply.
                if (awaitReply)
                {
                    responseTimer.Start();
                }
                if (useWifi)
                {
                    foreach (Socket socket in clientSockets)
                    {
                        socket.Send(frame);
                    }
                }
                else
                {
                    serialPort.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception)
            {
            }
        }

        private bool IsCrcValid(byte[] frame)
        {
            if (frame.Length < 4)
            {
                return false;
            }
            ushort crc = CalculateCrc(frame, frame.Length - 2);
            return frame[frame.Length - 2] == (byte)(crc & 0xFF) && frame[frame.Length - 1] == (byte)(crc >> 8);
        }

        /// <summary>
        /// Runs on the port's thread for every read. Upgrade acknowledgements go on as they come;
        /// other bytes are gathered until their CRC holds and then go on as one frame.
        /// </summary>
        private void DispatchReceived(byte[] data)
        {
            if (isFirmwareDownloaded || parameterTransferActive)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MainWindow.FrameHandler(DispatchDeviceFrame), data);
                return;
            }
            byte[] frame = new byte[receivedLength + data.Length];
            Array.Copy(receivedFrame, frame, receivedLength);
            data.CopyTo(frame, receivedLength);
            receivedFrame = frame;
            receivedLength = frame.Length;
            if (!IsCrcValid(frame))
            {
                // The identification reply that ParseDeviceInfo reads carries no CRC; it comes
                // before polling starts. Bytes that never make a frame are dropped.
                if (!isSerialConnected && !isWifiConnected && !isMoreMode && (receivedLength == 10 || receivedLength == 13))
                {
                    receivedLength = 0;
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MainWindow.FrameHandler(DispatchDeviceFrame), frame);
                }
                else if (receivedLength > 255)
                {
                    receivedLength = 0;
                }
                return;
            }
            receivedLength = 0;
            if (isMoreMode)
            {
                DispatchResponse(frame);
            }
            else if (frame.Length == 81)
            {
                DispatchFrame(frame);
            }
            else if (frame.Length == 8)
            {
                QueueFrameProcessing(frame);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MainWindow.FrameHandler(HandleStatusFrame), frame);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MainWindow.FrameHandler(HandleSettingsAck), frame);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MainWindow.FrameHandler(DispatchDeviceFrame), frame);
            }
        }

        /// <summary>
        /// The replies of one supply that are neither live data nor write echoes, by state and
        /// length. A 13-byte frame is a group readout while one is asked for
        /// (CommandState 1), otherwise the identification.
        /// </summary>
        private void DispatchDeviceFrame(byte[] a)
        {
            if (isFirmwareDownloaded)
            {
                HandleUpgradeAck(a);
                return;
            }
            if (parameterTransferActive)
            {
                HandleFileTransferAck(a);
                return;
            }
            if (a.Length == 10 || (a.Length == 13 && CommandState != 1))
            {
                responseTimer.Stop();
                ParseDeviceInfo(a);
            }
            else
            {
                HandleResponse(a);
            }
        }

        /// <summary>
        /// Once an identification reply has set the product's limits: the displays take the
        /// model's format, the link shows as connected and the product is shown.
        /// </summary>
        private void ApplyProductLimits()
        {
            ResetTestValues();
            UpdateConnectionState();
            // The supply runs its application: an upgrade, also one started from the dialog that
            // UpdateDeviceInfo may open, first asks for the loader.
            timerStatus = 1;
            UpdateDeviceInfo(currentFirmwareVersion);
        }

        /// <summary>
        /// Finishes a connection identified by ParseDeviceInfo, then reads the brightness; its
        /// 7-byte reply starts the polling.
        /// </summary>
        private void FinishConnection()
        {
            ApplyProductLimits();
            SendPortData(new byte[] { 1, 3, 0, 72, 0, 1, 0, 0 }, true, true);
        }

        /// <summary>
        /// No reply came in time: an upgrade stops, a connection is taken down.
        /// </summary>
        private void OnResponseTick(object sender, EventArgs e)
        {
            try
            {
                responseTimer.Stop();
                if (isFirmwareDownloaded || parameterTransferActive)
                {
                    isFirmwareDownloaded = false;
                    parameterTransferActive = false;
                    SetFirmwareButtonsEnabled(true);
                    SetLogoButtonsEnabled(true);
                    ShowInformation("PromptTitle", "SoftwareUpgradeFaiFalse");
                }
                else
                {
                    CloseConnection();
                    ShowInformation("PromptTitle", "SerialPortDisconnected");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Connects again to the port used before, once it is back (after an upgrade the
        /// supply restarts).
        /// </summary>
        private void OnReconnectTick(object sender, EventArgs e)
        {
            try
            {
                // Ticks until the link is up or the port is back.
                if (isSerialConnected)
                {
                    reconnectTimer.Stop();
                }
                else if (SerialPort.GetPortNames().Contains(SelectedPortName))
                {
                    reconnectTimer.Stop();
                    OnUsbConnectClick(OnlineButton, new RoutedEventArgs());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends an upgrade: the dialogs are given back, the user is told, and the supply is
        /// connected again when it has restarted.
        /// </summary>
        private void FinishUpgrade(bool reconnect)
        {
            timerStatus = 0;
            SetFirmwareButtonsEnabled(true);
            SetLogoButtonsEnabled(true);
            ShowInformation("PromptTitle", "FirmwareUpprogramSucceed");
            if (reconnect)
            {
                reconnectTimer.Start();
            }
        }

        /// <summary>
        /// First step of an upgrade: polling stops and the transfer starts from byte 0.
        /// </summary>
        private void PrepareUpgrade()
        {
            pollTimer.Stop();
            isPollRunning = false;
            upgradeOffset = 0;
            upgradeLength = 0;
        }

        /// <summary>
        /// Switches the output on or off (register 18). The echo runs what waits for it.
        /// </summary>
        private void SetOutput(bool on)
        {
            SendRegister(18, on ? 1 : 0);
        }

        private void SendVoltageSetting()
        {
            SendRegister(8, double.Parse(VoltageSetText.Text) * Math.Pow(10.0, voltageDecimal));
        }

        private void SendCurrentSetting()
        {
            SendRegister(9, double.Parse(CurrentSetText.Text) * Math.Pow(10.0, currentDecimal));
        }

        private void SendRegister(byte register, double value)
        {
            byte[] frame = { 1, 6, 0, register, 0, 0, 0, 0 };
            PutWord(frame, 4, value);
            SendPortData(frame, false, true);
        }

        /// <summary>
        /// Sends the brightness when the slider is let go (register 72).
        /// </summary>
        private void BrightSlider_Change(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SendRegister(72, BrightSlider.Value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Output on/off; the echo of register 18 (HandleStatusFrame) sets the button.
        /// </summary>
        private void OnOpenButtonClick(object sender, RoutedEventArgs e)
        {
            SetOutput(!isOutputOn);
        }

        /// <summary>
        /// Switches the current range (register 20: 0 for 6 A, 1 for 12 A); the live data then
        /// sets the limits and scales of the range.
        /// </summary>
        private void OnIoutRangeButtonClick(object sender, RoutedEventArgs e)
        {
            SendRegister(20, IOUT_Range == 0 ? 1 : 0);
        }

        /// <summary>
        /// Locks or unlocks the supply's keys (register 15, which the live data shows in lockText).
        /// </summary>
        private void OnLockClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SendRegister(15, lockText.Content.ToString() == this.FindResource(STRING_VALUES.UNLOCKED).ToString() ? 0 : 1);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The + and - buttons of the serial and Wi-Fi slave address boxes, within 1 to 255.
        /// </summary>
        private void OnSlaveAddressStepClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox box = sender == SlaveAddressAdd || sender == SlaveAddressReduce ? SlaveAddress : WifiSlaveAddress;
                int step = sender == SlaveAddressAdd || sender == WifiSlaveAddressAdd ? 1 : -1;
                box.Text = GetJudgeValue((int.Parse(box.Text) + step).ToString(), 255.0, 1.0, 0, 3);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// While a set value box has the focus, live frames leave its text alone; leaving the box
        /// sends its value and clears the flag.
        /// </summary>
        private void OnSetTextGotFocus(object sender, RoutedEventArgs e)
        {
            voltageInputLocked = sender == VoltageSetText;
            currentInputLocked = sender == CurrentSetText;
        }

        /// <summary>
        /// Reads the ten calibration words again (registers 55 on); the 25-byte reply fills the
        /// calibration boxes.
        /// </summary>
        private void ReloadCalibration()
        {
            SendPortData(new byte[] { 1, 3, 0, 55, 0, 10, 0, 0 }, false, true);
        }
    }
}
