/*
 * Drives a change-password form. The Next command reads the user name from a bound property and
 * reads the three passwords directly from PasswordBoxes in the Grid passed as the command
 * parameter. It checks the current credentials through ChangePasswordModel, stores the new
 * password, then opens the Login window and raises RequestClose so the view can close itself.
 * Cancel takes the same exit path without changing anything, and problems are reported through the
 * bound Warning text.
 */
using MITANIA.FrontEnd.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MITANIA.FrontEnd.ViewModel
{
    public class ChangePasswordViewModel : ViewModelBase
    {
        public static bool islogin = false;

        private string _CheckUserName = "";

        public string CheckUserName
        {
            get { return _CheckUserName; }
            set { _CheckUserName = value; OnPropertyChanged("CheckUserName"); }
        }

        private string _Warning = "";

        public string Warning
        {
            get { return _Warning; }
            set { _Warning = value; OnPropertyChanged("Warning"); }
        }

        public ICommand Next
        {
            get
            {
                return new RelayCommand(param => onNext(param));
            }
        }

        /// <summary>
        /// param must be the Grid holding PasswordBoxes named CurPassword, NewPassword and
        /// ConfPassword, or the cast and the FindLogicalNode lookups fail. A Validity result above
        /// zero counts as a matching account.
        /// </summary>
        private void onNext(object param)
        {
            if (CheckUserName != "")
            {
                ChangePasswordModel objchPwdModel = new ChangePasswordModel();
                Grid gridObj = (Grid)param;
                PasswordBox pwd = (PasswordBox)LogicalTreeHelper.FindLogicalNode(gridObj, "CurPassword");
                if (objchPwdModel.Validity(CheckUserName, pwd.Password) > 0)
                {
                    PasswordBox npwd = (PasswordBox)LogicalTreeHelper.FindLogicalNode(gridObj, "NewPassword");
                    PasswordBox cpwd = (PasswordBox)LogicalTreeHelper.FindLogicalNode(gridObj, "ConfPassword");
                    // The current password is checked before new and confirm are compared, so a
                    // wrong current password is reported first; two empty new boxes count as
                    // matching.
                    if (npwd.Password != cpwd.Password)
                    {
                        Warning = "Confirm Password did not Match with New Password";
                        npwd.Focus();
                    }
                    else
                    {
                        objchPwdModel.ChangePassword(CheckUserName, npwd.Password);
                        System.Windows.MessageBox.Show("Password changed successfully", "Change Password", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        // The Login window is shown before RequestClose is raised, so a window is
                        // already open when this one closes.
                        new Card.FrontEnd.Login().Show();
                        onRequestClose();
                    }
                }
                else
                {
                    Warning = "Username / Password Entered do not Match any Account";
                    onMoveFocus("CheckUserName");
                }
            }
            else
            {
                Warning = "Enter Username";
                onMoveFocus("CheckUserName");
            }
        }

        public ICommand Cancel
        {
            get
            {
                return new RelayCommand(param => onCancel());
            }
        }

        private void onCancel()
        {
            new Card.FrontEnd.Login().Show();
            onRequestClose();
        }

        public event EventHandler RequestClose;

        private void onRequestClose()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = this.RequestClose;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }
    }
}
