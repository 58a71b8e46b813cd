/*
 * Keeps a multi-port table in the main window in step with device frames and product settings.
 * Each port row is found by its slave address, written as a three-digit string such as "005".
 * Short 8-byte frames update only the status text, while a full status frame fills the whole port
 * model and passes it on to the UI. BuildPortRow makes one row of controls and records them in
 * shared lists, which RefreshPortRow and SetStatusLabel later search by name or grid row, and
 * ClearGrid empties both panels and those lists. Every method wraps its body in an empty catch, so
 * any exception ends the method quietly.
 */
namespace BravoNia.Window
{
   public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
   {
      /// <summary>
      /// Looks up a product by serial number and copies its decimal places, limits and digit count
      /// into window fields. It then resets the two multiple-set boxes to a zero template and
      /// re-checks the six quick-set voltage and current entries against the new limits. If no
      /// product matches, nothing changes.
      /// </summary>
      private void ApplyProductModel(string serialNumStr)
      {
         try
         {
            BravoNia.Model.ProductModel product;
            // List.Find returns the first product with an equal serial string, or null when there
            // is none.
            if((product=productList.Find((BravoNia.Model.ProductModel productModel)=>productModel.serialNum==serialNumStr))!=null)
            {
               currentDecimal=product.currentDecimal;
               voltageDecimal=product.voltageDecimal;
               powerDecimal=product.powerDecimal;
               // Each maximum is kept twice: the "0" field holds the product limit, and the plain
               // field starts equal to it.
               maxCurrentValue0=product.maxCurrentValue;
               maxCurrentValue=maxCurrentValue0;
               maxVoltageValue0=product.maxVoltageValue;
               maxVoltageValue=maxVoltageValue0;
               minCurrentValue0=product.minCurrentValue;
               minVoltageValue0=product.minVoltageValue;
               SignificantDigits=product.significantDigits;
               // 0.ToString() is "0", padded to SignificantDigits zeros. For example, with 4
               // digits and voltageDecimal 2, "0000" becomes "00" + DecimalSeparator + "00". If
               // the decimals exceed the digit count, Insert gets a negative index and throws.
               string zeros=0.ToString().PadLeft(SignificantDigits,'0');
               MultipleSetVoltageText.Text=zeros.Insert(SignificantDigits-voltageDecimal,DecimalSeparator);
               MultipleSetCurrentText.Text=zeros.Insert(SignificantDigits-currentDecimal,DecimalSeparator);
               // The voltage and current boxes are picked by name substring, and their array order
               // is whatever order FindVisualChild returns. Slot n uses the (n-1)th box in that
               // order.
               System.Collections.Generic.List<System.Windows.Controls.TextBox> boxes=FindVisualChild<System.Windows.Controls.TextBox>(MultiQuickCanvas);
               System.Windows.Controls.TextBox[] voltageBoxes=System.Linq.Enumerable.ToArray<System.Windows.Controls.TextBox>(System.Linq.Enumerable.Where<System.Windows.Controls.TextBox>(boxes, (System.Windows.Controls.TextBox box)=>box.Name.IndexOf("txtVoltage")!=-1));
               System.Windows.Controls.TextBox[] currentBoxes=System.Linq.Enumerable.ToArray<System.Windows.Controls.TextBox>(System.Linq.Enumerable.Where<System.Windows.Controls.TextBox>(boxes, (System.Windows.Controls.TextBox box)=>box.Name.IndexOf("txtCurrent")!=-1));
               // The re-check runs only when there are exactly six quick items. Any other count
               // leaves the boxes and items untouched.
               if(QuickDataItems.Count==6)
               {
                  for(int i=0;i<6;i++)
                  {
                     // Num must parse as an integer. A non-numeric Num throws and stops the loop,
                     // which leaves earlier slots updated and later ones not.
                     int slot=int.Parse(QuickDataItems[i].Num);
                     if(slot>=1&&slot<=6)
                     {
                        BravoNia.Model.MultiQuickData multiQuickData=QuickDataItems[i];
                        string judged;
                        // GetJudgeValue gets the stored value, the product limits, the decimals
                        // and the digit count. Its result is written both to the box and back into
                        // the quick item, so the two stay equal.
                        voltageBoxes[slot-1].Text=(judged=GetJudgeValue(QuickDataItems[i].Voltage,maxVoltageValue0,minVoltageValue0,voltageDecimal,SignificantDigits));
                        multiQuickData.Voltage=judged;
                        currentBoxes[slot-1].Text=(judged=GetJudgeValue(QuickDataItems[i].Current,maxCurrentValue0,minCurrentValue0,currentDecimal,SignificantDigits));
                        multiQuickData.Current=judged;
                     }
                  }
               }
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Handles an 8-byte status reply. The register in bytes 2-3 picks the status text for the
      /// port row whose slave address equals byte 0. Frames of any other length are ignored.
      /// </summary>
      private void HandleStatusFrame(byte[] frame)
      {
         try
         {
            if(frame.Length==8)
            {
               // Byte 0 is formatted as three digits to match the stored address, so byte 5
               // matches "005". If no row matches, the model is null, and the next assignment
               // throws into the empty catch.
               BravoNia.Model.MultiplePortModel multiplePortModel=System.Linq.Enumerable.FirstOrDefault<BravoNia.Model.MultiplePortModel>(System.Linq.Enumerable.Where<BravoNia.Model.MultiplePortModel>(PortModels, (BravoNia.Model.MultiplePortModel item)=>(item.SlaveAddress??"")==frame[0].ToString().PadLeft(3,'0')));
               // Bytes 2-3 form a big-endian 16-bit value. For example, 0x00, 0x12 gives 18.
               // Values other than 8, 9 and 18 keep the previous StatusStr, but the color and UI
               // update below still run.
               if((frame[2]<<8|frame[3])==8)
               {
                  multiplePortModel.StatusStr=FindResource("MULTIPLECLOSE").ToString();
               }
               else if((frame[2]<<8|frame[3])==9)
               {
                  multiplePortModel.StatusStr=FindResource("MULTIPLECLOSE").ToString();
               }
               else if((frame[2]<<8|frame[3])==18)
               {
                  // Under register 18, bytes 4-5 decide the text. A value of 1 selects one
                  // resource string, and any other value selects the same text as registers 8 and
                  // 9.
                  if((frame[4]<<8|frame[5])==1)
                  {
                     multiplePortModel.StatusStr=FindResource("MULTIPLEPOWWERONING").ToString();
                  }
                  else
                  {
                     multiplePortModel.StatusStr=FindResource("MULTIPLECLOSE").ToString();
                  }
               }
               multiplePortModel.StatusStrColor=ChangeSignalLamp("#FF1BA1E2");
               // GridNum must parse as an integer. It is the row number that UpdatePortStatus
               // receives.
               UpdatePortStatus(int.Parse(multiplePortModel.GridNum),multiplePortModel.StatusStr,multiplePortModel.StatusStrColor,"FF3E3A39",true);
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Handles an 8-byte acknowledgement. Whatever the register, it sets the matching row's
      /// status to the same resource text and color, then pushes the row to the UI.
      /// </summary>
      private void HandleAckFrame(byte[] frame)
      {
         try
         {
            if(frame.Length==8)
            {
               BravoNia.Model.MultiplePortModel multiplePortModel=System.Linq.Enumerable.FirstOrDefault<BravoNia.Model.MultiplePortModel>(System.Linq.Enumerable.Where<BravoNia.Model.MultiplePortModel>(PortModels, (BravoNia.Model.MultiplePortModel item)=>(item.SlaveAddress??"")==frame[0].ToString().PadLeft(3,'0')));
               multiplePortModel.StatusStr=FindResource("MULTIPLECLOSE").ToString();
               multiplePortModel.StatusStrColor=ChangeSignalLamp("#FF1BA1E2");
               UpdatePortStatus(int.Parse(multiplePortModel.GridNum),multiplePortModel.StatusStr,multiplePortModel.StatusStrColor,"FF3E3A39",true);
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Decodes a full status frame at fixed byte offsets, with 16-bit fields read high byte
      /// first. The highest index read is 38, so a frame shorter than 39 bytes throws before any
      /// model changes.
      /// </summary>
      private void ParseFullStatusFrame(byte[] frame)
      {
         try
         {
            byte address=frame[0];
            string serialNumber=BytesToNumber(frame[3],frame[4],frame[5],frame[6]).ToString().PadLeft(8,'0');
            // For example, bytes 0x01, 0x02 give 258, which later shows as "V2.58".
            int firmware=frame[7]<<8|frame[8];
            int voltageSet=frame[17]<<8|frame[18];
            int currentSet=frame[19]<<8|frame[20];
            int outputVoltage=frame[21]<<8|frame[22];
            int outputCurrent=frame[23]<<8|frame[24];
            double outputPower=BytesToNumber(frame[25],frame[26],frame[27],frame[28]);
            int inputVoltage=frame[29]<<8|frame[30];
            int outputState=frame[37]<<8|frame[38];
            string slaveAddress=address.ToString().PadLeft(3,'0');
            BravoNia.Model.MultiplePortModel multiplePortModel=System.Linq.Enumerable.FirstOrDefault<BravoNia.Model.MultiplePortModel>(System.Linq.Enumerable.Where<BravoNia.Model.MultiplePortModel>(PortModels, (BravoNia.Model.MultiplePortModel item)=>(item.SlaveAddress??"")==slaveAddress));
            // The address is added on every call, before the null check, so it is recorded even
            // when no row matches.
            SlaveAddresses.Add(int.Parse(slaveAddress));
            if(multiplePortModel!=null)
            {
               // The address reassigned here is the same one the lookup matched on.
               multiplePortModel.SlaveAddress=slaveAddress;
               multiplePortModel.SerialNumber=serialNumber.PadLeft(8,'0');
               // FormatValue receives the raw integer, the scale factor 10^decimals, the decimal
               // count, the digit count and 1. For example, voltageDecimal 2 gives a scale of 100.
               multiplePortModel.Vset=FormatValue(voltageSet,System.Math.Pow(10.0,voltageDecimal),voltageDecimal,SignificantDigits,1);
               multiplePortModel.Iset=FormatValue(currentSet,System.Math.Pow(10.0,currentDecimal),currentDecimal,SignificantDigits,1);
               // Input voltage ignores the product settings and always uses 2 decimals and 4
               // digits.
               multiplePortModel.InputVoltage=FormatValue(inputVoltage,System.Math.Pow(10.0,2.0),2,4,1);
               multiplePortModel.OutputVoltage=FormatValue(outputVoltage,System.Math.Pow(10.0,voltageDecimal),voltageDecimal,SignificantDigits,1);
               multiplePortModel.OutputCurrent=FormatValue(outputCurrent,System.Math.Pow(10.0,currentDecimal),currentDecimal,SignificantDigits,1);
               multiplePortModel.OutputPower=FormatValue(outputPower,System.Math.Pow(10.0,powerDecimal),powerDecimal,SignificantDigits,1);
               // Firmware is the raw value divided by 100 with two decimals. For example, raw 110
               // gives "V1.10".
               multiplePortModel.FirmwareVersion="V"+(firmware/100.0).ToString("F2");
               multiplePortModel.StatusStr=FindResource("FFF42HO_CONNECT").ToString();
               multiplePortModel.StatusStrColor=ChangeSignalLamp("#FF1BA1E2");
               // The raw output-state word is stored unchanged. RefreshPortRow gives 1 and 0 their
               // own lamp colors and treats every other value as a third case.
               multiplePortModel.IsOpen=outputState;
               UpdatePortModelOnUi(multiplePortModel,"FF3E3A39");
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Creates the controls for one table row from the model. It adds them to MultipleDataGrid at
      /// row GridNum and records them in the shared lists that the refresh methods search.
      /// </summary>
      private void BuildPortRow(BravoNia.Model.MultiplePortModel model)
      {
         try
         {
            // Index i is both the grid column and the selector for which control this column uses.
            for(int i=0;i<15;i++)
            {
               // All four controls are created on each pass. Only the one or two that the switches
               // place in a panel are shown, and the rest are dropped.
               System.Windows.Controls.Label label=new System.Windows.Controls.Label();
               System.Windows.Controls.Label lamp=new System.Windows.Controls.Label();
               System.Windows.Controls.CheckBox checkBox=new System.Windows.Controls.CheckBox();
               System.Windows.Controls.TextBox textBox=new System.Windows.Controls.TextBox();
               System.Windows.Style style;
               switch(i)
               {
               case 1:
               case 2:
                  style=(System.Windows.Style)FindResource("tabelChkBox");
                  checkBox.Style=style;
                  break;
               case 0:
                  style=(System.Windows.Style)FindResource("tabelIdLabelStyle");
                  label.Style=style;
                  break;
               case 4:
                  style=(System.Windows.Style)FindResource("tabelTxbStyle");
                  textBox.Style=style;
                  break;
               case 11:
                  style=(System.Windows.Style)FindResource("tabelLabelStyle");
                  label.Style=style;
                  style=(System.Windows.Style)FindResource("tabelStatusLabelStyle");
                  lamp.Style=style;
                  break;
               default:
                  style=(System.Windows.Style)FindResource("tabelLabelStyle");
                  label.Style=style;
                  break;
               }
               // This switch gives each control its name, size, content, handlers and list. The
               // names are a fixed prefix plus GridNum.
               switch(i)
               {
               case 0:
                  label.Width=30.0;
                  label.FontSize=11.0;
                  label.Content=model.GridNum;
                  MultScrolCanvas.Children.Add(label);
                  // The id label goes on the scroll canvas, not the grid, at GridNum × 30. For
                  // example, GridNum "3" gives a top of 90.
                  System.Windows.Controls.Canvas.SetTop(label,int.Parse(model.GridNum)*30.0);
                  break;
               case 1:
                  checkBox.Name="chkRead"+model.GridNum;
                  // Handlers are attached before IsChecked is set. Setting it to true then raises
                  // Checked, so OnReadChecked runs while the row is still being built.
                  checkBox.Checked+=OnReadChecked;
                  checkBox.Unchecked+=OnReadUnchecked;
                  checkBox.IsChecked=model.isRead;
                  // Both checkbox kinds share one list and are told apart only by their
                  // "chkRead"/"chkSet" name prefix.
                  CheckBoxes.Add(checkBox);
                  break;
               case 2:
                  checkBox.Name="chkSet"+model.GridNum;
                  checkBox.Checked+=OnSetChecked;
                  checkBox.Unchecked+=OnSetUnchecked;
                  checkBox.IsChecked=model.isSet;
                  CheckBoxes.Add(checkBox);
                  break;
               case 3:
                  // RefreshPortRow finds these labels by the name prefix, and IndicatorLabels is
                  // the list it searches.
                  label.Name="labSlaveAddress"+model.GridNum;
                  label.Width=81.0;
                  label.Content=model.SlaveAddress;
                  IndicatorLabels.Add(label);
                  break;
               case 4:
                  // The remarks box saves its text through the key-down and lost-focus handlers.
                  // Its initial text is set after they are attached.
                  textBox.Name="txtRemarks"+model.GridNum;
                  textBox.KeyDown+=OnRemarksKeyDown;
                  textBox.LostFocus+=OnRemarkChanged;
                  textBox.MouseDoubleClick+=txtRemarks_MouseDoubleClick;
                  textBox.Text=model.RemarksString;
                  RemarkBoxes.Add(textBox);
                  break;
               case 5:
                  label.Name="labVset"+model.GridNum;
                  label.Width=65.0;
                  label.Content=model.Vset;
                  IndicatorLabels.Add(label);
                  break;
               case 6:
                  label.Name="labIset"+model.GridNum;
                  label.Width=65.0;
                  label.Content=model.Iset;
                  IndicatorLabels.Add(label);
                  break;
               case 7:
                  label.Name="labInputVoltage"+model.GridNum;
                  label.Width=90.0;
                  label.Content=model.InputVoltage;
                  IndicatorLabels.Add(label);
                  break;
               case 8:
                  label.Name="labOutputVoltage"+model.GridNum;
                  label.Width=100.0;
                  label.Content=model.OutputVoltage;
                  IndicatorLabels.Add(label);
                  break;
               case 9:
                  label.Name="labOutputCurrent"+model.GridNum;
                  label.Width=101.0;
                  label.Content=model.OutputCurrent;
                  IndicatorLabels.Add(label);
                  break;
               case 10:
                  label.Name="labOutputPower"+model.GridNum;
                  label.Width=103.0;
                  label.Content=model.OutputPower;
                  IndicatorLabels.Add(label);
                  break;
               case 11:
                  // The lamp name starts with "labCurrentStatus", and that prefix is what
                  // RefreshPortRow looks for in LampLabels. The plain status-text label with the
                  // same prefix goes to IndicatorLabels instead.
                  lamp.Name="labCurrentStatusLamp"+model.GridNum;
                  lamp.Width=35.0;
                  lamp.Background=ChangeSignalLamp("#FFB2B2B2");
                  label.Name="labCurrentStatus"+model.GridNum;
                  label.Width=55.0;
                  IndicatorLabels.Add(label);
                  LampLabels.Add(lamp);
                  break;
               case 12:
                  // SetStatusLabel finds this label by its "labStatus" prefix together with its
                  // grid row, not by GridNum in the name.
                  label.Name="labStatus"+model.GridNum;
                  label.Width=70.0;
                  label.Foreground=model.StatusStrColor;
                  label.Content=model.StatusStr;
                  IndicatorLabels.Add(label);
                  break;
               case 13:
                  label.Name="labSerialNumber"+model.GridNum;
                  label.Width=95.0;
                  label.Content=model.SerialNumber;
                  IndicatorLabels.Add(label);
                  break;
               case 14:
                  label.Name="labFirmwareVersion"+model.GridNum;
                  label.Width=100.0;
                  label.Content=model.FirmwareVersion;
                  IndicatorLabels.Add(label);
                  break;
               }
               // Column 0 is already on the canvas, so it skips grid placement.
               if(i==0)
               {
                  continue;
               }
               switch(i)
               {
               // Every label column except 0 and 11 ends up here, placed at column i and row
               // GridNum.
               default:
                  MultipleDataGrid.Children.Add(label);
                  System.Windows.Controls.Grid.SetColumn(label,i);
                  System.Windows.Controls.Grid.SetRow(label,int.Parse(model.GridNum));
                  break;
               case 1:
               case 2:
                  MultipleDataGrid.Children.Add(checkBox);
                  System.Windows.Controls.Grid.SetColumn(checkBox,i);
                  System.Windows.Controls.Grid.SetRow(checkBox,int.Parse(model.GridNum));
                  break;
               case 4:
                  MultipleDataGrid.Children.Add(textBox);
                  System.Windows.Controls.Grid.SetColumn(textBox,i);
                  System.Windows.Controls.Grid.SetRow(textBox,int.Parse(model.GridNum));
                  break;
               case 11:
                  MultipleDataGrid.Children.Add(label);
                  System.Windows.Controls.Grid.SetColumn(label,i);
                  System.Windows.Controls.Grid.SetRow(label,int.Parse(model.GridNum));
                  // Label and lamp share one cell. The lamp is added second, so it comes later in
                  // the children order and draws above the label.
                  MultipleDataGrid.Children.Add(lamp);
                  System.Windows.Controls.Grid.SetColumn(lamp,i);
                  System.Windows.Controls.Grid.SetRow(lamp,int.Parse(model.GridNum));
                  break;
               }
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Copies the model's formatted values, status and output state into the row's existing
      /// labels, then recolors the row. Rows must already exist from BuildPortRow, because no
      /// controls are created here.
      /// </summary>
      private void RefreshPortRow(BravoNia.Model.MultiplePortModel model,string foreColor="#FF1BA1E2")
      {
         try
         {
            // Labels are filtered by GridNum appearing after the start of the name. A substring
            // test also matches other rows, for example "1" inside "12", so within rowLabels the
            // prefix lookups below take the first label in list order.
            System.Collections.Generic.List<System.Windows.Controls.Label> rowLabels=System.Linq.Enumerable.ToList<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(IndicatorLabels, (System.Windows.Controls.Label item)=>item.Name.IndexOf(model.GridNum)>0));
            System.Collections.Generic.List<System.Windows.Controls.Label> rowLamps=System.Linq.Enumerable.ToList<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(LampLabels, (System.Windows.Controls.Label item)=>item.Name.IndexOf(model.GridNum)>0));
            // Each of the ten cases updates a single field, so their order does not matter.
            for(int i=0;i<10;i++)
            {
               switch(i)
               {
               case 0:
               {
                  // Enumerable.First throws when nothing matches, which skips the remaining cases
                  // and the row color update through the catch.
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labVset")==0));
                  if(label!=null)
                  {
                     label.Content=model.Vset;
                  }
                  break;
               }
               case 1:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labIset")==0));
                  if(label!=null)
                  {
                     label.Content=model.Iset;
                  }
                  break;
               }
               case 2:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labOutputVoltage")==0));
                  if(label!=null)
                  {
                     label.Content=model.OutputVoltage;
                  }
                  break;
               }
               case 3:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labOutputCurrent")==0));
                  if(label!=null)
                  {
                     label.Content=model.OutputCurrent;
                  }
                  break;
               }
               case 4:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labOutputPower")==0));
                  if(label!=null)
                  {
                     label.Content=model.OutputPower;
                  }
                  break;
               }
               case 5:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labInputVoltage")==0));
                  if(label!=null)
                  {
                     label.Content=model.InputVoltage;
                  }
                  break;
               }
               case 6:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labSerialNumber")==0));
                  if(label!=null)
                  {
                     label.Content=model.SerialNumber;
                  }
                  break;
               }
               case 7:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labFirmwareVersion")==0));
                  if(label!=null)
                  {
                     label.Content=model.FirmwareVersion;
                  }
                  break;
               }
               case 8:
               {
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLabels,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labStatus")==0));
                  if(label!=null)
                  {
                     label.Foreground=model.StatusStrColor;
                     label.Content=model.StatusStr;
                  }
                  break;
               }
               case 9:
               {
                  // The lamp list is searched here, so the label found is the
                  // "labCurrentStatusLamp" control.
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(rowLamps,(System.Windows.Controls.Label item)=>item.Name.IndexOf("labCurrentStatus")==0));
                  if(label!=null)
                  {
                     // IsOpen 1 and 0 each get their own color. Any other value, such as a default
                     // before the first full frame, gets the grey used at row creation.
                     if(model.IsOpen==1)
                     {
                        label.Background=ChangeSignalLamp("#FFF90B0B");
                     }
                     else if(model.IsOpen==0)
                     {
                        label.Background=ChangeSignalLamp("#FF890808");
                     }
                     else
                     {
                        label.Background=ChangeSignalLamp("#FFB2B2B2");
                     }
                  }
                  break;
               }
               }
            }
            // The row color is applied only after all ten cases have run without throwing.
            UpdateGridRowColor(int.Parse(model.GridNum),foreColor);
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Sets the status text and color for one grid row, and recolors the row only when asked.
      /// Unlike RefreshPortRow, it needs no model.
      /// </summary>
      private void SetStatusLabel(int gridNum,string statusStr,System.Windows.Media.Brush statusColor,string foreColor,bool updateRowColor)
      {
         try
         {
            // Matching on the grid row avoids the substring overlap between row numbers such as 1
            // and 12. If no label matches, only the row color step can run.
            System.Windows.Controls.Label label=System.Linq.Enumerable.FirstOrDefault<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(IndicatorLabels, (System.Windows.Controls.Label item)=>item.Name.IndexOf("labStatus")==0&&System.Windows.Controls.Grid.GetRow(item)==gridNum));
            if(label!=null)
            {
               label.Foreground=statusColor;
               label.Content=statusStr;
            }
            if(updateRowColor)
            {
               UpdateGridRowColor(gridNum,foreColor);
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Removes every row control from both panels and starts empty lookup lists. BuildPortRow
      /// must run again before the refresh methods can find any row.
      /// </summary>
      private void ClearGrid()
      {
         try
         {
            MultipleDataGrid.Children.Clear();
            MultScrolCanvas.Children.Clear();
            // New lists are assigned instead of clearing the old ones, so any code still holding
            // the old lists keeps the removed controls.
            IndicatorLabels=new System.Collections.Generic.List<System.Windows.Controls.Label>();
            CheckBoxes=new System.Collections.Generic.List<System.Windows.Controls.CheckBox>();
            RemarkBoxes=new System.Collections.Generic.List<System.Windows.Controls.TextBox>();
            LampLabels=new System.Collections.Generic.List<System.Windows.Controls.Label>();
         }
         catch(System.Exception)
         {
         }
      }
   }
}
