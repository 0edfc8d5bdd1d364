/*
 * A user control whose constructor loads its XAML and gives itself to a SystemPathViewModel as
 * data context, exposing its named elements through read-only accessors; when loaded, it switches
 * its window to software rendering.
 */
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;
using System.Windows;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for SystemPath.xaml
    /// </summary> 
    public partial class SystemPath : UserControl
    {
        public Label lbl_selAcc { get { return lbl_sel; } }
        public Label lbl_currentAcc { get { return lbl_current; } }
        public ComboBox cmb_pathAcc { get { return cmb_path; } }
        public Button btn_browseAcc { get { return btn_browse; } }
        public TextBox txt_pathAcc { get { return txt_path; } }
        public Button btn_okAcc { get { return btn_ok; } }
        /// <summary>
        /// True once InitializeComponent has loaded the XAML, since the generated loader sets this
        /// flag.
        /// </summary>
        public bool contentLoaded { get { return _contentLoaded; } }

        public SystemPath()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the named elements already exist when the view
            // model receives this control.
            this.DataContext = new SystemPathViewModel(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The source is null outside a window or when it is not an HwndSource, so the next
                // line throws into the empty catch; otherwise software-only rendering applies to
                // the whole window.
                var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
                source.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch
            {
                // Designer runtime not supported PresentationSource
            }

        }
    }
}
