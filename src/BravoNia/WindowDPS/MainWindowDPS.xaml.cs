/*
 * Decodes reply frames from a serially connected power supply and reflects them in this window,
 * its charts and its settings dialog. ListenToTheSerialPortDPS dispatches on frame length. A
 * 13-byte identification reply loads the matching product model's limits, resets the display and
 * sends a lock write. 25-byte reading frames are queued to the dispatcher for ApplyReadingFrame,
 * 21-byte settings frames open the settings dialog, and 8-byte write acknowledgements go to
 * HandleStatusFrame and HandleSettingsAck. The expected order is identification, then the lock
 * acknowledgement that starts readTimer, then periodic readings that also drive test steps and
 * scans through the testState and scanMode fields.
 */
namespace BravoNia.WindowDPS
{
    using Model;
    using System;
    using System.IO.Ports;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class MainWindowDPS : Window
    {
        #region 处理串口数据

        // 运行读取数据的方法。
        private void ListenToTheSerialPortDPS(byte[] bReceMsg)
        {
            // Any exception thrown by a branch or the handlers it calls directly is caught and
            // ignored here. Processing of that one frame stops where it failed, and the listener
            // keeps taking later frames.
            try
            {
                // The 13-byte reply counts as the identification frame only while
                // isWaitingIdentificationReply is set. A later 13-byte frame matches none of the
                // branches and is dropped, since the others need 25 or 21 bytes.
                if (bReceMsg.Length == 13 && isWaitingIdentificationReply)
                {
                    isOnline = true;
                    //缓存自启读取命令帧，不重发。
                    isWaitingIdentificationReply = false;
                    // timeOut is stopped here once the identification reply arrives, and again in
                    // HandleStatusFrame when the lock reply arrives.
                    timeOut.Stop();
                    // Bytes 7–8 form a big-endian 16-bit model code that is compared as a decimal
                    // string against productValue. For example, bytes 0x04 and 0xD2 give 1234,
                    // which becomes "1234".
                    string productValue = (bReceMsg[7] << 8 | bReceMsg[8]).ToString();
                    // Find returns null when no model in productModelList has that code, and the
                    // next branch handles that case.
                    currentProductModel = productModelList.Find(x => x.productValue == productValue);
                    if (currentProductModel == null)
                    {
                        //上机解析错误
                        OnlineCloseConfig();
                        ShowMessage("UpParserError", "ProductioUnidentified");
                        return;
                    }
                    // Bytes 9–10 hold the version times ten. For example, 0x00 and 0x0F give 15,
                    // which becomes 1.5 before versionFormat is applied. The culture's
                    // localSeparator is then swapped for decimalPoint so the shown version is
                    // independent of regional settings.
                    firmwareVersion = versionPrefix + ((bReceMsg[9] << 8 | bReceMsg[10]) / 10.0).ToString(versionFormat).Replace(localSeparator, decimalPoint);
                    // The model's decimals and limits must be copied before ResetOnlineDisplay,
                    // because that method formats every placeholder and scale from these fields.
                    currentDecimal = currentProductModel.currentDecimal;
                    voltageDecimal = currentProductModel.voltageDecimal;
                    powerDecimal = currentProductModel.powerDecimal;
                    // The fields ending in 0 keep the model's own limits. maxVoltageValue is a
                    // working copy that ApplyReadingFrame can lower later.
                    maxCurrentValue0 = maxCurrentValue = currentProductModel.maxCurrentValue;
                    maxVoltageValue0 = maxVoltageValue = currentProductModel.maxVoltageValue;
                    minCurrentValue0 = currentProductModel.minCurrentValue;
                    minVoltageValue0 = currentProductModel.minVoltageValue;
                    // ResetOnlineDisplay sets BrightSlider to 0, so the brightness from this frame
                    // has to be applied after the call, not before.
                    ResetOnlineDisplay();

                    // Bytes 5–6 carry the brightness. Bytes 3–4 carry the output state, 1 on and 0
                    // off; any other value leaves outputEnabled and the button as they were.
                    int brightness = (bReceMsg[5] << 8 | bReceMsg[6]);
                    BrightSlider.Value = brightness;
                    int outputState = (bReceMsg[3] << 8 | bReceMsg[4]);
                    if (outputState == 1)
                    {
                        outputEnabled = true;
                        OpenBorder.Background = ChangeSignalLamp("#216d39");
                        OpenButton.Style = (Style)FindResource("LineButton");
                    }
                    else if (outputState == 0)
                    {
                        OpenButton.Style = (Style)FindResource("LineButton1");
                        OpenBorder.Background = ChangeSignalLamp("#2b3238");
                        outputEnabled = false;
                    }
                    // The flag is raised before sending so that HandleStatusFrame accepts the
                    // acknowledgement. The frame writes value 1 to register 6, the same register
                    // and value that the lock branch there waits for.
                    isWaitingLockReply = true;
                    byte[] sendMsg = new byte[8] { 1, 6, 0, 6, 0, 1, 0, 0 };
                    SendPortData(sendMsg, true);
                }
                else if (bReceMsg.Length == 25)
                {
                    //20H
                    QueueFrameUpdate(bReceMsg);
                }
                else if (bReceMsg.Length == 21)
                {
                    //7FH
                    ShowSettingsFrame(bReceMsg);
                }
                else if (bReceMsg.Length == 8)
                {
                    //写寄存器应答
                    HandleStatusFrame(bReceMsg);
                    // Both handlers receive every 8-byte frame and each filters by register.
                    // HandleStatusFrame acts on 6, 35, 73, 79 and 9, and HandleSettingsAck acts on
                    // 80 through 224, so the two never act on the same register.
                    HandleSettingsAck(bReceMsg);
                }
            }
            catch (Exception)
            {
            }
        }

        // 运行读取数据初始化的方法。
        private void ResetOnlineDisplay()
        {
            // A failure at any step, such as a missing resource or a null currentProductModel,
            // skips all the steps after it.
            try
            {
                NotOnlineText.Content = FindResource("NotOnline").ToString();
                NotOnlineLamp.Background = ChangeSignalLamp("#216D39");
                // The decimal point is inserted 4 − decimals characters in. With 2 decimals this
                // gives "99.99", and with 3 it gives "9.999". A decimal count above 4 makes Insert
                // throw, which ends the reset at that point.
                string placeholder = "9999";
                ProductNameText.Text = currentProductModel.name;
                FirmVersionNumberText.Text = firmwareVersion;
                VoltageSetText.Text = placeholder.Insert(4 - voltageDecimal, decimalPoint);
                CurrentSetText.Text = placeholder.Insert(4 - currentDecimal, decimalPoint);
                //设置默认角度，用于修正指针刻度偏差。
                voltagePointerRotate.Angle = 40;
                currentPointerRotate.Angle = 40;
                BrightSlider.Value = 0;
                inVoltage.Text = outVoltage.Text = placeholder.Insert(4 - voltageDecimal, decimalPoint);
                outCurrent.Text = placeholder.Insert(4 - currentDecimal, decimalPoint);
                outPower.Text = powerPlaceholder + decimalPoint + powerPlaceholder;
                
                // Both dials are drawn from 0 up to the model maxima held in the fields ending in
                // 0, not up to a possibly lowered maxVoltageValue.
                DrawScale(0, maxVoltageValue0, 0, maxCurrentValue0);
                //初始话默认界面数据。
                CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, 4);
                VoltageMaxText.Text = GetJudgeValue(maxVoltageValue0.ToString(), maxVoltageValue0, minVoltageValue, voltageDecimal, 4);

                VScanStartVoltageText.Text = placeholder.Insert(4 - voltageDecimal, decimalPoint);
                VScanStopVoltageText.Text = placeholder.Insert(4 - voltageDecimal, decimalPoint);
                VScanProgressVoltageText.Text = placeholder.Insert(4 - voltageDecimal, decimalPoint);
                VScanOutCurrentText.Text = placeholder.Insert(4 - currentDecimal, decimalPoint);

                CScanOutVoltageText.Text = placeholder.Insert(4 - voltageDecimal, decimalPoint);
                CScanStartCurrentText.Text = placeholder.Insert(4 - currentDecimal, decimalPoint);
                CScanStopCurrentText.Text = placeholder.Insert(4 - currentDecimal, decimalPoint);
                CScanProgressCurrentText.Text = placeholder.Insert(4 - currentDecimal, decimalPoint);

                // Stored test rows are passed through GetJudgeValue again with the newly
                // identified model's limits and decimal count. Entries made for another model are
                // therefore reformatted for this one.
                for (int i = 0; i < testDataList.Count; i++)
                {
                    testDataList[i].Voltage = GetJudgeValue(testDataList[i].Voltage, maxVoltageValue0, minVoltageValue0, voltageDecimal, 4);
                    testDataList[i].Current = GetJudgeValue(testDataList[i].Current, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);
                }
                // The rows are changed in place rather than added or removed, so the grid is told
                // to re-read its items.
                TestDataGrid.Items.Refresh();
                TestDataGrid.SelectedIndex = 0;
                //添加折线图绘制数据点。
                Point VPoint = new Point(0, 0);
                voltagePoints.Add(VPoint);
                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;

                Point APoint = new Point(0, 0);
                currentPoints.Add(APoint);
                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;
            }
            catch (Exception)
            {

            }
        }

