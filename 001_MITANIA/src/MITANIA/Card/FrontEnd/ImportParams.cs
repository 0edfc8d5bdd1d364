using System.Collections.Generic;
using System.Windows.Data;
using System;

namespace MITANIA.Card.FrontEnd
{
    /// Class to Import Converstion
    public class ImportParams : IMultiValueConverter
    {
        /// <summary>
        /// Method for converting into the List
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Packs exactly the first two bound values into a list used as a single command
            // parameter. Fewer than two values throws IndexOutOfRangeException; any extra values
            // are dropped.
            var parameters = new List<object> { values[0], values[1] };

            return parameters;
        }
        /// <summary>
        /// Method for converting List into object variable
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Reverses Convert: value must be a List<object> with at least two items, otherwise
            // the cast or the index throws.
            var parameters = (List<object>)value;
            return new object[] { parameters[0], parameters[1] };
        }
    }

}
