using System;

namespace BravoNia.Window
{
    /// <summary>
    /// The steps of the voltage and current scans that StartVoltageScan and
    /// StartCurrentScan start.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The step's delay is over: the next value (one step further) is sent, or the scan ends
        /// past its stop value.
        /// </summary>
        private void AdvanceScanStep()
        {
            try
            {
                secondaryStepCount = 0;
                scanValue += scanStep;
                if (pendingMode == 1)
                {
                    if (Math.Round(scanValue, voltageDecimal) > double.Parse(VScanStopVoltageText.Text))
                    {
                        SendStop();
                        return;
                    }
                    SendPortData(BuildSetpointFrame(FormatValue(scanValue, 1.0, voltageDecimal, displayDigits, 1), VScanOutCurrentText.Text), false, true);
                }
                else
                {
                    if (Math.Round(scanValue, currentDecimal) > double.Parse(CScanStopCurrentText.Text))
                    {
                        SendStop();
                        return;
                    }
                    SendPortData(BuildSetpointFrame(CScanOutVoltageText.Text, FormatValue(scanValue, 1.0, currentDecimal, displayDigits, 1)), false, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends a scan: the output goes off and the controls are free again.
        /// </summary>
        private void SendStop()
        {
            pendingMode = -1;
            secondaryStepCount = 0;
            VoltageScanningLamp.Background = null;
            CurrentScanningLamp.Background = null;
            VoltageScanBorder.BorderBrush = null;
            CurrentScanBorder.BorderBrush = null;
            VoltageScanRunBorder.IsEnabled = true;
            VoltageScanStopBorder.IsEnabled = false;
            ElectricCurrentRunBorder.IsEnabled = true;
            ElectricCurrentStopBorder.IsEnabled = false;
            SetControlsEnabled(true);
            SetOutput(false);
        }
    }
}
