using System;
using System.Windows.Data;

namespace ItemNumbering
{
    /// <summary>
    /// Multi-binding converter that turns a row item into its 1-based position, shown as three
    /// digits.
    /// </summary>
    class ItemNumberConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,object parameter,System.Globalization.CultureInfo culture)
        {
            var item = values[0];
            //used to  convert the value of the cells to the index of the row
            var items = values[1] as System.Windows.Controls.ItemCollection;
            // IndexOf returns -1 when the item is absent, and so does a collection not yet bound,
            // giving 0, which the clamp raises to 1.
            int index = items?.IndexOf(item) ?? -1;
            return FormatItemNumber((index+1).ToString());
        }

        public string FormatItemNumber(string input)
        {
            double index = 0;
            int maxIndex = 200;
            int minIndex = 1;
            try
            {
                index = double.Parse(input);
                
                // Clamps to 1..200, so 250 shows as "200" and 0 as "001".
                if (index > maxIndex)
                { index = maxIndex; }
                if (index < minIndex)
                { index = minIndex; }
            }
            catch (Exception)
            {
            }

            string result = index.ToString();
            // Pads to three digits, so 7 becomes "007".
            result = result.PadLeft(3, '0');
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }


    }
}
