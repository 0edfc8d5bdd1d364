/*
 * Code-behind for the user editing control. It builds its XAML, picks an EditUserViewModel as
 * DataContext according to the window type, and on load switches the hosting window to software
 * rendering before focusing the user name box. The view model is given the control itself, and the
 * public *Acc properties expose the named XAML controls so that code holding this control can read
 * and change them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    #region EditUser
    public partial class EditUser : UserControl
    {
        #region Function Declaration
        /// <summary>
        /// Builds the XAML only and sets no DataContext, so the bindings have no view model until a
        /// caller assigns one.
        /// </summary>
        public EditUser()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Function call when user edit an user into database
        /// </summary>
        /// <param name="uid">user id from database</param>
        /// <param name="tpe">Window type</param>
        public EditUser(int uid, string tpe)
        {
            this.InitializeComponent();
            // The check is exact and case sensitive: EditUser(5, "edit") loads user 5, while
            // EditUser(5, "Edit") or any other type takes the else branch and the id is not passed
            // on.
            if (tpe == "edit")
                this.DataContext = new EditUserViewModel(this, uid, tpe);
            else
                this.DataContext = new EditUserViewModel(this, tpe);
        }
        /// <summary>
        /// Load Event for User Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditUser_Loaded(object sender, RoutedEventArgs e)
        {
            // FromDependencyObject yields null when the control is not in a window, so the cast
            // chain throws and the empty catch lets loading continue.
            try
            {
                //To Resolve binding issue with Tablet
                ((System.Windows.Interop.HwndSource)(System.Windows.Interop.HwndSource.FromDependencyObject(this))).CompositionTarget.RenderMode
                     = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
            // Runs whether or not the render mode change succeeded.
            txt_uname.Focus();

        }
        #endregion


        public Button btn_cancelAcc { get { return this.btn_cancel; } }
        public Label lbl_unameAcc { get { return this.lbl_uname; } }
        public TextBox txt_unameAcc { get { return this.txt_uname; } }
        public Label lbl_descriptionAcc { get { return this.lbl_description; } }
        public TextBox txt_descriptionAcc { get { return this.txt_description; } }
        public Label lbl_paswdAcc { get { return this.lbl_paswd; } }
        public Button btn_privilagesAcc { get { return this.btn_privilages; } }
        public Button btn_finishAcc { get { return this.btn_finish; } }
        public PasswordBox passwdbx2Acc { get { return this.passwdbx2; } }
        public PasswordBox passwdbxAcc { get { return this.passwdbx; } }
        public Label lbl_unamewarningAcc { get { return this.lbl_unamewarning; } }
        public Label lbl_descriptionwarningAcc { get { return this.lbl_descriptionwarning; } }
        public Label lbl_passwdwarningAcc { get { return this.lbl_passwdwarning; } }
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }
    }
    #endregion
}
