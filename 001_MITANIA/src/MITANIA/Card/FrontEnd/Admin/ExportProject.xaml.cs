using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalnoTia.Utilities;
using MITANIA.FrontEnd.ViewModel;


namespace MITANIA.Card.FrontEnd.Admin
{
    /// <summary>
    /// Interaction logic for ExportProject.xaml
    /// </summary>
    public partial class ExportProject : UserControl
    {
        public ExportProject()
        {
            InitializeComponent();
            // The view builds its own view model, so any DataContext set from outside before
            // construction is replaced.
            this.DataContext = new ExportProjectViewModel();
        }

        /// <summary>
        /// Returns this control itself, named in XAML as ExportProjectControl.
        /// </summary>
        public ExportProject ExportProjectControlAcc //Control to access in the data template.
        {
            get { return this.ExportProjectControl; }
        }

        public Label label1Acc //Control to access in the data template.
        {
            get { return this.label1; }
        }

        public ListBox lstProjectsAcc //Control to access in the data template.
        {
            get { return this.lstProjects; }
        }

        public Label label2Acc //Control to access in the data template.
        {
            get { return this.label2; }
        }

        public ListView lstCardsAcc //Control to access in the data template.
        {
            get { return this.lstCards; }
        }

        public RadioButton radioButton1Acc //Control to access in the data template.
        {
            get { return this.radioButton1; }
        }

        public RadioButton radioButton2Acc //Control to access in the data template.
        {
            get { return this.radioButton2; }
        }

        public Button btnExportAcc//Control to access in the data template.
        {
            get { return this.btnExport; }
        }

        public Button btnCancelAcc //Control to access in the data template.
        {
            get { return this.btnCancel; }
        }

        public CheckBox chkSelectAllAcc //Control to access in the data template.
        {
            get { return this.chkSelectAll; }
        }

        /// <summary>
        /// Exposes the generated InitializeComponent flag; true once the XAML has been loaded.
        /// </summary>
        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        private void ExportProjectControl_Loaded(object sender, RoutedEventArgs e)
        {
            // PresentationSource is null until the control is in a window, so the cast result can
            // be null; the empty catch hides that and any render-mode failure.
            try
            {
                (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }
    }
}