        // 处理写寄存器后机器返回的应答帧。
        private void HandleStatusFrame(byte[] bReceMsg)
        {
            try
            {
                if (bReceMsg.Length == 8)
                {
                    // Write acknowledgements carry the register in bytes 2–3 and the written value
                    // in bytes 4–5, big-endian. For example, 01 06 00 06 00 01 gives register 6
                    // and value 1.
                    int register = (bReceMsg[2] << 8 | bReceMsg[3]);
                    int registerValue = (bReceMsg[4] << 8 | bReceMsg[5]);
                    if (register == 6)
                    {
                        //上锁应答，开始读取数据。
                        if (isWaitingLockReply && registerValue == 1)
                        {
                            isWaitingLockReply = false;
                            timeOut.Stop();
                            // Controls are enabled and polling starts only after the lock is
                            // confirmed. readTimerRunning is kept equal to the timer's state each
                            // time it is started here.
                            AllCanvas.IsEnabled = true;
                            lockText.Content = FindResource("Lock").ToString();
                            ButtonLamp.Background = ChangeSignalLamp("#216D39");
                            readTimer.Start();
                            readTimerRunning = true;
                        }
                    }
                    else if (register == 35)
                    {
                        // An acknowledgement of register 35 closes the settings view and restarts
                        // polling, in the same way as the lock branch.
                        settingsWindow.Hide();
                        readTimer.Start();
                        readTimerRunning = true;
                        quickLamp.Background = ChangeSignalLamp("#853B11");
                    }
                    else if (register == 73)
                    {
                        //电压扫描停止。
                        SetControlsEnabled(true);
                        VoltageScanningLamp.Background = ChangeSignalLamp("#853B11");
                        VoltageScanStopBorder.IsEnabled = false;
                        VoltageScanStopBorder.Background = ChangeSignalLamp("");
                        ElectricCurrentRunBorder.Background = ChangeSignalLamp("");
                        VoltageScanCanvas.IsEnabled = true;
                        CurrentScanCanvas.IsEnabled = true;
                        VoltageScanBorder.BorderBrush = ChangeSignalLamp("#2b3238");
                    }
                    else if (register == 79)
                    {
                        //电流扫描停止。
                        SetControlsEnabled(true);
                        CurrentScanningLamp.Background = ChangeSignalLamp("#853B11");
                        ElectricCurrentStopBorder.IsEnabled = false;
                        ElectricCurrentStopBorder.Background = ChangeSignalLamp("");
                        VoltageScanRunBorder.Background = ChangeSignalLamp("");
                        VoltageScanCanvas.IsEnabled = true;
                        CurrentScanCanvas.IsEnabled = true;
                        CurrentScanBorder.BorderBrush = ChangeSignalLamp("#2b3238");
                    }
                    else if (register == 9)
                    {
                        //输出开关应答。
                        if (registerValue == 0)
                        {
                            outputEnabled = false;
                            OpenBorder.Background = ChangeSignalLamp("#2b3238");
                            OpenButton.Style = (Style)FindResource("LineButton1");
                        }
                        else
                        {
                            outputEnabled = true;
                            OpenBorder.Background = ChangeSignalLamp("#216d39");
                            OpenButton.Style = (Style)FindResource("LineButton");
                            // Once output is confirmed on, the pending scan or test is started.
                            // scanMode is checked before testState, so a pending scan wins if
                            // both are set.
                            if (scanMode == 1)
                            {
                                StartVoltageScan();
                            }
                            else if (scanMode == 2)
                            {
                                StartCurrentScan();
                            }
                            else if (testState == 1)
                            {
                                StartAutomaticTest();
                            }
                            else if (testState == 2)
                            {
                                ExecuteTestStep();
                            }
                            else if (testState == 3)
                            {
                                ResumeTest();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // 设置写入成功后，同步设置窗口的显示值。
        private void HandleSettingsAck(byte[] bReceMsg)
        {
            try
            {
                if (bReceMsg.Length == 8)
                {
                    int register = (bReceMsg[2] << 8 | bReceMsg[3]);
                    // Any acknowledgement in the range 80–224 counts as success for the whole
                    // settings write. All eight pending ...W text boxes are copied into the
                    // displayed fields, whichever register was echoed.
                    if (register >= 80 && register <= 224)
                    {
                        settingsWindow.VSETDataText.Text = settingsWindow.VSETDataTextW.Text;
                        settingsWindow.ISETDataText.Text = settingsWindow.ISETDataTextW.Text;
                        settingsWindow.SOVPDataText.Text = settingsWindow.SOVPDataTextW.Text;
                        settingsWindow.SOCPDataText.Text = settingsWindow.SOCPDataTextW.Text;
                        settingsWindow.SOPPDataText.Text = settingsWindow.SOPPDataTextW.Text;
                        settingsWindow.BLEDDataText.Text = settingsWindow.BLEDDataTextW.Text;
                        settingsWindow.MPREDataText.Text = settingsWindow.MPREDataTextW.Text;
                        settingsWindow.SINTDataText.Text = settingsWindow.SINTDataTextW.Text;
                        // The confirm and write buttons are re-enabled only after the device
                        // acknowledges.
                        settingsWindow.SureButton.IsEnabled = true;
                        settingsWindow.WriteButtonBorder.IsEnabled = true;
                        settingsWindow.WriteButtonBorder.Background = ChangeSignalLamp("#2b3238");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // 在界面线程中处理读取到的数据帧。
        private void QueueFrameUpdate(byte[] bReceMsg)
        {
            try
            {
                // BeginInvoke queues the update on the window's dispatcher and returns without
                // waiting. The frame's controls and charts are therefore touched on the UI thread,
                // in arrival order.
                this.Dispatcher.BeginInvoke(new Action(() => ApplyReadingFrame(bReceMsg)));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does the same as QueueFrameUpdate but at DispatcherPriority.Send, ahead of
        /// normal-priority dispatcher work, and without a try around the call.
        /// </summary>
        private void PostFrame(byte[] bReceMsg)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(ApplyReadingFrame), bReceMsg);
        }

        //读取当前的电压或电流值。
        private void ApplyReadingFrame(byte[] bReceMsg)
        {
            try
            {
                ExcelDataModelDPS excelData = new ExcelDataModelDPS();
                // The frame layout is big-endian pairs: set voltage 3–4, set current 5–6, output
                // voltage 7–8, output current 9–10, input voltage 13–14, lock 15–16, protection
                // 17–18, mode 19–20 and output 21–22. Bytes 11–12 are not read.
                int setVoltageNum = (bReceMsg[3] << 8 | bReceMsg[4]);
                int setCurrentNum = (bReceMsg[5] << 8 | bReceMsg[6]);
                int outVoltageNum = (bReceMsg[7] << 8 | bReceMsg[8]);
                int outCurrentNum = (bReceMsg[9] << 8 | bReceMsg[10]);
                int inVoltageNum = (bReceMsg[13] << 8 | bReceMsg[14]);
                int modeNum = (bReceMsg[19] << 8 | bReceMsg[20]);
                int protectedNum = (bReceMsg[17] << 8 | bReceMsg[18]);
                int outputNum = (bReceMsg[21] << 8 | bReceMsg[22]);
                int lockNum = (bReceMsg[15] << 8 | bReceMsg[16]);

                // While the user is typing, the set-voltage box is left alone. After a user's
                // write is pending, the typed value is checked against the device's echo. If the
                // typed value is higher by more than half the range (for example, range 0–30,
                // typed 20.00 and echoed 3.00 gives 17 > 15), the box reverts and a message is
                // shown. Any smaller or negative difference resends the value instead.
                if (!isVoltageEditing)
                {
                    if (isVoltageSetPending)
                    {
                        double diffValue = double.Parse(VoltageSetText.Text) - double.Parse(FormatRegisterValue(setVoltageNum, Math.Pow(10, voltageDecimal), voltageDecimal, 4, 1));
                        if (diffValue > (maxVoltageValue - minVoltageValue) * 0.5)
                        {
                            VoltageSetText.Text = FormatRegisterValue(setVoltageNum, Math.Pow(10, voltageDecimal), voltageDecimal, 4, 1);
                            // On a revert, maxVoltageValue is also capped at the value shown in
                            // VoltageMaxText, which narrows the range used for the pointer angle
                            // and later difference checks.
                            if (maxVoltageValue > double.Parse(VoltageMaxText.Text))
                            {
                                maxVoltageValue = double.Parse(VoltageMaxText.Text);
                            }
                            voltagePointerRotate.Angle = GetPointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
                            ShowMessage("UpParserError", "LipError");
                        }
                        else
                        {
                            ResendVoltageSetting();

                            // Clearing the flag sends later frames to the plain display branch,
                            // which mirrors the device's set value.
                            isVoltageSetPending = false;
                        }

                    }
                    else if (isVoltageSetPending == false)
                    {
                        VoltageSetText.Text = FormatRegisterValue(setVoltageNum, Math.Pow(10, voltageDecimal), voltageDecimal, 4, 1);
                        voltagePointerRotate.Angle = GetPointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
                    }
                }

                if (isCurrentEditing == false)
                {

                    // The current handling mirrors the voltage check but does not cap
                    // maxCurrentValue.
                    if (isCurrentSetPending == true)
                    {
                        double diffValue = double.Parse(CurrentSetText.Text) - double.Parse(FormatRegisterValue(setCurrentNum, Math.Pow(10, currentDecimal), currentDecimal, 4, 1));
                        if (diffValue > (maxCurrentValue - minCurrentValue) * 0.5)
                        {
                            CurrentSetText.Text = FormatRegisterValue(setCurrentNum, Math.Pow(10, currentDecimal), currentDecimal, 4, 1);
                            currentPointerRotate.Angle = GetPointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
                            ShowMessage("UpParserError", "LipError");
                        }
                        else
                        {
                            ResendCurrentSetting();
                            isCurrentSetPending = false;
                        }
                    }
                    else if (isCurrentSetPending == false)
                    {
                        CurrentSetText.Text = FormatRegisterValue(setCurrentNum, Math.Pow(10, currentDecimal), currentDecimal, 4, 1);
                        currentPointerRotate.Angle = GetPointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
                    }

                }

                outVoltage.Text = FormatRegisterValue(outVoltageNum, Math.Pow(10, voltageDecimal), voltageDecimal, 4, 1);
                Point VPoint = new Point(readCount, double.Parse(outVoltage.Text));
                voltagePoints.Add(VPoint);
                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;
                // The row is added to excelDataList only at the end. If a parse fails before that,
                // the reading is not logged and readCount does not advance.
                excelData.ReadNum = readCount;
                excelData.OutVoltage = outVoltage.Text;
                // Lock value 1 shows locked, and any other value shows unlocked.
                if (lockNum == 1)
                {
                    lockText.Content = FindResource("Lock").ToString();
                    ButtonLamp.Background = ChangeSignalLamp("#216D39");
                }
                else
                {
                    lockText.Content = FindResource("Unlock").ToString();
                    ButtonLamp.Background = ChangeSignalLamp("#853B11");
                }
                outCurrent.Text = FormatRegisterValue(outCurrentNum, Math.Pow(10, currentDecimal), currentDecimal, 4, 1);
                Point APoint = new Point(readCount, double.Parse(outCurrent.Text));
                currentPoints.Add(APoint);
                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;
                excelData.OutCurrent = outCurrent.Text;
                // Power is computed from the rounded display texts, not from the raw counts. For
                // example, 2.000 × 12.00 gives 24, which is passed to FormatPower as "24".
                outPower.Text = FormatPower((double.Parse(outCurrent.Text) * double.Parse(outVoltage.Text)).ToString());
                inVoltage.Text = FormatRegisterValue(inVoltageNum, Math.Pow(10, voltageDecimal), voltageDecimal, 4, 1);
                //判断程控电源的电压是否大于输入的电压值，防止造成损坏。
                maxTextVoltageValue = maxVoltageValue0;
                if (double.Parse(inVoltage.Text) - 1.01 > 0)
                {
                    if (currentProductModel.name.Equals("LD-DP121"))
                    {
                        maxTextVoltageValue = maxVoltageValue0;
                    }
                    else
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
                }

                // Mode value 0 lights constant voltage and 1 lights constant current. Any other
                // value leaves both lamps as they were.
                if (modeNum == 0)
                {
                    ConstantVoltageLamp.Background = ChangeSignalLamp("#216D39");
                    ConstantCurrentLamp.Background = ChangeSignalLamp("#853B11");
                }
                else if (modeNum == 1)
                {
                    ConstantCurrentLamp.Background = ChangeSignalLamp("#216D39");
                    ConstantVoltageLamp.Background = ChangeSignalLamp("#853B11");
                }
                // Protection value 0 is normal, 1 is over-voltage and 2 is over-current. Every
                // other value lights the over-temperature lamp.
                if (protectedNum == 0)
                {
                    NormalLamp.Background = ChangeSignalLamp("#216D39");
                    OverVoltageLamp.Background = ChangeSignalLamp("#2B3238");
                    OverCurrentLamp.Background = ChangeSignalLamp("#2B3238");
                    OverTempLamp.Background = ChangeSignalLamp("#2B3238");
                }
                else if (protectedNum == 1)
                {
                    NormalLamp.Background = ChangeSignalLamp("#858F8B");
                    OverVoltageLamp.Background = ChangeSignalLamp("#B52426");
                    OverCurrentLamp.Background = ChangeSignalLamp("#2B3238");
                    OverTempLamp.Background = ChangeSignalLamp("#2B3238");
                }
                else if (protectedNum == 2)
                {
                    NormalLamp.Background = ChangeSignalLamp("#858F8B");
                    OverVoltageLamp.Background = ChangeSignalLamp("#2B3238");
                    OverCurrentLamp.Background = ChangeSignalLamp("#B52426");
                    OverTempLamp.Background = ChangeSignalLamp("#2B3238");
                }
                else
                {
                    NormalLamp.Background = ChangeSignalLamp("#858F8B");
                    OverVoltageLamp.Background = ChangeSignalLamp("#2B3238");
                    OverCurrentLamp.Background = ChangeSignalLamp("#2B3238");
                    OverTempLamp.Background = ChangeSignalLamp("#B52426");
                }
                // As in the identification frame, 1 is on and 0 is off, and other values leave the
                // output state unchanged.
                if (outputNum == 1)
                {
                    outputEnabled = true;
                    OpenBorder.Background = ChangeSignalLamp("#216D39");
                    OpenButton.Style = (Style)FindResource("LineButton");
                }
                else if (outputNum == 0)
                {
                    OpenButton.Style = (Style)FindResource("LineButton1");
                    OpenBorder.Background = ChangeSignalLamp("#2B3238");
                    outputEnabled = false;
                }

                excelData.ReadTime = DateTime.Now.ToString(numberFormatPrefix);
                excelDataList.Add(excelData);
                readCount++;

                // Test and scan delays are counted in received frames, not seconds. A step
                // advances once the frame count reaches Delayed of the current step; currentStep
                // is 1-based here, so it must be at least 1 while a test runs.
                if (testState == 1 || testState == 3)
                {
                    // The counter is incremented before the comparison. With Delayed set to "3"
                    // and the counter at 2, this frame brings it to 3 and advances the step. A
                    // non-numeric Delayed value throws here, after the row has already been
                    // logged.
                    stepElapsedSeconds++;
                    UpdateDelayedState();
                    if (stepElapsedSeconds >= int.Parse(testDataList[currentStep - 1].Delayed))
                    {
                        AdvanceTestStep();
                    }
                }
                else if (scanMode == 1 || scanMode == 2)
                {
                    // Scans count frames only when no test is in state 1 or 3, because the test
                    // check comes first.
                    scanElapsedSeconds++;
                    // Scan points likewise advance every scanDelaySeconds frames.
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

        //7FH读取当前型号的数据
        private void ShowSettingsFrame(byte[] bReceMsg)
        {
            // There is no local try here, so an exception falls through to the catch in
            // ListenToTheSerialPortDPS. Raw counts are divided by 10^decimals. For example, 1250
            // with 2 decimals gives 12.5, which is then formatted with numberFormatPrefix followed
            // by the decimal count.
            string voltageSetValue = ((bReceMsg[3] << 8 | bReceMsg[4]) / Math.Pow(10, voltageDecimal)).ToString(numberFormatPrefix + voltageDecimal);
            string currentSetValue = ((bReceMsg[5] << 8 | bReceMsg[6]) / Math.Pow(10, currentDecimal)).ToString(numberFormatPrefix + currentDecimal);
            string soVPSetValue = ((bReceMsg[7] << 8 | bReceMsg[8]) / Math.Pow(10, voltageDecimal)).ToString(numberFormatPrefix + voltageDecimal);
            string soCPSetValue = ((bReceMsg[9] << 8 | bReceMsg[10]) / Math.Pow(10, currentDecimal)).ToString(numberFormatPrefix + currentDecimal);
            // The power limit always uses one decimal and the bounds 0–999.9. Anything longer than
            // five characters is cut to its first five, so "999.9" still fits.
            string SOPPSetValue = GetJudgeValue(((bReceMsg[11] << 8 | bReceMsg[12]) / 10.0).ToString(), 999.9, 0.0, 1, 4);
            if (SOPPSetValue.Length > 5)
            {
                SOPPSetValue = SOPPSetValue.Substring(0, 5);
            }
            // These three settings are plain integers. They are checked against 0–5, 0–1 and 0–1
            // with no decimals and a width of 1.
            string BLEDSetValue = (bReceMsg[13] << 8 | bReceMsg[14]).ToString(integerFormat);
            string MPRESetValue = (bReceMsg[15] << 8 | bReceMsg[16]).ToString(integerFormat);
            string sINTSetValue = (bReceMsg[17] << 8 | bReceMsg[18]).ToString(integerFormat);
            // The displayed box and its ...W box receive the same value. Copying ...W back in
            // HandleSettingsAck therefore changes a field only if the user edited it.
            settingsWindow.VSETDataText.Text = settingsWindow.VSETDataTextW.Text = GetJudgeValue(voltageSetValue, maxVoltageValue0, minVoltageValue0, voltageDecimal, 4);
            settingsWindow.ISETDataText.Text = settingsWindow.ISETDataTextW.Text = GetJudgeValue(currentSetValue, maxCurrentValue0, minCurrentValue0, currentDecimal, 4);
            // The protection limits may go one above the model voltage maximum and 0.1 above the
            // current maximum, with a lower bound of 0.
            settingsWindow.SOVPDataText.Text = settingsWindow.SOVPDataTextW.Text = GetJudgeValue(soVPSetValue, maxVoltageValue0 + 1, 0, voltageDecimal, 4);
            settingsWindow.SOCPDataText.Text = settingsWindow.SOCPDataTextW.Text = GetJudgeValue(soCPSetValue, maxCurrentValue0 + 0.1, 0, currentDecimal, 4);
            settingsWindow.SOPPDataText.Text = settingsWindow.SOPPDataTextW.Text = SOPPSetValue;
            settingsWindow.BLEDDataText.Text = settingsWindow.BLEDDataTextW.Text = GetJudgeValue(BLEDSetValue, 5, 0, 0, 1);
            settingsWindow.MPREDataText.Text = settingsWindow.MPREDataTextW.Text = GetJudgeValue(MPRESetValue, 1, 0, 0, 1);
            settingsWindow.SINTDataText.Text = settingsWindow.SINTDataTextW.Text = GetJudgeValue(sINTSetValue, 1, 0, 0, 1);
            settingsWindow.DataNum.Content = dataNumPrefix + dataNumber;
            settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is set before ShowDialog so that CenterOwner has a window to centre on.
            settingsWindow.Owner = this;
            // ShowDialog returns only when the dialog closes. Until then, ListenToTheSerialPortDPS
            // does not return from handling this frame.
            settingsWindow.ShowDialog();
        }

        #endregion
    }
}
