/*
 * Hosts the card-size settings form. Each control generated from the XAML is exposed through a
 * public read-only property. A CardSettingsViewModel becomes the data context, and the height and
 * width boxes send key presses to that same view model's numeric check. When the control loads, it
 * switches its host window to software rendering.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for CardSettings.xaml
    /// </summary>
    public partial class CardSettings : UserControl
    {

        /// <summary>
        /// Each accessor hands out the live XAML control itself, so changes made through it show on
        /// screen.
        /// </summary>
        public System.Windows.Controls.TextBox txtCardNameACC { get { return txtCardName; } }
        public System.Windows.Controls.Label label2Acc { get { return label2; } }
        public System.Windows.Controls.Label label3Acc { get { return label3; } }
        public System.Windows.Controls.RadioButton rdoLandscapeAcc { get { return rdoLandscape; } }
        public System.Windows.Controls.RadioButton radCR80Acc { get { return radCR80; } }
        public System.Windows.Controls.RadioButton radCR90Acc { get { return radCR90; } }
        public System.Windows.Controls.RadioButton radCR100ACC { get { return radCR100; } }
        public System.Windows.Controls.RadioButton radCustomAcc { get { return radCustom; } }
        public System.Windows.Controls.TextBox txtHeightAcc { get { return txtHeight; } }
        public System.Windows.Controls.TextBox txtWidthAcc { get { return txtWidth; } }
        public System.Windows.Controls.Button btnOKAcc { get { return btnOK; } }
        public System.Windows.Controls.Button btnCancelAcc { get { return btnCancel; } }
        public System.Windows.Controls.Label lblHeightACC { get { return lblHeight; } }
        public System.Windows.Controls.Label lblWidthAcc { get { return lblWidth; } }
        public System.Windows.Controls.Label lbl_warningAcc { get { return lbl_warning; } }
        /// <summary>
        /// Reports the generated flag that InitializeComponent sets after loading the XAML; later
        /// calls to InitializeComponent return early while it is true.
        /// </summary>
        public bool contentLoaded { get { return _contentLoaded; } }


        public CardSettings()
        {
            InitializeComponent();
            CardSettingsViewModel viewModel = new CardSettingsViewModel();
            this.DataContext = viewModel;
            // Both boxes share the one view model created above, so TextNumericCheck sees key
            // presses from either field. This must follow InitializeComponent, which creates the
            // boxes.
            txtHeight.KeyDown += new KeyEventHandler(viewModel.TextNumericCheck);
            txtWidth.KeyDown += new KeyEventHandler(viewModel.TextNumericCheck);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Forces software rendering for the whole host window, not just this control. If
                // there is no HwndSource, the cast yields null, the next line throws, and the
                // empty catch keeps the default rendering.
                HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch { }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
        }


    }

    
}
