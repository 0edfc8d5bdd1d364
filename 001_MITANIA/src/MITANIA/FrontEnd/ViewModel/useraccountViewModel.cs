/*
 * Backs a user-account list with new, edit, delete and password commands. The list is a static
 * ICollectionView loaded from MainWindowModel.GetUserlist and shared by all instances. After a
 * modal edit, and after a delete, it is reloaded by assigning Objusers again. The constructor that
 * takes a UserAccount view loads the list, selects its current item and hooks the list's
 * double-click to edit. Editing and deleting act on SelectedView, and any failure, including no
 * selection, is reported as a request to select a user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Controls;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.Card.FrontEnd;
using static MITANIA.Card.FrontEnd.GlobalServices;

namespace MITANIA.FrontEnd.ViewModel
{
    public class useraccountViewModel : ViewModelBase
    {
        public Grid grdMain = new Grid();
        private MainWindow objmain;
        /// <summary>
        /// Static and public, so every instance and any outside code share this one collection.
        /// Assigning it through Objusers is what raises the change notification.
        /// </summary>
        public static ICollectionView _getuser;
        public ICollectionView Objusers
        {
            get
            {
                return _getuser;
            }
            set
            {
                _getuser = value;
                OnPropertyChanged("Objusers");
            }
        }

       
        private UserAccount objUserAccount;

        public useraccountViewModel()
        {
         
        }

        public useraccountViewModel(UserAccount objUa)
        {
            _getuser = FrontEnd.Model.MainWindowModel.GetUserlist;
            // Starts with the collection's current item selected, which can be null for an empty
            // list.
            SelectedView = (DataRowView)_getuser.CurrentItem;
            objUserAccount = objUa;
            // Double-clicking a row runs the same edit path as the edit command.
            objUserAccount.listView1Acc.MouseDoubleClick += new MouseButtonEventHandler(listView1_MouseDoubleClick);
        }

        private void listView1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            onnedituser();
        }

        private DataRowView _selectedView;

        public DataRowView SelectedView
        {
            get
            {
                return _selectedView;
            }
            set
            {
                _selectedView = value;
                OnPropertyChanged("SelectedView");
            }
        }

        public ICommand newuser
        {
            get
            {
                return new RelayCommand(
                 param => onnewuser()
                );
            }
        }

        private void onnewuser()
        {
            // Passes id 0 with mode "new" to EditUser.
            ModalService.NavigateTo(new EditUser(0,"new"), (returnValue) =>
            {
                // EditUserViewModel reloads only AdminForm's list; this one is reloaded on the way back.
                Objusers = MainWindowModel.GetUserlist;
            });
        }

        public ICommand edituser
        {
            get
            {
                return new RelayCommand(
                 param => onnedituser()
                );
            }
        }

        public void onnedituser()
        {
            string mode = "edit";
            try
            {
                DataRow row = SelectedView.Row;
                // The id column depends on the database. For Access it is column 0, otherwise
                // column 2. A null SelectedView throws here and lands in the catch.
                ModalService.NavigateTo(new EditUser((ConnectionHelper.ActiveConnection == "Access")?Convert.ToInt32(row[0]):Convert.ToInt32(row[2]), mode), (returnValue) =>
                {
                    Objusers = MainWindowModel.GetUserlist;
                });
            }
            catch
            {
                System.Windows.MessageBox.Show("Please select one name to edit...");
            }
        }

        public static void EditUser()
        {
        }

        public ICommand deleteuser
        {
            get
            {
                return new RelayCommand(
                 param => ondeleteuser()
                );
            }
        }

        private void ondeleteuser()
        {
            try
            {
                DataRow row = SelectedView.Row;
                string userName = row[3].ToString();
                // Uid 1 is never deleted, and the signed-in user cannot delete their own account.
                if (Convert.ToInt32(row["Uid"]) == 1)
                {
                        System.Windows.MessageBox.Show("Cannot delete super admin", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                }
                else if (Convert.ToInt32(row["Uid"]).Equals(Project.CurrentUId))
                {
                    System.Windows.MessageBox.Show("Logged in user cannot be delete");
                    return;

                }

                else if (System.Windows.MessageBox.Show("Are you sure to delete " + "   " + userName, "Confirm User Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    new MainWindowModel().deleteuser(userName);
                // The list is reloaded even when the user answers No.
                Objusers = MainWindowModel.GetUserlist;

                
            }
            catch
            {
                // Reached when nothing is selected, and also when a row value fails to convert.
                System.Windows.MessageBox.Show("Please select one name to delete");
            }
        }

        public ICommand passwords
        {
            get
            {
                return new RelayCommand(
                 param => onpasswords()
                );
            }
        }

        private void onpasswords()
        {
            ModalService.NavigateTo(new Passwordsettings(), (returnValue) =>
            {
            });
        }

        public ICommand Cancel
        {
            get
            {
                return new RelayCommand(
                 param => onCancel(param)
                );
            }
        }

        private void onCancel(object param)
        {
            // grdMain is a new Grid owned by this instance, so this only affects elements that
            // other code added to it. The parameter must be a UIElement, or the cast throws.
            if(grdMain != null)
                grdMain.Children.Remove((UIElement)param);
        }
    }
}
