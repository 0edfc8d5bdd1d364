using System;
using MITANIA.FrontEnd.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel;
using MITANIA.FrontEnd.Controls;
using System.Linq;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for CardDesign.xaml
    /// </summary>
    public partial class CardDesign : UserControl
    {  
        /* These commands are used for alignment */
        public static RoutedCommand LeftCommand = new RoutedCommand();
        public static RoutedCommand RightCommand = new RoutedCommand();
        public static RoutedCommand TopCommand = new RoutedCommand();
        public static RoutedCommand BottomCommand = new RoutedCommand();
        public static RoutedCommand WidthCommand = new RoutedCommand();
        public static RoutedCommand HeightCommand = new RoutedCommand();
        public static RoutedCommand BothCommand = new RoutedCommand();
        public static RoutedCommand UndoCommand = new RoutedCommand();
        public static RoutedCommand RedoCommand = new RoutedCommand();
        public static RoutedCommand DeleteCommand = new RoutedCommand();
        public static RoutedCommand CutCommand = new RoutedCommand();
        public static RoutedCommand CopyCommand = new RoutedCommand();
        public static RoutedCommand PasteCommand = new RoutedCommand();

        
        public static RoutedCommand CtrlCommand = new RoutedCommand();
        public static RoutedCommand HorzCommand = new RoutedCommand();
        public static RoutedCommand VertCommand = new RoutedCommand();
        public static RoutedCommand ShowGridCommand = new RoutedCommand();

        public static RoutedCommand SaveCommand = new RoutedCommand();

        #region Private Memebers
        /// <summary>
        /// One static field shared by every instance; the constructor overwrites it, so it holds
        /// the tab control of the last CardDesign built.
        /// </summary>
        public static TabControl tbc = null;


        /// <summary>
        /// x:Name fields are internal, so these read-only wrappers are the way to reach the named
        /// elements from outside this assembly.
        /// </summary>
        public CardDesign CardDesignUserControlAcc { get { return CardDesignUserControl; } }
        public Label label1Acc { get { return label1; } }
        public Grid grdMainAcc { get { return grdMain; } }
        public GridSplitter gridSplitter1Acc { get { return gridSplitter1; } }
        public Label label4Acc { get { return label4; } }
        public Menu menu1Acc { get { return menu1; } }
        public Label label2Acc { get { return label2; } }
        public ListBox lstCardAcc { get { return lstCard; } }
        public Button btnRemoveAcc { get { return btnRemove; } }
        public Button btnViewAcc { get { return btnView; } }
        public Button btnSaveAcc { get { return btnSave; } }
        public Label label3Acc { get { return label3; } }
        public ListBox lstControlsAcc { get { return lstControls; } }
        public ListBox lstShapesAcc { get { return lstShapes; } }
        public DockPanel dckCardAcc { get { return dckCard; } }
        public Grid grdCardAcc { get { return grdCard; } }
        public GridSplitter gridSplitter3Acc { get { return gridSplitter3; } }
        public Label lblCardNameAcc { get { return lblCardName; } }
        public Slider slZoomAcc { get { return slZoom; } }
        public Grid grdDispAcc { get { return grdDisp; } }
        public ScrollViewer svFrontAcc { get { return svFront; } }
        public Grid grdCFrontAcc { get { return grdCFront; } }
        public TextBlock frontSideLabelAcc { get { return frontSideLabel; } }
        public Viewbox viewbox2Acc { get { return viewbox2; } }
        public ClippingBorder brCanFrontAcc { get { return brCanFront; } }
        public MITANIA.FrontEnd.Controls.Card.CardTemplate canFrontAcc { get { return canFront; } }
        public GridControl gLine1Acc { get { return gLine1; } }
        public TextBlock backSideLabelAcc { get { return backSideLabel; } }
        public Viewbox viewbox1Acc { get { return viewbox1; } }
        public ClippingBorder brBackCardAcc { get { return brBackCard; } }
        public MITANIA.FrontEnd.Controls.Card.CardTemplate canBackAcc { get { return canBack; } }
        public GridControl gLine2Acc { get { return gLine2; } }
        public CardPropertyGrid cardPropertyGridAcc { get { return cardPropertyGrid; } }
        public System.Windows.Controls.ListView lstNonPrintAcc { get { return lstNonPrint; } }
        /// <summary>
        /// True once InitializeComponent has loaded the XAML.
        /// </summary>
        public bool contentLoaded { get { return _contentLoaded; } }

        #endregion

        public int txtHeight = 23;
        public int txtWidth = 120;

        public CardDesign()
        {
           /* This is the constructor of CardDesign.cs, it initial component and the viewmodel, also it
            *  assigned short cuts for ribbon */
            try
            {
                InitializeComponent();
                // Skipped at design time so the designer keeps the sizes set in XAML.
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                {
                    // NaN means Auto, so the control sizes to its container instead of fixed
                    // values.
                    this.Width = double.NaN;
                    this.Height = double.NaN;
                }

                // The view model is given this control and reads named elements, so this must
                // follow InitializeComponent.
                this.DataContext = new CardDesignViewModel(this);

                // The gestures only fire while keyboard focus is inside this control, where the
                // bindings live. The commands are static, so every instance constructed adds these
                // gestures again to the same shared collections.
                LeftCommand.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control));
                RightCommand.InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control));
                TopCommand.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
                BottomCommand.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));
                WidthCommand.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control));
                HeightCommand.InputGestures.Add(new KeyGesture(Key.H, ModifierKeys.Control));
                BothCommand.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));
                UndoCommand.InputGestures.Add(new KeyGesture(Key.Z, ModifierKeys.Control));
                RedoCommand.InputGestures.Add(new KeyGesture(Key.Y, ModifierKeys.Control));
                // Delete has no modifier, so it triggers even with no Ctrl held.
                DeleteCommand.InputGestures.Add(new KeyGesture(Key.Delete));
                CutCommand.InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Control));
                CopyCommand.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
                PasteCommand.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));

                tbc = tabCntrl; // static variable to remember tabcontrol to be able to change the template activetad from the tab
            }//END constructor
            catch (Exception ex)
            {
                // Errors are only shown, not rethrown; if one occurs before the DataContext line,
                // the instance has no view model.
                MessageBox.Show(ex.Message);
            }

        }//End constructor CardDesign().

        // The routed command handler
        private void LeftCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+L doing the left alignment for all selected controls
            DragDropViewModel dragDropViewModel = new DragDropViewModel();
            // A new DragDropViewModel is created for every command, so nothing held on an instance
            // carries over from one command to the next.
            dragDropViewModel.onControlAlignLeft();
        }//ENDLeftCommandExecuted().

        private void RightCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+R doing the right alignment for all selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlAlignRight();
        }//ENDRightCommandExecuted().

        private void TopCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+T doing the Top alignment for all selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlAlignTop();
        }//ENDTopCommandExecuted().

        private void BottomCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+B doing the Bottom alignment for all selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlAlignBottom();
        }//ENDBottomCommandExecuted().

        private void WidthCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+W doing the Width alignment for all selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlSizeWidth();
        }//ENDWidthCommandExecuted().

        private void HeightCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+H doing the Height alignment for all selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlSizeHeight();
        }//ENDHeightCommandExecuted().

        private void BothCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+O doing the both Width and hegiht alignment for all selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlSizeBoth();
        }//ENDBothCommandExecuted().

        private void UndoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+Z doing the undo of selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onUndo();
        }//ENDUndoCommandExecuted().

        private void RedoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+Y doing the redo of selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onRedo();
        }//ENDRedoCommandExecuted().

        private void DeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //delete all selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlDelete();
        }//ENDDeleteCommandExecuted().

        private void CutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+X doing the cut operation of selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlCut();
        }//ENDCutCommandExecuted().

        private void CopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+C doing the copy operation of selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlCopy();
        }//ENDCopyCommandExecuted()

        private void PasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //When user presses CTRL+V doing the paste operation of selected controls
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onControlPaste();
        }//EndPasteCommandExecuted()

        private void ShowGridCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //doing the show grid operation or turning it off
            DragDropViewModel dragDropViewMode = new DragDropViewModel();
            dragDropViewMode.onShowGrid();
        }//ENDShowGridCommandExecuted()

        // The routed command handler
        private void SaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //save Template
            ((CardDesignViewModel)DataContext).onSaveCardTemplate(grdMain);
        }//ENDSaveCommandExecuted()

        private void KeyDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }//ENDKeyDownCommandExecuted().

    #region Event Handlers from design components

        private void CardDesignUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // CompositionTarget belongs to the window's HwndSource, so this switches the
                // entire hosting window to software rendering.
                var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
                source.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                // These menu steps share the try with the render-mode lines, so they are skipped
                // whenever the control is not yet in a window and the lines above throw.
                // Loaded can fire again when the control re-enters the visual tree, and then both
                // entries are added again.
                OpenMenu.Items.Add("CARD 1"); OpenMenu.Items.Add("CARD TWO");
            }
            catch { }
        }//ENDCardDesignUserControl_Loaded().

        private void slZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // DataContext is null until the constructor assigns the view model, so slider changes
            // raised before that are dropped. Zoom receives the slider range 0.1 to 4, starting at
            // 1.
            if (DataContext != null)
                ((CardDesignViewModel)DataContext).Zoom = e.NewValue;
        }//ENDslZoom_ValueChanged().

        private void lstCard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }//ENDlstCard_SelectionChanged().

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            // The names are looked up in the current ToolBar template; a template without them
            // yields null, and the checks skip that step.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                // Collapsing the overflow part hides the toolbar's overflow button.
                overflowGrid.Visibility = Visibility.Collapsed;
            }
            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                // A default Thickness is zero on all sides, removing the space the template leaves
                // for the overflow part.
                mainPanelBorder.Margin = new Thickness();
            }
        }//ENDToolBar_Loaded().

        private void NewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // New is always enabled.
            e.CanExecute = true;
        }//ENDNewCommand_CanExecute().

        /// <summary>
        /// ApplicationCommands.New carries its own Ctrl+N gesture, so this handler runs on that key
        /// as well.
        /// </summary>
        private void NewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MessageBox.Show("The New command was invoked");
        }//ENDNewCommand_Executed().
    #endregion

        private void onSaveClick(Object param)
        {
        }//ENDonSaveClick()

        public bool SaveClickCanExecute(Object param)
        {
            return true;
        }//ENDSaveClickCanExecute(Object param)

        /// <summary>
        /// Shared by the File &gt; Save menu item and the toolbar Save button; grdMain is passed as
        /// the root of the layout.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //save Template
            ((CardDesignViewModel)DataContext).onSaveCardTemplate(grdMain);
        }//ENDButton_Click().

        /// <summary>
        /// Shared by the File &gt; New menu item and the toolbar New button.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            //Create new Template
            ((CardDesignViewModel)DataContext).onShowNewCardCreation(grdMain);
        }//ENDButton_Click_1().

        /// <summary>
        /// Shared by the File &gt; Open menu item and the toolbar Open button.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ((CardDesignViewModel)DataContext).onOpenCardTemplate(grdMain);
        }//ENDButton_Click_2().

        /// <summary>
        /// Shared by the toolbar Grid button and the Show Grid menu above the card tabs.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // show grid on the card design
            ((CardDesignViewModel)DataContext).onShowGrid(grdMain);
        }//ENDMenuItem_Click().

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // import the card design template from other location to show on the design card
            ((CardDesignViewModel)DataContext).onImportTemplate(grdMain);
        }//ENDMenuItem_Click_1().

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            // export the current card design to other location
            ((CardDesignViewModel)DataContext).onExportTemplate(grdMain);
        }//ENDMenuItem_Click_2().

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            // show all objects on the card design
            ((CardDesignViewModel)DataContext).onShowAllObjects(grdMain);
        }//ENDMenuItem_Click_3().

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // remove current layer
            ((CardDesignViewModel)DataContext).onRemoveCard(grdMain);
        }//ENDButton_Click_3().

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            //Save the current card to other location and name
            ((CardDesignViewModel)DataContext).onSaveCardTemplateAs(grdMain);
        }//ENDButton_Click_4()
    }//ENDclass CardDesign.
}
