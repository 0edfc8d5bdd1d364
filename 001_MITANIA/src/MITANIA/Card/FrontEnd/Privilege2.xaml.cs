/*
 * Code-behind for a privilege screen that shows project, template, record and report permissions
 * as check boxes for one user. The main constructor stores the user id and a Privilge1 instance in
 * public fields, then builds a Privilege2viewmodel from this control and the id. The view model
 * reaches the check boxes, group boxes and buttons through the public *Acc properties. On load the
 * host window switches to software rendering.
 */
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    #region Privilage2 Screen
    public partial class Privilege2 : UserControl
    {
        #region Function Declaration
        /// <summary>
        /// Kept as the caller gave it, so code holding this control can reach that Privilge1
        /// instance.
        /// </summary>
        public Privilge1 objpr1;
        public int uid;
        public Privilege2(int userId, Privilge1 objpr)
        {
            InitializeComponent();
            // Both fields are set before the view model is created, so they already hold their
            // values if it reads them from the control.
            this.uid = userId; objpr1 = objpr;
            this.DataContext = new Privilege2viewmodel(this, uid);
           

        }
        /// <summary>
        /// Leaves the XAML unbuilt and sets no DataContext, so contentLoaded stays false for a
        /// control made this way.
        /// </summary>
        public Privilege2()
        {
        }
        /// <summary>
        /// For Load Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure to reach the window source is caught and ignored.
            try
            {
                //To Resolve binding issue with Tablet
                ((System.Windows.Interop.HwndSource)(System.Windows.Interop.HwndSource.FromDependencyObject(this))).CompositionTarget.RenderMode
                     = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }

        }

        #endregion
        public GroupBox groupBox1Acc { get { return this.groupBox1; } }
        public CheckBox chk_deleteprojectAcc { get { return this.chk_deleteproject; } }
        public CheckBox chk_createprojectAcc { get { return this.chk_createproject; } }
        public CheckBox chk_designtemplateAcc { get { return this.chk_designtemplate; } }
        public CheckBox chk_modifyAcc { get { return this.chk_modify; } }
        public CheckBox chk_deleteTemplateAcc { get { return this.chk_deleteTemplate; } }
        public GroupBox groupBox3Acc { get { return this.groupBox3; } }
        public CheckBox chk_addrecordAcc { get { return this.chk_addrecord; } }
        public CheckBox chk_deleterecordAcc { get { return this.chk_deleterecord; } }
        public CheckBox chk_editrecordAcc { get { return this.chk_editrecord; } }
        public CheckBox chk_printAcc { get { return this.chk_print; } }
        public CheckBox chk_importAcc { get { return this.chk_import; } }
        public GroupBox groupBox4Acc { get { return this.groupBox4; } }
        public CheckBox chk_exportAcc { get { return this.chk_export; } }
        public CheckBox chk_printreportAcc { get { return this.chk_printreport; } }
        public CheckBox chk_viewreportAcc { get { return this.chk_viewreport; } }
        /// <summary>
        /// Returns the same chk_print check box as chk_printAcc.
        /// </summary>
        public CheckBox chk_printACC { get { return this.chk_print; } }
        public Button btn_finishAcc { get { return this.btn_finish; } }
        public Button button1ACC { get { return this.button1; } }
        public Button btn_backAcc { get { return this.btn_back; } }
        public CheckBox chk_adminAcc { get { return this.chk_admin; } }

        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }
    }
    #endregion
}
