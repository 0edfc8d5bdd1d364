/*
 * Multi-value converter that packs the first two bound values into one List<object>, so a command
 * gets them as a single parameter, and unpacks such a list back into two values.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace MITANIA.Card.FrontEnd
{
    public class FindCommandParametersConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Any values after the second are dropped. With fewer than two values, this throws
            // IndexOutOfRangeException.
            var parameters = new List<object> { values[0], values[1] };
            return parameters;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a list built by Convert; any other type makes the cast throw.
            var parameters = (List<object>)value;
            return new object[] { parameters[0], parameters[1] };
        }
    }
}
