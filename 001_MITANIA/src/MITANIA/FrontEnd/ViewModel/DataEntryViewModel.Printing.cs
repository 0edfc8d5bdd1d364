/*
 * Prints ID cards from the data-entry screen. The front and back checkboxes set a PrintType
 * string, and the record range boxes are filled from the loaded record count. The print commands
 * call PrintDocument once for the current record, or once for each record in a batch.
 * PrintDocument finds the front and back canvases in the passed view, chooses printer settings,
 * sets duplex and orientation from the canvas shape, prints, and then logs and records the print.
 * ShowCount and PrintFormatCancel are shared state: callers reset both to zero, so only the first
 * document of a run can show the printer dialog, and a cancel there stops every later record in
 * that run from printing. The file also holds pre-save field validation, a pixel image comparison
 * and PNG/Base64 helpers.
 */
#region

using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.Common;
using DalnoTia.Utilities;
using MITANIA.FrontEnd.Controls;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using PrintDialog = System.Windows.Forms.PrintDialog;

#endregion

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        public bool PrintFront
        {
            get
            {
                return _printFront;
            }
            set
            {
                _printFront = value;
                // PrintType is rebuilt from both flags on every change, so the flags must be set
                // through these properties, not their backing fields, for PrintType to stay in
                // step.
                SetPrinitType();

                OnPropertyChanged("PrintFront");
            }
        }

        public bool PrintBack
        {
            get { return _printBack; }
            set
            {
                _printBack = value;
                SetPrinitType();
                OnPropertyChanged("PrintBack");
            }
        }

        /// <summary>
        /// Maps the two side flags to one of four strings: true/true gives "Both", true/false
        /// "Front", false/true "Back" and false/false "None". Both print handlers refuse to print
        /// when the result is "None".
        /// </summary>
        private void SetPrinitType()
        {

            if (PrintFront && PrintBack)
                PrintType = "Both";
            else if (PrintFront && !PrintBack)
                PrintType = "Front";
            else if (!PrintFront && PrintBack)
            {
                PrintType = "Back";
            }
            else if (!PrintFront && !PrintBack)
            {

                PrintType = "None";
            }
        }

        public string PrintType
        {
            get
            {
                return _PrintType;
            }
            set
            {
                _PrintType = value;
                OnPropertyChanged("PrintType");
            }
        }

        public bool ShowPrint
        {
            get { return _showPrint; }
            set
            {
                _showPrint = value;
                OnPropertyChanged("ShowPrint");
            }
        }
        public bool PrintAll
        {
            get
            {
                return _PrintAll;
            }
            set
            {
                _PrintAll = value;
                // Changing PrintAll reloads the records and resets the range boxes before the
                // change is raised.
                SetPrintDataValues();
                OnPropertyChanged("PrintAll");
            }
        }

        public bool recordFromTextEnable
        {
            get
            {
                return _recordFromTextEnable;
            }
            set
            {
                _recordFromTextEnable = value;
                OnPropertyChanged("recordFromTextEnable");
            }
        }
        public bool recordToTextEnable
        {
            get
            {
                return _recordToTextEnable;
            }
            set
            {
                _recordToTextEnable = value;
                OnPropertyChanged("recordToTextEnable");
            }
        }
        /// <summary>
        /// Reloads the card records for the current search. When DEntry.totalrecords is at least
        /// one, it resets the range to 1..totalrecords (25 records gives "1" and "25"). It then
        /// locks both range boxes when PrintAll is set and unlocks them otherwise. A null result or
        /// zero records leaves the boxes and their enabled state as they were.
        /// </summary>
        private void SetPrintDataValues()
        {
            // The returned table is only tested for null; the record count is read from
            // DEntry.totalrecords.
            if (DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType, RecordCount) != null)
            {
                if (DEntry.totalrecords >= 1)
                {
                    if (DEntry.totalrecords > 0)
                    {
                        recordFromTextbox = (1).ToString();
                        recordToTextbox = DEntry.totalrecords.ToString();
                    }
                    if (PrintAll)
                    {
                        recordFromTextEnable = false; recordToTextEnable = false;
                    }
                    else
                    {
                        recordFromTextEnable = true; recordToTextEnable = true;
                    }
                }
            }
        }
        public string recordFromTextbox
        {
            get
            {
                return _recordFromTextbox;
            }
            set
            {
                _recordFromTextbox = value;
                OnPropertyChanged("recordFromTextbox");
            }
        }
        public string recordToTextbox
        {
            get
            {
                return _recordToTextbox;
            }
            set
            {
                _recordToTextbox = value;
                OnPropertyChanged("recordToTextbox");
            }
        }
        public ICommand PrintDataBatch
        {
            // Each get builds a new RelayCommand. The parameter is passed to PrintDocument, which
            // searches its logical tree for canvases named canFront and canBack.
            get { return new RelayCommand(param => onPrintDataBatch(param)); }
        }

        public ICommand PrintData
        {
            get { return new RelayCommand(param => onPrintData(param)); }
        }

        /// <summary>
        /// Prints every record from recordFromTextbox to recordToTextbox, one document per record.
        /// If either box is empty, nothing happens and no message is shown. A value such as "2.5"
        /// passes ValidateText but makes Convert.ToInt32 throw; the catch below then shows the
        /// exception message.
        /// </summary>
        void onPrintDataBatch(object param)
        {
            try
            {
                ShowCount = 0;
                PrintFormatCancel = 0;
                if (PrintType.Equals("None"))
                {
                    MessageBox.Show("Please select card sides to print from Print Settings", "LORVOTO");
                }
                else if (recordFromTextbox != "" && recordToTextbox != "")
                {
                    // Accepts the range only when both values are digits, neither is "0", and
                    // neither exceeds DEntry.totalrecords. A from-value larger than the to-value
                    // passes but runs the loop zero times.
                    if (ValidateText(recordToTextbox, recordFromTextbox) && !((DEntry.totalrecords) < (Convert.ToInt32(recordFromTextbox))) && !((DEntry.totalrecords) < (Convert.ToInt32(recordToTextbox))) && recordFromTextbox != "0" && recordToTextbox != "0")
                    {
                        IsBatchPrint = true;
                        // The loop index is zero-based and RecordCount is one-based. From "3" to
                        // "5", i runs 2, 3, 4 and RecordCount becomes 3, 4, 5.
                        for (var i = Convert.ToInt32(recordFromTextbox) - 1; i <= Convert.ToInt32(recordToTextbox) - 1; i++)
                        {
                            RecordCount = i + 1;
                            // Records without a live-link row load into the form's grdDataEntryAcc
                            // grid; live-link records load into grdDataEntry.
                            if (LiveLinkRow == null)
                            {
                                pd_pages = 0;
                                mag_printed = 0;
                                // The controls must hold this record's values before PrintDocument
                                // renders the canvases.
                                LoadControls(DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType, RecordCount), DataEntryForm.grdDataEntryAcc, "all");
                                PrintDocument(param);
                            }
                            else
                            {
                                pd_pages = 0;
                                mag_printed = 0;
                                LoadControls(DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType, RecordCount), grdDataEntry, "all");
                                PrintDocument(param);
                            }
                            Thread.Sleep(100);
                        }
                        // After the loop, RecordCount still holds the last printed record, so it
                        // is reloaded to leave the screen showing that record.
                        IsBatchPrint = false;
                        if (LiveLinkRow == null)
                        {
                            pd_pages = 0;
                            mag_printed = 0;
                            LoadControls(DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType, RecordCount), DataEntryForm.grdDataEntryAcc, "all");
                        }
                        else
                        {
                            pd_pages = 0;
                            mag_printed = 0;
                            LoadControls(DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType, RecordCount), grdDataEntry, "all");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please Enter valid record number. [valid range 1-" + DEntry.totalrecords + "]");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Prints the record currently shown. RecordCount is saved in TempCount and restored after
        /// printing, and the controls are then reloaded from the table fetched before printing.
        /// </summary>
        void onPrintData(object param)
        {
            try
            {
                int TempCount = RecordCount;
                ShowCount = 0;
                PrintFormatCancel = 0;
                // Each early return here, and at the null check further down, also skips the
                // saveFlag reset at the end of the method.
                if (PrintType.Equals("None"))
                {
                    MessageBox.Show("Please select card sides to print from Print Settings", "LORVOTO");
                    return;
                }
                if (RecordId == null)
                {
                    MessageBox.Show("No Data For Printing", "LORVOTO");
                    return;
                }
                var dtCard = DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType, RecordCount);

                // PrintDocument catches its own exceptions, so a failed print still continues into
                // the reload below.
                PrintDocument(param);
                if (dtCard == null || DEntry.totalrecords < 1)
                    return;
                RecordCount = TempCount;
                LoadControls(dtCard, DataEntryForm.grdDataEntryAcc, "all");
                Printed = Visibility.Visible;
            }
            catch (Exception) { }
            // Runs only when the try block finishes without returning, or when it throws.
            CardDesignViewModel.saveFlag = 0;
        }

        /// <summary>
        /// Accepts only digits and '.' in both strings, so an empty string passes. A bad character
        /// in the second argument shows a "digit only" message; a bad character in the first
        /// returns false with no message.
        /// </summary>
        private bool ValidateText(string txtFrom, string txtTo)
        {
            foreach (char c in txtFrom)
                if (!char.IsDigit(c) && c != '.') return false;

            foreach (char c in txtTo)
                if (!char.IsDigit(c) && c != '.')
                {
                    MessageBox.Show("digit only ");
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Holds a System.Drawing.Printing.PrinterSettings as object. It is set from the dialog or
        /// the stored string, and the callers never reset it between runs.
        /// </summary>
        public object CurrentPrinterSettings
        {
            get
            {
                return _CurrentPrinterSettings;
            }

            set
            {
                _CurrentPrinterSettings = value;
                OnPropertyChanged("CurrentPrinterSettings");
            }
        }

        public bool IsBatchPrint
        {
            get
            {
                return _IsBatchPrint;
            }

            set
            {
                _IsBatchPrint = value;
                OnPropertyChanged("CurrentPrinterSettings");
            }
        }

        /// <summary>
        /// Expects "&lt;byteCount&gt;:&lt;base64&gt;". It decodes the part after the first colon
        /// and reads only the first byteCount bytes of it. A string with no colon, a non-numeric
        /// count, bad Base64 or a type rejected by the binder all end in null.
        /// </summary>
        public object DeserializeBase64(string s)
        {
            try
            {
                int first = s.IndexOf(':');
                int bytes = Convert.ToInt32(s.Substring(0, first));
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(s.Substring(first + 1)), 0, bytes);


                return new BinaryFormatter { Binder = new PrinterSettingsBinder() }.Deserialize(stream);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves only types whose assembly name starts with "System.Drawing," and whose type
        /// name starts with "System.Drawing.Printing."; anything else throws
        /// SerializationException, which DeserializeBase64 turns into null.
        /// </summary>
        private sealed class PrinterSettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (assemblyName != null && typeName != null &&
                    assemblyName.StartsWith("System.Drawing,") && typeName.StartsWith("System.Drawing.Printing."))
                    return Type.GetType(typeName + ", " + assemblyName);
                throw new SerializationException("Type not allowed: " + typeName);
            }
        }

        /// <summary>
        /// isMsgShow is set to true only for the duration of onSaveRecord and set back to false
        /// afterwards.
        /// </summary>
        public void SaveRecordParam(object param)
        {
            isMsgShow = true;
            onSaveRecord(param);
            isMsgShow = false;
        }

        /// <summary>
        /// Builds and prints one document for the record loaded into the controls. Any exception,
        /// such as a missing canvas or missing table rows, is swallowed and nothing more happens.
        /// </summary>
        private void PrintDocument(object param)
        {
            isMsgShow = false;

            try
            {


                using (System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument())
                {
                    saveChangesFlag = true;
                    // FindLogicalNode returns null when no element has that name;
                    // FrontCanvas.Height then throws and the print is abandoned.
                    FrontCanvas = (Canvas)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "canFront");
                    BackCanvas = (Canvas)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "canBack");
                    dsDEntry = DataEntryModel.DataEntryLoadControls;
                    pd_pages = 0;
                    mag_printed = 0;
                    canvasheight = (int)FrontCanvas.Height; canvaswidth = (int)FrontCanvas.Width;
                    // Settings are read from row 0 of the third table in the loaded data set. A
                    // DBNull value converts to an empty string here.
                    var printersettings = dsDEntry.Tables[2].Rows[0]["PrinterSettings"].ToString();

                    // ShowCount is 0 only for the first document after a caller reset it, so the
                    // dialog or stored settings are consulted just once per run.
                    if (ShowCount == 0)
                    {
                        if (ShowPrint)
                        {
                            PrintDialog dialog = new PrintDialog();




                            // Stored settings seed the dialog only while nothing has been chosen
                            // in this session; after that, the last chosen settings win.
                            if (CurrentPrinterSettings == null && printersettings != null)
                                dialog.PrinterSettings = (System.Drawing.Printing.PrinterSettings)DeserializeBase64(printersettings);
                            else if (CurrentPrinterSettings != null)
                                dialog.PrinterSettings = (System.Drawing.Printing.PrinterSettings)CurrentPrinterSettings;

                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // A clone is kept so that later records and later runs reuse this
                                // choice.
                                CurrentPrinterSettings = dialog.PrinterSettings.Clone();

                                pd.PrinterSettings = (System.Drawing.Printing.PrinterSettings)CurrentPrinterSettings;
                            }
                            else
                            {
                                // Callers reset PrintFormatCancel only at the start of a run, so a
                                // cancel here skips printing for the rest of a batch.
                                PrintFormatCancel = 1;
                            }
                        }
                        else
                        {

                            // Without the dialog, the stored string is deserialized twice, so pd
                            // and CurrentPrinterSettings get separate instances.
                            if (printersettings != null && printersettings != "")
                            {
                                pd.PrinterSettings = (System.Drawing.Printing.PrinterSettings)DeserializeBase64(printersettings);
                                CurrentPrinterSettings = DeserializeBase64(printersettings);
                            }
                        }
                    }
                    else
                    {
                        // Later documents reuse the first document's choice. If nothing was
                        // chosen, pd keeps its default printer settings.
                        if (CurrentPrinterSettings != null)
                        {
                            pd.PrinterSettings = (System.Drawing.Printing.PrinterSettings)CurrentPrinterSettings;
                        }
                    }
                    ShowCount = 1;
                    if (PrintFormatCancel != 1)
                    {
                        if (PrintFront && PrintBack)
                        {
                            // A taller-than-wide canvas prints portrait with vertical duplex;
                            // otherwise it prints landscape with horizontal duplex. This uses
                            // ActualHeight and ActualWidth, the rendered size, not the Height and
                            // Width stored above.
                            if (FrontCanvas.ActualHeight > FrontCanvas.ActualWidth)//vertical duplex
                            {
                                pd.DefaultPageSettings.Landscape = false;
                                pd.PrinterSettings.Duplex = Duplex.Vertical;
                            }
                            else //horizontal duplex
                            {
                                pd.DefaultPageSettings.Landscape = true;
                                pd.PrinterSettings.Duplex = Duplex.Horizontal;

                            }
                        }
                        else
                        {
                            // For one side, height equal to width also gives landscape.
                            pd.DefaultPageSettings.Landscape = FrontCanvas.ActualHeight <= FrontCanvas.ActualWidth;
                        }
                        pd.DocumentName = "IDCard";
                        pd.PrinterSettings.DefaultPageSettings.Color = true;

                        docprinter = pd.PrinterSettings.PrinterName; PrinterName = pd.PrinterSettings.PrinterName;
                        // Encoding is only attempted when the printer name contains "hdp" in any
                        // case. A print starts only if EncodeHDPCard returns true.
                        if (SmartCardVisible == Visibility.Visible)//Encoding with smart card printer
                        {

                            if (PrinterName.ToLower().Contains("hdp"))
                            {
                                if (EncodeHDPCard(pd))
                                {
                                    pd.PrintPage += Print_PrintPage;
                                    pd.Print();
                                }
                                else
                                {
                                    // On failed encoding, the card is sent back to the feeder
                                    // station. Returning here skips the log, the print count and
                                    // the print marking.
                                    new Fargo.PrinterSDK.Movement(PrinterName).MoveTo(Fargo.PrinterSDK.Station.Feeder, 0);
                                    return;
                                }
                            }
                            else
                            {
                                // Any other printer gets this message, and nothing is printed or
                                // logged.
                                MessageBox.Show("Encoding with the specified printer is not found. Please contact the software vendor.");
                                return;
                            }
                        }
                        else//Without Encoding
                        {

                            pd.PrintPage += Print_PrintPage;
                            pd.Print();

                        }
                        Model.Cards.WriteCardLog(SelectedView[1].ToString(), "Card Printed");
                        //Print Count
                        if (!UtilityFunctions.CheckRegisteredOrNot())
                        {
                            // The count string is split on '-' and its third part is incremented,
                            // so "x-y-7" is saved as "x-y-8". With fewer than three parts, the
                            // index throws after the card has already printed, and the print
                            // marking below is skipped.
                            string lkValue = UtilityFunctions.GetPrintCount();
                            string[] Value_split = lkValue.Split('-');
                            int spliValue = int.Parse(lkValue.Split('-')[2]) + 1;
                            Value_split[2] = spliValue.ToString();
                            UtilityFunctions.UpdatePrintCount(string.Join("-", Value_split));
                        }

                        string RecId = RecordId.ToString();
                        // saveChangesFlag stays true from the start of the method until the card
                        // has been printed.
                        saveChangesFlag = false;
                        // Normal records are marked through SetPrintFields with "print"; live-link
                        // records update the live-link print count and refresh its table.
                        if (LiveLinkRow == null)
                        {
                            DataEntryModel.SetPrintFields(CardId.ToString(), RecId, "print");
                        }
                        else
                        {
                            DEntry.UpdateLiveLinkPrintCount(LiveLinkRow[0].ToString(), RecordId);
                            UpdateLiveLinkDT();
                        }
                        Printed = Visibility.Visible;
                        CurSelectedView = null;
                        onShowControl(grdDataEntry, true);
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Builds one barcode string and writes it to every BarcodePanel on both canvases. It takes
        /// the first design row typed "BARCODE" and reads that design's "Data" properties. Angle
        /// brackets are stripped and the text is split on newlines. A part matching a PropertyValue
        /// becomes that design's "Field_&lt;DesignId&gt;" value from drValue; other non-empty parts
        /// are appended literally. With no BARCODE row, the panels get an empty string.
        /// PropertyDesignId is overwritten as a side effect, and errors are swallowed.
        /// </summary>
        private void SetBarcodeValue(Canvas canBack, Canvas canFront, DataRow drValue)
        {
            try
            {
                string barcodeValue = "";
                DataRow drBarcode = dsDEntry.Tables[0].Rows.Cast<DataRow>().FirstOrDefault(x => x["TypeName"].ToString() == "BARCODE");
                if (drBarcode != null)
                {
                    PropertyDesignId = Convert.ToDecimal(drBarcode["DesignId"]);
                    foreach (var MainRow in PropertyDataTable.AsEnumerable().Where(s => Convert.ToDecimal(s["DesignId"]) == PropertyDesignId && s["ActualPropertyName"].ToString() == "Data").ToList())
                    {
                        string sValue = MainRow[1].ToString().Replace("<", "").Replace(">", "");
                        foreach (var part in sValue.Split('\n'))
                        {
                            // Matching trims the part, but a literal part is appended untrimmed.
                            // For example, "<Name>\nX", where Name belongs to design 12, gives
                            // drValue["Field_12"] + "X".
                            DataRow dr = PropertyDataTable.AsEnumerable().Where(s => s["PropertyValue"].ToString() == part.Trim()).FirstOrDefault();
                            if (dr != null)
                            {
                                PropertyDesignId = Convert.ToDecimal(dr["DesignId"]);
                                barcodeValue += drValue["Field_" + PropertyDesignId.ToString()].ToString();
                            }
                            else
                            {
                                if (part != "")
                                {
                                    barcodeValue += part;
                                }
                            }

                        }

                    }

                }

                foreach (var item in canBack.Children.Cast<UIElement>())
                {
                    // The exact type comparison skips subclasses of BarcodePanel.
                    if (item.GetType() == typeof(BarcodePanel))
                    {
                        ((BarcodePanel)item).Data = barcodeValue;
                    }
                }

                foreach (var item in canFront.Children.Cast<UIElement>())
                {
                    if (item.GetType() == typeof(BarcodePanel))
                    {
                        ((BarcodePanel)item).Data = barcodeValue;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Checks each row of the wpanelText and wpanelImage panels. Each row is a panel with a
        /// label at index 0 and an input at index 1. Messages are collected one per line; if any
        /// exist, they are shown, savefailed is set and false is returned.
        /// </summary>
        private bool ValidateFields(object param)

        {
            string msgErr = "";
            bool retStatus = true;
            int numberOfMsg = 0;
            // Union drops any element that appears in both panels, so each row is checked once.
            foreach (var childItem in ((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "wpanelText")).Children.Cast<UIElement>().Union(((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "wpanelImage")).Children.Cast<UIElement>()))
            {
                if (((Panel)childItem).Children[1].GetType() == typeof(Controls.DesignControl))
                {
                    #region textboxvalidation
                    // Mandatory is compared with "YES" and Unique with "Yes"; both comparisons are
                    // case-sensitive.
                    if (((DesignControl)((Panel)childItem).Children[1]).Mandatory == "YES")
                    {
                        if (((TextBox)((Panel)childItem).Children[1]).Text.Equals(""))
                        {
                            if (numberOfMsg != 0)
                                msgErr += System.Environment.NewLine;
                            numberOfMsg++;
                            msgErr += ((TextBox)((Panel)childItem).Children[1]).Text != "" ?
                                "" : ((TextBlock)(((Panel)childItem).Children[0] as Label).Content).Text + " Should not be left blank";
                        }

                    }
                    if (((DesignControl)((Panel)childItem).Children[1]).Unique == "Yes")
                    {
                        // A RecordId that is null or non-numeric leaves rid at 0; int.TryParse
                        // does not throw on null.
                        int rid = 0;
                        try
                        {
                            int.TryParse(RecordId, out rid);
                        }
                        catch
                        {
                        }
                        // The column name comes from the last '_'-separated part of the control's
                        // Name, so "txt_Name_15" is checked as "Field_15" within the current card,
                        // passing rid.
                        if (DEntry.IsUniqueExists("Field_" + ((FrameworkElement)((Panel)childItem).Children[1]).Name.Split('_')[((FrameworkElement)((Panel)childItem).Children[1]).Name.Split('_').Length - 1],
                            ((TextBox)((Panel)childItem).Children[1]).Text, int.Parse(CardId.ToString()), rid))
                        {
                            if (numberOfMsg != 0)
                                msgErr += System.Environment.NewLine;
                            numberOfMsg++;
                            msgErr += ((TextBlock)((ContentControl)((Panel)childItem).Children[0]).Content).Text + " could not have duplicate value";
                        }
                    }
                    #endregion
                }
                else if (((Panel)childItem).Children[1].GetType() == typeof(MITANIA.FrontEnd.Controls.Design_Combo))
                {
                    #region combovalidation
                    if (((Design_Combo)((Panel)childItem).Children[1]).Mandatory == "YES")
                    {
                        if (((ComboBox)((Panel)childItem).Children[1]).Text.Equals(""))
                        {
                            if (numberOfMsg != 0)
                                msgErr += System.Environment.NewLine;
                            msgErr += ((ComboBox)((Panel)childItem).Children[1]).Text != "" ?
                                "" : ((TextBlock)(((Panel)childItem).Children[0] as Label).Content).Text + " Should not be left blank";
                            numberOfMsg++;
                        }
                    }
                    #endregion
                }
                else if (((Panel)childItem).Children[1].GetType() == typeof(MITANIA.FrontEnd.Controls.Design_Date))
                {
                    #region datevalidation
                    // A mandatory date counts as blank when its DateTimeSelected text is empty.
                    if (((Design_Date)((Panel)childItem).Children[1]).Mandatory == "YES" &&
                      (((AC.AvalonControlsLibrary.Controls.DateTimePicker)((Panel)childItem).Children[1]).DateTimeSelected.ToString().Equals("") ? 0 : 1) == 0)
                    {
                        if (numberOfMsg != 0)
                            msgErr += System.Environment.NewLine;
                        msgErr += ((AC.AvalonControlsLibrary.Controls.DateTimePicker)((Panel)childItem).Children[1]).DateTimeSelected.ToString() != "" ?
                            "" : ((TextBlock)(((Panel)childItem).Children[0] as Label).Content).Text + " Should not be left blank";
                        numberOfMsg++;
                    }
                    #endregion
                }
                else if (((Panel)childItem).Children[1].GetType() == typeof(Button) &&
                    ((Design_Image)((ContentControl)((Panel)childItem).Children[1]).Content).Mandatory == "YES")
                {
                    #region Image Validation
                    // Mandatory images are checked only for new records, those with a null
                    // RecordId.
                    if (RecordId == null)
                    {
                        try
                        {
                            if (numberOfMsg != 0)
                                msgErr += System.Environment.NewLine;
                            msgErr += ((CroppedBitmap)((Image)((ContentControl)((Panel)childItem).Children[1]).Content).Source).Source.ToString() != "" ?
                                "" : ((TextBox)(((Panel)childItem).Children[0] as Label).Content).Text + " Should not be left blank";
                            numberOfMsg++;

                        }
                        catch (InvalidCastException)
                        {
                            if (numberOfMsg != 0)
                                msgErr += System.Environment.NewLine;
                            msgErr += ((TextBlock)(((Panel)childItem).Children[0] as Label).Content).Text + " Should not be left blank";
                            numberOfMsg++;
                        }
                    }
                    #endregion
                }
            }
            // A trailing comma is dropped and doubled line breaks are collapsed before the message
            // is shown.
            if (msgErr.EndsWith(","))
                msgErr = msgErr.Remove(msgErr.Length - 1);
            if (msgErr != "")
            {
                retStatus = false;
                MessageBox.Show(msgErr.Replace("\r\n\r\n", "\r\n"));
                savefailed = true;
            }
            return retStatus;
        }

        /// <summary>
        /// Returns false on any size difference. Otherwise it compares pixels through
        /// Color.ToString, and the result is true only when every compared pixel matches.
        /// </summary>
        private bool ImageCompareArray(System.Drawing.Bitmap firstImage, System.Drawing.Bitmap secondImage)
        {
            bool sameImage = true;
            if (firstImage.Width != secondImage.Width || firstImage.Height != secondImage.Height)
                return false;
            else
            {
                for (int row = 0; row < firstImage.Width; row++)
                {
                    for (int col = 0; col < firstImage.Height; col++)
                    {
                        if (firstImage.GetPixel(row, col).ToString() != secondImage.GetPixel(row, col).ToString())
                        {
                            sameImage = false;
                            break;
                        }
                    }
                }
                return sameImage;
            }
        }

        /// <summary>
        /// Renders the control to a bitmap with ControlToImage, PNG-encodes it and returns the
        /// bytes as Base64. Any failure returns an empty string.
        /// </summary>
        public static string ImageToBase64(Image imgCtr, System.Drawing.Imaging.ImageFormat format)
        {

            string base64String = "";
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();


                using (MemoryStream memory = new MemoryStream())
                {
                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(imgCtr) as BitmapSource));

                    encoder.Save(memory);
                    base64String = Convert.ToBase64String(memory.ToArray());
                    memory.Dispose();
                    memory.Close();
                }
            }
            catch (Exception) { }


            return base64String;
        }
        /// <summary>
        /// Does the same as the static overload for a Design_Image: PNG, then Base64, and an empty
        /// string on any failure.
        /// </summary>
        public string ImageToBase64(Design_Image imgCtr, System.Drawing.Imaging.ImageFormat format)
        {
            string base64String = "";
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();

                using (MemoryStream memory = new MemoryStream())
                {

                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(imgCtr) as BitmapSource));
                    encoder.Save(memory);
                    base64String = Convert.ToBase64String(memory.ToArray());
                    memory.Dispose();
                    memory.Close();
                }
            }
            catch (Exception) { }


            return base64String;
        }

        /// <summary>
        /// Writes the bitmap as PNG to fPath. OpenOrCreate creates the file if it is missing, and
        /// any error is swallowed.
        /// </summary>
        protected void SaveImage(BitmapSource bSource, string fPath)
        {
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bSource));

                using (FileStream stream = new FileStream(fPath, System.IO.FileMode.OpenOrCreate))
                {
                    encoder.Save(stream);
                    stream.Dispose();
                    stream.Close();
                }
            }
            catch (Exception) { }
        }
    }
}
