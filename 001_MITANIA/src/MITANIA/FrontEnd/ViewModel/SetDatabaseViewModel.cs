/*
 * Edits the database connection settings. Each setter writes its value both to the view model's
 * field and to the matching static SetDatabaseModel property, so the model always holds the latest
 * typed values. Save requires a server and a database name, calls the model's Save and reports
 * either success or the exception's message. DatabaseSelection shows the grdSqlServer panel only
 * for the third combo entry.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    public class SetDatabaseViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Both commands do nothing while this grid is null; closing removes the given element from
        /// its children.
        /// </summary>
        public Grid grdMain = new Grid();
        SetDatabaseModel setDatabaseModel = new SetDatabaseModel();
        string _server;
        string _database;
        string _username;
        string _password;
         #endregion 

        #region Property

        public string Server
        {
            get { return _server; }
            set
            {
                // The static property is assigned first and the field gets the same value, so
                // every instance shares what the model holds.
                _server = SetDatabaseModel.Server = value;
                OnPropertyChanged("Server");
            }
        }

        public string Database
        {
            get { return _database; }
            set
            {
                _database = SetDatabaseModel.Database = value;
                OnPropertyChanged("Database");
            }
        }

        public string UserName
        {
            get { return _username; }
            set
            {
                _username = SetDatabaseModel.UserName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get { return _password; }
            set 
            {
                _password = SetDatabaseModel.Password = value;
                OnPropertyChanged("Password");
            }
        }
        #endregion 
        #region Command

        public ICommand Save
        {
            get
            {
                return new RelayCommand(
                    param => onSave(param)
                 );
            }
        }

        public ICommand CloseForm
        {    
            get
            {
                return new RelayCommand(
                    param => onCloseForm(param)
                 );
            }
        }
        private void onCloseForm(object param)
        {
            if (grdMain == null)
                return;
            grdMain.Children.Remove((UIElement)param);
        }

        /// <summary>
        /// Only Server and Database are required; user name and password may be empty.
        /// </summary>
        protected bool ValidateCtrl()
        {
            if (string.IsNullOrEmpty(Server))
            {
                System.Windows.MessageBox.Show("Enter Server Name");
                return false;
            }
            if (string.IsNullOrEmpty(Database))
            {
                System.Windows.MessageBox.Show("Enter Database Name");
                return false;
            }
            return true;
        }

        private void onSave(object param)
        {
            if (grdMain == null)
                return;
            if (ValidateCtrl())
            {
                try
                {
                    // The choice is kept only when the connection opens.
                    setDatabaseModel.Save();
                    // Shown only when Save returns without throwing; any exception's message is
                    // shown instead.
                    System.Windows.MessageBox.Show("Database Set to Sql Server");
                }
                catch (Exception exp)
                {
                    System.Windows.MessageBox.Show(exp.Message);
                }
            }
            

        }

        #endregion	

        #region CommandMethods
        /// <summary>
        /// Handles the combo's selection change: index 2 shows the grdSqlServer panel and any other
        /// index hides it, with Hidden keeping its layout space. Nothing happens if the panel is
        /// not found in grdMain's logical tree.
        /// </summary>
        public void DatabaseSelection(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cm = (ComboBox)e.Source;
            Grid grdSqlDbs = (Grid)LogicalTreeHelper.FindLogicalNode(grdMain, "grdSqlServer");

            if (cm.SelectedIndex == 2)
            {
                if (grdSqlDbs == null)
                    return;
                grdSqlDbs.Visibility = Visibility.Visible;
                return;
            }
            if (grdSqlDbs == null)
                return;
            grdSqlDbs.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
