/*
 * Imports the rows already loaded into ExcelControls.lstActDirColsdb into the selected card_N
 * table, building and running one SQL statement per row.
 * DataEntryViewModel.ec.ActDirOverritesView[0] holds a mode label that picks one of four modes:
 * insert every row, insert only keys not yet stored, update only keys already stored, or update
 * existing keys and insert the rest. Each value is chosen by the type of the mapped field in
 * DataEntryViewModel.ec.tControl2. Photo and signature fields are also registered through
 * ImageProcess, and for the Default connection they are first copied into a Photos folder. The
 * fields lblvalue, pvalue and fName are written before their matching handler runs on the UI
 * thread, and ModalService.GoBackward(true) closes the modal when the rows are done or when there
 * are none.
 */
using MITANIA.FrontEnd.Model.Admin;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.Model;
using static MITANIA.FrontEnd.Model.Admin.ExcelControls;
using MITANIA.FrontEnd.DataAccess;
using static MITANIA.Card.FrontEnd.GlobalServices;
using System.Windows.Controls.Primitives;

namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for ImportProgress.xaml
    /// </summary>
    public partial class ImportProgress : UserControl 
    {
        /// <summary>
        /// Takes no arguments and returns nothing. All input comes from static state on
        /// ExcelControls and DataEntryViewModel.ec, plus the highest RecId read below. All output
        /// goes to DataEntryModel.SaveDataEntry, the ImageProcess calls, UpdateCardImages and the
        /// progress fields. Every statement is run through SaveDataEntry before the next row is
        /// read. Each row's SQL is therefore complete and self-contained.
        /// </summary>
        private void onImportFromActDir()
        {
            // Reads the current highest RecId of the target table. The table name is card_
            // followed by the integer value of SelectedViewAccDir[0], so a selected view of 5
            // queries card_5. That same card_ name is used by every INSERT and UPDATE below.
            DataTable recrow = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]).ToString());
            // Id starts one past the stored maximum, so a MAX of 41 gives 42. On an empty table
            // MAX yields NULL, whose string is empty. int.Parse then throws, and the empty catch
            // leaves Id at this starting value of 1.
            int Id = 1;
            try
            {
                Id = int.Parse(recrow.Rows[0][0].ToString()) + 1;
            }
            catch { }
            // One builder holds the SQL for the row being processed. Each mode replaces it with a
            // fresh builder at the end of every row, so text from one row never reaches the next
            // statement.
            StringBuilder str = new StringBuilder();
            // The row count is read once and drives the loops, the label text and the percentage.
            // Rows are later taken by position from this same DataTable.
            int recCount = ExcelControls.lstActDirColsdb.Rows.Count;
            int colCount = ExcelControls.lstActDirColsdb.Columns.Count;
            // With no rows nothing is imported: the modal is closed on the UI thread at once, and
            // the block below is skipped. Either way GoBackward is reached a single time on a
            // normal run.
            if (recCount < 1)
                Application.Current.Dispatcher.Invoke(new Action(() => { ModalService.GoBackward(true); }));
            if (recCount > 0)
            {
                // A single ImageProcess instance serves the DefaultImageSave calls for every row,
                // while InsertImagePath is called statically on the class.
                ImageProcess image = new ImageProcess();
                // cardId is reused by every column-list loop below and only holds the id of the
                // field being named at the moment.
                string cardId;
                // The mode is the exact text of the first entry of ActDirOverritesView. Text
                // matching none of the four labels processes no rows, but the method still reaches
                // the closing GoBackward call.
                if (DataEntryViewModel.ec.ActDirOverritesView[0].ToString().Equals("Import All Records As New Records"))
                {
                    // j counts AUTO NUMBER values written during this run, across all rows. Only
                    // the very first value uses AutoValue as it stands. Every later one, including
                    // a second AUTO NUMBER field in the same row, is first advanced by its step.
                    int j = 0;
                    // Every row becomes one INSERT with no lookup of existing keys, so a key
                    // already stored in the table is added again as a new record.
                    for (int i = 0; i < recCount; i++)
                    {
                        // Rows are read by position, matching the i used for the label and
                        // progress text.
                        DataRow row = ExcelControls.lstActDirColsdb.Rows[i];
                        // lblvalue has to be set before the handler runs, because ChangeLabelValue
                        // takes no arguments. For the third of 10 rows it reads Importing Record 3
                        // of 10.
                        lblvalue = "Importing Record " + (i + 1).ToString() + " of " + recCount.ToString();
                        delChangelbl chnglbl = new delChangelbl(ChangeLabelValue);
                        // Dispatcher.Invoke runs the label update on the UI thread and waits for
                        // it, so the label shows this row before its SQL is built.
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnglbl(); }));
                        // The column list opens with the two audit columns. The VALUES clause
                        // writes its date and user first, so both lists must keep this order.
                        str.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]).ToString() + "(AddedDate, AddedBy,");
                        // RecId is supplied explicitly only for an Oracle connection, with its
                        // value taken from Id. For other connections RecId appears in neither
                        // list.
                        if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                            str.Append("RecId,");
                        // The column list follows tControl2 in order, and the value loop below
                        // walks the same list. Each PHOTO or SIGNATURE entry adds a second column,
                        // Field_ImgType_ plus its id, which the value loop matches with a second
                        // value.
                        foreach (ExcelColumnValue1 e in DataEntryViewModel.ec.tControl2)
                        {
                            if (e != null)
                            {
                                cardId = e.CardId;
                                // Columns are named Field_ followed by the field's CardId, so
                                // CardId 7 becomes Field_7.
                                str.Append("Field_" + cardId.ToString() + ",");
                                if (e.Type == "PHOTO" || e.Type == "SIGNATURE")
                                    str.Append("Field_ImgType_" + cardId.ToString() + ",");
                            }
                        }
                        // Drops the trailing comma left by the loop. With fields 3 and 7 the list
                        // ends in Field_3,Field_7 rather than Field_3,Field_7 followed by a comma.
                        str.Remove(str.ToString().LastIndexOf(","), 1);
                        // AddedDate is the local time formatted as yyyy-MM-dd HH:mm:ss. AddedBy is
                        // Project.CurrentUser. Both are written as quoted literals ahead of the
                        // field values.
                        str.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + Project.CurrentUser + "', ");
                        // The Oracle RecId value sits right after the audit values, mirroring its
                        // place in the column list.
                        if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                            str.Append(Id.ToString() + ",");
                        // Emits values in the same order as the column list: one per field, or two
                        // for image fields. Only the types AUTO NUMBER, TEXT, PHOTO, SIGNATURE,
                        // DATE and LIST append anything here.
                        for (int k = 0; k < DataEntryViewModel.ec.tControl2.Count; k++)
                        {
                            // AUTO NUMBER fields take nothing from the row. Their value is the
                            // AutoValue kept on the tControl2 entry itself.
                            if (DataEntryViewModel.ec.tControl2[k].Type == "AUTO NUMBER")
                            {
                                DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                int step = 1;
                                // An empty Step property leaves the step at 1. Any other text goes
                                // through Convert.ToInt32, which sits outside the try below.
                                if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                    step = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                try
                                {
                                    // The increment is stored back on the entry, so it carries
                                    // into the next row. With AutoValue 100 and Step 5, the first
                                    // row gets 100, then 105, then 110.
                                    if (j != 0)
                                        DataEntryViewModel.ec.tControl2[k].AutoValue += step;
                                    str.Append("'" + DataEntryViewModel.ec.tControl2[k].AutoValue.ToString() + "',");
                                    // j grows only after a value was actually appended, so a
                                    // failure before that keeps the next value from being stepped.
                                    j++;
                                }
                                catch { }
                            }
                            else
                            {
                                // GetIndexActDir gives the position of this field's source column
                                // in the row, or -1 when no column is mapped. With -1, every
                                // branch below writes an empty literal for the field.
                                int index = DataEntryViewModel.ec.GetIndexActDir(DataEntryViewModel.ec.tControl2[k]);
                                DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                // CharacterCasing is read for every non-auto field, but only the
                                // TEXT branch uses it.
                                string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                string strval = "";
                                // TEXT values are copied as-is, upper-cased or lower-cased
                                // according to CharacterCasing. Any other setting, including an
                                // empty one, leaves strval empty, so '' is written even for a
                                // mapped column.
                                if (DataEntryViewModel.ec.tControl2[k].Type == "TEXT")
                                {
                                    if (index != -1)
                                    {
                                        if (casing == "Normal" && index >= 0)
                                            strval = row[index].ToString();
                                        if (casing == "Upper" && index >= 0)
                                            strval = row[index].ToString().ToUpper();
                                        if (casing == "Lower" && index >= 0)
                                            strval = row[index].ToString().ToLower();
                                    }
                                    // Single quotes are doubled before the value is wrapped in
                                    // quotes, so the text it's is written as 'it''s'.
                                    str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                }
                                else if (DataEntryViewModel.ec.tControl2[k].Type == "PHOTO" || DataEntryViewModel.ec.tControl2[k].Type == "SIGNATURE")
                                {
                                    // imageFolder stays empty unless the field has a FolderString.
                                    // Without one, the row value itself is used as the file path.
                                    string imageFolder = "";
                                    string imgType = "";
                                    if (index != -1)
                                    {
                                        if (!DataEntryViewModel.ec.tControl2[k].FolderString.Equals(""))
                                        {
                                            imageFolder = imageFolder + DataEntryViewModel.ec.tControl2[k].FolderString;
                                            // A backslash is added when missing, so a folder
                                            // D:\img and a row value a.jpg join as D:\img\a.jpg.
                                            if (!imageFolder.EndsWith(@"\"))
                                                imageFolder = imageFolder + @"\";
                                        }
                                        string sourcePath = imageFolder + row[index].ToString();
                                        // When imgformat is set, its first element is appended to
                                        // the path. A row value a and a first element .jpg give
                                        // a.jpg.
                                        if (DataEntryViewModel.ec.tControl2[k].imgformat != null)
                                            sourcePath = sourcePath + DataEntryViewModel.ec.tControl2[k].imgformat[0].ToString();
                                        // A missing file skips all image handling and leaves
                                        // strval and imgType empty, so both columns get empty
                                        // literals.
                                        if (File.Exists(sourcePath))
                                        {
                                            // For the Default connection the image is copied into
                                            // a Photos folder under the application base
                                            // directory, and that path goes into the field. For
                                            // any other connection the file goes through
                                            // GetFValue, and the field itself gets an empty
                                            // literal.
                                            if (ConnectionHelper.ActiveConnection == "Default")
                                            {
                                                // The copy is named Id, then CardId, then the
                                                // original file name, joined by hyphens. Id 42,
                                                // CardId 7 and source D:\img\a.jpg give 42-7-a.jpg.
                                                // Only backslashes are treated as path separators
                                                // here.
                                                string newphotoname = Id.ToString() + "-" + DataEntryViewModel.ec.tControl2[k].CardId + "-" + sourcePath.Split('\\')[sourcePath.Split('\\').Length - 1];
                                                string finalphotoname = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + newphotoname;
                                                // WebClient.DownloadFile writes the source to the
                                                // new path under Photos. The client is disposed
                                                // right after the single copy.
                                                using (WebClient wc = new WebClient())
                                                {
                                                    try
                                                    {
                                                        // If the copy throws, the catch points the stored
                                                        // path back at the original source file, and the
                                                        // import continues with that path.
                                                        wc.DownloadFile(sourcePath, finalphotoname);
                                                    }
                                                    catch { finalphotoname = sourcePath; }
                                                }
                                                // strval becomes whichever path survived, either the
                                                // copy or the source. It is written into the field
                                                // column further down.
                                                strval = finalphotoname;
                                                // Registers the stored path for this field and view,
                                                // using a record id of 0 and the extension after the
                                                // last dot of the new name. The remaining numeric
                                                // and boolean arguments are the same in every call
                                                // of this method.
                                                ImageProcess.InsertImagePath(finalphotoname, DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                     int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), 0, newphotoname.Split('.')[newphotoname.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                // imgType is the text after the last dot, so
                                                // 42-7-a.jpg gives jpg. It is written to the
                                                // Field_ImgType_ column later.
                                                imgType = newphotoname.Split('.')[newphotoname.Split('.').Length - 1];
                                                try
                                                {
                                                    // Any exception from DefaultImageSave is swallowed,
                                                    // and the row is still written with the path and
                                                    // type worked out above.
                                                    image.DefaultImageSave(finalphotoname, imgType
                                                        , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString())
                                                        , int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), 0, true);
                                                }
                                                catch { }
                                            }
                                            else
                                            {
                                                // fName has to be set before GetFValue runs, because
                                                // GetFValue takes no arguments. FValue is read only
                                                // after Invoke has returned.
                                                fName = sourcePath;
                                                Application.Current.Dispatcher.Invoke(new Action(() => { GetFValue(); }));
                                                // Here FValue is registered in place of a copied
                                                // path, and the extension comes from the source path
                                                // rather than a new name.
                                                ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                     int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), 0, sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                try
                                                {
                                                    image.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1]
                                                       , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), 0, true);
                                                }
                                                catch { }
                                            }                                           
                                        }
                                    }
                                    // The field column gets the stored path only for the Default
                                    // connection. Other connections write '' there and keep the
                                    // image only through the two ImageProcess calls.
                                    if (ConnectionHelper.ActiveConnection == "Default")
                                        str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                    else
                                        str.Append(((index == -1) ? "''," : "'',"));

                                    // The type column gets the extension, or '' when the file was
                                    // missing or no column is mapped.
                                    str.Append(((index == -1) ? "''," : "'" + imgType.Replace("'", "''") + "',"));                                       
                                }
                                else if (DataEntryViewModel.ec.tControl2[k].Type == "DATE")
                                {
                                    // If index is -1, row[index] throws and is caught, just as an
                                    // unparseable date is. Either way strval stays empty and '' is
                                    // written. A parsed date is rewritten with DateTime.ToString
                                    // in the current culture.
                                    try
                                    {
                                        strval = DateTime.Parse(row[index].ToString()).ToString();
                                    }
                                    catch { }
                                    str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                }
                                else if (DataEntryViewModel.ec.tControl2[k].Type == "LIST")
                                {
                                    // LIST values are copied unchanged, with no casing applied. A
                                    // -1 index throws here and is caught, just as in the DATE
                                    // case.
                                    try
                                    {
                                        strval = row[index].ToString();
                                    }
                                    catch { }
                                    str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                }
                            }
                        }
                        // Removes the comma after the last value before the VALUES list is closed.
                        str.Remove(str.ToString().LastIndexOf(","), 1);
                        str.Append(")");
                        // Each row's INSERT is run on its own before the next row is read.
                        DataEntryModel.SaveDataEntry(str.ToString());
                        // UpdateCardImages is called with the view number after every insert in
                        // this mode.
                        UpdateCardImages(int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()));
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // This mode computes progress from i, not i + 1. With 4 rows the bar shows
                        // 0, 25, 50 and 75 during the loop, and integer division drops any
                        // remainder.
                        pvalue = (i * 100) / recCount;
                        // pvalue is set before the handler runs because ChangePValue reads it,
                        // like lblvalue above.
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnge(); }));
                        // A fresh builder is made so the next row starts from empty text.
                        str = new StringBuilder();
                        // Id advances once per inserted row, so each row gets its own Oracle RecId
                        // and its own photo name prefix.
                        Id++;
                    }
                }
                else if (DataEntryViewModel.ec.ActDirOverritesView[0].ToString().Equals("Import New Records Only"))
                {
                    // j works as in the insert-all mode. Rows that are skipped write no auto
                    // number and leave AutoValue unchanged.
                    int j = 0;
                    for (int i = 0; i < recCount; i++)
                    {
                        DataRow row = ExcelControls.lstActDirColsdb.Rows[i];
                        lblvalue = "Importing Record " + (i + 1).ToString() + " of " + recCount.ToString();
                        delChangelbl chnglbl = new delChangelbl(ChangeLabelValue);
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnglbl(); }));
                        // The key column name is the text after the last > in ActDirFieldsView[0],
                        // so Users>mail gives mail. Text with no > is used whole, because
                        // LastIndexOf returns -1 and the substring starts at 0. The row's value in
                        // that column is the key looked up below.
                        string colValue = row[DataEntryViewModel.ec.ActDirFieldsView[0].ToString().Substring(DataEntryViewModel.ec.ActDirFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // ActDirFieldsView[1] is the CardId of the stored field compared with that
                        // key. The INSERT is built only when Cards.IsExistsCardId returns false.
                        if (!Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]), int.Parse(DataEntryViewModel.ec.ActDirFieldsView[1].ToString()), colValue))
                        {//if record id not exist, insert new rec, else NOP
                            // The INSERT is built exactly as in the insert-all mode, sharing Id
                            // and j.
                            str.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]).ToString() + "(AddedDate, AddedBy,");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                str.Append("RecId,");
                            foreach (ExcelColumnValue1 e in DataEntryViewModel.ec.tControl2)
                            {
                                if (e != null)
                                {
                                    cardId = e.CardId;
                                    str.Append("Field_" + cardId.ToString() + ",");
                                    if (e.Type == "PHOTO" || e.Type == "SIGNATURE")
                                        str.Append("Field_ImgType_" + cardId.ToString() + ",");
                                }
                            }
                            str.Remove(str.ToString().LastIndexOf(","), 1);
                            str.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + Project.CurrentUser + "', ");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                str.Append(Id.ToString() + ",");
                            for (int k = 0; k < DataEntryViewModel.ec.tControl2.Count; k++)
                            {
                                if (DataEntryViewModel.ec.tControl2[k].Type == "AUTO NUMBER")
                                {
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                    int step = 1;
                                    if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (j != 0)
                                            DataEntryViewModel.ec.tControl2[k].AutoValue += step;
                                        str.Append("'" + DataEntryViewModel.ec.tControl2[k].AutoValue.ToString() + "',");
                                        j++;
                                    }
                                    catch { }
                                }
                                else
                                {
                                    // The column index is looked up per field for each row, so
                                    // unmapped fields keep writing empty literals in every row.
                                    int index = DataEntryViewModel.ec.GetIndexActDir(DataEntryViewModel.ec.tControl2[k]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                    string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string strval = "";
                                    if (DataEntryViewModel.ec.tControl2[k].Type == "TEXT")
                                    {
                                        if (index != -1)
                                        {
                                            if (casing == "Normal" && index >= 0)
                                                strval = row[index].ToString();
                                            if (casing == "Upper" && index >= 0)
                                                strval = row[index].ToString().ToUpper();
                                            if (casing == "Lower" && index >= 0)
                                                strval = row[index].ToString().ToLower();
                                        }
                                        str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[k].Type == "PHOTO" || DataEntryViewModel.ec.tControl2[k].Type == "SIGNATURE")
                                    {
                                        string imageFolder = "";
                                        string imgType = "";
                                        if (index != -1)
                                        {
                                            if (!DataEntryViewModel.ec.tControl2[k].FolderString.Equals(""))
                                            {
                                                imageFolder = imageFolder + DataEntryViewModel.ec.tControl2[k].FolderString;
                                                if (!imageFolder.EndsWith(@"\"))
                                                    imageFolder = imageFolder + @"\";
                                            }
                                            string sourcePath = imageFolder + row[index].ToString();
                                            if (DataEntryViewModel.ec.tControl2[k].imgformat != null)
                                                sourcePath = sourcePath + DataEntryViewModel.ec.tControl2[k].imgformat[0].ToString();
                                            // As before, a path that does not exist leaves both
                                            // image columns empty without raising an error.
                                            if (File.Exists(sourcePath))
                                            {
                                                if (ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    // The photo name prefix uses Id, which in this mode
                                                    // advances only after a row is inserted.
                                                    string newphotoname = Id.ToString() + "-" + DataEntryViewModel.ec.tControl2[k].CardId + "-" + sourcePath.Split('\\')[sourcePath.Split('\\').Length - 1];
                                                    string finalphotoname = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + newphotoname;
                                                    using (WebClient wc = new WebClient())
                                                    {
                                                        try
                                                        {
                                                            wc.DownloadFile(sourcePath, finalphotoname);
                                                        }
                                                        catch { finalphotoname = sourcePath; }
                                                    }
                                                    strval = finalphotoname;
                                                    ImageProcess.InsertImagePath(finalphotoname, DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                         int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), 0, newphotoname.Split('.')[newphotoname.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = newphotoname.Split('.')[newphotoname.Split('.').Length - 1];
                                                    try
                                                    {
                                                        image.DefaultImageSave(finalphotoname, imgType
                                                            , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString())
                                                            , int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }
                                                else
                                                {
                                                    fName = sourcePath;
                                                    // GetFValue runs on the UI thread and blocks this
                                                    // loop until it finishes, so FValue belongs to this
                                                    // file.
                                                    Application.Current.Dispatcher.Invoke(new Action(() => { GetFValue(); }));
                                                    ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                         int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), 0, sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                    try
                                                    {
                                                        image.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1]
                                                           , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                        if (ConnectionHelper.ActiveConnection == "Default")
                                            str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        else
                                            str.Append(((index == -1) ? "''," : "'',"));

                                        str.Append(((index == -1) ? "''," : "'" + imgType.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[k].Type == "DATE")
                                    {
                                        try
                                        {
                                            strval = DateTime.Parse(row[index].ToString()).ToString();
                                        }
                                        catch { }
                                        str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[k].Type == "LIST")
                                    {
                                        try
                                        {
                                            strval = row[index].ToString();
                                        }
                                        catch { }
                                        str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                        }
                        // When the key already exists, the builder is still empty here, so nothing
                        // is closed, run or counted, and Id stays the same for the next row.
                        if (!str.ToString().Equals(""))
                        {
                            str.Remove(str.ToString().LastIndexOf(","), 1);
                            str.Append(")");
                            // Id advances only when an INSERT was actually built.
                            Id++;
                        }
                        // The empty check keeps SaveDataEntry from being called for rows that were
                        // skipped.
                        if (!str.ToString().Equals(""))
                            DataEntryModel.SaveDataEntry(str.ToString());
                        // UpdateCardImages runs for every row in this mode, including the skipped
                        // ones.
                        UpdateCardImages(int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()));
                        str = new StringBuilder();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Progress counts the finished row. With 8 rows, after the third it is (3
                        // * 100) / 8 = 37 by integer division, and after the last it is 100.
                        pvalue = ((i + 1) * 100) / recCount;
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnge(); }));
                    }
                }
                else if (DataEntryViewModel.ec.ActDirOverritesView[0].ToString().Equals("Update Existing Records Only"))
                {
                    // This mode only ever updates. It writes no AUTO NUMBER values, and it leaves
                    // Id unchanged.
                    for (int i = 0; i < recCount; i++)
                    {
                        DataRow row = ExcelControls.lstActDirColsdb.Rows[i];
                        lblvalue = "Importing Record " + (i + 1).ToString() + " of " + recCount.ToString();
                        delChangelbl chnglbl = new delChangelbl(ChangeLabelValue);
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnglbl(); }));
                        // The key column and key value are found exactly as in the insert-new-only
                        // mode.
                        string colValue = row[DataEntryViewModel.ec.ActDirFieldsView[0].ToString().Substring(DataEntryViewModel.ec.ActDirFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // Only a key that already exists produces an UPDATE. Other rows leave the
                        // builder empty and are skipped.
                        if (Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]), int.Parse(DataEntryViewModel.ec.ActDirFieldsView[1].ToString()), colValue))
                        {
                            // The SET list is added field by field, each ending in a comma that is
                            // trimmed before the audit columns.
                            str.Append("UPDATE card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]).ToString() + " SET ");
                                for (int k = 0; k < DataEntryViewModel.ec.tControl2.Count; k++)
                                {
                                    // The key field itself and any AUTO NUMBER field are left out
                                    // of the SET list. The key used in the WHERE clause and the
                                    // stored numbers therefore keep their values.
                                    if (DataEntryViewModel.ec.ActDirFieldsView[1].ToString() != DataEntryViewModel.ec.tControl2[k].CardId 
                                        && DataEntryViewModel.ec.tControl2[k].Type != "AUTO NUMBER")
                                    {
                                        // The index lookup and the casing rules match those of the
                                        // insert modes, so a field is read the same way whether it
                                        // is inserted or updated.
                                        int index = DataEntryViewModel.ec.GetIndexActDir(DataEntryViewModel.ec.tControl2[k]);
                                        DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                        string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                        string strval = "";
                                        if (DataEntryViewModel.ec.tControl2[k].Type == "TEXT")
                                        {
                                            if (index != -1)
                                            {
                                                if (casing == "Normal" && index >= 0)
                                                    strval = row[index].ToString();
                                                if (casing == "Upper" && index >= 0)
                                                    strval = row[index].ToString().ToUpper();
                                                if (casing == "Lower" && index >= 0)
                                                    strval = row[index].ToString().ToLower();
                                            }
                                            // Each assignment looks like Field_7 = 'value'
                                            // followed by a comma. Unmapped fields are set to an
                                            // empty literal, which replaces whatever was stored
                                            // before.
                                            str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        }
                                        else if (DataEntryViewModel.ec.tControl2[k].Type == "PHOTO" || DataEntryViewModel.ec.tControl2[k].Type == "SIGNATURE")
                                        {
                                            string imageFolder = "";
                                            string imgType = "";
                                            if (index != -1)
                                            {
                                                if (!DataEntryViewModel.ec.tControl2[k].FolderString.Equals(""))
                                                {
                                                    imageFolder = imageFolder + DataEntryViewModel.ec.tControl2[k].FolderString;
                                                    if (!imageFolder.EndsWith(@"\"))
                                                        imageFolder = imageFolder + @"\";
                                                }
                                                string sourcePath = imageFolder + row[index].ToString();
                                                if (DataEntryViewModel.ec.tControl2[k].imgformat != null)
                                                    sourcePath = sourcePath + DataEntryViewModel.ec.tControl2[k].imgformat[0].ToString();
                                                if (File.Exists(sourcePath))
                                                {
                                                    if (ConnectionHelper.ActiveConnection == "Default")
                                                    {
                                                        // The copied photo name still uses the current Id,
                                                        // which this mode never changes.
                                                        string newphotoname = Id.ToString() + "-" + DataEntryViewModel.ec.tControl2[k].CardId + "-" + sourcePath.Split('\\')[sourcePath.Split('\\').Length - 1];
                                                        string finalphotoname = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + newphotoname;
                                                        using (WebClient wc = new WebClient())
                                                        {
                                                            try
                                                            {
                                                                wc.DownloadFile(sourcePath, finalphotoname);
                                                            }
                                                            catch { finalphotoname = sourcePath; }
                                                        }
                                                        strval = finalphotoname;
                                                        // Cards.SelectRecs returns every record matching the
                                                        // key. The image is registered and saved once for
                                                        // each matching recid, because the UPDATE below also
                                                        // changes all of them.
                                                        foreach (DataRow photoRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]), int.Parse(DataEntryViewModel.ec.ActDirFieldsView[1].ToString()), colValue).Rows)
                                                        {
                                                            // For updates the record id passed is the matching
                                                            // row's recid, whereas inserts pass 0.
                                                            ImageProcess.InsertImagePath(finalphotoname, DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                                 int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(photoRow["recid"].ToString()), newphotoname.Split('.')[newphotoname.Split('.').Length - 1],
                                                                 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = newphotoname.Split('.')[newphotoname.Split('.').Length - 1];
                                                            image.DefaultImageSave(finalphotoname, imgType
                                                                , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString())
                                                                , int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), int.Parse(photoRow["recid"].ToString()), true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Non-Default connections go through fName and
                                                        // GetFValue as in the insert modes. FValue is
                                                        // fetched once and then registered against each
                                                        // matching recid.
                                                        fName = sourcePath;
                                                        Application.Current.Dispatcher.Invoke(new Action(() => { GetFValue(); }));
                                                        foreach (DataRow photoRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]), int.Parse(DataEntryViewModel.ec.ActDirFieldsView[1].ToString()), colValue).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                                   int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(photoRow["recid"].ToString()), sourcePath.Split('.')[sourcePath.Split('.').Length - 1],
                                                                    0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                            image.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1]
                                                                , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), int.Parse(photoRow["recid"].ToString()), true);
                                                        }

                                                    }
                                                }
                                            }
                                            // As with inserts, the field keeps the path only for
                                            // the Default connection.
                                            if (ConnectionHelper.ActiveConnection == "Default")
                                                str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                            else
                                                str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'',"));

                                            // The image type column is set next to the field. A
                                            // missing file writes '' to both.
                                            str.Append("Field_ImgType_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + imgType.Replace("'", "''") + "',"));
                                        }
                                        else if (DataEntryViewModel.ec.tControl2[k].Type == "DATE")
                                        {
                                            try
                                            {
                                                strval = DateTime.Parse(row[index].ToString()).ToString();
                                            }
                                            catch { }
                                            str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        }
                                        else if (DataEntryViewModel.ec.tControl2[k].Type == "LIST")
                                        {
                                            try
                                            {
                                                strval = row[index].ToString();
                                            }
                                            catch { }
                                            str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        }

                                    }
                                }
                                // Once UPDATE and SET have been added the builder is not empty, so
                                // every existing key gets the audit tail and the WHERE clause.
                                if (!str.ToString().Equals(""))
                                {
                                    // Trims the comma after the last assignment before the audit
                                    // columns are added.
                                    str.Remove(str.ToString().LastIndexOf(","), 1);
                                    // ModifiedDate and ModifiedBy use the same format and user as
                                    // AddedDate and AddedBy in the inserts.
                                    str.Append(",ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',ModifiedBy='" + Project.CurrentUser + "' ");

                                    // The WHERE clause compares the key field with the row's key
                                    // value, with quotes doubled, so every record holding that
                                    // value is updated. A key a'b is written as 'a''b'.
                                    str.Append(" WHERE Field_" + DataEntryViewModel.ec.ActDirFieldsView[1].ToString() + "='" + colValue.Replace("'", "''") + "'");
                                }
                            }
                        // Rows whose key was not found leave the builder empty, and nothing is run
                        // for them.
                        if (!str.ToString().Equals(""))
                            DataEntryModel.SaveDataEntry(str.ToString());
                        // The builder is reset before the progress update, so the next row starts
                        // clean whichever branch ran.
                        str = new StringBuilder();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Progress uses i + 1 here, so the bar reaches 100 after the last row.
                        pvalue = ((i + 1) * 100) / recCount;
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnge(); }));
                    }
                }
                else if (DataEntryViewModel.ec.ActDirOverritesView[0].ToString().Equals("Import New Records And Update Existing Records"))
                {
                    // This j only comes into play in the insert branch of this mode, since updates
                    // leave AUTO NUMBER fields alone.
                    int j = 0;
                    for (int i = 0; i < recCount; i++)
                    {
                        DataRow row = ExcelControls.lstActDirColsdb.Rows[i];
                        lblvalue = "Importing Record " + (i + 1).ToString() + " of " + recCount.ToString();
                        delChangelbl chnglbl = new delChangelbl(ChangeLabelValue);
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnglbl(); }));
                        // inserted records whether this row took the insert branch, so
                        // UpdateCardImages runs only after an INSERT.
                        bool inserted = false;
                        // The key column and key value come from ActDirFieldsView exactly as in
                        // the other key-based modes.
                        string colValue = row[DataEntryViewModel.ec.ActDirFieldsView[0].ToString().Substring(DataEntryViewModel.ec.ActDirFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // For an existing key the UPDATE is built exactly as in the update-only
                        // mode. Any other key falls through to the INSERT branch.
                        if (Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]), int.Parse(DataEntryViewModel.ec.ActDirFieldsView[1].ToString()), colValue))
                        {//if record exist update records
                                str.Append("UPDATE card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]).ToString() + " SET ");
                                for (int k = 0; k < DataEntryViewModel.ec.tControl2.Count; k++)
                                {
                                    if (DataEntryViewModel.ec.ActDirFieldsView[1].ToString() != DataEntryViewModel.ec.tControl2[k].CardId
                                        && DataEntryViewModel.ec.tControl2[k].Type != "AUTO NUMBER")
                                    {
                                        int index = DataEntryViewModel.ec.GetIndexActDir(DataEntryViewModel.ec.tControl2[k]);
                                        DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                        string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                        string strval = "";
                                        if (DataEntryViewModel.ec.tControl2[k].Type == "TEXT")
                                        {
                                            if (index != -1)
                                            {
                                                if (casing == "Normal" && index >= 0)
                                                    strval = row[index].ToString();
                                                if (casing == "Upper" && index >= 0)
                                                    strval = row[index].ToString().ToUpper();
                                                if (casing == "Lower" && index >= 0)
                                                    strval = row[index].ToString().ToLower();
                                            }
                                            str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        }
                                        else if (DataEntryViewModel.ec.tControl2[k].Type == "PHOTO" || DataEntryViewModel.ec.tControl2[k].Type == "SIGNATURE")
                                        {
                                            string imageFolder = "";
                                            string imgType = "";
                                            if (index != -1)
                                            {
                                                if (!DataEntryViewModel.ec.tControl2[k].FolderString.Equals(""))
                                                {
                                                    imageFolder = imageFolder + DataEntryViewModel.ec.tControl2[k].FolderString;
                                                    if (!imageFolder.EndsWith(@"\"))
                                                        imageFolder = imageFolder + @"\";
                                                }
                                                string sourcePath = imageFolder + row[index].ToString();
                                                if (DataEntryViewModel.ec.tControl2[k].imgformat != null)
                                                    sourcePath = sourcePath + DataEntryViewModel.ec.tControl2[k].imgformat[0].ToString();
                                                if (File.Exists(sourcePath))
                                                {
                                                    if (ConnectionHelper.ActiveConnection == "Default")
                                                    {

                                                        // In this branch Id has not moved since the last
                                                        // insert, so the prefix matches the Id the next
                                                        // inserted row will use.
                                                        string newphotoname = Id.ToString() + "-" + DataEntryViewModel.ec.tControl2[k].CardId + "-" + sourcePath.Split('\\')[sourcePath.Split('\\').Length - 1];
                                                        string finalphotoname = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + newphotoname;
                                                        using (WebClient wc = new WebClient())
                                                        {
                                                            try
                                                            {
                                                                wc.DownloadFile(sourcePath, finalphotoname);
                                                            }
                                                            catch { finalphotoname = sourcePath; }
                                                        }
                                                        strval = finalphotoname;
                                                        // As in the update-only mode, the image is attached
                                                        // to each matching recid. DefaultImageSave failures
                                                        // are caught per recid, and the loop moves on to the
                                                        // next one.
                                                        foreach (DataRow photoRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]), int.Parse(DataEntryViewModel.ec.ActDirFieldsView[1].ToString()), colValue).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(finalphotoname, DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                                 int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(photoRow["recid"].ToString()), newphotoname.Split('.')[newphotoname.Split('.').Length - 1],
                                                                 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = newphotoname.Split('.')[newphotoname.Split('.').Length - 1];
                                                            try
                                                            {
                                                                image.DefaultImageSave(finalphotoname, imgType, int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), int.Parse(photoRow["recid"].ToString()), true);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        fName = sourcePath;
                                                        Application.Current.Dispatcher.Invoke(new Action(() => { GetFValue(); }));
                                                        foreach (DataRow photoRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]), int.Parse(DataEntryViewModel.ec.ActDirFieldsView[1].ToString()), colValue).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                                   int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(photoRow["recid"].ToString()), sourcePath.Split('.')[sourcePath.Split('.').Length - 1],
                                                                    0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                            try
                                                            {
                                                                image.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1]
                                                                    , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), int.Parse(photoRow["recid"].ToString()), true);
                                                            }
                                                            catch { }
                                                        }

                                                    }
                                                }
                                            }
                                            if (ConnectionHelper.ActiveConnection == "Default")
                                                str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                            else
                                                str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'',"));

                                            str.Append("Field_ImgType_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + imgType.Replace("'", "''") + "',"));
                                        }
                                        else if (DataEntryViewModel.ec.tControl2[k].Type == "DATE")
                                        {
                                            try
                                            {
                                                strval = DateTime.Parse(row[index].ToString()).ToString();
                                            }
                                            catch { }
                                            str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        }
                                        else if (DataEntryViewModel.ec.tControl2[k].Type == "LIST")
                                        {
                                            try
                                            {
                                                strval = row[index].ToString();
                                            }
                                            catch { }
                                            str.Append("Field_" + DataEntryViewModel.ec.tControl2[k].CardId + " = " + ((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        }

                                    }
                                }

                                // Closes the UPDATE with the audit columns and the WHERE clause on
                                // the key.
                                if (!str.ToString().Equals(""))
                                {
                                    str.Remove(str.ToString().LastIndexOf(","), 1);
                                    str.Append(",ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',ModifiedBy='" + Project.CurrentUser + "' ");

                                    str.Append(" WHERE Field_" + DataEntryViewModel.ec.ActDirFieldsView[1].ToString() + "='" + colValue.Replace("'", "''") + "'");
                                }
                            }
                        else//insert records
                        {
                            // Set before the INSERT is built, so the image step after saving runs
                            // for this row.
                            inserted = true;
                            // The INSERT is built exactly as in the insert-all mode, sharing Id
                            // and j with earlier inserts of this run.
                            str.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewAccDir[0]).ToString() + "(AddedDate, AddedBy,");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                str.Append("RecId,");
                            foreach (ExcelColumnValue1 e in DataEntryViewModel.ec.tControl2)
                            {
                                if (e != null)
                                {
                                    cardId = e.CardId;
                                    str.Append("Field_" + cardId.ToString() + ",");
                                    if (e.Type == "PHOTO" || e.Type == "SIGNATURE")
                                        str.Append("Field_ImgType_" + cardId.ToString() + ",");
                                }
                            }
                            str.Remove(str.ToString().LastIndexOf(","), 1);
                            str.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + Project.CurrentUser + "', ");
                            if (ConnectionHelper.ActiveConnection.Equals("Oracle"))
                                str.Append(Id.ToString() + ",");
                            for (int k = 0; k < DataEntryViewModel.ec.tControl2.Count; k++)
                            {
                                if (DataEntryViewModel.ec.tControl2[k].Type == "AUTO NUMBER")
                                {
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                    int step = 1;
                                    if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        // AutoValue advances only on inserts, so updated rows use
                                        // up no numbers. With step 1 and AutoValue 10, inserts on
                                        // the first and third rows get 10 and 11.
                                        if (j != 0)
                                            DataEntryViewModel.ec.tControl2[k].AutoValue += step;
                                        str.Append("'" + DataEntryViewModel.ec.tControl2[k].AutoValue.ToString() + "',");
                                        j++;
                                    }
                                    catch { }
                                }
                                else
                                {
                                    int index = DataEntryViewModel.ec.GetIndexActDir(DataEntryViewModel.ec.tControl2[k]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.tControl2[k].CardId);
                                    string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string strval = "";
                                    if (DataEntryViewModel.ec.tControl2[k].Type == "TEXT")
                                    {
                                        if (index != -1)
                                        {
                                            if (casing == "Normal" && index >= 0)
                                                strval = row[index].ToString();
                                            if (casing == "Upper" && index >= 0)
                                                strval = row[index].ToString().ToUpper();
                                            if (casing == "Lower" && index >= 0)
                                                strval = row[index].ToString().ToLower();
                                        }
                                        str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[k].Type == "PHOTO" || DataEntryViewModel.ec.tControl2[k].Type == "SIGNATURE")
                                    {
                                        string imageFolder = "";
                                        string imgType = "";
                                        if (index != -1)
                                        {
                                            if (!DataEntryViewModel.ec.tControl2[k].FolderString.Equals(""))
                                            {
                                                imageFolder = imageFolder + DataEntryViewModel.ec.tControl2[k].FolderString;
                                                if (!imageFolder.EndsWith(@"\"))
                                                    imageFolder = imageFolder + @"\";
                                            }
                                            string sourcePath = imageFolder + row[index].ToString();
                                            if (DataEntryViewModel.ec.tControl2[k].imgformat != null)
                                                sourcePath = sourcePath + DataEntryViewModel.ec.tControl2[k].imgformat[0].ToString();
                                            if (File.Exists(sourcePath))
                                            {
                                                if (ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    // The photo name prefix uses Id, which in this mode
                                                    // counts only inserted rows.
                                                    string newphotoname = Id.ToString() + "-" + DataEntryViewModel.ec.tControl2[k].CardId + "-" + sourcePath.Split('\\')[sourcePath.Split('\\').Length - 1];
                                                    string finalphotoname = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + newphotoname;
                                                    using (WebClient wc = new WebClient())
                                                    {
                                                        try
                                                        {
                                                            wc.DownloadFile(sourcePath, finalphotoname);
                                                        }
                                                        catch { finalphotoname = sourcePath; }
                                                    }
                                                    strval = finalphotoname;
                                                    // Inserts register the image with record id 0, while
                                                    // updates pass each existing recid.
                                                    ImageProcess.InsertImagePath(finalphotoname, DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                         int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), 0, newphotoname.Split('.')[newphotoname.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = newphotoname.Split('.')[newphotoname.Split('.').Length - 1];
                                                    try
                                                    {
                                                        image.DefaultImageSave(finalphotoname, imgType
                                                            , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString())
                                                            , int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }
                                                else
                                                {
                                                    fName = sourcePath;
                                                    Application.Current.Dispatcher.Invoke(new Action(() => { GetFValue(); }));
                                                    ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.tControl2[k].CardId.ToString(),
                                                         int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), 0, sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                    try
                                                    {
                                                        image.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1]
                                                           , int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()), int.Parse(DataEntryViewModel.ec.tControl2[k].CardId), 0, true);
                                                    }
                                                    catch { }
                                                }                                                   
                                            }
                                        }
                                        if (ConnectionHelper.ActiveConnection == "Default")
                                            str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                        else
                                            str.Append(((index == -1) ? "''," : "'',"));

                                        str.Append(((index == -1) ? "''," : "'" + imgType.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[k].Type == "DATE")
                                    {
                                        try
                                        {
                                            strval = DateTime.Parse(row[index].ToString()).ToString();
                                        }
                                        catch { }
                                        str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.tControl2[k].Type == "LIST")
                                    {
                                        try
                                        {
                                            strval = row[index].ToString();
                                        }
                                        catch { }
                                        str.Append(((index == -1) ? "''," : "'" + strval.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                            // The builder holds the INSERT here, so it is closed and Id moves on
                            // for the next inserted row.
                            if (!str.ToString().Equals(""))
                            {
                                str.Remove(str.ToString().LastIndexOf(","), 1);
                                str.Append(")");
                                Id++;
                            }
                        }
                        // Runs whichever statement this row built, either the UPDATE or the
                        // INSERT.
                        if (!str.ToString().Equals(""))
                            DataEntryModel.SaveDataEntry(str.ToString());
                        // Rows that were only updated skip UpdateCardImages. Their images were
                        // already registered per recid above.
                        if (inserted)
                            UpdateCardImages(int.Parse(DataEntryViewModel.ec.SelectedViewAccDir[0].ToString()));
                        str = new StringBuilder();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Progress counts finished rows with integer division: 2 of 3 rows gives
                        // 66.
                        pvalue = ((i + 1) * 100) / recCount;
                        Application.Current.Dispatcher.Invoke(new Action(() => { chnge(); }));
                    }

                }
            
                // After the last row of any mode, the modal is closed on the UI thread. This also
                // happens when the mode label matched none of the four branches.
                Application.Current.Dispatcher.Invoke(new Action(() => { ModalService.GoBackward(true); }));

            }
        }
    }
}
