/*
 * Backs a dialog that maps smart-card memory onto data fields for the control being edited.
 * Choosing an encoding reloads the card types from Encoding_CardType. Choosing a card type
 * rebuilds Sectors, whose blocks all offer the shared Fields view as their field list.
 * ConnectedEncoders lists the PC/SC readers present. SelectLastSelected turns the control's stored
 * "Type Of Encoding", "Card Type", "Encoder" and "DataField" text back into selections, and
 * onSaveSmartCardMapping writes them back as text before leaving the modal. EncodingView,
 * CardType, CardTypeView and Sectors set one another in that order, so each earlier selection
 * resets the later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.DataAccess;
using System.Windows.Input;
using System.ComponentModel;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using MITANIA.Card.FrontEnd;

namespace MITANIA.FrontEnd.ViewModel
{
    public class DataFieldDialogViewModel : ViewModelBase
    {
        #region Field Declaration
        private ICollectionView _Fields = null;
        private ICollectionView _Encoding;
        ObservableCollection<SmartCardData> _Sectors = null;
        private IntPtr hContext;
        private string readerName;
        int retval;
        /// <summary>
        /// Nothing in this class assigns it, so SCardEstablishContext always gets scope 0, which
        /// PC/SC defines as the user scope.
        /// </summary>
        uint dwscope;
        bool IsAuthenticated, release_flag;
        IntPtr hCard, protocol;
        byte[] ATR = new byte[33];
        int card_Type, sendbufferlen, receivebufferlen;
        byte bcla, bins, bp1, bp2, len;
        byte[] sendBuffer = new byte[255];
        byte[] receiveBuffer = new byte[255];
        private DataRowView _EncodingView;
        private ICollectionView _CardType;
        private DataRowView _CardTypeView;
        byte[] data = new byte[255];

        private HiDWinscard.SCARD_READERSTATE ReaderState;
        int value_Timeout = 0;
        System.UInt32 ReaderCount;
        string ReaderList;
        object sender1;
        System.Windows.RoutedEventArgs e1;

        byte currentBlock = 0;
        int discarded = 0;

        private System.Timers.Timer timer;
        public bool bTxtWrongInputChange;
        private bool read_pressed;
        #endregion

        public delegate void DelegateTimer();

        #region Command

        /// <summary>
        /// Each command getter builds a new RelayCommand per read and passes the binding parameter
        /// through; add and remove expect it to be the DataFieldDialog itself.
        /// </summary>
        public ICommand AddDataItem
        {
            get { return new RelayCommand(param => onAddDataItem(param)); }
        }
        public ICommand SaveSmartCardMapping
        {
            get { return new RelayCommand(param => onSaveSmartCardMapping(param)); }
        }
        public ICommand ShowAllObjCancel
        {
            get { return new RelayCommand(param => onShowAllObjCancel(param)); }
        }
        public ICommand RemoveDataItem
        {
            get { return new RelayCommand(param => onRemoveDataItem(param)); }
        }
        /// <summary>
        /// Leaves the modal with false so nothing is written; navigation exceptions are swallowed.
        /// </summary>
        public void onShowAllObjCancel(object param)
        {
            try { GlobalServices.ModalService.GoBackward(false); }
            catch { }
        }
        public void onSaveSmartCardMapping(object param)
        {
            // A value of "0" in column 1 of either selection stops the save with a message before
            // any control is changed; for card types that is the id given to the "--Select--" row.
            if (EncodingView[1].ToString() == "0")
            {
                System.Windows.Forms.MessageBox.Show("Select the type of encoding");
                return;
            }
            if (CardTypeView[1].ToString() == "0")
            {
                System.Windows.Forms.MessageBox.Show("Select the card type");
                return;
            }
            // The active control keeps its property controls in the CtrPCollection attached
            // property; each is found by ActualPropertyName and cast to DataFieldItem without a
            // check.
            ICollectionView col = CollectionViewSource.GetDefaultView((ICollectionView)ActiveControl.CurrentControl.GetValue(ViewModel.DragDropViewModel.CtrPCollection));
            ControlViewModel ctrlEncoding = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Type Of Encoding"));
            // Column 0 of the selected row is stored, and SelectLastSelected later matches that
            // text against EncodingName or CardType_Name.
            if (ctrlEncoding != null)
                ((DataFieldItem)ctrlEncoding).TextValue = EncodingView[0].ToString();
            ControlViewModel ctrlCardType = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Card Type"));
            if (ctrlCardType != null)
                ((DataFieldItem)ctrlCardType).TextValue = CardTypeView[0].ToString();
            // One entry per block with a chosen field, sector by sector, joined by commas with no
            // leading or trailing separator. Example: field Name on block B0 of sector 1 and Id on
            // block B4 of sector 2 give "[1][B0]=>Name,[2][B4]=>Id".
            string dataFieldValue = "";
            foreach (SmartCardData SCD in Sectors)
            {
                foreach (SmartcardBloks SBD in SCD.Blocks)
                {
                    // Blocks with no field chosen are left out, so clearing every block saves an
                    // empty string.
                    if (SBD.FieldsView != null)
                    {
                        if (dataFieldValue != "")
                            dataFieldValue += ",";
                        dataFieldValue += "[" + SCD.SectorName + "][" + SBD.SectorName + "]=>" + SBD.FieldsView[0].ToString();
                    }
                }
            }
            ControlViewModel ctrlDataField = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("DataField"));
            if (ctrlDataField != null)
                ((DataFieldItem)ctrlDataField).TextValue = dataFieldValue;
            ControlViewModel ctrlEncoder = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Encoder"));
            if (ctrlEncoder != null)
            {
                // With the placeholder still selected the Encoder control keeps its earlier text.
                if(SelectedEncoderView[0].ToString()!="--Select--")
                    ((DataFieldItem)ctrlEncoder).TextValue = SelectedEncoderView[0].ToString();
            }
            // true tells the modal service the dialog was accepted; navigation exceptions are
            // swallowed.
            try { GlobalServices.ModalService.GoBackward(true); }
            catch { }
        }
        #endregion
        #region Property
        public ICollectionView ConnectedEncoders
        {
            // Every read opens a new smart-card context, lists the readers and builds a fresh
            // table, so each read costs a call to the smart-card service.
            get
            {
                uint ReaderNameLength = 0;
                Int32 startPosition = -1;
                char splitter = '\0';
                retval = HiDWinscard.HID.SCardEstablishContext(dwscope, System.IntPtr.Zero,
                                                           System.IntPtr.Zero, out hContext);

                // The first call passes no buffer and only returns the needed length; the second
                // fills a buffer of that size.
                retval = HiDWinscard.HID.SCardListReaders(hContext, null, null, ref ReaderNameLength);
                byte[] readerNames = new byte[ReaderNameLength];
                retval = HiDWinscard.HID.SCardListReaders(hContext, null, readerNames, ref ReaderNameLength);

                //For the sake of displaying the names, we need to transfer the readerNames array to a string value.
                string readerNamesStr = System.Text.Encoding.ASCII.GetString(readerNames);
                ReaderList = readerNamesStr;
                // numberOfLabels counts the characters not yet parsed. Names each end in a NUL and
                // the list ends with one more: for "R1\0R2\0\0" (length 7) the loop takes "R1" and
                // keeps 4 characters "R2\0\0", then takes "R2" and keeps "\0", which stops it. A
                // length of 0 skips parsing.
                Int32 numberOfLabels = (Int32)ReaderNameLength;
                DataTable dtNew = new DataTable();
                dtNew.Columns.Add("ReaderName");

                // The "--Select--" row is always first, so the table is never empty.
                DataRow drow = dtNew.NewRow();
                drow["ReaderName"] = "--Select--";
                dtNew.Rows.Add(drow);
                if (numberOfLabels > 0)
                {

                    while (readerNamesStr[0] != splitter)
                    {
                        startPosition = readerNamesStr.IndexOf(splitter);
                        String readerName = readerNamesStr.Substring(0, startPosition);
                        drow = dtNew.NewRow();
                        drow["ReaderName"] = readerName;
                        dtNew.Rows.Add(drow);
                        numberOfLabels -= readerName.Length + 1;
                        readerNamesStr = readerNamesStr.Substring(startPosition + 1, numberOfLabels);
                    }
                }
                // Every read resets the selection to the new view's current item, the placeholder,
                // so a stored encoder must be reselected afterwards, as SelectLastSelected does.
                SelectedEncoderView = (DataRowView)CollectionViewSource.GetDefaultView(dtNew).CurrentItem;
                return CollectionViewSource.GetDefaultView(dtNew);
            }
            set
            {
                _ConnectedEncoders = value;
                OnPropertyChanged("ConnectedEncoders");
            }
        }

        private ICollectionView _ConnectedEncoders;

        private DataRowView _SelectedEncoderView;
        public DataRowView SelectedEncoderView
        {
            get
            {
                return _SelectedEncoderView;
            }
            set
            {
                _SelectedEncoderView = value;
                OnPropertyChanged("SelectedEncoderView");
            }
        }

        /// <summary>
        /// Copies each item selected in wpFields into wpFields1 as a ListBoxItem holding its text,
        /// then rewrites StaticText from all wpFields1 items. The "&lt;Static Text&gt;" entry
        /// instead opens a StaticTextValue dialog and adds what the user typed.
        /// </summary>
        private void onAddDataItem(object param)
        {
            var dialog = (DataFieldDialog)param;
            foreach (object item in dialog.wpFields.SelectedItems)
            {
                if (item.ToString().Equals("<Static Text>"))
                {
                    StaticTextValue selectedOption = new StaticTextValue();
                    GlobalServices.ModalService.NavigateTo(selectedOption, new MITANIA.FrontEnd.Model.BackNavigationEventHandler(delegate(bool returnValue)
                    {
                        // The typed text is added only when the dialog is accepted with a
                        // non-empty box; this handler repeats the StaticText rebuild because it
                        // adds its item apart from the loop at the end of the method.
                        if (returnValue)
                        {
                            if (!selectedOption.textBox1.Text.Equals(""))
                            {
                                dialog.wpFields1.Items.Add(new ListBoxItem { Content = selectedOption.textBox1.Text });
                                int startCounter = 0;
                                foreach (ListBoxItem item1 in dialog.wpFields1.Items)
                                {
                                    if (startCounter == 0)
                                    {
                                        startCounter++;
                                        dialog.StaticText.Text = "";
                                    }
                                    // Items are joined with no separator: "Name", " ", "Id" give
                                    // "Name Id". Text is cleared only on the first item, so an
                                    // empty list leaves the old text.
                                    dialog.StaticText.Text += (string)item1.Content;
                                }
                            }
                        }
                    }));
                }
                else
                {
                    ListBoxItem listItem = new ListBoxItem();
                    listItem.Content = item.ToString();
                    dialog.wpFields1.Items.Add(listItem);
                }
            }
            int counter = 0;
            foreach (ListBoxItem item in dialog.wpFields1.Items)
            {
                if (counter == 0)
                {
                    counter++;
                    dialog.StaticText.Text = "";
                }
                dialog.StaticText.Text += (string)item.Content;
            }
        }

        /// <summary>
        /// Restores the dialog from the control's stored text. The encoding comes first because
        /// setting it resets the card type and Sectors; the card type next because it rebuilds
        /// Sectors; the block fields last. Each lookup doubles single quotes so the text fits
        /// inside the DataTable.Select filter.
        /// </summary>
        public void SelectLastSelected()
        {
            ICollectionView col = CollectionViewSource.GetDefaultView((ICollectionView)ActiveControl.CurrentControl.GetValue(ViewModel.DragDropViewModel.CtrPCollection));
            ControlViewModel ctrlEncoding = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Type Of Encoding"));
            if (ctrlEncoding != null)
            {
                try
                {
                    // The row's index in Table.Rows indexes Table.DefaultView, which picks the
                    // same row only while that view keeps table order; any failure here is ignored
                    // and leaves the current encoding.
                    DataRow[] dr = ((DataView)_Encoding.SourceCollection).Table.Select("EncodingName='" + ((DataFieldItem)ctrlEncoding).TextValue.Replace("'", "''") + "'");
                    if (dr.Length != 0)
                        EncodingView = ((DataView)_Encoding.SourceCollection).Table.DefaultView[((DataView)_Encoding.SourceCollection).Table.Rows.IndexOf(dr[0])];
                }
                catch (Exception)
                {
                }
            }
            ControlViewModel ctrlCardType = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Card Type"));
            if (ctrlCardType != null)
            {
                DataRow[] dr = ((DataView)_CardType.SourceCollection).Table.Select("CardType_Name='" + ((DataFieldItem)ctrlCardType).TextValue.Replace("'", "''") + "'");
                if (dr.Length != 0)
                    CardTypeView = ((DataView)_CardType.SourceCollection).Table.DefaultView[((DataView)_CardType.SourceCollection).Table.Rows.IndexOf(dr[0])];
            }
            ControlViewModel ctrlEncoder = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Encoder"));
            if (ctrlEncoder != null)
            {
                // Each ConnectedEncoders read re-lists the readers, so it is read once and the same
                // table is both searched and indexed.
                DataTable encoderTable = ((DataView)ConnectedEncoders.SourceCollection).Table;
                DataRow[] dr = encoderTable.Select("ReaderName='" + ((DataFieldItem)ctrlEncoder).TextValue.Replace("'", "''") + "'");
                if (dr.Length != 0)
                    SelectedEncoderView = encoderTable.DefaultView[encoderTable.Rows.IndexOf(dr[0])];
            }
            ControlViewModel ctrlDataField = col.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("DataField"));
            if (ctrlDataField != null)
            {
                if (((DataFieldItem)ctrlDataField).TextValue != "")
                {
                    foreach (SmartCardData sector in Sectors)
                    {
                        // Contains only shows the bracketed name occurs somewhere; the field name
                        // is the text between "[sector][block]=>" and the next comma. With
                        // "[1][B0]=>Name,[2][B4]=>Id", sector 2 and block B4 give "Id".
                        if (((DataFieldItem)ctrlDataField).TextValue.Contains("[" + sector.SectorName + "]"))
                        {
                            foreach (SmartcardBloks block in sector.Blocks)
                            {
                                if (((DataFieldItem)ctrlDataField).TextValue.Contains("[" + block.SectorName + "]"))
                                {
                                    string strSectorData = ((DataFieldItem)ctrlDataField).TextValue.Substring(((DataFieldItem)ctrlDataField).TextValue.IndexOf("[" + sector.SectorName + "][" + block.SectorName + "]=>") + ("[" + sector.SectorName + "][" + block.SectorName + "]=>").Length);
                                    // A field name missing from the block's Fields table leaves
                                    // the block unchanged.
                                    DataRow[] dr = ((DataView)block.Fields.SourceCollection).Table.Select("FldName='" + strSectorData.Split(',')[0].Replace("'", "''") + "'");
                                    if (dr.Length != 0)
                                        block.FieldsView = ((DataView)block.Fields.SourceCollection).Table.DefaultView[((DataView)block.Fields.SourceCollection).Table.Rows.IndexOf(dr[0])];
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selected items are copied first because removing them from wpFields1 while enumerating
        /// SelectedItems would change that collection mid-loop.
        /// </summary>
        private void onRemoveDataItem(object param)
        {
            var dialog = (DataFieldDialog)param;
            List<object> listToRemove = new List<object>();
            foreach (object item in dialog.wpFields1.SelectedItems)
                listToRemove.Add(item);
            foreach (object item in listToRemove)
                dialog.wpFields1.Items.Remove(item);
            int counter = 0;
            // The rebuild loop clears StaticText only on its first item, so an emptied list has to
            // be cleared here.
            if (dialog.wpFields1.Items.Count == 0)
                dialog.StaticText.Text = "";
            foreach (ListBoxItem item in dialog.wpFields1.Items)
            {
                if (counter == 0)
                {
                    counter++;
                    dialog.StaticText.Text = "";
                }
                dialog.StaticText.Text += (string)item.Content;
            }
        }

        public DataRowView EncodingView
        {
            get
            {
                return _EncodingView;
            }
            set
            {
                _EncodingView = value;
                CardType = SelectCardtype(value);
                OnPropertyChanged("EncodingView");
            }
        }

        /// <summary>
        /// Returns the card types for the encoding's ID with a "--Select--" row (CardTypeId "0")
        /// inserted first. A null selection, ID "0" and an ID that does not parse all query
        /// EncodingTypeID=0; ID "3" queries EncodingTypeID=3.
        /// </summary>
        private static ICollectionView SelectCardtype(DataRowView encodingView)
        {
            if (encodingView == null)
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding_CardType WHERE EncodingTypeID=0");
                DataRow dr = dt.NewRow();
                dr["CardType_Name"] = "--Select--";
                dr["CardTypeId"] = "0";
                dt.Rows.InsertAt(dr, 0);
                return CollectionViewSource.GetDefaultView(dt);
            }
            else if (encodingView["ID"].ToString() == "0")
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding_CardType WHERE EncodingTypeID=0");
                DataRow dr = dt.NewRow();
                dr["CardType_Name"] = "--Select--";
                dr["CardTypeId"] = "0";
                dt.Rows.InsertAt(dr, 0);
                return CollectionViewSource.GetDefaultView(dt);
            }
            else
            {
                int encodingTypeId;
                int.TryParse(encodingView["ID"].ToString(), out encodingTypeId);
                DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding_CardType WHERE EncodingTypeID=" + encodingTypeId.ToString());
                DataRow dr = dt.NewRow();
                dr["CardType_Name"] = "--Select--";
                dr["CardTypeId"] = "0";
                dt.Rows.InsertAt(dr, 0);
                return CollectionViewSource.GetDefaultView(dt);
            }
        }

        public ICollectionView CardType
        {
            get
            {
                return _CardType;
            }
            set
            {
                _CardType = value;
                // Right after SelectCardtype the current item is the placeholder row, and
                // selecting it rebuilds Sectors, dropping earlier block choices.
                CardTypeView = (DataRowView)_CardType.CurrentItem;
                OnPropertyChanged("CardType");
            }
        }

        /// <summary>
        /// Each block built later gets this same view by reference, so it must be set before a card
        /// type is chosen; existing blocks keep the view they were given.
        /// </summary>
        public ICollectionView Fields
        {
            get
            {
                return _Fields;
            }
            set
            {
                _Fields = value;
                OnPropertyChanged("Fields");
            }
        }

        public DataRowView CardTypeView
        {
            get
            {
                return _CardTypeView;
            }
            set
            {
                // Column 1 is parsed as the card type id, so a non-numeric value throws after only
                // the stored row has changed. The first table of the mapping gives one sector per
                // row, named by MemoryBlockID; the second gives its blocks, matched by SectorID
                // against the row's EncodingByeID and named by BlockName.
                _CardTypeView = value;
                ObservableCollection<SmartCardData> result = new ObservableCollection<SmartCardData>();
                DataSet DsSectors = DEntry.SelectCardMapping(int.Parse(_CardTypeView[1].ToString()));
                foreach (DataRow dr in DsSectors.Tables[0].Rows)
                {
                    SmartCardData scd = new SmartCardData();
                    scd.SectorName = dr["MemoryBlockID"].ToString();
                    // A failing block lookup is ignored; the sector is still listed with only the
                    // blocks added before the failure, possibly none.
                    try
                    {
                        foreach (DataRow drBlockValue in DsSectors.Tables[1].Select("SectorID=" + dr["EncodingByeID"].ToString()))
                        {
                            SmartcardBloks scbf = new SmartcardBloks() { SectorName = drBlockValue["BlockName"].ToString(), Fields = Fields };
                            scd.Blocks.Add(scbf);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    result.Add(scd);
                }
                Sectors = result;
                OnPropertyChanged("CardTypeView");
            }
        }

        public ObservableCollection<SmartCardData> Sectors
        {
            get
            {
                return _Sectors;
            }
            set
            {
                _Sectors = value;
                OnPropertyChanged("Sectors");
            }

        }
        #endregion

        public ICollectionView Encoding
        {
            // Each read reloads from Project.Encoding and sets EncodingView through its setter,
            // rerunning the card type query and resetting the card type and Sectors; the setter
            // writes _EncodingView directly and skips that chain.
            get { _Encoding = Project.Encoding; EncodingView = (DataRowView)_Encoding.CurrentItem; return _Encoding; }
            set { _Encoding = value; _EncodingView = (DataRowView)_Encoding.CurrentItem; OnPropertyChanged("Encoding"); }
        }
    }
    #region Helper Class

    /// <summary>
    /// Sector row: SectorName holds the MemoryBlockID and Blocks starts empty; no change
    /// notifications are raised.
    /// </summary>
    public class SmartCardData
    {
        private string _SectorName;
        public string SectorName { get { return _SectorName; } set { _SectorName = value; } }

        private ObservableCollection<SmartcardBloks> _Blocks = new ObservableCollection<SmartcardBloks>();
        public ObservableCollection<SmartcardBloks> Blocks { get { return _Blocks; } set { _Blocks = value; } }
    }

    /// <summary>
    /// Block row: SectorName holds the BlockName and FieldsView the chosen field row; a null
    /// FieldsView means nothing is mapped and the block is skipped when saving.
    /// </summary>
    public class SmartcardBloks : ViewModelBase
    {
        string _SectorName;
        public string SectorName { get { return _SectorName; } set { _SectorName = value; } }
        private DataRowView _FieldsView;
        public DataRowView FieldsView
        {
            get
            {
                return _FieldsView;
            }
            set
            {
                _FieldsView = value;
                OnPropertyChanged("FieldsView");
            }
        }

        private ICollectionView _Fields;
        public ICollectionView Fields
        {
            get
            {
                return _Fields;
            }
            set
            {
                _Fields = value;
                OnPropertyChanged("Fields");
            }
        }

    }
    #endregion
}
