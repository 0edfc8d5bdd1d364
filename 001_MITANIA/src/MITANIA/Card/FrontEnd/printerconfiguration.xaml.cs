/*
 * Code-behind for the printer configuration control. It exposes its printer combo box, contrast
 * slider, labels, front and back check boxes and buttons through read-only accessor properties. It
 * passes itself to a new PrinterConfigurationViewModel, which becomes the data context, so the
 * controls can be reached through that instance. When loaded, it tries to force software-only
 * rendering.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for printerconfiguration.xaml
    /// </summary>
    public partial class PrinterConfiguration : System.Windows.Controls.UserControl
    {
        public ComboBox cmb_printernameAcc { get { return cmb_printername; } }
        public Slider slider1Acc { get { return slider1; } }
        public Label lbl_contrastAcc { get { return lbl_contrast; } }
        public Label label1Acc { get { return label1; } }
        public Label label2Acc { get { return label2; } }
        public Label label3Acc { get { return label3; } }
        public GroupBox groupBox1Acc { get { return groupBox1; } }
        public CheckBox chk_frontAcc { get { return chk_front; } }
        public CheckBox chk_backAcc { get { return chk_back; } }
        public Button btn_okAcc { get { return btn_ok; } }
        public Button btn_applyAcc { get { return btn_apply; } }
        public Label lbl_printernameAcc { get { return lbl_printername; } }
        /// <summary>
        /// Exposes the generated _contentLoaded flag, which InitializeComponent sets so the XAML is
        /// loaded only once.
        /// </summary>
        public bool contentLoaded { get { return _contentLoaded; } }

        public PrinterConfiguration()
        {
            InitializeComponent();
            // The view model is created after InitializeComponent, so the named controls already
            // exist when it gets this instance.
            this.DataContext = new PrinterConfigurationViewModel(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch
            {
            }
        }       
    }

}
