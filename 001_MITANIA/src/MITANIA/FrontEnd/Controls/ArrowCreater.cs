/*
 * Builds the three points of a chevron for a WPF multi-binding from a width, a height, a margin
 * and an up/down flag. Convert takes the margin off the size and passes the rest to CreateArrow,
 * which insets the points by a fifth of the remaining height.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
namespace MITANIA.FrontEnd.Controls
{
    class ArrowCreater : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The values must arrive in this order: width, height, a Thickness margin, then a bool
            // direction; each cast throws if a binding supplies another type.
            double width = (double)values[0];
            double height = (double)values[1];
            // With no size yet, such as before layout, null is returned and no points are drawn.
            if (height == 0 || width == 0)
                return null;

            //Skip the margins
            var margin = (Thickness)values[2];
            var isUp = (bool)values[3];
            height -= margin.Top + margin.Bottom;
            return CreateArrow(width - margin.Left - margin.Right, height, isUp);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        private PointCollection CreateArrow(double width, double height, bool isUp)
        {
            // The inset is used both for the vertical gap and for the left and right ends, so the
            // chevron is narrowed by the same amount on each side.
            var inset = height * 0.2;
            double top;
            double bottom;
            if (isUp)
            { top = inset; bottom = height - inset; }
            else
            { bottom = inset; top = height - inset; }
            // Example: width 100, height 50, up, no margin gives inset 10 and points (10,40),
            // (50,10), (90,40).
            return new PointCollection { new Point(inset, bottom), new Point(width / 2, top), new Point(width - inset, bottom) };
        }
    }
}
