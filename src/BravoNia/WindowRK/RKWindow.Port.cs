using System;
using System.IO.Ports;
using System.Windows.Threading;
using static BravoNia.Serial.MyBaseProtocol;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// The serial path: sending with the Modbus CRC, receiving and handing frames on, and the
    /// timers of the single-port connection.
    /// </summary>
    public partial class RKWindow
    {
        /// <summary>
        /// Writes frame to the port. expectReply arms transferTimer as the reply timeout;
        /// appendCrc puts slaveAddress in byte 0 and fills the last two bytes with the Modbus
        /// CRC-16, low byte first.
        /// </summary>
        private void SendPortData(byte[] frame, bool expectReply, bool appendCrc)
        {
            try
            {
                if (!serial.IsOpen)
                {
                    return;
                }
                if (appendCrc)
                {
                    frame[0] = (byte)slaveAddress;
                    WriteCrc(frame);
                }
                serial.Write(frame, 0, frame.Length);
                if (expectReply)
                {
                    transferTimer.Stop();
                    transferTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private bool IsCrcValid(byte[] frame)
        {
            if (frame.Length < 5)
            {
                return false;
            }
            ushort crc = CalculateCrc(frame, frame.Length - 2);
            return frame[frame.Length - 2] == (byte)(crc & 0xFF) && frame[frame.Length - 1] == (byte)(crc >> 8);
        }

        /// <summary>
        /// The request that command "" stands for, the only one its caller passes: the five
        /// identification registers from 0x0000, with the slave address in front and the CRC behind.
        /// </summary>
        private byte[] BuildCommandFrame(string command)
        {
            byte[] frame = new byte[] { (byte)slaveAddress, 3, 0, 0, 0, 5, 0, 0 };
            WriteCrc(frame);
            return frame;
        }

        /// <summary>
        /// Opens the port for the single-port view and starts the link watchdog and step clock.
        /// </summary>
        private void PrepareConnection()
        {
            GoOnline();
            if (serial.IsOpen)
            {
                timeoutSeconds = 60;
                timeoutTimer.Start();
                sampleTimer.Start();
            }
        }

        /// <summary>
        /// Ends the connection: stops the timers, closes the port and resets the window offline.
        /// </summary>
        public void OnlineCloseConfig()
        {
            transferTimer.Stop();
            sampleTimer.Stop();
            timeoutTimer.Stop();
            ClosePort();
            GoOffline();
        }

        /// <summary>
        /// Receive thread of the single-port view: reads what arrived and hands it on.
        /// </summary>
        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] frame = ReadSerialData();
            if (!Array.TrueForAll(frame, b => b == 0))
            {
                DispatchFrame(frame);
            }
        }

        /// <summary>
        /// Hands a reply to its handler on the UI thread: Modbus replies by function and length,
        /// the loader's short replies to the running upgrade, other 10- or 13-byte frames to the
        /// model frame handler.
        /// </summary>
        private void DispatchFrame(byte[] frame)
        {
            try
            {
                if (IsCrcValid(frame))
                {
                    if (frame[1] == 0x03 && frame.Length == frame[2] + 5)
                    {
                        if (frame.Length >= 37)
                        {
                            timeoutSeconds = 60;
                            PostFrameToDispatcher(frame);
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(ParseDeviceFrame), frame);
                        }
                    }
                    else if ((frame[1] == 0x06 || frame[1] == 0x10) && frame.Length == 8)
                    {
                        // Preset registers (0x50 and up) are acknowledged by HandleWriteAckFrame.
                        if ((frame[2] << 8 | frame[3]) >= 0x0050)
                        {
                            Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(HandleWriteAckFrame), frame);
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(HandleCommandFrame), frame);
                        }
                    }
                }
                else if (isFirmwareTransferring)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(ProcessFirmwareResponse), frame);
                }
                else if (isLogoTransferring)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(ProcessLogoResponse), frame);
                }
                else if (frame.Length == 10 || frame.Length == 13)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(HandleModelFrame), frame);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reply timeout. During an upgrade the transfer is given up; while the device is not yet
        /// identified, or its brightness reply is outstanding, the link is closed.
        /// </summary>
        private void OnTransferTimerTick(object sender, EventArgs e)
        {
            transferTimer.Stop();
            if (isFirmwareTransferring || isLogoTransferring)
            {
                isFirmwareTransferring = false;
                isLogoTransferring = false;
                UpdateUpgradeProgress(-1, "fufWindow");
                UpdateUpgradeProgress(-1, "lfufWindow");
                SetFirmwareButtonsEnabled(true);
                SetLogoButtonsEnabled(true);
            }
            if (isOnline && (connectedDeviceId == NoDeviceId || isFirmwareChecked))
            {
                OnlineCloseConfig();
                ShowMessage("RcStr4title", "RcStr4readDeviceErrorMsg1127");
            }
        }

        /// <summary>
        /// Asks for the live readout: 17 registers from 0x0004, answered by HandleMonitorFrame.
        /// </summary>
        private void OnPollTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (!serial.IsOpen)
                {
                    pollTimer.Stop();
                    isPollTimerRunning = false;
                    return;
                }
                byte[] frame = new byte[] { 1, 3, 0, 0x04, 0, 17, 0, 0 };
                SendPortData(frame, false, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Link watchdog: while polling runs and no readout has come for timeoutSeconds, the
        /// link is closed. Each readout sets timeoutSeconds back to 60.
        /// </summary>
        private void OnTimeoutTimerTick(object sender, EventArgs e)
        {
            if (!isPollTimerRunning)
            {
                return;
            }
            timeoutSeconds -= 3;
            if (timeoutSeconds <= 0)
            {
                OnlineCloseConfig();
                ShowMessage("RcStr4title", "RcStr4readDeviceErrorMsg1127");
            }
        }

        /// <summary>
        /// Step clock of the run started by OnManualStartTestClick (runState 2): counts the seconds
        /// of the current row and sends the next row once its delay is over.
        /// </summary>
        private void OnSampleTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (runState != 2)
                {
                    return;
                }
                cycleStepIndex++;
                int row = MarkSelectedStep();
                if (cycleStepIndex >= int.Parse(testDataItems[row].Delayed))
                {
                    cycleStepIndex = 0;
                    if (cycleCount == 0 && currentStep == int.Parse(TestStartText.Text))
                    {
                        StopTest();
                    }
                    else
                    {
                        ResumeTest();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches the output on or off (register 0x0012). The echo goes to HandleCommandFrame,
        /// which carries on a pending run or scan.
        /// </summary>
        private void SwitchOutput(bool on)
        {
            SendRegister(0x0012, on ? 1 : 0);
        }

        /// <summary>
        /// Writes VoltageSetText to register 0x0008.
        /// </summary>
        private void SendVoltageSetpoint()
        {
            SendRegister(0x0008, double.Parse(VoltageSetText.Text) * Math.Pow(10, voltageDecimal));
        }

        /// <summary>
        /// Writes CurrentSetText to register 0x0009.
        /// </summary>
        private void SendCurrentSetpoint()
        {
            SendRegister(0x0009, double.Parse(CurrentSetText.Text) * Math.Pow(10, currentDecimal));
        }

        /// <summary>
        /// Writes one register of the chosen slave (function 6), the value rounded half up.
        /// </summary>
        private void SendRegister(int register, double value)
        {
            int raw = (int)(value + 0.5);
            byte[] frame = new byte[] { 1, 6, (byte)(register >> 8), (byte)register, (byte)(raw >> 8), (byte)raw, 0, 0 };
            SendPortData(frame, false, true);
        }

        /// <summary>
        /// Reads the ten calibration registers from 0x0037; the 25-byte reply fills the
        /// calibration boxes (ParseDeviceFrame).
        /// </summary>
        private void ReadCalibration()
        {
            pollTimer.Stop();
            isPollTimerRunning = false;
            byte[] frame = new byte[] { 1, 3, 0, 0x37, 0, 10, 0, 0 };
            SendPortData(frame, false, true);
        }

        /// <summary>
        /// The product whose name ends with the identified device id ("RKC1060" for 1060).
        /// </summary>
        private bool MatchProductSpecific(BravoNia.Model.ProductModel product)
        {
            return product.name != null && connectedDeviceId != NoDeviceId && product.name.EndsWith(connectedDeviceId);
        }

        /// <summary>
        /// After the product limits are known: scales, boxes and the device information.
        /// </summary>
        private void ApplyProductRange()
        {
            ResetDisplayValues();
            UpdateFirmwareInfoView(currentFirmwareVersion);
        }
    }
}
