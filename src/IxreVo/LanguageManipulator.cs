using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace IxreVo
{
    public class LanguageManipulator : IValueConverter
    {

        /// <summary>
        /// Same as CommonManipulator, but the folder comes from the stored "languagePath" so images
        /// can differ per language.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            // Indexing Properties throws when "languagePath" has not been stored yet.
            string languagePath = Application.Current.Properties["languagePath"] as string;
            string svgFile = (string)parameter;
            return String.Join(".", assemblyName, "Assets", languagePath, svgFile, "svg");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}
