/*
 * Loads one stored card record into the data-entry form's controls, and onMoveRecord calls it
 * after fetching a row. It first sets record-level state: RecordId, RecordIDSt, Printed, the
 * status label and the Save/Update caption. It then walks the card's design rows and writes each
 * control according to its TypeName, as text, a date, a list selection, or a photo or signature
 * image. Images come from embedded bytes, from a file path adjusted by the live link's folder
 * markers, or from a cropped-image row read according to ConnectionHelper.ActiveConnection.
 * SetReferalPath refills lstCtrName during this same pass, and photo rows found in it keep the
 * image a text field already chose.
 */
using AC.AvalonControlsLibrary.Controls;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Fills the data-entry controls from one stored record. With Types "ShowAll", controls are
        /// looked up under grdDataEntry; otherwise they are looked up under param, which must be a
        /// DependencyObject. Each design row's DesignId maps a control named "Ctr_&lt;DesignId&gt;"
        /// to a record column named "Field_&lt;DesignId&gt;". Every failure is swallowed, so a
        /// control that cannot be filled keeps whatever it showed before.
        /// </summary>
        private void LoadControls(System.Data.DataRow drRecords, object param, string Types = "all")
        {
            // Everything below runs inside this try. An exception that no inner block catches,
            // such as a missing DataSet or a failed label cast, ends the load at that point, and
            // the remaining controls keep what they showed.
            try
            {

                // SetReferalPath adds names to lstCtrName while text boxes load further down, and
                // the PHOTO and SIGNATURE case skips any control named there. Emptying the list
                // first keeps the previous record's links from holding back this record's images.
                try
                {
                    // The list is reset on every load. A failure here is ignored so that loading
                    // still goes on.
                    lstCtrName.Clear();
                }
                catch
                {
                }
                // Under a live link, the record key comes from UFLDEXCELREFNEW_U and is marked
                // with RecordIDSt "L". The printed marker then follows the live-link print log.
                // Any failure leaves both values as they were.
                if (UseLiveLink == true)
                {
                    // RecordId and RecordIDSt are assigned before the print-log query. If only the
                    // LiveLinkRow read or that query throws, the new key stays and Printed keeps
                    // its old value.
                    try
                    {
                       
                            // Under a live link the row must carry a UFLDEXCELREFNEW_U column.
                            // Without it the DataRow indexer throws, and nothing in this block
                            // changes.
                            RecordId = drRecords["UFLDEXCELREFNEW_U"].ToString();
                            RecordIDSt = "L";                        
                     
                        // The first item of LiveLinkRow goes to the print-log check together with
                        // the record key just read.
                        if (DEntry.IsLiveLinkDataPrinted(LiveLinkRow[0].ToString(), RecordId))
                            Printed = Visibility.Visible;
                        else
                            Printed = Visibility.Hidden;
                    
                    }
                    catch
                    {
                    }
                }
                // "ShowAll" writes the status label found under grdDataEntry. Every other mode
                // writes the one found under param.
                if (Types.Equals("ShowAll"))
                {
                    // The label is found once to test it and again to write it. For example,
                    // RecordCount 3 with DEntry.totalrecords 10 gives "Record:3 Of 10".
                    if ((Label)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "txtRecordStatus") != null)
                        ((Label)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "txtRecordStatus")).Content = "Record:" + RecordCount.ToString() + " Of " + DEntry.totalrecords.ToString();
                }
                else
                {
                    // param is cast to DependencyObject here, so a value of any other type throws
                    // and the outer catch ends the load. onMoveRecord passes grdDataEntry when its
                    // own param is null.
                    if ((Label)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "txtRecordStatus") != null)
                        ((Label)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "txtRecordStatus")).Content = "Record:" + RecordCount.ToString() + " Of " + DEntry.totalrecords.ToString();
                }
                // With no records at all, the form switches to entering a new record instead of
                // loading one.
                if (DEntry.totalrecords == 0)
                {
                    // onNewRecord receives param as passed, even in "ShowAll" mode. The else
                    // branch is then skipped, so no design rows are read for this call.
                    onNewRecord(param);
                }
                else
                {
                    // Only "ShowAll" touches the btnSave caption. Other modes leave it as the last
                    // caller set it.
                    if (Types.Equals("ShowAll"))
                    {
                        // btnSave is looked up under grdDataEntry with no null test. A grid
                        // without it throws on Content, and the outer catch ends the load before
                        // any field is filled.
                        if ((Label)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "txtRecordStatus") != null)
                        {

                            // The status label was just set to text containing "Record:", so
                            // whenever it is found the save button reads "Update".
                            if (((Label)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "txtRecordStatus")).Content.ToString().Contains("Record:"))
                                ((Button)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "btnSave")).Content = "Update";
                            else
                                ((Button)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "btnSave")).Content = "Save";
                        }
                    }
                    // A negative RecordCount empties every control and loads nothing.
                    if (DEntry.totalrecords <= 0 || RecordCount < 0)
                    {
                        // This branch runs only when totalrecords is non-zero, so the first test
                        // here catches a negative total. Either condition empties every control
                        // before returning.
                        ClearControls();
                        // Returning skips the printed mark, the RecId read and every design row,
                        // so the form keeps the cleared state.
                        return;
                    }
                    DataSet ds;
                    // "Quick" loads the design rows for the current card only. Other modes use the
                    // rows DataEntryModel already holds.
                    if (Types.Equals("Quick"))
                    {
                        // dataentrycardId is the same id that QuickSearchFields uses for its field
                        // list.
                        ds = DataEntryModel.DataEntryLoadControlsQuick(dataentrycardId.ToString());
                    }
                    else
                    {
                        // If this property holds no DataSet, ds.Tables throws at the loop. The
                        // outer catch then ends the load after the status, caption, printed and
                        // RecId steps.
                        ds = DataEntryModel.DataEntryLoadControls;
                    }
                    // This block runs after the live-link block. A record that carries either
                    // printed column therefore overrides the print-log result set there.
                    try
                    {
                        // The printed marker is visible only for a positive count. An empty or
                        // non-numeric value parses to 0, which hides it.
                        if (drRecords.Table.Columns.Contains("Printed"))
                        {
                            // A database null arrives as DBNull.Value rather than null, so it
                            // passes this test. Its text is empty, TryParse leaves 0, and the mark
                            // is hidden.
                            if (drRecords["Printed"] != null)
                            {
                                int printedvar = 0;
                                // A failed TryParse leaves printedvar at 0. For example, "2" shows
                                // the mark, while "0" and "-1" hide it.
                                Int32.TryParse(drRecords["Printed"].ToString(), out printedvar);
                                if (printedvar <= 0)
                                    Printed = Visibility.Hidden;
                                else
                                    Printed = Visibility.Visible;
                            }
                        }
                        else if (drRecords.Table.Columns.Contains("UFLDEXCELREFNEW_U_Printed"))
                        {
                            // This column is read only when the row has no "Printed" column. Its
                            // value follows the same parse-and-compare rule.
                            if (drRecords["UFLDEXCELREFNEW_U_Printed"] != null)
                            {
                                int printedvar = 0;
                                // As above, "1" shows the mark, and anything that is not a
                                // positive whole number hides it.
                                Int32.TryParse(drRecords["UFLDEXCELREFNEW_U_Printed"].ToString(), out printedvar);
                                if (printedvar <= 0)
                                    Printed = Visibility.Hidden;
                                else
                                    Printed = Visibility.Visible;
                            }
                        }
                    }
                    catch { }
                    // A row without a RecId column throws in the indexer, and RecordId keeps its
                    // earlier value. A DBNull RecId gives an empty string, which the Int32.Parse
                    // in the cropped-image lookup then rejects for every photo that reaches it.
                    try
                    {
                        // A RecId column overrides the live-link record key set above.
                        if (drRecords["RecId"] != null)
                            RecordId = drRecords["RecId"].ToString();
                    }
                    catch { }
                    // Each design row describes one control on the card. Its TypeName chooses how
                    // the stored value is shown.
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                    {
                        // A TypeName outside the cases below matches nothing, and its control is
                        // left as it was.
                        switch (dr["TypeName"].ToString())
                        {
                            // All four types are shown in a TextBox named "Ctr_<DesignId>", so
                            // they share one loading path.
                            case "TEXT":
                            case "STATIC TEXT":
                            case "AUTO NUMBER":
                            case "BARCODE":

                                // Only fields with AllowInput "1" have an entry control. The
                                // others are left alone.
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    // Because of the per-control try, a failing field affects only
                                    // its own box, which is already cleared once the first lookup
                                    // succeeds, and the loop moves on to the next design row. The
                                    // SetReferalPath call at the end adds to lstCtrName. A photo
                                    // tied to this field therefore keeps its refer-path image only
                                    // if its design row comes later than this one.
                                    try
                                    {
                                        // The text is cleared first, so a value that fails to load
                                        // below leaves the box empty rather than showing the
                                        // previous record.
                                        if (Types.Equals("ShowAll"))
                                            ((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Text = "";
                                        else
                                            ((TextBox)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Text = "";
                                        // A failure while setting the active control or its
                                        // property collection is swallowed here, so the value
                                        // below is still written.
                                        try
                                        {
                                            // The control's Tag holds the design element. It
                                            // becomes the active control, and its property
                                            // collection is refreshed before any property reads.
                                            ActiveControl.CurrentControl = (FrameworkElement)((TextBox)LogicalTreeHelper.FindLogicalNode(Types.Equals("ShowAll") ? grdDataEntry : (DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Tag;
                                            // Both branches store a new property collection on the
                                            // Tag under CtrPCollection, built from the Tag's
                                            // ControlType and this DesignId. They differ only in
                                            // the root that is searched.
                                            if (Types.Equals("ShowAll"))
                                                ((DependencyObject)((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Tag).SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(((DependencyObject)((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Tag).GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                            else
                                                ((DependencyObject)((TextBox)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Tag).SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(((DependencyObject)((TextBox)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Tag).GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                        }
                                        catch
                                        { }
                                        // Under a live link, auto numbers are computed from card
                                        // properties rather than read from the record. The lookups
                                        // in this block always search grdDataEntry, whatever Types
                                        // is.
                                        if (dr["TypeName"].ToString() == "AUTO NUMBER" && UseLiveLink == true)
                                        {
                                            // iStep stays 1 when the Step property is empty.
                                            Int64 iStep = 1;
                                            // The control name is "Ctr_<DesignId>", so the text
                                            // after the last underscore is the DesignId. That id
                                            // selects which control's properties GetControlProp
                                            // reads below.
                                            if (((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Name.Split(new[] { '_' }).Last() != "")
                                            {
                                                // A name suffix that is not a whole number makes
                                                // Convert.ToInt32 throw. The per-control catch then
                                                // leaves the box cleared.
                                                PropertyDesignId = Convert.ToInt32(((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Name.Split(new[] { '_' }).Last());
                                                // The text is Number + Step × (RecordCount − 1). For
                                                // example, Number 100, Step 5 and RecordCount 4 give
                                                // 100 + 5 × 3 = "115". int.Parse throws on an empty
                                                // or non-numeric Number, which leaves the box
                                                // cleared.
                                                if (GetControlProp("Step") != "")
                                                    iStep = Convert.ToInt32(GetControlProp("Step"));

                                                ((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Text =
                                                ((int.Parse(GetControlProp("Number")) + (iStep) * (RecordCount - 1)).ToString());
                                            }

                                            // criStep is read the same way as iStep and is used
                                            // only for the reset test below. For example, Number
                                            // 10, Step 2 and RecordCount 0 give 8, which equals
                                            // Number − Step, so the box shows "10" instead.
                                            Int64 criStep = 1;
                                            // A non-numeric Step throws here. The per-control
                                            // catch then keeps the text already written above, and
                                            // SetReferalPath is skipped.
                                            if (GetControlProp("Step") != "")
                                                criStep = Convert.ToInt32(GetControlProp("Step"));
                                            // A result of Number minus Step (RecordCount 0, before
                                            // the first record) or of "0" shows the plain starting
                                            // Number instead. For example, Number 0 and Step 1
                                            // give "0", "1", "2" for records 1 to 3.
                                            if (((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Text == (int.Parse(GetControlProp("Number")) - criStep).ToString() || ((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Text == 0.ToString())
                                                ((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Text = GetControlProp("Number");

                                        }
                                        else
                                        {
                                            // A record without a matching "Field_" column throws
                                            // here, and the box stays cleared.
                                            if (Types.Equals("ShowAll"))
                                                ((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Text = (drRecords["Field_" + dr["DesignId"].ToString()].ToString());
                                            else
                                                ((TextBox)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Text = (drRecords["Field_" + dr["DesignId"].ToString()].ToString());
                                        }

                                        // SetReferalPath runs after the text is set, so it sees
                                        // the loaded value.
                                        if (Types.Equals("ShowAll"))
                                            SetReferalPath(((TextBox)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())));
                                        else
                                            SetReferalPath(((TextBox)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())));
                                    }
                                    catch
                                    {
                                    }
                                }
                                // A box whose AllowInput is not "1" is neither cleared nor
                                // reloaded, so it still shows the previous record's text.
                                break;

                            // DATE rows load only when AllowInput is "1". Other pickers keep their
                            // earlier date.
                            case "DATE":
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    // The picker is found under the same root as the text boxes:
                                    // grdDataEntry for "ShowAll", param otherwise.
                                    try
                                    {
                                        // The picker first shows the design's default date, as a
                                        // cleared form does. DateTime.Parse uses the current
                                        // culture, and an empty or unparsable value throws and
                                        // leaves that default, not the previous record's date.
                                        DateTimePicker datePicker = (DateTimePicker)LogicalTreeHelper.FindLogicalNode(Types.Equals("ShowAll") ? grdDataEntry : (DependencyObject)param, "Ctr_" + dr["DesignId"].ToString());
                                        // datecord is the first property whose ActualPropertyName
                                        // is "Text". A picker with no Tag or no property
                                        // collection throws here, before the default is applied,
                                        // and keeps the previous record's date.
                                        ControlViewModel datecord = (CollectionViewSource.GetDefaultView(((DependencyObject)datePicker.Tag).GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Text"));
                                        // The property item must be a DateItem. Any other type
                                        // fails the cast, and the picker keeps its earlier date.
                                        if (datecord != null)
                                            datePicker.DateTimeSelected = ((DateItem)datecord).DateValue;
                                        // The stored value is turned into text and parsed back. A
                                        // stored DateTime therefore comes back unchanged only when
                                        // ToString and Parse use the same culture.
                                        datePicker.DateTimeSelected = DateTime.Parse(drRecords["Field_" + dr["DesignId"].ToString()].ToString());
                                    }
                                    catch
                                    {
                                    }
                                }
                                break;

                            // LIST rows load only when AllowInput is "1", and the stored text is
                            // used directly as the selection.
                            case "LIST":
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    try
                                    {
                                        // SelectedItem is matched by equality against the list's
                                        // items. A stored string selects an item only when the
                                        // items themselves are equal strings.
                                        if (Types.Equals("ShowAll"))
                                        {
                                            // The selection and the companion text box in Tag are
                                            // reset first. A stored value not found among the
                                            // items then leaves the list with no selection.
                                            try
                                            {
                                                ((Selector)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).SelectedItem = "";
                                                ((TextBox)((FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Tag).Text = "";
                                            }
                                            catch { }
                                            ((Selector)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).SelectedItem = drRecords["Field_" + dr["DesignId"].ToString()].ToString();
                                        }
                                        else
                                        {
                                            // This method only clears the companion text box in
                                            // Tag and never writes to it. Only the selection
                                            // carries the loaded value.
                                            try
                                            {
                                                ((Selector)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).SelectedItem = "";
                                                ((TextBox)((FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Tag).Text = "";
                                            }
                                            catch { }
                                            ((Selector)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).SelectedItem = drRecords["Field_" + dr["DesignId"].ToString()].ToString();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                break;

                            // PHOTO and SIGNATURE rows have no AllowInput test, so every design
                            // row of these types gets its image loaded.
                            case "PHOTO":
                            case "SIGNATURE":
                                // Any failure inside this case leaves the image control unchanged.
                                try
                                {
                                    // isInReferList marks a control whose image SetReferalPath
                                    // already chose for this record.
                                    bool isInReferList = false;
                                    // Any control whose name is in lstCtrName is skipped and keeps
                                    // its current image.
                                    foreach (string ctrName in lstCtrName)
                                    {
                                        // The loop does not stop at a match, so duplicate names in
                                        // lstCtrName change nothing.
                                        if (ctrName.Equals("Ctr_" + dr["DesignId"].ToString()))
                                            isInReferList = true;
                                    }
                                    if (isInReferList == false)
                                    {
                                        // A byte[] column holds the image itself and goes straight
                                        // to GetBitmapImage further down. Any other value is
                                        // treated as a file path, or as a key for the non-default
                                        // connections.
                                        if (drRecords["Field_" + dr["DesignId"].ToString()].GetType().ToString() != "System.Byte[]")
                                        {
                                            // For non-Default connections, PhotoFilename stays
                                            // empty unless the fallback below fills it.
                                            string PhotoFilename = "";
                                            try
                                            {
                                                // Only the "Default" connection takes the path from
                                                // the record. For other connections the name starts
                                                // empty and the image comes from the cropped-image
                                                // row instead.
                                                if (ConnectionHelper.ActiveConnection == "Default")
                                                    PhotoFilename = drRecords["Field_" + dr["DesignId"].ToString()].ToString();
                                                // Folder markers are applied only under a live link
                                                // that is not of type "Excel". With no link, or with
                                                // an Excel link, the record value is used as it is.
                                                if (LiveLinkRow != null && DEntry.livelinktype != "Excel")
                                                {
                                                    // A path that already names an existing file is kept
                                                    // unchanged.
                                                    if (!File.Exists(PhotoFilename))
                                                    {
                                                        // The link's DbField carries a folder marker. When
                                                        // the marker leads the field, the part after
                                                        // splitting on DEntry.strsp is appended to the name
                                                        // as a suffix.
                                                        if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().StartsWith("1####<Folderstring>####1"))
                                                        {
                                                            // RemoveEmptyEntries drops empty pieces, so the
                                                            // indexes count only non-empty parts. The second
                                                            // part is appended with no separator. For example,
                                                            // record value "1001" and a second part ".jpg" give
                                                            // "1001.jpg".
                                                            if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries).Length > 1)
                                                                PhotoFilename += dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries)[1];
                                                        }
                                                        else if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Contains("1####<Folderstring>####1"))
                                                        {
                                                            // When the marker is inside the field, the first
                                                            // part is a folder prepended with a backslash. A
                                                            // third part, if present, is appended as a suffix.
                                                            PhotoFilename = dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries)[0] + "\\" + PhotoFilename;
                                                            // For example, parts "Photos", X and ".png" with
                                                            // record value "1001" give "Photos\1001.png". With
                                                            // only two parts the name stays "Photos\1001".
                                                            if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries).Length > 2)
                                                                PhotoFilename += dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries)[2];
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                // The fallback repeats the same path building, but
                                                // always reads the record field first and skips the
                                                // File.Exists check. It runs only if the first
                                                // attempt threw, for example when dtLink has no row
                                                // for this DesignId.
                                                try
                                                {
                                                    // Unlike the first attempt, this reads the record
                                                    // value for every connection type.
                                                    PhotoFilename = drRecords["Field_" + dr["DesignId"].ToString()].ToString();
                                                    if (LiveLinkRow != null && DEntry.livelinktype != "Excel")
                                                    {
                                                        // A missing dtLink row throws again here. The inner
                                                        // catch then leaves PhotoFilename as just read from
                                                        // the record, and the File.Exists test below decides
                                                        // what happens next.
                                                        if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().StartsWith("1####<Folderstring>####1"))
                                                        {
                                                            if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries).Length > 1)
                                                                PhotoFilename += dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries)[1];
                                                        }
                                                        else if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Contains("1####<Folderstring>####1"))
                                                        {
                                                            // This is the same folder prepend as in the first
                                                            // attempt, applied whether or not the record value
                                                            // already names an existing file.
                                                            PhotoFilename = dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries)[0] + "\\" + PhotoFilename;
                                                            if (dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries).Length > 2)
                                                                PhotoFilename += dtLink.Select("CardField='" + dr["DesignId"].ToString() + "'")[0]["DbField"].ToString().Split(DEntry.strsp, StringSplitOptions.RemoveEmptyEntries)[2];
                                                        }
                                                    }
                                                }
                                                catch { }
                                            }
                                            // Non-default connections continue without a file on
                                            // disk, because their image bytes come from the
                                            // cropped-image row.
                                            if (File.Exists(PhotoFilename) || ConnectionHelper.ActiveConnection != "Default")
                                            {

                                                // With any live link, including an Excel one, the
                                                // file is shown whole, and the cropped-image row is
                                                // never read.
                                                if (LiveLinkRow != null)
                                                {
                                                    // dttemp exists only to give drow the cropped-image
                                                    // column names. The row is never added to the table
                                                    // and is discarded with it.
                                                    using (System.Data.DataTable dttemp = new System.Data.DataTable())
                                                    {
                                                        // A column added by name alone is a string column.
                                                        // Each value written to drow is therefore stored as
                                                        // text and read back with int.Parse below.
                                                        dttemp.Columns.Add("ImgWidth");
                                                        dttemp.Columns.Add("ImgHeight");
                                                        dttemp.Columns.Add("DesignID");
                                                        dttemp.Columns.Add("FileName");
                                                        dttemp.Columns.Add("ID");
                                                        dttemp.Columns.Add("CardID");
                                                        dttemp.Columns.Add("RecId");
                                                        dttemp.Columns.Add("ImageType");
                                                        dttemp.Columns.Add("Transparency");
                                                        dttemp.Columns.Add("ChromaKey");
                                                        dttemp.Columns.Add("Sharpness");
                                                        dttemp.Columns.Add("Saturation");
                                                        dttemp.Columns.Add("Contrast");
                                                        dttemp.Columns.Add("Brightness");
                                                        dttemp.Columns.Add("LeftPoint");
                                                        dttemp.Columns.Add("Toppoint");
                                                        dttemp.Columns.Add("Height");
                                                        dttemp.Columns.Add("Width");
                                                        dttemp.Columns.Add("CropTop");
                                                        dttemp.Columns.Add("CropLeft");

                                                        // drow is a detached row and can hold values without
                                                        // ever being added to dttemp. For a non-Default
                                                        // connection, PhotoFilename may be empty here; the
                                                        // Bitmap constructor then throws, and the case's
                                                        // catch keeps the control's image.
                                                        System.Data.DataRow drow = dttemp.NewRow();
                                                        // The file is decoded, copied onto a new bitmap and
                                                        // re-encoded as PNG in memory. The displayed image
                                                        // therefore does not depend on the file once
                                                        // orgimage is disposed.
                                                        using (System.Drawing.Bitmap orgimage = new System.Drawing.Bitmap(PhotoFilename))
                                                        {
                                                            // For example, a 640×480 photo stores "640" and
                                                            // "480".
                                                            drow["ImgWidth"] = orgimage.Width;
                                                            drow["ImgHeight"] = orgimage.Height;
                                                            // The table defines "Toppoint". DataRow column
                                                            // lookup is case-insensitive when only one column
                                                            // matches, so "TopPoint" resolves to it.
                                                            drow["TopPoint"] = 0;
                                                            drow["LeftPoint"] = 0;
                                                            // The new bitmap has the original's size, so nothing
                                                            // is scaled.
                                                            using (System.Drawing.Bitmap destimage = new System.Drawing.Bitmap(int.Parse(drow["ImgWidth"].ToString()), int.Parse(drow["ImgHeight"].ToString())))
                                                            {
                                                                System.Drawing.Rectangle destrec = new System.Drawing.Rectangle(0, 0, int.Parse(drow["ImgWidth"].ToString()), int.Parse(drow["ImgHeight"].ToString()));
                                                                // Both rectangles start at (0,0) with the full size,
                                                                // so the whole photo is copied 1:1. In the 640×480
                                                                // example both are 0,0,640,480.
                                                                System.Drawing.Rectangle srorec = new System.Drawing.Rectangle(int.Parse(drow["LeftPoint"].ToString()), int.Parse(drow["TopPoint"].ToString()), int.Parse(drow["ImgWidth"].ToString()), int.Parse(drow["ImgHeight"].ToString()));
                                                                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(destimage))
                                                                {
                                                                    g.DrawImage(orgimage, destrec, srorec, System.Drawing.GraphicsUnit.Pixel);
                                                                }
                                                                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                                                                // Saving as PNG keeps every pixel and any alpha. The
                                                                // BitmapImage below decodes this in-memory copy
                                                                // rather than the file.
                                                                destimage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                                                System.Windows.Media.Imaging.BitmapImage bimage = new System.Windows.Media.Imaging.BitmapImage();
                                                                bimage.BeginInit();
                                                                // OnLoad reads the whole stream during EndInit.
                                                                // Freeze then makes the image read-only, so it can
                                                                // be shared across threads.
                                                                bimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                                                bimage.StreamSource = ms;
                                                                bimage.EndInit();
                                                                bimage.Freeze();

                                                                // As elsewhere, "ShowAll" finds the image under
                                                                // grdDataEntry and other modes find it under param.
                                                                if (Types.Equals("ShowAll"))
                                                                {
                                                                    // ApplyImageEffect receives the control before its
                                                                    // Source changes. On this path the adjustment fields
                                                                    // are not read from a cropped-image row beforehand.
                                                                    ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())));
                                                                    ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                    ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                }
                                                                else
                                                                {
                                                                    ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())));
                                                                    ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                    ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                }
                                                                // This break leaves the whole switch, so under a
                                                                // live link the full, uncropped image is shown. The
                                                                // cropped-image lookup and the brightness, contrast
                                                                // and other settings below are then never applied.
                                                                break;
                                                            }
                                                        }

                                                    }
                                                }
                                                // RecordId must parse as an Int32. A live-link id
                                                // that is not a whole number throws here, and the
                                                // outer catch then leaves this image control
                                                // unchanged.
                                                System.Data.DataRow croppedrow = ImageProcess.SelectCroppedImage((int)CardID, Int32.Parse(RecordId), Int32.Parse(dr["DesignId"].ToString()));
                                                // A null row means no crop was saved for this card,
                                                // record and design id, and a placeholder is shown
                                                // instead.
                                                if (croppedrow != null)
                                                {
                                                    // Default connections crop the file named by
                                                    // PhotoFilename. The others decompress the image
                                                    // held in the row itself.
                                                    if (ConnectionHelper.ActiveConnection == "Default")
                                                    {
                                                        // On the Default connection, this point is reached
                                                        // only after File.Exists found the file, so
                                                        // PhotoFilename names a real file.
                                                        using (System.Drawing.Bitmap orgimage = new System.Drawing.Bitmap(PhotoFilename))
                                                        {
                                                            // A stored width or height of "0" means the full
                                                            // original dimension. The crop then runs from
                                                            // LeftPoint/TopPoint to the image edge only when
                                                            // those offsets are zero.
                                                            if (croppedrow["ImgWidth"].ToString().Equals("0"))
                                                                croppedrow["ImgWidth"] = orgimage.Width;
                                                            // Replacing a "0" size writes into croppedrow in
                                                            // memory. Assigning a DataRow value does not store
                                                            // it anywhere by itself.
                                                            if (croppedrow["ImgHeight"].ToString().Equals("0"))
                                                                croppedrow["ImgHeight"] = orgimage.Height;
                                                            // int.Parse throws on a non-numeric stored size, and
                                                            // a width or height below 1 makes the Bitmap
                                                            // constructor throw. In both cases the case's catch
                                                            // leaves the control unchanged.
                                                            using (System.Drawing.Bitmap destimage = new System.Drawing.Bitmap(int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString())))
                                                            {
                                                                System.Drawing.Rectangle destrec = new System.Drawing.Rectangle(0, 0, int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString()));
                                                                // The source rectangle is the same size as the
                                                                // destination, so this is a 1:1 crop with no
                                                                // scaling. For example, LeftPoint 50, TopPoint 100,
                                                                // ImgWidth 400 and ImgHeight 500 copy source pixels
                                                                // x 50..449 and y 100..599.
                                                                System.Drawing.Rectangle srorec = new System.Drawing.Rectangle(int.Parse(croppedrow["LeftPoint"].ToString()), int.Parse(croppedrow["TopPoint"].ToString()), int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString()));
                                                                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(destimage))
                                                                {
                                                                    // Parts of the source rectangle that fall outside
                                                                    // the original have nothing to copy, so those parts
                                                                    // of destimage keep the new bitmap's initial pixels.
                                                                    g.DrawImage(orgimage, destrec, srorec, System.Drawing.GraphicsUnit.Pixel);
                                                                }
                                                                // This stream is disposed after EndInit, by which
                                                                // time OnLoad has already copied its contents into
                                                                // bimage.
                                                                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                                                {
                                                                    destimage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                                                    System.Windows.Media.Imaging.BitmapImage bimage = new System.Windows.Media.Imaging.BitmapImage();
                                                                    bimage.BeginInit();
                                                                    bimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                                                    bimage.StreamSource = ms;
                                                                    bimage.EndInit();
                                                                    bimage.Freeze();
                                                                    // These fields receive the stored image adjustments.
                                                                    // double.Parse uses the current culture, and a
                                                                    // non-numeric value throws, leaving the control's
                                                                    // Source unchanged.
                                                                    bVal = double.Parse(croppedrow["Brightness"].ToString());
                                                                    // All six values are parsed before the control is
                                                                    // touched. A bad value therefore keeps the
                                                                    // adjustments already assigned, and also the old
                                                                    // Source.
                                                                    cVal = double.Parse(croppedrow["Contrast"].ToString());
                                                                    Transp_Val = double.Parse(croppedrow["Transparency"].ToString());
                                                                    ChromaVal = double.Parse(croppedrow["ChromaKey"].ToString());
                                                                    SVal = double.Parse(croppedrow["Saturation"].ToString());
                                                                    SharpVal = double.Parse(croppedrow["Sharpness"].ToString());
                                                                    // Here the adjustments are assigned before
                                                                    // ApplyImageEffect runs, unlike on the live-link
                                                                    // path above.
                                                                    if (Types.Equals("ShowAll"))
                                                                    {
                                                                        ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())));
                                                                        ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                        ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                    }
                                                                    else
                                                                    {
                                                                        ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())));
                                                                        ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                        ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                                                    {
                                                        // Oracle and Access keep the compressed image bytes
                                                        // in the FileName column. They are decompressed and
                                                        // then cropped the same way as a file.
                                                        using (System.IO.MemoryStream ms1 = new System.IO.MemoryStream(ControlToImage.Decompress((byte[])croppedrow["FileName"])))
                                                        {
                                                            // The bitmap is built on ms1 and used only inside
                                                            // its using block, because GDI+ needs the stream to
                                                            // stay open for a bitmap made from it.
                                                            using (System.Drawing.Bitmap orgimage = new System.Drawing.Bitmap(ms1))
                                                            {
                                                                // The rule that "0" means the full size applies to
                                                                // the decompressed image in the same way.
                                                                if (croppedrow["ImgWidth"].ToString().Equals("0"))
                                                                    croppedrow["ImgWidth"] = orgimage.Width;
                                                                if (croppedrow["ImgHeight"].ToString().Equals("0"))
                                                                    croppedrow["ImgHeight"] = orgimage.Height;
                                                                using (System.Drawing.Bitmap destimage = new System.Drawing.Bitmap(int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString())))
                                                                {
                                                                    System.Drawing.Rectangle destrec = new System.Drawing.Rectangle(0, 0, int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString()));
                                                                    // This is the same 1:1 crop as on the file path.
                                                                    // LeftPoint and TopPoint offset the source, and
                                                                    // ImgWidth and ImgHeight size both rectangles.
                                                                    System.Drawing.Rectangle srorec = new System.Drawing.Rectangle(int.Parse(croppedrow["LeftPoint"].ToString()), int.Parse(croppedrow["TopPoint"].ToString()), int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString()));
                                                                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(destimage))
                                                                    {
                                                                        g.DrawImage(orgimage, destrec, srorec, System.Drawing.GraphicsUnit.Pixel);
                                                                    }
                                                                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                                                    {
                                                                        // Re-encoding as PNG again gives bimage its own copy
                                                                        // of the cropped pixels.
                                                                        destimage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                                                        System.Windows.Media.Imaging.BitmapImage bimage = new System.Windows.Media.Imaging.BitmapImage();
                                                                        bimage.BeginInit();
                                                                        bimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                                                        bimage.StreamSource = ms;
                                                                        bimage.EndInit();
                                                                        bimage.Freeze();
                                                                        // These six parses follow the same order and failure
                                                                        // rule as in the Default branch.
                                                                        bVal = double.Parse(croppedrow["Brightness"].ToString());
                                                                        cVal = double.Parse(croppedrow["Contrast"].ToString());
                                                                        Transp_Val = double.Parse(croppedrow["Transparency"].ToString());
                                                                        ChromaVal = double.Parse(croppedrow["ChromaKey"].ToString());
                                                                        SVal = double.Parse(croppedrow["Saturation"].ToString());
                                                                        SharpVal = double.Parse(croppedrow["Sharpness"].ToString());
                                                                        if (Types.Equals("ShowAll"))
                                                                        {
                                                                            ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())));
                                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                        }
                                                                        else
                                                                        {
                                                                            ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())));
                                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // All other connections read the image bytes from
                                                        // the FileName column in the same way as Oracle and
                                                        // Access.
                                                        using (System.IO.MemoryStream ms1 = new System.IO.MemoryStream(ControlToImage.Decompress((byte[])croppedrow["FileName"])))
                                                        {
                                                            // FileName must hold a byte[] here; any other value
                                                            // fails the cast, and the control keeps its image.
                                                            // The rest of this branch follows the Oracle and
                                                            // Access path step for step.
                                                            using (System.Drawing.Bitmap orgimage = new System.Drawing.Bitmap(ms1))
                                                            {
                                                                if (croppedrow["ImgWidth"].ToString().Equals("0"))
                                                                    croppedrow["ImgWidth"] = orgimage.Width;
                                                                if (croppedrow["ImgHeight"].ToString().Equals("0"))
                                                                    croppedrow["ImgHeight"] = orgimage.Height;
                                                                using (System.Drawing.Bitmap destimage = new System.Drawing.Bitmap(int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString())))
                                                                {
                                                                    System.Drawing.Rectangle destrec = new System.Drawing.Rectangle(0, 0, int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString()));
                                                                    // For example, LeftPoint 0, TopPoint 0 and stored
                                                                    // sizes "0" copy the whole decompressed image.
                                                                    System.Drawing.Rectangle srorec = new System.Drawing.Rectangle(int.Parse(croppedrow["LeftPoint"].ToString()), int.Parse(croppedrow["TopPoint"].ToString()), int.Parse(croppedrow["ImgWidth"].ToString()), int.Parse(croppedrow["ImgHeight"].ToString()));
                                                                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(destimage))
                                                                    {
                                                                        g.DrawImage(orgimage, destrec, srorec, System.Drawing.GraphicsUnit.Pixel);
                                                                    }
                                                                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                                                    {
                                                                        destimage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                                                        System.Windows.Media.Imaging.BitmapImage bimage = new System.Windows.Media.Imaging.BitmapImage();
                                                                        bimage.BeginInit();
                                                                        bimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                                                        bimage.StreamSource = ms;
                                                                        bimage.EndInit();
                                                                        bimage.Freeze();
                                                                        // These values are parsed with the current culture,
                                                                        // as in the other branches.
                                                                        bVal = double.Parse(croppedrow["Brightness"].ToString());
                                                                        cVal = double.Parse(croppedrow["Contrast"].ToString());
                                                                        Transp_Val = double.Parse(croppedrow["Transparency"].ToString());
                                                                        ChromaVal = double.Parse(croppedrow["ChromaKey"].ToString());
                                                                        SVal = double.Parse(croppedrow["Saturation"].ToString());
                                                                        SharpVal = double.Parse(croppedrow["Sharpness"].ToString());
                                                                        if (Types.Equals("ShowAll"))
                                                                        {
                                                                            ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())));
                                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                        }
                                                                        else
                                                                        {
                                                                            ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())));
                                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = bimage;
                                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = bimage;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // When no crop row exists, the placeholder is shown
                                                    // even if the photo file exists.
                                                    if (dr["TypeName"].ToString() == "PHOTO")
                                                    {
                                                        // The photo placeholder replaces whatever image the
                                                        // previous record left.
                                                        if (Types.Equals("ShowAll"))
                                                        {
                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.photo.GetHbitmap())).ImageSource;
                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                        }
                                                        else
                                                        {
                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.photo.GetHbitmap())).ImageSource;
                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A SIGNATURE row with no crop row gets the
                                                        // signature placeholder.
                                                        if (Types.Equals("ShowAll"))
                                                        {
                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.signature.GetHbitmap())).ImageSource;
                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                        }
                                                        else
                                                        {
                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.signature.GetHbitmap())).ImageSource;
                                                            ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                        }

                                                    }
                                                }
                                                // A photo or signature is finished once its source
                                                // is set, so the switch is left here.
                                                break;
                                            }
                                            else
                                            {
                                                // The file is missing for the Default connection, so
                                                // a photo or signature placeholder is shown. In the
                                                // PHOTO case, both branches search grdDataEntry.
                                                if (dr["TypeName"].ToString() == "PHOTO")
                                                {
                                                    if (Types.Equals("ShowAll"))
                                                    {
                                                        ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.photo.GetHbitmap())).ImageSource;
                                                        ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                    }
                                                    else
                                                    {
                                                        ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.photo.GetHbitmap())).ImageSource;
                                                        ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                    }
                                                }
                                                else
                                                {
                                                    // Here the non-"ShowAll" branch searches param.
                                                    if (Types.Equals("ShowAll"))
                                                    {
                                                        ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.signature.GetHbitmap())).ImageSource;
                                                        ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                    }
                                                    else
                                                    {
                                                        ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = new System.Windows.Media.ImageBrush(CreateSourceAndRelease(Resource1.signature.GetHbitmap())).ImageSource;
                                                        ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                    }

                                                }
                                            }

                                        }
                                        else
                                        {
                                            // For an embedded byte[] value, ApplyImageEffect runs
                                            // before the Source is replaced, as in the file-based
                                            // branches.
                                            if (Types.Equals("ShowAll"))
                                            {
                                                // GetBitmapImage decodes the bytes with OnLoad and
                                                // freezes the result. Bytes that do not decode as an
                                                // image throw here, and the control keeps its
                                                // earlier Source even though ApplyImageEffect has
                                                // already run on it.
                                                ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())));
                                                ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source = GetBitmapImage((byte[])drRecords["Field_" + dr["DesignId"].ToString()]);
                                                ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(grdDataEntry, "Ctr_" + dr["DesignId"].ToString())).Source;
                                            }
                                            else
                                            {
                                                ApplyImageEffect(((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())));
                                                ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source = GetBitmapImage((byte[])drRecords["Field_" + dr["DesignId"].ToString()]);
                                                ((System.Windows.FrameworkElement)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "Ctr_" + dr["DesignId"].ToString())).Source;
                                            }

                                        }
                                    }
                                }
                                catch { }
                                // Leaving the case here ends the work on this design row, and the
                                // loop goes on with the next one.
                                break;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion Methods
    }
}
