using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace BravoNia.WindowRK
{
    /// <summary>
    /// Number formatting, colours, messages and other helpers the RK files share.
    /// </summary>
    public partial class RKWindow
    {
        /// <summary>
        /// Formats a value with the given decimals, the whole part padded with zeros so that
        /// whole part and decimals make up digits; 5 with 2 decimals and 4 digits gives "05.00".
        /// </summary>
        private string ChangeValue(double value, int decimals, int digits)
        {
            double rounded = Math.Round(value, decimals);
            string text = Math.Abs(rounded).ToString("F" + decimals);
            int wholeLength = decimals > 0 ? text.Length - decimals - 1 : text.Length;
            if (wholeLength < digits - decimals)
            {
                text = new string('0', digits - decimals - wholeLength) + text;
            }
            return rounded < 0 ? "-" + text : text;
        }

        /// <summary>
        /// Parses the text, holds it between min and max and formats it. Text that is no number
        /// throws to the caller.
        /// </summary>
        private string GetJudgeValue(string text, double max, double min, int decimals, int digits)
        {
            double value = double.Parse(text, System.Globalization.NumberStyles.Float);
            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }
            return ChangeValue(value, decimals, digits);
        }

        /// <summary>
        /// Turns a raw register value into display text: raw / divisor, times sign (1 or -1).
        /// </summary>
        private string ConversionString(double raw, double divisor, int decimals, int digits, int sign)
        {
            return ChangeValue(sign * raw / divisor, decimals, digits);
        }

        /// <summary>
        /// A temperature sign register: 0 means positive, anything else negative.
        /// </summary>
        private int TemperatureSign(int signWord)
        {
            return signWord == 0 ? 1 : -1;
        }

        /// <summary>
        /// Joins four bytes, high byte first, into one 32-bit number.
        /// </summary>
        private long CombineBytes(byte b1, byte b2, byte b3, byte b4)
        {
            return ((long)b1 << 24) | ((long)b2 << 16) | ((long)b3 << 8) | b4;
        }

        /// <summary>
        /// Needle angle for a value: min is at 40 degrees and max at 320.
        /// </summary>
        private double CalculatePointerAngle(double max, double min, double value)
        {
            if (max <= min)
            {
                return 40;
            }
            double angle = 40 + (value - min) / (max - min) * 280;
            if (angle < 40)
            {
                angle = 40;
            }
            if (angle > 320)
            {
                angle = 320;
            }
            return angle;
        }

        /// <summary>
        /// Steps the digit left of the caret by direction (1 or -1) and holds the result between
        /// min and max. "12.34" with the caret after the 3 and direction 1 gives "12.44".
        /// </summary>
        private string FormatNumber(string text, int caret, int decimals, double max, double min, int direction, int digits)
        {
            int separator = text.Length;
            for (int i = 0; i < text.Length; i++)
            {
                if (!char.IsDigit(text[i]))
                {
                    separator = i;
                    break;
                }
            }
            int position = caret - 1;
            if (position == separator)
            {
                position--;
            }
            if (position < 0)
            {
                position = 0;
            }
            int exponent = position < separator ? separator - position - 1 : separator - position;
            double value = double.Parse(text) + direction * Math.Pow(10, exponent);
            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }
            return ChangeValue(value, decimals, digits);
        }

        /// <summary>
        /// A brush from "#AARRGGBB" or a colour name, else the brush resource of that key, else null.
        /// </summary>
        private Brush ChangeSignalLamp(string color)
        {
            try
            {
                return (Brush)new BrushConverter().ConvertFromString(color);
            }
            catch (Exception)
            {
                return this.TryFindResource(color) as Brush;
            }
        }

        /// <summary>
        /// Shows the information window. Title and text are resource keys or plain text.
        /// </summary>
        private void ShowMessage(string title, string text)
        {
            try
            {
                informationWindow.TitleLable.Content = (this.TryFindResource(title) as string) ?? title;
                informationWindow.showText.Text = (this.TryFindResource(text) as string) ?? text;
                informationWindow.Owner = this;
                informationWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                informationWindow.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every descendant of type T in the visual tree, in tree order.
        /// </summary>
        private List<T> FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            List<T> children = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    children.Add((T)child);
                }
                children.AddRange(FindVisualChild<T>(child));
            }
            return children;
        }

        /// <summary>
        /// Bytes as hex digits without separators: { 0x33, 0x00 } gives "3300".
        /// </summary>
        private string BytesToHexStr(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// The text at url, or "" when it cannot be fetched.
        /// </summary>
        private string GetLatestFirmInfo(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(url);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
