/*
 * Code-behind for the password settings control: read-only accessors return its check boxes,
 * scroll bars, text boxes and buttons. The constructor hands the control itself to a new
 * PasswordSettingsViewModel, which becomes the data context and can reach those elements through
 * it. On load the window is switched to software rendering, with any failure ignored.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for Passwordsettings.xaml
    /// </summary>
    public partial class Passwordsettings : UserControl
    {
        public GroupBox groupBox1Acc
        {
            get { return this.groupBox1; }
        }

        public CheckBox chk_passwdlengthAcc
        {
            get { return this.chk_passwdlength; }
        }

        public System.Windows.Controls.Primitives.ScrollBar scrollBar1Acc
        {
            get { return this.scrollBar1; }
        }

        public TextBox txt_passwordlengthAcc
        {
            get { return this.txt_passwordlength; }
        }

        public CheckBox chk_passwd_bt_numl_etAcc
        {
            get { return this.chk_passwd_bt_numl_et; }
        }

        public CheckBox chk_change_every_5daysAcc
        {
            get { return this.chk_change_every_5days; }
        }

        public System.Windows.Controls.Primitives.ScrollBar scrollBar2Acc
        {
            get { return this.scrollBar2; }
        }

        public TextBox txt_daysAcc
        {
            get { return this.txt_days; }
        }

        public Button btn_cancelAcc
        {
            get { return this.btn_cancel; }
        }

        public Button btn_okAcc
        {
            get { return this.btn_ok; }
        }

        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        public Passwordsettings()
        {
            InitializeComponent();
            // The view model is built after InitializeComponent, so the named elements it can read
            // through the accessors already exist.
            this.DataContext = new PasswordSettingsViewModel(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Failures here, including a null presentation source, are caught and ignored.
            try
            {(PresentationSource.FromVisual(this) as HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch { }
        }
    }
}
