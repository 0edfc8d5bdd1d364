/*
 * Hosts a live-link setup screen with project and link lists, a card combo box, and a tab control
 * whose SQL, Access and Excel tabs hold connection fields. Loading switches the hosting window to
 * software rendering. A long run of read-only accessor properties returns each named element so
 * code outside the class can read or drive the form by typed reference. No view model is assigned
 * here, so any DataContext has to come from the caller or the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for LiveLink.xaml
    /// </summary>
    public partial class LiveLink : UserControl
    {
        public LiveLink()
        {
            InitializeComponent();
        }
        private void LiveLinkControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast and the RenderMode change sit inside try: FromVisual returns null until
                // the control is attached to a presentation source, and a non-HWND source makes
                // the cast throw, so the control then keeps its default rendering.
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Returns the element named LiveLinkControl, which has this class's own type; the
        /// accessors below follow the same pattern, one per named element, and only read the field,
        /// never replace it.
        /// </summary>
        public LiveLink LiveLinkControlAcc
        {
            get { return LiveLinkControl; }
        }
        public Label label2ACC
        {
            get { return label2; }
        }
        public ListBox lstProjectsAcc
        {
            get { return lstProjects; }
        }
        public Label label1Acc
        {
            get { return label1; }
        }
        public ListBox lstLiveLinksAcc
        {
            get { return lstLiveLinks; }
        }
        public Button btnCancelAcc
        {
            get { return btnCancel; }
        }
        public ComboBox cmbCardAcc
        {
            get { return cmbCard; }
        }
        public Button btnDeleteACC
        {
            get { return btnDelete; }
        }
        public Button btnSaveACC
        {
            get { return btnSave; }
        }
        /// <summary>
        /// Exposes the tab control itself; the tabSqlAcc, tabAccessAcc and tabExcelAcc accessors
        /// return its individual tabs.
        /// </summary>
        public TabControl tabControl1ACC
        {
            get { return tabControl1; }
        }
        public TabItem tabSqlAcc
        {
            get { return tabSql; }
        }
        public Label label4Acc
        {
            get { return label4; }
        }
        public TextBox txtSqlServerAcc
        {
            get { return txtSqlServer; }
        }
        public TextBox txtSqlDbAcc
        {
            get { return txtSqlDb; }
        }
        public Label label6ACC
        {
            get { return label6; }
        }
        public TextBox txtSqlUserACC
        {
            get { return txtSqlUser; }
        }
        public Label label7ACC
        {
            get { return label7; }
        }
        public TextBox txtSqlPassAcc
        {
            get { return txtSqlPass; }
        }
        public Button button1Acc
        {
            get { return button1; }
        }
        public TabItem tabAccessAcc
        {
            get { return tabAccess; }
        }
        public Label label8Acc
        {
            get { return label8; }
        }
        public TextBox txtAccDbACC
        {
            get { return txtAccDb; }
        }
        public Label label10Acc
        {
            get { return label10; }
        }
        public TextBox txtAccPassAcc
        {
            get { return txtAccPass; }
        }
        public Button btnAccConnectAcc
        {
            get { return btnAccConnect; }
        }
        public TabItem tabExcelAcc
        {
            get { return tabExcel; }
        }
        public ComboBox comboBox2ACC
        {
            get { return comboBox2; }
        }
        public Label label15ACC
        {
            get { return label15; }
        }
        public Label label16Acc
        {
            get { return label16; }
        }
        public ListView listView1Acc
        {
            get { return listView1; }
        }
        /// <summary>
        /// Reports the flag InitializeComponent sets once the markup is loaded; before that, the
        /// fields behind the accessors above are still null.
        /// </summary>
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
