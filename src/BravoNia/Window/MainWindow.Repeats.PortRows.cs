namespace BravoNia.Window
{
   public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
   {
      private void ApplyProductModel(string serialNumStr)
      {
         try
         {
            BravoNia.Model.ProductModel val;
            // Model limits and decimal places are applied only when a ProductModel with exactly
            // this serialNum exists; with no match every field keeps its previous value.
            if((val=wNIKOFE28d.Find((BravoNia.Model.ProductModel productModel)=>productModel.serialNum==serialNumStr))!=null)
            {
               currentDecimal=val.currentDecimal;
               voltageDecimal=val.voltageDecimal;
               powerDecimal=val.powerDecimal;
               double num;
               // Both the 0-suffixed limit and the plain limit get the model's maximum, so later
               // range checks and the quick-set boxes start from the same ceiling.
               maxCurrentValue0=(num=val.maxCurrentValue);
               maxCurrentValue=num;
               maxVoltageValue0=(num=val.maxVoltageValue);
               maxVoltageValue=num;
               minCurrentValue0=val.minCurrentValue;
               minVoltageValue0=val.minVoltageValue;
               SignificantDigits=val.significantDigits;
               // Zero-valued template for the multi-set text boxes: SignificantDigits zeros with
               // the separator inserted voltageDecimal or currentDecimal digits from the right.
               // With 4 significant digits and 2 decimals, "0000" becomes "00" + separator + "00".
               string text=0.ToString().PadLeft(SignificantDigits,'0');
               MultipleSetVoltageText.Text=text.Insert(SignificantDigits-voltageDecimal,DecimalSeparator);
               MultipleSetCurrentText.Text=text.Insert(SignificantDigits-currentDecimal,DecimalSeparator);
               System.Collections.Generic.List<System.Windows.Controls.TextBox> childs=FindVisualChild<System.Windows.Controls.TextBox>(MultiQuickCanvas);
               // The text boxes are picked by name substring and kept in visual-tree order. The
               // code relies on that order matching Num 1..6.
               System.Windows.Controls.TextBox[] array=System.Linq.Enumerable.ToArray<System.Windows.Controls.TextBox>(System.Linq.Enumerable.Where<System.Windows.Controls.TextBox>(childs, (System.Windows.Controls.TextBox _tbx)=>_tbx.Name.IndexOf("txtVoltage")!=-1));
               System.Windows.Controls.TextBox[] array2=System.Linq.Enumerable.ToArray<System.Windows.Controls.TextBox>(System.Linq.Enumerable.Where<System.Windows.Controls.TextBox>(childs, (System.Windows.Controls.TextBox _tbx)=>_tbx.Name.IndexOf("txtCurrent")!=-1));
               // The quick-set rows are reformatted only when exactly six items exist, because Num
               // is used as a 1-based index into the voltage and current text boxes below.
               if(QuickDataItems.Count==6)
               {
                  for(int i=0;i<6;i++)
                  {
                     int num2=int.Parse(QuickDataItems[i].Num);
                     // Num must be 1..6 to index the six boxes. A Num outside that range is
                     // skipped, and a non-numeric Num throws and is swallowed by the outer catch.
                     if(num2>=1&&num2<=6)
                     {
                        BravoNia.Model.MultiQuickData multiQuickData=QuickDataItems[i];
                        string text2;
                        // The value is reformatted against the new limits and decimals, then
                        // written to both the text box and the stored item so the screen and the
                        // data agree.
                        array[num2-1].Text=(text2=GetJudgeValue(QuickDataItems[i].Voltage,maxVoltageValue0,minVoltageValue0,voltageDecimal,SignificantDigits));
                        multiQuickData.Voltage=text2;
                        BravoNia.Model.MultiQuickData multiQuickData2=QuickDataItems[i];
                        array2[num2-1].Text=(text2=GetJudgeValue(QuickDataItems[i].Current,maxCurrentValue0,minCurrentValue0,currentDecimal,SignificantDigits));
                        multiQuickData2.Current=text2;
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
      /// An 8-byte reply is matched to a row by slave address, the first byte, zero-padded to three
      /// digits to match SlaveAddress. Bytes 2-3 form a big-endian code: 8 and 9 show the closed
      /// status, and 18 shows powering-on only when bytes 4-5 equal 1.
      /// </summary>
      private void HandleStatusFrame(byte[] rBT)
      {
         try
         {
            if(rBT.Length==8)
            {
               // With no matching port, multiplePortModel is null; the following member access
               // throws and the outer catch drops the frame.
               BravoNia.Model.MultiplePortModel multiplePortModel=System.Linq.Enumerable.FirstOrDefault<BravoNia.Model.MultiplePortModel>(System.Linq.Enumerable.Where<BravoNia.Model.MultiplePortModel>(PortModels, (BravoNia.Model.MultiplePortModel _t)=>(_t.SlaveAddress??"")==rBT[0].ToString().PadLeft(3,'0')));
               if((rBT[2]<<8|rBT[3])==8)
               {
                  multiplePortModel.StatusStr=FindResource("MULTIPLECLOSE").ToString();
               }
               else if((rBT[2]<<8|rBT[3])==9)
               {
                  multiplePortModel.StatusStr=FindResource("MULTIPLECLOSE").ToString();
               }
               else if((rBT[2]<<8|rBT[3])==18)
               {
                  if((rBT[4]<<8|rBT[5])==1)
                  {
                     multiplePortModel.StatusStr=FindResource("MULTIPLEPOWWERONING").ToString();
                  }
                  else
                  {
                     multiplePortModel.StatusStr=FindResource("MULTIPLECLOSE").ToString();
                  }
               }
               // The lamp colour and the row refresh run for every 8-byte frame, including codes
               // other than 8, 9 and 18, which leave StatusStr unchanged.
               multiplePortModel.StatusStrColor=ChangeSignalLamp("#FF1BA1E2");
               UpdatePortStatus(int.Parse(multiplePortModel.GridNum),multiplePortModel.StatusStr,multiplePortModel.StatusStrColor,"FF3E3A39",true);
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Every 8-byte reply from a known slave address sets the row to the closed status; nothing
      /// past the address byte is checked.
      /// </summary>
      private void HandleAckFrame(byte[] rBT)
      {
         try
         {
            if(rBT.Length==8)
            {
               BravoNia.Model.MultiplePortModel multiplePortModel=System.Linq.Enumerable.FirstOrDefault<BravoNia.Model.MultiplePortModel>(System.Linq.Enumerable.Where<BravoNia.Model.MultiplePortModel>(PortModels, (BravoNia.Model.MultiplePortModel _t)=>(_t.SlaveAddress??"")==rBT[0].ToString().PadLeft(3,'0')));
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
      /// Full status frame, laid out by fixed offsets: byte 0 is the address, 3-6 the serial
      /// number, 7-8 the firmware, 17-24 set and measured V/I, 25-28 power, 29-30 input voltage and
      /// 37-38 the output state. All 16-bit fields are big-endian. A frame shorter than 39 bytes
      /// throws, and the catch skips it.
      /// </summary>
      private void ParseFullStatusFrame(byte[] rBT)
      {
         try
         {
            byte b=rBT[0];
            string text=ThreeEight2Double(rBT[3],rBT[4],rBT[5],rBT[6]).ToString().PadLeft(8,'0');
            int num=rBT[7]<<8|rBT[8];
            int num2=rBT[17]<<8|rBT[18];
            int num3=rBT[19]<<8|rBT[20];
            int num4=rBT[21]<<8|rBT[22];
            int num5=rBT[23]<<8|rBT[24];
            double value=ThreeEight2Double(rBT[25],rBT[26],rBT[27],rBT[28]);
            int num6=rBT[29]<<8|rBT[30];
            _=rBT[31]<<8|rBT[32];
            int num7=rBT[37]<<8|rBT[38];
            string text2=b.ToString().PadLeft(3,'0');
            BravoNia.Model.MultiplePortModel multiplePortModel=System.Linq.Enumerable.FirstOrDefault<BravoNia.Model.MultiplePortModel>(System.Linq.Enumerable.Where<BravoNia.Model.MultiplePortModel>(PortModels, (BravoNia.Model.MultiplePortModel _t)=>(_t.SlaveAddress??"")==text2));
            // The address is recorded even when no port row matches it, so SlaveAddresses collects
            // every responding unit, duplicates included.
            SlaveAddresses.Add(int.Parse(text2));
            if(multiplePortModel!=null)
            {
               multiplePortModel.SlaveAddress=text2;
               multiplePortModel.SerialNumber=text.PadLeft(8,'0');
               multiplePortModel.Vset=NoTwoString(num2,System.Math.Pow(10.0,voltageDecimal),voltageDecimal,SignificantDigits,1);
               multiplePortModel.Iset=NoTwoString(num3,System.Math.Pow(10.0,currentDecimal),currentDecimal,SignificantDigits,1);
               // Input voltage always uses 2 decimals and 4 digits, independent of the selected
               // model. For example, raw 2400 shows as 24.00.
               multiplePortModel.InputVoltage=NoTwoString(num6,System.Math.Pow(10.0,2.0),2,4,1);
               multiplePortModel.OutputVoltage=NoTwoString(num4,System.Math.Pow(10.0,voltageDecimal),voltageDecimal,SignificantDigits,1);
               multiplePortModel.OutputCurrent=NoTwoString(num5,System.Math.Pow(10.0,currentDecimal),currentDecimal,SignificantDigits,1);
               multiplePortModel.OutputPower=NoTwoString(value,System.Math.Pow(10.0,powerDecimal),powerDecimal,SignificantDigits,1);
               // Firmware is the raw value divided by 100 with two decimals. For example, raw 110
               // gives "V1.10".
               multiplePortModel.FirmwareVersion="V"+(num/100.0).ToString("F2");
               multiplePortModel.StatusStr=FindResource("FFF42HO_CONNECT").ToString();
               multiplePortModel.StatusStrColor=ChangeSignalLamp("#FF1BA1E2");
               // IsOpen holds the raw 16-bit state. RefreshPortRow colours the lamp for 1 and 0
               // and shows grey for any other value.
               multiplePortModel.IsOpen=num7;
               UpdatePortModelOnUi(multiplePortModel,"FF3E3A39");
            }
         }
         catch(System.Exception)
         {
         }
      }

      /// <summary>
      /// Builds one grid row of 15 columns. Column 0 is the row number, placed on a separate canvas
      /// at GridNum*30 px, and columns 1-14 go into MultipleDataGrid at row GridNum. Control names
      /// are the prefix plus GridNum, and later lookups depend on them.
      /// </summary>
      private void BuildPortRow(BravoNia.Model.MultiplePortModel model)
      {
         try
         {
            for(int i=0;i<15;i++)
            {
               System.Windows.Controls.Label label=new System.Windows.Controls.Label();
               System.Windows.Controls.Label label2=new System.Windows.Controls.Label();
               System.Windows.Controls.CheckBox checkBox=new System.Windows.Controls.CheckBox();
               System.Windows.Controls.TextBox textBox=new System.Windows.Controls.TextBox();
               System.Windows.Style resource=new System.Windows.Style();
               switch(i)
               {
               // The first switch picks a style per column, and the second fills content and
               // names. Column 11 uses two labels, a status text and a lamp.
               case 1:
               case 2:
                  resource=(System.Windows.Style)FindResource("tabelChkBox");
                  checkBox.Style=resource;
                  break;
               case 0:
                  resource=(System.Windows.Style)FindResource("tabelIdLabelStyle");
                  label.Style=resource;
                  break;
               case 4:
                  resource=(System.Windows.Style)FindResource("tabelTxbStyle");
                  textBox.Style=resource;
                  break;
               case 11:
                  resource=(System.Windows.Style)FindResource("tabelLabelStyle");
                  label.Style=resource;
                  resource=(System.Windows.Style)FindResource("tabelStatusLabelStyle");
                  label2.Style=resource;
                  break;
               default:
                  resource=(System.Windows.Style)FindResource("tabelLabelStyle");
                  label.Style=resource;
                  break;
               }
               switch(i)
               {
               case 0:
                  label.Width=30.0;
                  label.FontSize=11.0;
                  label.Content=model.GridNum;
                  MultScrolCanvas.Children.Add(label);
                  System.Windows.Controls.Canvas.SetTop(label,(double)int.Parse(model.GridNum)*30.0);
                  break;
               case 1:
                  checkBox.Name="chkRead"+model.GridNum;
                  checkBox.Checked+=OnReadChecked;
                  checkBox.Unchecked+=OnReadUnchecked;
                  checkBox.IsChecked=model.isRead;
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
                  label.Name="labSlaveAddress"+model.GridNum;
                  label.Width=81.0;
                  label.Content=model.SlaveAddress;
                  IndicatorLabels.Add(label);
                  break;
               case 4:
                  textBox.Name="txtRemarks"+model.GridNum;
                  textBox.KeyDown+=OnVoltageKeyDown;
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
                  label2.Name="labCurrentStatusLamp"+model.GridNum;
                  label2.Width=35.0;
                  label2.Background=ChangeSignalLamp("#FFB2B2B2");
                  label.Name="labCurrentStatus"+model.GridNum;
                  label.Width=55.0;
                  IndicatorLabels.Add(label);
                  LampLabels.Add(label2);
                  break;
               case 12:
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
               // Column 0 was already placed on the scroll canvas, so it must not also be added to
               // the grid.
               if(i==0)
               {
                  continue;
               }
               switch(i)
               {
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
                  MultipleDataGrid.Children.Add(label2);
                  System.Windows.Controls.Grid.SetColumn(label2,i);
                  System.Windows.Controls.Grid.SetRow(label2,int.Parse(model.GridNum));
                  break;
               }
            }
         }
         catch(System.Exception)
         {
         }
      }

      private void RefreshPortRow(BravoNia.Model.MultiplePortModel model,string foreColor="#FF1BA1E2")
      {
         try
         {
            // Labels are filtered by GridNum appearing after the start of the name. A substring
            // test also matches other rows, for example "1" inside "12", so within labs the prefix
            // lookups below take the first label in list order.
            System.Collections.Generic.List<System.Windows.Controls.Label> labs=System.Linq.Enumerable.ToList<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(IndicatorLabels, (System.Windows.Controls.Label _lab)=>_lab.Name.IndexOf(model.GridNum)>0));
            System.Collections.Generic.List<System.Windows.Controls.Label> labs2=System.Linq.Enumerable.ToList<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(LampLabels, (System.Windows.Controls.Label _lab)=>_lab.Name.IndexOf(model.GridNum)>0));
            // Ten fixed updates, one per column label. First() throws when a prefix is missing,
            // which aborts the rest, including the row colour.
            for(int i=0;i<10;i++)
            {
               switch(i)
               {
               case 0:
               {
                  System.Windows.Controls.Label label10=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labVset")==0));
                  if(label10!=null)
                  {
                     label10.Content=model.Vset;
                  }
                  break;
               }
               case 1:
               {
                  System.Windows.Controls.Label label9=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labIset")==0));
                  if(label9!=null)
                  {
                     label9.Content=model.Iset;
                  }
                  break;
               }
               case 2:
               {
                  System.Windows.Controls.Label label8=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labOutputVoltage")==0));
                  if(label8!=null)
                  {
                     label8.Content=model.OutputVoltage;
                  }
                  break;
               }
               case 3:
               {
                  System.Windows.Controls.Label label7=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labOutputCurrent")==0));
                  if(label7!=null)
                  {
                     label7.Content=model.OutputCurrent;
                  }
                  break;
               }
               case 4:
               {
                  System.Windows.Controls.Label label6=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labOutputPower")==0));
                  if(label6!=null)
                  {
                     label6.Content=model.OutputPower;
                  }
                  break;
               }
               case 5:
               {
                  System.Windows.Controls.Label label5=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labInputVoltage")==0));
                  if(label5!=null)
                  {
                     label5.Content=model.InputVoltage;
                  }
                  break;
               }
               case 6:
               {
                  System.Windows.Controls.Label label4=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labSerialNumber")==0));
                  if(label4!=null)
                  {
                     label4.Content=model.SerialNumber;
                  }
                  break;
               }
               case 7:
               {
                  System.Windows.Controls.Label label3=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labFirmwareVersion")==0));
                  if(label3!=null)
                  {
                     label3.Content=model.FirmwareVersion;
                  }
                  break;
               }
               case 8:
               {
                  System.Windows.Controls.Label label2=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labStatus")==0));
                  if(label2!=null)
                  {
                     label2.Foreground=model.StatusStrColor;
                     label2.Content=model.StatusStr;
                  }
                  break;
               }
               case 9:
               {
                  // The lamp label is named labCurrentStatusLamp, so the "labCurrentStatus" prefix
                  // search in LampLabels finds it.
                  System.Windows.Controls.Label label=System.Linq.Enumerable.First<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(labs2,(System.Windows.Controls.Label _label)=>_label.Name.IndexOf("labCurrentStatus")==0));
                  if(label!=null)
                  {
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
            UpdateGridRowColor(int.Parse(model.GridNum),foreColor);
         }
         catch(System.Exception)
         {
         }
      }

      private void SetStatusLabel(int gridNum,string statusStr,System.Windows.Media.Brush statusColor,string foreColor,bool updateRowColor)
      {
         try
         {
            // The status label is found by grid row rather than by name suffix, which avoids the
            // substring ambiguity of RefreshPortRow.
            System.Windows.Controls.Label label=System.Linq.Enumerable.FirstOrDefault<System.Windows.Controls.Label>(System.Linq.Enumerable.Where<System.Windows.Controls.Label>(IndicatorLabels, (System.Windows.Controls.Label _lab)=>_lab.Name.IndexOf("labStatus")==0&&System.Windows.Controls.Grid.GetRow(_lab)==gridNum));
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
      /// Clears both containers and replaces the lookup lists, so stale labels from earlier rows
      /// are never matched by name after a rebuild.
      /// </summary>
      private void ClearGrid()
      {
         try
         {
            MultipleDataGrid.Children.Clear();
            MultScrolCanvas.Children.Clear();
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
