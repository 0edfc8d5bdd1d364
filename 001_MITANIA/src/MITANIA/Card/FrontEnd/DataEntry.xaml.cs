/*
 * Runs the card data-entry screen. The constructor makes the control auto-size at run time, binds
 * a DataEntryViewModel that receives the control itself, and registers Ctrl+F on the shared
 * quick-search command. Button and command handlers pass a specific grid to view-model methods as
 * the target. Loading resets a drag-and-drop flag, switches to software rendering and shows
 * printed.png from the application folder. Toolbar loading strips the overflow area, and the zoom
 * slider resizes both preview viewboxes by a scaled step.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.Controls;


namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for DataEntry.xaml
    /// </summary>
    public partial class DataEntry : UserControl
    {
        /// <summary>
        /// Static, so one command object and its gesture list are shared by every DataEntry
        /// instance.
        /// </summary>
        public static RoutedCommand QuickSearchCommand = new RoutedCommand();

        /// <summary>
        /// Read-only accessors that hand out the XAML-generated controls, so code holding this
        /// control, such as the view model it is passed to, can reach them.
        /// </summary>
        public System.Windows.Controls.Grid gridsAcc { get { return grids; } }
        public System.Windows.Controls.Label label1Acc { get { return label1; } }
        public System.Windows.Controls.Grid grdMainAcc { get { return grdMain; } }
        public System.Windows.Controls.GridSplitter gridSplitter1ACC { get { return gridSplitter1; } }
        public System.Windows.Controls.Label label4ACC { get { return label4; } }
        public System.Windows.Controls.Menu menu1Acc { get { return menu1; } }
        public System.Windows.Controls.Label label2Acc { get { return label2; } }
        public System.Windows.Controls.ListBox lstCardAcc { get { return lstCard; } }
        public System.Windows.Controls.Button btnViewACC { get { return btnView; } }
        public System.Windows.Controls.Label label3ACC { get { return label3; } }
        public System.Windows.Controls.Button btnImportDataAcc { get { return btnImportData; } }
        public System.Windows.Controls.Button btnSearchAcc { get { return btnSearch; } }
        public System.Windows.Controls.Button livelinksACC { get { return livelinks; } }
        public System.Windows.Controls.TextBox recordFromTextboxAcc { get { return recordFromTextbox; } }
        public System.Windows.Controls.TextBox recordToTextboxACC { get { return recordToTextbox; } }
        public System.Windows.Controls.CheckBox chkPrintAllACC { get { return chkPrintAll; } }
        public System.Windows.Controls.Button btnPrintBatchAcc { get { return btnPrintBatch; } }
        public System.Windows.Controls.GroupBox groupBox2Acc { get { return groupBox2; } }
        public System.Windows.Controls.CheckBox chkPrintAcc { get { return chkPrint; } }
        public System.Windows.Controls.CheckBox chkFrontACC { get { return chkFront; } }
        public System.Windows.Controls.CheckBox chkBackACC { get { return chkBack; } }
        public System.Windows.Controls.DockPanel dckCardAcc { get { return dckCard; } }
        public System.Windows.Controls.Grid grdCardAcc { get { return grdCard; } }
        public System.Windows.Controls.Button btnSaveACC { get { return btnSave; } }
        public System.Windows.Controls.Grid grdDataEntryAcc { get { return grdDataEntry; } }
        public System.Windows.Controls.Label lblCardNameACC { get { return lblCardName; } }
        public System.Windows.Controls.Button btnPrevACC { get { return btnPrev; } }
        public System.Windows.Controls.Button btnNextAcc { get { return btnNext; } }
        public System.Windows.Controls.Button btnLastAcc { get { return btnLast; } }
        public System.Windows.Controls.Label txtRecordStatusAcc { get { return txtRecordStatus; } }
        public System.Windows.Controls.Button btnPrintACC { get { return btnPrint; } }
        public System.Windows.Controls.CheckBox chkLiveAcc { get { return new CheckBox(); } }
        public System.Windows.Controls.ScrollViewer scrollViewer2Acc { get { return scrollViewer2; } }
        public System.Windows.Controls.Grid grdPreviewACC { get { return grdPreview; } }
        public System.Windows.Controls.Viewbox viewbox1ACC { get { return viewbox1; } }
        public MITANIA.FrontEnd.Controls.ClippingBorder brCanFrontAcc { get { return brCanFront; } }
        public System.Windows.Controls.Canvas canFrontAcc { get { return canFront; } }
        public System.Windows.Controls.Viewbox viewbox2Acc { get { return viewbox2; } }
        public MITANIA.FrontEnd.Controls.ClippingBorder brCanBackACC { get { return brCanBack; } }
        public System.Windows.Controls.Canvas canBackACC { get { return canBack; } }
        public System.Windows.Controls.GridSplitter gridSplitter2Acc { get { return gridSplitter2; } }
        public System.Windows.Controls.WrapPanel wpanelImageACC { get { return wpanelImage; } }
        public System.Windows.Controls.WrapPanel wpanelTextAcc { get { return wpanelText; } }

        
        public DataEntry()
        {
            try {
                InitializeComponent();
                // Outside the designer, the sizes from the XAML are replaced by NaN, which means
                // auto size, so the control stretches to fill its container; in the designer the
                // XAML sizes stay.
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                {
                    Width = Double.NaN;
                    Height = Double.NaN;
                }

                // The view model receives this control. Any exception in this block is swallowed,
                // which can leave the control without a data context.
                this.DataContext = new DataEntryViewModel(this);
                // Runs on every construction, so each new DataEntry adds another Ctrl+F gesture to
                // the one static command.
                QuickSearchCommand.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            }
            catch (Exception) { 
            }
            
        }

        private void DataEntryUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reset before the try block so it happens even when the rendering or image steps
            // fail.
            DragDropViewModel.isPropHandlerInvoked = false;
            try
            {
                // Rendering mode and image loading share one try block: if the host is not an
                // HwndSource, the null result throws on the next line and the printed image is
                // never set.
                HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                // OnLoad reads the whole image into memory at EndInit, so the file is not held
                // open afterwards.
                logo.CacheOption = BitmapCacheOption.OnLoad;
                // The path is the application base directory joined by plain concatenation with
                // the file name. If reading fails at EndInit, the catch leaves img_printed without
                // a source.
                logo.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + "printed.png");
                logo.EndInit();
                img_printed.Source = logo;

            }
            catch { }
            
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;

            // OverflowGrid and MainPanelBorder are part names in the standard WPF ToolBar
            // template. Collapsing the first hides the overflow button, and zeroing the second's
            // margin removes the space around the main panel. The null checks skip either step
            // when a template lacks that part.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            } FrameworkElement mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void DataEntryUserControl_Closed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Relies on DataContext being the DataEntryViewModel set in the constructor; the cast
        /// throws if construction failed before that assignment.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ((DataEntryViewModel)this.DataContext).onOpenCardTemplate(grdMain);

        }
        private void QuickSearchCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens quick search through a new DataEntryViewModel made with its parameterless
            // constructor, not the one in DataContext, and passes grdDataEntry as the host.
            new DataEntryViewModel().showqicksearch(grdDataEntry);
        }

        private void slZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The difference is scaled without truncation. For example, 2.0 to 3.0 grows each
            // viewbox by 16, and 2.0 to 2.6 grows it by 9.6.
            double valueDiff = (e.NewValue - e.OldValue) * 16;
            // The front and back viewboxes change width and height by the same step. The step is
            // added to the current size, so size follows the slider's total movement, and lowering
            // the slider gives a negative step that shrinks them.
            viewbox1.Width += valueDiff;
            viewbox1.Height += valueDiff;
            viewbox2.Width += valueDiff;
            viewbox2.Height += valueDiff;
        }

        private void img_printed_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }
    }
}
