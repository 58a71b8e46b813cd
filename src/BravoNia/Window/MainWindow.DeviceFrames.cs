/*
 * Decodes reply frames from the power supply and pushes the values into the window's controls and
 * into state shared with the rest of the window. ParseLiveData reads fixed offsets from a status
 * frame. It refreshes the readouts, needles, chart point lists and lamps, appends one record to
 * excelRecords and advances the test-step counters. ParseDeviceInfo handles the identification
 * reply and loads the selected product's decimals and limits; ParseLiveData's later formatting and
 * range checks depend on these. readRespond drains the serial port. HandleUpgradeAck and
 * HandleFileTransferAck each send one file block per matching reply until the offset reaches the
 * length, then finish and reset the connection. All five methods catch every exception, so a bad
 * frame is dropped without notice.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using BravoNia.Model;
using System.IO;
using System.Windows.Interop;
using Point = System.Windows.Point;
using System.Web.Script.Serialization;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region 新增一条测试数据
        /// <summary>
        /// 新增一条测试数据
        /// </summary>
        private void ParseLiveData(byte[] a)
        {
            // Any exception ends the update part way through: controls already written keep their
            // new values, but the record is not stored and sampleIndex is not incremented. A frame
            // too short for an offset read below (IndexOutOfRange) or an unparsable display text
            // (FormatException) will do this.
            try
            {
                // Collects one log row as the sections below run. It reaches excelRecords only if
                // the method gets that far without an exception.
                ExcelDataModel dataModel = new ExcelDataModel();
                // Each 16-bit field is big-endian, high byte first: for example a[3]=0x01 and
                // a[4]=0x2C give 300. Field reads start at index 3.
                int tempCSign = a[3] << 8 | a[4];        //系统温度摄氏度符号
                int tempC = a[5] << 8 | a[6];            //系统温度摄氏度
                int tempFSign = a[7] << 8 | a[8];        //系统温度华氏度符号
                int tempF = a[9] << 8 | a[10];           //系统温度华氏度
                int setVoltage = a[11] << 8 | a[12];     //设定电压
                int setCurrent = a[13] << 8 | a[14];     //设定电流值
                int outVoltageNum = a[15] << 8 | a[16];  //读取输出电压
                
                //系统温度
                this.SystemTempC.Text = FormatValue(tempC, 1, 0, 2, Temperature(tempCSign));
                // Temperatures pass a scale of 1 and 0 decimals. The last argument is the sign
                // factor from Temperature(), which the battery code treats as -1 for a negative
                // reading.
                this.SystemTempF.Text = FormatValue(tempF, 1, 0, 3, Temperature(tempFSign));

                // While voltageInputLocked is set, this frame leaves the set-voltage box and its
                // needle alone.
                if (!voltageInputLocked)
                {
                    // A pending user entry is checked against the device's current set value. Only
                    // an entry more than half the range (max − min) above it is rejected. For
                    // example, with a range of 0–61 the threshold is 30.5: with the device at
                    // 5.000, an entry of 40 (difference 35) is reverted, while 30 is sent. The
                    // difference is signed, so a lower entry is always sent. On rejection, pending
                    // stays true; the next frame sees the reverted text, gets a difference of 0
                    // and sends it.
                    if (voltageSetPending)
                    {
                        var voltageDifference = Double.Parse(this.VoltageSetText.Text) - Double.Parse(FormatValue(setVoltage, Math.Pow(10, voltageDecimal), voltageDecimal, displayDigits, 1));

                        if (voltageDifference > (maxVoltageValue - minVoltageValue) * 0.5)
                        {

                            this.VoltageSetText.Text = FormatValue(setVoltage, Math.Pow(10, voltageDecimal), voltageDecimal, displayDigits, 1);

                            // Only in the rejection branch is maxVoltageValue lowered to the value
                            // in the max box when that box is smaller. The needle is then drawn
                            // against the lowered maximum.
                            if (maxVoltageValue > Double.Parse(this.VoltageMaxText.Text))
                            {
                                maxVoltageValue = Double.Parse(this.VoltageMaxText.Text);
                            }

                            this.voltageNeedleRotate.Angle = CalculateNeedleAngle(maxVoltageValue, minVoltageValue, Double.Parse(this.VoltageSetText.Text));
                            ShowMessage(STRING_VALUES.WRONG, STRING_VALUES.HANDLE_DELAY);
                        }
                        else
                        {
                            // The value is sent before the flag is cleared, so a throw inside
                            // SendVoltageSetting leaves it pending for the next frame to try
                            // again.
                            SendVoltageSetting();
                            voltageSetPending = false;
                        }
                    }
                    else
                    {
                        if (!voltageSetPending)
                        {
                            // With no pending edit, the box mirrors the device's set voltage on
                            // every frame and the needle follows it.
                            this.VoltageSetText.Text = FormatValue(setVoltage, Math.Pow(10, voltageDecimal), voltageDecimal, displayDigits, 1);
                            this.voltageNeedleRotate.Angle = CalculateNeedleAngle(maxVoltageValue, minVoltageValue, Double.Parse(this.VoltageSetText.Text));
                        }
                    }
                }

                if (!currentInputLocked)
                {
                    if (currentSetPending)
                    {
                        // Same rule as the voltage block, using half the current range as the
                        // threshold: 0–6.1 gives 3.05. Unlike the voltage branch, a rejection does
                        // not touch maxCurrentValue.
                        var currentDifference = Double.Parse(this.CurrentSetText.Text) - Double.Parse(FormatValue(setCurrent, Math.Pow(10, currentDecimal), currentDecimal, displayDigits, 1));

                        if (currentDifference > (maxCurrentValue - minCurrentValue) * 0.5)
                        {
                            this.CurrentSetText.Text = FormatValue(setCurrent, Math.Pow(10, currentDecimal), currentDecimal, displayDigits, 1);
                            this.currentNeedleRotate.Angle = CalculateNeedleAngle(maxCurrentValue, minCurrentValue, Double.Parse(this.CurrentSetText.Text));
                            ShowMessage(STRING_VALUES.WRONG, STRING_VALUES.HANDLE_DELAY);
                        }
                        else
                        {
                            SendCurrentSetting();
                            currentSetPending = false;
                        }
                    }
                    else
                    {
                        if (!currentSetPending)
                        {
                            this.CurrentSetText.Text = FormatValue(setCurrent, Math.Pow(10, currentDecimal), currentDecimal, displayDigits, 1);
                            this.currentNeedleRotate.Angle = CalculateNeedleAngle(maxCurrentValue, minCurrentValue, Double.Parse(this.CurrentSetText.Text));
                        }
                    }
                }

                //读取输出电压
                this.outVoltage.Text = FormatValue(outVoltageNum, Math.Pow(10, voltageDecimal), voltageDecimal, displayDigits, 1);
                // The chart's x is the running sample index. The y is parsed back from the
                // displayed text, so the plotted value matches what is shown.
                Point point_outVoltage = new Point(sampleIndex, Double.Parse(this.outVoltage.Text));

                voltagePoints.Add(point_outVoltage);
                // Both voltage chart lines get the same point collection instance.
                chartVLine.Points = voltagePoints;
                chartVLine1.Points = voltagePoints;

                // ReadNum takes sampleIndex before the increment near the end of the method, so
                // the row and the chart point share one index.
                dataModel.ReadNum = sampleIndex;
                dataModel.OutVoltage = this.outVoltage.Text;

                int outCurrentNum = a[17] << 8 | a[18];       //读取输出电流
                // Four-byte values go to BytesToNumber in frame order, a[19] to a[22].
                // ParseDeviceInfo passes its four bytes highest index first.
                double outputPower = BytesToNumber(a[19], a[20], a[21], a[22]);               //输出功率
                int inputVoltageNum = a[23] << 8 | a[24];           //输入电压
                int NORMAL_OR_STOP = a[25] << 8 | a[26];      //是否锁定
                int Industry_Light_Flag = a[27] << 8 | a[28] ; //工作状态指示灯
                int WORK_MODE = a[29] << 8 | a[30];           //工作模式
                int OUT_State = a[31] << 8 | a[32];           //输出是否打开

                //指示灯颜色改变
                if (NORMAL_OR_STOP == 1)
                {
                    // Only a value of exactly 1 counts as unlocked; any other value falls to the
                    // locked branch. The serial panel and the Wifi panel always get the same text
                    // and lamp colour.
                    this.lockText.Content = this.FindResource(STRING_VALUES.UNLOCKED).ToString();
                    this.ButtonLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_BLACK);

                    this.WifiLockText.Content = this.FindResource(STRING_VALUES.UNLOCKED).ToString();
                    this.WifiButtonLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_BLACK);

                }
                else
                {
                    this.lockText.Content = this.FindResource(STRING_VALUES.LOCKED).ToString();
                    this.ButtonLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);

                    this.WifiLockText.Content = this.FindResource(STRING_VALUES.LOCKED).ToString();
                    this.WifiButtonLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);
                }

                if (OUT_State == 0)
                {
                    // isOutputOn simply mirrors the output state reported by the device; 0 means
                    // the output is off.
                    isOutputOn = false;
                    // Output off gives the button the BUTTON_OPEN style and a blue border; any
                    // nonzero state gives BUTTON_CLOSE and yellow.
                    Style style = (Style)this.FindResource(STRING_VALUES.BUTTON_OPEN);
                    OpenButton.Style = style;
                    OpenBorder.Background = ChangeSignalLamp(STRING_VALUES.COLOR_BLUE);
                }
                else
                {
                    isOutputOn = true;
                    Style style = (Style)this.FindResource(STRING_VALUES.BUTTON_CLOSE);
                    OpenButton.Style = style;
                    OpenBorder.Background = ChangeSignalLamp(STRING_VALUES.COLOR_YELLOW);
                }

                // Output current is scaled by 10^currentDecimal; the current chart uses the same x
                // as the voltage point.
                this.outCurrent.Text = FormatValue(outCurrentNum, Math.Pow(10, currentDecimal), currentDecimal, displayDigits, 1);
                Point point_outCurrent = new Point(sampleIndex, Double.Parse(this.outCurrent.Text));

                currentPoints.Add(point_outCurrent);
                chartALine.Points = currentPoints;
                chartALine1.Points = currentPoints;

                dataModel.OutCurrent = this.outCurrent.Text;

                //输出功率与输入电压
                this.outPower.Text = FormatValue(outputPower, Math.Pow(10, powerDecimal), powerDecimal, displayDigits, 1);
                // Input voltage always uses 2 decimals, a divisor of 100 and a width of 4,
                // whatever the product.
                this.inVoltage.Text = FormatValue(inputVoltageNum, Math.Pow(10, 2), 2, 4, 1);

                //用于解决设置电压框数据校验的问题：设置最大电压 = 输入电压 - 1.01V
                maxTextVoltageValue = maxVoltageValue0;  //动态设置校验标准值

                // The limit was just reset to maxVoltageValue0. Other models then lower it to
                // input voltage − 1.01 when that is smaller and positive. With a base of 61: input
                // 24.00 gives 22.99; input 80 gives 78.99, so 61 stays; input 1.00 gives −0.01,
                // which is not positive, so 61 stays.
                if (selectedProduct.name.Equals(STRING_VALUES.productModel_TEN))
                {
                    maxTextVoltageValue = maxVoltageValue0;  //动态设置校验标准值
                }
                else
                {
                    if ((Double.Parse(this.inVoltage.Text) - 1.01) > 0)
                    {
                        if (maxTextVoltageValue > (Double.Parse(this.inVoltage.Text) - 1.01))
                        {
                            maxTextVoltageValue = Double.Parse(this.inVoltage.Text) - 1.01;  //动态设置校验标准值
                        }
                        else
                        {
                            maxTextVoltageValue = maxVoltageValue0;  //动态设置校验标准值
                        }
                    }
                }

                //工作模式指示灯颜色改变
                if (WORK_MODE == 0)
                {
                    // Mode 0 lights ConstantCurrentLamp red and mode 1 lights ConstantVoltageLamp
                    // red. Any other value leaves both lamps as they were.
                    this.ConstantVoltageLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_BLACK);
                    this.ConstantCurrentLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);
                }
                else if (WORK_MODE == 1)
                {
                    this.ConstantCurrentLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_BLACK);
                    this.ConstantVoltageLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);
                }
               
                //指示灯颜色改变
                if (Industry_Light_Flag == 0)
                {
                    // Flag 0 turns the normal lamp black and all fault lamps gray. Any nonzero
                    // flag turns the normal lamp green and exactly one fault lamp red: 1 for
                    // over-voltage, 2 for over-current, any other value for over-temperature.
                    this.NormalLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_BLACK);
                    this.OverVoltageLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                    this.OverCurrentLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                    this.OverTempLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                }
                else if (Industry_Light_Flag == 1)
                {
                    this.NormalLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GREEN);
                    this.OverVoltageLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);
                    this.OverCurrentLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                    this.OverTempLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                }
                else if (Industry_Light_Flag == 2)
                {
                    this.NormalLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GREEN);
                    this.OverVoltageLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                    this.OverCurrentLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);
                    this.OverTempLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                }
                else
                {
                    this.NormalLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GREEN);
                    this.OverVoltageLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                    this.OverCurrentLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_GRAY);
                    this.OverTempLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);
                }

                // Only the dual-range product reads the range word at a[35..36].
                if (productCode == STRING_VALUES.DUAL_RANGE_PRODUCT_CODE)
                {
                    int currentRange = a[35] << 8 | a[36];
                    // An unchanged range does nothing, so decimals, limits, button text and meters
                    // are rebuilt only when the device reports a different range.
                    if (currentRange == IOUT_Range)
                    { }
                    else
                    {
                        if (currentRange == 0)
                        {
                            // Range 0 uses 4 current decimals and a current maximum of 6.100. Any
                            // other value uses 3 decimals and 12.100. The voltage maximum is
                            // 61.000 in both cases, and both the live maxima and their baseline
                            // copies are overwritten.
                            IOUT_Range = currentRange;
                            currentDecimal = 4;
                            voltageDecimal = 3;
                            powerDecimal = 3;

                            maxCurrentValue0 = maxCurrentValue = 6.100;

                            maxVoltageValue0 = maxVoltageValue = 61.000;
                            minCurrentValue0 = 0;
                            minVoltageValue0 = 0;

                            this.IoutRangeButton.Content = STRING_VALUES.MIDDLE_RANGE;
                            // The max box takes its text from maxCurrentValue0. It also uses
                            // minCurrentValue, which this branch does not reset.
                            CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, displayDigits);
                            RedrawMeters(0, maxVoltageValue0, 0, maxCurrentValue0);
                        }
                        else
                        {
                            IOUT_Range = currentRange;
                            currentDecimal = 3;
                            voltageDecimal = 3;
                            powerDecimal = 3;

                            maxCurrentValue0 = maxCurrentValue = 12.100;

                            maxVoltageValue0 = maxVoltageValue = 61.000;
                            minCurrentValue0 = 0;
                            minVoltageValue0 = 0;

                            this.IoutRangeButton.Content = STRING_VALUES.HIGH_RANGE;
                            CurrentMaxText.Text = GetJudgeValue(maxCurrentValue0.ToString(), maxCurrentValue0, minCurrentValue, currentDecimal, displayDigits);
                            RedrawMeters(0, maxVoltageValue0, 0, maxCurrentValue0);
                        }
                    }
                }

                //电池状态
                int DISCHARGE_END = a[59] << 8 | a[60];         //电池是否放电结束
                // Battery fields sit at offsets 59–78, so a frame shorter than 79 bytes throws
                // here and the row is never stored.
                int batteryVoltage = a[61] << 8 | a[62];         //电池电压
                int batteryTempCSign = a[63] << 8 | a[64];          //电池温度摄氏度符号
                int batteryTempC = a[65] << 8 | a[66];             //电池温度摄氏度
                int batteryTempFSign = a[67] << 8 | a[68];           //电池温度华氏度符号
                int batteryTempF = a[69] << 8 | a[70];               //电池温度华氏度
                double batteryAH = BytesToNumber(a[71], a[72], a[73], a[74]);             //电池安时AH
                double batteryWH = BytesToNumber(a[75], a[76], a[77], a[78]);             //电池能量WH

                if (DISCHARGE_END == 0) //电池是否放电结束
                {
                    // A value of 0 shows the discharged text with a red lamp; any other value
                    // shows discharging with a black lamp.
                    this.BatteryState.Text = this.FindResource(STRING_VALUES.DISCHARGED).ToString();
                    this.BatteryLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_RED);
                }
                else
                {
                    this.BatteryState.Text = this.FindResource(STRING_VALUES.DISCHARGING).ToString();
                    this.BatteryLamp.Background = ChangeSignalLamp(STRING_VALUES.COLOR_BLACK);
                }
                //电池电压
                this.BatteryVoltageText.Text = FormatValue(batteryVoltage, Math.Pow(10, 2), 2, 4, 1);
                // A sign of -1 marks a negative temperature. Below -40 both fields show NA. A
                // negative value from -40 up to -1 is shown with its sign.
                if (Temperature(batteryTempCSign) == -1)
                {
                    // The raw magnitude is multiplied by the sign factor. For example, raw 45
                    // gives −45, which is below −40, so NA is shown; raw 12 gives −12, which is
                    // shown. Fahrenheit follows the Celsius test only.
                    int signedTempC = batteryTempC * Temperature(batteryTempCSign);
                    if (signedTempC < -40)
                    {
                        this.BatteryTempC.Text = STRING_VALUES.NA;
                        this.BatteryTempF.Text = STRING_VALUES.NA;
                    }
                    else
                    {
                        this.BatteryTempC.Text = FormatValue(batteryTempC, 1, 0, 2, Temperature(batteryTempCSign));
                        this.BatteryTempF.Text = FormatValue(batteryTempF, 1, 0, 3, Temperature(batteryTempFSign));
                    }
                }
                else
                {
                    //电池温度
                    this.BatteryTempC.Text = FormatValue(batteryTempC, 1, 0, 2, Temperature(batteryTempCSign));
                    this.BatteryTempF.Text = FormatValue(batteryTempF, 1, 0, 3, Temperature(batteryTempFSign));
                }
                //电池安时AH
                this.BatteryAhText.Text = FormatValue(batteryAH, 1000, 3, 6, 1);
                //电池能量WH
                this.BatteryWhText.Text = FormatValue(batteryWH, 1000, 3, 6, 1);

                // The row stores the displayed strings, not the raw numbers.
                dataModel.OutAh = this.BatteryAhText.Text;
                dataModel.OutWh = this.BatteryWhText.Text;

                // The time is the PC's local clock at parse time.
                dataModel.ReadTime = DateTime.Now.ToString(STRING_VALUES.TIME_FORMAT);
                //完成数据的存储
                excelRecords.Add(dataModel);
                // Advanced only after the row is added, so each stored row and chart point gets
                // its own index.
                sampleIndex++;

                //判断是按时间采样还是按点采样
                if (primaryTestMode == 1 || primaryTestMode == 3)
                {
                    // In primary modes 1 and 3 a step lasts a set number of received frames.
                    // currentStep is 1-based into testData, and Delayed is parsed as the frame
                    // count. With Delayed "5", the fifth frame in the step calls AdvanceTestStep.
                    primaryStepCount++;
                    RefreshSelectedStepState();
                    if (primaryStepCount >= int.Parse(testData[currentStep - 1].Delayed))
                    {
                        AdvanceTestStep();
                    }
                }
                //是按点采样的
                else if (pendingMode == 1 || pendingMode == 2)
                {
                    // Reached only when the primary mode is not 1 or 3. A pending mode of 1 or 2
                    // counts frames up to secondaryStepLimit and then calls AdvanceScanStep.
                    secondaryStepCount++;

                    if (secondaryStepCount >= secondaryStepLimit)
                    {
                        AdvanceScanStep();
                    }
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 06功能码返回
        /// <summary>
        /// 06功能码
        /// </summary>
        private void ParseDeviceInfo(byte[] a)
        {
            try
            {
                // Only 13-byte and 10-byte replies are handled; any other length is ignored
                // silently. Only the 13-byte form carries a firmware version.
                if (a.Length == 13 || a.Length == 10)
                {
                    // Product code is little-endian, a[8] high and a[7] low: 0x34 and 0x12 give
                    // 0x1234 = 4660.
                    UInt32 codeHigh = a[8];
                    codeHigh <<= 8;

                    if (a.Length == 13)
                    {
                        UInt32 versionHigh = a[12];
                        versionHigh <<= 8;

                        // Version is a little-endian word divided by 100: raw 123 gives 1.23. Raw
                        // 9900 or more gives 99.0 or more and is reported as unsupported.
                        double version = (versionHigh | a[11]) / 100.0;

                        if (version >= 99.0)
                        {
                            currentFirmwareVersion = STRING_VALUES.notSupportVersion;
                        }
                        else
                        {
                            // The formatted version has the DOT constant replaced by the COMMA
                            // constant and is appended to the supported-version prefix.
                            currentFirmwareVersion = STRING_VALUES.curSupportVersion + version.ToString(STRING_VALUES.VERSION_FORMAT).Replace(STRING_VALUES.DOT, STRING_VALUES.COMMA);
                        }
                    }
                    else
                    {
                        currentFirmwareVersion = STRING_VALUES.notSupportVersion;
                    }
                    // Stored as a decimal string. The serial number that follows is built from
                    // a[6] down to a[3] and zero-padded on the left to 8 characters: 1234 becomes
                    // 00001234.
                    productCode = (codeHigh | a[7]).ToString();
                    //产品编号
                    deviceSerialNumber = BytesToNumber(a[6], a[5], a[4], a[3]).ToString().PadLeft(8, '0');


                    //判断查询型号
                    selectedProduct = productList.Find(new Predicate<BravoNia.Model.ProductModel>(MatchesProductCode));

                    // With no matching product the connection is reset and the method returns
                    // before any decimals, limits or canvases change.
                    if (selectedProduct == null)
                    {
                        ResetConnection();
                        ShowMessage(STRING_VALUES.WRONG, STRING_VALUES.PRODUCT_NOT_FOUND);
                        return;
                    }
                    // Loads the decimals and limits that ParseLiveData uses for scaling and range
                    // checks. The 0-suffixed maxima keep the product baseline that ParseLiveData
                    // resets to.
                    currentDecimal = selectedProduct.currentDecimal;
                    voltageDecimal = selectedProduct.voltageDecimal;
                    powerDecimal = selectedProduct.powerDecimal;

                    maxCurrentValue0 = maxCurrentValue = selectedProduct.maxCurrentValue;
                    maxVoltageValue0 = maxVoltageValue = selectedProduct.maxVoltageValue;
                    minCurrentValue = selectedProduct.minCurrentValue;
                    minVoltageValue = selectedProduct.minVoltageValue;

                    // After FinishConnection, AllCanvas is enabled while the basic, output-message
                    // and senior canvases and their buttons stay disabled.
                    FinishConnection();

                    AllCanvas.IsEnabled = true;
                    BasicCanvas.IsEnabled = false;
                    OutMsgCanvas.IsEnabled = false;
                    SeniorButton.IsEnabled = false;
                    BasicButton.IsEnabled = false;
                    SeniorCanvas.IsEnabled = false;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 读取下位机返回值
        /// </summary>
        private byte[] readRespond()
        {
            // Returned, as 64 zero bytes, when nothing is waiting or the read throws.
            byte[] buf = new byte[64];
            try
            {
                if (serialPort.BytesToRead == 0)
                {
                    return buf;
                }
                // The 10 ms pause lets more of the reply arrive before the count is read again.
                // Bytes that arrive later stay in the port for the next call.
                Thread.Sleep(10);

                int bytesNum = serialPort.BytesToRead;
                // Sized to the byte count at that moment.
                byte[] buffer = new byte[bytesNum];
                serialPort.Read(buffer, 0, bytesNum);
                return buffer;
            }
            catch (Exception)
            {
                return buf;
            }
        }
        #endregion

        #region 固件  USB//读取   03功能码
        /// <summary>
        ///固件 USB   03功能码     程序功能码发起数据接收
        /// </summary>
        private void HandleUpgradeAck(byte[] a)
        {
            try
            {
                // The timer stops on every reply. The branches that send a block set a 5 s
                // interval and start it again; any other reply (an echo) leaves it waiting.
                responseTimer.Stop();
                // The reply is compared as a hex string against the protocol constants.
                string reply = ToHexString(a);
                // The start reply is accepted only while the offset is still 0, so a repeated
                // start after sending has begun falls through to the later branches.
                if (reply == STRING_VALUES.DATA_WRITE_START && upgradeOffset == 0)
                {
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    AppendPatternText(this.FindResource(STRING_VALUES.FIRMWARE_UPGRADING).ToString() + this.FindResource(STRING_VALUES.FIRMWARE_UP_DATA_RECOVER).ToString() + STRING_VALUES.DOT + this.FindResource(STRING_VALUES.WAITING_FOR_RESPONSE).ToString() + STRING_VALUES.ELLIPSIS);

                    byte[] buffer = new byte[STRING_VALUES.UPGRADE_BLOCK_SIZE];
                    // Copies a full block, so upgradeBytes must hold at least upgradeOffset +
                    // UPGRADE_BLOCK_SIZE bytes; otherwise BlockCopy throws and the catch drops the
                    // reply.
                    System.Buffer.BlockCopy(upgradeBytes, upgradeOffset, buffer, 0, STRING_VALUES.UPGRADE_BLOCK_SIZE);
                    upgradeOffset += STRING_VALUES.UPGRADE_BLOCK_SIZE;

                    // First-block progress is block size / length × 100. With a block size of 1024
                    // and a length of 40960 that is 2.5%.
                    double proVal = (Double)STRING_VALUES.UPGRADE_BLOCK_SIZE / upgradeLength * 100;
                    UpdateUpgradeProgress(proVal, STRING_VALUES.USB_UPDATA_FILE);

                    SendPortData(buffer, true, false);
                }
                else if (reply == STRING_VALUES.DATA_WRITE_CONTINE && upgradeOffset < upgradeLength)
                {
                    // In this branch, progress uses the offset before it advances, so it shows
                    // what was already sent: an offset of 20480 of 40960 gives 50%.
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    Thread.Sleep(1);

                    byte[] buffer = new byte[STRING_VALUES.UPGRADE_BLOCK_SIZE];
                    System.Buffer.BlockCopy(upgradeBytes, upgradeOffset, buffer, 0, STRING_VALUES.UPGRADE_BLOCK_SIZE);

                    double percentage = (Double)upgradeOffset / (Double)upgradeLength * 100;

                    UpdateUpgradeProgress(percentage, STRING_VALUES.USB_UPDATA_FILE);

                    SendPortData(buffer, true, false);

                    upgradeOffset += STRING_VALUES.UPGRADE_BLOCK_SIZE;

                    // Reports 100% once the offset is within one block of the end. With a length
                    // of 40960 and a block size of 1024, this happens after the block at 38912 is
                    // sent and the offset becomes 39936.
                    if (upgradeOffset >= (upgradeLength - STRING_VALUES.UPGRADE_BLOCK_SIZE))
                    {
                        UpdateUpgradeProgress(100, STRING_VALUES.USB_UPDATA_FILE);
                    }
                }
                else if (upgradeOffset >= upgradeLength)
                {
                    // Once the offset has reached the length, the continue branch no longer
                    // matches, so the next reply of any content lands here. The flag is cleared,
                    // the upgrade finishes, and the calling thread blocks for RESTART_DELAY_MS
                    // before the reset.
                    isFirmwareDownloaded = false;
                    double percentage = 100;
                    UpdateUpgradeProgress(percentage, STRING_VALUES.USB_UPDATA_FILE);

                    FinishUpgrade(true);

                    System.Threading.Thread.Sleep(STRING_VALUES.RESTART_DELAY_MS);

                    ResetConnection();
                }
                else
                {
                    // This is the only place in the method that calls Start; the interval stays
                    // whatever it was last set to.
                    responseTimer.Start();
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region 06功能码返回  固件  Wifi
        /// <summary>
        /// 06功能码   程序发起功能码  接收返回数据错误消息
        /// </summary>
        private void HandleFileTransferAck(byte[] a)
        {
            try
            {
                // Runs before the timer is stopped, so when the file is missing the method returns
                // with the timer still running.
                if (!System.IO.File.Exists(parameterFilePath))
                {
                    ShowMessage(STRING_VALUES.FILE_ERROR_TITLE, STRING_VALUES.BIN_PATH_ERROR);
                    return;
                }

                responseTimer.Stop();
                string reply = ToHexString(a);

                // Same block protocol as the firmware method, but it uses the parameter-file
                // fields and the USERMCU reply constants.
                if (reply == STRING_VALUES.USERMCU_UPDATE_START && parameterFileOffset == 0)
                {
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    AppendPatternText(this.FindResource(STRING_VALUES.FIRMWARE_UPGRADING).ToString() + this.FindResource(STRING_VALUES.UPDATA_USERMCU).ToString() + STRING_VALUES.DOT + this.FindResource(STRING_VALUES.WAITING_FOR_RESPONSE).ToString() + STRING_VALUES.ELLIPSIS);

                    byte[] buffer = new byte[STRING_VALUES.UPGRADE_BLOCK_SIZE];
                    System.Buffer.BlockCopy(parameterFileBytes, parameterFileOffset, buffer, 0, STRING_VALUES.UPGRADE_BLOCK_SIZE);
                    parameterFileOffset += STRING_VALUES.UPGRADE_BLOCK_SIZE;

                    double proVal = (Double)STRING_VALUES.UPGRADE_BLOCK_SIZE / parameterFileLength * 100;
                    UpdateUpgradeProgress(proVal, STRING_VALUES.WIFI_UPDATA_FILE);

                    SendPortData(buffer, true, false);
                }
                else if (reply == STRING_VALUES.USERMCU_UPDATE_CONTINE && parameterFileOffset < parameterFileLength)
                {
                    responseTimer.Interval = TimeSpan.FromSeconds(5);
                    Thread.Sleep(1);

                    byte[] buffer = new byte[STRING_VALUES.UPGRADE_BLOCK_SIZE];
                    System.Buffer.BlockCopy(parameterFileBytes, parameterFileOffset, buffer, 0, STRING_VALUES.UPGRADE_BLOCK_SIZE);

                    // Unlike the firmware method, progress and the 100% check come before the
                    // offset advances. With a length of 40960 and a block size of 1024, 100%
                    // appears while the block at 39936 is sent.
                    double percentage = (Double)parameterFileOffset / (Double)parameterFileLength * 100;
                    UpdateUpgradeProgress(percentage, STRING_VALUES.WIFI_UPDATA_FILE);
                    SendPortData(buffer, true, false);

                    if (parameterFileOffset >= parameterFileLength - STRING_VALUES.UPGRADE_BLOCK_SIZE)
                    {
                        UpdateUpgradeProgress(100, STRING_VALUES.WIFI_UPDATA_FILE);
                    }

                    parameterFileOffset += STRING_VALUES.UPGRADE_BLOCK_SIZE;
                }
                else if (parameterFileOffset >= parameterFileLength)
                {
                    // Reached on the first reply after the offset reaches the length. It clears
                    // the transfer flag, finishes the upgrade, waits RESTART_DELAY_MS and resets
                    // the connection so identification starts again.
                    parameterTransferActive = false;
                    double percentage = 100;
                    UpdateUpgradeProgress(percentage, STRING_VALUES.WIFI_UPDATA_FILE);

                    FinishUpgrade(true);

                    System.Threading.Thread.Sleep(STRING_VALUES.RESTART_DELAY_MS);
                    //再次发送查询编号指令
                    ResetConnection();
                }
                else
                {
                    // Any other reply restarts the timer with its current interval and sends
                    // nothing.
                    responseTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
