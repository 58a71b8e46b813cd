using System;
using System.Windows;
using System.Windows.Controls;
using BravoNia;
using BravoNia.Model;
using System.Windows.Threading;

namespace BravoNia.WindowDPS
{
    // Kept out of the build (BravoNia.csproj): repeats of QueueFrameUpdate, PostFrame, ApplyReadingFrame,
    // HandleSettingsAck and ShowSettingsFrame (MainWindowDPS.xaml.cs) under other names.
    public partial class MainWindowDPS
    {
        private void DispatchPacketUpdate(byte[] bReceMsg)
        {
            PacketUpdate update = new PacketUpdate();
            update.Owner = this;
            update.Data = bReceMsg;
            try
            {
                // The packet is handled on the UI thread with normal priority, after any queued
                // read packets that use Send priority.
                this.Dispatcher.BeginInvoke(new Action(update.Apply));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 控制器数据读取操作
        /// </summary>
        /// <param name="bReceMsg"></param>
        private void ControllerRead(byte[] bReceMsg)
        {
            // Send is the highest dispatcher priority, so read packets are handled before normal
            // UI work that is already queued.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action<byte[]>(ControllerReadProcess), bReceMsg);
        }

        private void ControllerReadProcess(byte[] bReceMsg)
        {
            try
            {
                ExcelDataModelDPS excelData = new ExcelDataModelDPS();
                // Every reading is two bytes, high byte first, so bReceMsg[3]=0x01 and
                // bReceMsg[4]=0xF4 give 500. The packet must reach index 22, and a shorter one
                // throws into the empty catch, so the reading is dropped.
                int vSetInt = (bReceMsg[3] << 8 | bReceMsg[4]);
                int iSetInt = (bReceMsg[5] << 8 | bReceMsg[6]);
                int vOutInt = (bReceMsg[7] << 8 | bReceMsg[8]);
                int iOutInt = (bReceMsg[9] << 8 | bReceMsg[10]);
                int pOutInt = (bReceMsg[11] << 8 | bReceMsg[12]);
                int vInInt = (bReceMsg[13] << 8 | bReceMsg[14]);
                int lockInt = (bReceMsg[15] << 8 | bReceMsg[16]);
                int preInt = (bReceMsg[17] << 8 | bReceMsg[18]);
                int cvccInt = (bReceMsg[19] << 8 | bReceMsg[20]);
                int onOffInt = (bReceMsg[21] << 8 | bReceMsg[22]);
                // Once a set value is confirmed, its flag is false and the device's set value is
                // copied back into the text box and dial on every read.
                if (!isVoltageEditing)
                {
                    // While this flag is set, the typed value is compared with the device's value.
                    // A gap above half the dial span undoes the edit and shows a prompt. Otherwise
                    // the edit is sent and the flag clears.
                    if (isVoltageSetPending)
                    {
                        // The raw value becomes decimal text before the subtraction. With
                        // voltageDecimal 2, a raw 1234 reads as 12.34, and typing 30 on a 0 to 40
                        // dial gives 17.66, which is below 20, so the edit is sent.
                        double reducedV = double.Parse(VoltageSetText.Text) -
                                          double.Parse(FormatRegisterValue(vSetInt, (Math.Pow(10.0, voltageDecimal)),
                                              voltageDecimal, 4, 1));
                        // Only an entry above the device value can trip this check. An entry far
                        // below it always goes to ResendVoltageSetting.
                        if (reducedV > (maxVoltageValue - minVoltageValue) * 0.5)
                        {
                            VoltageSetText.Text = FormatRegisterValue(vSetInt, (Math.Pow(10.0, voltageDecimal)),
                                voltageDecimal, 4, 1);
                            // This keeps the dial maximum from going above the VMAX box, so the
                            // needle angle uses the smaller range.
                            if (maxVoltageValue > double.Parse(VoltageMaxText.Text))
                            {
                                maxVoltageValue = double.Parse(VoltageMaxText.Text);
                            }

                            voltagePointerRotate.Angle = GetPointerAngle(maxVoltageValue, minVoltageValue,
                                double.Parse(VoltageSetText.Text));
                            ShowMessage("SetDIY", "SetDIY");
                        }
                        else
                        {
                            ResendVoltageSetting();
                            isVoltageSetPending = false;
                        }
                    }
                    else if (!isVoltageSetPending) //非初次调节
                    {
                        VoltageSetText.Text = FormatRegisterValue(vSetInt, (Math.Pow(10.0, voltageDecimal)),
                            voltageDecimal, 4, 1);
                        voltagePointerRotate.Angle = GetPointerAngle(maxVoltageValue, minVoltageValue,
                            double.Parse(VoltageSetText.Text));
                    }
                }

                // The current handling below mirrors the voltage block above, with the current
                // fields, flags and dial.
                if (!isCurrentEditing)
                {
                    if (isCurrentSetPending)
                    {
                        double reducedI = double.Parse(CurrentSetText.Text) -
                                          double.Parse(FormatRegisterValue(iSetInt, (Math.Pow(10.0, currentDecimal)),
                                              currentDecimal, 4, 1));
                        if (reducedI > (maxCurrentValue - minCurrentValue) * 0.5)
                        {
                            CurrentSetText.Text = FormatRegisterValue(iSetInt, (Math.Pow(10.0, currentDecimal)),
                                currentDecimal, 4, 1);
                            currentPointerRotate.Angle = GetPointerAngle(maxCurrentValue, minCurrentValue,
                                double.Parse(CurrentSetText.Text));
                            ShowMessage("SetDIY", "SetDIY");
                        }
                        else
                        {
                            ResendCurrentSetting();
                            isCurrentSetPending = false;
                        }
                    }
                    else if (!isCurrentSetPending) //非初次调节
                    {
                        CurrentSetText.Text = FormatRegisterValue(iSetInt, (Math.Pow(10.0, currentDecimal)),
                            currentDecimal, 4, 1);
                        currentPointerRotate.Angle = GetPointerAngle(maxCurrentValue, minCurrentValue,
                            double.Parse(CurrentSetText.Text));
                    }
                }

                outVoltage.Text = FormatRegisterValue(vOutInt, (Math.Pow(10.0, voltageDecimal)),
                    voltageDecimal, 4, 1);
                // readCount is the x value shared by both charts and the record row. It goes up
                // by one only after a full read, so a read that fails partway leaves the index
                // unchanged.
                Point testPointV = new Point(readCount, double.Parse(outVoltage.Text));
                voltagePoints.Add(testPointV);
                // Both chart lines get the same point collection, so each new point shows in both
                // charts.
                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;

                excelData.ReadNum = readCount;
                excelData.OutVoltage = outVoltage.Text;
                if (lockInt == 1)
                {
                    lockText.Content = FindResource("LockText1").ToString();
                    ButtonLamp.Background = ChangeSignalLamp("#10c944");
                }
                else
                {
                    lockText.Content = FindResource("LockText2").ToString();
                    ButtonLamp.Background = ChangeSignalLamp("#666666");
                }

                outCurrent.Text = FormatRegisterValue(iOutInt, (Math.Pow(10.0, currentDecimal)),
                    currentDecimal, 4, 1);
                Point testPointA = new Point(readCount, double.Parse(outCurrent.Text));
                currentPoints.Add(testPointA);
                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;
                excelData.OutCurrent = outCurrent.Text;
                // Power is worked out here from the shown output voltage and current, not read
                // from the packet, so pOutInt is never shown.
                outPower.Text = FormatPower((double.Parse(outCurrent.Text) * double.Parse(outVoltage.Text)).ToString());
                inVoltage.Text = FormatRegisterValue(vInInt, (Math.Pow(10.0, voltageDecimal)),
                     voltageDecimal, 4, 1);
                // The voltage limit starts again from maxVoltageValue0 on every read and is
                // lowered to the input voltage minus 1.01. For example, 24.00 V in gives a limit
                // of 22.99. Inputs at or below 1.01 V leave the full limit.
                maxTextVoltageValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) - 1.01 > 0)
                {
                    if (maxTextVoltageValue > double.Parse(inVoltage.Text) - 1.01)
                    {
                        maxTextVoltageValue = double.Parse(inVoltage.Text) - 1.01;
                    }
                    else
                    {
                        maxTextVoltageValue = maxVoltageValue0;
                    }
                }

                // A cvcc value other than 0 or 1 leaves both lamps as they were.
                if (cvccInt == 0x00)
                {
                    ConstantVoltageLamp.Background = ChangeSignalLamp("#10c944");
                    ConstantCurrentLamp.Background = ChangeSignalLamp("#666666");

                }
                else if (cvccInt == 0x01)
                {
                    ConstantCurrentLamp.Background = ChangeSignalLamp("#10c944");
                    ConstantVoltageLamp.Background = ChangeSignalLamp("#666666");
                }

                // 0 means normal, 1 lights over-voltage and 2 lights over-current. Every other
                // value lights the over-temperature lamp.
                if (preInt == 0x00)
                {
                    NormalLamp.Background = ChangeSignalLamp("#10c944");
                    OverVoltageLamp.Background = ChangeSignalLamp("#3ea99f");
                    OverCurrentLamp.Background = ChangeSignalLamp("#3ea99f");
                    OverTempLamp.Background = ChangeSignalLamp("#3ea99f");
                }
                else if (preInt == 0x01)
                {
                    NormalLamp.Background = ChangeSignalLamp("#e30c3f");
                    OverVoltageLamp.Background = ChangeSignalLamp("#f0132c");
                    OverCurrentLamp.Background = ChangeSignalLamp("#3ea99f");
                    OverTempLamp.Background = ChangeSignalLamp("#3ea99f");
                }
                else if (preInt == 0x02)
                {
                    NormalLamp.Background = ChangeSignalLamp("#e30c3f");
                    OverVoltageLamp.Background = ChangeSignalLamp("#3ea99f");
                    OverCurrentLamp.Background = ChangeSignalLamp("#f0132c");
                    OverTempLamp.Background = ChangeSignalLamp("#3ea99f");
                }
                else
                {
                    NormalLamp.Background = ChangeSignalLamp("#e30c3f");
                    OverVoltageLamp.Background = ChangeSignalLamp("#3ea99f");
                    OverCurrentLamp.Background = ChangeSignalLamp("#3ea99f");
                    OverTempLamp.Background = ChangeSignalLamp("#f0132c");
                }

                // outputEnabled follows the output state only for 0 or 1. Any other value leaves the
                // flag, button and border unchanged.
                if (onOffInt == 0x01)
                {
                    outputEnabled = true;
                    OpenBorder.Background = ChangeSignalLamp("#5c6f5c");
                    OpenButton.Style = (Style)this.FindResource("GreenButton");
                }
                else if (onOffInt == 0x00)
                {
                    OpenButton.Style = (Style)this.FindResource("RedButton");
                    OpenBorder.Background = ChangeSignalLamp("#666666");
                    outputEnabled = false;
                }

                // The record time has no year, so rows from different years sort and compare only
                // by month and time.
                excelData.ReadTime = DateTime.Now.ToString("MM-dd HH:mm:ss");
                excelDataList.Add(excelData);
                readCount++;
                // List mode counts reads against the Delayed field of the current step. currentStep
                // is 1-based here, so it must be at least 1 while list mode runs. A Delayed value
                // that is not a number throws, and the step never moves on. List mode is checked
                // first, so a scan does not move on while list mode 1 or 3 is active.
                if (testState == 1 || testState == 3)
                {
                    stepElapsedSeconds++;
                    UpdateDelayedState();
                    if (stepElapsedSeconds >= int.Parse(testDataList[currentStep - 1].Delayed))
                    {
                        AdvanceTestStep();
                    }
                }
                else if (scanMode == 1 || scanMode == 2)
                {
                    // Scan mode also counts reads and moves to the next step after scanDelaySeconds
                    // reads.
                    scanElapsedSeconds++;
                    if (scanElapsedSeconds >= scanDelaySeconds)
                    {
                        AdvanceScanStep();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region 处理委托

        /// <summary>
        /// 异常控制器设置
        /// </summary>
        /// <param name="bReceMsg"></param>
        private void ControllerSetting(byte[] bReceMsg)
        {
            try
            {
                // Only 8-byte replies count. Bytes 2 and 3 form a big-endian code, and only codes
                // from 0x50 to 0xE0 copy the written values into the shown fields and turn the
                // write buttons back on.
                if (bReceMsg.Length == 8)
                {
                    int register = bReceMsg[2] << 8 | bReceMsg[3];
                    if ((register >= 0x50 && register <= 0xE0))
                    {
                        settingsWindow.VSETDataText.Text = settingsWindow.VSETDataTextW.Text;
                        settingsWindow.ISETDataText.Text = settingsWindow.ISETDataTextW.Text;
                        settingsWindow.SOVPDataText.Text = settingsWindow.SOVPDataTextW.Text;
                        settingsWindow.SOCPDataText.Text = settingsWindow.SOCPDataTextW.Text;
                        settingsWindow.SOPPDataText.Text = settingsWindow.SOPPDataTextW.Text;
                        settingsWindow.BLEDDataText.Text = settingsWindow.BLEDDataTextW.Text;
                        settingsWindow.MPREDataText.Text = settingsWindow.MPREDataTextW.Text;
                        settingsWindow.SINTDataText.Text = settingsWindow.SINTDataTextW.Text;
                        settingsWindow.SureButton.IsEnabled = true;
                        settingsWindow.WriteButtonBorder.IsEnabled = true;
                        settingsWindow.WriteButtonBorder.Background = ChangeSignalLamp("#2979ff");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 数据读取方法操作
        /// </summary>
        /// <param name="bReceMsg"></param>
        private void ControllerDataRead(byte[] bReceMsg)
        {
            // Raw values are divided by 10 to the power of the decimal count. For example, 1234
            // with 2 decimals becomes "12.34". This needs at least 19 bytes, and a shorter packet
            // throws to the caller.
            string voltageSetValue = ((bReceMsg[3] << 8 | bReceMsg[4])
                / Math.Pow(10.0, voltageDecimal)).ToString($"f{voltageDecimal}");

            string currentSetValue = ((bReceMsg[5] << 8 | bReceMsg[6])
                / Math.Pow(10.0, currentDecimal)).ToString($"f{currentDecimal}");

            string soVPSetValue = ((bReceMsg[7] << 8 | bReceMsg[8])
                / Math.Pow(10.0, voltageDecimal)).ToString($"f{voltageDecimal}");

            string soCPSetValue = ((bReceMsg[9] << 8 | bReceMsg[10])
                / Math.Pow(10.0, currentDecimal)).ToString($"f{currentDecimal}");

            // Bytes 11 and 12 hold tenths. For example, 1234 becomes 123.4, clamped to 0..999.9
            // and then cut to 5 characters.
            string SOPPSetValue = GetJudgeValue((((bReceMsg[11] << 8) | bReceMsg[12]) / 10.0).ToString(), 999.9, 0, 1, 4);

            if (SOPPSetValue.Length > 5)
            {
                SOPPSetValue = SOPPSetValue.Substring(0, 5);
            }
            string BLEDSetValue = (bReceMsg[13] << 8 | bReceMsg[14]).ToString();
            string MPRESetValue = (bReceMsg[15] << 8 | bReceMsg[16]).ToString();
            string sINTSetValue = (bReceMsg[17] << 8 | bReceMsg[18]).ToString();


            // Each field and its W copy get the same clamped value, so ControllerSetting can later
            // restore the shown fields from the W copies.
            settingsWindow.VSETDataText.Text = settingsWindow.VSETDataTextW.Text =
                GetJudgeValue(voltageSetValue, maxVoltageValue0, minVoltageValue0, voltageDecimal, 4);

            settingsWindow.ISETDataText.Text = settingsWindow.ISETDataTextW.Text =
                GetJudgeValue(currentSetValue, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);

            // The protection limits may go one voltage unit and 0.1 current unit above the set
            // range, with 0 as the lower bound.
            settingsWindow.SOVPDataText.Text = settingsWindow.SOVPDataTextW.Text =
                GetJudgeValue(soVPSetValue, maxVoltageValue0 + 1, 0, voltageDecimal, 4);

            settingsWindow.SOCPDataText.Text = settingsWindow.SOCPDataTextW.Text =
                GetJudgeValue(soCPSetValue, maxCurrentValue0 + 0.1, 0, currentDecimal, 4);

            settingsWindow.SOPPDataText.Text = settingsWindow.SOPPDataTextW.Text =
                SOPPSetValue;

            settingsWindow.BLEDDataText.Text = settingsWindow.BLEDDataTextW.Text =
                GetJudgeValue(BLEDSetValue, 5, 0, 0, 1);

            settingsWindow.MPREDataText.Text = settingsWindow.MPREDataTextW.Text =
                GetJudgeValue(MPRESetValue, 1, 0, 0, 1);

            settingsWindow.SINTDataText.Text = settingsWindow.SINTDataTextW.Text =
                GetJudgeValue(sINTSetValue, 1, 0, 0, 1);

            settingsWindow.DataNum.Content = "No." + dataNumber;
            settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            settingsWindow.Owner = this;
            // This blocks until the dialog closes. No further packets are handled in this method
            // until then.
            settingsWindow.ShowDialog();
        }


        #endregion
    }
}
