/*
 * Code-behind for an export control that creates its own ExportTemplateViewModel as DataContext.
 * It exposes its named XAML elements through read-only properties, so outside code can reach the
 * project list, card list, radio buttons, select-all box and buttons. When the control is loaded,
 * it switches the hosting window's rendering to software only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using ViewModel = MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for ExportTemplate.xaml
    /// </summary>
	public partial class ExportTemplate : UserControl
	{
        #region Accessors

        /// <summary>
        /// Returns the element named ExportProjectControl in the XAML, typed as this same control
        /// class.
        /// </summary>
        public ExportTemplate ExportProjectControlAcc
        {
            get { return ExportProjectControl; }
        }
        public Label label1Acc
        {
            get { return label1; }
        }
        public ListBox lstProjectsAcc
        {
            get { return lstProjects; }
        }
        public Label label2Acc
        {
            get { return label2; }
        }
        public ListView lstCardsAcc
        {
            get { return lstCards; }
        }
        public RadioButton radioButton1Acc
        {
            get { return radioButton1; }
        }
        public RadioButton radioButton2Acc
        {
            get { return radioButton2; }
        }
        public Button btnExportAcc
        {
            get { return btnExport; }
        }
        public Button btnCancelAcc
        {
            get { return btnCancel; }
        }
        public CheckBox chkSelectAllAcc
        {
            get { return chkSelectAll; }
        }
        /// <summary>
        /// Exposes the generated _contentLoaded flag, which InitializeComponent sets the first time
        /// the XAML is loaded.
        /// </summary>
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        #endregion

        #region Constructors

        public ExportTemplate()
		{
			this.InitializeComponent();
            // Set after InitializeComponent, so each instance gets its own view model and the XAML
            // bindings resolve against it.
            this.DataContext = new ViewModel.ExportTemplateViewModel();
		}

        #endregion

        #region Events

        private void ExportProjectControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // FromVisual returns null when the control has no presentation source, and the as
                // cast gives null for a non-Hwnd source. In either case the next line throws, the
                // empty catch swallows the exception, and rendering is left unchanged.
                var source = PresentationSource.FromVisual(this) as HwndSource;
                // RenderMode belongs to the whole HwndSource, so every visual in the hosting
                // window is then drawn in software, not just this control.
                source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch { }

        }
        
        #endregion

     

    
    }
}
