using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BravoNia.Model;

namespace BravoNia.Window
{
    /// <summary>
    /// The multi-port (RS-485) mode's timers: one frame per tick to one address.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Sends PendingFrame to the next address of PendingSetAddresses. When all are done, a
        /// search gives the controls back and a setting lets polling go on.
        /// </summary>
        private void OnCommandTick(object sender, EventArgs e)
        {
            try
            {
                if (PendingSetAddresses.Count > 0)
                {
                    slaveAddress = PendingSetAddresses[0];
                    PendingSetAddresses.RemoveAt(0);
                    SendPortData(PendingFrame, false, true);
                    return;
                }
                commandTimer.Stop();
                if (multipleOperation == 0)
                {
                    ResetMultipleUiAsync(false);
                }
                else
                {
                    HandleSearchCompleted(0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the next unit of the poll round (18 registers); after the last one multiPollTimer
        /// closes the round.
        /// </summary>
        private void OnOnlineTick(object sender, EventArgs e)
        {
            try
            {
                if (!isPollingActive)
                {
                    onlineTimer.Stop();
                    return;
                }
                if (pollIndex >= onlinePorts.Count)
                {
                    onlineTimer.Stop();
                    multiPollTimer.Start();
                    return;
                }
                slaveAddress = onlinePorts[pollIndex];
                pollIndex++;
                SendPortData(readRequestTemplate, false, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends a poll round: a read unit that did not answer is marked offline, and the next
        /// round starts.
        /// </summary>
        private void OnMultiPollTick(object sender, EventArgs e)
        {
            try
            {
                multiPollTimer.Stop();
                foreach (MultiplePortModel port in multiplePorts)
                {
                    if (port.isRead && !pendingPorts.Contains(int.Parse(port.SlaveAddress)))
                    {
                        port.StatusStr = this.FindResource("Offline").ToString();
                        port.StatusStrColor = ChangeSignalLamp("#FFFF0000");
                        SetPortStatusDisplay(int.Parse(port.GridNum), port.StatusStr, port.StatusStrColor, "#3675C6", false);
                    }
                }
                pendingPorts = new List<int>();
                pollIndex = 0;
                if (isPollingActive)
                {
                    onlineTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One second after a setting was sent, polling goes on.
        /// </summary>
        private void OnRetryTick(object sender, EventArgs e)
        {
            retryTimer.Stop();
            HandleSearchCompleted(1);
        }

        /// <summary>
        /// Frees the port that the multi-port mode used.
        /// </summary>
        private void StopMultipleScan()
        {
            serialPort.DataReceived -= OnSerialDataReceived;
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }

        private void OnRemarksDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Quick setting: the voltage and current of preset Tag (1 to 6) go to every unit ticked
        /// for setting in one write of registers 8 and 9 (operation 5); DispatchResponse hands
        /// each echo on to the row.
        /// </summary>
        private void OnQuickSetClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (serialPort.IsOpen && IsPolling)
                {
                    PendingSetAddresses = GetSetSlaveAddresses();
                    if (PendingSetAddresses.Count > 0)
                    {
                        int slot = int.Parse((sender as Button).Tag.ToString());
                        List<TextBox> boxes = FindVisualChild<TextBox>(MultiQuickCanvas);
                        TextBox voltageBox = boxes.Where(PredicateCache.ElementSelectors.IsVoltageBox).ToArray()[slot - 1];
                        TextBox currentBox = boxes.Where(PredicateCache.ElementSelectors.IsCurrentBox).ToArray()[slot - 1];
                        voltageBox.Text = GetJudgeValue(voltageBox.Text, maxVoltageValue0, minVoltageValue0, voltageDecimal, displayDigits);
                        currentBox.Text = GetJudgeValue(currentBox.Text, maxCurrentValue0, minCurrentValue0, currentDecimal, displayDigits);
                        PendingFrame = BuildSetpointFrame(voltageBox.Text, currentBox.Text);
                        StartMultipleOperation(5);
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
            catch (Exception)
            {
                ShowMessage(_MessageBoxWarningTitle, _MessageBoxError);
            }
        }
    }
}
