#region

using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using View.Admin;
using WpfCap;

#endregion

namespace MITANIA.FrontEnd.ViewModel
{
    public class AdminFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so every instance of this view model reads and replaces the same user list view.
        /// </summary>
        public static ICollectionView _getuser;


        //Command to Add User
        public ICommand newuser
        {
            // A fresh command is built on every read of the property; each one opens an empty
            // EditUser in "new" mode with id 0.
            get { return new RelayCommand(param => onnewuser()); }
        }


        private MainWindow objmain;

        //Method to on add user
        private void onnewuser()
        {
            // The dialog's return value is ignored; the user list is not reloaded here after
            // adding.
            GlobalServices.ModalService.NavigateTo(new EditUser(0, "new"), returnValue => { });
        }
        private DataRowView _selectedView;

        //Command to edit user
        public ICommand edituser
        {
            // Calls the same handler as a double-click on the list, so both paths share the
            // selection check.
            get { return new RelayCommand(param => onnedituser()); }
        }
        public ICommand passwords
        {
            get { return new RelayCommand(param => onpasswords()); }
        }

        // Method to open the password settings.
        private void onpasswords()
        {
            GlobalServices.ModalService.NavigateTo(new Passwordsettings(), returnValue => { });
        }

        public DataRowView SelectedView
        {
            get { return _selectedView; }
            set
            {
                _selectedView = value;
                // Raised so the bound list and any edit command see the newly selected row.
                OnPropertyChanged("SelectedView");
            }
        }

        public ICollectionView Objusers
        {
            get { return AdminFormViewModel._getuser; }
            set
            {
                // Writes the static field, so the change is visible to every instance, but only
                // this instance raises the notification.
                AdminFormViewModel._getuser = value;
                OnPropertyChanged("Objusers");
            }
        }
        //Command to delete the user
        public ICommand deleteuser
        {
            get { return new RelayCommand(param => ondeleteuser()); }
        }

        //to delete an user
        private void ondeleteuser()
        {
            // With no row selected, SelectedView is null and reading Row throws; the catch turns
            // that into the "select one name" message.
            try
            {
                //selecting the row in datatable
                DataRow row = SelectedView.Row;
                //username from datatable
                string strName = row[3].ToString();
                //Error when trying ot delete super admin
                if (Convert.ToInt32(row["Uid"]) == 1)
                {
                    // A user id of 1 marks the super admin, and that row is refused
                    // before any other check.
                    MessageBox.Show("Cannot delete super admin", "Deletion Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                    return;
                }
                    // error msg if logged in used tried to delete it's account
                else if (Convert.ToInt32(row["Uid"]).Equals(Project.CurrentUId)  )
                {
                    // The row's id, read from the backend's id column, is compared with the
                    // current user's id here.
                    MessageBox.Show("Logged in user cannot be delete");
                }
                else // otherwise delete user
                {
                    // Confirmation pop up.
                    if (MessageBox.Show("Are you sure to delete    " + strName, "Confirm User Delete", MessageBoxButtons.YesNo,
                                     MessageBoxIcon.Question) == DialogResult.Yes)
                    new MainWindowModel().deleteuser(strName);
                    // Reloads the list after the prompt whichever answer was given, because only
                    // the delete call sits under the if.
                    Objusers = MainWindowModel.GetUserlist;
                }
            }
            catch
            {
                // Every exception is caught here, including a failure inside the delete itself,
                // and all of them show this one message.
                MessageBox.Show("Please select one name to delete");
            }
        }

        public  System.Windows.Controls.Grid grdMain = new System.Windows.Controls.Grid();



        private AdminForm objAdminForm = null;

        #region constructor

        /// <summary>
        /// The order matters: the list must be loaded before CurrentItem can give the first
        /// selection.
        /// </summary>
        public AdminFormViewModel(AdminForm objUa) : base()
        {
            //To fill user list
            Objusers = MainWindowModel.GetUserlist;

            //Storing selecteditem
            SelectedView = (DataRowView)Objusers.CurrentItem;

            // Objedit is created with this instance but never stored here.
            EditUserViewModel Objedit = new EditUserViewModel(this);
            objAdminForm = objUa;
            // This handler is attached and never detached, so the form keeps a reference to this
            // view model.
            objAdminForm.listView1.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(listView1_MouseDoubleClick);
                        
        }

        void listView1_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            onnedituser();
        }

        #endregion

        #region Event Handling routines

        //On Edit User
        public void onnedituser()
        {
            string mode = "edit";
            try
            {
                if (SelectedView == null)
                {
                    MessageBox.Show("Please select the user");
                }
                else
                {
                    DataRow row = SelectedView.Row;
                    
                    // The id comes from column 0 for an Access connection and from column 2
                    // otherwise, so the column layout differs by backend.
                    GlobalServices.ModalService.NavigateTo(
                        new EditUser(
                            ConnectionHelper.ActiveConnection == "Access" ? Convert.ToInt32(row[0]) : Convert.ToInt32(row[2]), mode),
                        returnValue => { });
                }
            }
            catch
            {
                // Thrown conversion errors, for example a DBNull id, end here as well.
                MessageBox.Show("Please select one name to edit...");
            }
        }

        #endregion
    }
}
