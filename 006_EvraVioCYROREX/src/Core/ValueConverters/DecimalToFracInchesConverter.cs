/*
 * A WPF value converter whose forward direction hands the value back untouched and whose backward
 * direction turns user-typed text into a double. ConvertBack first tries a direct parse with the
 * current culture. If that fails, it strips the text down to digits and dots and parses again.
 * When that also fails, it returns the stripped string instead of a number.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace EvraVio.CYROREX.Core.ValueConverters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DecimalToFracInchesConverter : IValueConverter
    {
        public static DecimalToFracInchesConverter Instance = new DecimalToFracInchesConverter();

        public static object Convert(object value)
        {
            return new DecimalToFracInchesConverter().Convert(value, typeof(double), null, CultureInfo.CurrentCulture);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (double.TryParse(value?.ToString(), out double result))
            {
                return result;
            }

            // Example: "12.5 in" becomes "12.5" and parses to 12.5. "1.2.3" keeps both dots, fails
            // to parse, and is returned as the string "1.2.3".
            string noLettersInput = Regex.Replace(value?.ToString(), "[^0-9.]", "");
            if (!double.TryParse(noLettersInput, out double result2))
            {
                return noLettersInput;
            }

            return result2;
        }
    }
}
