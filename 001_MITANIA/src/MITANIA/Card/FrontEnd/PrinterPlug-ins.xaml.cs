/*
 * Code-behind for the printer plug-in control. It builds the XAML and sets a
 * PrinterPlug_insViewModel, created with a reference to this control, as its DataContext. The
 * printer combo box, OK button and name label are exposed through public properties for that view
 * model, and on load the host window is switched to software rendering.
 */
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    #region Printer Plugins-Ins Screen
    public partial class PrinterPlug_ins : UserControl
    {
        public System.Windows.Controls.ComboBox cmb_printerAcc { get { return cmb_printer; } }
        public System.Windows.Controls.Button btn_okAcc { get { return btn_ok; } }
        public System.Windows.Controls.Label lbl_nameAcc { get { return this.lbl_name; } }
        
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        #region Function Declaration

        /// <summary>
        /// For initialising class variables 
        /// </summary>
        public PrinterPlug_ins()
        {
            InitializeComponent();
            PrinterPlug_insViewModel objVM = new PrinterPlug_insViewModel(this);
            this.DataContext = objVM;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If the control has no window source yet, the resulting exception is swallowed and
            // loading continues.
            try
            {
                //To Resolve binding issue with Tablet
                ((System.Windows.Interop.HwndSource)(System.Windows.Interop.HwndSource.FromDependencyObject(this))).CompositionTarget.RenderMode
                     = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }
        #endregion
    }

    #endregion
}
