/*
 * Reply frames from a serially connected device are turned into WPF UI updates, with the handler
 * chosen by total frame length and, for 8-byte frames, by the 16-bit code in bytes 2-3.
 * HandleResponse reads 7-, 13-, 15- and 25-byte replies carrying brightness, preset group values,
 * device identity and calibration words, and the identity branch sends a follow-up request whose
 * 7-byte answer re-enables the UI. HandleStatusFrame, HandleSettingsAck and FrameState.Process
 * react to 8-byte echoes by setting lamps, restarting polling or starting test routines.
 * QueueFrameProcessing and DispatchFrame hand frames to the window's Dispatcher so that controls
 * are touched on its thread. The three handlers and Process catch and discard any exception, so a
 * short frame stops an update partway with no error shown.
 */
using System;
namespace
BravoNia.Window
{
using BravoNia.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
{

    /// <summary>
    /// Each branch assumes a fixed layout in which every value is a big-endian 16-bit pair starting
    /// at byte 3. An exact length that has no branch, such as 8, is ignored.
    /// </summary>
    private void HandleResponse(byte[] a)
    {
        try
        {
            // The 7-byte reply ends the wait that the identification branch opens at
            // isAwaitingReply. It then sets the brightness and unlocks the canvases and buttons,
            // and starts polling.
            if (a.Length == 7)
            {
                this.responseTimer.Stop();
                this.isAwaitingReply = false;
                // Big-endian join: a[3]=0x01 and a[4]=0x2C give 256+44 = 300 on the slider.
                int num = ((a[3] << 8) | a[4]);
                this.BrightSlider.Value = num;
                this.AllCanvas.IsEnabled = true;
                this.BasicCanvas.IsEnabled = true;
                this.OutMsgCanvas.IsEnabled = true;
                this.SeniorButton.IsEnabled = true;
                this.BasicButton.IsEnabled = true;
                this.SeniorCanvas.IsEnabled = true;
                this.pollTimer.Start();
                this.isPollRunning = true;
            }
            else
            {
                // A 15-byte frame means two things. If CommandState is 1 it is a preset group read
                // that carries a current-range flag. Otherwise it is the device identification
                // reply.
                if (a.Length == 15)
                {
                    if (this.CommandState == 1)
                    {
                        // CommandState is reset first, so the next 15-byte frame falls through to
                        // the identification branch unless CommandState is set to 1 again.
                        this.CommandState = 0;
                        this.shortcutArrayWindow.Owner = this;
                        this.shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        this.shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = System.Windows.Visibility.Visible;
                        // Bytes 11-12 are the range flag. Zero selects 4 current decimals and a
                        // 6.1 limit. Any nonzero value selects 3 decimals and 12.1. Both set
                        // maxCurrentValue0 and replace the product value stored by the
                        // identification branch.
                        int num = ((a[11] << 8) | a[12]);
                        if (num == 0)
                        {
                            this.currentDecimalGroup = 4;
                            this.maxCurrentValue0 = 6.1;
                            this.shortcutArrayWindow.GroupIoutRangeButton.Content = StringResources.StringTable.GetString(4040);
                        }
                        else
                        {
                            this.currentDecimalGroup = 3;
                            this.maxCurrentValue0 = 12.1;
                            this.shortcutArrayWindow.GroupIoutRangeButton.Content = StringResources.StringTable.GetString(4052);
                        }
                        num = ((a[3] << 8) | a[4]);
                        // The scale passed is 10 raised to the decimal count, so a voltageDecimal
                        // of 2 gives 100. Voltage fields use voltageDecimal and current fields use
                        // currentDecimalGroup.
                        string text = this.FormatValue(num, Math.Pow(10.0, this.voltageDecimal), this.voltageDecimal, this.displayDigits, 1);
                        this.shortcutArrayWindow.UsetDataTextW.Text = text;
                        this.shortcutArrayWindow.u_setText.Text = text;
                        // Bytes 5-6 are the set current. Bytes 7-8 are the voltage protection
                        // value and bytes 9-10 the current protection value. Each goes into both
                        // the editable field and the matching display field.
                        num = ((a[5] << 8) | a[6]);
                        text = this.FormatValue(num, Math.Pow(10.0, this.currentDecimalGroup), this.currentDecimalGroup, this.displayDigits, 1);
                        this.shortcutArrayWindow.IsetDataTextW.Text = text;
                        this.shortcutArrayWindow.i_setText.Text = text;
                        num = ((a[7] << 8) | a[8]);
                        text = this.FormatValue(num, Math.Pow(10.0, this.voltageDecimal), this.voltageDecimal, this.displayDigits, 1);
                        this.shortcutArrayWindow.SovpDataTextW.Text = text;
                        this.shortcutArrayWindow.s_ovpText.Text = text;
                        num = ((a[9] << 8) | a[10]);
                        text = this.FormatValue(num, Math.Pow(10.0, this.currentDecimalGroup), this.currentDecimalGroup, this.displayDigits, 1);
                        this.shortcutArrayWindow.SocpDataTextW.Text = text;
                        this.shortcutArrayWindow.s_ocpText.Text = text;
                        this.shortcutArrayWindow.DataNum.Content = StringResources.StringTable.GetString(4066) + this.groupNumber.ToString();
                        this.shortcutArrayWindow.Owner = this;
                        this.shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        // ShowDialog does not return until the group window closes, so this branch
                        // ends only after the user is done with it.
                        this.shortcutArrayWindow.ShowDialog();
                    }
                    else
                    {
                        // In the identification reply, bytes 3-4 give the product code, bytes 5-8
                        // the serial number and bytes 9-10 the firmware version in hundredths.
                        this.responseTimer.Stop();
                        this.WifiLockText.Content = this.FindResource(StringResources.StringTable.GetString(3884)).ToString();
                        this.WifiButtonLamp.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(634));
                        this.isWifiLocked = true;
                        this.productCode = (a[3] << 8 | a[4]).ToString();
                        // The firmware word is divided by 100 before formatting, so bytes 0x00
                        // 0x7B give 123 / 100 = 1.23 ahead of the format string and the character
                        // swap.
                        this.currentFirmwareVersion = StringResources.StringTable.GetString(3954) + ((a[9] << 8 | a[10]) / 100.0).ToString(StringResources.StringTable.GetString(3960)).Replace(StringResources.StringTable.GetString(1422), StringResources.StringTable.GetString(1314));
                        // The four serial bytes are merged by BytesToNumber and left-padded with
                        // zeros to eight characters, so a value of 1234 shows as "00001234".
                        this.deviceSerialNumber = this.BytesToNumber(a[5], a[6], a[7], a[8]).ToString().PadLeft(8, '0');
                        // MatchesProductCode picks the list entry for the code in productCode.
                        // With no match the connection is reset and a message is shown, and no
                        // decimals or limits are loaded.
                        this.selectedProduct = this.productList.Find(this.MatchesProductCode);
                        if (this.selectedProduct == null)
                        {
                            this.ResetConnection();
                            this.ShowMessage(StringResources.StringTable.GetString(1136), StringResources.StringTable.GetString(3968));
                        }
                        else
                        {
                            // Decimal counts and limits come from the matched product. The
                            // maximums are written both to the working fields and to the fields
                            // ending in 0. ApplyProductLimits runs only after every field is set.
                            this.currentDecimal = this.selectedProduct.currentDecimal;
                            this.voltageDecimal = this.selectedProduct.voltageDecimal;
                            this.powerDecimal = this.selectedProduct.powerDecimal;
                            this.maxCurrentValue0 = (this.maxCurrentValue = this.selectedProduct.maxCurrentValue);
                            this.maxVoltageValue0 = (this.maxVoltageValue = this.selectedProduct.maxVoltageValue);
                            this.minCurrentValue0 = this.selectedProduct.minCurrentValue;
                            this.minVoltageValue0 = this.selectedProduct.minVoltageValue;
                            this.ApplyProductLimits();
                            // The flag is raised before the send so that it is already true when
                            // the 7-byte reply arrives and clears it. Bytes 2-3 of this request
                            // hold 72, the same code HandleStatusFrame maps to brightness.
                            this.isAwaitingReply = true;
                            byte[] request = new byte[]
                            {
                                1,
                                3,
                                0,
                                72,
                                0,
                                1,
                                0,
                                0
                            };
                            this.SendPortData(request, true, true);
                        }
                    }
                }
                else
                {
                    // The 13-byte group reply uses the layout of the 15-byte one but has no range
                    // flag. The range button is hidden and current fields use the product's
                    // currentDecimal instead of currentDecimalGroup.
                    if (a.Length == 13)
                    {
                        this.shortcutArrayWindow.Owner = this;
                        this.shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        this.shortcutArrayWindow.GroupIoutRangeButtonBorder.Visibility = System.Windows.Visibility.Collapsed;
                        int num = ((a[3] << 8) | a[4]);
                        string text = this.FormatValue(num, Math.Pow(10.0, this.voltageDecimal), this.voltageDecimal, this.displayDigits, 1);
                        this.shortcutArrayWindow.UsetDataTextW.Text = text;
                        this.shortcutArrayWindow.u_setText.Text = text;
                        num = ((a[5] << 8) | a[6]);
                        text = this.FormatValue(num, Math.Pow(10.0, this.currentDecimal), this.currentDecimal, this.displayDigits, 1);
                        this.shortcutArrayWindow.IsetDataTextW.Text = text;
                        this.shortcutArrayWindow.i_setText.Text = text;
                        num = ((a[7] << 8) | a[8]);
                        text = this.FormatValue(num, Math.Pow(10.0, this.voltageDecimal), this.voltageDecimal, this.displayDigits, 1);
                        this.shortcutArrayWindow.SovpDataTextW.Text = text;
                        this.shortcutArrayWindow.s_ovpText.Text = text;
                        num = ((a[9] << 8) | a[10]);
                        text = this.FormatValue(num, Math.Pow(10.0, this.currentDecimal), this.currentDecimal, this.displayDigits, 1);
                        this.shortcutArrayWindow.SocpDataTextW.Text = text;
                        this.shortcutArrayWindow.s_ocpText.Text = text;
                        this.shortcutArrayWindow.DataNum.Content = StringResources.StringTable.GetString(4066) + this.groupNumber.ToString();
                        this.shortcutArrayWindow.Owner = this;
                        this.shortcutArrayWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        this.shortcutArrayWindow.ShowDialog();
                    }
                    else
                    {
                        // Ten calibration words fill bytes 3-22. They are shown raw with scale 1,
                        // no decimals and four digits. Bytes 23-24 are not read.
                        if (a.Length == 25)
                        {
                            this.OutVoltageZeroText.Text = this.FormatValue(a[3] << 8 | a[4], 1.0, 0, 4, 1);
                            this.OutVoltageScaleText.Text = this.FormatValue(a[5] << 8 | a[6], 1.0, 0, 4, 1);
                            this.BackVoltageZeroText.Text = this.FormatValue(a[7] << 8 | a[8], 1.0, 0, 4, 1);
                            this.BackVoltageScaleText.Text = this.FormatValue(a[9] << 8 | a[10], 1.0, 0, 4, 1);
                            this.OutCurrentZeroText.Text = this.FormatValue(a[11] << 8 | a[12], 1.0, 0, 4, 1);
                            this.OutCurrentScaleText.Text = this.FormatValue(a[13] << 8 | a[14], 1.0, 0, 4, 1);
                            this.BackCurrentZeroText.Text = this.FormatValue(a[15] << 8 | a[16], 1.0, 0, 4, 1);
                            this.BackCurrentScaleText.Text = this.FormatValue(a[17] << 8 | a[18], 1.0, 0, 4, 1);
                            this.OutCurrentZero12AText.Text = this.FormatValue(a[19] << 8 | a[20], 1.0, 0, 4, 1);
                            this.OutCurrentScale12AText.Text = this.FormatValue(a[21] << 8 | a[22], 1.0, 0, 4, 1);
                            this.CheckLamp.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1560));
                            this.pollTimer.Start();
                            this.isPollRunning = true;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Only 8-byte frames are handled here. Bytes 2-3 form the code that picks the branch, and
    /// bytes 4-5 carry a value where one is needed. Unlisted codes do nothing.
    /// </summary>
    private void HandleStatusFrame(byte[] a)
    {
        try
        {
            if (a.Length == 8)
            {
                Style style;
                // Code 19 only lights the quick lamp. Code 54 restarts polling and lights the
                // check lamp. Codes 55 to 62 inclusive do the same and also reload calibration.
                if ((a[2] << 8 | a[3]) == 19)
                {
                    this.quickLamp.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1560));
                }
                else if ((a[2] << 8 | a[3]) == 54)
                {
                    this.pollTimer.Start();
                    this.isPollRunning = true;
                    this.CheckLamp.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1560));
                }
                else if ((a[2] << 8 | a[3]) >= 55 && (a[2] << 8 | a[3]) <= 62)
                {
                    this.CheckLamp.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1560));
                    this.pollTimer.Start();
                    this.isPollRunning = true;
                    this.ReloadCalibration();
                }
                else if ((a[2] << 8 | a[3]) == 18)
                {
                    // Code 18 reports output state. A value of 0 means off and any other value
                    // means on. Lamp colour and button style resource keys are chosen to match.
                    if ((a[4] << 8 | a[5]) == 0)
                    {
                        this.isOutputOn = false;
                        this.OpenBorder.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(600));
                        style = (Style)this.FindResource(StringResources.StringTable.GetString(1628));
                        this.OpenButton.Style = style;
                    }
                    else
                    {
                        this.isOutputOn = true;
                        this.OpenBorder.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1480));
                        style = (Style)this.FindResource(StringResources.StringTable.GetString(4072));
                        this.OpenButton.Style = style;
                        // Only the first matching mode runs. A pending scan mode of 1 or 2 takes
                        // precedence over primaryTestMode, and a primaryTestMode of 1, 2 or 3
                        // selects the automatic run, single step or resume.
                        if (this.pendingMode == 1)
                        {
                            this.StartVoltageScan();
                        }
                        else if (this.pendingMode == 2)
                        {
                            this.StartCurrentScan();
                        }
                        else if (this.primaryTestMode == 1)
                        {
                            this.StartAutomaticRun();
                        }
                        else if (this.primaryTestMode == 2)
                        {
                            this.ExecuteTestStep();
                        }
                        else if (this.primaryTestMode == 3)
                        {
                            this.ResumeTest();
                        }
                    }
                }
                else if ((a[2] << 8 | a[3]) == 72)
                {
                    // Code 72 reads brightness from bytes 4-5, whereas the 7-byte reply reads it
                    // from bytes 3-4.
                    int value = a[4] << 8 | a[5];
                    this.BrightSlider.Value = value;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Acknowledgement of a write. Code 48 lights the time lamp. Codes 80 to 120 inclusive confirm
    /// a group write.
    /// </summary>
    private void HandleSettingsAck(byte[] a)
    {
        try
        {
            if (a.Length == 8)
            {
                if ((a[2] << 8 | a[3]) == 48)
                {
                    this.timeLamp.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(1560));
                }
                else if ((a[2] << 8 | a[3]) >= 80 && (a[2] << 8 | a[3]) <= 120)
                {
                    // On a confirmed group write, the edited values are copied into the display
                    // fields and the write controls are re-enabled with the lamp colour from key
                    // 600.
                    this.shortcutArrayWindow.u_setText.Text = this.shortcutArrayWindow.UsetDataTextW.Text;
                    this.shortcutArrayWindow.i_setText.Text = this.shortcutArrayWindow.IsetDataTextW.Text;
                    this.shortcutArrayWindow.s_ovpText.Text = this.shortcutArrayWindow.SovpDataTextW.Text;
                    this.shortcutArrayWindow.s_ocpText.Text = this.shortcutArrayWindow.SocpDataTextW.Text;
                    this.shortcutArrayWindow.SureButton.IsEnabled = true;
                    this.shortcutArrayWindow.WriteButtonBorder.IsEnabled = true;
                    this.shortcutArrayWindow.WriteButtonBorder.Background = this.ChangeSignalLamp(StringResources.StringTable.GetString(600));
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The frame is captured in a FrameState and its Process method is queued with BeginInvoke at
    /// the default Normal priority. The call returns at once and Process runs later on the
    /// dispatcher thread.
    /// </summary>
    private void QueueFrameProcessing(byte[] a)
    {
        MainWindow.FrameState state = new MainWindow.FrameState();
        state.owner = this;
        state.frame = a;
        try
        {
            this.Dispatcher.BeginInvoke(new Action(state.Process));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Send is the highest dispatcher priority, so ParseLiveData runs ahead of Normal items such as
    /// those queued by QueueFrameProcessing, with a passed as its argument.
    /// </summary>
    private void DispatchFrame(byte[] a)
    {
        this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new MainWindow.FrameHandler(this.ParseLiveData), a);
    }

    /// <summary>
    /// Holds one 8-byte echo for QueueFrameProcessing until the UI thread runs Process.
    /// </summary>
    private class FrameState
    {
        /// <summary>
        /// Both fields are set before Process is queued, and Process reads them only on the
        /// dispatcher thread.
        /// </summary>
        public MainWindow owner;
        public byte[] frame;

        public void Process()
        {
            try
            {
                // Code 0x45 (69) clears both timing checkboxes, and code 0x38 (56) sets
                // wifiFYState_yq. Shifting a byte left by 8 leaves the low byte zero, so joining
                // with | or with + gives the same code.
                if (frame.Length == 8)
                {
                    if ((frame[2] << 8 | frame[3]) == 0x45)
                    {
                        owner.meanTiming.IsChecked = false;

                        owner.scanTiming.IsChecked = false;
                    }
                    else if (((frame[2] << 8) + frame[3]) == 0x38)
                    {
                        owner.wifiFYState_yq = true;
                    }
                }
            }
            catch (Exception )
            {

            }
        }
    }
}
}
