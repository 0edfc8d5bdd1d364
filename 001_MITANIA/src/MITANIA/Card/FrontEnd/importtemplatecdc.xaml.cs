/*
 * Import-template control that exposes its buttons and text boxes through read-only properties and
 * binds an ImportTemplateCDCViewModel. The project id is kept in a static string, so it is shared
 * by every instance and set by the last one built with the long constructor. On load the window
 * switches to software rendering.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for ImportTemplateCDC.xaml
    /// </summary>
    public partial class ImportTemplateCDC : UserControl
    {
        /// <summary>
        /// Static, so constructing a second control overwrites the value the first one set.
        /// </summary>
        public static string projectID;

        public Button btnExportACC
        {
            get
            {
                return btnExport;
            }
        }

        public Button btnCancelAcc
        {
            get
            {
                return btnCancel;
            }
        }

        public TextBox txtFilePathAcc
        {
            get
            {
                return txtFilePath;
            }
        }

        public Button button1Acc
        {
            get
            {
                return button1;
            }
        }

        public TextBox txtNameACC
        {
            get
            {
                return txtName;
            }
        }

        public new bool contentLoaded
        {
            get
            {
                return _contentLoaded;
            }
        }

        /// <summary>
        /// Does not call InitializeComponent, so named elements stay null, the accessors return
        /// null and contentLoaded stays false.
        /// </summary>
        public ImportTemplateCDC()
        {

        }

        public ImportTemplateCDC(long projectid)
        {
            InitializeComponent();
            // The long is stored as its decimal text, e.g. 42 becomes "42", and is set before the
            // view model is created.
            projectID = projectid.ToString();
            this.DataContext = new MITANIA.FrontEnd.ViewModel.ImportTemplateCDCViewModel();
        }

        private void ImportTemplateControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }
    }
}
