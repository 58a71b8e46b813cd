/*
 * Decodes frames read back from the power-supply device and applies them to this window and its
 * shortcut-group dialog. ParseDeviceFrame and HandleModelFrame decide what a frame means from its
 * byte length and identify the device, loading decimals and limits from the matching product
 * entry. HandleCommandFrame and HandleWriteAckFrame react to 8-byte echoes of register writes
 * according to the register address. PostFrameToDispatcher queues each real-time frame onto the UI
 * thread, where HandleMonitorFrame updates readings, lamps, charts and log rows and advances
 * running step tests and scans. These methods share fields such as the decimal counts, the current
 * and voltage limits, runState, activeScan and the poll and transfer timers, and every handler but
 * PostFrameToDispatcher discards any exception, keeping updates made before it.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using BravoNia.Model;

namespace BravoNia.WindowRK
{
  /// <summary>
  /// RKWindow.xaml 的交互逻辑
  /// </summary>
  public partial class RKWindow : System.Windows.Window
  {


        #region 接收数据处理
        /// <summary>
        /// 解析设备返回数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseDeviceFrame(byte[] data)
        {
            // Register values throughout this method are 16-bit big-endian pairs, high byte first,
            // so bytes 3 and 4 holding 0x01 and 0x2C give 300. Any exception, including one from a
            // null array, lands in the empty catch below.
            try
            {
                // A 7-byte frame has the Modbus one-register read reply layout: address, function,
                // byte count, two data bytes, two CRC bytes. Its value is the brightness that the
                // identity branch below requests from register 0x0048.
                if (data.Length == 7)
                {
                    // This reply ends the connection handshake. transferTimer is stopped,
                    // isFirmwareChecked is cleared, the controls are enabled and polling starts,
                    // with isPollTimerRunning kept in step with pollTimer.
                    transferTimer.Stop();
                    isFirmwareChecked = false;
                    int i = (data[3] << 8 | data[4]);
                    BrightSlider.Value = i;
                    AllCanvas.IsEnabled = true;
                    pollTimer.Start();
                    isPollTimerRunning = true;
                }
                else if (data.Length == 15)
                {
                    // A 15-byte frame has two meanings. With CommandState 1 it is a five-register
                    // shortcut group read; otherwise it is the device identity reply.
                    if (CommandState == 1)
                    {
                        // CommandState is reset before the dialog opens, so the next 15-byte frame
                        // is taken as an identity reply unless something sets the state back to 1.
                        CommandState = 0;
                        shortcutArrayWindow.Owner = this;
                        shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = Visibility.Visible;
                        // The register at bytes 11-12 picks the current range. Zero gives the 6 A
                        // mode with 4 current decimals and a 6.1 limit; any other value gives the
                        // 12 A mode with 3 decimals and a 12.1 limit. The group's current fields
                        // are then formatted with currentDecimalGroup, not currentDecimal.
                        if ((data[11] << 8 | data[12]) == 0)
                        {
                            currentDecimalGroup = 4;
                            maxCurrentValue0 = 6.1;
                            shortcutArrayWindow.GroupIoutRangeButton.Content = "6A语言模式";
                        }
                        else
                        {
                            currentDecimalGroup = 3;
                            maxCurrentValue0 = 12.1;
                            shortcutArrayWindow.GroupIoutRangeButton.Content = "12A语言模式";

                        }
                        // Each stored setting is written to both the edit box and its matching
                        // display box, so the dialog opens showing the device's values. Voltage
                        // fields use voltageDecimal and current fields use the group's decimals.
                        shortcutArrayWindow.UsetDataTextW.Text = shortcutArrayWindow.u_setText.Text = ConversionString(data[3] << 8 | data[4], Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                        shortcutArrayWindow.IsetDataTextW.Text = shortcutArrayWindow.i_setText.Text = ConversionString(data[5] << 8 | data[6], Math.Pow(10, currentDecimalGroup), currentDecimalGroup, significantDigits, 1);
                        shortcutArrayWindow.SovpDataTextW.Text = shortcutArrayWindow.s_ovpText.Text = ConversionString(data[7] << 8 | data[8], Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                        shortcutArrayWindow.SocpDataTextW.Text = shortcutArrayWindow.s_ocpText.Text = ConversionString(data[9] << 8 | data[10], Math.Pow(10, currentDecimalGroup), currentDecimalGroup, significantDigits, 1);
                        shortcutArrayWindow.DataNum.Content = "组号" + selectedChannel.ToString();
                        shortcutArrayWindow.Owner = this;
                        shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        // ShowDialog is modal and returns only when the group dialog is closed.
                        shortcutArrayWindow.ShowDialog();
                    }
                    else
                    {
                        transferTimer.Stop();
                        // The device id from bytes 3-4 is kept as a decimal string, which
                        // HandleMonitorFrame compares with "304".
                        connectedDeviceId = (data[3] << 8 | data[4]).ToString();
                        // The version register in bytes 9-10 counts hundredths. A value of 123
                        // becomes 1.23, is formatted "1.23", and with the dot removed is stored as
                        // "V123".
                        currentFirmwareVersion = "V" + ((data[9] << 8 | data[10]) / 100.0).ToString("0.00").Replace(".", "");
                        // The four bytes 5-8 are combined into one number and left-padded to eight
                        // digits, so a result of 1234 becomes "00001234".
                        productCode = CombineBytes(data[5], data[6], data[7], data[8]).ToString().PadLeft(8, '0');

                        // Find returns the first product that MatchProductSpecific accepts, or
                        // null. With no match the connection is closed, the user is told the model
                        // does not match, and nothing further is loaded.
                        currentProduct = products.Find(new Predicate<ProductModel>(MatchProductSpecific));
                        if (currentProduct == null)
                        {
                            OnlineCloseConfig();
                            //直接断开连接
                            ShowMessage("打开串口失败", "型号不匹配，请检查");
                            return;
                        }

                        // The product maxima go into both the working limits and their 0 copies,
                        // while the minima go only into the 0 copies; ApplyProductRange is called
                        // after all of them are set.
                        currentDecimal = currentProduct.currentDecimal;
                        voltageDecimal = currentProduct.voltageDecimal;
                        powerDecimal = currentProduct.powerDecimal;
                        maxCurrentValue0 = maxCurrentValue = currentProduct.maxCurrentValue;
                        maxVoltageValue0 = maxVoltageValue = currentProduct.maxVoltageValue;
                        minCurrentValue0 = currentProduct.minCurrentValue;
                        minVoltageValue0 = currentProduct.minVoltageValue;

                        ApplyProductRange();

                        // isFirmwareChecked is set before the brightness read goes out, and the
                        // 7-byte reply branch clears it again.
                        isFirmwareChecked = true;
                        // A Modbus read-holding-registers request: slave 1, function 3, start
                        // register 0x0048, count one. The last two bytes are the CRC positions.
                        byte[] frame = new byte[] {
                            1,
                            3,
                            0,    //寄存器地址高位
                            0x48,    //寄存器地址低位
                            0,    //读取个数高位
                            1,    //读取个数低位
                            0,    //CRC 校验低位
                            0,    //CRC 校验高位
                        };
                        SendPortData(frame, true, true);
                    }
                }
                else if (data.Length == 13)
                {
                    // A 13-byte frame is a four-register group read with no range register. The
                    // range button is therefore hidden, and the product's currentDecimal formats
                    // the current fields.
                    shortcutArrayWindow.Owner = this;
                    shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = Visibility.Hidden;
                    shortcutArrayWindow.UsetDataTextW.Text = shortcutArrayWindow.u_setText.Text = ConversionString(data[3] << 8 | data[4], Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                    shortcutArrayWindow.IsetDataTextW.Text = shortcutArrayWindow.i_setText.Text = ConversionString(data[5] << 8 | data[6], Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1);
                    shortcutArrayWindow.SovpDataTextW.Text = shortcutArrayWindow.s_ovpText.Text = ConversionString(data[7] << 8 | data[8], Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                    shortcutArrayWindow.SocpDataTextW.Text = shortcutArrayWindow.s_ocpText.Text = ConversionString(data[9] << 8 | data[10], Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1);
                    shortcutArrayWindow.DataNum.Content = "组号" + selectedChannel.ToString();
                    shortcutArrayWindow.Owner = this;
                    shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    shortcutArrayWindow.ShowDialog();
                }
                else if (data.Length == 25)
                {
                    // The 25-byte frame carries eight registers in bytes 3-18. Each is shown with
                    // scale 1.0 and 0 decimals.
                    OutVoltageZeroText.Text = ConversionString(data[3] << 8 | data[4], 1.0, 0, 4, 1);
                    OutVoltageScaleText.Text = ConversionString(data[5] << 8 | data[6], 1.0, 0, 4, 1);
                    BackVoltageZeroText.Text = ConversionString(data[7] << 8 | data[8], 1.0, 0, 4, 1);
                    BackVoltageScaleText.Text = ConversionString(data[9] << 8 | data[10], 1.0, 0, 4, 1);
                    OutCurrentZeroText.Text = ConversionString(data[11] << 8 | data[12], 1.0, 0, 4, 1);
                    OutCurrentScaleText.Text = ConversionString(data[13] << 8 | data[14], 1.0, 0, 4, 1);
                    BackCurrentZeroText.Text = ConversionString(data[15] << 8 | data[16], 1.0, 0, 4, 1);
                    BackCurrentScaleText.Text = ConversionString(data[17] << 8 | data[18], 1.0, 0, 4, 1);
                    // After the values are shown, the check lamp returns to its dark colour and
                    // polling resumes.
                    CheckLamp.Background = ChangeSignalLamp("#FF222222");
                    pollTimer.Start();
                    isPollTimerRunning = true;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 收到返回设置数据
        /// </summary>
        /// <param name="data"></param>
        private void HandleCommandFrame(byte[] data)
        {
            try
            {
                // An 8-byte frame has the Modbus single-register write echo layout: bytes 2-3 are
                // the register address and bytes 4-5 the written value.
                if (data.Length == 8)//发送保存数据字节数为8个
                {
                    Style style = new Style();
                    switch (data[2] << 8 | data[3])
                    {
                        // An echo for register 0x0013 only darkens quickLamp.
                        case 0x0013:
                            quickLamp.Background = ChangeSignalLamp("#FF222222");
                            break;
                        // Once the write to 0x0036 is echoed, the password panel is hidden and the
                        // check panel shown, polling restarts, and ReadCalibration is called.
                        case 0x0036:
                            //切换锁定/解锁
                            pollTimer.Start();
                            isPollTimerRunning = true;
                            CheckLamp.Background = ChangeSignalLamp("#FF222222");
                            CheckPasswordCanvas.Visibility = Visibility.Hidden;
                            CheckCanvas.Visibility = Visibility.Visible;
                            ReadCalibration();
                            break;
                        // Every register from 0x0037 to 0x003E inclusive is handled the same way:
                        // lamp reset, polling restarted and ReadCalibration called again.
                        case var n when 0x0037 <= n && n <= 0x003E:
                            CheckLamp.Background = ChangeSignalLamp("#FF222222");
                            pollTimer.Start();
                            isPollTimerRunning = true;
                            ReadCalibration();//读取灵敏写电流
                            break;
                        case 0x0012://从机输出开/关
                            // Register 0x0012 holds the output switch: a written value of 0 means
                            // off and any other value means on. Turning it on also starts
                            // whichever scan or test is pending, in the order below.
                            if ((data[4] << 8 | data[5]) == 0x0000)
                            {
                                isOutputEnabled = false;
                                OpenBorder.Background = ChangeSignalLamp("#FF666666");
                                style = (Style)this.FindResource("OpenButton");
                                OpenButton.Style = style;
                            }
                            else
                            {
                                isOutputEnabled = true;
                                OpenBorder.Background = ChangeSignalLamp("#FFE12121");
                                style = (Style)this.FindResource("LockOpenButton");
                                OpenButton.Style = style;

                                // Order matters: a scan selected in activeScan wins over
                                // the step test state in runState.
                                if (activeScan == 1)
                                {
                                    StartVoltageScan();

                                }
                                else if (activeScan == 2)
                                {
                                    StartCurrentScan();
                                }
                                else if (runState == 1)
                                {
                                    StartStepTest();

                                }
                                else if (runState == 2)
                                {
                                    ResumeTest();
                                }
                                else if (runState == 3)
                                {
                                    ResumePausedStep();
                                }
                            }
                            break;
                        case 0x0048://设置亮度
                            // The echoed value in bytes 4-5 is put back on the slider, so it shows
                            // what the device accepted.
                            int i = (data[4] << 8 | data[5]);
                            BrightSlider.Value = i;
                            break;
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 接收保存数据(回传地址0X0050:保存数据)
        /// </summary>
        /// <param name="data"></param>
        private void HandleWriteAckFrame(byte[] data)
        {
            try
            {
                if (data.Length == 8)//发送保存数据字节数为8个
                {
                    // Only write echoes for registers 0x0050 to 0x0078 inclusive count as a saved
                    // group. For those, the edited values are copied into the displayed fields and
                    // the save controls are re-enabled.
                    if ((data[2] << 8 | data[3]) >= 0X0050 && (data[2] << 8 | data[3]) <= 0X0078)
                    {
                        //第几组数据
                        shortcutArrayWindow.u_setText.Text = shortcutArrayWindow.UsetDataTextW.Text;
                        shortcutArrayWindow.i_setText.Text = shortcutArrayWindow.IsetDataTextW.Text;
                        shortcutArrayWindow.s_ovpText.Text = shortcutArrayWindow.SovpDataTextW.Text;
                        shortcutArrayWindow.s_ocpText.Text = shortcutArrayWindow.SocpDataTextW.Text;
                        shortcutArrayWindow.SureButton.IsEnabled = true;
                        shortcutArrayWindow.WriteButtonBorder.IsEnabled = true;
                        shortcutArrayWindow.WriteButtonBorder.Background = ChangeSignalLamp("#FF666666");
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 以最高优先级在界面线程处理实时数据
        /// </summary>
        /// <param name="data"></param>
        private void PostFrameToDispatcher(byte[] data)
        {
            // BeginInvoke queues the call and returns at once, so the receiving thread does not
            // wait. DispatcherPriority.Send runs it ahead of other queued UI work.
            // HandleMonitorFrame needs the UI thread because it writes to controls.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(HandleMonitorFrame), data);
        }
        /// <summary>
        /// 接收实时监测数据并转换显示数据
        /// </summary>
        /// <param name="data"></param>
        private void HandleMonitorFrame(byte[] data)
        {
            // No length check is made. Fields reach byte 32, and byte 36 for device "304", so a
            // shorter frame throws inside the try and the rest of it is dropped. Displays already
            // written keep their new values, but no log row is added and readoutNumber does not advance.
            try
            {
                // One log row is built per frame. It is added only at the end, after every field
                // has been decoded.
                ExcelDataModel excelData = new ExcelDataModel();
                int tempCSign = data[3] << 8 | data[4];
                int systemTempC = data[5] << 8 | data[6];//机器内部温度(摄氏度)
                int tempFSign = data[7] << 8 | data[8];
                int systemTempF = data[9] << 8 | data[10];//机器外壳温度(华氏度)
                int voltageSetValue = data[11] << 8 | data[12];//电压设置值
                int currentSetValue = data[13] << 8 | data[14];//电流设置值
                int outVoltageValue = data[15] << 8 | data[16];
                // Temperatures are shown unscaled. The sign words in bytes 3-4 and 7-8 go through
                // TemperatureSign as the last argument.
                SystemTempC.Text = ConversionString(systemTempC, 1, 0, 2, TemperatureSign(tempCSign));
                SystemTempF.Text = ConversionString(systemTempF, 1, 0, 3, TemperatureSign(tempFSign));
                // While the user is editing the voltage box, the device value does not overwrite
                // it.
                if (isEditingVoltageSet == false)
                {
                    if (isVoltageSetChanged == true)
                    {
                        // A pending edit is sent only if the typed value is no more than half the
                        // voltage span above the device's value. With limits 0 and 30 the
                        // threshold is 15: typing 20 against a device value of 4 gives 16, so the
                        // box reverts and a message appears, while typing 10 gives 6 and
                        // SendVoltageSetpoint is called. A lower typed value always passes, since
                        // the difference is negative.
                        if ((double.Parse(VoltageSetText.Text) - double.Parse(ConversionString(voltageSetValue, Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1))) > (maxVoltageValue - minVoltageValue) * 0.5)
                        {
                            VoltageSetText.Text = ConversionString(voltageSetValue, Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                            // Before the needle is redrawn, maxVoltageValue is lowered to the
                            // number in VoltageMaxText when it is larger, so the angle uses the
                            // smaller limit.
                            if (maxVoltageValue > double.Parse(VoltageMaxText.Text))
                            {
                                maxVoltageValue = double.Parse(VoltageMaxText.Text);
                            }
                            VoltageIndicator.Angle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
                            ShowMessage("打开串口失败", "参数设置异常");
                        }
                        else
                        {
                            SendVoltageSetpoint();
                            isVoltageSetChanged = false;
                        }
                    }
                    else
                    {
                        if (isVoltageSetChanged == false)
                        {
                            // With no pending edit, the box and needle follow the device's set
                            // value on every frame.
                            VoltageSetText.Text = ConversionString(voltageSetValue, Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                            VoltageIndicator.Angle = CalculatePointerAngle(maxVoltageValue, minVoltageValue, double.Parse(VoltageSetText.Text));
                        }
                    }
                }
                // Current follows the same rule as voltage, but is gated by isEditingCurrentSet and uses
                // isCurrentSetChanged as its pending-edit flag.
                if (isEditingCurrentSet == false)
                {
                    if (isCurrentSetChanged == true)
                    {
                        // The same check applies to current. With limits 0 and 5 the threshold is
                        // 2.5, so typing 3.0 against a device value of 0.4 gives 2.6 and reverts
                        // the box.
                        if ((double.Parse(CurrentSetText.Text) - double.Parse(ConversionString(currentSetValue, Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1))) > (maxCurrentValue - minCurrentValue) * 0.5)
                        {
                            CurrentSetText.Text = ConversionString(currentSetValue, Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1);
                            CurrentIndicator.Angle = CalculatePointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
                            ShowMessage("打开串口失败", "参数设置异常");
                        }
                        else
                        {
                            SendCurrentSetpoint();
                            isCurrentSetChanged = false;
                        }
                    }
                    else
                    {
                        if (isCurrentSetChanged == false)
                        {
                            CurrentSetText.Text = ConversionString(currentSetValue, Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1);
                            CurrentIndicator.Angle = CalculatePointerAngle(maxCurrentValue, minCurrentValue, double.Parse(CurrentSetText.Text));
                        }
                    }
                }
                // The chart point below is parsed back from this display text, so the plotted
                // value carries the same rounding as the display.
                outVoltage.Text = ConversionString(outVoltageValue, Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                //曲线图代码
                System.Windows.Point voltageReading = new System.Windows.Point(readoutNumber, double.Parse(outVoltage.Text));
                // The point's X is readoutNumber, so points are spaced one per frame. Both voltage
                // lines share the same voltagePoints collection.
                voltagePoints.Add(voltageReading);
                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;
                //____________________________
                //用于实时表格保存的数据
                excelData.ReadNum = readoutNumber;
                excelData.OutVoltage = outVoltage.Text;
                // Bytes 17-30 hold output current, the 4-byte power value, input voltage, lock
                // state, protection state and work state. Bytes 31-32 carry the output state.
                int outCurrentValue = data[17] << 8 | data[18];
                double outPowerUnit = CombineBytes(data[19], data[20], data[21], data[22]);
                int inVoltageValue = data[23] << 8 | data[24];
                int lockState = data[25] << 8 | data[26];//是否锁定
                int protectState = data[27] << 8 | data[28];//保护状态
                int workState = data[29] << 8 | data[30];
                ushort softProtectState = (ushort)(data[31] << 8 | data[32]);
                // A lockState of 1 shows the unlock text with the red lamp; any other value shows
                // the lock text with the dark lamp.
                if (lockState == 1)
                {
                    lockText.Content = this.FindResource("UnlockText").ToString();
                    ButtonLamp.Background = ChangeSignalLamp("#FFE12121");
                }
                else
                {
                    lockText.Content = this.FindResource("LockText").ToString();
                    ButtonLamp.Background = ChangeSignalLamp("#FF222222");
                }
                // The output state from bytes 31-32 resets the output button and isOutputEnabled
                // on every frame, so it also overrides whatever HandleCommandFrame last set from
                // an echo.
                if (softProtectState == 0)
                {
                    isOutputEnabled = false;
                    Style style = (Style)this.FindResource("OpenButton");
                    OpenButton.Style = style;
                    OpenBorder.Background = ChangeSignalLamp("#FF666666");
                }
                else
                {
                    isOutputEnabled = true;
                    Style style = (Style)this.FindResource("LockOpenButton");
                    OpenButton.Style = style;
                    OpenBorder.Background = ChangeSignalLamp("#FFE12121");
                }
                outCurrent.Text = ConversionString(outCurrentValue, Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1);
                //曲线图代码
                System.Windows.Point currentReading = new System.Windows.Point(readoutNumber, double.Parse(outCurrent.Text));
                currentPoints.Add(currentReading);
                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;
                //____________________________
                excelData.OutCurrent = outCurrent.Text;
                outPower.Text = ConversionString(outPowerUnit, Math.Pow(10, powerDecimal), powerDecimal, significantDigits, 1);
                // Input voltage always uses two decimals and four significant digits, whatever the
                // product.
                inVoltage.Text = ConversionString(inVoltageValue, Math.Pow(10, 2), 2, 4, 1);
                // maxTextVoltageValue starts at the product's voltage maximum and is cut to the
                // input voltage minus 1.01 when that is lower. With a 30 V maximum and a 24.00 V
                // input it becomes 22.99. With a 1.00 V input the branch is skipped and 30 stays.
                maxTextVoltageValue = maxVoltageValue0;//将输出电压上限赋值给输出电压极限值变量
                if (double.Parse(inVoltage.Text) - 1.01 > 0)
                {
                    if (maxTextVoltageValue > (double.Parse(inVoltage.Text) - 1.01))//若输出电压上限大于输入电压-1.01
                    {
                        maxTextVoltageValue = double.Parse(inVoltage.Text) - 1.01;
                    }
                    else
                    {
                        maxTextVoltageValue = maxVoltageValue0;//否则将输出电压上限赋值给输出电压极限值变量
                    }
                }
                // Work state 0 lights constant voltage and 1 lights constant current; any other
                // value leaves both lamps unchanged.
                if (workState == 0)
                {
                    ConstantVoltageLamp.Background = ChangeSignalLamp("#FFE12121");
                    ConstantCurrentLamp.Background = ChangeSignalLamp("#FF222222");
                }
                else if (workState == 1)
                {
                    ConstantCurrentLamp.Background = ChangeSignalLamp("#FFE12121");
                    ConstantVoltageLamp.Background = ChangeSignalLamp("#FF222222");
                }
                // Protection state 0 lights the normal lamp, 1 over-voltage, 2 over-current, and
                // every other value over-temperature.
                if (protectState == 0)
                {
                    NormalLamp.Background = ChangeSignalLamp("#FFE12121");
                    OverVoltageLamp.Background = ChangeSignalLamp("#FFFEDD74");
                    OverCurrentLamp.Background = ChangeSignalLamp("#FFFEDD74");
                    OverTempLamp.Background = ChangeSignalLamp("#FFFEDD74");
                }
                else if (protectState == 1)
                {
                    NormalLamp.Background = ChangeSignalLamp("#FFD2F020");
                    OverVoltageLamp.Background = ChangeSignalLamp("#FFE12121");
                    OverCurrentLamp.Background = ChangeSignalLamp("#FFFEDD74");
                    OverTempLamp.Background = ChangeSignalLamp("#FFFEDD74");
                }
                else if (protectState == 2)
                {
                    NormalLamp.Background = ChangeSignalLamp("#FFD2F020");
                    OverVoltageLamp.Background = ChangeSignalLamp("#FFFEDD74");
                    OverCurrentLamp.Background = ChangeSignalLamp("#FFE12121");
                    OverTempLamp.Background = ChangeSignalLamp("#FFFEDD74");
                }
                else
                {
                    NormalLamp.Background = ChangeSignalLamp("#FFD2F020");
                    OverVoltageLamp.Background = ChangeSignalLamp("#FFFEDD74");
                    OverCurrentLamp.Background = ChangeSignalLamp("#FFFEDD74");
                    OverTempLamp.Background = ChangeSignalLamp("#FFE12121");
                }
                // Only device id "304" has its range register at bytes 35-36 read. The change is
                // applied only when it differs from IOUT_Range, so the scales are redrawn once per
                // change rather than on every frame.
                if (connectedDeviceId == "304")//304机型独有的
                {
                    int rangeModel = data[35] << 8 | data[36];//输出量程模式
                    if (rangeModel != IOUT_Range)//量程发生变化
                    {
                        // Range 0 is the 6.1 A limit with four current decimals; any other value
                        // is the 12.1 A limit with three decimals. This matches the 15-byte group
                        // read. Voltage is 61.0 V with three decimals in both cases.
                        if (rangeModel == 0)
                        {
                            #region 最大量程中高模式需要注意的地方
                            IOUT_Range = rangeModel;
                            currentDecimal = 4;
                            voltageDecimal = 3;
                            powerDecimal = 3;
                            maxCurrentValue0 = maxCurrentValue = 6.1;
                            maxVoltageValue0 = maxVoltageValue = 61.0;
                            minCurrentValue0 = 0;
                            minVoltageValue0 = 0;
                            CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, significantDigits);
                            RedrawScales(0, maxVoltageValue0, 0, maxCurrentValue0);
                            #endregion
                        }
                        else
                        {
                            #region 最大量程中低模式需要注意的地方
                            IOUT_Range = rangeModel;
                            currentDecimal = 3;
                            voltageDecimal = 3;
                            powerDecimal = 3;
                            maxCurrentValue0 = maxCurrentValue = 12.1;
                            maxVoltageValue0 = maxVoltageValue = 61.0;
                            minCurrentValue0 = 0;
                            minVoltageValue0 = 0;
                            CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, significantDigits);
                            RedrawScales(0, maxVoltageValue0, 0, maxCurrentValue0);
                            #endregion
                        }

                    }
                }
                excelData.ReadTime = DateTime.Now.ToString("HH:mm:ss");
                // readoutNumber serves as both the log row's ReadNum and the chart X, so both stay
                // in step as it advances.
                excelDataItems.Add(excelData);
                readoutNumber++;
                // Only runState 1 and 3 count frames toward the step delay. Scans count separately
                // until scanReadingCount reaches scanReadingsPerStep.
                if (runState == 1 || runState == 3)
                {
                    // Each frame counts one unit of the current step's delay. testDataItems is
                    // indexed by currentStep - 1, so currentStep is 1-based. With Delayed "5",
                    // AdvanceTestStep runs on the frame that brings cycleStepIndex to 5.
                    cycleStepIndex++;
                    MarkSelectedStep();
                    if (cycleStepIndex >= int.Parse(testDataItems[currentStep - 1].Delayed))
                    {
                        AdvanceTestStep();
                    }
                }
                else if (activeScan == 1 || activeScan == 2)
                {
                    // NextScanStep runs once scanReadingCount reaches scanReadingsPerStep; with 3
                    // per step, that is the third counted frame.
                    scanReadingCount++;
                    if (scanReadingCount >= scanReadingsPerStep)
                    {
                        NextScanStep();
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 接收设备型号数据
        /// </summary>
        /// <param name="data"></param>
        private void HandleModelFrame(byte[] data)
        {
            try
            {
                // This identity layout puts the low byte first. The id comes from bytes 7 (low)
                // and 8 (high), the version from bytes 11 and 12, and the product code from bytes
                // 6 down to 3 in reverse order.
                if (data.Length == 13 || data.Length == 10)
                {
                    uint iHi = data[8];
                    iHi <<= 8;
                    if (data.Length == 13)
                    {
                        uint pHi = data[12];
                        pHi <<= 8;
                        // The version counts hundredths: 0x7B at byte 11 and 0x00 at byte 12 give
                        // 123 and "V123". A value of 99.00 or more, or a 10-byte frame without the
                        // field, stores the fixed string instead.
                        double pOut = (pHi | data[11]) / 100.0;
                        if (pOut >= 99.0)
                        {
                            currentFirmwareVersion = "/2^/";
                        }
                        else
                        {
                            currentFirmwareVersion = "V" + pOut.ToString("0.00").Replace(".", "");
                        }
                    }
                    else
                    {
                        currentFirmwareVersion = "/2^/";
                    }
                    connectedDeviceId = (iHi | data[7]).ToString();
                    productCode = CombineBytes(data[6], data[5], data[4], data[3]).ToString().PadLeft(8, '0');

                    // As in ParseDeviceFrame, a missing product closes the connection and returns
                    // before any decimals or limits are loaded.
                    currentProduct = products.Find(new Predicate<ProductModel>(MatchProductSpecific));
                    if (currentProduct == null)
                    {
                        OnlineCloseConfig();
                        //直接断开连接
                        ShowMessage("打开串口失败", "型号不匹配，请检查");
                        return;
                    }

                    currentDecimal = currentProduct.currentDecimal;
                    voltageDecimal = currentProduct.voltageDecimal;
                    powerDecimal = currentProduct.powerDecimal;
                    maxCurrentValue = maxCurrentValue0 = currentProduct.maxCurrentValue;
                    maxVoltageValue = maxVoltageValue0 = currentProduct.maxVoltageValue;
                    minCurrentValue = currentProduct.minCurrentValue;
                    minVoltageValue = currentProduct.minVoltageValue;

                    ApplyProductRange();

                    // The main canvas is enabled while the basic, output and senior canvases and
                    // their buttons stay disabled. Unlike the 15-byte identity path, no brightness
                    // read is sent here.
                    AllCanvas.IsEnabled = true;
                    BasicCanvas.IsEnabled = false;
                    OutMsgCanvas.IsEnabled = false;
                    SeniorButton.IsEnabled = false;
                    BasicButton.IsEnabled = false;
                    SeniorCanvas.IsEnabled = false;
                }
            }
            catch (Exception) { }
        }
        #endregion
  }
}
