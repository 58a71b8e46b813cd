using System;
using System.Windows.Data;

namespace App.ItemNumbering
{
    /// <summary>
    /// WPF multi-binding converter that shows an item's row number, its position plus one, clamped
    /// to 1..200 and padded to three digits, e.g. position 6 gives "007".
    /// </summary>
    class ItemIndexConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // First value is the item in the ItemsControl and the second one is the ItemsControl's item collection
            object item = values[0];
            System.Windows.Controls.ItemCollection items = values[1] as System.Windows.Controls.ItemCollection;
            // IndexOf gives -1 when the item is absent, and so does a collection not yet bound, so
            // the number becomes 0 and is clamped up to "001".
            int index = items?.IndexOf(item) ?? -1;
            
            return FormatNumber((index + 1) .ToString());
        }
        public string FormatNumber(string text) {
                    double number = 0 ; int  maximum =200; int minimum =1;
            string result;



            try
            {
                number = double.Parse(text);
                if (number >maximum)
                {
                    number = maximum;
                }
                if(number < minimum)
                {
                    number = minimum;
                }
            }
            catch(Exception )
            {

            }

            // A text that fails to parse leaves number at 0, so the result is "000".
            result = number.ToString();
            result=result.PadLeft(3,'0');

            return result;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Row numbers are display only and are never converted back.
            return null;
        }
    }
}
