/*
 * Converts the binding parameter into the dotted name of an embedded SVG under Assets.Common, for
 * example "<assembly>.Assets.Common.home.svg" for "home". The bound value is ignored.
 */
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace IxreVo
{
    public class CommonManipulator : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            string svgFile = (string)parameter;
            return String.Join(".", assemblyName,"Assets", "Common", svgFile, "svg");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}
