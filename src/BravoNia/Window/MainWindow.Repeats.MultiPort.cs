/*
 * Runs the multi-device table on the main window. It builds the header row, highlights and
 * auto-scrolls the current row, and copies each row's read, set and remark edits into PortModels.
 * It also checks and steps the shared voltage and current set-point boxes. The connect and apply
 * handlers first check the port, the running flag and the ticked rows. The apply handlers store an
 * eight-byte frame in PendingCommand before they call ProcessMultipleStage with a stage number, so
 * the frame is always in place when that stage runs. The slider handlers keep the scroll viewers
 * and the two sliders in step, and the window methods choose between this window, StartupWindow
 * and DpsWindow. Almost every handler swallows its exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BravoNia.Model;
using BravoNia.WindowDPS;

namespace BravoNia.Window
{
    /// <summary>
    /// MainWindow.xaml 交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region 生成列
        /// <summary>
        /// Clears every child of MultipleDataGrid, not only old labels, then adds 14 header labels
        /// to row 0, one per column index 0 to 13, each with the OutborderLabel style and a fixed
        /// width. Most captions come from FindResource, which throws on a missing key; the empty
        /// catch then leaves a header cut short at that column.
        /// </summary>
        private void BuildHeaderLabels()
        {
            try
            {
                MultipleDataGrid.Children.Clear();
                for (int i = 0; i < 14; i++)
                {
                    Label label = new Label();
                    // The style is looked up again on every pass; one missing OutborderLabel
                    // resource stops the header before any label is added.
                    Style style = (Style)FindResource("OutborderLabel");
                    label.Style = style;
                    // The column index picks both width and caption; the widths add up to 1142
                    // units over the 14 columns, so changing one shifts every column to its right.
                    switch (i)
                    {
                        case 0:
                            label.Width = 32;
                            // NO, Vin and Vout are fixed text, not resource keys, so they stay the
                            // same in every language the resources supply.
                            label.Content = ("NO");
                            break;
                        case 1:
                            label.Width = 60;
                            label.Content = FindResource("Slave_address");

                            break;
                        case 2:
                            label.Width = 60;
                            label.Content = FindResource("Status");
                            break;
                        case 3:
                            label.Width = 90;
                            label.Content = FindResource("Device_model");
                            break;
                        case 4:
                            label.Width = 80;
                            label.Content = FindResource("Device_No");
                            break;
                        case 5:
                            label.Width = 70;
                            label.Content = ("Vin");
                            break;
                        case 6:
                            label.Width = 70;
                            label.Content = ("Vout");
                            break;
                        case 7:
                            label.Width = 90;
                            label.Content = FindResource("Current_value");
                            break;
                        case 8:
                            label.Width = 105;
                            label.Content = FindResource("Output_status");
                            break;
                        case 9:
                            label.Width = 105;
                            label.Content = FindResource("CV/CC");
                            break;
                        case 10:
                            label.Width = 110;
                            label.Content = FindResource("Over_current_value");
                            break;
                        case 11:
                            label.Width = 70;
                            label.Content = FindResource("Remarks");
                            break;
                        case 12:
                            label.Width = 100;
                            label.Content = FindResource("Vectorial_current_value");
                            break;
                        case 13:
                            label.Width = 100;
                            label.Content = FindResource("Vectorial_voltage_value");
                            break;
                    }
                    // The label is added first and then placed with Grid.SetColumn and
                    // Grid.SetRow; the attached properties take effect either way, so this order
                    // is not required.
                    MultipleDataGrid.Children.Add(label);
                    Grid.SetColumn(label, i);
                    Grid.SetRow(label, 0);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        /// <summary>
        /// 定位 自动滚动
        /// </summary>

        private void HighlightRow(int id, string color = "#FF1BA1E2")
        {
            // Works on the shared field PreviousRow: the row it names goes back to the dark
            // background, then PreviousRow becomes id and that row takes the given color. The
            // default color is used when no color is passed.
            try
            {
                if (AutoScrollEnabled)
                {
                    // Each row is 30 units tall, so rows past the fifth scroll the view so the
                    // highlighted row sits five rows below the top. For example, id 12 gives an
                    // offset of (12 − 5) × 30 = 210. Ids below 5 go back to the top. This only
                    // happens while AutoScrollEnabled is true.
                    if (id >= 5 && MultScrollViewer.VerticalOffset != (id - 5) * 30)
                    {
                        MultScrollViewer.ScrollToVerticalOffset((id - 5) * 30);
                    }
                    else
                    {
                        if (MultScrollViewer.VerticalOffset != 0)
                        {

                            MultScrollViewer.ScrollToVerticalOffset(00);
                        }

                    }
                }

                // Rows are matched by control Name, so only controls named after row PreviousRow
                // are reset. For example, PreviousRow 3 then id 7 resets the controls named for 3
                // and paints those named for 7. A PreviousRow of 0 is never reset, because of the
                // greater-than-zero test.
                if (PreviousRow > 0)
                {
                    List<Label> previousLabels = IndicatorLabels.Where(a => a.Name == "NO" + PreviousRow).ToList();
                    List<CheckBox> previousCheckBoxes = CheckBoxes.Where(a => a.Name == "NO" + PreviousRow).ToList();
                    // Remark text boxes are matched with the prefix "No", while labels and
                    // checkboxes use "NO"; the remark controls must be named that way to change
                    // color.
                    List<TextBox> previousTextBoxes = RemarkBoxes.Where(a => a.Name == "No" + PreviousRow).ToList();

                    foreach (Label item in previousLabels)
                    {
                        // The same dark background goes on every control type, so a row's label,
                        // checkbox and remark box always look the same.
                        item.Background = ChangeSignalLamp("#FF1F1A1A");
                    }
                    foreach (CheckBox item in previousCheckBoxes)
                    {
                        item.Background = ChangeSignalLamp("#FF1F1A1A");
                    }
                    foreach (TextBox item in previousTextBoxes)
                    {
                        item.Background = ChangeSignalLamp("#FF1F1A1A");
                    }
                }

                // PreviousRow is updated before the lookups below, so they use the new id; the
                // next call then resets this row.
                PreviousRow = id;

                List<Label> labels = IndicatorLabels.Where(a => a.Name == "NO" + PreviousRow).ToList();
                List<CheckBox> checkBoxes = CheckBoxes.Where(a => a.Name == "NO" + PreviousRow).ToList();
                List<TextBox> textBoxes = RemarkBoxes.Where(a => a.Name == "No" + PreviousRow).ToList();
                foreach (Label item in labels)
                {
                    // When several controls share a name, all of them are colored, because the
                    // lookup keeps every match.
                    item.Background = ChangeSignalLamp(color);
                }
                foreach (CheckBox item in checkBoxes)
                {
                    item.Background = ChangeSignalLamp(color);
                }
                foreach (TextBox item in textBoxes)
                {

                    item.Background = ChangeSignalLamp(color);
                }

            }
            catch (Exception ex)
            {
            }
        }


        #region 方法
        /// <summary>
        /// 读取选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReadChecked(object sender, RoutedEventArgs e)
        {
            // Runs when a row's read checkbox is ticked. The number GetTrailingNumber returns for
            // the checkbox name is taken as one-based: a result of 1 gives PortModels[0]. Results
            // below 1 are ignored. An index past the end of PortModels throws, and the empty catch
            // hides it.
            try
            {
                System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
                int index = GetTrailingNumber(checkBox.Name);
                index = index - 1;
                if (index >= 0)
                {
                    // isRead is the flag GetReadModels and GetReadAddresses filter on, so ticking
                    // here puts the row into the next connect.
                    PortModels[index].isRead = true;
                }
            }
            catch
            {
            }


        }
        /// <summary>
        /// 读取选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReadUnchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of OnReadChecked: the same one-based index rule, but it clears isRead, so
            // GetReadModels leaves the row out.
            try
            {
                System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
                int index = GetTrailingNumber(checkBox.Name);
                index = index - 1;
                if (index >= 0)
                {
                    PortModels[index].isRead = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 设定选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetChecked(object sender, RoutedEventArgs e)
        {
            // Same index rule as the read handlers. It sets isSet, which GetSetModels and
            // GetSetAddresses use to choose the targets of the voltage, current and on/off
            // commands.
            try
            {
                System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;

                int index = GetTrailingNumber(checkBox.Name);
                index = index - 1;
                if (index >= 0)
                {
                    PortModels[index].isSet = true;
                }
            }
            catch 
            {
            }
        }
        /// <summary>
        /// 设定选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetUnchecked(object sender, RoutedEventArgs e)
        {
            // Clears isSet with the same index rule, so later apply clicks skip this row's slave
            // address.
            try
            {
                System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
                int index = GetTrailingNumber(checkBox.Name);
                index = index - 1;
                if (index >= 0)
                {
                    PortModels[index].isSet = false;
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// 备注框事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemarkChanged(object sender, RoutedEventArgs e)
        {
            // Copies the remark text into the model on each call, so RemarksString always holds
            // the last text the box had; no trimming or length check is done.
            try
            {
                System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
                int index = GetTrailingNumber(textBox.Name);
                index = index - 1;
                if (index >= 0)
                {
                    PortModels[index].RemarksString = textBox.Text;

                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region 设置电压按键点击事件

        /// <summary>
        /// 设置电压val_set 焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetVoltageValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetJudgeValue receives the text, the voltage limits, the decimal count and
                // SignificantDigits, and its result replaces the text. If it throws, the text
                // stays as typed and ShowMessage shows the CheckV_A message.
                MultipleSetVoltageText.Text = GetJudgeValue(MultipleSetVoltageText.Text, maxVoltageValue0, minVoltageValue0, voltageDecimal, SignificantDigits);
            }
            catch
            {
                ShowMessage("Error", "CheckV_A");
            }

        }

        /// <summary>
        /// 设置电压val_set +1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetVoltageIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                // The length and caret are read before the text changes, so the caret can be
                // placed back after GetStepValue returns a new string.
                int length = MultipleSetVoltageText.Text.Length;
                int selectionStart = MultipleSetVoltageText.SelectionStart;
                // GetStepValue gets the caret position and a step of +1, with the voltage decimals
                // and limits, so which digit moves can depend on where the caret stands.
                string text = GetStepValue(MultipleSetVoltageText.Text, selectionStart
                    , voltageDecimal, maxVoltageValue0, minVoltageValue0, 1, SignificantDigits);

                MultipleSetVoltageText.Text = text;

                // If the stepped text is a different length, for example a carry that adds a
                // digit, the caret moves one place right; otherwise it stays where it was.
                if (length != MultipleSetVoltageText.Text.Length)
                {
                    MultipleSetVoltageText.SelectionStart = (selectionStart + 1);
                }
                else
                {
                    MultipleSetVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 设置电压val_set -1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetVoltageDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                int length = MultipleSetVoltageText.Text.Length;
                int selectionStart = MultipleSetVoltageText.SelectionStart;
                // Same as the increment, but with a step of -1; when the length changes, the caret
                // moves one place left instead of right.
                string text = GetStepValue(MultipleSetVoltageText.Text, selectionStart
                    , voltageDecimal, maxVoltageValue0, minVoltageValue0, -1, SignificantDigits);

                MultipleSetVoltageText.Text = text;
                if (length != MultipleSetVoltageText.Text.Length)
                {
                    MultipleSetVoltageText.SelectionStart = (selectionStart - 1);
                }
                else
                {
                    MultipleSetVoltageText.SelectionStart = selectionStart;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 设置电流val_set 焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetCurrentValidate(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks the current box the same way as voltage, but with the current limits and
                // currentDecimal; on an exception the text is left as typed and the same CheckV_A
                // message is shown.
                MultipleSetCurrentText.Text = GetJudgeValue(MultipleSetCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, SignificantDigits);
            }
            catch
            {
                ShowMessage("Error", "CheckV_A");
            }

        }

        /// <summary>
        /// 设置电流val_set +1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetCurrentIncrement(object sender, RoutedEventArgs e)
        {
            try
            {
                int length = MultipleSetCurrentText.Text.Length;
                int selectionStart = MultipleSetCurrentText.SelectionStart;
                // Uses the current decimals and limits with a step of +1. The caret rule is the
                // same as for voltage: one place right if the length changed.
                string text = GetStepValue(MultipleSetCurrentText.Text, selectionStart
                    , currentDecimal, maxCurrentValue0, minCurrentValue0, 1, SignificantDigits);
                MultipleSetCurrentText.Text = text;

                if (length != MultipleSetCurrentText.Text.Length)
                {
                    MultipleSetCurrentText.SelectionStart = (selectionStart + 1);
                }
                else
                {
                    MultipleSetCurrentText.SelectionStart = selectionStart;
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// 设置电流val_set -1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetCurrentDecrement(object sender, RoutedEventArgs e)
        {
            try
            {
                int length = MultipleSetCurrentText.Text.Length;
                int selectionStart = MultipleSetCurrentText.SelectionStart;
                // A step of -1 on the current box; if the length changed, the caret moves one
                // place left.
                string text = GetStepValue(MultipleSetCurrentText.Text, selectionStart
                     , currentDecimal, maxCurrentValue0, minCurrentValue0, -1, SignificantDigits);
                MultipleSetCurrentText.Text = text;

                if (length != MultipleSetCurrentText.Text.Length)
                {
                    MultipleSetCurrentText.SelectionStart = (selectionStart - 1);
                }
                else
                {
                    MultipleSetCurrentText.SelectionStart = selectionStart;
                }


            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region 按键 回车跳转
        /// <summary>
        /// 多串口 电压
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVsetTextKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return moves focus, here to MultiVsetText0; every other key passes through to
            // the control.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                try
                {
                    MultiVsetText0.Focus();//焦点转移   
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 多串口 电压
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemarksKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                try
                {
                    // Return in a remark box moves focus to the shared voltage set-point box.
                    MultipleSetVoltageText.Focus();//焦点转移   
                }
                catch
                {
                }
            }
        }

        #endregion


        /// <summary>
        /// 点击多串口打开串口按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only acts while IsMultiPortRunning is false. The port name is read from the
                // combo box text, and stage 0 runs only when that text is not empty.
                if (!IsMultiPortRunning)
                {
                    SelectedPortName = MultiplePortComBox.Text;
                    if (SelectedPortName.Length > 0)//判断端口不为空
                    {
                        ProcessMultipleStage(0);   //打开串口
                    }
                    else
                    {
                        ShowMessage("Error", "请选择端口");
                    }
                }
                else
                {
                    // While running, the click only shows a message and the port stays as it is.
                    ShowMessage("Error", "请先断开设备连接");
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 点击多串口连接按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMultiToggleClick(object sender, RoutedEventArgs e)
        {
            // Toggles the multi-device run. When stopped, it checks the port name and then the
            // ticked read rows; 33 or more ticked rows are refused before the empty check.
            try
            {
                if (!IsMultiPortRunning)
                {
                    SelectedPortName = MultiplePortComBox.Text;
                    if (SelectedPortName.Length <= 0)
                    {
                        ShowMessage("Error", "请选择端口");
                        return;
                    }

                    //获取当前所有被勾选的项
                    List<MultiplePortModel> CheckBoxModelList = GetReadModels();
                    if (CheckBoxModelList.Count > 32)
                    {
                        ShowMessage("Error", "设备一次最多32个");
                        return;
                    }



                    if (CheckBoxModelList.Count <= 0)
                    {
                        ShowMessage("Error", "请勾选设备");
                        return;
                    }

                    //判断条件满足之后打开串口
                    if (CheckBoxModelList.Count > 0)
                    {
                        //先将当前的RUN关闭
                        multiPollTimer.Stop();
                        // Order matters: the poll timer stops first, then the model name and
                        // product model are applied, then both flags are set, and only then does
                        // stage 1 run. Stage 1 therefore sees the running and polling flags
                        // already true.
                        UpdateModelName(CheckBoxModelList);   //给串口打开使用
                        ApplyProductModel(ModelConfig);
                        IsMultiPortRunning = true;//成功创建
                        IsPollingEnabled = true;

                        ProcessMultipleStage(1);
                    }



                }
                else
                {
                    // When running, the flag is cleared before HandleMultipleOnlineState(1) is
                    // called, so that call sees the stopped state.
                    IsMultiPortRunning = false;
                    HandleMultipleOnlineState(1);
                }
            }
            catch (Exception ex)
            {

            }
        }

        #region 获取串口以及配置文件中的信息
        /// <summary>
        /// 获取勾选的内容
        /// </summary>
        /// <returns></returns>
        private List<MultiplePortModel> GetReadModels()
        {
            // Returns the read-ticked models in PortModels order; the list is empty when none are
            // ticked.
            List<MultiplePortModel> modelsList = new List<MultiplePortModel>();
            for (int i = 0; i < PortModels.Count; i++)
            {
                MultiplePortModel dataModel = PortModels[i];
                //获取是否已读
                if (dataModel.isRead)
                {
                    modelsList.Add(dataModel);
                }
            }
            return modelsList;
        }

        /// <summary>
        /// 获取读取的从机地址
        /// </summary>
        /// <returns></returns>
        private List<int> GetReadAddresses()
        {
            List<int> modelsList = new List<int>();
            for (int i = 0; i < PortModels.Count; i++)
            {
                MultiplePortModel dataModel = PortModels[i];
                //获取是否已读
                if (dataModel.isRead)
                {
                    // Int32.Parse throws on a slave address that is empty or not numeric. Nothing
                    // is caught here, so the caller's catch decides what happens.
                    modelsList.Add(Int32.Parse(dataModel.SlaveAddress));
                }
            }
            return modelsList;
        }

        /// <summary>
        /// 获取设定的内容
        /// </summary>
        /// <returns></returns>
        private List<MultiplePortModel> GetSetModels()
        {
            // Same walk as GetReadModels, but it filters on isSet.
            List<MultiplePortModel> modelsList = new List<MultiplePortModel>();
            for (int i = 0; i < PortModels.Count; i++)
            {
                MultiplePortModel dataModel = PortModels[i];
                //获取是否设置
                if (dataModel.isSet)
                {
                    modelsList.Add(dataModel);
                }
            }
            return modelsList;
        }

        /// <summary>
        /// 找到打开的从机地址
        /// </summary>
        /// <returns></returns>
        private List<int> GetSetAddresses()
        {
            List<int> modelsList = new List<int>();
            for (int i = 0; i < PortModels.Count; i++)
            {
                MultiplePortModel dataModel = PortModels[i];
                //获取是否设置
                if (dataModel.isSet)
                {
                    // The addresses follow PortModels order; a bad SlaveAddress throws out to the
                    // apply handler, whose empty catch then drops the whole command.
                    modelsList.Add(Int32.Parse(dataModel.SlaveAddress));
                }
            }
            return modelsList;
        }

        #endregion



        #region 发送指令

        /// <summary>
        /// 多机发送电压
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnApplyVoltageClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Needs both the port open and the run started. SetAddressList is filled with the
                // set-ticked addresses and kept in a shared field before the stage call.
                if (ComPort.IsOpen && IsMultiPortRunning)
                {
                    SetAddressList = GetSetAddresses();
                    //判断从机地址是否有打开的
                    if (SetAddressList.Count > 0)
                    {
                        // Eight-byte template; bytes 4 and 5 are filled from the set-point below,
                        // and the other bytes stay as written here.
                        byte[] frame = new byte[] { 0, 0x06, 0x00, 0x08, 0, 0x00, 0x00, 0x00 };//拼装指令 发送电压
                        // The separator is removed before parsing, so the digits become a whole
                        // number. For example, "12.34" with DecimalSeparator "." gives 1234; a
                        // parse failure ends in the empty catch.
                        Byte[] valueBytes = BitConverter.GetBytes((short)(double.Parse(MultipleSetVoltageText.Text.Replace(DecimalSeparator, ""))));
                        // GetBytes on a short always returns two bytes, so this test always
                        // passes.
                        if (valueBytes.Length == 2)
                        {
                            // Byte 1 goes before byte 0, which puts the high byte first on a
                            // little-endian machine: 1234 (0x04D2) gives frame[4] = 0x04 and
                            // frame[5] = 0xD2.
                            frame[4] = valueBytes[1];
                            frame[5] = valueBytes[0];
                        }

                        // PendingCommand must be set before stage 3 runs.
                        PendingCommand = frame;
                        ProcessMultipleStage(3);
                    }
                    else
                    {
                        ShowMessage("Error", "先勾选打开机型");
                    }

                }
                else
                {
                    ShowMessage("Error", "先打开设备");
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 多机发送电流
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnApplyCurrentClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ComPort.IsOpen && IsMultiPortRunning)
                {
                    // Same steps as the voltage command, but the set-point comes from the current
                    // box, and stage 4 runs.
                    SetAddressList = GetSetAddresses();
                    if (SetAddressList.Count > 0)
                    {
                        byte[] frame = new byte[] { 0, 0x06, 0x00, 0x09, 0, 0x00, 0x00, 0x00 };//拼装指令 发送电流
                        // The current box text is turned into a whole number the same way, for
                        // example "1.500" becomes 1500 when the separator is ".", and it goes in
                        // high byte first.
                        Byte[] valueBytes = BitConverter.GetBytes((short)(double.Parse(MultipleSetCurrentText.Text.Replace(DecimalSeparator, ""))));
                        if (valueBytes.Length == 2)
                        {
                            frame[4] = valueBytes[1];
                            frame[5] = valueBytes[0];
                        }
                        PendingCommand = frame;
                        ProcessMultipleStage(4);
                    }
                    else
                    {
                        ShowMessage("Error", "先勾选打开机型");
                    }

                }
                else
                {
                    ShowMessage("Error", "先打开设备");
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 多机发送打开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPowerOnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ComPort.IsOpen && IsMultiPortRunning)
                {
                    SetAddressList = GetSetAddresses();
                    if (SetAddressList.Count > 0)
                    {
                        // The frame is fixed, with no set-point; it differs from the off frame
                        // only in byte 5, which is 1 here and 0 there. Stage 2 runs.
                        byte[] frame = new byte[] { 0, 0x06, 0x00, 0x12, 0, 0x01, 0x00, 0x00 };//拼装指令 发送打开
                        PendingCommand = frame;
                        ProcessMultipleStage(2);
                    }
                    else
                    {
                        ShowMessage("Error", "先勾选打开机型");
                    }

                }
                else
                {
                    ShowMessage("Error", "先打开设备");
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 多机发送关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPowerOffClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ComPort.IsOpen && IsMultiPortRunning)
                {
                    SetAddressList = GetSetAddresses();
                    if (SetAddressList.Count > 0)
                    {
                        // Byte 5 is 0, unlike the power-on frame; this one is sent through stage
                        // 6.
                        byte[] frame = new byte[] { 0, 0x06, 0x00, 0x12, 0, 0x00, 0x00, 0x00 };//拼装指令 发送关闭
                        PendingCommand = frame;
                        ProcessMultipleStage(6);
                    }
                    else
                    {
                        ShowMessage("Error", "先勾选打开机型");
                    }

                }
                else
                {
                    ShowMessage("Error", "先打开设备");
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion



        #region 滚动条功能
        private void OnDataScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // OriginalSource can be any ScrollViewer whose scroll event reaches this handler;
                // it is ignored if it is not a ScrollViewer.
                ScrollViewer ActualScrollView = e.OriginalSource as ScrollViewer;
                if (ActualScrollView != null)
                {
                    // The horizontal offset is copied to MultScrollViewer1 and the vertical offset
                    // to MultScrollViewer2, so those viewers follow the one that scrolled.
                    MultScrollViewer1.ScrollToHorizontalOffset(ActualScrollView.HorizontalOffset);
                    MultScrollViewer2.ScrollToVerticalOffset(ActualScrollView.VerticalOffset);

                    // The offsets are mapped onto a scale of 0 to 20 by dividing by 799 (vertical)
                    // and 324 (horizontal). A vertical offset of 399.5 gives 10; the slider limits
                    // any result outside its range.
                    VerticalSlider.Value = 20 * (ActualScrollView.VerticalOffset / 799);
                    HorizontalSlider.Value = 20 * (ActualScrollView.HorizontalOffset / 324);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void OnHorizontalSliderUp(object sender, RoutedEventArgs e)
        {
            try
            {
                // One step is 1/20 of the scale: moving from 5 to 6 scrolls to 324 × 6 / 20 = 97.2
                // units horizontally.
                HorizontalSlider.Value += 1;
                double data = HorizontalSlider.Value / 20;
                MultScrollViewer.ScrollToHorizontalOffset((324 * data));
            }
            catch (Exception ex)
            {
            }
        }

        private void OnHorizontalSliderDown(object sender, RoutedEventArgs e)
        {
            try
            {
                // Steps back by one; the slider stops at its minimum, so the offset stays at that
                // floor.
                HorizontalSlider.Value -= 1;
                double data = HorizontalSlider.Value / 20;
                MultScrollViewer.ScrollToHorizontalOffset((324 * data));
            }
            catch (Exception ex)
            {
            }
        }

        private void OnVerticalSliderDown(object sender, RoutedEventArgs e)
        {
            try
            {
                // Vertical steps use 799: a value of 10 gives an offset of 399.5.
                VerticalSlider.Value -= 1;
                double data = VerticalSlider.Value / 20;
                MultScrollViewer.ScrollToVerticalOffset((799 * data));
            }
            catch (Exception ex)
            {
            }
        }

        private void OnVerticalSliderUp(object sender, RoutedEventArgs e)
        {
            try
            {
                // Raises the vertical slider by one, which scrolls about 39.95 units further down.
                VerticalSlider.Value += 1;
                double data = VerticalSlider.Value / 20;
                MultScrollViewer.ScrollToVerticalOffset((799 * data));
            }
            catch (Exception ex)
            {
            }
        }


        private void OnHorizontalSliderChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Turns the slider value back into an offset with the same 324 factor as
                // OnDataScrollChanged, so the slider and the view agree.
                double data = HorizontalSlider.Value / 20;
                MultScrollViewer.ScrollToHorizontalOffset((324 * data));
            }
            catch (Exception ex)
            {
            }
        }

        private void OnVerticalSliderChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reverse of the vertical mapping in OnDataScrollChanged: offset = 799 × value
                // / 20.
                double data = VerticalSlider.Value / 20;
                MultScrollViewer.ScrollToVerticalOffset((799 * data));
            }
            catch (Exception ex)
            {
            }
        }


        private void OnSliderMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

            try
            {
                var slider = sender as Slider;
                // A sender that is not a Slider throws a null reference, which the empty catch
                // hides.
                slider.Background = ChangeSignalLamp("#A3A3ACB0");
            }
            catch (Exception ex)
            {
            }
        }


        private void OnSliderMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

            try
            {
                var slider = sender as Slider;
                // This is the same resting color as in OnSliderMouseUp, so leaving and releasing
                // both bring the slider back to one look.
                slider.Background = ChangeSignalLamp("#294E83");
            }
            catch (Exception ex)
            {
            }
        }


        private void OnSliderMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                // Auto-scroll is off while the mouse is down, so HighlightRow does not move the
                // scroll view during a drag; the release turns it on again.
                AutoScrollEnabled = false;
                slider.Background = ChangeSignalLamp("#24D93A");
            }
            catch (Exception ex)
            {

            }
        }

        private void OnSliderMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Turns auto-scroll back on, which OnSliderMouseDown turned off, so HighlightRow
                // can move the view again.
                AutoScrollEnabled = true;
                Slider slider = sender as Slider;
                slider.Background = ChangeSignalLamp("#294E83");
            }
            catch (Exception ex)
            {
            }
        }
        #endregion


        #region 窗口切换
        /// <summary>
        /// Checks DataDirectory for ConfigurationFile.xml and returns IsDpsOpened. If the file's
        /// text contains "DPS5020", found by a plain substring search and not by reading the XML,
        /// this window hides and DpsWindow opens without blocking. If the file exists without that
        /// text, nothing is shown.
        /// </summary>
        private bool ShowStartupWindow()
        {
            try
            {
                //获取配置文件 查看是否有DPS5020默认配置文件
                String path = DataDirectory + @"\ConfigurationFile.xml";
                if (File.Exists(path))
                {
                    string xmlContent = File.ReadAllText(path);
                    if (xmlContent.Contains("DPS5020"))
                    {
                        Hide();
                        IsDpsOpened = true;
                        DpsWindow.Owner = this;
                        DpsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        DpsWindow.Show();
                        CheckSoftwareVersion();
                    }
                }
                else
                {
                    //提问窗口
                    StartupWindow.Owner = this;
                    // When no file exists, StartupWindow opens as a modal dialog with both borders
                    // reset. The return below reads IsDpsOpened only after that dialog closes.
                    StartupWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    StartupWindow.RDBorder.Background = ChangeSignalLamp("#00000000");
                    StartupWindow.DPSBorder.Background = ChangeSignalLamp("#00000000");
                    StartupWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {

            }

            return IsDpsOpened;
        }


        private void ShowDpsWindowModal()
        {
            try
            {
                // Blocking path: both windows hide, PrepareDpsWindow runs, and ShowDialog waits
                // until DpsWindow closes. Unlike ShowDpsWindow, it neither sets IsDpsOpened nor
                // checks the software version.
                IsShowingDps = true;
                Hide();
                StartupWindow.Hide();
                PrepareDpsWindow();
                DpsWindow.Owner = this;
                DpsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                DpsWindow.ShowDialog();
            }
            catch (Exception ex)
            {

            }
        }


        private void ShowDpsWindow()
        {
            try
            {

                // Non-blocking path: it sets both flags, hides this window and the startup window,
                // shows DpsWindow, and then checks the software version at once without waiting.
                Hide();
                IsDpsOpened = true;
                IsShowingDps = true;
                StartupWindow.Hide();
                DpsWindow.Owner = this;
                DpsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                DpsWindow.Show();
                CheckSoftwareVersion();
            }
            catch (Exception ex)
            {

            }
        }
        private void ShowMainDialog()
        {


            try
            {

                // The product tables are refreshed before ShowDialog, so they are current when the
                // window appears. ShowDialog throws if this window is already visible, and the
                // empty catch hides that.
                IsShowingDps = true;
                RefreshProductTables();
                ShowDialog();

            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }
}
