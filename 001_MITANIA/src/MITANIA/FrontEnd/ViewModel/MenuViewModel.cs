/*
 * Drives the main menu: each command takes the host Grid as its parameter and swaps the screen
 * shown in it. Before switching, the Admin, Reports, Card Design and Data Entry handlers look for
 * a child named CardDesignUserControl or DataEntryUserControl. When one is present and
 * CardDesignViewModel.saveFlag is 1, they ask whether to save, and Yes saves through
 * DataEntryViewModel.SaveRecordParam or onSaveCardTemplate. Navigation state lives in the static
 * CardDesignViewModel.saveFlag and IsCardDesign, which the handlers update as they switch. The
 * insert commands route through AddControls, and CanvasControlPos hands out staggered positions
 * from fields kept across calls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using MITANIA.FrontEnd.Model;
using System.Data;
using System.Windows.Controls.Primitives;
using System.Data.SqlClient;
using MITANIA.Card.FrontEnd;

namespace MITANIA.FrontEnd.ViewModel
{
    public class MenuViewModel : ViewModelBase
    {

        #region Commands
        public ICommand CloseCommand
        {
            get { return new RelayCommand(param => onCloseCommand()); }
        }
        /// <summary>
        /// Asks for confirmation; only Yes shuts the application down.
        /// </summary>
        private void onCloseCommand()
        {
            MessageBoxResult result;

            result = MessageBox.Show("Exit Application ?", DisplayName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// For Card Design
        /// </summary>
        public ICommand ShowCardDesign
        {
            get { return new RelayCommand(param => onShowCardDesign(param)); }
        }

        public ICommand SaveCardTemplate
        {
            get { return new RelayCommand(param => onSaveCardTemplate(param)); }
        }

        public ICommand ShowReport
        {
            get { return new RelayCommand(param => onShowReport(param)); }
        }

        public ICommand ShowAdmin
        {
            get { return new RelayCommand(param => onShowAdmin(param)); }
        }


         /// <summary>
         /// Switches to the admin menu. Choosing Yes saves before the grid is cleared; No and
         /// Cancel both discard changes and continue.
         /// </summary>
         private void onShowAdmin(object parameter)
        {
            Grid grdMain = (Grid)parameter;
            Control lastchildctrl = null;
            // Finds the last child that is not a Rectangle and is named CardDesignUserControl or
            // DataEntryUserControl; each child is cast to FrameworkElement to read its Name.
            foreach (var child in grdMain.Children)
            {
                if (child.GetType() != typeof(Rectangle) && ((((FrameworkElement)child).Name == "CardDesignUserControl") || (((FrameworkElement)child).Name == "DataEntryUserControl")))
                    lastchildctrl = (Control)child;
            }


            // The prompt appears only when such a screen is present and saveFlag is 1. Only Yes
            // saves and clears the grid, and the code after this block runs whatever the answer.
            if (lastchildctrl != null && CardDesignViewModel.saveFlag == 1)
            {
                if (MessageBox.Show("Do you want to save changes?", "LORVOTO", MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
                {
                    {
                        if (lastchildctrl != null)
                        {
                            // A data-entry screen is saved through a fresh DataEntryViewModel
                            // bound to that control, using the static DataEntryViewModel.CardIDSt
                            // as its card id. A design screen is saved only while IsCardDesign is
                            // true, and here navigation continues whatever onSaveCardTemplate
                            // returns.
                            if (lastchildctrl.Name.Equals("DataEntryUserControl"))
                            {
                                DataEntryViewModel model = new DataEntryViewModel((DataEntry)lastchildctrl);
                                model.CardId = DataEntryViewModel.CardIDSt;
                                model.SaveRecordParam(((DataEntry)lastchildctrl).grdCard);
                            }
                            else if (CardDesignViewModel.IsCardDesign)
                                onSaveCardTemplate(null);
                        }
                    }
                    grdMain.Children.Clear();
                }
            }
            // Both flags are cleared before the admin view replaces the grid contents, so the next
            // menu command starts with no save prompt.
            CardDesignViewModel.IsCardDesign = false;
            CardDesignViewModel.saveFlag = 0;
            // The admin menu (it opens on View.Admin.AdminForm); the grid is cleared again here, so it is the only child.
            AdminView adminView = new AdminView();
            grdMain.Children.Clear();
            grdMain.Children.Add(adminView);

            // Passes "Admin" to DefaultModule.UpdateDefaultModuleMaster once the admin view is in
            // the grid.
            DefaultModule.UpdateDefaultModuleMaster("Admin");
        }
        private void onShowReport(object parameter)
        {
            Grid grdMain = (Grid)parameter;
            Control lastchildctrl = null;
            foreach (var child in grdMain.Children)
            {
                if (child.GetType() != typeof(Rectangle) && ((((FrameworkElement)child).Name == "CardDesignUserControl") || (((FrameworkElement)child).Name == "DataEntryUserControl")))
                    lastchildctrl = (Control)child;
            }


            // Same search and save prompt as onShowAdmin. Unlike the card-design and data-entry
            // handlers, Cancel does not stop the switch to reports.
            if (lastchildctrl != null && CardDesignViewModel.saveFlag == 1)
            {
                if (MessageBox.Show("Do you want to save changes?", "LORVOTO", MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
                {
                    {
                        if (lastchildctrl != null)
                        {
                            if (lastchildctrl.Name.Equals("DataEntryUserControl"))
                            {
                                DataEntryViewModel model = new DataEntryViewModel((DataEntry)lastchildctrl);
                                model.CardId = DataEntryViewModel.CardIDSt;
                                model.SaveRecordParam(((DataEntry)lastchildctrl).grdCard);
                            }
                            else if (CardDesignViewModel.IsCardDesign)
                                onSaveCardTemplate(null);
                        }
                    }
                    grdMain.Children.Clear();
                }
            }
            CardDesignViewModel.IsCardDesign = false;
            CardDesignViewModel.saveFlag = 0;
            // The reports page is opened through the modal service. When it reports true,
            // ProjectViewModel.rept picks the next step: "Custom Report" opens the Report page,
            // "User Report" calls ReportViewModel.ShowUserReport, and any other value does
            // nothing.
            GlobalServices.ModalService.NavigateTo(new ShowReports(), delegate (bool returnValue)
            {
                if (returnValue)
                {
                    if (ProjectViewModel.rept == "Custom Report")
                    {
                        GlobalServices.ModalService.NavigateTo(new Report(), delegate (bool retValue)
                        {
                        });
                    }
                    else if (ProjectViewModel.rept == "User Report")
                        ReportViewModel.ShowUserReport();
                }
            });

            DefaultModule.UpdateDefaultModuleMaster("Reports");
        }

        /// <summary>
        /// Static, so the handlers below call it without an instance and with a null parameter; it
        /// works on the canvases and non-print list held statically by CardDesignViewModel. It
        /// returns false, showing a message, when both the front and back canvases have no
        /// children. Otherwise it saves through Cards.SaveCardTemplate under a wait cursor and
        /// returns true. saveFlag becomes 0 on both paths, and callers that check the result stop
        /// navigating on false.
        /// </summary>
        public static bool onSaveCardTemplate(object parameter)
        {
            if (CardDesignViewModel.canFront.Children.Count == 0 && CardDesignViewModel.canBack.Children.Count == 0)
            {
                MessageBox.Show("This card is empty");
                Mouse.OverrideCursor = null;
                CardDesignViewModel.saveFlag = 0;
                return false;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            Cards.SaveCardTemplate(CardDesignViewModel.canFront, CardDesignViewModel.canBack, CardDesignViewModel.lstNonPrint);
            Mouse.OverrideCursor = null;
            CardDesignViewModel.saveFlag = 0;
            return true;
        }
        

        public void onShowCardDesign(object parameter)
        {
            Grid grdMain = (Grid)parameter;
            Control lastchildctrl = null;
            foreach (var child in grdMain.Children)
            {
                if (child.GetType() != typeof(Rectangle) && ((((FrameworkElement)child).Name == "CardDesignUserControl") || (((FrameworkElement)child).Name == "DataEntryUserControl")))
                    lastchildctrl = (Control)child;
            }

            // Prompts only when a design or data-entry screen is shown and saveFlag is 1;
            // otherwise the card designer opens directly.
            if (CardDesignViewModel.saveFlag == 1 && lastchildctrl != null)
            {
                switch (MessageBox.Show("Do you want to save changes?", "LORVOTO", MessageBoxButton.YesNoCancel))
                {
                    // Cancel keeps the current screen but clears saveFlag, so the next menu
                    // command will not prompt again.
                    case MessageBoxResult.Cancel:
                        CardDesignViewModel.saveFlag = 0;
                        return;
                    case MessageBoxResult.Yes:
                        {
                            if (lastchildctrl != null)
                            {
                                if (lastchildctrl.Name.Equals("DataEntryUserControl"))
                                {
                                    DataEntryViewModel model = new DataEntryViewModel((DataEntry)lastchildctrl);
                                    model.CardId = DataEntryViewModel.CardIDSt;
                                    model.SaveRecordParam(((DataEntry)lastchildctrl).grdCard);
                                }
                                else if (CardDesignViewModel.IsCardDesign)
                                {
                                    // An empty card gives false and stops here, leaving the
                                    // current screen in place with the flag already cleared by
                                    // onSaveCardTemplate.
                                    if (!onSaveCardTemplate(null))
                                        return;
                                }
                            }
                        }
                        CallCardDesign(parameter);
                        break;
                    case MessageBoxResult.No:
                        CallCardDesign(parameter);
                        CardDesignViewModel.saveFlag = 0;
                        break;
                }
            }
            else
            {
                CallCardDesign(parameter);
                CardDesignViewModel.saveFlag = 0;
            }
        }

        /// <summary>
        /// Sets IsCardDesign before swapping screens. The grid is cleared only when it holds a
        /// tracked screen; otherwise the new CardDesign is added alongside any existing children.
        /// </summary>
        private void CallCardDesign(object parameter)
        {
            CardDesignViewModel.IsCardDesign = true;
            Grid grdMain = (Grid)parameter;
            Control lastchildctrl = null;
            foreach (var child in grdMain.Children)
            {
                if (child.GetType() != typeof(Rectangle) && ((((FrameworkElement)child).Name == "CardDesignUserControl") || (((FrameworkElement)child).Name == "DataEntryUserControl")))
                    lastchildctrl = (Control)child;
            }
            if (lastchildctrl != null)
                grdMain.Children.Clear();
            CardDesign template = new CardDesign();
            grdMain.Children.Add(template);
        }


        #endregion

        #region controls Commands
        /// <summary>
        /// Each insert command passes the host Grid and a type keyword to AddControls.
        /// </summary>
        public ICommand InsertTextBox
        {
            get { return new RelayCommand(param => onInsertTextBox(param)); }
        }

        private void onInsertTextBox(object parameter)
        {
            AddControls((Grid)parameter, "TEXT");
        }

        public ICommand InsertLogo
        {
            get { return new RelayCommand(param => onInsertLogo(param)); }
        }

        private void onInsertLogo(object parameter)
        {
            AddControls((Grid)parameter, "LOGO");
        }

        public ICommand InsertPhoto
        {
            get { return new RelayCommand(param => onInsertPhoto(param)); }
        }

        private void onInsertPhoto(object parameter)
        {
            AddControls((Grid)parameter, "PHOTO");
        }

        public ICommand InsertDate
        {
            get { return new RelayCommand(param => onInsertDate(param)); }
        }

        private void onInsertDate(object parameter)
        {
            AddControls((Grid)parameter, "DATE");
        }

        public ICommand InsertStaticText
        {
            get { return new RelayCommand(param => onInsertStaticText(param)); }
        }

        private void onInsertStaticText(object parameter)
        {
            AddControls((Grid)parameter, "STATIC TEXT");
        }
        public ICommand InsertBarcode
        {
            get { return new RelayCommand(param => onInsertBarcode(param)); }
        }

        private void onInsertBarcode(object parameter)
        {
            AddControls((Grid)parameter, "BARCODE");
        }

        public ICommand InsertMagneticStripe
        {
            get { return new RelayCommand(param => onInsertMagneticStripe(param)); }
        }

        private void onInsertMagneticStripe(object parameter)
        {
            AddControls((Grid)parameter, "MAGNETIC STRIPE");
        }
        #endregion

        #region Methods

        /// <summary>
        /// Position cursor for CanvasControlPos, kept per menu view model and carried across calls;
        /// all three values start at 2.
        /// </summary>
        int yLoc = 2, xReset = 2, xLoc = 2;

        private void AddControls(Grid grdMain, string ctrType)
        {
            // Looks up the card designer among the grid's direct children by name; without it the
            // insert commands do nothing.
            MITANIA.Card.FrontEnd.CardDesign cardDesign = (MITANIA.Card.FrontEnd.CardDesign)grdMain.Children.OfType<Control>().FirstOrDefault(m => m.Name.Equals("CardDesignUserControl"));
            if (cardDesign == null)
                return;

            ActiveControl.CurrentControl = null;
        }

        /// <summary>
        /// Returns the next staggered position and advances the cursor by 10 on both axes. When the
        /// child would reach the bottom, y restarts at 10 and a new column starts 20 further right
        /// than the last one. When it would reach the right edge, x and y go back to 2 but the
        /// column offset is kept. Example with a 30-high, 50-wide child in a 100-by-200 parent:
        /// calls return (2,2), (12,12) and so on up to (62,62); the eighth finds 72+30 &gt;= 100
        /// and returns (22,10).
        /// </summary>
        protected System.Windows.Point CanvasControlPos(double childHeight, double childWidth, double parentHeight, double parentWidth)
        {
            if (yLoc + childHeight >= parentHeight)
            {
                yLoc = 10;
                xReset = xReset + 20;
                xLoc = xReset;
            }
            if (xLoc + childWidth >= parentWidth)
            {
                xLoc = 2;
                yLoc = 2;
            }

            System.Windows.Point newPt = new System.Windows.Point(xLoc, yLoc);
            xLoc = xLoc + 10;
            yLoc = yLoc + 10;

            return newPt;
        }
        #endregion

        #region Show DataEntry
        public ICommand ShowDataEntry
        {
            get { return new RelayCommand(param => onShowDataEntry(param)); }
        }

        private void onShowDataEntry(object parameter)
        {
            // When privilege rows exist and none has Rid equal to Roles.AllowToEditCard, saveFlag
            // is cleared, so that user sees no save prompt. An empty table leaves saveFlag alone.
            DataTable dtPrivileges = Cards.getprivileges();
            if (dtPrivileges.Rows.Count > 0)
            {
                int hasEditCardRole = 0;
                foreach (DataRow dtrow in dtPrivileges.Rows)
                {
                    if (Convert.ToInt32(dtrow["Rid"]) == (int)Roles.AllowToEditCard)
                        hasEditCardRole = 1;
                }
                if (hasEditCardRole == 0)
                    CardDesignViewModel.saveFlag = 0;
            }
            Grid grdMain = (Grid)parameter;
            Control lastchildctrl = null;
            foreach (var child in grdMain.Children)
            {
                if (child.GetType() != typeof(Rectangle) && ((((FrameworkElement)child).Name == "CardDesignUserControl") || (((FrameworkElement)child).Name == "DataEntryUserControl")))
                    lastchildctrl = (Control)child;
            }


            if (CardDesignViewModel.saveFlag == 1 && lastchildctrl != null)
            {
                switch (MessageBox.Show("Do you want to save changes?", "LORVOTO", MessageBoxButton.YesNoCancel))
                {
                    case MessageBoxResult.Cancel:
                        CardDesignViewModel.saveFlag = 0;
                        return;
                    case MessageBoxResult.Yes:
                        {
                            if (lastchildctrl != null)
                            {
                                // Unlike onShowCardDesign, a screen that is not data entry is
                                // saved as a card template without checking IsCardDesign.
                                if (lastchildctrl.Name.Equals("DataEntryUserControl"))
                                {
                                    DataEntryViewModel model = new DataEntryViewModel((DataEntry)lastchildctrl);
                                    model.CardId = DataEntryViewModel.CardIDSt;
                                    model.SaveRecordParam(((DataEntry)lastchildctrl).grdCard);
                                }
                                else if (!onSaveCardTemplate(null))
                                    return;
                            }
                        }
                        CallDataEntry(parameter);
                        break;
                    case MessageBoxResult.No:
                        CallDataEntry(parameter);
                        CardDesignViewModel.saveFlag = 0;
                        break;
                }
            }
            else
                CallDataEntry(parameter);

            // Reached on every path except Cancel and an empty-card save, which return earlier and
            // leave IsCardDesign unchanged.
            CardDesignViewModel.IsCardDesign = false;

        }

        /// <summary>
        /// Same swap as CallCardDesign but with a DataEntry screen, and it also clears saveFlag.
        /// </summary>
        private void CallDataEntry(object parameter)
        {
            Grid grdMain = (Grid)parameter;
            Control lastchildctrl = null;
            foreach (var child in grdMain.Children)
            {
                if (child.GetType() != typeof(Rectangle) && ((((FrameworkElement)child).Name == "CardDesignUserControl") || (((FrameworkElement)child).Name == "DataEntryUserControl")))
                    lastchildctrl = (Control)child;
            }
            if (lastchildctrl != null)
                grdMain.Children.Clear();
            DataEntry dataEntry = new DataEntry();
            grdMain.Children.Add(dataEntry);
            CardDesignViewModel.saveFlag = 0;
        }
        #endregion
    }
}
