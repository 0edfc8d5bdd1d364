/*
 * Copies rows from an OLE DB source table into the card table chosen by SelectedViewACC[0], in one
 * of four modes named by AccessOverritesView[0]: insert every row, insert only unknown keys,
 * update only known keys, or both. onImportFromAccess finds the next RecId, checks the link
 * validation flags, counts the source rows, then refetches each source row by its unique-field
 * value and builds one INSERT or UPDATE string, walking CardDbFieldLink in order. Photo and
 * signature cells become files or image records through ImageProcess, and IsUnderImageFolder keeps
 * folder lookups inside the configured folder. Progress reaches the UI through the lblvalue and
 * pvalue fields and Dispatcher.Invoke, and ModalService.GoBackward leaves the page at the end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Net;
using System.Threading;
using static MITANIA.Card.FrontEnd.GlobalServices;
using MITANIA.FrontEnd;
using System.Text;
using MITANIA.FrontEnd.Model.Admin;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;


namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for ImportProgress.xaml
    /// </summary>
    public partial class ImportProgress
    {
        /// <summary>
        /// Runs the whole import in one synchronous pass and returns nothing. Its results are the
        /// SQL statements passed to SaveDataEntry and the image files and records created along the
        /// way. Label, progress and navigation updates go through
        /// Application.Current.Dispatcher.Invoke, which blocks until the UI thread has run them, so
        /// they appear in row order. The method returns early without writing anything when a link
        /// fails validation, or when one of the three key-based modes has no unique field chosen.
        /// Those early returns do not call ModalService.GoBackward.
        /// </summary>
        private void onImportFromAccess()
        {
            // Next record number for this run. It is written as the recid value on Oracle
            // connections and forms the first part of every copied image file name. Each built
            // INSERT raises it by one, and UPDATE paths never change it.
            int currentCardNumber;
            // Reads the highest RecId of the target table. The table name is card_ followed by
            // SelectedViewACC[0] converted to an integer, so a view value of 5 targets card_5.
            DataTable dtc = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]));
            try
            {
                // For a table whose highest RecId is 41, the run starts at 42.
                currentCardNumber = Int32.Parse(dtc.Rows[0][0].ToString()) + 1;
            }
            catch
            {
                // On an empty table MAX returns NULL, which becomes an empty string and makes
                // Int32.Parse throw. This and any other parse failure start the numbering at 1.
                currentCardNumber = 1;
            }
            // Checks every link except AUTO NUMBER before any source data is read. A failed check
            // therefore leaves the target table and the Photos folder untouched.
            foreach (var recz in DataEntryViewModel.ec.CardDbFieldLink.FindAll(c => c.Type != "AUTO NUMBER"))
            {
                // A link passes when its Validation flag is true, or when it is neither mandatory
                // nor of DataType Int. With Validation false, either Mandatory "YES" or DataType
                // "Int" fails the link. For example, a non-mandatory Int field with Validation
                // false is rejected even though it is optional.
                string ret = recz.Validation || (recz.Mandatory != "YES" && recz.DataType != "Int") ? "" : "Validation Failed for " + recz.CardFieldName;
                if (ret != "")
                {
                    // Only the first failing field is reported. The method stops here, and the
                    // caption string is shown as it stands.
                    MessageBox.Show(ret, "LORVOTO");
                    return;
                }
            }
            // Holds the SQL text for the current source row only. Every mode starts a new
            // StringBuilder after the row's statement is sent, and the empty-text checks in the
            // key-based modes depend on that reset.
            StringBuilder builder = new StringBuilder();
            // This one connection serves the row count now and, later, the unique-field query of
            // whichever mode runs. That query opens it again after the Close below.
            OleDbConnection con = new OleDbConnection(DataEntryViewModel.ec.SqlConStr);
            // Counts the rows of the source table named by TableSelectedItem[0]. The name is
            // placed into the SQL text unquoted.
            OleDbDataAdapter da = new OleDbDataAdapter(new OleDbCommand("Select count(*) FROM " + DataEntryViewModel.ec.TableSelectedItem[0], con));
            // The connection is opened by hand before Fill. A DataAdapter leaves a connection open
            // if it was already open when Fill started, so the Close below ends this use.
            con.Open();
            var dtE = new DataTable();
            da.Fill(dtE);
            // total stays 0 when the count cannot be read, which sends the method down the
            // empty-source path.
            int total = 0;
            if (dtE.Rows.Count > 0)
            {
                try
                {
                    // count(*) arrives as the single cell of the single row, and its text form is
                    // parsed back to an integer.
                    total = Int32.Parse(dtE.Rows[0][0].ToString());
                }
                catch
                {
                    total = 0;
                }
            }
            // Closed here so that each mode can reopen it for its own query.
            con.Close();
            // With nothing to import, the modal page is left at once. The total > 0 branch below
            // is then skipped, so no statement is built.
            if (total < 1)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ModalService.GoBackward(true);
                }));
            }
            // Inside this branch total is at least 1, so the progress percentage computed per row
            // never divides by zero.
            if (total > 0)
            {
                // One ImageProcess instance serves every row of the run. It is used only for
                // DefaultImageSave; GetBitmapFromByte and InsertImagePath are called on the type
                // itself.
                ImageProcess img = new ImageProcess();
                // Insert-all mode: each source row becomes a new card row, with no check on
                // whether its key already exists in the card table.
                if (DataEntryViewModel.ec.AccessOverritesView[0].ToString().Equals("Import All Records As New Records"))
                {
                    // Lists only the unique field's values from the source table. The loop below
                    // walks these values and uses each one to fetch its full source row again. A
                    // failure in Fill is swallowed by the empty catch that follows.
                    OleDbDataAdapter oda = new OleDbDataAdapter("SELECT " + DataEntryViewModel.ec.AccessUniqueFieldsView[0] + " FROM " + DataEntryViewModel.ec.TableSelectedItem[0], con);
                    con.Open();
                    DataSet Sds = new DataSet();
                    try
                    {
                        oda.Fill(Sds);
                    }
                    catch
                    {
                    }
                    // Counts the AUTO NUMBER values written during this mode. All AUTO NUMBER
                    // links of the card share it, so only the very first value written in the run
                    // is used as stored, and every later value adds the Step first.
                    int nCounter = 0;
                    // One pass per unique-field value. Sds and total come from two separate
                    // queries on the same table, so the row count shown and the percentage base
                    // normally agree.
                    foreach (DataRow Srow in Sds.Tables[0].Rows)
                    {
                        // The position comes from IndexOf and is 1-based. The third of ten rows
                        // gives the text "Importing Record 3 of 10".
                        String nRows = (Sds.Tables[0].Rows.IndexOf(Srow) + 1).ToString();
                        String nTotalRows = (Sds.Tables[0].Rows.Count).ToString();
                        // ChangeLabelValue is invoked with no argument, so lblvalue must hold the
                        // new text before the delegate runs.
                        lblvalue = "Importing Record " + nRows + " of " + nTotalRows;
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        // Invoke waits for the UI thread, so the label shows this row before its
                        // data is read.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ch.Invoke();
                        }));

                        // Each row gets a new connection, separate from con, which is still open
                        // from the unique-field query above.
                        OleDbConnection con1 = new OleDbConnection(DataEntryViewModel.ec.SqlConStr);
                        // Fetches every column of the rows whose unique field, turned to text with
                        // CStr, equals this value; comparing as text lets numeric keys match their
                        // string form. Quotes are doubled, so O'Brien becomes 'O''Brien'. When
                        // several source rows share a value, each visit of the loop returns all of
                        // them, and only Rows[0] is used below, so every such visit imports that
                        // first match.
                        OleDbCommand aCommand = new OleDbCommand("SELECT * FROM " + DataEntryViewModel.ec.TableSelectedItem[0] + " WHERE CStr(" + DataEntryViewModel.ec.AccessUniqueFieldsView[0].ToString() + ")='" + Srow[0].ToString().Replace("'", "''") + "'", con1);
                        aCommand.CommandType = CommandType.Text;
                        OleDbDataAdapter da1 = new OleDbDataAdapter(aCommand);
                        con1.Open();
                        // The shared ExcelControls.dsAccess is replaced by an empty DataSet for
                        // every row. Its table's rows are cleared again once the row has been
                        // saved.
                        ExcelControls.dsAccess = new DataSet();
                        try
                        {
                            // If the first Fill fails, the import waits 400 ms and tries once
                            // more, this time through da rather than da1.
                            da1.Fill(ExcelControls.dsAccess);
                        }
                        catch (Exception exp)
                        {
                            bool blValidate = true;
                            // The loop body runs at most once. Success clears blValidate, and
                            // failure closes con1 and rethrows, which ends the whole import with
                            // that exception.
                            while (blValidate)
                            {
                                try
                                {
                                    Thread.Sleep(400);
                                    da.Fill(ExcelControls.dsAccess);
                                    blValidate = false;
                                }
                                catch
                                {
                                    con1.Close();
                                    throw;
                                }
                            }
                        }
                        // con1 is closed before the row is used; the DataSet keeps the copied
                        // rows.
                        con1.Close();
                        // The first returned row is the source record. An empty result makes this
                        // line throw.
                        DataRow dr = ExcelControls.dsAccess.Tables[0].Rows[0];
                        // Starts the INSERT with AddedDate and AddedBy, then one Field_<CardId>
                        // column per link, plus a Field_ImgType_<CardId> column after each PHOTO
                        // or SIGNATURE link. The values loop below walks CardDbFieldLink in the
                        // same order and appends the same number of entries per link, which keeps
                        // the column and value lists aligned.
                        builder.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]) + "(AddedDate, AddedBy,");
                        // Only on Oracle is recid named. Its value, currentCardNumber, is appended
                        // after the two audit values.
                        if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Oracle") builder.Append("recid,");
                        // Null links are left out of the column list.
                        foreach (var rec in DataEntryViewModel.ec.CardDbFieldLink)
                        {
                            if (rec != null)
                            {
                                string cardId = rec.CardId.ToString();
                                builder.Append("Field_" + cardId + ",");
                                // A photo or signature link owns two columns: the path and the
                                // image type.
                                if (rec.Type == "PHOTO" || rec.Type == "SIGNATURE") builder.Append("Field_ImgType_" + cardId + ",");
                            }
                        }
                        // Drops the trailing comma, so "(AddedDate,
                        // AddedBy,Field_3,Field_ImgType_3," ends in "Field_ImgType_3".
                        builder.Remove(builder.ToString().LastIndexOf(","), 1);
                        // AddedDate is written as quoted text in yyyy-MM-dd HH:mm:ss form, and
                        // AddedBy as the quoted Project.CurrentUser.
                        builder.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + Project.CurrentUser + "', ");
                        if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Oracle") builder.Append(currentCardNumber.ToString() + ",");

                        // Walks the same list as the column loop, by index, appending one or two
                        // values per link depending on its type.
                        for (int i = 0; i < DataEntryViewModel.ec.CardDbFieldLink.Count; i++)
                        {
                            // AUTO NUMBER links take their value from the link's AutoValue, not
                            // from the source row.
                            if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "AUTO NUMBER")
                            {
                                // PropertyDesignId is set to this link's CardId before the
                                // GetControlProp calls for this field. The same assignment
                                // precedes every property lookup in this method.
                                DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                // Step defaults to 1 when the property is empty. A non-numeric
                                // Step makes Convert.ToInt32 throw outside the try, which ends the
                                // import.
                                int step = 1;
                                if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                    step = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                try
                                {
                                    // AutoValue lives on the link object and keeps its raised
                                    // value from row to row. With AutoValue 100 and Step 5, the
                                    // first three rows get 100, 105 and 110.
                                    if (nCounter != 0)
                                        DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue = DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue + step;
                                    // The number is quoted like every other value in the
                                    // statement.
                                    builder.Append("'" + DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue.ToString() + "',");
                                    nCounter++;
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // Finds this link's column index in the source row. Everything
                                // below treats -1 as "no source column" and writes an empty string
                                // for it.
                                int idx1 = DataEntryViewModel.ec.GetIndexAccess(DataEntryViewModel.ec.CardDbFieldLink[i]);
                                DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                // CharacterCasing decides how TEXT values are copied. Only Normal,
                                // Upper and Lower copy anything, so any other setting leaves value
                                // empty.
                                string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                string value = "";

                                // TEXT: with casing Upper, a source value o'neil is written as
                                // 'O''NEIL'. ToUpper and ToLower use the current culture.
                                if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "TEXT")
                                {
                                    if (idx1 != -1)
                                    {
                                        if (casing == "Normal" && idx1 >= 0) value = dr[idx1].ToString();
                                        if (casing == "Upper" && idx1 >= 0) value = dr[idx1].ToString().ToUpper();
                                        if (casing == "Lower" && idx1 >= 0) value = dr[idx1].ToString().ToLower();
                                    }
                                    // An unmapped column writes '' instead of being left out,
                                    // which keeps the value count equal to the column count.
                                    builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                }
                                else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "PHOTO" || DataEntryViewModel.ec.CardDbFieldLink[i].Type == "SIGNATURE")
                                {
                                    // imageFolder stays empty unless the link reads file names
                                    // from a folder. imgType stays empty unless an image is
                                    // actually handled.
                                    string imageFolder = "";
                                    string imgType = "";
                                    #region "Photo or Signature"
                                    if (idx1 != -1)
                                    {
                                        // ImageFolder false means the source cell holds the image
                                        // bytes, cast to byte[]. True means it holds a file name
                                        // to look up under FolderString.
                                        if (!DataEntryViewModel.ec.CardDbFieldLink[i].ImageFolder)
                                        {
                                            // On the Default connection, the bytes become a file
                                            // under the application's Photos folder, and its path
                                            // is stored in the card row.
                                            if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                            {
                                                Random ran = new Random();
                                                // The file name joins currentCardNumber, CardId and
                                                // two random numbers from 10000 to 9999998, then
                                                // adds .png. Card 42 with CardId 7 gives
                                                // 42-7-<digits>.png.
                                                string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + ran.Next(10000, 9999999).ToString() + ran.Next(10000, 9999999).ToString() + ".png";
                                                string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                try
                                                {
                                                    // GetBitmapFromByte writes the file at fNameDest and
                                                    // returns text. That text is split on '#' into two
                                                    // integers for DefaultImageSave.
                                                    string returnStr = ImageProcess.GetBitmapFromByte((byte[])dr[idx1], fNameDest);
                                                    // value is set only after the file write returns, so
                                                    // a failed write leaves the path column empty.
                                                    value = fNameDest;
                                                    // The image record gets record id 0 because the card
                                                    // row is inserted only after the field loop ends.
                                                    // The extension argument is the text after the last
                                                    // dot, here png.
                                                    ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                    // Any failure in this try is swallowed. Whatever
                                                    // value and imgType hold at that point is what gets
                                                    // written.
                                                    img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, Int32.Parse(returnStr.Split('#')[0]), Int32.Parse(returnStr.Split('#')[1]));
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else
                                            {
                                                // On other connections the bytes are wrapped in a
                                                // MemoryStream kept in the msFname field.
                                                // GetFValueFromMS runs on the UI thread and leaves
                                                // its result in FValue, which is read right after
                                                // Invoke returns.
                                                msFname = new MemoryStream((byte[])dr[idx1]);
                                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    GetFValueFromMS();
                                                }));
                                                // FValue's text is registered as the image path,
                                                // with type png and record id 0. This call is
                                                // outside any try, so a failure here ends the
                                                // import.
                                                ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, "png", 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                // imageFolder is empty on this branch, so the split
                                                // yields one empty part and imgType becomes the
                                                // empty string.
                                                imgType = imageFolder.Split('.')[imageFolder.Split('.').Length - 1];
                                                try
                                                {
                                                    img.DefaultImageSave(FValue.ToString(), "png", Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // An empty FolderString leaves imageFolder empty, so
                                            // the cell's text is used as the whole path.
                                            if (!DataEntryViewModel.ec.CardDbFieldLink[i].FolderString.Equals(""))
                                            {
                                                imageFolder += DataEntryViewModel.ec.CardDbFieldLink[i].FolderString;
                                                // The trailing backslash joins folder and name
                                                // cleanly: C:\Pics plus 1001 gives C:\Pics\1001.
                                                if (!imageFolder.EndsWith("\\")) imageFolder += "\\";
                                            }
                                            string sourcePath = imageFolder + dr[idx1].ToString();
                                            // When imgformat is set, its first element is appended
                                            // as it stands, so 1001 with a first element of .jpg
                                            // becomes 1001.jpg.
                                            if (DataEntryViewModel.ec.CardDbFieldLink[i].imgformat != null) sourcePath += DataEntryViewModel.ec.CardDbFieldLink[i].imgformat[0].ToString();
                                            // The file must resolve inside imageFolder and exist.
                                            // Otherwise no copy or record is made, and value and
                                            // imgType stay empty.
                                            if (IsUnderImageFolder(imageFolder, sourcePath) && File.Exists(sourcePath))
                                            {
                                                if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    // Keeps the source file name behind
                                                    // currentCardNumber and CardId, so 1001.jpg for card
                                                    // 42 and CardId 7 becomes 42-7-1001.jpg.
                                                    string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + Path.GetFileName(sourcePath);
                                                    string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                    // DownloadFile is given the local source path, so
                                                    // the file is copied into Photos. If the copy fails,
                                                    // fNameDest falls back to the source path, and the
                                                    // card points at the original file.
                                                    using (var client = new WebClient())
                                                    {
                                                        try
                                                        {
                                                            client.DownloadFile(sourcePath, fNameDest);
                                                        }
                                                        catch
                                                        {
                                                            fNameDest = sourcePath;
                                                        }
                                                    }
                                                    value = fNameDest;
                                                    // The extension is the text after the last dot of
                                                    // the new name. A name with no dot yields the whole
                                                    // name.
                                                    ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                    try
                                                    {
                                                        img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // On other connections the source path reaches
                                                    // GetFValue through the fName field. GetFValue runs
                                                    // on the UI thread and leaves its result in FValue.
                                                    fName = sourcePath;
                                                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValue();
                                                    }));
                                                    // Here the extension comes from the source path, so
                                                    // 1001.jpg registers as jpg.
                                                    ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                    try
                                                    {
                                                        img.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1], Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Only the Default connection stores the file path in the card
                                    // row. Other connections store '' and keep the image only
                                    // through the records made above.
                                    if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                        builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                    else
                                        builder.Append(idx1 == -1 ? "''," : "'',");

                                    // imgType is appended without quote doubling. It holds an
                                    // extension taken from a file name, or is empty.
                                    builder.Append(idx1 == -1 ? "''," : ("'" + imgType + "',"));
                                    #endregion
                                }
                                else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "DATE")
                                {
                                    try
                                    {
                                        value = DateTime.Parse(dr[idx1].ToString()).ToString();
                                    }
                                    catch
                                    {

                                    }
                                    builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                }
                                else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "LIST")
                                {
                                    try
                                    {
                                        value = dr[idx1].ToString();
                                    }
                                    catch
                                    {

                                    }
                                    builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                }
                            }
                        }
                        // Drops the comma after the last value and closes the VALUES list.
                        builder.Remove(builder.ToString().LastIndexOf(","), 1);
                        builder.Append(")");
                        // Sends one statement per source row through SaveDataEntry, as the full
                        // SQL text.
                        ExcelControls.DataEntryModel.SaveDataEntry(builder.ToString());
                        // Runs after every insert, with the numeric id of the card table.
                        UpdateCardImages(Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()));
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // The percentage uses the 1-based row position, the source count and
                        // integer division: row 3 of 8 gives 300 / 8 = 37.
                        pvalue = ((Sds.Tables[0].Rows.IndexOf(Srow) + 1) * 100) / total;
                        // ChangePValue runs on the UI thread and reads pvalue, so pvalue must be
                        // set first.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge.Invoke();
                        }));
                        // Prepares a fresh builder and the next record number for the following
                        // row. The cleared dsAccess rows are replaced anyway at the next fetch.
                        builder = new StringBuilder();
                        currentCardNumber = currentCardNumber + 1;
                        ExcelControls.dsAccess.Tables[0].Rows.Clear();
                    }
                }
                else if (DataEntryViewModel.ec.AccessOverritesView[0].ToString().Equals("Import New Records Only"))
                {
                    // AccessLinkFieldsView[1] holds the card field id that keys are matched on,
                    // and "0" means none is chosen. The import then stops before any row is read,
                    // and con has not yet been reopened.
                    if (DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString() == "0")
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    // Lists the unique-field values as insert-all mode does, reopening con for the
                    // query.
                    OleDbDataAdapter oda = new OleDbDataAdapter("SELECT " + DataEntryViewModel.ec.AccessUniqueFieldsView[0] + " FROM " + DataEntryViewModel.ec.TableSelectedItem[0], con);
                    con.Open();
                    DataSet Sds = new DataSet();
                    try
                    {
                        oda.Fill(Sds);
                    }
                    catch
                    {
                    }

                    // Advances only on inserted rows, because the AUTO NUMBER code runs only
                    // inside the insert branch.
                    int nCounter = 0;
                    foreach (DataRow Srow in Sds.Tables[0].Rows)
                    {
                        String nRows = (Sds.Tables[0].Rows.IndexOf(Srow) + 1).ToString();
                        String nTotalRows = (Sds.Tables[0].Rows.Count).ToString();
                        lblvalue = "Importing Record " + nRows + " of " + nTotalRows;
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                ch.Invoke();
                            }));
                        // Fetches each row as insert-all mode does, with the same single 400 ms
                        // retry and the use of Rows[0].
                        OleDbConnection con1 = new OleDbConnection(DataEntryViewModel.ec.SqlConStr);
                        OleDbCommand aCommand = new OleDbCommand("SELECT * FROM " + DataEntryViewModel.ec.TableSelectedItem[0] + " WHERE CStr(" + DataEntryViewModel.ec.AccessUniqueFieldsView[0].ToString() + ")='" + Srow[0].ToString().Replace("'", "''") + "'", con1);
                        aCommand.CommandType = CommandType.Text;
                        OleDbDataAdapter da1 = new OleDbDataAdapter(aCommand);
                        con1.Open();
                        ExcelControls.dsAccess = new DataSet();
                        try
                        {
                            da1.Fill(ExcelControls.dsAccess);
                        }
                        catch (Exception exp)
                        {
                            bool blValidate = true;
                            while (blValidate)
                            {
                                try
                                {
                                    Thread.Sleep(400);
                                    da.Fill(ExcelControls.dsAccess);
                                    blValidate = false;
                                }
                                catch
                                {
                                    con1.Close();
                                    throw;
                                }
                            }
                        }
                        con1.Close();
                        DataRow dr = ExcelControls.dsAccess.Tables[0].Rows[0];
                        // The key column name is the text after the last '>' in
                        // AccessLinkFieldsView[0], so Table>Code gives Code. Text with no '>' is
                        // used whole, because LastIndexOf returns -1. The key itself is read from
                        // the fetched row.
                        string key = dr[DataEntryViewModel.ec.AccessLinkFieldsView[0].ToString().Substring(DataEntryViewModel.ec.AccessLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // IsExistsCardId looks the key up in the card table under field id
                        // AccessLinkFieldsView[1]. An INSERT is built only when the key is not
                        // found.
                        if (!Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key))
                        {
                            builder.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]) + "(AddedDate, AddedBy,");
                            // Names RecId only on Oracle, as in insert-all mode.
                            if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection.Equals("Oracle")) builder.Append("RecId,");
                            foreach (var rec in DataEntryViewModel.ec.CardDbFieldLink)
                            {
                                if (rec != null)
                                {
                                    string cardId = rec.CardId.ToString();
                                    builder.Append("Field_" + cardId + ",");
                                    if (rec.Type == "PHOTO" || rec.Type == "SIGNATURE") builder.Append("Field_ImgType_" + cardId + ",");
                                }
                            }
                            builder.Remove(builder.ToString().LastIndexOf(","), 1);
                            builder.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + Project.CurrentUser + "', ");
                            if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection.Equals("Oracle")) builder.Append(currentCardNumber.ToString() + ",");

                            // Builds values exactly as insert-all mode does. The AUTO NUMBER
                            // counter and the record number move only for inserted rows.
                            for (int i = 0; i < DataEntryViewModel.ec.CardDbFieldLink.Count; i++)
                            {
                                if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "AUTO NUMBER")
                                {
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                    int step = 1;
                                    if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (nCounter != 0)
                                            DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue = DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue + step;
                                        builder.Append("'" + DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue.ToString() + "',");
                                        nCounter++;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    int idx1 = DataEntryViewModel.ec.GetIndexAccess(DataEntryViewModel.ec.CardDbFieldLink[i]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                    string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string value = "";

                                    if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "TEXT")
                                    {
                                        if (idx1 != -1)
                                        {
                                            if (casing == "Normal" && idx1 >= 0) value = dr[idx1].ToString();
                                            if (casing == "Upper" && idx1 >= 0) value = dr[idx1].ToString().ToUpper();
                                            if (casing == "Lower" && idx1 >= 0) value = dr[idx1].ToString().ToLower();
                                        }
                                        builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "PHOTO" || DataEntryViewModel.ec.CardDbFieldLink[i].Type == "SIGNATURE")
                                    {
                                        string imageFolder = "";
                                        string imgType = "";
                                        #region "Photo or Signature"
                                        if (idx1 != -1)
                                        {
                                            if (!DataEntryViewModel.ec.CardDbFieldLink[i].ImageFolder)
                                            {
                                                if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    Random ran = new Random();
                                                    // Uses the same name pattern as insert-all mode,
                                                    // with the record number this row is about to take.
                                                    string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + ran.Next(10000, 9999999).ToString() + ran.Next(10000, 9999999).ToString() + ".png";
                                                    string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                    try
                                                    {
                                                        string returnStr = ImageProcess.GetBitmapFromByte((byte[])dr[idx1], fNameDest);
                                                        value = fNameDest;
                                                        ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                        img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, Int32.Parse(returnStr.Split('#')[0]), Int32.Parse(returnStr.Split('#')[1]));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // Other connections hand the bytes to
                                                    // GetFValueFromMS through msFname, as in insert-all
                                                    // mode.
                                                    msFname = new MemoryStream((byte[])dr[idx1]);
                                                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValueFromMS();
                                                    }));
                                                    ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, "png", 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    imgType = imageFolder.Split('.')[imageFolder.Split('.').Length - 1];
                                                    try
                                                    {
                                                        img.DefaultImageSave(FValue.ToString(), "png", Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!DataEntryViewModel.ec.CardDbFieldLink[i].FolderString.Equals(""))
                                                {
                                                    imageFolder += DataEntryViewModel.ec.CardDbFieldLink[i].FolderString;
                                                    if (!imageFolder.EndsWith("\\")) imageFolder += "\\";
                                                }
                                                string sourcePath = imageFolder + dr[idx1].ToString();
                                                if (DataEntryViewModel.ec.CardDbFieldLink[i].imgformat != null) sourcePath += DataEntryViewModel.ec.CardDbFieldLink[i].imgformat[0].ToString();
                                                // Applies the same containment and existence check
                                                // as insert-all mode.
                                                if (IsUnderImageFolder(imageFolder, sourcePath) && File.Exists(sourcePath))
                                                {
                                                    if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                    {
                                                        // Copies folder images under the
                                                        // card-number-and-CardId prefix, and falls back to
                                                        // the source path when the copy fails.
                                                        string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + Path.GetFileName(sourcePath);
                                                        string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                        using (var client = new WebClient())
                                                        {
                                                            try
                                                            {
                                                                client.DownloadFile(sourcePath, fNameDest);
                                                            }
                                                            catch
                                                            {
                                                                fNameDest = sourcePath;
                                                            }
                                                        }
                                                        value = fNameDest;
                                                        ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                        try
                                                        {
                                                            img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    else
                                                    {
                                                        fName = sourcePath;
                                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                        {
                                                            GetFValue();
                                                        }));
                                                        ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                        try
                                                        {
                                                            img.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1], Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The Default connection stores the path; other
                                        // connections store ''.
                                        if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                            builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                        else
                                            builder.Append(idx1 == -1 ? "''," : "'',");

                                        builder.Append(idx1 == -1 ? "''," : ("'" + imgType + "',"));
                                        #endregion
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "DATE")
                                    {
                                        try
                                        {
                                            value = DateTime.Parse(dr[idx1].ToString()).ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "LIST")
                                    {
                                        try
                                        {
                                            value = dr[idx1].ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                            // builder is empty when the key already existed. The trimming, the
                            // record-number step and the save below therefore apply only to
                            // inserted rows.
                            if (!builder.ToString().Equals(""))
                            {
                                builder.Remove(builder.ToString().LastIndexOf(","), 1);
                                builder.Append(")");
                                currentCardNumber = currentCardNumber + 1;
                            }
                        }
                        // Nothing is sent for a skipped row.
                        if (!builder.ToString().Equals("")) ExcelControls.DataEntryModel.SaveDataEntry(builder.ToString());
                        builder = new StringBuilder();
                        #region "Update Photo/Signature Id"
                        // In this mode UpdateCardImages runs for every row, whether skipped or
                        // inserted.
                        UpdateCardImages(Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()));
                        #endregion
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Skipped rows count as done in the progress too, so 5 of 20 rows gives
                        // 25.
                        pvalue = ((Sds.Tables[0].Rows.IndexOf(Srow) + 1) * 100) / total;
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge.Invoke();
                        }));
                        // da1 is disposed in this mode once its row has been used.
                        da1.Dispose();
                        ExcelControls.dsAccess.Tables[0].Rows.Clear();
                    }
                }
                else if (DataEntryViewModel.ec.AccessOverritesView[0].ToString().Equals("Update Existing Records Only"))
                {
                    // Requires the key field, just as new-only mode does.
                    if (DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString() == "0")
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    // Lists the unique-field values the same way. No nCounter is kept, because
                    // AUTO NUMBER links are not touched in this mode.
                    OleDbDataAdapter oda = new OleDbDataAdapter("SELECT " + DataEntryViewModel.ec.AccessUniqueFieldsView[0] + " FROM " + DataEntryViewModel.ec.TableSelectedItem[0], con);
                    con.Open();
                    DataSet Sds = new DataSet();
                    try
                    {
                        oda.Fill(Sds);
                    }
                    catch
                    {
                    }

                    foreach (DataRow Srow in Sds.Tables[0].Rows)
                    {
                        String nRows = (Sds.Tables[0].Rows.IndexOf(Srow) + 1).ToString();
                        String nTotalRows = (Sds.Tables[0].Rows.Count).ToString();
                        lblvalue = "Importing Record " + nRows + " of " + nTotalRows;
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ch.Invoke();
                        }));
                        // Fetches each row as in the other modes, with the same single retry.
                        OleDbConnection con1 = new OleDbConnection(DataEntryViewModel.ec.SqlConStr);
                        OleDbCommand aCommand = new OleDbCommand("SELECT * FROM " + DataEntryViewModel.ec.TableSelectedItem[0] + " WHERE CStr(" + DataEntryViewModel.ec.AccessUniqueFieldsView[0].ToString() + ")='" + Srow[0].ToString().Replace("'", "''") + "'", con1);
                        aCommand.CommandType = CommandType.Text;
                        OleDbDataAdapter da1 = new OleDbDataAdapter(aCommand);
                        con1.Open();
                        ExcelControls.dsAccess = new DataSet();
                        try
                        {
                            da1.Fill(ExcelControls.dsAccess);
                        }
                        catch (Exception exp)
                        {
                            bool blValidate = true;
                            while (blValidate)
                            {
                                try
                                {
                                    Thread.Sleep(400);
                                    da.Fill(ExcelControls.dsAccess);
                                    blValidate = false;
                                }
                                catch
                                {
                                    con1.Close();
                                    throw;
                                }
                            }
                        }
                        con1.Close();
                        DataRow dr = ExcelControls.dsAccess.Tables[0].Rows[0];
                        // Reads the key from the fetched row, using the column named after the
                        // last '>'.
                        string key = dr[DataEntryViewModel.ec.AccessLinkFieldsView[0].ToString().Substring(DataEntryViewModel.ec.AccessLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // An UPDATE is built only when the key is found. Otherwise builder stays
                        // empty and nothing is sent.
                        if (Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key))
                        {
                            // Starts UPDATE card_<id> SET; one Field_<CardId> = 'value', pair
                            // follows for each written link.
                            builder.Append("UPDATE card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]) + " SET ");
                            for (int i = 0; i < DataEntryViewModel.ec.CardDbFieldLink.Count; i++)
                            {
                                // The key field itself and AUTO NUMBER links are left out of the
                                // SET list, so the match value and the counters stay as they are.
                                if (DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString() != DataEntryViewModel.ec.CardDbFieldLink[i].CardId && DataEntryViewModel.ec.CardDbFieldLink[i].Type != "AUTO NUMBER")
                                {
                                    int idx1 = DataEntryViewModel.ec.GetIndexAccess(DataEntryViewModel.ec.CardDbFieldLink[i]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                    string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string value = "";
                                    if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "TEXT")
                                    {
                                        if (idx1 != -1)
                                        {
                                            if (casing == "Normal" && idx1 >= 0) value = dr[idx1].ToString();
                                            if (casing == "Upper" && idx1 >= 0) value = dr[idx1].ToString().ToUpper();
                                            if (casing == "Lower" && idx1 >= 0) value = dr[idx1].ToString().ToLower();
                                        }
                                        // Applies the TEXT rule of the insert modes in assignment
                                        // form; an unmapped column sets the field to ''.
                                        builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "PHOTO" || DataEntryViewModel.ec.CardDbFieldLink[i].Type == "SIGNATURE")
                                    {
                                        string imageFolder = "";
                                        string imgType = "";
                                        #region "Photo or Signature"
                                        if (idx1 != -1)
                                        {
                                            if (!DataEntryViewModel.ec.CardDbFieldLink[i].ImageFolder)
                                            {
                                                if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    Random ran = new Random();
                                                    // currentCardNumber never changes in this mode, so
                                                    // every file name made in the run shares the same
                                                    // prefix and differs only in its random part.
                                                    string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + ran.Next(10000, 9999999).ToString() + ran.Next(10000, 9999999).ToString() + ".png";
                                                    string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                    try
                                                    {
                                                        string returnStr = ImageProcess.GetBitmapFromByte((byte[])dr[idx1], fNameDest);
                                                        // SelectRecs returns every card row holding this
                                                        // key, and each one gets an image record and a
                                                        // DefaultImageSave under its own recid. value is set
                                                        // inside the loop, so when no card rows match, the
                                                        // path field is set to ''.
                                                        foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                            value = fNameDest;
                                                            img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), Int32.Parse(returnStr.Split('#')[0]), Int32.Parse(returnStr.Split('#')[1]));
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // Other connections build one FValue from the bytes
                                                    // and reuse it for every matching card row.
                                                    msFname = new MemoryStream((byte[])dr[idx1]);
                                                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValueFromMS();
                                                    }));
                                                    foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                    {
                                                        ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), "png", 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        // imageFolder is empty here, so imgType is set to
                                                        // the empty string.
                                                        imgType = imageFolder.Split('.')[imageFolder.Split('.').Length - 1];
                                                        try
                                                        {
                                                            img.DefaultImageSave(FValue.ToString(), "png", Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), true);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!DataEntryViewModel.ec.CardDbFieldLink[i].FolderString.Equals(""))
                                                {
                                                    imageFolder += DataEntryViewModel.ec.CardDbFieldLink[i].FolderString;
                                                    if (!imageFolder.EndsWith("\\")) imageFolder += "\\";
                                                }
                                                string sourcePath = imageFolder + dr[idx1].ToString();
                                                if (DataEntryViewModel.ec.CardDbFieldLink[i].imgformat != null) sourcePath += DataEntryViewModel.ec.CardDbFieldLink[i].imgformat[0].ToString();
                                                if (IsUnderImageFolder(imageFolder, sourcePath) && File.Exists(sourcePath))
                                                {
                                                    if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                    {
                                                        string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + Path.GetFileName(sourcePath);
                                                        string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                        using (var client = new WebClient())
                                                        {
                                                            try
                                                            {
                                                                // value is set before the copy, so a successful copy
                                                                // stores the Photos path. On failure, both value and
                                                                // fNameDest become the source path.
                                                                value = fNameDest;
                                                                client.DownloadFile(sourcePath, fNameDest);
                                                            }
                                                            catch
                                                            {
                                                                value = fNameDest = sourcePath;
                                                            }
                                                        }
                                                        // Every card row sharing the key gets the same
                                                        // copied file. These calls are outside any try, so a
                                                        // failure ends the import.
                                                        foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                            img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Other connections pass the source path to
                                                        // GetFValue through fName and reuse FValue for every
                                                        // matching row.
                                                        fName = sourcePath;
                                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                        {
                                                            GetFValue();
                                                        }));
                                                        foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                            img.DefaultImageSave(FValue.ToString(), imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), true);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Both branches build the same text. On non-Default
                                        // connections value is never assigned above, so the path
                                        // field is set to ''.
                                        if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                            builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                        else
                                            builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));

                                        // The image-type column is always set, to '' when the link
                                        // is unmapped.
                                        builder.Append("Field_ImgType_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + imgType + "',")));

                                        #endregion
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "DATE")
                                    {
                                        // Handles DATE in assignment form: the value is parsed and
                                        // reprinted in the current culture, or set to '' on
                                        // failure.
                                        try
                                        {
                                            value = DateTime.Parse(dr[idx1].ToString()).ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "LIST")
                                    {
                                        // Copies LIST values as text, in assignment form.
                                        try
                                        {
                                            value = dr[idx1].ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                    }
                                }
                            }
                            // Only a found key reaches this point with text to finish.
                            if (!builder.ToString().Equals(""))
                            {
                                builder.Remove(builder.ToString().LastIndexOf(","), 1);
                                // After the last comma is trimmed, ModifiedDate and ModifiedBy are
                                // set, with the same timestamp format and user as the insert
                                // paths.
                                builder.Append(",ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',ModifiedBy='" + Project.CurrentUser + "' ");
                                // Rows are matched on Field_<key field id> equal to the quoted
                                // key, so every card row holding that key is updated.
                                builder.Append(" WHERE Field_" + DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString() + "='" + key.Replace("'", "''") + "'");
                            }
                        }
                        // A skipped row sends nothing.
                        if (!builder.ToString().Equals("")) ExcelControls.DataEntryModel.SaveDataEntry(builder.ToString());
                        builder = new StringBuilder();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // The progress counts every source row, whether updated or skipped. This
                        // mode does not call UpdateCardImages.
                        pvalue = ((Sds.Tables[0].Rows.IndexOf(Srow) + 1) * 100) / total;
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge.Invoke();
                        }));
                        da1.Dispose();
                        ExcelControls.dsAccess.Tables[0].Rows.Clear();
                    }
                }
                else if (DataEntryViewModel.ec.AccessOverritesView[0].ToString().Equals("Import New Records And Update Existing Records"))
                {
                    // Requires the key field, as the other key-based modes do.
                    if (DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString() == "0")
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    OleDbDataAdapter oda = new OleDbDataAdapter("SELECT " + DataEntryViewModel.ec.AccessUniqueFieldsView[0] + " FROM " + DataEntryViewModel.ec.TableSelectedItem[0], con);
                    con.Open();
                    DataSet Sds = new DataSet();
                    try
                    {
                        oda.Fill(Sds);
                    }
                    catch
                    {
                    }
                    // Counts AUTO NUMBER values as before; only insert rows advance it.
                    int nCounter = 0;
                    foreach (DataRow Srow in Sds.Tables[0].Rows)
                    {
                        String nRows = (Sds.Tables[0].Rows.IndexOf(Srow) + 1).ToString();
                        String nTotalRows = (Sds.Tables[0].Rows.Count).ToString();
                        lblvalue = "Importing Record " + nRows + " of " + nTotalRows;
                        delChangelbl ch = new delChangelbl(ChangeLabelValue);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ch.Invoke();
                        }));
                        OleDbConnection con1 = new OleDbConnection(DataEntryViewModel.ec.SqlConStr);
                        // Fetches each row the same way, with the single 400 ms retry.
                        OleDbCommand aCommand = new OleDbCommand("SELECT * FROM " + DataEntryViewModel.ec.TableSelectedItem[0] + " WHERE CStr(" + DataEntryViewModel.ec.AccessUniqueFieldsView[0].ToString() + ")='" + Srow[0].ToString().Replace("'", "''") + "'", con1);
                        aCommand.CommandType = CommandType.Text;
                        OleDbDataAdapter da1 = new OleDbDataAdapter(aCommand);
                        con1.Open();
                        ExcelControls.dsAccess = new DataSet();
                        try
                        {
                            da1.Fill(ExcelControls.dsAccess);
                        }
                        catch (Exception exp)
                        {
                            bool blValidate = true;
                            while (blValidate)
                            {
                                try
                                {
                                    Thread.Sleep(400);
                                    da.Fill(ExcelControls.dsAccess);
                                    blValidate = false;
                                }
                                catch
                                {
                                    con1.Close();
                                    throw;
                                }
                            }
                        }
                        con1.Close();
                        DataRow dr = ExcelControls.dsAccess.Tables[0].Rows[0];
                        // Reads the key from the fetched row, using the column named after the
                        // last '>'.
                        string key = dr[DataEntryViewModel.ec.AccessLinkFieldsView[0].ToString().Substring(DataEntryViewModel.ec.AccessLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                        // Both branches below set it before it is read after the save.
                        bool inserted;
                        // Whether the key exists decides between an UPDATE and an INSERT for this
                        // row.
                        if (Cards.IsExistsCardId(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key))
                        {
                            inserted = false;
                            builder.Append("UPDATE card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]) + " SET ");
                            for (int i = 0; i < DataEntryViewModel.ec.CardDbFieldLink.Count; i++)
                            {
                                // The key field and AUTO NUMBER links are left out of the SET
                                // list.
                                if (DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString() != DataEntryViewModel.ec.CardDbFieldLink[i].CardId && DataEntryViewModel.ec.CardDbFieldLink[i].Type != "AUTO NUMBER")
                                {
                                    int idx1 = DataEntryViewModel.ec.GetIndexAccess(DataEntryViewModel.ec.CardDbFieldLink[i]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                    string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string value = "";
                                    if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "TEXT")
                                    {
                                        if (idx1 != -1)
                                        {
                                            if (casing == "Normal" && idx1 >= 0) value = dr[idx1].ToString();
                                            if (casing == "Upper" && idx1 >= 0) value = dr[idx1].ToString().ToUpper();
                                            if (casing == "Lower" && idx1 >= 0) value = dr[idx1].ToString().ToLower();
                                        }
                                        builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "PHOTO" || DataEntryViewModel.ec.CardDbFieldLink[i].Type == "SIGNATURE")
                                    {
                                        string imageFolder = "";
                                        string imgType = "";
                                        #region "Photo or Signature"
                                        if (idx1 != -1)
                                        {
                                            if (!DataEntryViewModel.ec.CardDbFieldLink[i].ImageFolder)
                                            {
                                                if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    Random ran = new Random();
                                                    string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + ran.Next(10000, 9999999).ToString() + ran.Next(10000, 9999999).ToString() + ".png";
                                                    string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                    try
                                                    {
                                                        string returnStr = ImageProcess.GetBitmapFromByte((byte[])dr[idx1], fNameDest);
                                                        value = fNameDest;
                                                        // Each card row with this key gets its own image
                                                        // record under its recid.
                                                        foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                            img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), Int32.Parse(returnStr.Split('#')[0]), Int32.Parse(returnStr.Split('#')[1]));
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // This branch converts the bytes with the
                                                    // one-argument GetBitmapFromByte, and its
                                                    // '#'-separated result feeds DefaultImageSave. There
                                                    // is no try on this branch, so a failure ends the
                                                    // import.
                                                    string returnStr = ImageProcess.GetBitmapFromByte((byte[])dr[idx1]);
                                                    msFname = new MemoryStream((byte[])dr[idx1]);
                                                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValueFromMS();
                                                    }));
                                                    foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                    {
                                                        ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), "png", 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        // Every matching card row gets the same FValue with
                                                        // type png. imgType is never assigned on this
                                                        // branch, so the type column becomes ''.
                                                        img.DefaultImageSave(FValue.ToString(), "png", Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), Int32.Parse(returnStr.Split('#')[0]), Int32.Parse(returnStr.Split('#')[1]));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!DataEntryViewModel.ec.CardDbFieldLink[i].FolderString.Equals(""))
                                                {
                                                    imageFolder += DataEntryViewModel.ec.CardDbFieldLink[i].FolderString;
                                                    if (!imageFolder.EndsWith("\\")) imageFolder += "\\";
                                                }
                                                string sourcePath = imageFolder + dr[idx1].ToString();
                                                if (DataEntryViewModel.ec.CardDbFieldLink[i].imgformat != null) sourcePath += DataEntryViewModel.ec.CardDbFieldLink[i].imgformat[0].ToString();
                                                // Applies the same containment and existence check
                                                // before any copy.
                                                if (IsUnderImageFolder(imageFolder, sourcePath) && File.Exists(sourcePath))
                                                {
                                                    if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                    {
                                                        string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + Path.GetFileName(sourcePath);
                                                        string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                        using (var client = new WebClient())
                                                        {
                                                            try
                                                            {
                                                                client.DownloadFile(sourcePath, fNameDest);
                                                            }
                                                            catch
                                                            {
                                                                // When the copy fails, the source path is used and
                                                                // then stored as value.
                                                                fNameDest = sourcePath;
                                                            }
                                                        }
                                                        value = fNameDest;
                                                        foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                            try
                                                            {
                                                                img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), true);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        fName = sourcePath;
                                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                        {
                                                            GetFValue();
                                                        }));
                                                        foreach (DataRow recRow in Cards.SelectRecs(Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]), Int32.Parse(DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString()), key).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(recRow["recid"].ToString()), sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                            imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                            try
                                                            {
                                                                img.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1], Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), Int32.Parse(recRow["recid"].ToString()), true);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                            builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                        else
                                            builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'',")));

                                        builder.Append("Field_ImgType_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + imgType + "',")));
                                        #endregion
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "DATE")
                                    {
                                        try
                                        {
                                            value = DateTime.Parse(dr[idx1].ToString()).ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "LIST")
                                    {
                                        try
                                        {
                                            value = dr[idx1].ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append("Field_" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + " = " + (idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',")));
                                    }
                                }
                            }
                            if (!builder.ToString().Equals(""))
                            {
                                builder.Remove(builder.ToString().LastIndexOf(","), 1);
                                builder.Append(",ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',ModifiedBy='" + Project.CurrentUser + "' ");
                                builder.Append(" WHERE Field_" + DataEntryViewModel.ec.AccessLinkFieldsView[1].ToString() + "='" + key.Replace("'", "''") + "'");
                            }
                        }
                        else
                        {
                            // No existing row matches, so an INSERT is built exactly as in
                            // new-only mode.
                            inserted = true;
                            builder.Append("Insert into card_" + Convert.ToInt32(DataEntryViewModel.ec.SelectedViewACC[0]) + "(AddedDate, AddedBy,");
                            if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection.Equals("Oracle")) builder.Append("RecId,");
                            foreach (var rec in DataEntryViewModel.ec.CardDbFieldLink)
                            {
                                if (rec != null)
                                {
                                    string cardId = rec.CardId.ToString();
                                    builder.Append("Field_" + cardId + ",");
                                    if (rec.Type == "PHOTO" || rec.Type == "SIGNATURE") builder.Append("Field_ImgType_" + cardId + ",");
                                }
                            }
                            builder.Remove(builder.ToString().LastIndexOf(","), 1);
                            builder.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + Project.CurrentUser + "', ");
                            if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection.Equals("Oracle")) builder.Append(currentCardNumber.ToString() + ",");

                            // Builds the insert values as insert-all mode does.
                            for (int i = 0; i < DataEntryViewModel.ec.CardDbFieldLink.Count; i++)
                            {
                                if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "AUTO NUMBER")
                                {
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                    int step = 1;
                                    if (DataEntryViewModel.ec.DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DataEntryViewModel.ec.DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (nCounter != 0)
                                            DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue = DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue + step;
                                        builder.Append("'" + DataEntryViewModel.ec.CardDbFieldLink[i].AutoValue.ToString() + "',");
                                        nCounter++;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    int idx1 = DataEntryViewModel.ec.GetIndexAccess(DataEntryViewModel.ec.CardDbFieldLink[i]);
                                    DataEntryViewModel.ec.DEVM.PropertyDesignId = Convert.ToDecimal(DataEntryViewModel.ec.CardDbFieldLink[i].CardId);
                                    string casing = DataEntryViewModel.ec.DEVM.GetControlProp("CharacterCasing");
                                    string value = "";

                                    if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "TEXT")
                                    {
                                        if (idx1 != -1)
                                        {
                                            if (casing == "Normal" && idx1 >= 0) value = dr[idx1].ToString();
                                            if (casing == "Upper" && idx1 >= 0) value = dr[idx1].ToString().ToUpper();
                                            if (casing == "Lower" && idx1 >= 0) value = dr[idx1].ToString().ToLower();
                                        }
                                        builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "PHOTO" || DataEntryViewModel.ec.CardDbFieldLink[i].Type == "SIGNATURE")
                                    {
                                        string imageFolder = "";
                                        string imgType = "";
                                        #region "Photo or Signature"
                                        if (idx1 != -1)
                                        {
                                            if (!DataEntryViewModel.ec.CardDbFieldLink[i].ImageFolder)
                                            {
                                                if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    Random ran = new Random();
                                                    string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + ran.Next(10000, 9999999).ToString() + ran.Next(10000, 9999999).ToString() + ".png";
                                                    string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                    try
                                                    {
                                                        string returnStr = ImageProcess.GetBitmapFromByte((byte[])dr[idx1], fNameDest);
                                                        value = fNameDest;
                                                        ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                        img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, Int32.Parse(returnStr.Split('#')[0]), Int32.Parse(returnStr.Split('#')[1]));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // Bytes go through msFname to GetFValueFromMS.
                                                    // imgType is never assigned on this branch, so the
                                                    // type column gets ''.
                                                    msFname = new MemoryStream((byte[])dr[idx1]);
                                                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        GetFValueFromMS();
                                                    }));
                                                    ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, "png", 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    try
                                                    {
                                                        img.DefaultImageSave(FValue.ToString(), "png", Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (!DataEntryViewModel.ec.CardDbFieldLink[i].FolderString.Equals(""))
                                                {
                                                    imageFolder += DataEntryViewModel.ec.CardDbFieldLink[i].FolderString;
                                                    if (!imageFolder.EndsWith("\\")) imageFolder += "\\";
                                                }
                                                string sourcePath = imageFolder + dr[idx1].ToString();
                                                if (DataEntryViewModel.ec.CardDbFieldLink[i].imgformat != null) sourcePath += DataEntryViewModel.ec.CardDbFieldLink[i].imgformat[0].ToString();
                                                // Requires the file to resolve inside the folder and
                                                // exist, as in the other modes.
                                                if (IsUnderImageFolder(imageFolder, sourcePath) && File.Exists(sourcePath))
                                                {
                                                    if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                    {
                                                        string filename = currentCardNumber.ToString() + "-" + DataEntryViewModel.ec.CardDbFieldLink[i].CardId + "-" + Path.GetFileName(sourcePath);
                                                        string fNameDest = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + filename;
                                                        using (var client = new WebClient())
                                                        {
                                                            try
                                                            {
                                                                client.DownloadFile(sourcePath, fNameDest);
                                                            }
                                                            catch
                                                            {
                                                                fNameDest = sourcePath;
                                                            }
                                                        }
                                                        value = fNameDest;
                                                        ImageProcess.InsertImagePath(fNameDest, DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, filename.Split('.')[filename.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        imgType = filename.Split('.')[filename.Split('.').Length - 1];
                                                        try
                                                        {
                                                            img.DefaultImageSave(fNameDest, imgType, Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    else
                                                    {
                                                        fName = sourcePath;
                                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                        {
                                                            GetFValue();
                                                        }));
                                                        ImageProcess.InsertImagePath(FValue.ToString(), DataEntryViewModel.ec.CardDbFieldLink[i].CardId.ToString(), Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), 0, sourcePath.Split('.')[sourcePath.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        imgType = sourcePath.Split('.')[sourcePath.Split('.').Length - 1];
                                                        try
                                                        {
                                                            img.DefaultImageSave(FValue.ToString(), sourcePath.Split('.')[sourcePath.Split('.').Length - 1], Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()), Int32.Parse(DataEntryViewModel.ec.CardDbFieldLink[i].CardId), 0, true);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                            builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                        else
                                            builder.Append(idx1 == -1 ? "''," : "'',");

                                        builder.Append(idx1 == -1 ? "''," : ("'" + imgType + "',"));
                                        #endregion
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "DATE")
                                    {
                                        try
                                        {
                                            value = DateTime.Parse(dr[idx1].ToString()).ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                    }
                                    else if (DataEntryViewModel.ec.CardDbFieldLink[i].Type == "LIST")
                                    {
                                        try
                                        {
                                            value = dr[idx1].ToString();
                                        }
                                        catch
                                        {

                                        }
                                        builder.Append(idx1 == -1 ? "''," : ("'" + value.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                            // The record number moves on only after an INSERT has been built.
                            if (!builder.ToString().Equals(""))
                            {
                                builder.Remove(builder.ToString().LastIndexOf(","), 1);
                                builder.Append(")");
                                currentCardNumber = currentCardNumber + 1;
                            }
                        }
                        // Sends one statement per source row, either an UPDATE or an INSERT.
                        if (!builder.ToString().Equals("")) ExcelControls.DataEntryModel.SaveDataEntry(builder.ToString());

                        #region "Update Photo/Signature Id"
                        // Unlike new-only mode, this mode runs UpdateCardImages only after an
                        // insert.
                        if (inserted)
                            UpdateCardImages(Int32.Parse(DataEntryViewModel.ec.SelectedViewACC[0].ToString()));
                        #endregion
                        builder = new StringBuilder();
                        da1.Dispose();
                        delChangeVl chnge = new delChangeVl(ChangePValue);
                        // Computes the progress percentage as in the other modes.
                        pvalue = ((Sds.Tables[0].Rows.IndexOf(Srow) + 1) * 100) / total;
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            chnge.Invoke();
                        }));
                        ExcelControls.dsAccess.Tables[0].Rows.Clear();
                    }
                }
                // After any of the four modes, and also when AccessOverritesView[0] matches none
                // of them, the page is left on the UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ModalService.GoBackward(true);
                }));
            }
        }

        /// <summary>
        /// Returns true when path, made absolute, lies inside folder. Both are resolved with
        /// Path.GetFullPath, so . and .. parts are collapsed first. With folder C:\Pics,
        /// C:\Pics\a.jpg passes, while C:\Pics\..\x.jpg resolves to C:\x.jpg and fails.
        /// </summary>
        private static bool IsUnderImageFolder(string folder, string path)
        {
            // An empty folder means the cell holds the whole path, so no containment check is
            // made.
            if (string.IsNullOrEmpty(folder)) return true;
            try
            {
                string root = Path.GetFullPath(folder);
                // The trailing backslash stops a sibling such as C:\Pics2 from passing a prefix
                // test against C:\Pics.
                if (!root.EndsWith("\\")) root += "\\";
                // The prefix test ignores case.
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // A path that GetFullPath cannot handle, such as one with invalid characters,
                // counts as outside the folder.
                return false;
            }
        }
    }
}
