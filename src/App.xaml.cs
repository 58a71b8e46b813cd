using System;
using System.Linq;
using System.Windows;

namespace BravoNia
{
    public partial class App : Application
    {
        // Puts the dictionary of Languages/fileName ("zh-CN.xaml", "en.xaml", "fr.xaml", "de.xaml") in place of the one loaded before.
        public static void ChangeLanguage(string fileName)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            var language = new ResourceDictionary { Source = new Uri("pack://application:,,,/Languages/" + fileName, UriKind.Absolute) };
            var old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("Languages/"));
            if (old != null)
            {
                dictionaries[dictionaries.IndexOf(old)] = language;
            }
            else
            {
                dictionaries.Add(language);
            }
        }
    }
}
