/*
 * Negates a value after Convert.ToBoolean, so null becomes true; ConvertBack passes the value
 * through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxreVo
{
    public class FlippedBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !System.Convert.ToBoolean(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
