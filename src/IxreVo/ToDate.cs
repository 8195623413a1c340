/*
 * Formats a bound value as a date or time string in the culture named by the "deviceCulture"
 * application property. The parameter names the pattern.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace IxreVo
{
    public class ToDate : IValueConverter
    {
        /// <summary>
        /// ShortDate is the first member, so it is the value left behind when parsing the parameter
        /// fails.
        /// </summary>
        enum DateTimePattern { ShortDate, LongTime, ShortDateYYYY, ShortDateLongTime };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                DateTime date;
                try
                {
                    // Serializing to JSON and reading the result back as a DateTime accepts either
                    // a DateTime or a date string that Json.NET can parse.
                    date = JsonConvert.DeserializeObject<DateTime>(JsonConvert.SerializeObject(value));
                }
                catch (Exception)
                {
                    // Strings that cannot be read as dates are shown as-is; any other value that
                    // fails becomes an empty string.
                    if (value.GetType() == typeof(string)) {
                        return value;
                    }
                    return "";
                }

                CultureInfo deviceLocalizedCulture = new CultureInfo(Application.Current.Properties["deviceCulture"] as string);
                if (parameter != null)
                {
                    DateTimePattern datePattern;
                    // An unrecognized parameter leaves datePattern at ShortDate, which gives the
                    // same output as the default branch.
                    Enum.TryParse<DateTimePattern>(parameter as string, out datePattern);
                    switch (datePattern)
                    {
                        case DateTimePattern.ShortDateLongTime:
                            // Replacing "yyyy" with "yy" shortens the year to two digits, so
                            // "M/d/yyyy" becomes "M/d/yy". Cultures whose pattern has no "yyyy"
                            // are left unchanged.
                            return date.ToString(deviceLocalizedCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy")) + " " + date.ToString(deviceLocalizedCulture.DateTimeFormat.LongTimePattern);
                        case DateTimePattern.LongTime:
                            return date.ToString(deviceLocalizedCulture.DateTimeFormat.LongTimePattern);
                        case DateTimePattern.ShortDate:
                            return date.ToString(deviceLocalizedCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy"));
                        case DateTimePattern.ShortDateYYYY:
                            // ShortDateYYYY is the only case that keeps the culture's full-year
                            // pattern.
                            return date.ToString(deviceLocalizedCulture.DateTimeFormat.ShortDatePattern);
                        default:
                            return date.ToString(deviceLocalizedCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy"));
                    }
                }

                return date.ToString(deviceLocalizedCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy"));
            }
            // A null value displays as an empty string.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
