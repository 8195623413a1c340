using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxreVo {
    /// <summary>
    /// Returns a text color from the stored "theme" setting, which is parsed as a boolean string.
    /// Any non-null parameter selects the second color of the light and dark pair; the bound value
    /// is ignored.
    /// </summary>
    public class TextColorAlternator : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            bool isDark = false;
            if (Application.Current.Properties.ContainsKey("theme"))
            {
                isDark = System.Convert.ToBoolean(Application.Current.Properties["theme"] as string);
            }
            if (parameter != null)
            {
                return isDark ? Color.LightGray : Color.FromHex("#1152AA");
            }
            return isDark ? Color.Gray : Color.FromHex("#003768");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }
}
