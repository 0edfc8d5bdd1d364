/*
 * Code-behind for the password-change window. It exposes the XAML controls through read-only
 * accessor properties and binds a new ChangePasswordViewModel as the data context. The view model
 * closes the window by raising RequestClose. If the static islogin flag is set when the window is
 * built, the next button's content is replaced by a style that sets it to "Change Password". Once
 * loaded, the window tries to switch its rendering to software-only.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for changepassword.xaml
    /// </summary>
    public partial class ChangePassword : Window
    {
        /// <summary>
        /// Each Acc property returns the control of the same name created from the XAML, so code
        /// outside this class can reach these controls.
        /// </summary>
        public GroupBox groupBox1Acc { get { return groupBox1; } }
        public Label lbl_nameAcc { get { return lbl_name; } }
        public TextBox txt_unameAcc { get { return txt_uname; } }
        public Label lbl_passwdAcc { get { return lbl_passwd; } }
        public Label label1Acc { get { return label1; } }
        public Label label2Acc { get { return label2; } }
        public Grid grdPassAcc { get { return grdPass; } }
        public PasswordBox CurPasswordAcc { get { return CurPassword; } }
        public PasswordBox NewPasswordAcc { get { return NewPassword; } }
        public PasswordBox ConfPasswordAcc { get { return ConfPassword; } }
        public Button btn_nextAcc { get { return btn_next; } }
        public Button btn_cancelAcc { get { return btn_cancel; } }
        public Label lbl_warningAcc { get { return lbl_warning; } }
        public bool contentLoaded { get { return _contentLoaded; } }

        public ChangePassword()
        {
            InitializeComponent();
            ChangePasswordViewModel model = new ChangePasswordViewModel();
            model.RequestClose += (a, b) => { this.Close(); }; ;
            this.DataContext = model;
            // The flag is read only once, here, so changing islogin later does not restyle an open
            // window.
            if (ChangePasswordViewModel.islogin)
            {
                Style style = new Style();
                style.Setters.Add(new Setter(ContentProperty, "Change Password"));
                // The local content value is cleared first because a locally set value takes
                // precedence over a style setter, which would otherwise never show.
                btn_next.ClearValue(ContentProperty);
                btn_next.Style = style;
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // FromVisual returns null when there is no window handle, and the exception from
                // using that null is caught and ignored, so the window keeps its default
                // rendering.
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch
            {
            }
        }
        
    }
}
