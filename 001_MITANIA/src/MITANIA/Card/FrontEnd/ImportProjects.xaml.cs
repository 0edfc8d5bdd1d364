/*
 * Code-behind for the project import control. The constructor builds the XAML, then hands the
 * control to a new ImportProjectViewModel that becomes its DataContext. The public *Acc properties
 * let that view model reach the named name, path, browse, import and close controls, and the load
 * handler forces software rendering on the host window.
 */
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    #region New Import Screen
    public partial class ImportProjects : UserControl
    {
        #region Function Declaration

        /// <summary>
        /// For Initialising the class varaiables
        /// </summary>
        public ImportProjects()
        {
            InitializeComponent();
            // InitializeComponent runs first, so the named controls already exist if the view
            // model reads them while it is being built.
            ImportProjectViewModel objvm = new ImportProjectViewModel(this);
            this.DataContext = objvm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The render mode belongs to the whole host window, and any exception, including the
            // one from a null source, is swallowed.
            try
            {
                //To Resolve binding issue with Tablet
                ((System.Windows.Interop.HwndSource)(System.Windows.Interop.HwndSource.FromDependencyObject(this))).CompositionTarget.RenderMode
                     = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }
        #endregion
        public ImportProjects ImportProjectControlAcc { get { return this.ImportProjectControl; } }
        public TextBox txt_ProjNameAcc { get { return this.txt_ProjName; } }
        public Label lbl_currentAcc { get { return this.lbl_current; } }
        public Button btn_browseAcc { get { return this.btn_browse; } }
        public TextBox txt_pathAcc { get { return this.txt_path; } }
        public Button btn_importAcc { get { return this.btn_import; } }
        public Button btn_CloseAcc { get { return this.btn_Close; } }
        public Label label1Acc { get { return this.label1; } }
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }
    }
    #endregion
}
