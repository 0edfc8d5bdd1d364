/*
 * Extends the library DateTimePicker with a single Mandatory string dependency property that
 * defaults to null and is not checked, so a design surface can mark the date field.
 */
using AC.AvalonControlsLibrary.Controls;
using System.Windows;
namespace MITANIA.FrontEnd.Controls
{
    public class Design_Date : DateTimePicker
    {
        private static readonly DependencyProperty MandatoryProperty = DependencyProperty.Register("Mandatory", typeof(string), typeof(Design_Date));
        public string Mandatory
        {
            get { return (string)GetValue(MandatoryProperty); }
            set { SetValue(MandatoryProperty, value); }
        }
        public Design_Date()
        {
        }
    }
}
