/*
 * Runs the card design screen. The constructor stores the screen's canvases, non-printable list
 * and property grid in statics, hooks the drop, click, drag and key handlers, fills the template
 * list for ProjectViewModel.projectID and opens the default card. LoadCard is the single path that
 * puts a card on screen: it clears both sides, sizes canvases and borders from CardProperty,
 * builds the card's property items, redraws each saved control through DrawSavedControl, then
 * empties undo and redo and sets saveFlag to 0. The menu commands open dialogs through
 * GlobalServices.ModalService, and AskToSave guards unsaved changes by reading saveFlag. Much of
 * the state lives in statics shared with DragDropViewModel and ActiveControl, so
 * ActiveControl.CurrentControl must point at the right element before its property items are
 * built.
 */
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Controls.Card;
using MITANIA.FrontEnd.Model;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// View model of the card design screen. The canvases, the non-printable list and the property
    /// grid of the screen last built are kept in statics, so the drag and drop code and the
    /// property items reach them without a reference to the screen.
    /// </summary>
    public class CardDesignViewModel : ViewModelBase
    {
        /// <summary>
        /// The front canvas also holds the whole card's CardID and CardProperties; the back canvas
        /// is given the same property collection in LoadCard.
        /// </summary>
        public static CardTemplate canFront;
        public static CardTemplate canBack;
        public static ListView lstNonPrint;
        public static CardPropertyGrid cardPropertyGrid;
        /// <summary>
        /// 1 while the card has changes that are not saved.
        /// </summary>
        public static int saveFlag = 0;
        /// <summary>
        /// Set to true by the constructor and never set back to false in this class.
        /// </summary>
        public static bool IsCardDesign = false;

        /// <summary>
        /// Only the screen built last is kept here, so SetRowColumnVis and onShowGrid act on that
        /// screen's borders and grid lines.
        /// </summary>
        private static CardDesign cardDesign;
        private string _cardName;
        private string _cardOrientation;
        private double _zoom = 1;
        private double _zoomWidth = double.NaN;
        private double _zoomHeight = double.NaN;
        private DataRowView _selectedView;
        private ICollectionView _templateList;
        /// <summary>
        /// Pointer position saved on mouse down in a toolbox, compared on mouse move to decide when
        /// a drag starts.
        /// </summary>
        private Point dragStart;

        public CardDesignViewModel(CardDesign design)
        {
            cardDesign = design;
            canFront = design.canFrontAcc;
            canBack = design.canBackAcc;
            lstNonPrint = design.lstNonPrintAcc;
            cardPropertyGrid = design.cardPropertyGridAcc;
            IsCardDesign = true;
            MinWidth = 200;

            // Zoom reads this border to size the card, so it must be set before LoadCard runs Zoom
            // = Zoom.
            ActiveControl.CurrentBrControl = design.brCanFrontAcc;
            ActiveControl.CurrentBackCard = canBack;
            ActiveControl.CurrentNonPritableEntry = lstNonPrint;

            // Both sides share the drop, click and mouse move handlers; only the key handlers
            // differ by side.
            foreach (CardTemplate can in new CardTemplate[] { canFront, canBack })
            {
                can.AllowDrop = true;
                can.Focusable = true;
                can.Drop += Canvas_Drop;
                can.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
                can.PreviewMouseMove += DragDropViewModel.OnCanBackPreviewMouseMove;
            }
            canFront.KeyDown += DragDropViewModel.canFront_KeyDown;
            canFront.KeyUp += DragDropViewModel.canFront_KeyUp;
            canBack.KeyDown += DragDropViewModel.canBack_KeyDown;
            canBack.KeyUp += DragDropViewModel.canBack_KeyUp;

            foreach (ListBox toolBox in new ListBox[] { design.lstControlsAcc, design.lstShapesAcc })
            {
                toolBox.PreviewMouseLeftButtonDown += ToolBox_PreviewMouseLeftButtonDown;
                toolBox.PreviewMouseMove += ToolBox_PreviewMouseMove;
            }
            ToolBoxControls = Model.ToolBoxControls.GetToolBoxControls;
            ToolBoxShapes = Model.ToolBoxControls.GetToolBoxShapes;
            // The list is filtered by ProjectViewModel.projectID, so the project must be chosen
            // before the screen is built.
            TemplateList = new Cards().DesignCardTemplates(ProjectViewModel.projectID.ToString());

            // The card saved last is the default template; the screen opens on it.
            int defaultCard = Cards.GetDefaultTemplateID();
            // Zero or less means no default card; the canvases stay empty and no card is loaded.
            if (defaultCard > 0)
                LoadCard(defaultCard);
        }

        #region Properties

        public List<ToolBoxControls> ToolBoxControls { get; private set; }
        public List<ToolBoxControls> ToolBoxShapes { get; private set; }

        public string CardName
        {
            get { return _cardName; }
            set { _cardName = value; OnPropertyChanged("CardName"); }
        }

        public string CardOrientation
        {
            get { return _cardOrientation; }
            set { _cardOrientation = value; OnPropertyChanged("CardOrientation"); }
        }

        /// <summary>
        /// The slider value; the card is shown Zoom tenths larger than its border.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;
                FrameworkElement border = ActiveControl.CurrentBrControl;
                if (border != null)
                {
                    // Each zoom step adds 10% of the border size. Example: a border 350 wide at
                    // zoom 1 gives 350 + 35 = 385; at zoom 5 it gives 525; at zoom 0 the card
                    // keeps the border's size.
                    ZoomWidth = border.Width + (border.Width * (_zoom * 10) / 100);
                    ZoomHeight = border.Height + (border.Height * (_zoom * 10) / 100);
                }
                OnPropertyChanged("Zoom");
            }
        }

        public double ZoomWidth
        {
            get { return _zoomWidth; }
            set { _zoomWidth = value; OnPropertyChanged("ZoomWidth"); }
        }

        public double ZoomHeight
        {
            get { return _zoomHeight; }
            set { _zoomHeight = value; OnPropertyChanged("ZoomHeight"); }
        }

        public double MinWidth { get; set; }

        /// <summary>
        /// The cards of the current project, for the card list and the open and remove dialogs.
        /// </summary>
        public ICollectionView TemplateList
        {
            get { return _templateList; }
            set { _templateList = value; OnPropertyChanged("TemplateList"); }
        }

        public DataRowView SelectedView
        {
            get { return _selectedView; }
            set { _selectedView = value; OnPropertyChanged("SelectedView"); }
        }

        /// <summary>
        /// A new command is made on each read; they close the topmost dialog with true or false,
        /// and that value is what the open and remove callbacks test.
        /// </summary>
        public ICommand TemplateOk { get { return new RelayCommand(param => GlobalServices.ModalService.GoBackward(true)); } }
        public ICommand TemplateCancel { get { return new RelayCommand(param => GlobalServices.ModalService.GoBackward(false)); } }

        /// <summary>
        /// Next free number for a control name "dc_&lt;n&gt;" over both sides of the card.
        /// </summary>
        public static int GetMaxID
        {
            get
            {
                // Takes the text after the last underscore of each name. Names without an
                // underscore are tried whole; a name that is empty or not numeric is skipped.
                // Example: dc_3 and dc_7 give 8 in either order. With no numbered control the
                // result is 0.
                int max = 0;
                foreach (FrameworkElement child in canFront.Children.Cast<FrameworkElement>().Union(canBack.Children.Cast<FrameworkElement>()))
                {
                    int n;
                    if (int.TryParse(child.Name.Substring(child.Name.LastIndexOf('_') + 1), out n) && n >= max)
                        max = n + 1;
                }
                return max;
            }
        }

        /// <summary>
        /// Every control on both sides of the card, with its field name where it has one.
        /// </summary>
        public static List<ControlList> GetControlList
        {
            get
            {
                List<ControlList> list = new List<ControlList>();
                foreach (FrameworkElement child in canFront.Children.Cast<FrameworkElement>().Union(canBack.Children.Cast<FrameworkElement>()))
                {
                    ICollectionView view = child.GetValue(DragDropViewModel.CtrPCollection) as ICollectionView;
                    // Looks for a property item named "field name", ignoring case; only a TextItem
                    // supplies the field name, otherwise the control's name is used.
                    ControlViewModel fieldName = view == null ? null : (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.PropertyName.ToLower() == "field name");
                    list.Add(new ControlList
                    {
                        DesignId = Convert.ToInt64(child.GetValue(DragDropViewModel.DesignId)),
                        Name = child.Name,
                        FieldName = fieldName is TextItem ? ((TextItem)fieldName).TextValue : child.Name,
                        Type = Convert.ToString(child.GetValue(DragDropViewModel.ControlType))
                    });
                }
                return list;
            }
        }

        #endregion

        /// <summary>
        /// Gives the back card the card's height and width, both card borders the same plus 10,
        /// and keeps the card area at least minWidth wide.
        /// </summary>
        public static void SetRowColumnVis(double height, double width, double minWidth)
        {
            // The front canvas is sized by the caller. Example: height 204, width 324, minWidth
            // 200 gives borders of 214 by 334 and a display minimum width of max(200, 334) = 334.
            canBack.Height = height;
            canBack.Width = width;
            foreach (FrameworkElement border in new FrameworkElement[] { cardDesign.brCanFrontAcc, cardDesign.brBackCardAcc })
            {
                border.Height = height + 10;
                border.Width = width + 10;
            }
            cardDesign.grdDispAcc.MinWidth = Math.Max(minWidth, width + 10);
        }

        #region Commands of the screen

        public void onSaveCardTemplate(Grid grdMain)
        {
            // The template list is refreshed only when MenuViewModel reports that the save
            // succeeded.
            if (MenuViewModel.onSaveCardTemplate(grdMain))
                AfterSave();
        }

        public void onSaveCardTemplateAs(Grid grdMain)
        {
            // Refused only when both sides are empty; a card with controls on one side may be
            // saved.
            if (canFront.Children.Count == 0 && canBack.Children.Count == 0)
            {
                MessageBox.Show("This card is empty");
                return;
            }
            // The box is filled in with the current card name; a cancelled input box returns an
            // empty string, which stops here.
            string name = Interaction.InputBox("Template name", "Save As", CardName);
            if (string.IsNullOrEmpty(name))
                return;
            Mouse.OverrideCursor = Cursors.Wait;
            bool saved = Cards.SaveCardTemplate(canFront, canBack, lstNonPrint, name);
            Mouse.OverrideCursor = null;
            if (!saved)
                return;
            // The saved card, new or replaced, is the one shown from now on.
            LoadCard(canFront.CardID);
            AfterSave();
        }

        public void onShowNewCardCreation(Grid grdMain)
        {
            // Stops here when the user cancels, or chooses to save and the save fails.
            if (!AskToSave(grdMain))
                return;
            // The new card goes into the project made or chosen first (ProjectViewModel.projectID).
            GlobalServices.ModalService.NavigateTo(new ProjectSettings(), delegate (bool projectChosen)
            {
                if (!projectChosen)
                    return;
                CardSettings cardSettings = new CardSettings();
                GlobalServices.ModalService.NavigateTo(cardSettings, delegate (bool returnValue)
                {
                    if (!returnValue)
                        return;
                    CardSettingsViewModel settings = (CardSettingsViewModel)cardSettings.DataContext;
                    // The typed height and width must parse as doubles, or Parse throws and no
                    // card is made.
                    double typedHeight = double.Parse(settings.TextHeight);
                    double typedWidth = double.Parse(settings.TextWidth);
                    CardProperty.CardName = settings.CardName;
                    CardProperty.CardOrientation = settings.PortraitChecked ? "Portrait" : "Landscape";
                    // A landscape card is wider than high, a portrait card higher than wide.
                    CardProperty.CardWidth = settings.PortraitChecked ? Math.Min(typedHeight, typedWidth) : Math.Max(typedHeight, typedWidth);
                    CardProperty.CardHeight = settings.PortraitChecked ? Math.Max(typedHeight, typedWidth) : Math.Min(typedHeight, typedWidth);
                    // Card 0 builds an empty card from CardProperty. saveFlag is set after
                    // LoadCard, which resets it, so the new card counts as unsaved.
                    LoadCard(0);
                    saveFlag = 1;
                });
            });
        }

        public void onOpenCardTemplate(Grid grdMain)
        {
            if (!AskToSave(grdMain))
                return;
            // The list is read again before the dialog opens; with this view model as its data
            // context, the dialog's selection lands in SelectedView and its buttons use TemplateOk
            // and TemplateCancel.
            TemplateList = new Cards().DesignCardTemplates(ProjectViewModel.projectID.ToString());
            OpenTemplates openTemplates = new OpenTemplates();
            openTemplates.DataContext = this;
            GlobalServices.ModalService.NavigateTo(openTemplates, delegate (bool returnValue)
            {
                // Nothing loads when the dialog was cancelled or no row was selected.
                if (returnValue && SelectedView != null)
                    LoadCard(Convert.ToInt64(SelectedView["CardId"]));
            });
        }

        public void onShowGrid(Grid grdMain)
        {
            // Toggles the lines on both grid controls and forces them to redraw.
            foreach (MITANIA.FrontEnd.Controls.GridControl gridLines in new MITANIA.FrontEnd.Controls.GridControl[] { cardDesign.gLine1Acc, cardDesign.gLine2Acc })
            {
                gridLines.ShowCustomGridLines = !gridLines.ShowCustomGridLines;
                gridLines.InvalidateVisual();
            }
        }

        public void onImportTemplate(Grid grdMain)
        {
            // Import and export are both refused until the software is registered.
            if (!DalnoTia.Utilities.UtilityFunctions.CheckRegisteredOrNot())
            {
                MessageBox.Show("To use Export/Import template you have to register the software.");
                return;
            }
            // The design screen's import takes the template into the project being designed.
            GlobalServices.ModalService.NavigateTo(new MITANIA.Card.FrontEnd.ImportTemplateCDC(ProjectViewModel.projectID), delegate (bool returnValue)
            {
                // The list is refreshed whatever the dialog returned.
                TemplateList = new Cards().DesignCardTemplates(ProjectViewModel.projectID.ToString());
            });
        }

        public void onExportTemplate(Grid grdMain)
        {
            if (!DalnoTia.Utilities.UtilityFunctions.CheckRegisteredOrNot())
            {
                MessageBox.Show("To use Export/Import template you have to register the software.");
                return;
            }
            // The flag is set before the export dialog is built.
            ExportTemplateViewModel.IsDEntry = true;
            GlobalServices.ModalService.NavigateTo(new ExportTemplate(), delegate (bool returnValue) { });
        }

        public void onShowAllObjects(Grid grdMain)
        {
            List<AllObjects> objects = new List<AllObjects>();
            // Canvas.GetLeft and GetTop give NaN for a control whose position was never set, and
            // that shows as "NaN".
            foreach (FrameworkElement child in canFront.Children.Cast<FrameworkElement>().Union(canBack.Children.Cast<FrameworkElement>()))
            {
                objects.Add(new AllObjects
                {
                    ID = child.Name,
                    Type = Convert.ToString(child.GetValue(DragDropViewModel.ControlType)),
                    CardSide = Convert.ToString(child.GetValue(DragDropViewModel.ControlPlace)),
                    FieldName = child is MITANIA.FrontEnd.Controls.DesignControl ? ((MITANIA.FrontEnd.Controls.DesignControl)child).Text : child.Name,
                    Left = Canvas.GetLeft(child).ToString(),
                    Top = Canvas.GetTop(child).ToString(),
                    Width = child.Width.ToString(),
                    Height = child.Height.ToString()
                });
            }
            ShowAllObjects showAllObjects = new ShowAllObjects();
            showAllObjects.DataContext = new DragDropViewModel(objects);
            GlobalServices.ModalService.NavigateTo(showAllObjects, delegate (bool returnValue) { });
        }

        public void onRemoveCard(Grid grdMain)
        {
            TemplateList = new Cards().DesignCardTemplates(ProjectViewModel.projectID.ToString());
            DeleteTemplates deleteTemplates = new DeleteTemplates();
            deleteTemplates.DataContext = this;
            GlobalServices.ModalService.NavigateTo(deleteTemplates, delegate (bool returnValue)
            {
                // Nothing happens unless a row was chosen and the user answers Yes to the prompt
                // that follows.
                if (!returnValue || SelectedView == null)
                    return;
                if (MessageBox.Show("Do you want to remove the template " + SelectedView["CardName"] + "?", "Remove template", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
                long cardId = Convert.ToInt64(SelectedView["CardId"]);
                Cards.RemoveCardTemplate(cardId);
                // When the removed card is the one on screen, the canvases are emptied so the card
                // no longer shows with a removed ID.
                if (canFront.CardID == cardId)
                    ClearCard();
                TemplateList = new Cards().DesignCardTemplates(ProjectViewModel.projectID.ToString());
            });
        }

        #endregion

        #region Card loading

        /// <summary>
        /// Shows a card on the canvases: its size and properties, then every saved control drawn
        /// again from Design_Master and Design_Property. Card 0 is a new card made from the values
        /// in CardProperty.
        /// </summary>
        public void LoadCard(long cardId)
        {
            // Clearing comes first, so an id that finds no card of the project leaves an empty
            // card with CardID 0.
            ClearCard();
            if (cardId > 0)
            {
                // Only a card of the current project is found.
                Cards card = Cards.LoadCardPropertiesByID(cardId)?.FirstOrDefault();
                if (card == null)
                    return;
                CardProperty.CardName = card.CardName;
                CardProperty.CardOrientation = card.CardOrientation;
                CardProperty.CardWidth = card.CardWidth;
                CardProperty.CardHeight = card.CardHeight;
            }
            // Held false while the card is built and set to true again at the end of loading.
            DragDropViewModel.isPropHandlerInvoked = false;
            CardName = CardProperty.CardName;
            CardOrientation = CardProperty.CardOrientation;
            canFront.CardID = cardId;
            // The id is cast from long to int for DragDropViewModel.
            DragDropViewModel.NewCardId = (int)cardId;
            canFront.CardOrientation = canBack.CardOrientation = CardOrientation;
            canFront.Width = CardProperty.CardWidth;
            canFront.Height = CardProperty.CardHeight;
            SetRowColumnVis(CardProperty.CardHeight, CardProperty.CardWidth, MinWidth);
            // Runs the zoom setter again so ZoomWidth and ZoomHeight follow the new border size.
            Zoom = Zoom;

            // The property items apply their values to the current control as they are built.
            ActiveControl.CurrentControl = canFront;
            canFront.CardProperties = ControlViewModel.GetControlProperty("Card", cardId);
            canBack.CardProperties = canFront.CardProperties;

            if (cardId > 0)
            {
                // Each row of the first table draws one saved control.
                foreach (DataRow dr in new DEntry { CardId = cardId }.DataEntryLoadControls.Tables[0].Rows)
                    DrawSavedControl(dr);
            }
            // After drawing, any selection adorner is removed and the card itself is selected, so
            // the grid shows the card's properties.
            DragDropViewModel.RemoveAdornerLayer();
            ActiveControl.CurrentControl = canFront;
            cardPropertyGrid.lvPropertyACC.ItemsSource = canFront.CardProperties;
            // Loading cannot be undone, and a freshly loaded card counts as saved.
            DragDropViewModel.ObjCollection.Clear();
            DragDropViewModel.actionUndoList.Clear();
            DragDropViewModel.actionRedoList.Clear();
            DragDropViewModel.isPropHandlerInvoked = true;
            saveFlag = 0;
        }

        private static void DrawSavedControl(DataRow dr)
        {
            // A Place value other than the back side's name puts the control on the front.
            CardTemplate can = dr["Place"].ToString() == Cards.Side.Back.ToString() ? canBack : canFront;
            string type = dr["TypeName"].ToString();
            // Barcodes are drawn from the row by their own methods; every other type goes through
            // the same OnDragDrop the toolbox drop uses, at point 0,0, and is then renamed.
            if (type == "BARCODE")
                DragDropViewModel.DrawBarcodeWithBoder(type, can, new Point(0, 0), dr["Place"].ToString(), dr["ControlUniqueName"].ToString(), dr, "");
            else if (type == "2D BARCODE")
                DragDropViewModel.Draw2DBarcodeWithBoder(type, can, new Point(0, 0), dr["Place"].ToString(), dr["ControlUniqueName"].ToString(), dr, "");
            else
            {
                int count = can.Children.Count;
                DragDropViewModel.OnDragDrop(can, type, new Point(0, 0), dr["Place"].ToString());
                // OnDragDrop added nothing for this type, so the row is skipped with no z-index or
                // visibility applied.
                if (can.Children.Count == count)
                    return;
                // The new control is taken as the canvas's last child.
                FrameworkElement element = (FrameworkElement)can.Children[can.Children.Count - 1];
                element.Name = dr["ControlUniqueName"].ToString();
                element.SetValue(DragDropViewModel.DesignId, Convert.ToInt64(dr["DesignId"]));
                // Made current so the property items built next are applied to this control.
                ActiveControl.CurrentControl = element;
                // No entry of the non-printable list may be selected, or a visible control would
                // take that entry out of the list.
                lstNonPrint.SelectedIndex = -1;
                // The control's property collection is read back by DesignId and attached to the
                // element.
                element.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(type, Convert.ToInt64(dr["DesignId"])));
            }
            // For every branch, the control just drawn is taken to be the canvas's last child.
            FrameworkElement drawn = (FrameworkElement)can.Children[can.Children.Count - 1];
            int zindex;
            // A blank or non-numeric Zindex leaves the control in its default drawing order.
            if (int.TryParse(dr["Zindex"].ToString(), out zindex))
                Panel.SetZIndex(drawn, zindex);
            // A non-printable control goes to the non-printable list, now that its properties are
            // on it.
            ICollectionView view = drawn.GetValue(DragDropViewModel.CtrPCollection) as ICollectionView;
            // Assigning the Visibility item to the drawn control moves it to the non-printable
            // list; this only happens when NonPrintEntry is "1" and the item exists.
            ComboItem visible = view == null ? null : (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName == "Visibility") as ComboItem;
            if (dr["NonPrintEntry"].ToString() == "1" && visible != null)
            {
                ActiveControl.CurrentControl = drawn;
                ActiveControl.AssignControlProperty(visible);
            }
        }

        /// <summary>
        /// Empties both sides of the card and the list of non-printable entries.
        /// </summary>
        private void ClearCard()
        {
            // Removes any selection adorner from the controls about to go, then resets the card
            // ID, the stripe flag, the property grid and the current control.
            DragDropViewModel.RemoveAdornerLayer();
            canFront.Children.Clear();
            canBack.Children.Clear();
            lstNonPrint.Items.Clear();
            canFront.CardID = 0;
            DragDropViewModel.NewCardId = 0;
            DragDropViewModel.PlaceStripe = false;
            cardPropertyGrid.lvPropertyACC.ItemsSource = null;
            ActiveControl.CurrentControl = null;
            CardName = "";
        }

        #endregion

        /// <summary>
        /// Offers to save unsaved changes first; false when the user cancels or the save is refused.
        /// </summary>
        private bool AskToSave(Grid grdMain)
        {
            // Without unsaved changes no question is asked. Yes returns whatever the save returns,
            // No forgets the changes by clearing saveFlag, and Cancel returns false.
            if (saveFlag != 1)
                return true;
            switch (MessageBox.Show("Do you want to save changes?", "LORVOTO", MessageBoxButton.YesNoCancel))
            {
                case MessageBoxResult.Cancel:
                    return false;
                case MessageBoxResult.Yes:
                    return MenuViewModel.onSaveCardTemplate(grdMain);
            }
            saveFlag = 0;
            return true;
        }

        private void AfterSave()
        {
            TemplateList = new Cards().DesignCardTemplates(ProjectViewModel.projectID.ToString());
        }

        #region Events

        private void Canvas_Drop(object sender, DragEventArgs e)
        {
            // Only string data is accepted: the toolbox text set by ToolBox_PreviewMouseMove,
            // which OnDragDrop takes as the control type.
            string type = e.Data.GetData(DataFormats.StringFormat) as string;
            if (type == null)
                return;
            CardTemplate can = (CardTemplate)sender;
            // The drop point is taken relative to the canvas, and the side name follows from which
            // canvas got the drop.
            DragDropViewModel.OnDragDrop(can, type, e.GetPosition(can), can == canFront ? Cards.Side.Front.ToString() : Cards.Side.Back.ToString());
        }

        /// <summary>
        /// A click on the bare card selects the card, so the grid shows the card's properties.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on controls on the card bubble up here with another Source and are ignored.
            if (e.Source != sender)
                return;
            DragDropViewModel.RemoveAdornerLayer();
            ActiveControl.CurrentControl = canFront;
            cardPropertyGrid.lvPropertyACC.ItemsSource = canFront.CardProperties;
            ((FrameworkElement)sender).Focus();
        }

        private void ToolBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both this point and the one in the move handler are taken relative to the window, so
            // they can be subtracted.
            dragStart = e.GetPosition(null);
        }

        /// <summary>
        /// Dragging a toolbox entry carries its type name to the card.
        /// </summary>
        private void ToolBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector moved = dragStart - e.GetPosition(null);
            // A drag starts only after the pointer passes the system's minimum drag distance on
            // either axis.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            // Finds the list item under the pointer; a press on empty list space gives no item and
            // no drag.
            ListBoxItem item = ItemsControl.ContainerFromElement((ListBox)sender, (DependencyObject)e.OriginalSource) as ListBoxItem;
            if (item == null || !(item.DataContext is ToolBoxControlValue))
                return;
            // DoDragDrop runs until the drop ends; the text it carries is what Canvas_Drop reads
            // as the type.
            DragDrop.DoDragDrop(item, ((ToolBoxControlValue)item.DataContext).ToolBoxControlText, DragDropEffects.Copy);
        }

        #endregion
    }
}
