using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace PageNumbering{
internal class PageNumberConverter: IMultiValueConverter{
public object Convert(object[]values,Type targetType,object parameter,CultureInfo culture)
{
object item = values[0];
ItemCollection items = values[1] as ItemCollection;
// An item not in the list, or no list bound yet, gives -1, which becomes 0 and is clamped to
// page 001.
int index = items?.IndexOf(item) ?? -1;
return FormatPageNumber((index + 1).ToString());
}

public string FormatPageNumber(string text)
{
// If parsing fails, number stays 0 and the result is "000".
double number = 0;
int max = 200;
int min = 1;
string result;
try
{
number = System.Double.Parse(text);
if(number>max)
{
number = max;
}
if(number<min)
{
number = min;
}
}
catch(System.Exception)
{
}
result = number.ToString();
// Pads to three digits, e.g. 7 becomes "007".
result = result.PadLeft(3 , '0');
return result;
}

public object[]ConvertBack(object value,Type[]targetTypes,object parameter,CultureInfo culture)
{
return null;
}

}

}
