/*
 * Collects SQL Server connection details and, on Connect, checks the required fields, builds a
 * connection string with SqlConnectionStringBuilder, opens and closes a test connection, then
 * closes the window passed as the command parameter. Toggling IntegratedSecurity clears the user
 * name and password and flips IsSqlEnabled. The built string stays in ConnectionString, which any
 * failure clears again.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using MITANIA.FrontEnd.ViewModel;
using System.Windows.Input;

namespace MITANIA.FrontEnd.Model.Admin
{
    public class ImportSqlServerModel : ViewModelBase
    {
        public ICommand OpenFolderPath
        {
            get
            {
                return new RelayCommand(param => onOpenFolderPath(param));
            }
        }

        private void onOpenFolderPath(object param)
        {

        }

        public ICommand Connect
        {
            get
            {
                return new RelayCommand(param => onSqlConnect(param));
            }
        }

        /// <summary>
        /// Checks run in order: server name, then user name and database name for SQL login, or
        /// only the database name with integrated security. Each compares with "", so a field never
        /// set is still null, passes, and reaches the builder as an empty string through ??. No
        /// password is required.
        /// </summary>
        public void onSqlConnect(object param)
        {
            try
            {
                if (ServerName == "")
                {
                    MessageBox.Show("Please enter the server name", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (!IntegratedSecurity)
                {
                    if (UserName == "")
                    {
                        MessageBox.Show("Please enter the user name", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else if (DatabaseName == "")
                    {
                        MessageBox.Show("Please enter the database name", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        // ConnectionString is assigned before the test open; the window closes
                        // only after Open and Close succeed, and param must be a Window or the
                        // cast throws into the catch below.
                        SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                        csb.DataSource = ServerName ?? "";
                        csb.InitialCatalog = DatabaseName ?? "";
                        csb.UserID = UserName ?? "";
                        csb.Password = Password ?? "";
                        ConnectionString = csb.ConnectionString;
                        SqlConnection Sconn = new SqlConnection(ConnectionString);
                        Sconn.Open();
                        Sconn.Close();
                        ((Window)param).Close();
                    }
                }
                else if(DatabaseName == "")
                {
                    MessageBox.Show("Please enter the database name", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                    csb.DataSource = ServerName ?? "";
                    csb.InitialCatalog = DatabaseName ?? "";
                    csb.IntegratedSecurity = true;
                    ConnectionString = csb.ConnectionString;
                    SqlConnection Sconn = new SqlConnection(ConnectionString);
                    Sconn.Open();
                    Sconn.Close();
                    ((Window)param).Close();
                }

            }
            catch (Exception ex)
            {
                // Any exception, from the builder, the open or the cast, clears ConnectionString
                // and leaves the window open.
                ConnectionString = "";
                MessageBox.Show("Sql Exception :" + ex.Message);
            }
        }

        private bool _IntegratedSecurity;

        public bool IntegratedSecurity
        {
            // Reading the flag also sets IsSqlEnabled to its opposite, so the enabled state
            // follows the flag even if the setter never ran.
            get
            {
                IsSqlEnabled = !_IntegratedSecurity;
                return _IntegratedSecurity;
            }
            set
            {
                // Turning integrated security on disables and clears the user name and password;
                // turning it off only re-enables those fields.
                _IntegratedSecurity = value;
                if (_IntegratedSecurity)
                {
                    IsSqlEnabled = false;
                    UserName = "";
                    Password = "";
                }
                else
                    IsSqlEnabled = true;
                OnPropertyChanged("IntegratedSecurity");
            }
        }

        private string _UserName;

        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                OnPropertyChanged("UserName");
            }
        }

        private string _ServerName;

        public string ServerName
        {
            get { return _ServerName; }
            set
            {
                _ServerName = value;
                OnPropertyChanged("ServerName");
            }
        }

        private string _DatabaseName;

        public string DatabaseName
        {
            get { return _DatabaseName; }
            set
            {
                _DatabaseName = value;
                OnPropertyChanged("DatabaseName");
            }
        }

        private string _Password;

        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                OnPropertyChanged("Password");
            }
        }

        private bool _IsEnabled;

        public bool IsSqlEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsSqlEnabled");
            }
        }


        private string _ConnectionString;

        public string ConnectionString
        {
            get { return _ConnectionString; }
            set
            {
                _ConnectionString = value;
                OnPropertyChanged("ConnectionString");
            }
        }

    }
}
