/*
 * Turns device reply frames into main-window state: indicator lamps, readouts, meter needles,
 * charts, rows for export, and the firmware upgrade handshake. PostFrameToUi queues
 * ProcessMeasurementFrame on the window's Dispatcher. That method reads the long status frame at
 * fixed byte offsets and scales the values with currentDecimal, voltageDecimal and powerDecimal.
 * ProcessProductFrame loads those scale fields and the min/max limits from the matching
 * productList entry, so it has to run first for the readouts to be scaled right.
 * HandleControlFrame and HandleSetDataFrame match short 8-byte replies on the register in bytes
 * 2-3. ReadSerialBytes and SendNextUpdateChunk send the upgrade image 64 bytes at a time, using
 * upgradeOffset as shared progress.
 */
using BravoNia.Model;
using System;
using System.Threading;
using System.Windows;

namespace BravoNia.Window
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// u串口传输数据之基本设置界面接收 
        /// </summary>
        private void HandleControlFrame(byte[] buff)
        {
            // Any exception, such as a missing style resource, is dropped here, and UI changes
            // made before it stay in place.
            try
            {
                // Only 8-byte replies are handled; other lengths do nothing.
                if (buff.Length == 8)
                {
                    // The register is bytes 2 and 3 read big-endian; for example 0x00, 0x13 gives
                    // 0x13.
                    if ((UInt16)((buff[2] << 8) + buff[3]) == 0x13)
                    {
                        //u更新LED最新状态
                        this.quickLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                    }
                    else if ((UInt16)((buff[2] << 8) + buff[3]) == 0x36) //切换
                    {
                        // A switch reply and a delay reply, registers 0x37 to 0x3E, both restart
                        // the poll timer and mark polling as running.
                        pollTimer.Start();
                        isPollRunning = true;

                        //u更新LED最新状态
                        CheckLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                    }
                    else if ((UInt16)((buff[2] << 8) + buff[3]) >= 0x37 && (UInt16)((buff[2] << 8) + buff[3]) <= 0x3e) //延时
                    {
                        //u更新LED最新状态
                        CheckLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);

                        // This branch does the same as the 0x36 branch and then also calls
                        // timerCheck, which only replies to registers 0x37 through 0x3E reach.
                        pollTimer.Start();
                        isPollRunning = true;

                        // Called after pollTimer has been started and isPollRunning has been set.
                        timerCheck();

                    }
                    else if ((UInt16)((buff[2] << 8) + buff[3]) == 0x12) //面板开关
                    {
                        // Bytes 4 and 5 hold the written value. Zero turns the output off. Any
                        // nonzero value turns it on and then resumes whichever activity is set up.
                        if ((UInt16)((buff[4] << 8) + buff[5]) == 0)
                        {
                            isOutputOn = false;

                            OpenBorder.Background = ChangeSignalLamp(LorneroStringLibrary.statuCtrlOff);
                            //u设置指令按键样式为绿色
                            Style basicStyle = (Style)this.FindResource("GreenButton");
                            OpenButton.Style = basicStyle;
                        }
                        else
                        {
                            // isOutputOn is also set from the outState field of every measurement
                            // frame, so the two paths keep it in step.
                            isOutputOn = true;

                            OpenBorder.Background = ChangeSignalLamp(LorneroStringLibrary.statuDigit);
                            //u设置指令按键样式为红色
                            Style basicStyle = (Style)this.FindResource("RedButton");
                            OpenButton.Style = basicStyle;

                            // The scan kinds are checked before the test mode, so an active
                            // voltage or current scan wins over primaryTestMode. When neither is
                            // set, nothing is started.
                            if (activeScanKind == 1)
                            {
                                BeginVoltageScan();
                            }
                            else if (activeScanKind == 2)
                            {
                                BeginCurrentScan();
                            }
                            else if (primaryTestMode == 1)
                            {
                                StartTestRun();
                            }
                            else if (primaryTestMode == 2)
                            {
                                RunTestSequence();
                            }
                            else if (primaryTestMode == 3)
                            {
                                ResumeTest();
                            }
                        }
                    }
                    else if ((UInt16)((buff[2] << 8) + buff[3]) == 0x48) //亮度值
                    {
                        // Big-endian value; for example bytes 0x01, 0x2C give 1 * 256 + 44 = 300.
                        UInt16 brightness = (UInt16)((buff[4] * 256) + buff[5]);

                        // WPF RangeBase coerces Value into the slider's Minimum to Maximum range,
                        // so a value outside it is clamped, not shown as is.
                        this.BrightSlider.Value = brightness;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// u串口传输数据之高级设置界面接收 
        /// </summary>
        private void HandleSetDataFrame(byte[] buff)
        {
            // Any exception is dropped, including one thrown when shortcutArrayWindow has not been
            // created.
            try
            {
                // Like HandleControlFrame, this only takes 8-byte replies and reads the register
                // from bytes 2-3 big-endian.
                if (buff.Length == 8)
                {
                    // A reply for register 0x30 only turns timeLamp off.
                    if ((UInt16)((buff[2] << 8) + buff[3]) == 0x30)
                    {
                        //u更新LED最新状态
                        this.timeLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                    }
                    else if ((UInt16)((buff[2] << 8) + buff[3]) >= 0x50 && (UInt16)((buff[2] << 8) + buff[3]) <= 0x78)
                    {
                        //更新监控项
                        shortcutArrayWindow.u_setText.Text = shortcutArrayWindow.UsetDataTextW.Text;
                        // Any register from 0x50 through 0x78, both ends included, copies the four
                        // entry boxes of shortcutArrayWindow into their display fields, so the
                        // shown values follow what was entered.
                        shortcutArrayWindow.i_setText.Text = shortcutArrayWindow.IsetDataTextW.Text;
                        shortcutArrayWindow.s_ovpText.Text = shortcutArrayWindow.SovpDataTextW.Text;
                        shortcutArrayWindow.s_ocpText.Text = shortcutArrayWindow.SocpDataTextW.Text;

                        // Writing is turned back on only here, after the device has replied.
                        shortcutArrayWindow.SureButton.IsEnabled = true;
                        shortcutArrayWindow.WriteButtonBorder.IsEnabled = true;
                        shortcutArrayWindow.WriteButtonBorder.Background = ChangeSignalLamp(LorneroStringLibrary.statuCtrlOff);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// u串口传输数据解析接收 
        /// </summary>
        private void PostFrameToUi(byte[] buff)
        {
            // FrameHandler is built on ProcessMeasurementFrame, so every frame posted here goes
            // through the measurement parser.
            MainWindow.FrameHandler handler = new MainWindow.FrameHandler(ProcessMeasurementFrame);
            // BeginInvoke returns at once and runs the handler later on the Dispatcher thread,
            // where the WPF controls it touches can be used. Send priority puts it ahead of other
            // queued work. Frames run in the order they are posted.
            this.Dispatcher.BeginInvoke((Delegate)handler, System.Windows.Threading.DispatcherPriority.Send, (object)buff);
        }

        /// <summary>
        /// u串口传输数据之输出数值界面接收 
        /// </summary>
        private void ProcessMeasurementFrame(byte[] buff)
        {
            // The length is not checked, and offsets up to 78 are read, so the frame needs at
            // least 79 bytes. A shorter one throws when it is indexed, and the rest is skipped,
            // including the export row and the sampleIndex step. Fields set before that point
            // stay.
            try
            {
                ExcelDataModel excelData = new ExcelDataModel();

                //系统温度
                UInt16 tempCSign = (UInt16)(buff[3] << 8 | buff[4]);
                UInt16 tempC = (UInt16)(buff[5] << 8 | buff[6]);
                UInt16 tempFSign = (UInt16)(buff[7] << 8 | buff[8]);
                UInt16 tempF = (UInt16)(buff[9] << 8 | buff[10]);
                //u设置电压
                UInt16 setVoltage = (UInt16)(buff[11] << 8 | buff[12]);
                //u设置电流
                UInt16 setCurrent = (UInt16)(buff[13] << 8 | buff[14]);
                //u输出电压
                UInt16 outVoltageNum = (UInt16)(buff[15] << 8 | buff[16]);

                // Each temperature is a magnitude plus a separate sign word passed through
                // decimalToSign, with scale 1 and no decimals.
                SystemTempC.Text = GetValueByDecimal(tempC, 1, 0, 2, decimalToSign(tempCSign));
                SystemTempF.Text = GetValueByDecimal(tempF, 1, 0, 3, decimalToSign(tempFSign));
                // When voltageInputLocked is set, the frame leaves the voltage entry box and
                // needle alone.
                if (voltageInputLocked == false)
                {
                    if (voltageSetPending)
                    {
                        // A pending entry is compared with the device's set voltage. If the entry
                        // is higher by more than half the min-max span, the box goes back to the
                        // device value. Example: span 0 to 61 gives a limit of 30.5; entered 50
                        // against device 10 is 40, so the box reverts. Entered 12 against 10 is 2,
                        // so the entry is sent. Only a positive difference can revert it.
                        // double.Parse throws on non-numeric text, which skips the rest of the
                        // frame.
                        if ((double.Parse(VoltageSetText.Text) - double.Parse(GetValueByDecimal(setVoltage, Math.Pow(10, voltageDecimal), voltageDecimal, SignificantDigits, 1))) > (maxVoltageValue - minVoltageValue) * 0.5)
                        {
                            VoltageSetText.Text = GetValueByDecimal(setVoltage, Math.Pow(10, voltageDecimal), voltageDecimal, SignificantDigits, 1);
                            // maxVoltageValue is lowered to the value in VoltageMaxText, never
                            // raised, before the needle angle is worked out.
                            if (maxVoltageValue > Convert.ToDouble(VoltageMaxText.Text))
                                maxVoltageValue = Convert.ToDouble(VoltageMaxText.Text);
                            voltageNeedleRotate.Angle = rotateAngle(maxVoltageValue, minVoltageValue, Convert.ToDouble(VoltageSetText.Text));
                            //u设置指令按键样式为红色
                            upButnClickCommandSend(LorneroStringLibrary.SendINSTR_STATE_1, LorneroStringLibrary.statuRed);
                        }
                        else
                        {
                            // Pending is cleared only after the setting has been sent, so the
                            // comparison runs once for each pending entry.
                            SendVoltageSetting();
                            voltageSetPending = false;
                        }
                    }
                    else
                    {
                        // With nothing pending, the box and needle just follow the device's set
                        // voltage.
                        VoltageSetText.Text = GetValueByDecimal(setVoltage, Math.Pow(10, voltageDecimal), voltageDecimal, SignificantDigits, 1);
                        voltageNeedleRotate.Angle = rotateAngle(maxVoltageValue, minVoltageValue, Convert.ToDouble(VoltageSetText.Text));
                    }
                }
                // Same flow as the voltage block, using the current fields and currentInputLocked.
                // Unlike the voltage path, the maximum is not clamped here.
                if (currentInputLocked == false)
                {
                    if (currentSetPending)
                    {
                        // Same half-span test. Example: limits 0 to 12.1 give 6.05; entered 8
                        // against device 1 is 7, so the box reverts.
                        if ((double.Parse(CurrentSetText.Text) - double.Parse(GetValueByDecimal(setCurrent, Math.Pow(10, currentDecimal), currentDecimal, SignificantDigits, 1))) > (maxCurrentValue - minCurrentValue) * 0.5)
                        {
                            CurrentSetText.Text = GetValueByDecimal(setCurrent, Math.Pow(10, currentDecimal), currentDecimal, SignificantDigits, 1);
                            currentNeedleRotate.Angle = rotateAngle(maxCurrentValue, minCurrentValue, Convert.ToDouble(CurrentSetText.Text));
                            //u设置指令按键样式为红色
                            upButnClickCommandSend(LorneroStringLibrary.SendINSTR_STATE_1, LorneroStringLibrary.statuRed);
                        }
                        else
                        {
                            SendCurrentSetting();
                            currentSetPending = false;
                        }
                    }
                    else if (!currentSetPending)
                    {
                        // With nothing pending, the entry box and needle follow the device's set
                        // current.
                        this.CurrentSetText.Text = GetValueByDecimal(setCurrent, Math.Pow(10, currentDecimal), currentDecimal, SignificantDigits, 1);
                        currentNeedleRotate.Angle = rotateAngle(maxCurrentValue, minCurrentValue, Convert.ToDouble(this.CurrentSetText.Text));

                    }

                }
                // Output voltage uses the same scaling as the set voltage, so a change in
                // voltageDecimal affects both.
                this.outVoltage.Text = GetValueByDecimal(outVoltageNum, Math.Pow(10, voltageDecimal), voltageDecimal, SignificantDigits, 1);

                // The X coordinate is the frame counter sampleIndex, which goes up by one for
                // every frame parsed. The voltage and current plots and the exported rows therefore
                // share the same index.
                System.Windows.Point p0 = new System.Windows.Point(sampleIndex, Convert.ToDouble(this.outVoltage.Text));
                // voltagePoints keeps growing for as long as frames arrive. Both voltage chart
                // lines are given the same collection.
                this.voltagePoints.Add(p0);
                this.chartVLine.Points = this.voltagePoints;
                this.chartVLine1.Points = this.voltagePoints;

                // Each export row uses the same sampleIndex as the chart points from this frame.
                excelData.ReadNum = sampleIndex;
                excelData.OutVoltage = outVoltage.Text;

                // Power is read from bytes 19-22 with byteArrayTouint32_t, with its arguments in
                // buffer order.
                UInt16 outCurrentNum = (UInt16)(buff[17] << 8 | buff[18]);

                double outputPower = byteArrayTouint32_t(buff[19], buff[20], buff[21], buff[22]);

                UInt16 inVoltageNum = (UInt16)(buff[23] << 8 | buff[24]);

                // Status words are big-endian pairs at bytes 25-26, 27-28, 29-30 and 31-32. Bytes
                // 33-34 are not read.
                UInt16 lockState = (UInt16)(buff[25] << 8 | buff[26]);
                UInt16 faultinfo = (UInt16)(buff[27] << 8 | buff[28]);
                UInt16 workMode = (UInt16)(buff[29] << 8 | buff[30]);
                UInt16 outState = (UInt16)(buff[31] << 8 | buff[32]);

                // Only the value 1 shows as locked; any other value shows unlocked. The serial and
                // Wifi indicators are always set together.
                if (lockState == 1)
                {
                    lockText.Content = this.FindResource("LockSwitchOn").ToString();
                    ButtonLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statlowCtrlOn);
                    WifiLockText.Content = this.FindResource("LockSwitchOn").ToString();
                    WifiButtonLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statlowCtrlOn);
                }
                else
                {
                    lockText.Content = this.FindResource("LockSwitchOff").ToString();
                    ButtonLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                    WifiLockText.Content = this.FindResource("LockSwitchOff").ToString();
                    WifiButtonLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                }

                // Same on/off display as the 0x12 control reply, but no scan or test is started
                // from here.
                if (outState == 0)
                {
                    isOutputOn = false;

                    Style basicStyle = (Style)this.FindResource("GreenButton");
                    OpenButton.Style = basicStyle;
                    OpenBorder.Background = ChangeSignalLamp(LorneroStringLibrary.statuCtrlOff);
                }
                else
                {
                    isOutputOn = true;

                    //u设置指令按键样式为红色
                    Style basicStyle = (Style)this.FindResource("RedButton");
                    OpenButton.Style = basicStyle;
                    OpenBorder.Background = ChangeSignalLamp(LorneroStringLibrary.statuDigit);
                }

                // Bytes 17 and 18 hold the output current, scaled by the current decimal places.
                outCurrent.Text = GetValueByDecimal(outCurrentNum, Math.Pow(10, currentDecimal), currentDecimal, SignificantDigits, 1);
                System.Windows.Point p1 = new System.Windows.Point(sampleIndex, Convert.ToDouble(this.outCurrent.Text));
                this.currentPoints.Add(p1);
                this.chartALine.Points = this.currentPoints;
                this.chartALine1.Points = this.currentPoints;

                excelData.OutCurrent = outCurrent.Text;

                // Power is scaled with powerDecimal, which is set by the product frame or the
                // range switch below.
                outPower.Text = GetValueByDecimal(outputPower, Math.Pow(10, powerDecimal), powerDecimal, SignificantDigits, 1);
                // Input voltage always uses scale 100 and 2 decimals, whatever the product.
                inVoltage.Text = GetValueByDecimal(inVoltageNum, 100, 2, 4, 1);

                // maxTextVoltageValue starts from maxVoltageValue0 on each frame. It is then
                // capped at the input voltage minus 1.01, but only when that result is positive.
                // Example: maxVoltageValue0 61 and input 24.00 give 22.99. Input 1.00 gives a
                // negative result, so the value stays 61.
                maxTextVoltageValue = maxVoltageValue0;
                if (Convert.ToDouble(inVoltage.Text) - 1.01 > 0)
                {
                    if (maxTextVoltageValue > Convert.ToDouble(inVoltage.Text) - 1.01)
                    {
                        maxTextVoltageValue = Convert.ToDouble(inVoltage.Text) - 1.01;
                    }
                    else
                    {
                        maxTextVoltageValue = maxVoltageValue0;
                    }
                }



                // Values other than 0 and 1 leave both mode lamps as they were.
                if (workMode == 0)
                {
                    //恒压
                    ConstantVoltageLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statlowCtrlOn);
                    ConstantCurrentLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                }
                else if (workMode == 1)
                {
                    //恒流
                    ConstantCurrentLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statlowCtrlOn);
                    ConstantVoltageLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                }

                // 0 lights Normal, 1 lights over-voltage, 2 lights over-current, and any other
                // value, such as 7, lights over-temperature.
                if (faultinfo == 0)
                {
                    //无异常
                    NormalLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statlowCtrlOn);
                    OverVoltageLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                    OverCurrentLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                    OverTempLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                }
                else if (faultinfo == 1)
                {
                    //过压异常
                    NormalLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNormal);
                    OverVoltageLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuYellow);
                    OverCurrentLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                    OverTempLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                }
                else if (faultinfo == 2)
                {
                    //过流异常
                    NormalLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNormal);
                    OverVoltageLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                    OverCurrentLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuYellow);
                    OverTempLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                }
                else
                {
                    //过温异常
                    NormalLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNormal);
                    OverVoltageLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                    OverCurrentLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuNo);
                    OverTempLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuYellow);
                }

                // The range word is only read for the product whose code equals IOUT_RangeText.
                if (productCode == LorneroStringLibrary.IOUT_RangeText)
                {
                    #region 输出范围
                    // Bytes 35-36, big-endian.
                    int currentRange = ((buff[35] << 8) + buff[36]);
                    // The meters are reset only when the reported range differs from IOUT_Range,
                    // so repeated frames with the same range do not redraw.
                    if (currentRange != IOUT_Range)
                    {
                        // 0 selects the lower range, with 4 current decimals and a 6.1 limit. Any
                        // nonzero value selects 3 current decimals and a 12.1 limit. Both use 3
                        // voltage and power decimals and a 61 voltage limit.
                        if (currentRange == 0)
                        {
                            //设为6A
                            IOUT_Range = currentRange;
                            // These decimals change how every later reading is scaled, starting
                            // with this frame's battery fields and the next frame's outputs.
                            currentDecimal = 4;
                            voltageDecimal = 3;
                            powerDecimal = 3;
                            maxCurrentValue0 = maxCurrentValue = 6.1;
                            maxVoltageValue0 = maxVoltageValue = 61;
                            minCurrentValue0 = 0;
                            minVoltageValue0 = 0;
                            IoutRangeButton.Content = LorneroStringLibrary.IoutRange_change6A;

                            //判断指令参数
                            CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, SignificantDigits);
                            // Both meters are redrawn from zero up to the new maxima.
                            RedrawMeters(0, maxVoltageValue0, 0, maxCurrentValue0);
                        }
                        else
                        {
                            //设为12A
                            IOUT_Range = currentRange;
                            currentDecimal = 3;
                            voltageDecimal = 3;
                            powerDecimal = 3;
                            maxCurrentValue0 = maxCurrentValue = 12.1;
                            maxVoltageValue0 = maxVoltageValue = 61;
                            minCurrentValue0 = 0;
                            minVoltageValue0 = 0;
                            IoutRangeButton.Content = LorneroStringLibrary.IoutRange_change12A;

                            //判断指令参数
                            CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, SignificantDigits);
                            RedrawMeters(0, maxVoltageValue0, 0, maxCurrentValue0);
                        }
                    }
                    #endregion
                }

                //电池状态
                UInt16 system_batt_sta = (UInt16)((buff[59] << 8) + buff[60]);

                // Zero shows discharging with the lamp off; any other value shows charging.
                if (system_batt_sta == 0)
                {
                    this.BatteryState.Text = this.FindResource("BatteryReleasing").ToString();
                    //关闭LED
                    this.BatteryLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statuOff);
                }
                else
                {
                    this.BatteryState.Text = this.FindResource("BatteryCharging").ToString();
                    this.BatteryLamp.Background = ChangeSignalLamp(LorneroStringLibrary.statlowCtrlOn);
                }

                //电池电压
                BatteryVoltageText.Text = GetValueByDecimal((UInt16)((buff[61] << 8) + buff[62]), Math.Pow(10, 2), 2, 4, 1);

                //电池端温度
                if (decimalToSign((buff[63] << 8) + buff[64]) == -1)
                {
                    // When the sign word gives -1, the magnitude in bytes 65-66 is negated. Below
                    // -40, fixed texts are shown instead of numbers. Example: magnitude 45 gives
                    // -45, so the fixed texts appear; 30 gives -30, which is formatted.
                    int t = ((buff[65] << 8) + buff[66]) * decimalToSign((buff[63] << 8) + buff[64]);
                    if (t < -40)
                    {
                        BatteryTempC.Text = LorneroStringLibrary.BatteryTempCText;
                        BatteryTempF.Text = LorneroStringLibrary.BatteryTempFText;
                    }
                    else
                    {
                        BatteryTempC.Text = GetValueByDecimal((UInt16)((buff[65] << 8) + buff[66]), 1, 0, 2, decimalToSign((buff[63] << 8) + buff[64]));
                        BatteryTempF.Text = GetValueByDecimal((UInt16)((buff[69] << 8) + buff[70]), 1, 0, 3, decimalToSign((buff[67] << 8) + buff[68]));
                    }
                }
                else
                {
                    // For a non-negative sign, Celsius and Fahrenheit are formatted straight from
                    // their own magnitude and sign pairs.
                    BatteryTempC.Text = GetValueByDecimal((UInt16)((buff[65] << 8) + buff[66]), 1, 0, 2, decimalToSign((buff[63] << 8) + buff[64]));
                    BatteryTempF.Text = GetValueByDecimal((UInt16)((buff[69] << 8) + buff[70]), 1, 0, 3, decimalToSign((buff[67] << 8) + buff[68]));
                }

                //电池Ah数
                //电池Wh数
                double system_batt_ah = byteArrayTouint32_t(buff[71], buff[72], buff[73], buff[74]);
                // Ah and Wh are 32-bit values from bytes 71-74 and 75-78. Both are shown with
                // scale 1000 and 3 decimals.
                double system_batt_wh = byteArrayTouint32_t(buff[75], buff[76], buff[77], buff[78]);

                BatteryAhText.Text = GetValueByDecimal(system_batt_ah, 1000, 3, 6, 1);
                BatteryWhText.Text = GetValueByDecimal(system_batt_wh, 1000, 3, 6, 1);

                excelData.OutAh = BatteryAhText.Text;
                excelData.OutWh = BatteryWhText.Text;

                // The format holds only minutes, seconds and tenths, so rows an hour apart get the
                // same time text.
                excelData.ReadTime = DateTime.Now.ToString("mm:ss.f");

                // A row is added only when the whole frame parsed. sampleIndex moves on only then
                // as well.
                excelDataModels.Add(excelData);
                sampleIndex += 1;

                // Test modes 1 and 3 are checked before scans, which is the reverse of the order
                // used in HandleControlFrame.
                if (primaryTestMode == 1 || primaryTestMode == 3)
                {
                    primaryStepCount += 1;

                    RefreshSelectedStepIndex();
                    // Each frame counts as one tick of the current step; currentStep is 1-based.
                    // Example: Delayed "5" moves on at the fifth frame. A Delayed that is not a
                    // number throws and is dropped.
                    if (primaryStepCount >= int.Parse(testData[currentStep - 1].Delayed))
                    {
                        AdvanceToNextStep();
                    }
                }
                else if (activeScanKind == 1 || activeScanKind == 2)
                {
                    // Scans count frames the same way against scanDelaySeconds.
                    scanStepIndex += 1;

                    if (scanStepIndex >= scanDelaySeconds)
                    {
                        dotPlotCommandUpdate();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// u串口传输之状态信息接收 
        /// </summary>
        private void ProcessProductFrame(byte[] buff)
        {
            try
            {
                // Only 10-byte and 13-byte frames are taken. Only 13-byte frames carry a version.
                if (buff.Length == 10 || buff.Length == 13)
                {
                    //u输出范围
                    UInt32 modelHigh = buff[8];
                    // The model code is bytes 7 and 8 with byte 8 as the high byte. Example: 0x10,
                    // 0x27 gives 0x2710, so productCode becomes "10000".
                    modelHigh = modelHigh << 8;
                    if (buff.Length == 13)
                    {
                        UInt32 versionHigh = buff[12];
                        versionHigh <<= 8;
                        // The version is little-endian at bytes 11-12, in hundredths. Example:
                        // 0x7B, 0x00 gives 123 / 100.0 = 1.23, shown as "+1.23". 99.00 and above,
                        // and 10-byte frames, get the fixed out-of-range text.
                        double version = (versionHigh + buff[11]) / 100.0;
                        if (version >= 99.0)
                        {
                            versionText = "超过范围";
                        }
                        else
                        {
                            versionText = "+" + version.ToString("0.00").Replace("-", "-");
                        }
                    }
                    else
                    {
                        versionText = "超过范围";
                    }

                    productCode = (modelHigh + buff[7]).ToString();

                    //u输出序列
                    firmwareDeviceSn = (byteArrayTouint32_t(buff[6], buff[5], buff[4], buff[3])).ToString().PadLeft(8, '0');
                    // List.Find returns null when no ModelID matches.
                    selectedProduct = productList.Find(x => x.ModelID == productCode);
                    // With an unknown model, matching is run again and a status command is sent.
                    // The method returns before the scale fields are touched, so the earlier
                    // decimals and limits stay.
                    if (selectedProduct == null)
                    {
                        deviceMatchingCalls();
                        upButnClickCommandSend(LorneroStringLibrary.SendINSTR_STATE_1, StringResources.StringLookup.GetString(3920));
                        return;
                    }
                    // These fields set the scaling and needle range used by every later
                    // measurement frame.
                    currentDecimal = selectedProduct.currentDecimal;
                    voltageDecimal = selectedProduct.voltageDecimal;
                    powerDecimal = selectedProduct.powerDecimal;
                    maxCurrentValue = maxCurrentValue0 = selectedProduct.maxCurrentValue;
                    maxVoltageValue = maxVoltageValue0 = selectedProduct.maxVoltageValue;
                    minCurrentValue = selectedProduct.minCurrentValue;
                    minVoltageValue = selectedProduct.minVoltageValue;

                    // The whole canvas is turned on, while the basic, output, senior canvases and
                    // their buttons stay off after a model match.
                    deviceInitIndicators();
                    this.AllCanvas.IsEnabled = true;
                    //基本设置画布
                    this.BasicCanvas.IsEnabled = false;
                    this.OutMsgCanvas.IsEnabled = false;
                    this.SeniorButton.IsEnabled = false;
                    this.BasicButton.IsEnabled = false;
                    this.SeniorCanvas.IsEnabled = false;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 固件升级数据接收
        /// </summary>
        private byte[] ReadSerialBytes()
        {
            // When nothing is waiting, or a read fails, a fresh 64-byte array is returned instead
            // of the bytes read.
            byte[] buff = new byte[64];
            try
            {
                if (ComPort.BytesToRead == 0)
                {
                    return buff;
                }
                // The 10 ms pause lets more of a reply arrive before the count is taken.
                Thread.Sleep(10);
                // The array is sized to the count taken after the pause. Bytes that arrive later
                // stay queued for the next call.
                int length = ComPort.BytesToRead;
                byte[] buf = new byte[length];
                ComPort.Read(buf, 0, length);
                return buf;
            }
            catch (Exception)
            {
            }
            return buff;
        }

        /// <summary>
        /// 固件升级数据之升级后状态接收
        /// </summary>
        private void SendNextUpdateChunk(byte[] buff)
        {
            try
            {
                // The watchdog is stopped on every reply. The branches below only change its
                // interval; in this method, only the catch starts it again.
                responseTimer.Stop();
                // The reply is compared as display text from ByteDisplay against two fixed reply
                // strings.
                string nowRec = ByteDisplay(buff);
                // The first reply is accepted only while upgradeOffset is 0. It sends block 0,
                // then moves the offset on before the percentage is worked out. Example: a
                // 6400-byte image shows 64 / 6400 = 1%.
                if (nowRec == "AA4D000100000155" && upgradeOffset == 0)
                {
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    notificationStatus((string)this.FindResource("Inprogress") + (string)this.FindResource("SystemUpdate") + ". " + (string)this.FindResource("SoftwareUpdatePool3") + StringResources.StringLookup.GetString(3486));
                    Byte[] data = new byte[64];
                    System.Buffer.BlockCopy(upgradeBytes, upgradeOffset, data, 0, 64);
                    // BlockCopy needs 64 whole bytes from upgradeOffset; if fewer are left it
                    // throws, and the catch restarts the watchdog.
                    upgradeOffset = upgradeOffset + 64;
                    double percentage = (upgradeOffset / (double)upgradeLength) * 100;
                    UpProgressBar(percentage, LorneroStringLibrary.statuOK);
                    SendPortData(data, true, false);
                }
                else if (nowRec == "AA4D0007000005A1" && upgradeOffset < upgradeLength)
                {
                    // Later acknowledgements each send the next 64-byte block while the offset is
                    // below upgradeLength.
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    System.Threading.Thread.Sleep(1);
                    Byte[] data = new byte[64];
                    System.Buffer.BlockCopy(upgradeBytes, upgradeOffset, data, 0, 64);
                    // Here the percentage is worked out before the offset moves on, the reverse of
                    // the first branch.
                    double percentage = upgradeOffset / (double)upgradeLength * 100;
                    UpProgressBar(percentage, LorneroStringLibrary.statuOK);
                    SendPortData(data, true, false);
                    upgradeOffset = upgradeOffset + 64;
                    // 100% shows once the offset reaches the last block. Example: with 6400 bytes,
                    // sending at 6272 moves the offset to 6336, which is at least 6400 - 64.
                    if (upgradeOffset >= upgradeLength - 64)
                    {
                        UpProgressBar(100, LorneroStringLibrary.statuOK);
                    }
                }
                else if (upgradeOffset >= upgradeLength)
                {
                    // Once the whole image has been sent, any further reply ends the upgrade. It
                    // sends the switch command, blocks the calling thread for 3 seconds, and then
                    // runs device matching again.
                    isFirmwareDownloaded = false;
                    double percentage = 100;
                    UpProgressBar(percentage, LorneroStringLibrary.statuOK);
                    sendSwitchCommand(true);
                    System.Threading.Thread.Sleep(3000);
                    deviceMatchingCalls();
                }
            }
            catch (Exception)
            {
                // The watchdog is started again, so its timeout still ends the upgrade.
                responseTimer.Start();
            }
        }
    }
}
