/*
 * Handles the login window. The constructor runs SystemPathModel.MakeDBChanges before any login is
 * tried. A login passes the typed name and the Login window's password box to LoginModel.Validity;
 * a positive result is the user id, stored with the name in Project, after which the login window
 * is hidden, MainWindow is shown modally and the login window closes once it returns. Any other
 * outcome or an exception sets Warning instead.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so code handling the login window's closing can read it; set true just before
        /// the main window opens.
        /// </summary>
        public static bool IsButtonClick;
        #region DataMembers

        string _CheckUserName = "";
        string _Warning;

        #endregion


        #region Constructor

        public LoginViewModel()
        {
            SystemPathModel.MakeDBChanges();
        }

        #endregion


        #region Public Properties

        public string CheckUserName
        {
            get
            {
                return _CheckUserName;
            }
            set
            {
                _CheckUserName = value;
                OnPropertyChanged("CheckUserName");
            }
        }

        public string Warning
        {
            get { return _Warning; }
            set
            {
                _Warning = value;
                OnPropertyChanged("Warning");
            }
        }
        #endregion


        #region Commands

        public ICommand Login
        {
            get
            {
                return new RelayCommand(
                    param => onLogin(param)
                 );
            }
        }

        private void onLogin(object loginView)
        {
            try
            {
                if (CheckUserName != "")
                {
                    // The command parameter must be the Login window, since the password is read
                    // from its passwd box; a result of 0 or less counts as a failed login.
                    var tUid = new LoginModel().Validity(CheckUserName, ((MITANIA.Card.FrontEnd.Login)loginView).passwd.Password);
                    if (tUid > 0)
                    {
                        Project.CurrentUser = CheckUserName;
                        Project.CurrentUId = tUid;
                        MITANIA.Card.FrontEnd.MainWindow wnd = new MITANIA.Card.FrontEnd.MainWindow();
                        LoginViewModel.IsButtonClick = true;
                        ((System.Windows.UIElement)loginView).Visibility = Visibility.Hidden;
                        // ShowDialog blocks until the main window closes, and only then is the
                        // login window closed.
                        wnd.ShowDialog();
                        ((System.Windows.Window)loginView).Close();
                    }
                    else
                    {
                        Warning = "Invalid Username / Password";
                        onMoveFocus("CheckUserName");
                    }
                }
                else
                {
                    Warning = "You Must enter a Username to Login";
                    onMoveFocus("CheckUserName");
                }
            }
            catch (Exception ex)
            {
                Warning = "Login failed: " + ex.Message;
                var loginWindow = loginView as System.Windows.Window;
                if (loginWindow != null && loginWindow.IsLoaded)
                {
                    // Shown again, so closing it must end the program as before the login.
                    LoginViewModel.IsButtonClick = false;
                    loginWindow.Visibility = Visibility.Visible;
                }
            }
        }



        public ICommand Cancel
        {
            get
            {
                return new RelayCommand(
                    param => onCancel()
                 );
            }
        }

        private void onCancel()
        {
            onRequestClose();
        }

        public ICommand ChangePassword
        {
            get
            {
                return new RelayCommand(
                    param => onChangePassword()
                 );
            }
        }

        private void onChangePassword()
        {
            // The flag is true only while the change-password dialog is open, since ShowDialog
            // blocks until it closes.
            ChangePasswordViewModel.islogin = true;
            MITANIA.Card.FrontEnd.ChangePassword wnd = new MITANIA.Card.FrontEnd.ChangePassword();
            wnd.ShowDialog();
            ChangePasswordViewModel.islogin = false;
        }
        #endregion


        #region Window Events
        public event EventHandler RequestClose;

        private void onRequestClose()
        {
            try
            {
                // Copying the handler first means one removed after the null check is not called
                // as null; exceptions from handlers are swallowed.
                EventHandler handler = this.RequestClose;

                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            catch
            { }
        }
        #endregion
    }
}
