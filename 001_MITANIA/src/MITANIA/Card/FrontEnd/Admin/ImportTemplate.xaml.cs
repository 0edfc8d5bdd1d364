/*
 * Hosts an import-template screen whose bindings run against an ImportTemplateViewModel created in
 * the constructor. Once loaded, it switches its window to software rendering. Read-only accessor
 * properties return its named child elements so code outside the class can reach them by type.
 */
using System;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace MITANIA.Card.FrontEnd.Admin
{
    /// <summary>
    /// Interaction logic for ImportTemplate.xaml
    /// </summary>
    public partial class ImportTemplate : UserControl
    {
        public ImportTemplate()
        {
            InitializeComponent();

            // Assigned after InitializeComponent so the elements built from the markup bind
            // against this view model; each new control gets its own instance.
            this.DataContext = new MITANIA.FrontEnd.ViewModel.ImportTemplateViewModel();
        }
        private void ImportTemplateControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // FromVisual gives null before the control is attached to a presentation source,
                // and a non-HWND source makes the cast throw; the try block lets loading continue
                // with default rendering.
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch (Exception ex) { }
        }
        public ImportTemplate ImportTemplateControlAcc
        {
            get { return ImportTemplateControl; }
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
        public Button btnExportAcc
        {
            get { return btnExport; }
        }
        public Button btnCancelAcc
        {
            get { return btnCancel; }
        }
        public TextBox txtFilePathAcc
        {
            get { return txtFilePath; }
        }
        public Button button1Acc
        {
            get { return button1; }
        }
        public TextBox txtNameACC
        {
            get { return txtName; }
        }
        public Label label3Acc
        {
            get { return label3; }
        }
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }
    }
}
