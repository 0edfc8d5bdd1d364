/*
 * Binding converter that turns a string into a bool, true when the string is non-empty; conversion
 * works one way only.
 */
using System;
using System.Windows.Data;

namespace MITANIA.FrontEnd.ViewModel
{
   public class VisibilityConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
     System.Globalization.CultureInfo culture)
        {
            // Values that are not strings throw on the cast; null gives false.
            return String.IsNullOrEmpty((string)value) ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
