/*
 * Reads the data rows of a chosen Excel worksheet through Office interop and writes them into the
 * card table card_<id> as SQL INSERT or UPDATE statements, one sheet row at a time. The text in
 * ExcelOverritesView[0] picks one of four branches: insert every row, insert only rows whose key
 * is not found, update only rows whose key is found, or both update and insert. Each branch copies
 * a sheet row into a detached DataRow, builds one statement in a StringBuilder from the controls
 * in tControl2, and runs it with SaveDataEntry. After inserts it calls UpdateCardImages so image
 * rows saved with RecId 0 attach to the new record. Progress text and percentage reach the UI
 * through the fields lblvalue and pvalue and the no-argument delegates, each run with
 * Dispatcher.Invoke, and at the end the view goes back and Excel is quit.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using static MITANIA.Card.FrontEnd.GlobalServices;

namespace DalnoTia.View.Admin
{
    public partial class ImportProgress : UserControl
    {
        #region Private Methods

        /// <summary>
        /// Converts value with Convert.ToString, which turns a null object into an empty string,
        /// then doubles each single quote so the text can sit inside a '...' SQL literal; for
        /// example O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Needs SelectedView[0], SelectedViewSheets[1], ExcelOverritesView[0] and ExcelFilePath to
        /// be set, and for the three key-based modes ExcelLinkFieldsView too;
        /// dsExcel.Tables["dtExcel"] must have at least as many columns as the sheet's used range.
        /// Every UI change goes through Dispatcher.Invoke, and each sheet row is saved by its own
        /// SaveDataEntry call before the next row is read.
        /// </summary>
        private void onImportFromExcel()
        {
            #region MS Excel Code
            // Starts a new Excel instance held in oXL; it is quit at the end of the method, after
            // the selected branch has handled every row.
            oXL = new Microsoft.Office.Interop.Excel.Application();
            // Opens the workbook at ExcelFilePath, passing Missing.Value for each of the fourteen
            // optional parameters, and picks the sheet by the number parsed from
            // SelectedViewSheets[1]; Excel's Sheets collection counts from 1.
            Microsoft.Office.Interop.Excel.Worksheet wSheet = (Microsoft.Office.Interop.Excel.Worksheet)(oXL.Workbooks.Open(DataEntryViewModel.ec.ExcelFilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value)).Sheets[int.Parse(DataEntryViewModel.ec.SelectedViewSheets[1].ToString())];

            // MAX(RecId) gives the last record number in the target card table and is used to
            // predict the RecId of the first record this import inserts.
            DataTable dtb = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]));
            // The default of 1 stands when the table is empty: MAX then returns NULL, the cell
            // holds DBNull, its ToString is empty, and int.Parse throws, which the empty catch
            // swallows.
            int RId = 1;
            try
            {
                // Example: if MAX(RecId) is 41, RId starts at 42; insert paths add 1 after each
                // inserted row so RId keeps pointing at the next record.
                RId = int.Parse(dtb.Rows[0][0].ToString()) + 1;
            }
            catch { }
            // SB holds the single statement for the current row; each branch starts a new builder
            // once the row has been handled.
            StringBuilder SB = new StringBuilder();
            // UsedRange includes the header row, so nRow is one more than the number of data rows;
            // with 11 used rows there are 10 records to import.
            int nRow = wSheet.UsedRange.Cells.Rows.Count;
            // nCol fixes how many cells are read from each row; the DataRow filled from them must
            // have at least that many columns.
            int nCol = wSheet.UsedRange.Cells.Columns.Count;
            // Every branch reads rows 2 to nRow, so a sheet with only a header row writes nothing
            // but still reaches GoBackward below.
            if (nRow > 0)
            {
                
                // One ImageProcess instance serves all rows for DefaultImageSave, while
                // InsertImagePath is called on the type itself.
                ImageProcess IProcess = new ImageProcess();
                // Branches are chosen by exact match on the text of ExcelOverritesView[0]; text
                // that matches none of the four imports nothing.
                if (DataEntryViewModel.ec.ExcelOverritesView[0].ToString().Equals("Import All Records As New Records"))
                {
                    // Declared outside the row loop in this branch only; it is assigned in the
                    // Default-connection image path before each use.
                    string strJpgFileName;
                    // icnt counts auto-number values written so far in this import, across all
                    // AUTO NUMBER controls and all rows, so only the very first one is written
                    // unchanged.
                    int icnt = 0;
                    // Excel rows count from 1 and row 1 holds the headers, so data starts at row
                    // 2.
                    for (int i = 2; i <= nRow; i++)
                    {
                        // NewRow builds a row with dtExcel's schema but does not add it to the
                        // table, so it is only a scratch holder for this sheet row's text.
                        DataRow dr = MITANIA.FrontEnd.Model.Admin.ExcelControls.dsExcel.Tables["dtExcel"].NewRow();
                        for (int j = 1; j <= nCol; j++)
                        {
                            // Text returns the cell as Excel displays it, so numbers and dates
                            // arrive formatted as on screen rather than as raw values.
                            string strValue = ((Microsoft.Office.Interop.Excel.Range)wSheet.Cells[i, j]).Text.ToString();
                            // Excel columns count from 1 and DataRow columns from 0, hence j - 1:
                            // sheet column A lands in dr[0].
                            dr[j - 1] = strValue;
                        }
                        // Example: with nRow 11, row i = 2 shows "Importing Record 1 of 10" and
                        // the last row shows "Importing Record 10 of 10".
                        lblvalue = "Importing Record " + (i - 1).ToString() + " of " + (nRow - 1).ToString();
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        // Dispatcher.Invoke waits until the UI thread has run the delegate, so the
                        // label text is taken from lblvalue before the loop overwrites it for the
                        // next row.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ch();
                        }));

                        // The column list opens with AddedDate and AddedBy; the VALUES list built
                        // below must supply values in exactly this order.
                        SB.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]) + "(AddedDate, AddedBy,");
                        // Only on an Oracle connection is RecId named and given the predicted RId;
                        // other connections leave RecId to the database.
                        if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                            SB.Append("RecId,");

                        // Each non-null control adds its Field_<CardId> column; PHOTO and
                        // SIGNATURE controls add a second column, Field_ImgType_<CardId>, for the
                        // image file extension.
                        foreach (var item in DataEntryViewModel.ec.tControl2)
                        {
                            if (item != null)
                            {
                                string ccId = item.CardId.ToString();
                                SB.Append("Field_" + ccId + ",");
                                if (item.Type == "PHOTO" || item.Type == "SIGNATURE")
                                    SB.Append("Field_ImgType_" + ccId + ",");
                            }
                        }
                        // Drops the trailing comma left after the last column; example:
                        // "...Field_5,Field_ImgType_5," becomes "...Field_5,Field_ImgType_5".
                        SB.Remove(SB.ToString().LastIndexOf(","), 1);
                        // AddedDate is written as text in the fixed yyyy-MM-dd HH:mm:ss pattern,
                        // and the current user passes through EscapeText so a quote in the name
                        // stays inside the literal.
                        SB.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeText(Project.CurrentUser) + "', ");
                        if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                            SB.Append(RId.ToString() + ",");
                        // Walks tControl2 in the same order as the column loop, appending one
                        // value per control and two for PHOTO and SIGNATURE, so values line up
                        // with their columns.
                        for (int j = 0; j < DataEntryViewModel.ec.tControl2.Count; j++)
                        {
                            // AUTO NUMBER values come from the control's AutoValue and its Step
                            // property, never from the sheet.
                            if (DataEntryViewModel.ec.tControl2[j].Type == "AUTO NUMBER")
                            {
                                // PropertyDesignId is set to this control's CardId first, so the
                                // Step lookup that follows is made for this control.
                                DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                // An empty Step property means a step of 1.
                                int stepSize = 1;
                                if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                    stepSize = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                try
                                {
                                    // Example: with one AUTO NUMBER control, AutoValue 100 and
                                    // Step 5, the first row gets 100, the second 105 and the third
                                    // 110; AutoValue keeps the last number written.
                                    if (icnt != 0)
                                        DataEntryViewModel.ec.tControl2[j].AutoValue += stepSize;

                                    SB.Append("'" + DataEntryViewModel.ec.tControl2[j].AutoValue.ToString() + "',");
                                    icnt++;
                                }
                                catch { }
                            }
                            else
                            {
                                // GetIndex gives the DataRow column that feeds this control; -1
                                // means no sheet column, and each type below then writes an empty
                                // string.
                                int index = DataEntryViewModel.ec.GetIndex(DataEntryViewModel.ec.tControl2[j]);
                                DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                // Read after PropertyDesignId is set, so the casing belongs to
                                // this control.
                                string CharCasing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                // Designvalue stays empty unless a branch below fills it, and that
                                // empty text is what gets written when nothing matches or a lookup
                                // fails.
                                string Designvalue = "";
                                if (DataEntryViewModel.ec.tControl2[j].Type == "TEXT")
                                {
                                    if (index != -1)
                                    {
                                        // Only Normal, Upper and Lower fill Designvalue; any other
                                        // CharacterCasing value leaves it empty, so the field is
                                        // written as ''.
                                        if ((CharCasing == "Normal") && (index >= 0))
                                            Designvalue = dr[index].ToString();
                                        if ((CharCasing == "Upper") && (index >= 0))
                                            Designvalue = dr[index].ToString().ToUpper();
                                        if ((CharCasing == "Lower") && (index >= 0))
                                            Designvalue = dr[index].ToString().ToLower();
                                    }
                                    // Single quotes inside the text are doubled so the value stays
                                    // one SQL string literal; example: It's becomes 'It''s'.
                                    SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                }
                                else if ((DataEntryViewModel.ec.tControl2[j].Type == "PHOTO") || (DataEntryViewModel.ec.tControl2[j].Type == "SIGNATURE"))
                                {
                                    // IMGpath collects the folder prefix; fileExt becomes the
                                    // Field_ImgType value and stays empty when no image file is
                                    // found.
                                    string IMGpath = "";
                                    string fileExt = "";
                                    if (index != -1)
                                    {
                                        // An empty FolderString means the cell text alone is used
                                        // as the path.
                                        if (!DataEntryViewModel.ec.tControl2[j].FolderString.Equals(""))
                                        {
                                            IMGpath += DataEntryViewModel.ec.tControl2[j].FolderString;
                                            // Adds the missing backslash so folder and file name
                                            // join; example: FolderString C:\Img and cell A12 give
                                            // C:\Img\A12.
                                            if (!IMGpath.EndsWith("\\")) IMGpath += "\\";
                                        }
                                        String JPGpath = IMGpath + dr[index].ToString();
                                        // When imgformat is set, its first entry is appended to
                                        // the cell text as the file's extension; otherwise the
                                        // cell text must already name the file in full.
                                        if (DataEntryViewModel.ec.tControl2[j].imgformat != null)
                                            JPGpath = JPGpath + DataEntryViewModel.ec.tControl2[j].imgformat[0].ToString();
                                        // A missing file writes no image rows, and both the field
                                        // and its ImgType column are then written as empty
                                        // strings.
                                        if (File.Exists(JPGpath))
                                        {
                                            // On the Default connection the image is copied under
                                            // the application folder and that path goes into the
                                            // card field; other connections store FValue in the
                                            // image tables and leave the field empty.
                                            if (ConnectionHelper.ActiveConnection == "Default")
                                            {
                                                // Prefixes the file name with RId and CardId so
                                                // copies for different records and fields do not
                                                // collide; example: RId 42, CardId 12 and
                                                // C:\Img\A12.jpg give 42-12-A12.jpg.
                                                strJpgFileName = RId + "-" + DataEntryViewModel.ec.tControl2[j].CardId + "-" + JPGpath.Split('\\')[JPGpath.Split('\\').Length - 1];
                                                // The copy goes into the Photos folder under the
                                                // application's base directory.
                                                var fName = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strJpgFileName;
                                                // WebClient.DownloadFile accepts a local path as a
                                                // file URI, so this copies the file; if the copy
                                                // throws, fName falls back to the original path.
                                                using (WebClient client = new WebClient())
                                                {
                                                    try
                                                    {
                                                        client.DownloadFile(JPGpath, fName);
                                                    }
                                                    catch { fName = JPGpath; }
                                                }
                                                // The card field stores fName, which is either the
                                                // copy or, after a failed copy, the source path.
                                                Designvalue = fName;
                                                // RecId is passed as 0 because the new card record
                                                // does not exist yet; UpdateCardImages later moves
                                                // this card type's RecId 0 image rows onto the
                                                // newest record.
                                                ImageProcess.InsertImagePath(fName, DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                    int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                    0, strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1],
                                                    0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                // The extension is the text after the last dot;
                                                // example: 42-12-A12.jpg gives jpg, and a name with
                                                // no dot is returned whole.
                                                fileExt = strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1];
                                                try
                                                {
                                                    // Exceptions from DefaultImageSave are swallowed
                                                    // here, so a failing image still lets the row be
                                                    // inserted.
                                                    IProcess.DefaultImageSave(fName, fileExt,
                                                        int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                        int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), 0, true);
                                                }
                                                catch { }
                                            }
                                            else
                                            {
                                                // fName is assigned here but the image calls below
                                                // use FValue instead.
                                                fName = JPGpath;
												// GetFValue runs on the UI thread and Invoke waits
												// for it to finish, so FValue is ready when the next
												// statement reads it.
												Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    GetFValue();
                                                }));
                                                // FValue's text is stored as the image path with
                                                // RecId 0, to be linked by UpdateCardImages; the
                                                // extension is taken from the source file path.
                                                ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                    int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                    0, JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                    0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                fileExt = JPGpath.Split('.')[JPGpath.Split('.').Length - 1];
                                                try
                                                {
                                                    IProcess.DefaultImageSave(FValue.ToString(), JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                        int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                        int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), 0, true);
                                                }
                                                catch { }
                                            }

                                        }
                                    }
                                    // On Default the card field holds the image path; on other
                                    // connections it is written empty and only the ImgType column
                                    // keeps the extension.
                                    if (ConnectionHelper.ActiveConnection == "Default")
                                        SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                    else
                                        SB.Append((index == -1) ? "''," : "'',");
                                    // This second value fills the Field_ImgType_<CardId> column
                                    // named in the column list.
                                    SB.Append((index == -1) ? "''," : "'" + EscapeText(fileExt) + "',");
                                }
                                else if (DataEntryViewModel.ec.tControl2[j].Type == "DATE")
                                {
                                    // A cell that does not parse as a date, or a lookup at index
                                    // -1, throws inside the try and leaves Designvalue empty.
                                    try
                                    {
                                        // The parsed date is written back with
                                        // DateTime.ToString(), so its text follows the current
                                        // culture rather than the sheet's format.
                                        Designvalue = DateTime.Parse(dr[index].ToString()).ToString();
                                    }
                                    catch { }
                                    SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                }
                                else if (DataEntryViewModel.ec.tControl2[j].Type == "LIST")
                                {
                                    // LIST cells are copied as displayed, with no casing rule;
                                    // dr[-1] throws and is swallowed, and the ternary below writes
                                    // '' in that case anyway.
                                    try
                                    {
                                        Designvalue = dr[index].ToString();
                                    }
                                    catch { }
                                    SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                }
                            }
                        }
                        // Removes the comma after the last value before the VALUES list is closed.
                        SB.Remove(SB.ToString().LastIndexOf(","), 1);
                        SB.Append(")");

                        // In this branch a statement runs for every sheet row, with no check
                        // against records already in the table.
                        MITANIA.FrontEnd.Model.Admin.ExcelControls.DataEntryModel.SaveDataEntry(SB.ToString());
                        // Must follow SaveDataEntry: the RecId 0 image rows saved for this sheet
                        // row are linked to MAX(RecId), which by now is the record just inserted.
                        UpdateCardImages(int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()));
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Example: with nRow 11, i = 2 gives 200 / 11 = 18, minus 1 is 17; the
                        // last row, i = 11, gives 100 - 1 = 99. Integer division drops the
                        // fraction.
                        pvalue = ((i) * 100 / nRow) - 1;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge();
                        }));

                        // A fresh builder per row keeps the next statement from carrying this
                        // row's text.
                        SB = new StringBuilder();
                        // RId moves on by one per inserted row, keeping Oracle RecIds and copied
                        // file prefixes in step with the records.
                        RId++;
                    }
                }
                else if (DataEntryViewModel.ec.ExcelOverritesView[0].ToString().Equals("Import New Records Only"))
                {
                    // "0" in ExcelLinkFieldsView[1] means no key field is chosen; the message is
                    // shown and the method returns before any row is read.
                    if (DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString() == "0")
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    // icnt is local to this branch and only advances inside the insert path, so it
                    // counts auto numbers of rows actually inserted.
                    int icnt = 0;
                    for (int i = 2; i <= nRow; i++)
                    {
                        DataRow dr = MITANIA.FrontEnd.Model.Admin.ExcelControls.dsExcel.Tables["dtExcel"].NewRow();
                        for (int j = 1; j <= nCol; j++)
                        {
                            // Rows are copied into the scratch DataRow exactly as in the
                            // insert-all branch, so the key lookup below can find its column by
                            // name.
                            string strValue = ((Microsoft.Office.Interop.Excel.Range)wSheet.Cells[i, j]).Text.ToString();
                            dr[j - 1] = strValue;
                        }
                        lblvalue = "Importing Record " + (i - 1).ToString() + " of " + (nRow - 1).ToString();
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        // As above, Invoke blocks until the label delegate has run on the UI
                        // thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ch();
                        }));
                        // The sheet column name is the text after the last '>' in
                        // ExcelLinkFieldsView[0]; example: "Sheet1>EmpNo" gives EmpNo, and text
                        // without '>' is used whole because LastIndexOf returns -1.
                        string key = dr[DataEntryViewModel.ec.ExcelLinkFieldsView[0].ToString().Substring(DataEntryViewModel.ec.ExcelLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // Only rows for which IsExistsCardId returns false are inserted; the
                        // others leave SB empty and nothing is run for them.
                        if (!Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]),
                                    int.Parse(DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString()), key))
                        {
                            // The INSERT follows the same column and value rules as the insert-all
                            // branch.
                            SB.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]) + "(AddedDate, AddedBy,");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                SB.Append("RecId,");
                            foreach (var item in DataEntryViewModel.ec.tControl2)
                            {
                                if (item != null)
                                {
                                    string ccId = item.CardId.ToString();
                                    SB.Append("Field_" + ccId + ",");
                                    if (item.Type == "PHOTO" || item.Type == "SIGNATURE")
                                        SB.Append("Field_ImgType_" + ccId + ",");
                                }
                            }
                            SB.Remove(SB.ToString().LastIndexOf(","), 1);
                            SB.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeText(Project.CurrentUser) + "',");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                SB.Append(RId.ToString() + ",");
                            for (int j = 0; j < DataEntryViewModel.ec.tControl2.Count; j++)
                            {
                                if (DataEntryViewModel.ec.tControl2[j].Type == "AUTO NUMBER")
                                {
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                    int stepSize = 1;
                                    if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                        stepSize = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        // icnt is not reset between rows and skipped rows do not
                                        // touch AutoValue, so inserted rows get consecutive auto
                                        // numbers even when existing rows lie between them.
                                        if (icnt != 0)
                                            DataEntryViewModel.ec.tControl2[j].AutoValue += stepSize;
                                        SB.Append("'" + DataEntryViewModel.ec.tControl2[j].AutoValue.ToString() + "',");
                                        icnt++;
                                    }
                                    catch { }
                                }
                                else
                                {
                                    int index = DataEntryViewModel.ec.GetIndex(DataEntryViewModel.ec.tControl2[j]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                    string CharCasing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string Designvalue = "";
                                    if (DataEntryViewModel.ec.tControl2[j].Type == "TEXT")
                                    {
                                        if (index != -1)
                                        {
                                            if ((CharCasing == "Normal") && (index >= 0))
                                                Designvalue = dr[index].ToString();
                                            if ((CharCasing == "Upper") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToUpper();
                                            if ((CharCasing == "Lower") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToLower();
                                        }
                                        SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                    }
                                    else if ((DataEntryViewModel.ec.tControl2[j].Type == "PHOTO") || (DataEntryViewModel.ec.tControl2[j].Type == "SIGNATURE"))
                                    {
                                        string IMGpath = "";
                                        string fileExt = "";
                                        if (index != -1)
                                        {
                                            if (!DataEntryViewModel.ec.tControl2[j].FolderString.Equals(""))
                                            {
                                                IMGpath += DataEntryViewModel.ec.tControl2[j].FolderString;
                                                if (!IMGpath.EndsWith("\\")) IMGpath += "\\";
                                            }
                                            String JPGpath = IMGpath + dr[index].ToString();
                                            if (DataEntryViewModel.ec.tControl2[j].imgformat != null)
                                                JPGpath = JPGpath + DataEntryViewModel.ec.tControl2[j].imgformat[0].ToString();
                                            if (File.Exists(JPGpath))
                                            {
                                                if (ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    // Here strJpgFileName is local to the image block;
                                                    // the prefix uses the current RId, which advances
                                                    // only on inserts.
                                                    string strJpgFileName = RId + "-" + DataEntryViewModel.ec.tControl2[j].CardId + "-" + JPGpath.Split('\\')[JPGpath.Split('\\').Length - 1];
                                                    var fName = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strJpgFileName;
                                                    using (WebClient client = new WebClient())
                                                    {
                                                        try
                                                        {
                                                            client.DownloadFile(JPGpath, fName);
                                                        }
                                                        catch { fName = JPGpath; }
                                                    }
                                                    Designvalue = fName;
                                                    // RecId 0 again; UpdateCardImages, called after this
                                                    // row is saved, links the image row to the new
                                                    // record.
                                                    ImageProcess.InsertImagePath(fName, DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                        int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                        0, strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1],
                                                        0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                    fileExt = strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1];
                                                    try
                                                    {
                                                        IProcess.DefaultImageSave(fName, fileExt,
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }
                                                else
                                                {
                                                    fName = JPGpath;
                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValue();
                                                    }));
                                                    ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                        int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                        0, JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                        0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                    fileExt = JPGpath.Split('.')[JPGpath.Split('.').Length - 1];
                                                    try
                                                    {
                                                        IProcess.DefaultImageSave(FValue.ToString(), JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                        if (ConnectionHelper.ActiveConnection == "Default")
                                            SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                        else
                                            SB.Append((index == -1) ? "''," : "'',");
                                        SB.Append((index == -1) ? "''," : "'" + EscapeText(fileExt) + "',");
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "DATE")
                                    {
                                        try
                                        {
                                            Designvalue = DateTime.Parse(dr[index].ToString()).ToString();
                                        }
                                        catch { }
                                        SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "LIST")
                                    {
                                        try
                                        {
                                            Designvalue = dr[index].ToString();
                                        }
                                        catch { }
                                        SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                            // SB holds the INSERT when this point is reached, so the last comma is
                            // dropped, the list closed, and RId advanced only for rows that are
                            // inserted.
                            if (!SB.ToString().Equals(""))
                            {
                                SB.Remove(SB.ToString().LastIndexOf(","), 1);
                                SB.Append(")");
                                RId++;
                            }
                        }
                        // SB is empty for rows whose key already exists, so nothing is executed
                        // for them.
                        if (!SB.ToString().Equals(""))
                            MITANIA.FrontEnd.Model.Admin.ExcelControls.DataEntryModel.SaveDataEntry(SB.ToString());
                        // Runs for every sheet row in this branch, including rows that were
                        // skipped.
                        UpdateCardImages(int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()));
                        SB = new StringBuilder();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Example: with nRow 11, i = 2 gives 300 / 11 = 27 and i = 3 gives 400 /
                        // 11 = 36; this branch uses i + 1 where insert-all uses i and subtracts 1.
                        pvalue = ((i + 1) * 100) / nRow;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge();
                        }));

                    }
                }
                else if (DataEntryViewModel.ec.ExcelOverritesView[0].ToString().Equals("Update Existing Records Only"))
                {
                    // Same key check as above; the update needs a key column for its WHERE clause.
                    if (DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString() == "0")
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    for (int i = 2; i <= nRow; i++)
                    {
                        DataRow dr = MITANIA.FrontEnd.Model.Admin.ExcelControls.dsExcel.Tables["dtExcel"].NewRow();
                        for (int j = 1; j <= nCol; j++)
                        {
                            string strValue = ((Microsoft.Office.Interop.Excel.Range)wSheet.Cells[i, j]).Text.ToString();
                            dr[j - 1] = strValue;
                        }
                        lblvalue = "Importing Record " + (i - 1).ToString() + " of " + (nRow - 1).ToString();
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ch();
                        }));
                        // key is the sheet text of the key column for this row, matched against
                        // field ExcelLinkFieldsView[1] below.
                        string key = dr[DataEntryViewModel.ec.ExcelLinkFieldsView[0].ToString().Substring(DataEntryViewModel.ec.ExcelLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // Only rows whose key is found are updated; missing keys leave SB empty
                        // and the row is skipped.
                        if (Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]),
                                    int.Parse(DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString()), key))
                        {
                            // The SET list starts here; each updated field appends "Field_<CardId>
                            // = 'value',".
                            SB.Append("UPDATE card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]) + " SET ");

                            for (int j = 0; j < DataEntryViewModel.ec.tControl2.Count; j++)
                            {
                                // The key field itself and AUTO NUMBER controls are left out of
                                // the SET list, so the key and existing auto numbers keep their
                                // values.
                                if (DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString() != DataEntryViewModel.ec.tControl2[j].CardId && DataEntryViewModel.ec.tControl2[j].Type != "AUTO NUMBER")
                                {
                                    int index = DataEntryViewModel.ec.GetIndex(DataEntryViewModel.ec.tControl2[j]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                    string CharCasing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string Designvalue = "";
                                    if (DataEntryViewModel.ec.tControl2[j].Type == "TEXT")
                                    {
                                        if (index != -1)
                                        {
                                            if ((CharCasing == "Normal") && (index >= 0))
                                                Designvalue = dr[index].ToString();
                                            if ((CharCasing == "Upper") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToUpper();
                                            if ((CharCasing == "Lower") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToLower();
                                        }
                                        // Example fragment: "Field_5 = 'SMITH'," for an Upper
                                        // control whose cell reads Smith.
                                        SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " + ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                    }
                                    else if ((DataEntryViewModel.ec.tControl2[j].Type == "PHOTO") || (DataEntryViewModel.ec.tControl2[j].Type == "SIGNATURE"))
                                    {
                                        string IMGpath = "";
                                        string fileExt = "";
                                        if (index != -1)
                                        {
                                            if (!DataEntryViewModel.ec.tControl2[j].FolderString.Equals(""))
                                            {
                                                IMGpath += DataEntryViewModel.ec.tControl2[j].FolderString;
                                                if (!IMGpath.EndsWith("\\")) IMGpath += "\\";
                                            }
                                            String JPGpath = IMGpath + dr[index].ToString();
                                            if (DataEntryViewModel.ec.tControl2[j].imgformat != null)
                                                JPGpath = JPGpath + DataEntryViewModel.ec.tControl2[j].imgformat[0].ToString();
                                            if (File.Exists(JPGpath))
                                            {
                                                if (ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    // RId is never advanced in this branch, so every
                                                    // copied file here carries the prefix computed from
                                                    // MAX(RecId) + 1.
                                                    string strJpgFileName = RId + "-" + DataEntryViewModel.ec.tControl2[j].CardId + "-" + JPGpath.Split('\\')[JPGpath.Split('\\').Length - 1];
                                                    var fName = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strJpgFileName;
                                                    using (WebClient client = new WebClient())
                                                    {
                                                        try
                                                        {
                                                            client.DownloadFile(JPGpath, fName);
                                                        }
                                                        catch { fName = JPGpath; }
                                                    }
                                                    Designvalue = fName;
                                                    // SelectRecs returns the records whose key field
                                                    // matches key; each gets its own image row with its
                                                    // real recid, so nothing is left at RecId 0 for
                                                    // UpdateCardImages.
                                                    foreach (DataRow _row in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]),
                                                        int.Parse(DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString()), key).Rows)
                                                    {
                                                        ImageProcess.InsertImagePath(fName, DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(_row["recid"].ToString()), strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1],
                                                            0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                        fileExt = strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1];
                                                        // Exceptions from DefaultImageSave are not caught in
                                                        // this branch and leave the method.
                                                        IProcess.DefaultImageSave(fName, fileExt,
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), int.Parse(_row["recid"].ToString()), true);
                                                    }
                                                }
                                                else
                                                {
                                                    fName = JPGpath;
                                                    // GetFValue runs on the UI thread before the loop so
                                                    // FValue is set for every matching record.
                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValue();
                                                    }));
                                                    foreach (DataRow _row in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]),
                                                        int.Parse(DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString()), key).Rows)
                                                    {
                                                        // FValue's text is stored as the image path for each
                                                        // matching record, with the extension taken from the
                                                        // source path.
                                                        ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(_row["recid"].ToString()), JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                            0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                        fileExt = JPGpath.Split('.')[JPGpath.Split('.').Length - 1];
                                                        IProcess.DefaultImageSave(FValue.ToString(), fileExt,
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), int.Parse(_row["recid"].ToString()), true);
                                                    }
                                                }
                                            }
                                        }
                                        // As in the insert paths, only the Default connection
                                        // stores the image path in the field itself.
                                        if (ConnectionHelper.ActiveConnection == "Default")
                                            SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " +
                                                ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                        else
                                            SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " + ((index == -1) ? "''," : "'',"));
                                        // ImgType is written even when no file was found, as an
                                        // empty string, so the old extension is cleared.
                                        SB.Append("Field_ImgType_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " + ((index == -1) ? "''," : ("'" + EscapeText(fileExt) + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "DATE")
                                    {
                                        try
                                        {
                                            Designvalue = DateTime.Parse(dr[index].ToString()).ToString();
                                        }
                                        catch { }
                                        // A date that fails to parse overwrites the stored value
                                        // with an empty string.
                                        SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " +
                                            ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "LIST")
                                    {
                                        try
                                        {
                                            Designvalue = dr[index].ToString();
                                        }
                                        catch { }
                                        SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " +
                                            ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                    }
                                }
                            }

                            if (!SB.ToString().Equals(""))
                            {
                                // Drops the last SET comma, then adds ModifiedDate and ModifiedBy;
                                // AddedDate and AddedBy are left untouched by updates.
                                SB.Remove(SB.ToString().LastIndexOf(","), 1);
                                SB.Append(", ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', ModifiedBy='" + EscapeText(Project.CurrentUser) + "' ");
                                // The WHERE clause matches on the key field, so every record with
                                // that key is updated; example: key K'1 gives WHERE Field_9='K''1'
                                // when the key field id is 9.
                                SB.Append(" WHERE Field_" + DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString() + "='" + key.Replace("'", "''") + "'");
                            }
                        }
                        // Rows whose key was not found leave SB empty and nothing is run.
                        if (!SB.ToString().Equals(""))
                            MITANIA.FrontEnd.Model.Admin.ExcelControls.DataEntryModel.SaveDataEntry(SB.ToString());

                        SB = new StringBuilder();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Same progress formula as the new-records-only branch.
                        pvalue = ((i + 1) * 100) / nRow;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge();
                        }));

                    }
                }
                else if (DataEntryViewModel.ec.ExcelOverritesView[0].ToString().Equals("Import New Records And Update Existing Records"))
                {
                    // icnt counts auto numbers only for inserted rows, since the update path skips
                    // AUTO NUMBER controls.
                    int icnt;
                    if (DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString() == "0")
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    icnt = 0;
                    for (int i = 2; i <= nRow; i++)
                    {
                        DataRow dr = MITANIA.FrontEnd.Model.Admin.ExcelControls.dsExcel.Tables["dtExcel"].NewRow();
                        for (int j = 1; j <= nCol; j++)
                        {
                            string strValue = ((Microsoft.Office.Interop.Excel.Range)wSheet.Cells[i, j]).Text.ToString();
                            dr[j - 1] = strValue;
                        }
                        lblvalue = "Importing Record " + (i - 1).ToString() + " of " + (nRow - 1).ToString();
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ch();
                        }));
                        // inserted records which path this row took, so UpdateCardImages runs only
                        // after an INSERT.
                        bool inserted = false;
                        string key = dr[DataEntryViewModel.ec.ExcelLinkFieldsView[0].ToString().Substring(DataEntryViewModel.ec.ExcelLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // Rows with an existing key are updated in place; all others fall to the
                        // else and are inserted.
                        if (Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]),
                                    int.Parse(DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString()), key))
                        {
                            // The update path builds the same SET list and WHERE clause as the
                            // update-only branch.
                            SB.Append("UPDATE card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]) + " SET ");

                            for (int j = 0; j < DataEntryViewModel.ec.tControl2.Count; j++)
                            {
                                if (DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString() != DataEntryViewModel.ec.tControl2[j].CardId
                                    && DataEntryViewModel.ec.tControl2[j].Type != "AUTO NUMBER")
                                {
                                    int index = DataEntryViewModel.ec.GetIndex(DataEntryViewModel.ec.tControl2[j]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                    string CharCasing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string Designvalue = "";
                                    if (DataEntryViewModel.ec.tControl2[j].Type == "TEXT")
                                    {
                                        if (index != -1)
                                        {
                                            if ((CharCasing == "Normal") && (index >= 0))
                                                Designvalue = dr[index].ToString();
                                            if ((CharCasing == "Upper") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToUpper();
                                            if ((CharCasing == "Lower") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToLower();
                                        }
                                        SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " + ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                    }
                                    else if ((DataEntryViewModel.ec.tControl2[j].Type == "PHOTO") || (DataEntryViewModel.ec.tControl2[j].Type == "SIGNATURE"))
                                    {
                                        string IMGpath = "";
                                        string fileExt = "";
                                        if (index != -1)
                                        {
                                            if (!DataEntryViewModel.ec.tControl2[j].FolderString.Equals(""))
                                            {
                                                IMGpath += DataEntryViewModel.ec.tControl2[j].FolderString;
                                                if (!IMGpath.EndsWith("\\")) IMGpath += "\\";
                                            }
                                            String JPGpath = IMGpath + dr[index].ToString();
                                            if (DataEntryViewModel.ec.tControl2[j].imgformat != null)
                                                JPGpath = JPGpath + DataEntryViewModel.ec.tControl2[j].imgformat[0].ToString();
                                            if (File.Exists(JPGpath))
                                            {
                                                if (ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    // RId advances only on inserts here, so an updated
                                                    // row's copied file uses the RId the next insert
                                                    // would take.
                                                    string strJpgFileName = RId + "-" + DataEntryViewModel.ec.tControl2[j].CardId + "-" + JPGpath.Split('\\')[JPGpath.Split('\\').Length - 1];
                                                    var fName = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strJpgFileName;
                                                    using (WebClient client = new WebClient())
                                                    {
                                                        try
                                                        {
                                                            client.DownloadFile(JPGpath, fName);
                                                        }
                                                        catch { fName = JPGpath; }
                                                    }
                                                    Designvalue = fName;
                                                    // Each record matching the key gets an image row
                                                    // with its own recid; in this branch
                                                    // DefaultImageSave failures are swallowed.
                                                    foreach (DataRow _row in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]),
                                                        int.Parse(DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString()), key).Rows)
                                                    {
                                                        ImageProcess.InsertImagePath(fName, DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(_row["recid"].ToString()), strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1],
                                                            0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                        fileExt = strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1];
                                                        try
                                                        {
                                                            IProcess.DefaultImageSave(fName, fileExt,
                                                                int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                                int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), int.Parse(_row["recid"].ToString()), true);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                                else
                                                {
                                                    fName = JPGpath;
                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValue();
                                                    }));
                                                    foreach (DataRow _row in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]),
                                                        int.Parse(DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString()), key).Rows)
                                                    {
                                                        ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(_row["recid"].ToString()), JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                            0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                        fileExt = JPGpath.Split('.')[JPGpath.Split('.').Length - 1];
                                                        try
                                                        {
                                                            IProcess.DefaultImageSave(FValue.ToString(), fileExt,
                                                                int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                                int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), int.Parse(_row["recid"].ToString()), true);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        if (ConnectionHelper.ActiveConnection == "Default")
                                            SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " +
                                                ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                        else
                                            SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " + ((index == -1) ? "''," : "'',"));
                                        SB.Append("Field_ImgType_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " + ((index == -1) ? "''," : ("'" + EscapeText(fileExt) + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "DATE")
                                    {
                                        try
                                        {
                                            Designvalue = DateTime.Parse(dr[index].ToString()).ToString();
                                        }
                                        catch { }
                                        SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " +
                                            ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "LIST")
                                    {
                                        try
                                        {
                                            Designvalue = dr[index].ToString();
                                        }
                                        catch { }
                                        SB.Append("Field_" + DataEntryViewModel.ec.tControl2[j].CardId + " = " +
                                            ((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',")));
                                    }
                                }
                            }

                            if (!SB.ToString().Equals(""))
                            {
                                SB.Remove(SB.ToString().LastIndexOf(","), 1);
                                SB.Append(", ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', ModifiedBy='" + EscapeText(Project.CurrentUser) + "' ");
                                SB.Append(" WHERE Field_" + DataEntryViewModel.ec.ExcelLinkFieldsView[1].ToString() + "='" + key.Replace("'", "''") + "'");
                            }
                        }
                        else
                        {
                            // Marks the row so UpdateCardImages runs after its INSERT.
                            inserted = true;

                            // The insert path repeats the insert-all column and value rules,
                            // including RecId on Oracle.
                            SB.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedView[0]) + "(AddedDate, AddedBy, ");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                SB.Append("RecId,");
                            foreach (var item in DataEntryViewModel.ec.tControl2)
                            {
                                if (item != null)
                                {
                                    string ccId = item.CardId.ToString();
                                    SB.Append("Field_" + ccId + ",");
                                    if (item.Type == "PHOTO" || item.Type == "SIGNATURE")
                                        SB.Append("Field_ImgType_" + ccId + ",");
                                }
                            }
                            SB.Remove(SB.ToString().LastIndexOf(","), 1);
                            SB.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeText(Project.CurrentUser) + "', ");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                SB.Append(RId.ToString() + ",");
                            for (int j = 0; j < DataEntryViewModel.ec.tControl2.Count; j++)
                            {
                                if (DataEntryViewModel.ec.tControl2[j].Type == "AUTO NUMBER")
                                {
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                    int stepSize = 1;
                                    if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                        stepSize = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        // The first inserted row takes AutoValue unchanged and
                                        // each later insert adds Step before writing.
                                        if (icnt != 0)
                                            DataEntryViewModel.ec.tControl2[j].AutoValue += stepSize;
                                        SB.Append("'" + DataEntryViewModel.ec.tControl2[j].AutoValue.ToString() + "',");
                                        icnt++;
                                    }
                                    catch { }
                                }
                                else
                                {
                                    int index = DataEntryViewModel.ec.GetIndex(DataEntryViewModel.ec.tControl2[j]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[j].CardId);
                                    string CharCasing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string Designvalue = "";
                                    if (DataEntryViewModel.ec.tControl2[j].Type == "TEXT")
                                    {
                                        if (index != -1)
                                        {
                                            if ((CharCasing == "Normal") && (index >= 0))
                                                Designvalue = dr[index].ToString();
                                            if ((CharCasing == "Upper") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToUpper();
                                            if ((CharCasing == "Lower") && (index >= 0))
                                                Designvalue = dr[index].ToString().ToLower();
                                        }
                                        SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                    }
                                    else if ((DataEntryViewModel.ec.tControl2[j].Type == "PHOTO") || (DataEntryViewModel.ec.tControl2[j].Type == "SIGNATURE"))
                                    {
                                        string IMGpath = "";
                                        string fileExt = "";
                                        if (index != -1)
                                        {
                                            if (!DataEntryViewModel.ec.tControl2[j].FolderString.Equals(""))
                                            {
                                                IMGpath += DataEntryViewModel.ec.tControl2[j].FolderString;
                                                if (!IMGpath.EndsWith("\\")) IMGpath += "\\";
                                            }
                                            String JPGpath = IMGpath + dr[index].ToString();
                                            if (DataEntryViewModel.ec.tControl2[j].imgformat != null)
                                                JPGpath = JPGpath + DataEntryViewModel.ec.tControl2[j].imgformat[0].ToString();
                                            if (File.Exists(JPGpath))
                                            {
                                                if (ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    string strJpgFileName = RId + "-" + DataEntryViewModel.ec.tControl2[j].CardId + "-" + JPGpath.Split('\\')[JPGpath.Split('\\').Length - 1];
                                                    var fName = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strJpgFileName;
                                                    using (WebClient client = new WebClient())
                                                    {
                                                        try
                                                        {
                                                            client.DownloadFile(JPGpath, fName);
                                                        }
                                                        catch { fName = JPGpath; }
                                                    }
                                                    Designvalue = fName;
                                                    // RecId 0 here, because the new record is linked by
                                                    // UpdateCardImages once the INSERT has run.
                                                    ImageProcess.InsertImagePath(fName, DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                        int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                        0, strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1],
                                                        0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                    fileExt = strJpgFileName.Split('.')[strJpgFileName.Split('.').Length - 1];
                                                    try
                                                    {
                                                        IProcess.DefaultImageSave(fName, fileExt,
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }
                                                else
                                                {
                                                    fName = JPGpath;
                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValue();
                                                    }));
                                                    ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[j].CardId.ToString(),
                                                        int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                        0, JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                        0, 0, 1F, 0F, 0F, 1F, 0F, 0F, 0F, 0F, 0F, 0F, 0, 0, true);
                                                    fileExt = JPGpath.Split('.')[JPGpath.Split('.').Length - 1];
                                                    try
                                                    {
                                                        IProcess.DefaultImageSave(FValue.ToString(), JPGpath.Split('.')[JPGpath.Split('.').Length - 1],
                                                            int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()),
                                                            int.Parse(DataEntryViewModel.ec.tControl2[j].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                        if (ConnectionHelper.ActiveConnection == "Default")
                                            SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                        else
                                            SB.Append((index == -1) ? "''," : "'',");
                                        SB.Append((index == -1) ? "''," : "'" + EscapeText(fileExt) + "',");
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "DATE")
                                    {
                                        try
                                        {
                                            Designvalue = DateTime.Parse(dr[index].ToString()).ToString();
                                        }
                                        catch { }
                                        SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[j].Type == "LIST")
                                    {
                                        try
                                        {
                                            Designvalue = dr[index].ToString();
                                        }
                                        catch { }
                                        SB.Append((index == -1) ? "''," : ("'" + Designvalue.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                            if (!SB.ToString().Equals(""))
                            {
                                SB.Remove(SB.ToString().LastIndexOf(","), 1);
                                SB.Append(")");
                                // RId advances only for inserted rows.
                                RId++;
                            }
                        }
                        // Whichever statement this row built, UPDATE or INSERT, is executed here.
                        if (!SB.ToString().Equals(""))
                            MITANIA.FrontEnd.Model.Admin.ExcelControls.DataEntryModel.SaveDataEntry(SB.ToString());
                        // Skipped for updates, whose image rows already carry real recids from
                        // SelectRecs.
                        if (inserted)
                            UpdateCardImages(int.Parse(DataEntryViewModel.ec.SelectedView[0].ToString()));
                        SB = new StringBuilder();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Same (i + 1) * 100 / nRow progress value as the other key-based
                        // branches.
                        pvalue = ((i + 1) * 100) / nRow;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge();
                        }));

                    }
                }
                // After the chosen branch finishes, the view is left on the UI thread with
                // GoBackward(true); this runs only when the sheet had at least one used row.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ModalService.GoBackward(true);
                }));
				
            }

            // Ends the Excel instance started at the top of the method once the rows have been
            // handled.
            if (oXL != null)
                oXL.Quit();
            #endregion
        }

        #endregion
    }
}
