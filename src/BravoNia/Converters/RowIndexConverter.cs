using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace BravoNia.Converters
{
    /// <summary>
    /// Gives the 1-based row number of values[0] within the ItemCollection in values[1], clamped to
    /// 1–200 and zero-padded to three digits.
    /// </summary>
    internal class RowIndexConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object item = values[0];
            System.Windows.Controls.ItemCollection items = values[1] as System.Windows.Controls.ItemCollection;
            // IndexOf returns -1 for an item not in the collection, and so does a collection not
            // yet bound, so the number becomes 0 and is then raised to 1, giving "001".
            int ItemIndex = items?.IndexOf(item) ?? -1;
            string indexStr = (ItemIndex + 1).ToString();
            return TransFormToStr(indexStr);
        }
        
        /// <summary>
        /// Transform Number to String
        /// </summary>
        /// <param name="indexStr"></param>
        /// <returns></returns>
        public string TransFormToStr(string indexStr)
        {
            double number = 0;
            int maxnum = 200;
            int minnum = 1;
            try
            {
                number = Double.Parse(indexStr);
                // A 250th item shows as "200", so rows past 200 share one label.
                if (number > maxnum)
                    number = maxnum;
                if (number < minnum)
                    number = minnum;
            }
            catch (Exception)
            {
            }
            string str = number.ToString();
            // The 5th item gives "5", then "005"; 200 stays "200".
            str = str.PadLeft(3, '0');
            return str;
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
