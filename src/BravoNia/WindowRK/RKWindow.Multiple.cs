/*
 * Handles several supplies that share one serial bus: it finds units by address, lists them as
 * grid rows, reads the ticked ones in rounds and sends set commands to every ticked unit. Replies
 * arrive on the serial thread, are sorted by Modbus function code and length, and go to handlers
 * on the UI thread. Timers walk address lists one per tick: scanTimer sends scanFrame to
 * scanAddresses for the search and the commands, and readRoundTimer sends queryFrame to
 * readAddresses. portStatusTimer closes each reading round and starts the next while isMultiOnline
 * holds. Rows are tied to their controls by the three-digit GridNum at the end of each control's
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BravoNia.Model;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// Several units on one RS-485 bus: the buttons, the timers that walk the unit addresses,
    /// the receive handler and the grid rows.
    /// </summary>
    public partial class RKWindow
    {
        /// <summary>
        /// Receive thread of the multi-port view: hands each reply to its handler on the UI
        /// thread.
        /// </summary>
        private void OnMultiSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Empty or all-zero reads are dropped, since TrueForAll is true for an empty array,
            // and so are frames whose CRC check fails.
            byte[] frame = ReadSerialData();
            if (Array.TrueForAll(frame, b => b == 0) || !IsCrcValid(frame))
            {
                return;
            }
            // Lengths follow the Modbus RTU layout: 41 bytes is address, function, byte count, 36
            // data bytes (18 registers) and a 2-byte CRC, and 7 bytes is the same with one
            // register. 8 bytes is the echo of a single write (0x06) or the reply to a multiple
            // write (0x10); any other frame is ignored.
            if (frame[1] == 0x03 && frame.Length == 41)
            {
                // Send is the highest dispatcher priority, so the handler runs on the UI thread
                // ahead of queued rendering and input.
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(ParseDeviceReport), frame);
            }
            else if (frame[1] == 0x03 && frame.Length == 7)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(AddFoundPort), frame);
            }
            else if (frame[1] == 0x06 && frame.Length == 8)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(UpdatePortStatus), frame);
            }
            else if (frame[1] == 0x10 && frame.Length == 8)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new FrameHandler(MarkPortWritten), frame);
            }
        }

        /// <summary>
        /// A unit answered the search (register 0x0000, its model id): it gets a grid row.
        /// </summary>
        private void AddFoundPort(byte[] frame)
        {
            try
            {
                // The address is padded to three digits, the form in which SlaveAddress is stored
                // and compared, so unit 7 becomes "007".
                string slave = frame[0].ToString().PadLeft(3, '0');
                // The model id is the register value read big-endian: bytes 0x17 and 0x70 give
                // 6000.
                string modelId = (frame[3] << 8 | frame[4]).ToString();
                // Replies are taken only in search mode (multiSearchMode 0), and an address
                // already listed is never added twice.
                if (multiSearchMode != 0 || multiPorts.Exists(t => t.SlaveAddress == slave))
                {
                    return;
                }
                // A product whose name ends with the id gives the shown model name; with none
                // found, the bare id is shown.
                ProductModel product = products.Find(t => t.name != null && t.name.EndsWith(modelId));
                MultiplePortModel port = new MultiplePortModel();
                // multiPortIndex grows by one for each added unit, so the third unit found gets
                // GridNum "003".
                port.GridNum = (multiPortIndex + 1).ToString().PadLeft(3, '0');
                // A new unit is ticked for both reading and setting and starts as offline, with
                // every reading set to strArrays[48].
                port.isRead = true;
                port.isSet = true;
                port.SlaveAddress = slave;
                port.ProductModelName = product != null ? product.name : modelId;
                port.RemarksString = port.ProductModelName;
                port.Vset = port.Iset = port.InputVoltage = strArrays[48];
                port.OutputVoltage = port.OutputCurrent = port.OutputPower = strArrays[48];
                port.SerialNumber = port.FirmwareVersion = strArrays[48];
                port.StatusStr = this.FindResource("RcStr4offLineIsMsg1201").ToString();
                port.StatusStrColor = ChangeSignalLamp("#FF185292");
                port.IsOpen = -1;
                multiPorts.Add(port);
                ShowMultipleData(port);
                multiPortIndex++;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the bus port; every multi-port operation opens it again.
        /// </summary>
        private void ClosePort()
        {
            try
            {
                if (serial.IsOpen)
                {
                    // Pending input is discarded before the port closes; any error while closing
                    // is swallowed.
                    serial.DiscardInBuffer();
                    serial.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills both port lists with the ports this machine has.
        /// </summary>
        private void ScanSerialPorts()
        {
            // Names sort in string order, so COM10 comes before COM2. Both lists get the same
            // names and select the first, and they stay empty with nothing selected when there are
            // no ports.
            string[] names = SerialPort.GetPortNames().OrderBy(t => t).ToArray();
            portNamesCombobox.Items.Clear();
            MultiplePortComBox.Items.Clear();
            foreach (string name in names)
            {
                portNamesCombobox.Items.Add(name);
                MultiplePortComBox.Items.Add(name);
            }
            if (names.Length > 0)
            {
                portNamesCombobox.SelectedIndex = 0;
                MultiplePortComBox.SelectedIndex = 0;
            }
        }

        private List<int> GetReadSlaveAddresses()
        {
            // int.Parse turns the padded address back into a number ("007" into 7), for rows
            // ticked for reading only.
            return multiPorts.Where(t => t.isRead).Select(t => int.Parse(t.SlaveAddress)).ToList();
        }

        private List<int> GetSetSlaveAddresses()
        {
            // The same as GetReadSlaveAddresses for rows ticked for setting; SendToSetPorts walks
            // this list.
            return multiPorts.Where(t => t.isSet).Select(t => int.Parse(t.SlaveAddress)).ToList();
        }

        /// <summary>
        /// Sends scanFrame to the next address in scanAddresses (search and the commands to
        /// all units). After the last one, online reading goes on, or the search ends.
        /// </summary>
        private void OnScanTimerTick(object sender, EventArgs e)
        {
            try
            {
                // One address per tick: the index moves on after slaveAddress is set, so each
                // address gets scanFrame once.
                if (scanAddressIndex < scanAddresses.Count)
                {
                    slaveAddress = scanAddresses[scanAddressIndex];
                    scanAddressIndex++;
                    SendPortData(scanFrame, false, true);
                }
                else
                {
                    // The index is reset for the next run. HandleMultiState gets 1 when a command
                    // round (multiSearchMode not 0) ends while online, and 0 after a search or
                    // while offline.
                    scanTimer.Stop();
                    scanAddressIndex = 0;
                    HandleMultiState(multiSearchMode != 0 && isMultiOnline ? 1 : 0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Online reading: asks the next unit to read for its 18 registers from 0x0001
        /// (ParseDeviceReport). After the last one the round is checked (OnPortStatusTimerTick).
        /// </summary>
        private void OnReadRoundTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (readIndex < readAddresses.Count)
                {
                    slaveAddress = readAddresses[readIndex];
                    // The row is found by the padded address before readIndex moves on; an address
                    // with no row is still queried, but no label is coloured.
                    MultiplePortModel port = multiPorts.Find(t => t.SlaveAddress == readAddresses[readIndex].ToString().PadLeft(3, '0'));
                    readIndex++;
                    SendPortData(queryFrame, false, true);
                    if (port != null)
                    {
                        SetPortLabelColor(int.Parse(port.GridNum));
                    }
                }
                else
                {
                    // The check of the finished round runs on portStatusTimer's tick, not here.
                    readRoundTimer.Stop();
                    portStatusTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// End of a reading round: units that did not answer are shown offline, and the next
        /// round starts while online.
        /// </summary>
        private void OnPortStatusTimerTick(object sender, EventArgs e)
        {
            try
            {
                portStatusTimer.Stop();
                // multiPortIds holds the addresses that answered during this round; every unit
                // ticked for reading that is missing from it is shown offline in its row.
                foreach (MultiplePortModel port in multiPorts.Where(t => t.isRead && !multiPortIds.Contains(int.Parse(t.SlaveAddress))))
                {
                    port.StatusStr = this.FindResource("RcStr4offLineIsMsg1201").ToString();
                    port.StatusStrColor = ChangeSignalLamp("#FF185292");
                    SetLabelStatus(int.Parse(port.GridNum), port.StatusStr, port.StatusStrColor, "#FF1BA1E2", false);
                }
                // The answered list and readIndex start fresh. Once isMultiOnline has been
                // cleared, no new round starts and reading ends here.
                multiPortIds = new List<int>();
                readIndex = 0;
                if (isMultiOnline)
                {
                    readRoundTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A second after the search sent its last request: the search ends and the found units
        /// stay in the grid.
        /// </summary>
        private void OnSearchEndTimerTick(object sender, EventArgs e)
        {
            searchEndTimer.Stop();
            ResetSearchUi(false);
        }

        /// <summary>
        /// Colours the cells of one grid row and scrolls it into view; the row coloured before
        /// goes back to plain.
        /// </summary>
        private void UpdateRowHighlight(int row, string color)
        {
            try
            {
                // Rows are taken as 30 units high: row 8 scrolls to offset 90, three rows out of
                // view, so it shows as the fifth row; rows 1 to 5 keep offset 0.
                if (scrollResetEnabled)
                {
                    MultScrollViewer.ScrollToVerticalOffset(row >= 5 ? (row - 5) * 30 : 0);
                }
                // lastLabelIndex 0 means no row has been coloured yet, since rows count from 1.
                if (lastLabelIndex > 0)
                {
                    SetRowBackground(lastLabelIndex.ToString().PadLeft(3, '0'), "Transparent");
                }
                lastLabelIndex = row;
                SetRowBackground(row.ToString().PadLeft(3, '0'), color);
            }
            catch (Exception)
            {
            }
        }

        private void SetRowBackground(string gridNum, string color)
        {
            // A control belongs to a row when its name ends in the row's three-digit number, such
            // as "003"; labels, check boxes and remark boxes are all coloured.
            foreach (Label label in dataLabels.Where(t => t.Name.EndsWith(gridNum)))
            {
                label.Background = ChangeSignalLamp(color);
            }
            foreach (CheckBox checkBox in checkBoxes.Where(t => t.Name.EndsWith(gridNum)))
            {
                checkBox.Background = ChangeSignalLamp(color);
            }
            foreach (TextBox textBox in remarkTextBoxes.Where(t => t.Name.EndsWith(gridNum)))
            {
                textBox.Background = ChangeSignalLamp(color);
            }
        }

        /// <summary>
        /// The unit of a row control: its name ends in the row's GridNum.
        /// </summary>
        private MultiplePortModel FindRowPort(FrameworkElement element)
        {
            // Returns the first unit whose GridNum ends the control's name, or null when no row
            // matches; the handlers below then change nothing.
            return multiPorts.Find(t => element.Name.EndsWith(t.GridNum));
        }

        private void OnReadChecked(object sender, RoutedEventArgs e)
        {
            MultiplePortModel port = FindRowPort((CheckBox)sender);
            if (port != null)
            {
                // The isRead and isSet flags set by these boxes decide which addresses
                // GetReadSlaveAddresses and GetSetSlaveAddresses return.
                port.isRead = true;
            }
        }

        private void OnReadUnchecked(object sender, RoutedEventArgs e)
        {
            MultiplePortModel port = FindRowPort((CheckBox)sender);
            if (port != null)
            {
                port.isRead = false;
            }
        }

        private void OnSetChecked(object sender, RoutedEventArgs e)
        {
            MultiplePortModel port = FindRowPort((CheckBox)sender);
            if (port != null)
            {
                port.isSet = true;
            }
        }

        private void OnSetUnchecked(object sender, RoutedEventArgs e)
        {
            MultiplePortModel port = FindRowPort((CheckBox)sender);
            if (port != null)
            {
                port.isSet = false;
            }
        }

        private void OnRemarksChanged(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            MultiplePortModel port = FindRowPort(textBox);
            if (port != null)
            {
                port.RemarksString = textBox.Text;
            }
        }

        /// <summary>
        /// Return ends editing a remark; OnRemarksChanged keeps it when the box loses focus.
        /// </summary>
        private void OnRemarkKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving focus to the scroll viewer makes the box lose focus, which ends editing.
                MultScrollViewer.Focus();
            }
        }

        private void OnRemarkMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Searches addresses 1 to 32 on the port chosen in the multi-port view.
        /// </summary>
        private void OnMultipleSearchClick(object sender, RoutedEventArgs e)
        {
            // A search is refused while online reading runs on the bus.
            if (isMultiOnline)
            {
                ShowMessage("Tips", "请先关闭串口连接");
                return;
            }
            // The chosen port is kept in portName before SetMultiMode(0) starts the search; an
            // empty choice only shows a message.
            portName = MultiplePortComBox.Text;
            if (portName.Length > 0)
            {
                SetMultiMode(0);
            }
            else
            {
                ShowMessage("Tips", "串口选择不能为空");
            }
        }

        /// <summary>
        /// Starts or stops reading the ticked units in turn.
        /// </summary>
        private void OnMultipleOnlineClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isMultiOnline)
                {
                    portName = MultiplePortComBox.Text;
                    // Between 1 and 32 units must be ticked for reading before going online.
                    List<MultiplePortModel> readPorts = multiPorts.Where(t => t.isRead).ToList();
                    if (portName.Length == 0)
                    {
                        ShowMessage("Tips", "串口选择不能为空");
                    }
                    else if (readPorts.Count > 32)
                    {
                        ShowMessage("Tips", "超过最大读取数量，最大支持32台");
                    }
                    else if (readPorts.Count == 0)
                    {
                        ShowMessage("Tips", "串口读取器状态不能为空");
                    }
                    else
                    {
                        // Product settings are loaded from the first ticked unit's model only,
                        // before isMultiOnline is set and mode 1 starts.
                        LoadProductSettings(readPorts[0].ProductModelName);
                        isMultiOnline = true;
                        SetMultiMode(1);
                    }
                }
                else
                {
                    // isMultiOnline is cleared first, so OnPortStatusTimerTick starts no further
                    // round.
                    isMultiOnline = false;
                    HandleMultiState(1);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends frame to every ticked unit in turn (modes 2 to 6), while online.
        /// </summary>
        private void SendToSetPorts(byte[] frame, int mode)
        {
            // Commands need the port open and online reading running; they go to the units ticked
            // for setting, not those ticked for reading.
            if (!serial.IsOpen || !isMultiOnline)
            {
                ShowMessage("Tips", "请先打开串口连接并开启数据显示");
                return;
            }
            scanAddresses = GetSetSlaveAddresses();
            if (scanAddresses.Count == 0)
            {
                ShowMessage("Tips", "串口列表为空");
                return;
            }
            // scanFrame and the index are set before the mode changes, so OnScanTimerTick sends
            // this frame starting at the first address.
            scanFrame = frame;
            scanAddressIndex = 0;
            SetMultiMode(mode);
        }

        private void OnMultipleOpenClick(object sender, RoutedEventArgs e)
        {
            // A function 6 frame that writes 1 to register 0x12. Its address byte is 0, and
            // OnScanTimerTick sets slaveAddress before each send.
            SendToSetPorts(new byte[] { 0, 6, 0, 0x12, 0, 1, 0, 0 }, 2);
        }

        private void OnMultipleCloseClick(object sender, RoutedEventArgs e)
        {
            // The same register written with 0, in mode 6.
            SendToSetPorts(new byte[] { 0, 6, 0, 0x12, 0, 0, 0, 0 }, 6);
        }

        private void OnMultipleSetVoltageClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetJudgeValue first rewrites the box with the voltage limits and decimals, and
                // the value sent is read back from that text.
                MultipleSetVoltageText.Text = GetJudgeValue(MultipleSetVoltageText.Text, maxVoltageValue0, minVoltageValue0, voltageDecimal, significantDigits);
                // The value is scaled to an integer, rounding half up, and split big-endian into
                // two bytes: 12.34 with 2 decimals gives 1234, sent as 0x04 and 0xD2 to register
                // 0x08.
                int raw = (int)(double.Parse(MultipleSetVoltageText.Text) * Math.Pow(10, voltageDecimal) + 0.5);
                SendToSetPorts(new byte[] { 0, 6, 0, 0x08, (byte)(raw >> 8), (byte)raw, 0, 0 }, 3);
            }
            catch (Exception)
            {
                ShowMessage("提示", "数字无效");
            }
        }

        private void OnMultipleSetCurrentClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MultipleSetCurrentText.Text = GetJudgeValue(MultipleSetCurrentText.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
                // The same scaling as for voltage, to register 0x09: 1.5 with 3 decimals gives
                // 1500, sent as 0x05 and 0xDC.
                int raw = (int)(double.Parse(MultipleSetCurrentText.Text) * Math.Pow(10, currentDecimal) + 0.5);
                SendToSetPorts(new byte[] { 0, 6, 0, 0x09, (byte)(raw >> 8), (byte)raw, 0, 0 }, 4);
            }
            catch (Exception)
            {
                ShowMessage("提示", "数字无效");
            }
        }

        /// <summary>
        /// Quick setting: the voltage and current of preset Tag go to every ticked unit in one
        /// write (MarkPortWritten shows each answer).
        /// </summary>
        private void OnQuickSetClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag holds the preset number counting from 1, and its boxes are the slot-th
                // matches in the canvas. A Tag of 0 or beyond the number of boxes throws and ends
                // in the invalid-number message.
                int slot = int.Parse(((Button)sender).Tag.ToString());
                List<TextBox> boxes = FindVisualChild<TextBox>(MultiQuickCanvas);
                TextBox voltageBox = boxes.Where(PropertyUtils.VoltageTextBoxWhere).ToArray()[slot - 1];
                TextBox currentBox = boxes.Where(PropertyUtils.CurrentTextBoxWhere).ToArray()[slot - 1];
                voltageBox.Text = GetJudgeValue(voltageBox.Text, maxVoltageValue0, minVoltageValue0, voltageDecimal, significantDigits);
                currentBox.Text = GetJudgeValue(currentBox.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, significantDigits);
                // Sent in mode 3, the same mode as the voltage set.
                SendToSetPorts(BuildSetpointFrame(voltageBox.Text, currentBox.Text), 3);
            }
            catch (Exception)
            {
                ShowMessage("提示", "数字无效");
            }
        }
    }
}
