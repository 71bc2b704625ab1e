/*
 * Looks up the bound value as a key in the application's resources and returns the string found
 * there, so a one-way binding can show resource text from a key. ConvertBack returns null.
 */
using System;
using System.Windows.Data;

namespace PelneRia.Converter
{
    /// <summary>
    /// 字符串转 XAML Resource字符串
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class StringToXamlResourceStringConvert : IValueConverter
    {
        public System.Object Convert(System.Object value,
            System.Type targetType,
            System.Object parameter,
            System.Globalization.CultureInfo culture)
        {
            String str = "Error";
            if (value != null)
            {
                str = value as String;
            }

            // newStr starts as the key, so if FindResource or the cast to string throws, the key
            // is shown instead; a null value becomes the key "Error".
            String newStr = str;
            try
            {
                newStr = (String)System.Windows.Application.Current.FindResource(str);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return newStr;
        }

        // No need to implement converting back on a one-way binding
        public object ConvertBack(System.Object value,
            System.Type targetType,
            System.Object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
