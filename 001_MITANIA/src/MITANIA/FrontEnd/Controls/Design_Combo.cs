/*
 * Extends ComboBox with a single Mandatory string dependency property that defaults to null and is
 * not checked, so a design surface can store whether the field is required.
 */
using AC.AvalonControlsLibrary.Controls;
using System.Windows;
using System.Windows.Controls;

namespace MITANIA.FrontEnd.Controls
{
    public class Design_Combo : ComboBox
    {
        private static readonly DependencyProperty MandatoryProperty = DependencyProperty.Register("Mandatory", typeof(string), typeof(Design_Combo));
        public string Mandatory
        {
            get { return (string)GetValue(MandatoryProperty); }
            set { SetValue(MandatoryProperty, value); }
        }
        public Design_Combo()
        {
        }
    }
}
