/*
 * Builds and refreshes a grid of rows, one per slave device on a serial link, and handles the
 * buttons and boxes that drive reading from and writing to those devices. Cells are found by
 * control name: a column index and a three-digit row number are joined with underscores, and each
 * search runs over the SlaveLabels, LampLabels, RowCheckBoxes and RowTextBoxes lists that
 * ClearMultiPortGrid resets. Row check boxes and remark boxes write into the multiplePorts entry
 * whose index is the trailing number of the control name minus one. The connect, read and set
 * handlers check IsPolling and the port state first. They then store PendingSetAddresses and
 * PendingFrame where needed and call StartMultipleOperation with 0, 1, 3 or 4.
 */
using BravoNia.Model;
using BravoNia.Window;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace BravoNia.Window
{
    public partial class MainWindow
    {
        #region UI渲染相关
        /// <summary>
        /// 初始化多机器表格
        /// </summary>
        private void ClearMultiPortGrid()
        {
            // Empties the grid and the scroll canvas and gives each of the four control lists a
            // new empty list. Name lookups after this only see controls added later. The header
            // row is then rebuilt in row 0.
            try
            {
                // 清空边框
                MultipleDataGrid.Children.Clear();
                MultScrolCanvas.Children.Clear();
                // 重置list
                SlaveLabels = new List<Label>();
                RowCheckBoxes = new List<CheckBox>();
                RowTextBoxes = new List<TextBox>();
                LampLabels = new List<Label>();
                BuildGridHeaders();
            }
            catch (Exception exc)
            {

            }
        }
        /// <summary>
        /// 加载多机器表格表头
        /// </summary>
        private void BuildGridHeaders()
        {
            // Each of the 14 passes makes one header label, and i is both the switch case and the
            // grid column. The widths add up to 1142
            // (32+60+60+90+80+70+70+90+105+105+110+70+100+100).
            try
            {
                // Clears the grid again so the headers are not doubled when this method is called
                // without ClearMultiPortGrid first.
                MultipleDataGrid.Children.Clear();
                for (int i = 0; i < 14; i++)
                {
                    Label label = new Label();
                    // FindResource throws when a key is missing. The catch then ends the loop, so
                    // the columns after that one get no header.
                    Style style = (Style)this.FindResource("DGParameterLabelSmall");
                    label.Style = style;

                    switch (i)
                    {
                        case 0:
                            label.Width = 32;
                            // Columns 0, 5 and 6 use literal text instead of a resource, and
                            // columns 5 and 6 show the same text.
                            label.Content = "全选";
                            break;
                        case 1:
                            label.Width = 60;
                            // The resource object itself becomes the label content, so the header
                            // follows whatever type the resource dictionary stores under that key.
                            label.Content = this.FindResource("_PortName");
                            break;
                        case 2:
                            label.Width = 60;

                            label.Content = this.FindResource("Address");
                            break;
                        case 3:
                            label.Width = 90;
                            label.Content = this.FindResource("Label_DeviceModel");
                            break;
                        case 4:
                            label.Width = 80;

                            label.Content = this.FindResource("DVoltageSettings_Name");
                            break;
                        case 5:
                            label.Width = 70;

                            label.Content = "实时输出";
                            break;
                        case 6:
                            label.Width = 70;

                            label.Content = "实时输出";
                            break;
                        case 7:
                            label.Width = 90;

                            label.Content = this.FindResource("Acutal_Power");
                            break;
                        case 8:
                            label.Width = 105;

                            label.Content = this.FindResource("defaultname118");
                            break;
                        case 9:
                            label.Width = 105;
                            label.Content = this.FindResource("_InputVoltage");
                            break;
                        case 10:
                            label.Width = 110;
                            label.Content = this.FindResource("Label_SerialNumbers");
                            break;
                        case 11:
                            label.Width = 70;
                            label.Content = this.FindResource("Firmware_version");
                            break;
                        case 12:
                            label.Width = 100;
                            label.Content = this.FindResource("DeviceStatus");
                            break;
                        case 13:
                            label.Width = 100;
                            label.Content = this.FindResource("RemarksX");
                            break;
                    }

                    // The label is placed in row 0 at column i, the same index that chose its
                    // width and text above.
                    MultipleDataGrid.Children.Add(label);
                    Grid.SetColumn(label, i);
                    Grid.SetRow(label, 0);
                }
            }
            catch (Exception exc)
            {

            }
        }
        /// <summary>
        /// 刷新多机器表格行数据
        /// </summary>
        /// <param name="model">串口数据</param>
        /// <param name="rowColor">行颜色</param>
        private void RefreshPortDisplay(MultiplePortModel model, string rowColor = "#FF1BA1E2")
        {
            try
            {
                // The labels are filtered once by name fragment, so each of the ten steps below
                // searches only the value labels or the lamp labels.
                List<Label> valueLabelList = SlaveLabels.Where(m => (m.Name.Contains("multipleValue_"))).ToList();
                List<Label> readWriteSignalLabels = LampLabels.Where(m => (m.Name.Contains("multipleReadWriteSignalLamp"))).ToList();
                // Steps 0 to 7 copy one model field each into the label
                // "multipleValue_<step>_<GridNum>". Step 8 sets the status text and its colour,
                // and step 9 sets the lamp. With GridNum "007", step 3 writes OutputCurrent into
                // "multipleValue_3_007".
                for (int i = 0; i < 10; i++)
                {
                    #region 赋值
                    switch (i)
                    {
                        case 0:
                            // First() throws when no label has the name. The catch then ends the
                            // method, so the later columns, the lamp and the row colour stay as
                            // they were.
                            var TargetLable0 = valueLabelList.Where(m => m.Name.Equals("multipleValue_0_" + model.GridNum)).First();
                            if (TargetLable0 != null)
                            {
                                TargetLable0.Content = model.Vset;
                            }
                            break;
                        case 1:
                            var TargetLable1 = valueLabelList.Where(m => m.Name.Equals("multipleValue_1_" + model.GridNum)).First();
                            if (TargetLable1 != null)
                            {
                                TargetLable1.Content = model.Iset;
                            }
                            break;
                        case 2:
                            var TargetLable2 = valueLabelList.Where(m => m.Name.Equals("multipleValue_2_" + model.GridNum)).First();
                            if (TargetLable2 != null)
                            {
                                TargetLable2.Content = model.OutputVoltage;
                            }
                            break;
                        case 3:
                            var TargetLable3 = valueLabelList.Where(m => m.Name.Equals("multipleValue_3_" + model.GridNum)).First();
                            if (TargetLable3 != null)
                            {
                                TargetLable3.Content = model.OutputCurrent;
                            }
                            break;
                        case 4:
                            var TargetLable4 = valueLabelList.Where(m => m.Name.Equals("multipleValue_4_" + model.GridNum)).First();
                            if (TargetLable4 != null)
                            {
                                TargetLable4.Content = model.OutputPower;
                            }
                            break;
                        case 5:
                            var TargetLable5 = valueLabelList.Where(m => m.Name.Equals("multipleValue_5_" + model.GridNum)).First();
                            if (TargetLable5 != null)
                            {
                                TargetLable5.Content = model.InputVoltage;
                            }
                            break;
                        case 6:
                            var TargetLable6 = valueLabelList.Where(m => m.Name.Equals("multipleValue_6_" + model.GridNum)).First();
                            if (TargetLable6 != null)
                            {
                                TargetLable6.Content = model.SerialNumber;
                            }
                            break;
                        case 7:
                            var TargetLable7 = valueLabelList.Where(m => m.Name.Equals("multipleValue_7_" + model.GridNum)).First();
                            if (TargetLable7 != null)
                            {
                                TargetLable7.Content = model.FirmwareVersion;
                            }
                            break;
                        case 8:
                            var TargetLable8 = valueLabelList.Where(m => m.Name.Equals("multipleValue_8_" + model.GridNum)).First();
                            if (TargetLable8 != null)
                            {
                                // Foreground is set before Content, so the status text is coloured
                                // by the model's StatusStrColor in the same update.
                                TargetLable8.Foreground = model.StatusStrColor;
                                TargetLable8.Content = model.StatusStr;
                            }
                            break;
                        case 9:
                            var TargetLamp = readWriteSignalLabels.Where(m => m.Name.Equals("multipleReadWriteSignalLamp_" + model.GridNum)).First();
                            if (TargetLamp != null)
                            {
                                #region 设置LED小灯
                                // IsOpen 1 gives the green lamp and 0 the red lamp. Any other
                                // value, for example -1, gives the _ColorNASignal lamp.
                                if (model.IsOpen == 1)
                                {
                                    TargetLamp.Background = ChangeSignalLamp(_ColorGreen);
                                }
                                else if (model.IsOpen == 0)
                                {
                                    TargetLamp.Background = ChangeSignalLamp(_ColorRed);
                                }
                                else
                                {
                                    TargetLamp.Background = ChangeSignalLamp(_ColorNASignal);
                                }
                                #endregion
                            }
                            break;
                    }
                    #endregion
                }
                //当前行颜色
                SetPortColor(int.Parse(model.GridNum), rowColor);
            }
            catch (Exception exc)
            {

            }
        }
        /// <summary>
        /// 修改显示串口打开提示
        /// </summary>
        /// <param name="row">行号</param>
        /// <param name="status">提示内容</param>
        /// <param name="statusColor">提示颜色</param>
        /// <param name="rowColor">行颜色</param>
        /// <param name="highlight">是否设置行颜色</param>
        private void SetSlaveStatus(int row, string status, System.Windows.Media.Brush statusColor, string rowColor, bool highlight)
        {
            try
            {
                /// 将结果显示；
                Label label = SlaveLabels.Where(m => (m.Name.Contains("multipleDetail"))).ToList().FirstOrDefault(n => n.Name.Equals("multipleDetail_8_" + row.ToString("000")));
                if (label != null)
                {
                    // Colour and text are written together, so the status never shows new text in
                    // the previous colour.
                    label.Foreground = statusColor;
                    label.Content = status;
                }
                // The row highlight is applied only when highlight is true. The status text is
                // updated either way.
                if (highlight)
                    SetPortColor(row, rowColor);
            }
            catch (Exception exc)
            {

            }
        }
        #endregion
        #region 滚动条
        /// <summary>
        /// 滚动条DataGrid至当前行
        /// </summary>
        /// <param name="numberIndex">行号</param>
        /// <param name="colorString">行颜色</param>
        private void HighlightRow(int numberIndex, string colorString = "#FF1BA1E2")
        {
            // Moves the view to the row, then gives the previously marked row the plain background
            // back before marking the new one. HighlightedRow carries the row index from one call
            // to the next.
            try
            {
                // Rows are treated as 30 units high, and the target row is kept five rows below
                // the top. Index 12 scrolls to (12-5)*30 = 210, and any index under 5 scrolls to
                // 0. The scroll call is skipped when the offset already matches.
                if (AutoScrollEnabled)
                {
                    if (numberIndex >= 5)
                    {
                        if (MultScrollViewer.VerticalOffset != (numberIndex - 5) * 30)
                            MultScrollViewer.ScrollToVerticalOffset((numberIndex - 5) * 30);
                    }
                    else
                    {
                        if (MultScrollViewer.VerticalOffset != 0)
                            MultScrollViewer.ScrollToVerticalOffset(0);
                    }
                }
                // A stored row of 0 or less means no row was marked yet, so the restore step is
                // skipped.
                if (HighlightedRow > 0)
                {
                    // Rows are matched by the "_" + GridNum suffix on control names (the row
                    // number in three digits, as BuildPortRow names them), and header labels are
                    // excluded by name.
                    List<Label> highlightedLabels = SlaveLabels.Where(m => (!m.Name.Contains("multipleHeader_"))).ToList().Where(n => n.Name.EndsWith("_" + HighlightedRow.ToString("000"))).ToList();
                    // Check boxes and text boxes are matched by suffix alone, since only labels
                    // carry a header name that has to be excluded. "_012" matches row 12 but not
                    // row 1012, because the underscore has to come right before the digits.
                    List<CheckBox> highlightedCheckBoxes = RowCheckBoxes.Where(n => n.Name.EndsWith("_" + HighlightedRow.ToString("000"))).ToList();
                    List<TextBox> highlightedTextBoxes = RowTextBoxes.Where(n => n.Name.EndsWith("_" + HighlightedRow.ToString("000"))).ToList();
                    foreach (Label label in highlightedLabels)
                    {
                        // _ColorLightBlue is the background given back to a row once another row
                        // is marked.
                        label.Background = ChangeSignalLamp(_ColorLightBlue);
                    }
                    foreach (CheckBox checkBox in highlightedCheckBoxes)
                    {
                        checkBox.Background = ChangeSignalLamp(_ColorLightBlue);
                    }
                    foreach (TextBox textBox in highlightedTextBoxes)
                    {
                        textBox.Background = ChangeSignalLamp(_ColorLightBlue);
                    }
                }


                // HighlightedRow is updated before the new row is painted, so the next call
                // restores this row even if painting throws part way.
                HighlightedRow = numberIndex;
                List<Label> labels = SlaveLabels.Where(m => (!m.Name.Contains("multipleHeader_"))).ToList().Where(n => n.Name.EndsWith("_" + numberIndex.ToString("000"))).ToList();
                List<CheckBox> checkBoxes = RowCheckBoxes.Where(n => n.Name.EndsWith("_" + numberIndex.ToString("000"))).ToList();
                List<TextBox> textBoxes = RowTextBoxes.Where(n => n.Name.EndsWith("_" + numberIndex.ToString("000"))).ToList();

                foreach (Label label in labels)
                {
                    // Every matching label, check box and text box gets colorString, which
                    // defaults to "#FF1BA1E2".
                    label.Background = ChangeSignalLamp(colorString);
                }
                foreach (CheckBox checkBox in checkBoxes)
                {
                    checkBox.Background = ChangeSignalLamp(colorString);
                }
                foreach (TextBox textBox in textBoxes)
                {
                    textBox.Background = ChangeSignalLamp(colorString);
                }
            }
            catch (Exception exc)
            {

            }
        }
        #endregion
        #region 多串口相关
        /// <summary>
        /// 是否读取数据点击事件
        /// </summary>
        private void OnReadChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender that is not a CheckBox gives null, and the name access throws into the
                // catch.
                CheckBox checkBox = sender as CheckBox;
                // The number GetTrailingNumber returns, minus one, is the index into
                // multiplePorts, so a result of 1 selects entry 0. Results below 0 end the
                // handler. An index past the end of the list throws into the catch.
                int number = GetTrailingNumber(checkBox.Name) - 1;
                if (number < 0) return;

                // isRead decides whether GetReadPortModels and GetReadSlaveAddresses include this
                // entry, and the unchecked handler clears it again.
                multiplePorts[number].isRead = true;

            }
            catch
            {

            }
        }
        /// <summary>
        /// 是否读取数据点击事件
        /// </summary>
        private void OnReadUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                int number = GetTrailingNumber(checkBox.Name) - 1;
                if (number < 0) return;

                multiplePorts[number].isRead = false;
            }
            catch
            {

            }
        }
        /// <summary>
        /// 失能或使能复选框点击事件
        /// </summary>
        private void OnSetChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                int number = GetTrailingNumber(checkBox.Name) - 1;
                if (number < 0) return;

                // isSet decides whether this entry's address goes into PendingSetAddresses when a
                // voltage or current set is sent.
                multiplePorts[number].isSet = true;

            }
            catch
            {

            }

        }
        /// <summary>
        /// 失能或使能复选框点击事件
        /// </summary>
        private void OnSetUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                int number = GetTrailingNumber(checkBox.Name) - 1;
                if (number < 0) return;

                multiplePorts[number].isSet = false;
            }
            catch
            {

            }

        }
        /// <summary>
        /// 备注信息文本框
        /// </summary>
        private void OnRemarksChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                int number = GetTrailingNumber(textBox.Name) - 1;
                if (number < 0) return;

                // Stores the full text on every change, so the model always holds the latest
                // remark.
                multiplePorts[number].RemarksString = textBox.Text;
            }
            catch (Exception exc)
            {


            }
        }
        /// <summary>
        /// 校验电压输入内容
        /// </summary>
        private void OnVoltageSetValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetJudgeValue takes max before min and then the decimal count, while
                // GetStepValue takes the caret index, the decimal count and then max, min. Keep
                // each call's argument order when editing.
                MultipleSetVoltageText.Text = GetJudgeValue(MultipleSetVoltageText.Text, maxVoltageValue0, minVoltageValue0, voltageDecimal, displayDigits);
            }
            catch
            {
                // A failed check shows the error box, and the text box keeps its previous content.
                ShowMessage(_MessageBoxWarningTitle, _MessageBoxError);
            }

        }
        /// <summary>
        /// PlusKey事件
        /// </summary>
        private void OnVoltageUpClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The length and caret are saved before Text is replaced, because assigning Text
                // can move the caret. They are used below to put the caret back on the same digit.
                int len = MultipleSetVoltageText.Text.Length;
                int index = MultipleSetVoltageText.SelectionStart;
                // The step argument is 1 here and -1 in the down handler. Otherwise the four step
                // handlers differ only in which box and which limits they use.
                string res = GetStepValue(MultipleSetVoltageText.Text, index, voltageDecimal, maxVoltageValue0, minVoltageValue0, 1, displayDigits);
                MultipleSetVoltageText.Text = res;

                // If a step lengthens the text, for example "9.99" to "10.00", a new digit appears
                // on the left, so the caret moves one place right to stay on the digit it was on.
                if (len != MultipleSetVoltageText.Text.Length)
                {
                    MultipleSetVoltageText.SelectionStart = index + 1;
                }
                else
                {
                    MultipleSetVoltageText.SelectionStart = index;
                }
            }
            catch (Exception exc)
            {

            }
        }
        /// <summary>
        /// MinusKey事件
        /// </summary>
        private void OnVoltageDownClick(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = MultipleSetVoltageText.Text.Length;
                int index = MultipleSetVoltageText.SelectionStart;
                string res = GetStepValue(MultipleSetVoltageText.Text, index, voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, displayDigits);
                MultipleSetVoltageText.Text = res;

                // If a step shortens the text, for example "10.00" to "9.99", a digit goes from
                // the left, so the caret moves one place left.
                if (len != MultipleSetVoltageText.Text.Length)
                {
                    MultipleSetVoltageText.SelectionStart = index - 1;
                }
                else
                {
                    MultipleSetVoltageText.SelectionStart = index;
                }
            }
            catch (Exception exc)
            {

            }

        }
        /// <summary>
        /// 校验电流输入内容
        /// </summary>
        private void OnCurrentSetValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks the current box the same way the voltage box is checked, using the
                // current limits and currentDecimal.
                MultipleSetCurrentText.Text = GetJudgeValue(MultipleSetCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
            }
            catch
            {
                ShowMessage(_MessageBoxWarningTitle, _MessageBoxError);
            }

        }
        /// <summary>
        /// PlusKey事件
        /// </summary>
        private void OnCurrentUpClick(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = MultipleSetCurrentText.Text.Length;
                int index = MultipleSetCurrentText.SelectionStart;
                string res = GetStepValue(MultipleSetCurrentText.Text, index, currentDecimal, maxCurrentValue0, minCurrentValue0, 1, displayDigits);
                MultipleSetCurrentText.Text = res;

                if (len != MultipleSetCurrentText.Text.Length)
                {
                    MultipleSetCurrentText.SelectionStart = index + 1;
                }
                else
                {
                    MultipleSetCurrentText.SelectionStart = index;
                }
            }
            catch (Exception exc)
            {

            }

        }
        /// <summary>
        /// MinusKey事件
        /// </summary>
        private void OnCurrentDownClick(object sender, RoutedEventArgs e)
        {
            try
            {
                int len = MultipleSetCurrentText.Text.Length;
                int index = MultipleSetCurrentText.SelectionStart;
                string res = GetStepValue(MultipleSetCurrentText.Text, index, currentDecimal, maxCurrentValue0, minCurrentValue0, -1, displayDigits);
                MultipleSetCurrentText.Text = res;

                // Any change in length is treated as one digit lost, because this handler only
                // steps down.
                if (len != MultipleSetCurrentText.Text.Length)
                {
                    MultipleSetCurrentText.SelectionStart = index - 1;
                }
                else
                {
                    MultipleSetCurrentText.SelectionStart = index;
                }
            }
            catch (Exception exc)
            {

            }

        }
        /// <summary>
        /// 按键按下事件，回车切换焦点
        /// </summary>
        private void OnMultipleSetKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                try
                {

                    // Enter in either set box moves focus to MultiVsetText0.
                    MultiVsetText0.Focus();
                }
                catch
                {

                }
            }

        }
        /// <summary>
        /// 按键按下事件，回车切换焦点
        /// </summary>
        private void OnRemarksKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                try
                {

                    // Enter in a remarks box moves focus to the voltage setpoint box. Other keys
                    // are ignored here.
                    MultipleSetVoltageText.Focus();
                }
                catch
                {

                }
            }

        }
        /// <summary>
        /// 打开串口
        /// </summary>
        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Connecting is refused while polling runs. IsPolling is not set here but by the
                // read button.
                if (!IsPolling)
                {
                    SelectedPortName = MultiplePortComBox.Text;
                    if (SelectedPortName.Length > 0)
                    {
                        // StartMultipleOperation(0) runs only with a non-empty port name taken
                        // from the combo box text.
                        StartMultipleOperation(0);
                    }
                    else
                    {
                        ShowMessage("Tips", "串口选择不能为空");
                    }
                }
                else
                {
                    ShowMessage("Tips", "请先关闭串口连接");
                }

            }
            catch (Exception exc)
            {

            }
        }

        //总开始按键
        private void OnMultiReadClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The read button toggles. When idle it starts polling the checked rows, and when
                // polling it clears IsPolling and calls HandleSearchCompleted(1).
                if (!IsPolling)
                {
                    SelectedPortName = MultiplePortComBox.Text;
                    if (SelectedPortName.Length > 0)
                    {
                        List<MultiplePortModel> multList = GetReadPortModels();
                        // From 1 to 32 checked rows are accepted. 0 rows or more than 32 show a
                        // tip and start nothing.
                        if (multList.Count > 32)
                        {
                            ShowMessage("Tips", "超过最大读取数量，最大支持32台");
                            return;
                        }
                        else if (multList.Count <= 0)
                        {
                            ShowMessage("Tips", "串口读取器状态不能为空");
                            return;
                        }
                        if (multList.Count > 0)
                        {
                            // multiPollTimer is stopped before the model settings are changed and
                            // polling starts.
                            multiPollTimer.Stop();
                            UpdateModelName(multList);
                            // ApplyProductModel receives CurrentModelName after UpdateModelName
                            // has been given the checked rows.
                            ApplyProductModel(CurrentModelName);
                            // Both flags are set before StartMultipleOperation(1), so they are
                            // already true when that call begins.
                            IsPolling = true;
                            IsMultiPortStarted = true;
                            StartMultipleOperation(1);
                        }
                    }
                    else
                    {
                        ShowMessage("Tips", "串口选择不能为空");
                        return;
                    }
                }
                else
                {
                    IsPolling = false;
                    HandleSearchCompleted(1);
                }
            }
            catch (Exception exc)
            {

            }
        }
        /// <summary>
        /// 获取读取列表
        /// </summary>
        private List<MultiplePortModel> GetReadPortModels()
        {
            // Keeps the order of multiplePorts and returns an empty list when no row is checked.
            List<MultiplePortModel> readPorts = new List<MultiplePortModel>();
            for (int i = 0; i < multiplePorts.Count; i++)
            {
                MultiplePortModel model = multiplePorts[i];
                if (model.isRead)
                {
                    readPorts.Add(model);
                }
            }
            return readPorts;
        }
        /// <summary>
        /// 获取读取列表地址
        /// </summary>
        private List<int> GetReadSlaveAddresses()
        {
            List<int> readAddresses = new List<int>();
            for (int i = 0; i < multiplePorts.Count; i++)
            {
                MultiplePortModel model = multiplePorts[i];
                if (model.isRead)
                {
                    // int.Parse throws on a non-numeric or empty SlaveAddress. The exception
                    // reaches the caller, because this method has no catch.
                    readAddresses.Add(int.Parse(model.SlaveAddress));
                }
            }
            return readAddresses;
        }
        /// <summary>
        /// 获取设置列表
        /// </summary>
        private List<MultiplePortModel> GetSetPortModels()
        {
            List<MultiplePortModel> setPorts = new List<MultiplePortModel>();
            for (int i = 0; i < multiplePorts.Count; i++)
            {
                MultiplePortModel model = multiplePorts[i];
                if (model.isSet)
                {
                    setPorts.Add(model);
                }
            }
            return setPorts;
        }
        /// <summary>
        /// 获取设置列表地址
        /// </summary>
        private List<int> GetSetSlaveAddresses()
        {
            // Collects the addresses of the rows marked isSet, in multiplePorts order, and parses
            // them as the read version does. A bad address throws into the caller's catch, which
            // shows the error box.
            List<int> setAddresses = new List<int>();
            for (int i = 0; i < multiplePorts.Count; i++)
            {
                MultiplePortModel model = multiplePorts[i];
                if (model.isSet)
                {
                    setAddresses.Add(int.Parse(model.SlaveAddress));
                }
            }
            return setAddresses;
        }
        /// <summary>
        /// 电压设置
        /// </summary>
        private void OnSetVoltageClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sending a setpoint needs both an open serial port and polling in progress.
                // Otherwise only a tip is shown.
                if (serialPort.IsOpen && IsPolling)
                {
                    // PendingSetAddresses is replaced even when the new list is empty. In that
                    // case no frame is built and the tip is shown.
                    PendingSetAddresses = GetSetSlaveAddresses();
                    if (PendingSetAddresses.Count > 0)
                    {
                        byte[] frame = new byte[] { 0x00, 0x06, 0x00, 0x08, 0x00, 0x00, 0, 0 };
                        // The setpoint text is read with decimalSeparator removed, parsed as a double
                        // and cast to Int16, which drops any fraction toward zero: "12.7" becomes
                        // 12. BitConverter gives the low byte first on little-endian hardware, so
                        // "1234" (0x04D2) yields {0xD2, 0x04}, and the swap below stores 0x04 in
                        // byte 4 and 0xD2 in byte 5, high byte first.
                        byte[] valueBytes = System.BitConverter.GetBytes((Int16)double.Parse(MultipleSetVoltageText.Text.Replace(decimalSeparator, "")));
                        // GetBytes on an Int16 returns 2 bytes, so bytes 4 and 5 are filled on
                        // every pass.
                        if (valueBytes.Length == 2)
                        {
                            frame[4] = valueBytes[1];
                            frame[5] = valueBytes[0];
                        }
                        // The frame and the address list are both stored before
                        // StartMultipleOperation(3) is called.
                        PendingFrame = frame;
                        StartMultipleOperation(3);
                    }
                    else
                    {
                        ShowMessage("Tips", "串口列表为空");
                    }
                }
                else
                {
                    ShowMessage("Tips", "请先打开串口连接并开启数据显示");
                }

            }
            catch (Exception exc)
            {
                ShowMessage(_MessageBoxWarningTitle, _MessageBoxError);
            }
        }
        /// <summary>
        /// 电流设置
        /// </summary>
        private void OnSetCurrentClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (serialPort.IsOpen && IsPolling)
                {
                    PendingSetAddresses = GetSetSlaveAddresses();
                    if (PendingSetAddresses.Count > 0)
                    {
                        // This frame differs from the voltage frame only in byte 3 (0x09 instead
                        // of 0x08), and it is started with 4 instead of 3.
                        byte[] frame = new byte[] { 0x00, 0x06, 0x00, 0x09, 0x00, 0x00, 0, 0 };
                        // The current text is converted the same way as the voltage text: decimal
                        // separator stripped, fraction truncated, value stored high byte first in
                        // bytes 4–5.
                        byte[] valueBytes = System.BitConverter.GetBytes((Int16)double.Parse(MultipleSetCurrentText.Text.Replace(decimalSeparator, "")));
                        if (valueBytes.Length == 2)
                        {
                            frame[4] = valueBytes[1];
                            frame[5] = valueBytes[0];
                        }
                        PendingFrame = frame;
                        StartMultipleOperation(4);
                    }
                    else
                    {
                        ShowMessage("Tips", "串口列表为空");
                    }
                }
                else
                {
                    ShowMessage("Tips", "请先打开串口连接并开启数据显示");
                }
            }
            catch (Exception exc)
            {
                // A parse failure, a bad address or a failed start all end here with the same
                // error box, and PendingFrame stays unchanged when the failure comes before it is
                // assigned.
                ShowMessage(_MessageBoxWarningTitle, _MessageBoxError);
            }
        }
        #endregion
    }
}
