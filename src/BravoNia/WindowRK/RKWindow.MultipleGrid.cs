/*
 * Keeps a grid of power-supply units, one row per MultiplePortModel, in step with their serial
 * replies. LoadProductSettings copies a product model's decimals and limits and re-formats the six
 * quick-set boxes. The reply parsers find a unit in multiPorts by its slave address (byte 0 as
 * three digits), update the model, and push status text to the row. ShowMultipleData builds each
 * row's controls and records them in dataLabels, checkBoxes, remarkTextBoxes and lampLabels.
 * RefreshPortValues and SetLabelStatus later find those controls by name, ClearPortGrid empties
 * them, and every method drops any exception silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.Ports;
using BravoNia.Model;
using System.Windows.Input;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// RKWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RKWindow : System.Windows.Window
    {
        #region 读取多功能设置
        private void LoadProductSettings(string productType)
        {
            try
            {
                // productType names a model, not a file. When no model matches, every limit and
                // text stays as it was.
                ProductModel newProduct = products.Find(t => t.productType == productType);
                if (newProduct != null)
                {
                    currentDecimal = newProduct.currentDecimal;
                    voltageDecimal = newProduct.voltageDecimal;
                    powerDecimal = newProduct.powerDecimal;
                    maxVoltageValue = maxCurrentValue0 = newProduct.maxCurrentValue;
                    maxVoltageValue = maxVoltageValue0 = newProduct.maxVoltageValue;
                    minCurrentValue0 = newProduct.minCurrentValue;
                    minVoltageValue0 = newProduct.minVoltageValue;
                    significantDigits = newProduct.significantDigits;
                    // Builds an all-zero string of significantDigits characters, so with
                    // significantDigits 4 this is "0000".
                    string s = 0.ToString().PadLeft(significantDigits, '0');
                    // With significantDigits 4 and voltageDecimal 2 the separator goes in at index
                    // 2, giving "00", decimalSeparator, "00".
                    MultipleSetVoltageText.Text = s.Insert(significantDigits - voltageDecimal, decimalSeparator);//在前面插入一个数据
                    MultipleSetCurrentText.Text = s.Insert(significantDigits - currentDecimal, decimalSeparator);//在前面插入一个数据
                    // Collects every TextBox under MultiQuickCanvas; the voltage and current boxes
                    // are told apart only by their names below.
                    List<TextBox> childrenTextBoxs = FindVisualChild<TextBox>(MultiQuickCanvas);  //读取并设定多功能组入的所有文本框

                    // The arrays keep the order FindVisualChild returns, and that order is what
                    // the Num index below relies on.
                    TextBox[] textBoxesVoltage = childrenTextBoxs.Where(t => t.Name.Contains("textBoxVoltage")).ToArray();//0~5
                    TextBox[] textBoxesCurrent = childrenTextBoxs.Where(t => t.Name.Contains("textBoxCurrent")).ToArray();//0~5
                    // Quick items are re-formatted only when there are exactly six of them; any
                    // other count leaves their text boxes as they are.
                    if (quickDataItems.Count == 6)
                    {
                        for (int i = 0; i < 6; i++) //通道数
                        {
                            // Num is a 1-based slot; a non-numeric Num throws, and the catch then
                            // skips the remaining items.
                            int num = int.Parse(quickDataItems[i].Num);
                            if (num >= 1 && num <= 6)
                            {
                                // GetJudgeValue gets the product's limits, decimals and digit
                                // count; its result replaces both the stored item value and the
                                // box text, so the two stay equal.
                                string number = GetJudgeValue(quickDataItems[i].Voltage, maxVoltageValue0, minVoltageValue0, voltageDecimal, significantDigits);
                                textBoxesVoltage[num - 1].Text = quickDataItems[i].Voltage = number;

                                number = GetJudgeValue(quickDataItems[i].Current, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
                                textBoxesCurrent[num - 1].Text = quickDataItems[i].Current = number;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 功能代码
        /// <summary>
        /// 读取返回的多功能代码
        /// </summary>
        /// <param name="buffer"></param>
        private void UpdatePortStatus(byte[] buffer)
        {
            try
            {
                // Only 8-byte replies are handled; any other length leaves the status untouched.
                if (buffer.Length == 8)
                {
                    // Byte 0 is the slave address, padded to match the stored form, so address 5
                    // looks up "005".
                    MultiplePortModel multiple = multiPorts.Where(t => t.SlaveAddress == buffer[0].ToString().PadLeft(3, '0')).FirstOrDefault();
                    // Bytes 2 and 3 form a big-endian register number; 0x00 and 0x12 give 18.
                    if (((buffer[2] << 8) | buffer[3]) == 8)
                    {
                        multiple.StatusStr = FindResource("OperateString").ToString();
                    }
                    else if (((buffer[2] << 8) | buffer[3]) == 9)
                    {
                        multiple.StatusStr = FindResource("OperateString").ToString();
                    }
                    else if (((buffer[2] << 8) | buffer[3]) == 18)
                    {
                        // For register 18, bytes 4 and 5 form the run state: 1 shows the run text,
                        // any other value the off text.
                        if (((buffer[4] << 8) | buffer[5]) == 1)
                        {
                            multiple.StatusStr = FindResource("RunString").ToString();
                        }
                        else
                        {
                            multiple.StatusStr = FindResource("OffString").ToString();
                        }
                    }
                    // The lamp color is set whatever the register was; for a register other than
                    // 8, 9 or 18 the previous status text is shown again with this color.
                    multiple.StatusStrColor = ChangeSignalLamp("#FF00FF21");
                    // The row number comes from GridNum, and "Status" is passed as the rowColor
                    // argument.
                    SetLabelStatus(int.Parse(multiple.GridNum), multiple.StatusStr, multiple.StatusStrColor, "Status", true);//读/设
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 读取返回的多功能设置代码
        /// </summary>
        /// <param name="buffer"></param>
        private void MarkPortWritten(byte[] buffer)
        {
            try
            {
                // Any 8-byte reply counts as a completed write; its contents after the address are
                // not checked.
                if (buffer.Length == 8)
                {
                    MultiplePortModel multiple = multiPorts.Where(t => t.SlaveAddress == buffer[0].ToString().PadLeft(3, '0')).FirstOrDefault();
                    multiple.StatusStr = FindResource("OperateString").ToString();
                    multiple.StatusStrColor = ChangeSignalLamp("#FF00FF21");
                    SetLabelStatus(int.Parse(multiple.GridNum), multiple.StatusStr, multiple.StatusStrColor, "Status", true);//读/设
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 解析读取返回的设备数据
        /// </summary>
        /// <param name="buffer"></param>
        private void ParseDeviceReport(byte[] buffer)
        {
            try
            {
                // The report needs at least 39 bytes, since bytes up to index 38 are read; a
                // shorter buffer throws before any model changes.
                int slave = buffer[0];
                // Bytes 3 to 6 are combined by CombineBytes and shown as at least eight digits.
                string serialNumber = CombineBytes(buffer[3], buffer[4], buffer[5], buffer[6]).ToString().PadLeft(8, '0');
                // Firmware is a big-endian 16-bit value shown with two decimals. For example, 120
                // is shown as "V1.20" and 100 as "V1.00".
                int firmwareVersion = (buffer[7] << 8) | buffer[8];

                #region 获取电压电流值
                // Each value is a big-endian pair, so bytes 0x04 and 0xB0 give 1200.
                int realVOutSetSender = (buffer[17] << 8 | buffer[18]);
                int realIOutSetSender = (buffer[19] << 8 | buffer[20]);
                int realVOutputSender = (buffer[21] << 8 | buffer[22]);
                int realIOutputSender = (buffer[23] << 8 | buffer[24]);
                // Output power spans four bytes, unlike the two-byte values around it.
                double realPowerSender = CombineBytes(buffer[25], buffer[26], buffer[27], buffer[28]);
                int InputVoltage = (buffer[29] << 8 | buffer[30]);
                int Temperature = (buffer[31] << 8 | buffer[32]);

                // Bytes 37 and 38 give the on/off state that RefreshPortValues later turns into
                // the lamp color.
                int IsOpen = (buffer[37] << 8 | buffer[38]);
                #endregion

                string paddedSlave = slave.ToString().PadLeft(3, '0');
                MultiplePortModel multiple = multiPorts.Where(t => t.SlaveAddress == paddedSlave).FirstOrDefault();
                // The address is recorded even when no model in multiPorts matches it.
                multiPortIds.Add(int.Parse(paddedSlave));

                // Reports from an address with no model are otherwise ignored.
                if (multiple != null)
                {
                    multiple.SlaveAddress = paddedSlave;
                    multiple.SerialNumber = serialNumber.PadLeft(8, '0');
                    // Each raw value goes to ConversionString with 10 to the power of its
                    // decimals; for 1200 with voltageDecimal 2 that divisor is 100.
                    multiple.Vset = ConversionString(realVOutSetSender, Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                    multiple.Iset = ConversionString(realIOutSetSender, Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1);
                    // Input voltage always uses two decimals and four digits, whatever product is
                    // loaded.
                    multiple.InputVoltage = ConversionString(InputVoltage, Math.Pow(10, 2), 2, 4, 1);
                    multiple.OutputVoltage = ConversionString(realVOutputSender, Math.Pow(10, voltageDecimal), voltageDecimal, significantDigits, 1);
                    multiple.OutputCurrent = ConversionString(realIOutputSender, Math.Pow(10, currentDecimal), currentDecimal, significantDigits, 1);
                    multiple.OutputPower = ConversionString(realPowerSender, Math.Pow(10, powerDecimal), powerDecimal, significantDigits, 1);
                    multiple.FirmwareVersion = "V" + (firmwareVersion / 100.0).ToString("F2");
                    multiple.StatusStr = FindResource("NormalString").ToString();
                    multiple.StatusStrColor = ChangeSignalLamp("#FF00FF21");
                    multiple.IsOpen = IsOpen;
                    // Status is pushed through UpdatePortModelAsync with the same "Status"
                    // argument that the reply parsers pass.
                    UpdatePortModelAsync(multiple, "Status");
                }
            }
            catch (Exception)
            {
            }
        }

        #region 显示多功能数据
        /// <summary>
        /// 显示多功能数据(初始化DataGrid用)
        /// </summary>
        /// <param name="multipleModel">读取到的Model集合</param>
        private void ShowMultipleData(MultiplePortModel multipleModel)
        {
            try
            {
                // Each i is one column of the row, 0 to 14; one label, checkbox and textbox are
                // created per pass, but only the one for that column is used.
                for (int i = 0; i < 15; i++)
                {
                    Label label = new Label();
                    Label label2 = new Label();
                    CheckBox checkBox = new CheckBox();
                    TextBox textBox = new TextBox();
                    Style style = new Style();
                    // Columns 1 and 2 are checkboxes, column 4 is a textbox, column 11 holds two
                    // labels, and every other column is a label.
                    if (i != 1 && i != 2)
                    {
                        if (i == 0)
                        {
                            style = (Style)FindResource("UpStyle");
                            label.Style = style;
                        }
                        else if (i == 4)
                        {
                            style = (Style)FindResource("UpStyle");
                            textBox.Style = style;
                        }
                        else if (i == 11)
                        {
                            style = (Style)FindResource("GridStyle");
                            label.Style = style;
                            style = (Style)FindResource("GridStyle2");
                            label2.Style = style;
                        }
                        else
                        {
                            style = (Style)FindResource("GridStyle");
                            label.Style = style;
                        }
                    }
                    else
                    {
                        style = (Style)FindResource("CheckStyle");
                        checkBox.Style = style;
                    }
                    switch (i)
                    {
                        #region 控件属性
                        case 0:
                            label.Width = 30;
                            label.FontSize = 11;
                            // Column 0 shows the row number and is the only control placed on
                            // MultScrolCanvas instead of the grid.
                            label.Content = multipleModel.GridNum;
                            MultScrolCanvas.Children.Add(label);
                            // Rows sit 30 units apart, so GridNum "003" is placed at a top of 90.
                            Canvas.SetTop(label, int.Parse(multipleModel.GridNum) * 30);
                            break;
                        case 1:
                            // Names are a column prefix followed by GridNum; RefreshPortValues and
                            // SetLabelStatus find controls only by these names.
                            checkBox.Name = "isRead" + multipleModel.GridNum.ToString();
                            // Handlers are attached before IsChecked is set, so a true isRead
                            // fires OnReadChecked while the row is being built.
                            checkBox.Checked += new RoutedEventHandler(OnReadChecked);
                            checkBox.Unchecked += new RoutedEventHandler(OnReadUnchecked);
                            checkBox.IsChecked = multipleModel.isRead;
                            checkBoxes.Add(checkBox);
                            break;
                        case 2:
                            checkBox.Name = "isSet" + multipleModel.GridNum.ToString();
                            checkBox.Checked += new RoutedEventHandler(OnSetChecked);
                            checkBox.Unchecked += new RoutedEventHandler(OnSetUnchecked);
                            checkBox.IsChecked = multipleModel.isSet;
                            checkBoxes.Add(checkBox);
                            break;
                        case 3:
                            label.Name = "SlaveAddress" + multipleModel.GridNum.ToString();
                            label.Width = 81;
                            label.Content = multipleModel.SlaveAddress;
                            dataLabels.Add(label);
                            break;
                        case 4:
                            textBox.Name = "ms1Remarks" + multipleModel.GridNum.ToString();
                            // The remark box has key, focus-loss and double-click handlers; its
                            // text comes from RemarksString.
                            textBox.KeyDown += new System.Windows.Input.KeyEventHandler(OnRemarkKeyDown);
                            textBox.LostFocus += new RoutedEventHandler(OnRemarksChanged);
                            textBox.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(OnRemarkMouseDoubleClick);
                            textBox.Text = multipleModel.RemarksString;
                            remarkTextBoxes.Add(textBox);
                            break;
                        case 5:
                            label.Name = "Vset" + multipleModel.GridNum.ToString();
                            label.Width = 65;
                            label.Content = multipleModel.Vset;
                            dataLabels.Add(label);
                            break;
                        case 6:
                            label.Name = "Iset" + multipleModel.GridNum.ToString();
                            label.Width = 65;
                            label.Content = multipleModel.Iset;
                            dataLabels.Add(label);
                            break;
                        case 7:
                            label.Name = "InputVoltage" + multipleModel.GridNum.ToString();
                            label.Width = 90;
                            label.Content = multipleModel.InputVoltage;
                            dataLabels.Add(label);
                            break;
                        case 8:
                            label.Name = "OutputVoltage" + multipleModel.GridNum.ToString();
                            label.Width = 100;
                            label.Content = multipleModel.OutputVoltage;
                            dataLabels.Add(label);
                            break;
                        case 9:
                            label.Name = "OutputCurrent" + multipleModel.GridNum.ToString();
                            label.Width = 101;
                            label.Content = multipleModel.OutputCurrent;
                            dataLabels.Add(label);
                            break;
                        case 10:
                            label.Name = "OutputPower" + multipleModel.GridNum.ToString();
                            label.Width = 103;
                            label.Content = multipleModel.OutputPower;
                            dataLabels.Add(label);
                            break;
                        case 11:
                            // Column 11 holds a lamp label, which starts grey and is kept in
                            // lampLabels, and a "YONOFF" label with no content, which goes to
                            // dataLabels.
                            label2.Name = "OpenLamp" + multipleModel.GridNum.ToString();
                            label2.Width = 35;
                            label2.Background = ChangeSignalLamp("#FF808080");
                            label.Name = "YONOFF" + multipleModel.GridNum.ToString();
                            label.Width = 55;
                            dataLabels.Add(label);
                            lampLabels.Add(label2);
                            break;
                        case 12:
                            label.Name = "Status" + multipleModel.GridNum.ToString();
                            label.Width = 70;
                            label.Foreground = multipleModel.StatusStrColor;
                            label.Content = multipleModel.StatusStr;
                            dataLabels.Add(label);
                            break;
                        case 13:
                            label.Name = "SerialNumber" + multipleModel.GridNum.ToString();
                            label.Width = 95;
                            label.Content = multipleModel.SerialNumber;
                            dataLabels.Add(label);
                            break;
                        case 14:
                            label.Name = "FirmwareVersion" + multipleModel.GridNum.ToString();
                            label.Width = 100;
                            label.Content = multipleModel.FirmwareVersion;
                            dataLabels.Add(label);
                            break;
                            #endregion
                    }
                    // Column 0 was already added to the canvas, so it is skipped here.
                    if (i != 0)
                    {
                        if (i == 1 || i == 2)
                        {
                            MultipleDataGrid.Children.Add(checkBox);
                            Grid.SetColumn(checkBox, i);
                            // The grid row equals the numeric GridNum, so "003" lands in row 3.
                            Grid.SetRow(checkBox, int.Parse(multipleModel.GridNum));
                        }

                        else if (i == 4)
                        {
                            MultipleDataGrid.Children.Add(textBox);
                            Grid.SetColumn(textBox, i);
                            Grid.SetRow(textBox, int.Parse(multipleModel.GridNum));
                        }
                        else if (i == 11)
                        {
                            MultipleDataGrid.Children.Add(label);
                            Grid.SetColumn(label, i);
                            Grid.SetRow(label, int.Parse(multipleModel.GridNum));

                            MultipleDataGrid.Children.Add(label2);
                            Grid.SetColumn(label2, i);
                            Grid.SetRow(label2, int.Parse(multipleModel.GridNum));
                        }
                        else
                        {
                            MultipleDataGrid.Children.Add(label);
                            Grid.SetColumn(label, i);
                            Grid.SetRow(label, int.Parse(multipleModel.GridNum));
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 设置界面数据
        /// <summary>
        /// Without a labelColor the row is recolored with "#FF1BA1E2" at the end.
        /// </summary>
        private void RefreshPortValues(MultiplePortModel model, string labelColor = "#FF1BA1E2")
        {
            try
            {
                // Only the labels of this unit's row are scanned; their names end in GridNum.
                List<Label> rowLabels = dataLabels.Where(t => t.Name.Contains(model.GridNum)).ToList();
                List<Label> rowLamps = lampLabels.Where(t => t.Name.Contains(model.GridNum)).ToList();
                // Each case updates one label, so the order of the ten cases does not matter.
                for (int i = 0; i < 10; i++)
                {
                    #region 扫描控件 操作
                    switch (i)
                    {
                        case 0:
                            // First throws when no label matches, and the catch then skips every
                            // later case, including the row recolor.
                            Label vset = rowLabels.Where(t => t.Name.Contains("Vset")).First();
                            if (vset != null)
                            {
                                vset.Content = model.Vset;
                            }
                            break;

                        case 1:
                            Label iset = rowLabels.Where(t => t.Name.Contains("Iset")).First();
                            if (iset != null)
                            {
                                iset.Content = model.Iset;
                            }
                            break;
                        case 2:
                            Label outVoltage = rowLabels.Where(t => t.Name.Contains("OutputVoltage")).First();
                            if (outVoltage != null)
                            {
                                outVoltage.Content = model.OutputVoltage;
                            }
                            break;
                        case 3:
                            Label outCurrent = rowLabels.Where(t => t.Name.Contains("OutputCurrent")).First();
                            if (outCurrent != null)
                            {
                                outCurrent.Content = model.OutputCurrent;
                            }
                            break;
                        case 4:
                            Label outPower = rowLabels.Where(t => t.Name.Contains("OutputPower")).First();
                            if (outPower != null)
                            {
                                outPower.Content = model.OutputPower;
                            }
                            break;
                        case 5:
                            Label inVoltage = rowLabels.Where(t => t.Name.Contains("InputVoltage")).First();
                            if (inVoltage != null)
                            {
                                inVoltage.Content = model.InputVoltage;
                            }
                            break;
                        case 6:
                            Label serialNumber = rowLabels.Where(t => t.Name.Contains("SerialNumber")).First();
                            if (serialNumber != null)
                            {
                                serialNumber.Content = model.SerialNumber;
                            }
                            break;
                        case 7:
                            Label firmwareVersion = rowLabels.Where(t => t.Name.Contains("FirmwareVersion")).First();
                            if (firmwareVersion != null)
                            {
                                firmwareVersion.Content = model.FirmwareVersion;
                            }
                            break;
                        case 8:
                            // Only the status label's name contains "Status", so this match is
                            // unique within the row.
                            Label statusStr = rowLabels.Where(t => t.Name.Contains("Status")).First();
                            if (statusStr != null)
                            {
                                statusStr.Foreground = model.StatusStrColor;
                                statusStr.Content = model.StatusStr;
                            }
                            break;
                        case 9:
                            Label openLamp = rowLamps.Where(t => t.Name.Contains("OpenLamp")).First();
                            if (openLamp != null)
                            {
                                // IsOpen 1 gives a blue lamp and 0 a dark red one; any other value
                                // brings back the grey it was built with.
                                if (model.IsOpen == 1)
                                {
                                    openLamp.Background = ChangeSignalLamp("#FF0000FF");
                                }
                                else if (model.IsOpen == 0)
                                {
                                    openLamp.Background = ChangeSignalLamp("#FF990000");
                                }
                                else
                                {
                                    openLamp.Background = ChangeSignalLamp("#FF808080");
                                }
                            }
                            break;
                    }
                    #endregion
                }
                // The row is recolored only after all ten labels are updated.
                SetPortLabelColor(int.Parse(model.GridNum), labelColor);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// 修改单个Label 
        /// </summary>
        /// <param name="row">读取到的值</param>
        /// <param name="text">内容</param>
        /// <param name="recolorRow">是否设置结果</param>
        private void SetLabelStatus(int row, string text, Brush textColor, string rowColor, bool recolorRow)
        {
            try
            {
                #region STATUS 操作
                // Row names end in the three-digit GridNum, so row 1 is "Status001".
                Label labelStatus = dataLabels.Where(t => t.Name == ("Status" + row.ToString().PadLeft(3, '0'))).FirstOrDefault();
                // When no row has that number the text is not shown, but the row can still be
                // recolored below.
                if (labelStatus != null)
                {
                    labelStatus.Foreground = textColor;
                    labelStatus.Content = text;
                }
                #endregion

                #region SET操作
                // recolorRow also recolors the whole row with rowColor. When it is false, only the status
                // text and color change.
                if (recolorRow)
                {
                    SetPortLabelColor(row, rowColor);
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 判断界面是否清空，并进行清空
        /// </summary>
        private void ClearPortGrid()
        {
            try
            {
                // Removes every row control from both the grid and the canvas.
                MultipleDataGrid.Children.Clear();
                MultScrolCanvas.Children.Clear();
                // The lists are replaced so that name lookups cannot reach removed controls;
                // without this, rebuilding rows would add a second control with the same name to
                // each list.
                dataLabels = new List<Label>();
                checkBoxes = new List<CheckBox>();
                remarkTextBoxes = new List<TextBox>();
                lampLabels = new List<Label>();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
