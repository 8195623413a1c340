/*
 * Picks a label font size from the device's screen size in inches, reported through the
 * IScreenSizeInches dependency service. Sizes below AppConstants.phoneTabletCutoff count as a
 * phone. Phones use the Small named size and tablets the Large one, each capped by a limit from
 * the parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxreVo
{
    public class LabelSizing : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double size = DependencyService.Get<IScreenSizeInches>(DependencyFetchTarget.GlobalInstance).GetScreenSizeInches();

            // Defaults of 1000 leave the named sizes effectively uncapped when no parameter is
            // given.
            double phoneMax = 1000;
            double tabletMax = 1000;
            double tabletValue = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            double phoneValue = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            bool returnParameter = false;
            //ensure parameter is correct data type
            if (parameter != null && parameter.GetType() == typeof(string))
            {
                // The format is "tabletMax,phoneMax" with an optional third element. For example,
                // "20,14" on a phone whose Small size is 15 yields 14. Parsing uses the current
                // culture.
                string[] values = ((string)parameter).Split(',');
                tabletMax = System.Convert.ToDouble(values[0]);
                phoneMax = System.Convert.ToDouble(values[1]);
                // If any third element is present, the device's cap is returned directly as the
                // size and the named size is skipped.
                returnParameter = values.Length > 2;
            }

            double fontSize = 0;

            //phone handling
            if (size < AppConstants.phoneTabletCutoff)
            {
                if (returnParameter)
                {
                    return phoneMax;
                }
                fontSize = phoneValue;
                if (phoneValue > phoneMax)
                {
                    fontSize = phoneMax;
                }
            }
            //tablet handling
            else
            {
                if (returnParameter)
                {
                    return tabletMax;
                }
                fontSize = tabletValue;
                if (tabletValue > tabletMax)
                {
                    fontSize = tabletMax;
                }
            }
            return fontSize;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
