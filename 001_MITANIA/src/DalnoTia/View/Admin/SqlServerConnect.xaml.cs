/*
 * Code-behind for the SqlServerConnect user control; its constructor only calls
 * InitializeComponent, and this file defines no other logic.
 */
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using static MITANIA.Card.FrontEnd.GlobalServices;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model.Admin;


namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for SqlServerConnect.xaml
    /// </summary>
    public partial class SqlServerConnect : UserControl
    {
        public SqlServerConnect()
        {
            InitializeComponent();
        }
    }
}
