/*
 * Runs a font picker window and exposes each XAML-generated label, text box, list and button
 * through public read-only properties. Constructing it attaches a handler to the application-wide
 * unhandled-exception event, and loading switches the window to software rendering.
 */
using System.Windows;
using System.Windows.Interop;

namespace MITANIA.Card.FrontEnd
{
    public partial class FontDialog : Window
    {

        /// <summary>
        /// Each accessor returns the control created by InitializeComponent, so outside code can
        /// work with it directly.
        /// </summary>
        public System.Windows.Controls.Label label1Acc { get { return label1; } }
        public System.Windows.Controls.TextBox txtFontsAcc { get { return txtFonts; } }
        public System.Windows.Controls.ListBox lstFontsAcc { get { return lstFonts; } }
        public System.Windows.Controls.Label label2Acc { get { return label2; } }
        public System.Windows.Controls.TextBox txtSizeAcc { get { return txtSize; } }
        public System.Windows.Controls.ListBox lstSizeAcc { get { return lstSize; } }
        public System.Windows.Controls.Label label3Acc { get { return label3; } }
        public System.Windows.Controls.TextBox txtStyleAcc { get { return txtStyle; } }
        public System.Windows.Controls.ListView lstStyleAcc { get { return lstStyle; } }
        public System.Windows.Controls.Label label4Acc { get { return label4; } }
        public System.Windows.Controls.TextBox txtWeightAcc { get { return txtWeight; } }
        public System.Windows.Controls.ListView lstWeightAcc { get { return lstWeight; } }
        public System.Windows.Controls.Label label5Acc { get { return label5; } }
        public System.Windows.Controls.TextBox txtStretchAcc { get { return txtStretch; } }
        public System.Windows.Controls.ListView lstStretchAcc { get { return lstStretch; } }
        public System.Windows.Controls.TextBox txtSampleAcc { get { return txtSample; } }
        public System.Windows.Controls.Button button1Acc { get { return button1; } }
        public System.Windows.Controls.Button button2Acc { get { return button2; } }
        /// <summary>
        /// Reports the generated flag that InitializeComponent sets once the XAML has loaded.
        /// </summary>
        public bool contentLoaded { get { return _contentLoaded; } }

        public FontDialog()
        {
            InitializeComponent();
            // The handler is attached to Application.Current, so it covers exceptions from every
            // window on that dispatcher. Each new FontDialog adds another subscription to the same
            // event.
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        }

        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from ending the application; the exception
            // is then dropped with no message or log.
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the window has no HwndSource, the cast gives null, the next line throws, and
                // the empty catch keeps the default rendering.
                HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch { }
        }

    }
}
