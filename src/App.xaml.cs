using System;
using System.Windows;

namespace BravoNia
{
    public partial class App : Application
    {
        // Puts the dictionary of Languages/fileName ("zh-CN.xaml", "en.xaml", "fr.xaml", "de.xaml") in place of the one
        // loaded before, the only dictionary that App.xaml merges.
        public static void ChangeLanguage(string fileName)
        {
            Application.Current.Resources.MergedDictionaries[0] = new ResourceDictionary { Source = new Uri("pack://application:,,,/Languages/" + fileName, UriKind.Absolute) };
        }
    }
}
