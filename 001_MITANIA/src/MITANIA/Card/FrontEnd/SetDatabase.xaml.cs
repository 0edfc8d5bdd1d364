/*
 * Code-behind for the database connection settings control. It builds the XAML, sets a
 * SetDatabaseViewModel as DataContext and routes the database combo box's SelectionChanged event
 * to that view model's DatabaseSelection handler. The server, database, user name and password
 * boxes, the SQL Server grid, the labels and the save and cancel buttons are exposed as public
 * properties. On load the host window is put into software rendering.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    #region Database Connections Type Settings
    public partial class SetDatabase : UserControl
    {
        public SetDatabase SetDatabaseControlAcc { get { return this.SetDatabaseControl; } }
        public Label label1Acc { get { return label1; } }
        public System.Windows.Controls.ComboBox cmbDatabaseAcc { get { return cmbDatabase; } }
        public System.Windows.Controls.Grid grdSqlServerAcc { get { return grdSqlServer; } }
        public System.Windows.Controls.Label label2Acc { get { return label2; } }
        public System.Windows.Controls.Label label3Acc { get { return label3; } }
        public System.Windows.Controls.Label label4Acc { get { return label4; } }
        public System.Windows.Controls.Label label5Acc { get { return label5; } }
        public System.Windows.Controls.TextBox txtServerAcc { get { return txtServer; } }
        public System.Windows.Controls.TextBox txtDatabseAcc { get { return txtDatabse; } }
        public System.Windows.Controls.TextBox txtUserNameAcc { get { return txtUserName; } }
        public System.Windows.Controls.TextBox txtPasswordAcc { get { return txtPassword; } }
        public System.Windows.Controls.Label label6Acc { get { return label6; } }
        public System.Windows.Controls.Button btnCancelACC { get { return this.btnCancel; } }
        public System.Windows.Controls.Button btnSaveACC { get { return this.btnSave; } }
        public SetDatabase()
        {
            this.InitializeComponent();
            // Unlike the other screens, this view model is built without a reference to the
            // control, so it is linked only through DataContext and the event subscription below.
            SetDatabaseViewModel objVM = new SetDatabaseViewModel();

            this.DataContext = objVM;
            // Because it subscribes after DataContext is set, the handler is attached to the same
            // view model instance that the bindings use.
            cmbDatabase.SelectionChanged += new SelectionChangedEventHandler(objVM.DatabaseSelection);
        }

        #region ControlEvents
        private void SetDatabaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //To Resolve binding issue with Tablet
                ((System.Windows.Interop.HwndSource)(System.Windows.Interop.HwndSource.FromDependencyObject(this))).CompositionTarget.RenderMode
                     = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }
        #endregion
    }
    #endregion
}
