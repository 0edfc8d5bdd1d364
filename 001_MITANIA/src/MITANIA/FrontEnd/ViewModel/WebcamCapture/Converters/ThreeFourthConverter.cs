/*
 * Returns three quarters of a bound double, and 0 for input that is not positive or not a double.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;

namespace MITANIA.FrontEnd.ViewModel.WebcamCapture.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    public class ThreeFourthConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double height;
            try
            {
                // Unboxing needs an exact boxed double, so an int or a string throws here, is
                // traced, and yields 0.
                height = (double)value;
            }
            catch (Exception)
            {
                Trace.TraceError("Failed to cast '{0}' to Double", value);
                return 0;
            }

            // Example: 480 / 4 * 3 = 360; a height of 0 or less gives 0.
            return height > 0 ? height / 4 * 3 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only conversion from source to target is supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
