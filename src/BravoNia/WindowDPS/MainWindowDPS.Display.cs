using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BravoNia.WindowDPS
{
    public partial class MainWindowDPS
    {
        // A colour name or #code; "" gives no colour.
        private Brush ChangeSignalLamp(string color)
        {
            if (color == "")
            {
                return Brushes.Transparent;
            }
            return (Brush)new BrushConverter().ConvertFromString(color);
        }

        /// <summary>
        /// 限制范围并格式化：小数位数，数字位数不足时前面补0
        /// </summary>
        private string GetJudgeValue(string text, double max, double min, int decimals, int width)
        {
            // Throws on text that is no number; callers show their message then.
            double value = double.Parse(text, System.Globalization.NumberStyles.Float);
            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }
            // width counts the digits: 1.5 with 2 decimals and width 4 gives 01.50, 7 with width 3 gives 007.
            return value.ToString("F" + decimals).PadLeft(decimals > 0 ? width + 1 : width, '0');
        }

        // raw / scale, formatted like GetJudgeValue; every caller passes sign 1.
        private string FormatRegisterValue(int raw, double scale, int decimals, int width, int sign)
        {
            return GetJudgeValue((raw / scale).ToString(), double.MaxValue, 0, decimals, width);
        }

        private string FormatPower(string power)
        {
            return GetJudgeValue(power, double.MaxValue, 0, powerDecimal, 4);
        }

        // The needle rests at 40 degrees for min and turns through 280 degrees to max.
        private double GetPointerAngle(double max, double min, double value)
        {
            return 40 + (Math.Max(min, Math.Min(max, value)) - min) * 280 / (max - min);
        }

        /// <summary>
        /// 绘制电压表和电流表
        /// </summary>
        private void DrawScale(double minVoltage, double maxVoltage, double minCurrent, double maxCurrent)
        {
            VoltmeterCanvas.Children.Clear();
            DrawVoltmeterScale(minVoltage, maxVoltage);
            CurrenterCanvas.Children.Clear();
            DrawCurrentScale(minCurrent, maxCurrent);
        }

        private void DrawVoltmeterScale(double min, double max)
        {
            DrawDial(VoltmeterCanvas, min, max, voltageDecimal);
        }

        private void DrawCurrentScale(double min, double max)
        {
            DrawDial(CurrenterCanvas, min, max, currentDecimal);
        }

        // 51 ticks around (116, 100) on the needle's 280 degrees, every fifth one long and
        // labelled with its tenth of the range.
        private void DrawDial(Canvas canvas, double min, double max, int decimals)
        {
            for (int i = 0; i <= 50; i++)
            {
                double angle = (-50 + i * 5.6) * Math.PI / 180;
                double length = i % 5 == 0 ? 73 : 70;
                Line line = new Line();
                line.Stroke = Brushes.Gray;
                line.X1 = 116 - 60 * Math.Cos(angle);
                line.Y1 = 100 - 60 * Math.Sin(angle);
                line.X2 = 116 - length * Math.Cos(angle);
                line.Y2 = 100 - length * Math.Sin(angle);
                canvas.Children.Add(line);
                if (i % 5 == 0)
                {
                    TextBlock label = new TextBlock();
                    label.Text = (min + (max - min) * i / 50).ToString("F" + decimals);
                    label.FontSize = 10;
                    Canvas.SetLeft(label, 106 - 88 * Math.Cos(angle));
                    Canvas.SetTop(label, 93 - 88 * Math.Sin(angle));
                    canvas.Children.Add(label);
                }
            }
        }

        // A message box with the texts of the two resource keys; a key with no resource is shown
        // as it is.
        private void ShowMessage(string titleKey, string messageKey)
        {
            MessageBox.Show((TryFindResource(messageKey) ?? messageKey).ToString(), (TryFindResource(titleKey) ?? titleKey).ToString());
        }
    }
}
