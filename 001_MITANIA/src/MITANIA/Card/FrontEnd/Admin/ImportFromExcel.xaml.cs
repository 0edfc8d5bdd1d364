using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ServiceModel;
using System.Data.OleDb;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using MITANIA.FrontEnd.Model.Admin;
using DalnoTia;
using MITANIA.FrontEnd.ViewModel;
using System.Timers;

namespace MITANIA.Card.FrontEnd.Admin
{
    /// <summary>
    /// Interaction logic for ImportFromExcel.xaml
    /// </summary>
    public partial class ImportFromExcel : UserControl
    {
        /// <summary>
        /// Shared by every instance; replaced with the view's DataContext when a view loads, so the
        /// last loaded view wins.
        /// </summary>
        public static ExcelControls ObjExcelCntrls = new ExcelControls();
        /// <summary>
        /// Index of the selected import tab, updated on each tab change; starts at 0, the first
        /// tab.
        /// </summary>
        public static int ActiveTab = 0;
        public ImportFromExcel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns this same control, named in XAML, so templates can reach it by property.
        /// </summary>
        public ImportFromExcel ImportExcelControlAcc //Control to access in the data template.
        {
            get { return this.ImportExcelControl; }
        }

        public ComboBox cbProjectsAcc //Control to access in the data template.
        {
            get { return this.cbProjects; }
        }

        public ComboBox ListCardsAcc //Control to access in the data template.
        {
            get { return this.ListCards; }
        }

        public ListView lstControlsAcc //Control to access in the data template.
        {
            get { return this.lstControls; }
        }

        public Button button2Acc //Control to access in the data template.
        {
            get { return this.button2; }
        }

        public Button button1Acc //Control to access in the data template.
        {
            get { return this.button1; }
        }

        public Button button3Acc //Control to access in the data template.
        {
            get { return this.button3; }
        }

        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        private void ImportExcelControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure here is swallowed, so a missing or wrong-typed DataContext leaves
            // ObjExcelCntrls unchanged.
            try
            {
                (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                // Cast throws if the DataContext is not an ExcelControls, skipping the assignment.
                ObjExcelCntrls = (ExcelControls)this.DataContext;
                // The import (ImportProgress) reads the view model from here, on both paths.
                DataEntryViewModel.ec = ObjExcelCntrls;

            }
            catch { }
        }

        /// <summary>Cancel, shown when the screen is opened as a dialog (from data entry).</summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            GlobalServices.ModalService.GoBackward(false);
        }

        private void lstControls_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void lstControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when no tab is selected, so readers of ActiveTab must allow for
            // it.
            ActiveTab =  tabControl1.SelectedIndex;

        }
    }
}
