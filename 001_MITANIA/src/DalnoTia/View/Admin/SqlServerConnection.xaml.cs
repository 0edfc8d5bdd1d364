/*
 * Dialog that edits SQL Server connection details: the constructor seeds the text boxes and the
 * bound ImportSqlServerModel from the caller's values. When the window closes, the box contents
 * and the model's connection string are copied into public fields for the opener to read. The
 * close button clears the connection string first, so a caller that finds it empty can treat the
 * dialog as dismissed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model.Admin;
using DalnoTia;
using MITANIA.FrontEnd;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using System.Windows.Ink;
using System.Data.SqlClient;
namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for SqlServerConnection.xaml
    /// </summary>
    public partial class SqlServerConnection : System.Windows.Window
    {
        ImportSqlServerModel Obj = new ImportSqlServerModel();
        public string connectionstring = "";
        private string _sqlservername = "";

        public string sqlservername
        {
            get { return _sqlservername; }
            set { _sqlservername = value; }
        }
        private string _sqlserverdbname = "";

        public string sqlserverdbname
        {
            get { return _sqlserverdbname; }
            set { _sqlserverdbname = value; }
        }
        private string _sqlusername = "";

        public string sqlusername
        {
            get { return _sqlusername; }
            set { _sqlusername = value; }
        }
        private string _sqlpassword = "";

        public string sqlpassword
        {
            get { return _sqlpassword; }
            set { _sqlpassword = value; }
        }

        public SqlServerConnection(string servername, string dbname, string username, string password)
        {
            // Assigned before InitializeComponent, so the bindings created while the markup loads
            // already find Obj.
            this.DataContext = Obj;
            Obj.ConnectionString = "";
            InitializeComponent();
            txtDatabase.Text = dbname;
            // An empty user name checks integrated security; username must not be null, since
            // Equals is called on it.
            if (username.Equals(""))
                chkIntegratedSecurity.IsChecked = true;
            txtUserName.Text = username;
            txtPassword.Text = password;
            txtServerName.Text = servername;
            Obj.UserName = username;
            Obj.Password = password;
            Obj.ServerName = servername;
            Obj.DatabaseName = txtDatabase.Text;
        }
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before Close, so the Closing handler hands an empty connectionstring to the
            // caller.
            Obj.ConnectionString = "";
            this.Close();
        }

        private void grdSqlConnect_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            sqlservername = txtServerName.Text;
            sqlserverdbname = txtDatabase.Text;
            sqlusername = txtUserName.Text;
            sqlpassword = txtPassword.Text;
            // Copies whatever the model holds at close; after btn_Close_Click that is the empty
            // string.
            connectionstring = Obj.ConnectionString;

        }
    }
}
