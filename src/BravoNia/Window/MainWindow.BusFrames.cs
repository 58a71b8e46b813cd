/*
 * Receives serial bytes for the multi-device bus and checks each frame with IsCrcValid. It routes
 * the frame by its length and function byte to handlers on the UI thread, which register devices,
 * update their status or fill in their readings. It also builds the table row shown for each
 * device. Data arrives on the serial port's thread in OnSerialDataReceived, is stored and passed
 * on. DispatchResponse posts valid frames to the dispatcher so the handlers may touch WPF
 * controls. HandleProductInfo adds a MultiplePortModel to multiplePorts and draws it with
 * BuildPortRow. Later 41-byte and 8-byte frames find that model again. ApplyProductModel loads a
 * named product's decimals and limits.
 */
namespace BravoNia.Window {
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Runs on the serial port's own thread, not the UI thread. Only character events are
        /// handled, and an empty input buffer returns at once.
        /// </summary>
        private void OnSerialDataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs args) {
            if (args.EventType == System.IO.Ports.SerialData.Chars) {
                if (!(serialPort.BytesToRead > 0)) {
                    return;
                }
                try {
                    // The 10 ms pause gives the rest of a reply time to arrive before BytesToRead
                    // is sampled, so fewer replies are read in pieces.
                    System.Threading.Thread.Sleep(10);
                    // The count is sampled once; bytes arriving after this stay in the port for
                    // the next event.
                    int count = serialPort.BytesToRead;
                    byte[] data = new byte[count];
                    serialPort.Read(data, 0, count);
                    // A multipleOperation of 1 stores the bytes in altReceiveBuffer and any other
                    // value stores them in receiveBuffer. The same array is stored and then passed
                    // to DispatchReceived.
                    if (!(multipleOperation == 1)) {
                        receiveBuffer = data;
                    } else {
                        altReceiveBuffer = data;
                    }
                    DispatchReceived(data);
                } catch (System.Exception) {
                }
            }
        }
        /// <summary>
        /// Posts one received frame to the UI thread, to the handler its length or function byte
        /// selects. Nothing is returned, and any failure is swallowed.
        /// </summary>
        private void DispatchResponse(byte[] frame) {
            try {
                // An empty frame is ignored. A one-byte frame makes frame[1] throw and is dropped
                // by the catch.
                if (frame.Length != 0) {
                    // The function byte is compared as decimal text against string-table entries;
                    // for example, byte 0x03 becomes "3".
                    string function = frame[1].ToString();
                    // Frames that fail IsCrcValid are never dispatched.
                    bool valid = IsCrcValid(frame);
                    if (valid) {
                        // Length is tested before the function byte, so any valid 41-byte frame
                        // goes to HandleDeviceDataFrame whatever its function byte is.
                        if (frame.Length == 41) {
                            // BeginInvoke queues the handler without waiting, so the serial thread
                            // carries on. Send is the highest dispatcher priority, so the handler
                            // runs ahead of queued rendering and input work.
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new MainWindow.FrameHandler(HandleDeviceDataFrame), frame);
                            return;
                        }
                        // The early returns make the three function checks exclusive. A frame that
                        // matches none of them is dropped without notice.
                        if (function == StringResources.StringTable.GetString(4020)) {
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new MainWindow.FrameHandler(HandleProductInfo), frame);
                            return;
                        }
                        if (function == StringResources.StringTable.GetString(4026)) {
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new MainWindow.FrameHandler(HandleStatusResponse), frame);
                            return;
                        }
                        if (function == StringResources.StringTable.GetString(4032)) {
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new MainWindow.FrameHandler(HandleSimpleStatus), frame);
                            return;
                        }
                    }
                }
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Registers a newly found device. From a 7-byte reply, it looks up the product by its id
        /// and counts the device under its product type. It then adds a model and a table row
        /// holding the same string-table text for every value.
        /// </summary>
        private void HandleProductInfo(byte[] frame) {
            try {
                // Only 7-byte replies register a device; other lengths do nothing.
                if (frame.Length == 7) {
                    // The reply is used only while PendingFrame has byte 1 equal to 3 and byte 3
                    // equal to 0. A null PendingFrame throws, and the catch ends the handler.
                    if (PendingFrame[1] == 3 && PendingFrame[3] == 0) {
                        MainWindow.ProductLookup lookup = new MainWindow.ProductLookup();
                        BravoNia.Model.MultiProductCategory category;
                        // The id is read big-endian from bytes 3 and 4: 0x01 and 0x2C give 256 +
                        // 44 = 300, which is matched as the text "300".
                        int value = frame[3] << 8 | frame[4];
                        lookup.ProductId = value.ToString();
                        // selectedProduct is a window field, so a failed lookup sets it to null
                        // and the device is skipped without a row.
                        selectedProduct = productList.Find(new System.Predicate<BravoNia.Model.ProductModel>(lookup.Matches));
                        // A fresh category is built every time, but it is added to the list only
                        // if it gets a ProductType below.
                        category = new BravoNia.Model.MultiProductCategory();
                        if (selectedProduct != null) {
                            BravoNia.Model.MultiProductCategory current;
                            string slaveAddress;
                            BravoNia.Model.MultiplePortModel port;
                            // If MatchesSelectedCategory finds an entry, that entry's Num rises by
                            // one and the fresh category keeps a null ProductType. Otherwise the
                            // fresh category starts at 1 under selectedProduct.name. For example,
                            // a found entry with Num 1 becomes 2.
                            if (productCategories.Count > 0) {
                                int index = productCategories.FindIndex(new System.Predicate<BravoNia.Model.MultiProductCategory>(MatchesSelectedCategory));
                                if (!(index < 0)) {
                                    BravoNia.Model.MultiProductCategory existing = productCategories[index];
                                    existing.Num++;
                                } else {
                                    category.ProductType = selectedProduct.name;
                                    category.Num = 1;
                                }
                            } else {
                                category.ProductType = selectedProduct.name;
                                category.Num = 1;
                            }
                            // Only a category that was filled in above is added.
                            if (category.ProductType != null) {
                                productCategories.Add(category);
                            }
                            // The category is looked up again so the remark uses the updated
                            // count. If nothing matches, current is null, and the exception from
                            // current.ProductType ends the handler with no row added.
                            current = productCategories.Find(new System.Predicate<BravoNia.Model.MultiProductCategory>(MatchesSelectedCategory));
                            // The slave address becomes three-digit text: byte 5 gives "005".
                            slaveAddress = frame[0].ToString().PadLeft(3, '0');
                            port = new BravoNia.Model.MultiplePortModel();
                            // New rows start with both the read and the set boxes ticked.
                            port.isRead = true;
                            port.isSet = true;
                            port.SlaveAddress = slaveAddress;
                            port.RemarksString = current.ProductType + StringResources.StringTable.GetString(7442) + current.Num.ToString();
                            // Every value starts as the same string-table text.
                            // HandleDeviceDataFrame later overwrites these fields on the port it
                            // matches.
                            port.Vset = StringResources.StringTable.GetString(1696);
                            port.Iset = StringResources.StringTable.GetString(1696);
                            port.InputVoltage = StringResources.StringTable.GetString(1696);
                            port.OutputVoltage = StringResources.StringTable.GetString(1696);
                            port.OutputCurrent = StringResources.StringTable.GetString(1696);
                            port.OutputPower = StringResources.StringTable.GetString(1696);
                            // StatusStr is the text of a window resource keyed by a string-table
                            // entry. FindResource throws if the key is missing, which ends the
                            // handler before the row is added.
                            port.StatusStr = this.FindResource(StringResources.StringTable.GetString(6814)).ToString();
                            port.StatusStrColor = ChangeSignalLamp(StringResources.StringTable.GetString(6876));
                            port.FirmwareVersion = StringResources.StringTable.GetString(1696);
                            port.SerialNumber = StringResources.StringTable.GetString(1696);
                            port.ProductModelName = current.ProductType;
                            // GridNum is 1-based: with two ports already counted, this row gets
                            // "003". It also fixes the grid row and the canvas position in
                            // BuildPortRow.
                            port.GridNum = (multiplePortCount + 1).ToString().PadLeft(3, '0');
                            // BuildPortRow catches its own errors, so the model stays listed and
                            // multiplePortCount still rises even if the row is only partly drawn.
                            multiplePorts.Add(port);
                            BuildPortRow(port);
                            multiplePortCount++;
                        }
                    }
                }
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Takes the model name of the first port in the list. An empty list throws inside the try,
        /// and CurrentModelName keeps its old value.
        /// </summary>
        private void UpdateModelName(System.Collections.Generic.List<BravoNia.Model.MultiplePortModel> ports) {
            try {
                CurrentModelName = ports[0].ProductModelName;
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Loads the named product's decimals, limits and digit count into the window fields and
        /// resets the two multi-set inputs to zero. It then re-checks the six quick-set slots
        /// against the new limits. An unknown name changes nothing.
        /// </summary>
        private void ApplyProductModel(string modelName) {
            MainWindow.ModelNameFilter filter = new MainWindow.ModelNameFilter();
            filter.ModelName = modelName;
            try {
                BravoNia.Model.ProductModel product = productList.Find(new System.Predicate<BravoNia.Model.ProductModel>(filter.Matches));
                if (product != null) {
                    currentDecimal = product.currentDecimal;
                    voltageDecimal = product.voltageDecimal;
                    powerDecimal = product.powerDecimal;
                    string zeros;
                    System.Collections.Generic.List<System.Windows.Controls.TextBox> boxes;
                    System.Windows.Controls.TextBox[] voltageBoxes, currentBoxes;
                    // The maxima go to both the live fields and the 0 copies, but the minima go
                    // only to the 0 copies. The 0 copies are the ones used to check the quick-set
                    // values below.
                    maxCurrentValue = maxCurrentValue0 = product.maxCurrentValue;
                    maxVoltageValue = maxVoltageValue0 = product.maxVoltageValue;
                    minCurrentValue0 = product.minCurrentValue;
                    minVoltageValue0 = product.minVoltageValue;
                    displayDigits = product.significantDigits;
                    // A zero is padded to displayDigits, and the separator is inserted before the
                    // last decimal places. For example, 5 digits and 2 voltage decimals give
                    // "00000", then "000.00" with a period separator. If there are more decimals
                    // than digits, the Insert index is negative and the method stops.
                    zeros = 0.ToString().PadLeft(displayDigits, '0');
                    MultipleSetVoltageText.Text = zeros.Insert(displayDigits - voltageDecimal, decimalSeparator);
                    MultipleSetCurrentText.Text = zeros.Insert(displayDigits - currentDecimal, decimalSeparator);
                    // Voltage and current boxes are picked out of all TextBoxes under
                    // MultiQuickCanvas by the IsVoltageBox and IsCurrentBox selectors. They keep
                    // the order in which FindVisualChild returns them.
                    boxes = FindVisualChild<System.Windows.Controls.TextBox>(MultiQuickCanvas);
                    voltageBoxes = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(boxes, new System.Func<System.Windows.Controls.TextBox, bool>(MainWindow.PredicateCache.ElementSelectors.IsVoltageBox)));
                    currentBoxes = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(boxes, new System.Func<System.Windows.Controls.TextBox, bool>(MainWindow.PredicateCache.ElementSelectors.IsCurrentBox)));
                    // Slots are re-checked only when exactly six quick items exist.
                    if (quickDataItems.Count == 6) {
                        for (int i = 0; i < 6; i++) {
                            // Num is text; a non-number makes int.Parse throw, and the remaining
                            // slots are left unchanged.
                            int slot = int.Parse(quickDataItems[i].Num);
                            // Slots outside 1 to 6 are skipped. Slot n writes to the n-th voltage
                            // box and the n-th current box found.
                            if (slot >= 1 && !(slot > 6)) {
                                // GetJudgeValue's result replaces both the stored item value and
                                // the box text, so the model and the display agree.
                                voltageBoxes[slot - 1].Text = quickDataItems[i].Voltage = GetJudgeValue(quickDataItems[i].Voltage, maxVoltageValue0, minVoltageValue0, voltageDecimal, displayDigits);
                                currentBoxes[slot - 1].Text = quickDataItems[i].Current = GetJudgeValue(quickDataItems[i].Current, maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
                            }
                        }
                    }
                }
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Turns an 8-byte reply into status text for the port that StatusFrameFilter matches. It
        /// then recolours and redraws that port's status in its row.
        /// </summary>
        private void HandleStatusResponse(byte[] frame) {
            MainWindow.StatusFrameFilter filter = new MainWindow.StatusFrameFilter();
            filter.Frame = frame;
            try {
                // Frames of any other length are ignored.
                if (filter.Frame.Length == 8) {
                    // FirstOrDefault gives null when no port matches. The first member access then
                    // throws, and the catch drops the frame.
                    BravoNia.Model.MultiplePortModel port = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(multiplePorts, new System.Func<BravoNia.Model.MultiplePortModel, bool>(filter.Matches)));
                    // Bytes 2–3 are read as a big-endian number: 0x00 and 0x12 give 18. The
                    // numbers 8 and 9 give the same text, and 18 chooses its text by whether bytes
                    // 4–5 equal 1. Any other number keeps the old StatusStr but still updates the
                    // colour and the display.
                    if ((filter.Frame[2] << 8 | filter.Frame[3]) == 8) {
                        port.StatusStr = this.FindResource(StringResources.StringTable.GetString(7476)).ToString();
                    } else if ((filter.Frame[2] << 8 | filter.Frame[3]) == 9) {
                        port.StatusStr = this.FindResource(StringResources.StringTable.GetString(7476)).ToString();
                    } else if ((filter.Frame[2] << 8 | filter.Frame[3]) == 18) {
                        if ((filter.Frame[4] << 8 | filter.Frame[5]) == 1) {
                            port.StatusStr = this.FindResource(StringResources.StringTable.GetString(6092)).ToString();
                        } else {
                            port.StatusStr = this.FindResource(StringResources.StringTable.GetString(7510)).ToString();
                        }
                    }
                    port.StatusStrColor = ChangeSignalLamp(StringResources.StringTable.GetString(550));
                    // The parsed 1-based GridNum selects the row to update.
                    SetPortStatusDisplay(int.Parse(port.GridNum), port.StatusStr, port.StatusStrColor, StringResources.StringTable.GetString(1480), true);
                }
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Works like HandleStatusResponse on an 8-byte reply, but always sets the same status text
        /// and reads nothing beyond the port match.
        /// </summary>
        private void HandleSimpleStatus(byte[] frame) {
            MainWindow.StatusFrameFilter filter = new MainWindow.StatusFrameFilter();
            filter.Frame = frame;
            try {
                if (filter.Frame.Length == 8) {
                    BravoNia.Model.MultiplePortModel port = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(multiplePorts, new System.Func<BravoNia.Model.MultiplePortModel, bool>(filter.Matches)));
                    port.StatusStr = this.FindResource(StringResources.StringTable.GetString(7476)).ToString();
                    port.StatusStrColor = ChangeSignalLamp(StringResources.StringTable.GetString(550));
                    SetPortStatusDisplay(int.Parse(port.GridNum), port.StatusStr, port.StatusStrColor, StringResources.StringTable.GetString(1480), true);
                }
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Unpacks one 41-byte data frame into display text on the port matching the frame's slave
        /// address, then recolours that port's row.
        /// </summary>
        private void HandleDeviceDataFrame(byte[] frame) {
            try {
                MainWindow.DeviceFrameFilter filter = new MainWindow.DeviceFrameFilter();
                // Field offsets in the frame: 0 is the address, 3–6 the serial, 7–8 the firmware,
                // 17–20 the set values, 21–24 the outputs, 25–28 the power, 29–30 the input
                // voltage and 37–38 the state. Two-byte fields are big-endian.
                byte address = frame[0];
                // The serial text is zero-padded to eight digits; for example, 1234 becomes
                // "00001234".
                string serialNumber = BytesToNumber(frame[3], frame[4], frame[5], frame[6]).ToString().PadLeft(8, '0');
                // For example, 0x00 and 0xD7 give 215, which follows the string-table prefix as
                // 2.15 through F2. The separator comes from the current culture.
                int firmware = frame[7] << 8 | frame[8];
                int voltageSet = frame[17] << 8 | frame[18];
                int currentSet = frame[19] << 8 | frame[20];
                int outputVoltage = frame[21] << 8 | frame[22];
                int outputCurrent = frame[23] << 8 | frame[24];
                double outputPower = BytesToNumber(frame[25], frame[26], frame[27], frame[28]);
                int inputVoltage = frame[29] << 8 | frame[30];
                int outputState = frame[37] << 8 | frame[38];
                filter.SlaveAddress = address.ToString().PadLeft(3, '0');
                BravoNia.Model.MultiplePortModel port = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(multiplePorts, new System.Func<BravoNia.Model.MultiplePortModel, bool>(filter.Matches)));
                // The address is queued in pendingPorts before the port lookup, so it is added
                // even when no row matches.
                pendingPorts.Add(int.Parse(filter.SlaveAddress));
                if (port != null) {
                    port.SlaveAddress = filter.SlaveAddress;
                    port.SerialNumber = serialNumber.PadLeft(8, '0');
                    // The scale is 10 to the power of the product's decimal places, so
                    // voltageDecimal 2 passes 100. These decimals come from the fields that
                    // ApplyProductModel sets.
                    port.Vset = FormatValue(voltageSet, System.Math.Pow(10d, voltageDecimal), voltageDecimal, displayDigits, 1);
                    port.Iset = FormatValue(currentSet, System.Math.Pow(10d, currentDecimal), currentDecimal, displayDigits, 1);
                    // Input voltage always uses two decimals and four digits, whatever the
                    // product.
                    port.InputVoltage = FormatValue(inputVoltage, System.Math.Pow(10d, 2d), 2, 4, 1);
                    port.OutputVoltage = FormatValue(outputVoltage, System.Math.Pow(10d, voltageDecimal), voltageDecimal, displayDigits, 1);
                    port.OutputCurrent = FormatValue(outputCurrent, System.Math.Pow(10d, currentDecimal), currentDecimal, displayDigits, 1);
                    port.OutputPower = FormatValue(outputPower, System.Math.Pow(10d, powerDecimal), powerDecimal, displayDigits, 1);
                    port.FirmwareVersion = StringResources.StringTable.GetString(3954) + (firmware / 100d).ToString("F2");
                    port.StatusStr = this.FindResource(StringResources.StringTable.GetString(7536)).ToString();
                    port.StatusStrColor = ChangeSignalLamp(StringResources.StringTable.GetString(550));
                    // The raw 16-bit output state is stored as it is.
                    port.IsOpen = outputState;
                    SetPortModelColor(port, StringResources.StringTable.GetString(1480));
                }
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Draws one port's row as 15 columns of new controls filled from the model. Each control
        /// is named with a string-table prefix plus GridNum. Every column except 0 is placed in
        /// MultipleDataGrid at that column and at row GridNum.
        /// </summary>
        private void BuildPortRow(BravoNia.Model.MultiplePortModel port) {
            try {
                // All four control kinds are created on every pass, but only those the column uses
                // are styled and added.
                for (int column = 0; column < 15; column++) {
                    System.Windows.Controls.Label label = new System.Windows.Controls.Label();
                    System.Windows.Controls.Label lamp = new System.Windows.Controls.Label();
                    System.Windows.Controls.CheckBox checkBox = new System.Windows.Controls.CheckBox();
                    System.Windows.Controls.TextBox textBox = new System.Windows.Controls.TextBox();
                    System.Windows.Style style;
                    // Columns 1 and 2 are checkboxes, 4 is a text box, 11 is a label plus a lamp,
                    // and all others are labels; column 0 gets its own label style.
                    if (column != 1 && !(column == 2)) {
                        if (column == 0) {
                            style = (System.Windows.Style)this.FindResource(StringResources.StringTable.GetString(7572));
                            label.Style = style;
                        } else if (column == 4) {
                            style = (System.Windows.Style)this.FindResource(StringResources.StringTable.GetString(7620));
                            textBox.Style = style;
                        } else if (column == 11) {
                            style = (System.Windows.Style)this.FindResource(StringResources.StringTable.GetString(7662));
                            label.Style = style;
                            style = (System.Windows.Style)this.FindResource(StringResources.StringTable.GetString(7700));
                            lamp.Style = style;
                        } else {
                            style = (System.Windows.Style)this.FindResource(StringResources.StringTable.GetString(7662));
                            label.Style = style;
                        }
                    } else {
                        style = (System.Windows.Style)this.FindResource(StringResources.StringTable.GetString(7736));
                        checkBox.Style = style;
                    }
                    switch (column) {
                    case 0:
                        label.Width = 30d;
                        label.FontSize = 11d;
                        label.Content = port.GridNum;
                        // Column 0 goes on MultScrolCanvas instead of the grid, 30 units per row:
                        // GridNum "003" sits at top 90.
                        MultScrolCanvas.Children.Add(label);
                        System.Windows.Controls.Canvas.SetTop(label, int.Parse(port.GridNum) * 30d);
                        break;
                    case 1:
                        checkBox.Name = StringResources.StringTable.GetString(7780) + port.GridNum.ToString();
                        // Handlers are attached before IsChecked is set, so a true isRead raises
                        // OnReadChecked while the row is being built.
                        checkBox.Checked += new System.Windows.RoutedEventHandler(OnReadChecked);
                        checkBox.Unchecked += new System.Windows.RoutedEventHandler(OnReadUnchecked);
                        checkBox.IsChecked = port.isRead;
                        // Each row appends to the lists in column order: two checkboxes (read,
                        // then set) to RowCheckBoxes, one text box to RowTextBoxes, one lamp to
                        // LampLabels and eleven labels to SlaveLabels.
                        RowCheckBoxes.Add(checkBox);
                        break;
                    case 2:
                        checkBox.Name = StringResources.StringTable.GetString(7808) + port.GridNum.ToString();
                        checkBox.Checked += new System.Windows.RoutedEventHandler(OnSetChecked);
                        checkBox.Unchecked += new System.Windows.RoutedEventHandler(OnSetUnchecked);
                        checkBox.IsChecked = port.isSet;
                        RowCheckBoxes.Add(checkBox);
                        break;
                    case 3:
                        label.Name = StringResources.StringTable.GetString(7834) + port.GridNum.ToString();
                        label.Width = 81d;
                        label.Content = port.SlaveAddress;
                        SlaveLabels.Add(label);
                        break;
                    case 4:
                        textBox.Name = StringResources.StringTable.GetString(7872) + port.GridNum.ToString();
                        // Remarks edits are handled on key down, on lost focus and on double
                        // click.
                        textBox.KeyDown += new System.Windows.Input.KeyEventHandler(OnRemarksKeyDown);
                        textBox.LostFocus += new System.Windows.RoutedEventHandler(OnRemarksChanged);
                        textBox.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(OnRemarksDoubleClick);
                        textBox.Text = port.RemarksString;
                        RowTextBoxes.Add(textBox);
                        break;
                    case 5:
                        label.Name = StringResources.StringTable.GetString(7904) + port.GridNum.ToString();
                        label.Width = 65d;
                        label.Content = port.Vset;
                        SlaveLabels.Add(label);
                        break;
                    case 6:
                        label.Name = StringResources.StringTable.GetString(7926) + port.GridNum.ToString();
                        label.Width = 65d;
                        label.Content = port.Iset;
                        SlaveLabels.Add(label);
                        break;
                    case 7:
                        label.Name = StringResources.StringTable.GetString(7948) + port.GridNum.ToString();
                        label.Width = 90d;
                        label.Content = port.InputVoltage;
                        SlaveLabels.Add(label);
                        break;
                    case 8:
                        label.Name = StringResources.StringTable.GetString(7986) + port.GridNum.ToString();
                        label.Width = 100d;
                        label.Content = port.OutputVoltage;
                        SlaveLabels.Add(label);
                        break;
                    case 9:
                        label.Name = StringResources.StringTable.GetString(8026) + port.GridNum.ToString();
                        label.Width = 101d;
                        label.Content = port.OutputCurrent;
                        SlaveLabels.Add(label);
                        break;
                    case 10:
                        label.Name = StringResources.StringTable.GetString(8066) + port.GridNum.ToString();
                        label.Width = 103d;
                        label.Content = port.OutputPower;
                        SlaveLabels.Add(label);
                        break;
                    case 11:
                        lamp.Name = StringResources.StringTable.GetString(8102) + port.GridNum.ToString();
                        lamp.Width = 35d;
                        // The lamp starts with the brush ChangeSignalLamp returns for a fixed
                        // string-table entry; the status text itself goes in column 12.
                        lamp.Background = ChangeSignalLamp(StringResources.StringTable.GetString(8120));
                        // Column 11's label gets a name and a width but no content here.
                        label.Name = StringResources.StringTable.GetString(8142) + port.GridNum.ToString();
                        label.Width = 55d;
                        SlaveLabels.Add(label);
                        LampLabels.Add(lamp);
                        break;
                    case 12:
                        label.Name = StringResources.StringTable.GetString(8170) + port.GridNum.ToString();
                        label.Width = 70d;
                        label.Foreground = port.StatusStrColor;
                        label.Content = port.StatusStr;
                        SlaveLabels.Add(label);
                        break;
                    case 13:
                        label.Name = StringResources.StringTable.GetString(8196) + port.GridNum.ToString();
                        label.Width = 95d;
                        label.Content = port.SerialNumber;
                        SlaveLabels.Add(label);
                        break;
                    case 14:
                        label.Name = StringResources.StringTable.GetString(8234) + port.GridNum.ToString();
                        label.Width = 100d;
                        label.Content = port.FirmwareVersion;
                        SlaveLabels.Add(label);
                        break;
                    }
                    // Grid placement uses the parsed GridNum as the row, so device rows start at
                    // 1.
                    if (column != 0) {
                        if (column != 1 && !(column == 2)) {
                            if (!(column == 4)) {
                                // The label and the lamp share column 11's cell; the lamp is added
                                // second, so it draws on top.
                                if (column == 11) {
                                    MultipleDataGrid.Children.Add(label);
                                    System.Windows.Controls.Grid.SetColumn(label, column);
                                    System.Windows.Controls.Grid.SetRow(label, int.Parse(port.GridNum));
                                    MultipleDataGrid.Children.Add(lamp);
                                    System.Windows.Controls.Grid.SetColumn(lamp, column);
                                    System.Windows.Controls.Grid.SetRow(lamp, int.Parse(port.GridNum));
                                } else {
                                    MultipleDataGrid.Children.Add(label);
                                    System.Windows.Controls.Grid.SetColumn(label, column);
                                    System.Windows.Controls.Grid.SetRow(label, int.Parse(port.GridNum));
                                }
                            } else {
                                MultipleDataGrid.Children.Add(textBox);
                                System.Windows.Controls.Grid.SetColumn(textBox, column);
                                System.Windows.Controls.Grid.SetRow(textBox, int.Parse(port.GridNum));
                            }
                        } else {
                            MultipleDataGrid.Children.Add(checkBox);
                            System.Windows.Controls.Grid.SetColumn(checkBox, column);
                            System.Windows.Controls.Grid.SetRow(checkBox, int.Parse(port.GridNum));
                        }
                    }
                }
            } catch (System.Exception) {
            }
        }
    }
}
