/*
 * Code-behind for the user account control. It exposes its buttons and list view through accessor
 * properties. It builds a useraccountViewModel from the UserAccountControl element, and that view
 * model becomes the data context. When loaded, it tries to switch the window to software-only
 * rendering. The list view's DataContextChanged and SourceUpdated handlers have empty bodies.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for useraccount.xaml
    /// </summary>
    public partial class UserAccount : UserControl
    {
        /// <summary>
        /// UserAccountControl is typed as UserAccount itself, so this accessor hands out a
        /// UserAccount instance rather than a child control.
        /// </summary>
        public UserAccount UserAccountControlAcc { get { return UserAccountControl; } }
        public Button btn_newuserAcc { get { return btn_newuser; } }
        public Button btn_editAcc { get { return btn_edit; } }
        public Button btn_deleteAcc { get { return btn_delete; } }
        public Button btn_passwordAcc { get { return btn_password; } }
        public Button btn_cancelAcc { get { return btn_cancel; } }
        public ListView listView1Acc { get { return listView1; } }
        public bool contentLoaded { get { return _contentLoaded; } }

        public UserAccount()
        {
            InitializeComponent();

            // The named field is passed instead of this. InitializeComponent must run first to set
            // that field; before it runs, the field is null.
            this.DataContext = new useraccountViewModel(UserAccountControl);
        }

        private void UserAccountControl_Loaded(object sender, RoutedEventArgs e)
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

        private void listView1_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void listView1_SourceUpdated(object sender, DataTransferEventArgs e)
        {

        }
    }
}
