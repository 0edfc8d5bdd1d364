/*
 * Copies the rows of a chosen SQL Server table into a card table named card_<id>, fetching and
 * saving one source row at a time. onImportFromSql first checks the chosen unique field and each
 * field mapping, counts the source rows, and records an import entry with one child entry per
 * mapped column. Depending on the chosen overwrite mode, it then builds an INSERT or UPDATE
 * statement for each row and passes it to DataEntryModel.SaveDataEntry. Photo and signature fields
 * are saved as files under a Photos folder and registered through ImageProcess before their
 * statement is saved. The running maxRecord value and the AutoValue stored on each mapping carry
 * state from one row to the next.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Controls;
using MITANIA;
using System.Windows;
using MITANIA.FrontEnd.DataAccess;
using System.IO;
using System.Net;
using Microsoft.Office.Interop.Excel;
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.Model.Admin;
using Microsoft.Office.Interop.Excel;
using System.Net;
using System.Data.OleDb;
using System.Data.Sql;
using System.Data.SqlClient;

using System.Data.SQLite;
using System.Data.OracleClient;

#endregion
namespace MITANIA.FrontEnd.Model.Admin
{
    public partial class ExcelControls : ViewModelBase
    {

        /// <summary>
        /// Runs the whole import on the calling thread. It returns early without writing anything
        /// when the unique field is unset, a mapping fails validation or the source table is empty.
        /// It reads its inputs from class state: SelectedViewSql[0] supplies the numeric suffix of
        /// the card_ table, TableSelectedItem names the source table, SqlUniqueFieldsView[0] is the
        /// ordering column, SqlOverritesView[0] holds the mode text and SqlLinkFieldsView holds the
        /// match column and match field. Each row's statement is saved before the next row is
        /// fetched.
        /// </summary>
        public void onImportFromSql()
        {
            // MAX(RecId) of the target table gives the starting record id used for image file
            // names and image registrations. SelectedViewSql[0] is converted to an integer here,
            // so a non-numeric selection throws before any of the checks below run.
            System.Data.DataTable dtRecCount = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM card_" +
           Convert.ToInt32(SelectedViewSql[0]).ToString());
            // Starts at 1 for an empty table. MAX returns NULL, the cell's text is empty,
            // int.Parse throws and the empty catch keeps this default. With MAX(RecId) = 41, the
            // first imported row is tagged 42.
            int maxRecord = 1;
            try
            {
                maxRecord = int.Parse(dtRecCount.Rows[0][0].ToString()) + 1;
            }
            catch
            {
            }

            // If the first entry still equals the prompt text, no ordering column was picked.
            // Every ROW_NUMBER query below needs one, so the import stops before either database
            // is touched.
            if (SqlUniqueFieldsView[0].ToString().Equals("Please select Primary/Unique Field"))
            {
                // The wording of this message differs slightly from the prompt text it is checked
                // against.
                System.Windows.Forms.MessageBox.Show("Please select the Primary/Unique Field");
                return;
            }
            // AUTO NUMBER mappings are skipped because their values are generated, not read from a
            // source column.
            foreach (ExcelColumnValue1 item in CardDbFieldLinkSql.FindAll(c => c.Type != "AUTO NUMBER"))
            {
                // The double negation reduces to one rule: fail when Validation is false and the
                // field is either mandatory or of type Int. Validation false, Mandatory "NO",
                // DataType "Int" fails. Validation false, Mandatory "NO", DataType "Text" passes.
                // Validation true always passes.
                String validationMSG = !(!item.Validation && (item.Mandatory == "YES" || item.DataType == "Int")) ? "" : "Validation Failed for " + item.CardFieldName;

                // Only the first failing mapping is reported, and the method returns before
                // anything is imported.
                if (validationMSG != "")
                {
                    MessageBox.Show(validationMSG, "LORVOTO");
                    return;
                }
            }
            // The builder collects one statement at a time and is replaced after each row, so each
            // SaveDataEntry call receives exactly one statement.
            StringBuilder sql = new StringBuilder();

            // This single connection object serves both the count and every per-row fetch below.
            // Each use opens and closes it explicitly.
            SqlConnection conn = new SqlConnection(SqlConStr);
            // Counts the source rows so the loops below know how many row numbers to request.
            SqlCommand selectSqlCommand = new SqlCommand("Select ISNULL(count(*),0) FROM " + TableSelectedItem["TABLE_NAME"].ToString(), conn);


            conn.Open();
            SqlDataReader dataReader = selectSqlCommand.ExecuteReader();
            int count = 0;

            // COUNT(*) returns one row even for an empty table, so count comes from that row
            // whenever the read succeeds.
            if (dataReader.Read())
                count = int.Parse(dataReader[0].ToString());
            conn.Close();
            // An empty source table ends the method with no message and no import entry recorded.
            if (count < 1)
                return;

            // The id returned here ties together the per-field entries that InsertSqlChild adds in
            // the loop that follows. Both arguments are parsed from the first selected entries and
            // must be numeric text.
            int lastImportId = UpdateLastImportSql(int.Parse(PrjSelectedViewSql[0].ToString()), int.Parse(SelectedViewSql[0].ToString()));
            // Records which source column feeds which card field. Mappings whose column index
            // comes back as -1 are not recorded.
            for (int j = 0; j < CardDbFieldLinkSql.Count; j++)
            {
                ExcelColumnValue1 cardDBFieldLink = CardDbFieldLinkSql[j];

                // Null mappings are skipped here and in the column lists below.
                if (cardDBFieldLink != null)
                {
                    String cardFieldId = cardDBFieldLink.CardId.ToString();
                    // The returned index is used to read a column name from dsSql.Tables[0]. At
                    // this point dsSql holds whatever dataset the class had before this method
                    // ran, because the row loops replace it only later. -1 is treated as unmapped.
                    int ColumnIndex = GetIndexSql(CardDbFieldLinkSql[j]);
                    if (ColumnIndex != -1)
                    {
                        // Image mappings store a composite text describing where their files come
                        // from. Every other non-auto type stores just the source column name.
                        if (CardDbFieldLinkSql[j].Type == "PHOTO" ||
                            CardDbFieldLinkSql[j].Type == "SIGNATURE")
                        {
                            // path starts empty, so photoPath is just FolderString with a trailing
                            // backslash added when it lacks one.
                            String path = "";
                            String photoAssignPath;
                            // ImageFolder means the source column holds file names to be looked up
                            // in a folder rather than the image bytes themselves.
                            if (CardDbFieldLinkSql[j].ImageFolder)
                            {
                                String photoPath = path + CardDbFieldLinkSql[j].FolderString;
                                if (!photoPath.EndsWith(@"\"))
                                    photoPath = photoPath + @"\";
                                // For folder-based images, the stored text joins the folder, a
                                // fixed marker string and the source column name. Folder "D:\Pics"
                                // and column "Code" give "D:\Pics\", then the marker, then "Code".
                                photoAssignPath = photoPath + "#############@@@@@@@@@@@@" + dsSql.Tables[0].Columns[ColumnIndex].ColumnName;

                                // When a format is set, the marker and the first imgformat element
                                // are appended after the column name.
                                if (CardDbFieldLinkSql[j].imgformat != null)
                                    photoAssignPath = photoAssignPath + "#############@@@@@@@@@@@@" + CardDbFieldLinkSql[j].imgformat[0].ToString();

                            }
                            else
                                photoAssignPath = dsSql.Tables[0].Columns[ColumnIndex].ColumnName;
                            // Image mappings without a folder store only the column name, since
                            // their bytes are read straight from the row.
                            InsertSqlChild(lastImportId, int.Parse(cardFieldId), photoAssignPath);
                        }
                        else
                            if (CardDbFieldLinkSql[j].Type != "AUTO NUMBER")
                                InsertSqlChild(lastImportId, int.Parse(cardFieldId), dsSql.Tables[0].Columns[ColumnIndex].ColumnName);
                    }
                }
            }
            // One ImageProcess instance is reused for DefaultImageSave across all rows.
            // GetBitmapFromByte and InsertImagePath are called on the type itself.
            ImageProcess imgProcess = new ImageProcess();
            // The branch is chosen by the exact text of the first mode entry. Text that matches
            // none of the four branches imports nothing but still reaches the success message at
            // the end.
            if (SqlOverritesView[0].ToString().Equals("Import All Records As New Records"))
            {
                // Each pass imports source row number i+1, so a 3-row table issues queries with
                // Row=1, Row=2 and Row=3.
                for (var i = 0; i < count; i++)
                {
                    // The counter shown is zero-based, so the first row displays "Importing Record
                    // 0 of 3".
                    p1.label2.Content = "Importing Record " + i.ToString() + " of " + count.ToString(); ;

                    // ROW_NUMBER over the unique field gives each row a position, which lets one
                    // query fetch exactly one row. The derived table puts Row in front of the
                    // source columns, so Row is the first column of the filled table.
                    SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " +
                    SqlUniqueFieldsView[0].ToString() +
                    ") AS Row, * FROM " +
                    TableSelectedItem["TABLE_NAME"].ToString() + " ) us WHERE Row=" + (i + 1).ToString(), conn);
                    // The connection is opened before Fill so the adapter uses it as it is. It is
                    // closed again right after the fetch, before any image work or saving.
                    conn.Open();
                    // A fresh DataSet per row means Tables[0] holds only this row. The class field
                    // dsSql is replaced, so code that reads dsSql later sees the most recently
                    // fetched row.
                    dsSql = new DataSet();
                    try
                    {
                        da.Fill(dsSql);
                    }
                    catch (Exception ex)
                    {
                        // On a failed fill, the code waits 400 ms and tries once more. A second
                        // failure closes the connection and rethrows, which ends the import with
                        // earlier rows already saved.
                        while (true)
                        {
                            // The event is never set, so WaitOne simply blocks for its full 400 ms
                            // timeout before the second fill.
                            try
                            {
                                (new System.Threading.ManualResetEvent(false)).WaitOne(400);

                                da.Fill(dsSql);
                                // break leaves the while loop once the second attempt succeeds, so
                                // the loop body runs at most once.
                                break;
                            }
                            catch
                            {
                                conn.Close();
                                throw;
                            }
                        }
                    }

                    conn.Close();
                    // Precondition: the requested row number must still exist. This holds while
                    // the source table keeps at least count rows for the whole import.
                    DataRow dataRow = dsSql.Tables[0].Rows[0];


                    // The column list is AddedDate, AddedBy, then one Field_<CardId> per non-null
                    // mapping, plus an extra Field_ImgType_<CardId> after each PHOTO or SIGNATURE.
                    // Mappings 5 (TEXT) and 7 (PHOTO) give (AddedDate,
                    // AddedBy,Field_5,Field_7,Field_ImgType_7.
                    sql.Append("Insert into card_" + Convert.ToInt32(SelectedViewSql[0]).ToString() + "(AddedDate, AddedBy,");

                    // The order of column names here must follow the order in which the value loop
                    // below appends values, because the INSERT pairs them by position.
                    foreach (ExcelColumnValue1 cardDBFieldLink in CardDbFieldLinkSql)
                    {
                        if (cardDBFieldLink != null)
                        {
                            String cardFieldId = cardDBFieldLink.CardId.ToString();

                            sql.Append("Field_" + cardFieldId + ",");
                            if (cardDBFieldLink.Type == "PHOTO" || cardDBFieldLink.Type == "SIGNATURE")
                            {
                                sql.Append("Field_ImgType_" + cardFieldId + ",");
                            }
                        }
                    }

                    // Drops the comma after the last column name before the list is closed.
                    sql.Remove(sql.ToString().LastIndexOf(","), 1);
                    sql.Append(")Values(");
                    // AddedDate is written as a quoted yyyy-MM-dd HH:mm:ss string in local time,
                    // followed by the current user's name as AddedBy.
                    sql.Append(@"'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"','" + Project.CurrentUser + "',");
                    // retVal is shared by the whole value loop and is reset to empty for each
                    // non-auto field before use.
                    var retVal = "";
                    for (var j = 0; j < CardDbFieldLinkSql.Count; j++)
                    {
                        // AUTO NUMBER values come from the mapping's AutoValue, never from the
                        // source row.
                        if (CardDbFieldLinkSql[j].Type == "AUTO NUMBER")
                        {
                            // The step defaults to 1 and is replaced by the Step property whenever
                            // that property is non-empty.
                            int step = 1;
                            DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                            if (DEVM.GetControlProp("Step") != "")
                                step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                            try
                            {
                                // The first row uses AutoValue unchanged, and each later row adds
                                // the step first. AutoValue lives on the shared mapping object, so
                                // the increase carries over to the next row. AutoValue 100 with
                                // step 5 gives 100, 105 and 110 for three rows.
                                if (i != 0)
                                    CardDbFieldLinkSql[j].AutoValue = CardDbFieldLinkSql[j].AutoValue + step;
                                sql.Append("'" + CardDbFieldLinkSql[j].AutoValue.ToString() + "',");
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        else
                        {
                            // columnIndexSql indexes directly into dataRow. A value of -1 makes
                            // the field's value an empty string in every branch below.
                            int columnIndexSql = GetIndexSql(CardDbFieldLinkSql[j]);

                            DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                            // CharacterCasing decides how TEXT values are taken. Normal keeps the
                            // text as it is, Upper and Lower convert it, and any other value
                            // leaves retVal empty.
                            string casting = DEVM.GetControlProp("CharacterCasing");
                            retVal = "";
                            if (CardDbFieldLinkSql[j].Type == "TEXT")
                            {
                                if (casting == "Normal")
                                    if (columnIndexSql >= 0)
                                        retVal = dataRow[columnIndexSql].ToString();
                                if (casting == "Upper")
                                    if (columnIndexSql >= 0)
                                        retVal = dataRow[columnIndexSql].ToString().ToUpper();
                                if (casting == "Lower")
                                    if (columnIndexSql >= 0)
                                        retVal = dataRow[columnIndexSql].ToString().ToLower();
                                // Single quotes are doubled so the value can sit inside a quoted
                                // SQL literal, turning O'Neil into O''Neil.
                                retVal = retVal.Replace("'", "''");
                                sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal + "',");

                            }
                            else if (CardDbFieldLinkSql[j].Type == "PHOTO" ||
                                    CardDbFieldLinkSql[j].Type == "SIGNATURE")
                            {
                                // fileType stays empty unless an image file is actually saved.
                                // After this block, retVal and fileType are written as the field
                                // value and the ImgType value.
                                string path = "";
                                String fileType = "";
                                // Without ImageFolder, the cell must hold image bytes. If the cast
                                // to byte[] fails, for example on a null cell or index -1, the
                                // empty catch leaves retVal and fileType empty.
                                if (!CardDbFieldLinkSql[j].ImageFolder)
                                {
                                    Random random = new Random();
                                    // The file name is maxRecord, a dash, the CardId, a dash, then
                                    // two random numbers of 5 to 7 digits each, ending in .png.
                                    // For maxRecord 42 and CardId 7 it reads 42-7-<digits>.png. A
                                    // new Random is created for every image.
                                    String strRandom = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + random.Next(10000, 9999999).ToString() + random.Next(10000, 9999999).ToString() + ".png";

                                    // Files are placed in the Photos subfolder of the
                                    // application's base directory.
                                    String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + strRandom;

                                    try
                                    {
                                        // GetBitmapFromByte writes the file to SavePath and
                                        // returns text that is split on '#'. The first two parts
                                        // are parsed as integers and passed on to
                                        // DefaultImageSave.
                                        String[] img = ImageProcess.GetBitmapFromByte((byte[])dataRow[columnIndexSql], SavePath).Split('#');
                                        retVal = SavePath;
                                        // The image is registered against record id maxRecord, the
                                        // id this method counts forward from MAX(RecId)+1.
                                        ImageProcess.InsertImagePath(SavePath,
                                        CardDbFieldLinkSql[j].CardId.ToString(),
                                        int.Parse(SelectedViewSql[0].ToString()),
                                        maxRecord,
                                        strRandom.Split('.')[strRandom.Split('.').Length - 1],
                                        0,
                                        0,
                                        1,
                                        0,
                                        0,
                                        1,
                                        0,
                                        0,
                                        0,
                                        0,
                                        0,
                                        0,
                                        0,
                                        0, true);
                                        // The extension is the text after the last dot of the
                                        // generated name, so it is always png in this branch.
                                        fileType = strRandom.Split('.')[strRandom.Split('.').Length - 1];
                                        imgProcess.DefaultImageSave(SavePath, fileType,
                                        int.Parse(SelectedViewSql[0].ToString()),
                                        int.Parse(CardDbFieldLinkSql[j].CardId), maxRecord, int.Parse(img[0]), int.Parse(img[1]));
                                    }
                                    catch
                                    {
                                    }

                                }
                                else
                                {
                                    // An empty FolderString leaves path empty, so the cell value
                                    // alone is used as the file path.
                                    if (!CardDbFieldLinkSql[j].FolderString.Equals(""))
                                    {
                                        path = path + CardDbFieldLinkSql[j].FolderString;
                                        if (!path.EndsWith(@"\"))
                                            path = path + @"\";
                                    }

                                    // The source path is the folder, then the cell text, then the
                                    // first imgformat element if one is set. FolderString "C:\Img"
                                    // and cell "A12" with no imgformat give "C:\Img\A12".
                                    String sPath = path + (columnIndexSql >= 0 ? dataRow[columnIndexSql].ToString() : "");
                                    if (CardDbFieldLinkSql[j].imgformat != null)
                                        sPath = sPath + CardDbFieldLinkSql[j].imgformat[0].ToString();

                                    // A missing file is skipped without any message, leaving
                                    // retVal and fileType empty for this field.
                                    if (File.Exists(sPath))
                                    {
                                        // The copy is named maxRecord-CardId-<source file name>.
                                        // For record 42 and field 7, "C:\Img\A12.jpg" becomes
                                        // "42-7-A12.jpg".
                                        String photoFileName = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + sPath.Split('\\')[sPath.Split('\\').Length - 1];

                                        String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + photoFileName;

                                        using (WebClient webClient = new WebClient())
                                        {
                                            try
                                            {
                                                // WebClient.DownloadFile also accepts a local or UNC
                                                // path, so it copies the source file into Photos.
                                                webClient.DownloadFile(sPath, SavePath);
                                            }
                                            catch
                                            {
                                                // If the first copy fails, a second name with 000
                                                // inserted before the CardId is tried. A failure of
                                                // this second copy is not caught and ends the
                                                // import.
                                                photoFileName = maxRecord.ToString() + "-000" + CardDbFieldLinkSql[j].CardId + "-" + sPath.Split('\\')[sPath.Split('\\').Length - 1];
                                                SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + photoFileName;
                                                webClient.DownloadFile(sPath, SavePath);
                                            }
                                        }

                                        // The card field stores the path of the copied file, not
                                        // the source path.
                                        retVal = SavePath;
                                        ImageProcess.InsertImagePath(SavePath,
                                        CardDbFieldLinkSql[j].CardId.ToString(),
                                        int.Parse(SelectedViewSql[0].ToString()), maxRecord,
                                        photoFileName.Split('.')[photoFileName.Split('.').Length - 1],
                                        0, 0, 1, 0, 0, 1, 0,
                                        0, 0, 0, 0, 0, 0, 0, true);
                                        // fileType is the text after the last dot of the file
                                        // name, for example jpg. A name with no dot yields the
                                        // whole name.
                                        fileType = photoFileName.Split('.')[photoFileName.Split('.').Length - 1];
                                        try
                                        {
                                            // This DefaultImageSave overload takes a flag instead
                                            // of the two integers from GetBitmapFromByte. Its
                                            // failures are ignored, so the field is still saved
                                            // with the copied path.
                                            imgProcess.DefaultImageSave(SavePath, fileType,
                                           int.Parse(SelectedViewSql[0].ToString()),
                                            int.Parse(CardDbFieldLinkSql[j].CardId), maxRecord, true);

                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                // Image fields always add two values, the stored path and the file
                                // type, matching the Field_ and Field_ImgType_ pair in the column
                                // list. A -1 index gives two empty strings.
                                sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',");
                                sql.Append((columnIndexSql == -1) ? "''," : "'" + fileType.Replace("'", "''") + "',");
                            }
                            else if (CardDbFieldLinkSql[j].Type == "DATE")
                            {
                                try
                                {
                                    // DateTime.Parse reads the cell in the current culture, and
                                    // ToString writes it back in that culture's default format. An
                                    // unparsable cell or index -1 throws here and leaves retVal
                                    // empty.
                                    retVal = DateTime.Parse(dataRow[columnIndexSql].ToString()).ToString();
                                }
                                catch
                                {
                                }
                                sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',");
                            }

                        }
                    }


                    // Removes the comma after the last value so the statement can be closed with
                    // ");".
                    sql.Remove(sql.ToString().LastIndexOf(","), 1);
                    sql.Append(");");

                    // The finished INSERT for this row is handed to SaveDataEntry before the next
                    // row is fetched.
                    DataEntryModel.SaveDataEntry(sql.ToString());
                    // Integer division gives the share of rows finished before this one. With
                    // count 4 the values are 0, 25, 50 and 75, so the bar does not reach 100
                    // inside the loop.
                    p1.ProgressStts = i * 100 / count;
                    sql = new StringBuilder();
                    // Advanced once per inserted row, so images in the next row are tagged with
                    // the next record id.
                    maxRecord++;
                    // Empties the fetched table. The next pass replaces dsSql with a new DataSet
                    // anyway.
                    dsSql.Tables[0].Rows.Clear();
                }
            }
            else if (SqlOverritesView[0].ToString().Equals("Import New Records Only"))
            {
                // SqlLinkFieldsView[1] holds the card field id used for matching, and "0" means
                // none is chosen. All three matching modes stop here without importing when it is
                // unset.
                if (SqlLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Unlike the first mode, this loop updates neither the progress text nor the
                // percentage.
                for (var i = 0; i < count; i++)
                {
                    // Rows are fetched one at a time by ROW_NUMBER over the unique field, exactly
                    // as in the first mode.
                    SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " +
                    SqlUniqueFieldsView[0].ToString() +
                    ") AS Row, * FROM " +
                    TableSelectedItem["TABLE_NAME"].ToString() + " ) us WHERE Row=" + (i + 1).ToString(), conn);
                    // The connection is open only for the fetch and is closed before the existence
                    // check and any saving.
                    conn.Open();
                    dsSql = new DataSet();
                    DataRow dataRow;
                    // Fill is retried at most once after a 400 ms wait. A second failure closes
                    // the connection and rethrows.
                    try
                    {
                        da.Fill(dsSql);
                    }
                    catch (Exception ex)
                    {
                        while (true)
                        {
                            try
                            {
                                (new System.Threading.ManualResetEvent(false)).WaitOne(400);

                                da.Fill(dsSql);
                                break;
                            }
                            catch
                            {
                                conn.Close();
                                throw;
                            }
                        }
                    }

                    conn.Close();
                    dataRow = dsSql.Tables[0].Rows[0];
                    // The match column name is the text after the last '>' of
                    // SqlLinkFieldsView[0], so "Source>CustNo" gives CustNo. With no '>',
                    // LastIndexOf returns -1 and the whole text is used.
                    string testValue = dataRow[SqlLinkFieldsView[0].ToString().Substring(SqlLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();

                    // Rows whose match value already exists in the chosen card field are skipped
                    // entirely. Only new values produce an INSERT.
                    if (!Cards.IsExistsCardId(Convert.ToInt32(SelectedViewSql[0]), Int32.Parse(SqlLinkFieldsView[1].ToString()), testValue))
                    {

                        // The column list is built the same way as in the first mode, and its
                        // order must keep pace with the value loop below.
                        sql.Append("Insert into card_" + Convert.ToInt32(SelectedViewSql[0]).ToString() + "(AddedDate, AddedBy,");
                        foreach (ExcelColumnValue1 cardDBFieldLink in CardDbFieldLinkSql)
                        {
                            if (cardDBFieldLink != null)
                            {
                                String cardFieldId = cardDBFieldLink.CardId.ToString();

                                sql.Append("Field_" + cardFieldId + ",");
                                if (cardDBFieldLink.Type == "PHOTO" || cardDBFieldLink.Type == "SIGNATURE")
                                {
                                    sql.Append("Field_ImgType_" + cardFieldId + ",");
                                }
                            }
                        }

                        sql.Remove(sql.ToString().LastIndexOf(","), 1);
                        // The closing parenthesis, the Values keyword, AddedDate and AddedBy are
                        // appended in one step here.
                        sql.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"','" + Project.CurrentUser + "',");

                        for (var j = 0; j < CardDbFieldLinkSql.Count; j++)
                        {
                            if (CardDbFieldLinkSql[j].Type == "AUTO NUMBER")
                            {
                                int step = 1;
                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                if (DEVM.GetControlProp("Step") != "")
                                    step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                try
                                {
                                    // i counts source rows, not inserted rows. If row 0 is skipped
                                    // as existing, the first inserted row already gets AutoValue
                                    // plus step: AutoValue 100 with step 5 gives 105.
                                    if (i != 0)
                                        CardDbFieldLinkSql[j].AutoValue = CardDbFieldLinkSql[j].AutoValue + step;
                                    sql.Append("'" + CardDbFieldLinkSql[j].AutoValue.ToString() + "',");
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            else
                            {
                                int columnIndexSql = GetIndexSql(CardDbFieldLinkSql[j]);
                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                string casting = DEVM.GetControlProp("CharacterCasing");
                                // retVal is local to each field here, so it starts empty every
                                // time.
                                string retVal = "";
                                if (CardDbFieldLinkSql[j].Type == "TEXT")
                                {
                                    if (casting == "Normal")
                                        if (columnIndexSql >= 0)
                                            retVal = dataRow[columnIndexSql].ToString();
                                    if (casting == "Upper")
                                        if (columnIndexSql >= 0)
                                            retVal = dataRow[columnIndexSql].ToString().ToUpper();
                                    if (casting == "Lower")
                                        if (columnIndexSql >= 0)
                                            retVal = dataRow[columnIndexSql].ToString().ToLower();
                                    retVal = retVal.Replace("'", "''");
                                    // As in the first mode, an unmapped TEXT field becomes an
                                    // empty string rather than being dropped, which keeps the
                                    // values aligned with the column list.
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal + "',");
                                }
                                else if (CardDbFieldLinkSql[j].Type == "PHOTO" ||
                                        CardDbFieldLinkSql[j].Type == "SIGNATURE")
                                {
                                    string path = "";
                                    String fileType = "";
                                    if (!CardDbFieldLinkSql[j].ImageFolder)
                                    {
                                        Random random = new Random();
                                        // maxRecord advances only for inserted rows, so files from
                                        // consecutive inserts differ in their leading number as
                                        // well as in the random part.
                                        String strRandom = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + random.Next(10000, 9999999).ToString() + random.Next(10000, 9999999).ToString() + ".png";

                                        String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + strRandom;

                                        try
                                        {
                                            // A null cell, a non-byte value or index -1 throws
                                            // here, and the catch below leaves this field's path
                                            // and type empty.
                                            String[] img = ImageProcess.GetBitmapFromByte((byte[])dataRow[columnIndexSql], SavePath).Split('#');
                                            retVal = SavePath;
                                            ImageProcess.InsertImagePath(SavePath,
                                            CardDbFieldLinkSql[j].CardId.ToString(),
                                            int.Parse(SelectedViewSql[0].ToString()),
                                            maxRecord,
                                            strRandom.Split('.')[strRandom.Split('.').Length - 1],
                                            0,
                                            0,
                                            1,
                                            0,
                                            0,
                                            1,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0, true);
                                            fileType = strRandom.Split('.')[strRandom.Split('.').Length - 1];
                                            imgProcess.DefaultImageSave(SavePath, fileType,
                                            int.Parse(SelectedViewSql[0].ToString()),
                                            int.Parse(CardDbFieldLinkSql[j].CardId), maxRecord, int.Parse(img[0]), int.Parse(img[1]));
                                        }
                                        catch
                                        {
                                        }

                                    }
                                    else
                                    {
                                        if (!CardDbFieldLinkSql[j].FolderString.Equals(""))
                                        {
                                            path = path + CardDbFieldLinkSql[j].FolderString;
                                            if (!path.EndsWith(@"\"))
                                                path = path + @"\";
                                        }

                                        String sPath = path + (columnIndexSql >= 0 ? dataRow[columnIndexSql].ToString() : "");
                                        if (CardDbFieldLinkSql[j].imgformat != null)
                                            sPath = sPath + CardDbFieldLinkSql[j].imgformat[0].ToString();

                                        // A missing source file leaves the path and type empty
                                        // without stopping the row.
                                        if (File.Exists(sPath))
                                        {
                                            String photoFileName = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + sPath.Split('\\')[sPath.Split('\\').Length - 1];

                                            String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + photoFileName;

                                            using (WebClient webClient = new WebClient())
                                            {
                                                // This branch has no fallback name, so a failed copy
                                                // propagates out of the method and stops the import.
                                                webClient.DownloadFile(sPath, SavePath);
                                            }

                                            retVal = SavePath;
                                            ImageProcess.InsertImagePath(SavePath,
                                            CardDbFieldLinkSql[j].CardId.ToString(),
                                            int.Parse(SelectedViewSql[0].ToString()), maxRecord,
                                            photoFileName.Split('.')[photoFileName.Split('.').Length - 1],
                                            0, 0, 1, 0, 0, 1, 0,
                                            0, 0, 0, 0, 0, 0, 0, true);
                                            fileType = photoFileName.Split('.')[photoFileName.Split('.').Length - 1];
                                            try
                                            {

                                                // Only this DefaultImageSave call is guarded. A
                                                // failing InsertImagePath still ends the import.
                                                imgProcess.DefaultImageSave(SavePath, fileType,
                                               int.Parse(SelectedViewSql[0].ToString()),
                                                int.Parse(CardDbFieldLinkSql[j].CardId), maxRecord, true);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',");
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + fileType.Replace("'", "''") + "',");
                                }
                                else if (CardDbFieldLinkSql[j].Type == "DATE")
                                {
                                    try
                                    {
                                        retVal = DateTime.Parse(dataRow[columnIndexSql].ToString()).ToString();
                                    }
                                    catch
                                    {
                                    }
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',");
                                }

                            }
                        }
                        // The builder is never empty once this INSERT branch has run, so the
                        // trailing comma is always trimmed and maxRecord is always advanced here.
                        if (!sql.ToString().Equals(""))
                        {
                            sql.Remove(sql.ToString().LastIndexOf(","), 1);
                            sql.Append(");");
                            maxRecord++;
                        }


                    }

                    // Skipped rows leave the builder empty, so nothing is sent for them.
                    if (!sql.ToString().Equals(""))
                        DataEntryModel.SaveDataEntry(sql.ToString());
                    sql = new StringBuilder();
                    // The adapter is disposed after every row in this mode and the later ones,
                    // while the connection object is kept for the next fetch.
                    da.Dispose();
                    dsSql.Tables[0].Rows.Clear();
                }
            }
            else if (SqlOverritesView[0].ToString().Equals("Update Existing Records Only"))
            {
                // The update mode needs a match field as well, since the WHERE clause below is
                // built from it.
                if (SqlLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The loop walks every source row but writes only for those whose match value
                // already exists in the card table.
                for (var i = 0; i < count; i++)
                {

                    SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " +
                    SqlUniqueFieldsView[0].ToString() +
                    ") AS Row, * FROM " +
                    TableSelectedItem["TABLE_NAME"].ToString() + " ) us WHERE Row=" + (i + 1).ToString(), conn);

                    conn.Open();
                    dsSql = new DataSet();
                    DataRow dataRow;
                    try
                    {
                        da.Fill(dsSql);
                    }
                    catch (Exception ex)
                    {
                        while (true)
                        {
                            try
                            {
                                (new System.Threading.ManualResetEvent(false)).WaitOne(400);

                                da.Fill(dsSql);
                                break;
                            }
                            catch
                            {
                                conn.Close();
                                throw;
                            }
                        }
                    }

                    conn.Close();
                    dataRow = dsSql.Tables[0].Rows[0];
                    // The match value is read once per row and reused for the existence check, the
                    // record lookups for images and the WHERE clause.
                    string testValue = dataRow[SqlLinkFieldsView[0].ToString().Substring(SqlLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();


                    // Only rows whose match value is already present produce an UPDATE. New values
                    // are ignored in this mode.
                    if (Cards.IsExistsCardId(Convert.ToInt32(SelectedViewSql[0]), Int32.Parse(SqlLinkFieldsView[1].ToString()), testValue))
                    {

                        // SET entries are appended one by one, each followed by a comma that is
                        // trimmed after the loop.
                        sql.Append("UPDATE card_" + Convert.ToInt32(SelectedViewSql[0]).ToString() + " SET ");

                        for (var j = 0; j < CardDbFieldLinkSql.Count; j++)
                        {
                            // The match field itself and AUTO NUMBER fields are left out of SET,
                            // so existing keys and generated numbers are not overwritten.
                            if (SqlLinkFieldsView[1].ToString() != CardDbFieldLinkSql[j].CardId && CardDbFieldLinkSql[j].Type != "AUTO NUMBER")
                            {
                                if (CardDbFieldLinkSql[j].Type == "AUTO NUMBER")
                                {
                                    int step = 1;
                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                    if (DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (i != 0)
                                            CardDbFieldLinkSql[j].AutoValue = CardDbFieldLinkSql[j].AutoValue + step;
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = '" + CardDbFieldLinkSql[j].AutoValue.ToString() + "',");
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                else
                                {
                                    int columnIndexSql = GetIndexSql(CardDbFieldLinkSql[j]);
                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                    string casting = DEVM.GetControlProp("CharacterCasing");
                                    string retVal = "";
                                    if (CardDbFieldLinkSql[j].Type == "TEXT")
                                    {
                                        if (casting == "Normal")
                                            if (columnIndexSql >= 0)
                                                retVal = dataRow[columnIndexSql].ToString();
                                        if (casting == "Upper")
                                            if (columnIndexSql >= 0)
                                                retVal = dataRow[columnIndexSql].ToString().ToUpper();
                                        if (casting == "Lower")
                                            if (columnIndexSql >= 0)
                                                retVal = dataRow[columnIndexSql].ToString().ToLower();
                                        retVal = retVal.Replace("'", "''");
                                        // Each SET entry reads Field_<CardId> = '<value>'. A
                                        // mapping with index -1 sets its field to an empty string.
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + retVal + "',"));

                                    }
                                    else if (CardDbFieldLinkSql[j].Type == "PHOTO" ||
                                            CardDbFieldLinkSql[j].Type == "SIGNATURE")
                                    {
                                        string path = "";
                                        String fileType = "";
                                        if (!CardDbFieldLinkSql[j].ImageFolder)
                                        {
                                            Random random = new Random();
                                            // maxRecord is not advanced in this mode, so generated
                                            // names here share the same leading number and differ
                                            // only in their random part.
                                            String strRandom = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + random.Next(10000, 9999999).ToString() + random.Next(10000, 9999999).ToString() + ".png";

                                            String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + strRandom;

                                            try
                                            {
                                                String[] img = ImageProcess.GetBitmapFromByte((byte[])dataRow[columnIndexSql], SavePath).Split('#');
                                                retVal = SavePath;
                                                // Cards.SelectRecs returns the existing records that
                                                // carry the match value. The image is registered and
                                                // saved once for each of them, using that record's
                                                // recid instead of maxRecord.
                                                foreach (DataRow cardDataRow in Cards.SelectRecs(Convert.ToInt32(SelectedViewSql[0]), Int32.Parse(SqlLinkFieldsView[1].ToString()), testValue).Rows)
                                                {

                                                    ImageProcess.InsertImagePath(SavePath,
                                                    CardDbFieldLinkSql[j].CardId.ToString(),
                                                    int.Parse(SelectedViewSql[0].ToString()),
                                                    int.Parse(cardDataRow["recid"].ToString()),
                                                    strRandom.Split('.')[strRandom.Split('.').Length - 1],
                                                    0,
                                                    0,
                                                    1,
                                                    0,
                                                    0,
                                                    1,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0, true);
                                                    fileType = strRandom.Split('.')[strRandom.Split('.').Length - 1];
                                                    // The two integers parsed from GetBitmapFromByte's
                                                    // result are passed on for every matching record.
                                                    imgProcess.DefaultImageSave(SavePath, fileType,
                                                    int.Parse(SelectedViewSql[0].ToString()),
                                                    int.Parse(CardDbFieldLinkSql[j].CardId), int.Parse(cardDataRow["recid"].ToString()), int.Parse(img[0]), int.Parse(img[1]));
                                                }
                                            }
                                            catch
                                            {
                                            }

                                        }
                                        else
                                        {
                                            if (!CardDbFieldLinkSql[j].FolderString.Equals(""))
                                            {
                                                path = path + CardDbFieldLinkSql[j].FolderString;
                                                if (!path.EndsWith(@"\"))
                                                    path = path + @"\";
                                            }
                                            // The source path is built as in the insert modes: the
                                            // folder with a trailing backslash, the cell text,
                                            // then the first imgformat element if one is set.
                                            String sPath = path + (columnIndexSql >= 0 ? dataRow[columnIndexSql].ToString() : "");
                                            if (CardDbFieldLinkSql[j].imgformat != null)
                                                sPath = sPath + CardDbFieldLinkSql[j].imgformat[0].ToString();

                                            if (File.Exists(sPath))
                                            {
                                                // The copied file name still starts with maxRecord,
                                                // even though the image is attached to existing
                                                // records.
                                                String photoFileName = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + sPath.Split('\\')[sPath.Split('\\').Length - 1];

                                                String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + photoFileName;

                                                using (WebClient webClient = new WebClient())
                                                {
                                                    try
                                                    {
                                                        webClient.DownloadFile(sPath, SavePath);
                                                    }
                                                    catch
                                                    {
                                                        try
                                                        {
                                                            // The fallback puts 000 in front of the whole file
                                                            // name. If that copy also fails, the error is
                                                            // ignored and SavePath keeps the fallback path,
                                                            // which is then stored.
                                                            SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\000" + photoFileName;
                                                            webClient.DownloadFile(sPath, SavePath);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }

                                                retVal = SavePath;
                                                // Registration and default save repeat for each
                                                // existing record that matches, so one copied file
                                                // can be attached to several records.
                                                foreach (DataRow cardDataRow in Cards.SelectRecs(Convert.ToInt32(SelectedViewSql[0]), Int32.Parse(SqlLinkFieldsView[1].ToString()), testValue).Rows)
                                                {

                                                    ImageProcess.InsertImagePath(SavePath,
                                                    CardDbFieldLinkSql[j].CardId.ToString(),
                                                    int.Parse(SelectedViewSql[0].ToString()), int.Parse(cardDataRow["recid"].ToString()),
                                                    photoFileName.Split('.')[photoFileName.Split('.').Length - 1],
                                                    0, 0, 1, 0, 0, 1, 0,
                                                    0, 0, 0, 0, 0, 0, 0, true);
                                                    fileType = photoFileName.Split('.')[photoFileName.Split('.').Length - 1];
                                                    imgProcess.DefaultImageSave(SavePath, fileType,
                                                   int.Parse(SelectedViewSql[0].ToString()),
                                                    int.Parse(CardDbFieldLinkSql[j].CardId), int.Parse(cardDataRow["recid"].ToString()), true);
                                                }
                                            }
                                        }
                                        // Both SET entries are written even when no file was
                                        // saved, which sets the stored path and type to empty
                                        // strings.
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',"));
                                        sql.Append("Field_ImgType_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + fileType.Replace("'", "''") + "',"));
                                    }
                                    else if (CardDbFieldLinkSql[j].Type == "DATE")
                                    {
                                        try
                                        {
                                            // A date that cannot be parsed, or index -1, leaves
                                            // retVal empty, and the field is set to an empty
                                            // string.
                                            retVal = DateTime.Parse(dataRow[columnIndexSql].ToString()).ToString();
                                        }
                                        catch
                                        {
                                        }
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                        }
                        // Inside this branch the builder always holds at least the UPDATE prefix,
                        // so this block runs for every matched row.
                        if (!sql.ToString().Equals(""))
                        {
                            sql.Remove(sql.ToString().LastIndexOf(","), 1);
                            // The trailing comma is replaced by ModifiedDate and ModifiedBy
                            // entries, so each update records when it ran and for which user.
                            sql.Append(", ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"', ModifiedBy='" + Project.CurrentUser + @"' ");
                            // WHERE compares Field_<link id> with the row's match value, with
                            // quotes doubled. Every card record holding that value is updated by
                            // the one statement.
                            sql.Append(" WHERE Field_" + SqlLinkFieldsView[1].ToString() + "='" + dataRow[SqlLinkFieldsView[0].ToString().Substring(SqlLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString().Replace("'", "''") + "';");
                        }
                    }
                    // Rows with no existing match leave the builder empty and send nothing.
                    if (!sql.ToString().Equals(""))
                        DataEntryModel.SaveDataEntry(sql.ToString());
                    sql = new StringBuilder();
                    da.Dispose();
                    dsSql.Tables[0].Rows.Clear();
                }
            }
            else if (SqlOverritesView[0].ToString().Equals("Import New Records And Update Existing Records"))
            {
                // The combined mode needs the match field too, because it decides between updating
                // and inserting for each row.
                if (SqlLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // For each row, an existing match value takes the UPDATE path of the third mode
                // and a new value takes the INSERT path of the second mode.
                for (var i = 0; i < count; i++)
                {

                    SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " +
                    SqlUniqueFieldsView[0].ToString() +
                    ") AS Row, * FROM " +
                    TableSelectedItem["TABLE_NAME"].ToString() + " ) us WHERE Row=" + (i + 1).ToString(), conn);

                    conn.Open();
                    dsSql = new DataSet();
                    DataRow dataRow;
                    try
                    {
                        da.Fill(dsSql);
                    }
                    catch (Exception ex)
                    {
                        while (true)
                        {
                            try
                            {
                                (new System.Threading.ManualResetEvent(false)).WaitOne(400);

                                da.Fill(dsSql);
                                break;
                            }
                            catch
                            {
                                conn.Close();
                                throw;
                            }
                        }
                    }

                    conn.Close();
                    dataRow = dsSql.Tables[0].Rows[0];
                    // The match column is again the text after the last '>' of
                    // SqlLinkFieldsView[0], and its value decides the branch below.
                    string testValue = dataRow[SqlLinkFieldsView[0].ToString().Substring(SqlLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();


                    // Existing values are updated in place. The else branch inserts values that
                    // are not there yet.
                    if (Cards.IsExistsCardId(Convert.ToInt32(SelectedViewSql[0]), Int32.Parse(SqlLinkFieldsView[1].ToString()), testValue))
                    {

                        sql.Append("UPDATE card_" + Convert.ToInt32(SelectedViewSql[0]).ToString() + " SET ");

                        for (var j = 0; j < CardDbFieldLinkSql.Count; j++)
                        {
                            // As in the update-only mode, the match field and AUTO NUMBER fields
                            // are left out of SET.
                            if (SqlLinkFieldsView[1].ToString() != CardDbFieldLinkSql[j].CardId && CardDbFieldLinkSql[j].Type != "AUTO NUMBER")
                            {
                                if (CardDbFieldLinkSql[j].Type == "AUTO NUMBER")
                                {
                                    int step = 1;
                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                    if (DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (i != 0)
                                            CardDbFieldLinkSql[j].AutoValue = CardDbFieldLinkSql[j].AutoValue + step;
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = '" + CardDbFieldLinkSql[j].AutoValue.ToString() + "',");
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                else
                                {
                                    int columnIndexSql = GetIndexSql(CardDbFieldLinkSql[j]);
                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                    string casting = DEVM.GetControlProp("CharacterCasing");
                                    string retVal = "";
                                    if (CardDbFieldLinkSql[j].Type == "TEXT")
                                    {
                                        if (casting == "Normal")
                                            if (columnIndexSql >= 0)
                                                retVal = dataRow[columnIndexSql].ToString();
                                        if (casting == "Upper")
                                            if (columnIndexSql >= 0)
                                                retVal = dataRow[columnIndexSql].ToString().ToUpper();
                                        if (casting == "Lower")
                                            if (columnIndexSql >= 0)
                                                retVal = dataRow[columnIndexSql].ToString().ToLower();
                                        retVal = retVal.Replace("'", "''");
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + retVal + "',"));

                                    }
                                    else if (CardDbFieldLinkSql[j].Type == "PHOTO" ||
                                            CardDbFieldLinkSql[j].Type == "SIGNATURE")
                                    {
                                        string path = "";
                                        String fileType = "";
                                        if (!CardDbFieldLinkSql[j].ImageFolder)
                                        {
                                            Random random = new Random();
                                            String strRandom = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + random.Next(10000, 9999999).ToString() + random.Next(10000, 9999999).ToString() + ".png";

                                            String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + strRandom;

                                            try
                                            {
                                                String[] img = ImageProcess.GetBitmapFromByte((byte[])dataRow[columnIndexSql], SavePath).Split('#');
                                                retVal = SavePath;
                                                // Images read from bytes are attached to every
                                                // existing record with this match value, using each
                                                // record's recid.
                                                foreach (DataRow cardDataRow in Cards.SelectRecs(Convert.ToInt32(SelectedViewSql[0]), Int32.Parse(SqlLinkFieldsView[1].ToString()), testValue).Rows)
                                                {

                                                    ImageProcess.InsertImagePath(SavePath,
                                                    CardDbFieldLinkSql[j].CardId.ToString(),
                                                    int.Parse(SelectedViewSql[0].ToString()),
                                                    int.Parse(cardDataRow["recid"].ToString()),
                                                    strRandom.Split('.')[strRandom.Split('.').Length - 1],
                                                    0,
                                                    0,
                                                    1,
                                                    0,
                                                    0,
                                                    1,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0,
                                                    0, true);
                                                    fileType = strRandom.Split('.')[strRandom.Split('.').Length - 1];
                                                    imgProcess.DefaultImageSave(SavePath, fileType,
                                                    int.Parse(SelectedViewSql[0].ToString()),
                                                    int.Parse(CardDbFieldLinkSql[j].CardId), int.Parse(cardDataRow["recid"].ToString()), int.Parse(img[0]), int.Parse(img[1]));
                                                }
                                            }
                                            catch
                                            {
                                            }

                                        }
                                        else
                                        {
                                            if (!CardDbFieldLinkSql[j].FolderString.Equals(""))
                                            {
                                                path = path + CardDbFieldLinkSql[j].FolderString;
                                                if (!path.EndsWith(@"\"))
                                                    path = path + @"\";
                                            }
                                            String sPath = path + (columnIndexSql >= 0 ? dataRow[columnIndexSql].ToString() : "");
                                            if (CardDbFieldLinkSql[j].imgformat != null)
                                                sPath = sPath + CardDbFieldLinkSql[j].imgformat[0].ToString();

                                            if (File.Exists(sPath))
                                            {
                                                String photoFileName = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + sPath.Split('\\')[sPath.Split('\\').Length - 1];

                                                String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + photoFileName;

                                                using (WebClient webClient = new WebClient())
                                                {
                                                    // This copy has no fallback name, so a failure
                                                    // propagates and stops the import.
                                                    webClient.DownloadFile(sPath, SavePath);
                                                }

                                                retVal = SavePath;
                                                foreach (DataRow cardDataRow in Cards.SelectRecs(Convert.ToInt32(SelectedViewSql[0]), Int32.Parse(SqlLinkFieldsView[1].ToString()), testValue).Rows)
                                                {

                                                    ImageProcess.InsertImagePath(SavePath,
                                                    CardDbFieldLinkSql[j].CardId.ToString(),
                                                    int.Parse(SelectedViewSql[0].ToString()), int.Parse(cardDataRow["recid"].ToString()),
                                                    photoFileName.Split('.')[photoFileName.Split('.').Length - 1],
                                                    0, 0, 1, 0, 0, 1, 0,
                                                    0, 0, 0, 0, 0, 0, 0, true);
                                                    fileType = photoFileName.Split('.')[photoFileName.Split('.').Length - 1];
                                                    // Only DefaultImageSave is guarded here. A failing
                                                    // InsertImagePath or copy still ends the import.
                                                    try
                                                    {
                                                        imgProcess.DefaultImageSave(SavePath, fileType,
                                                       int.Parse(SelectedViewSql[0].ToString()),
                                                        int.Parse(CardDbFieldLinkSql[j].CardId), int.Parse(cardDataRow["recid"].ToString()), true);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',"));
                                        sql.Append("Field_ImgType_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + fileType.Replace("'", "''") + "',"));
                                    }
                                    else if (CardDbFieldLinkSql[j].Type == "DATE")
                                    {
                                        try
                                        {
                                            retVal = DateTime.Parse(dataRow[columnIndexSql].ToString()).ToString();
                                        }
                                        catch
                                        {
                                        }
                                        sql.Append("Field_" + CardDbFieldLinkSql[j].CardId + " = " + ((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                        }
                        if (!sql.ToString().Equals(""))
                        {
                            sql.Remove(sql.ToString().LastIndexOf(","), 1);
                            sql.Append(", ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"', ModifiedBy='" + Project.CurrentUser + @"' ");
                            // The WHERE clause quotes the match value with single quotes doubled,
                            // as in the update-only mode.
                            sql.Append(" WHERE Field_" + SqlLinkFieldsView[1].ToString() + "='" + dataRow[SqlLinkFieldsView[0].ToString().Substring(SqlLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString().Replace("'", "''") + "';");
                        }
                    }
                    else
                    {
                        // The INSERT branch builds the same column list as the other modes. The
                        // space after AddedBy makes no difference to SQL.
                        sql.Append("Insert into card_" + Convert.ToInt32(SelectedViewSql[0]).ToString() + "(AddedDate, AddedBy, ");
                        foreach (ExcelColumnValue1 cardDBFieldLink in CardDbFieldLinkSql)
                        {
                            if (cardDBFieldLink != null)
                            {
                                String cardFieldId = cardDBFieldLink.CardId.ToString();

                                sql.Append("Field_" + cardFieldId + ",");
                                if (cardDBFieldLink.Type == "PHOTO" || cardDBFieldLink.Type == "SIGNATURE")
                                {
                                    sql.Append("Field_ImgType_" + cardFieldId + ",");
                                }
                            }
                        }

                        sql.Remove(sql.ToString().LastIndexOf(","), 1);
                        sql.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"','" + Project.CurrentUser + "',");

                        for (var j = 0; j < CardDbFieldLinkSql.Count; j++)
                        {
                            if (CardDbFieldLinkSql[j].Type == "AUTO NUMBER")
                            {
                                int step = 1;
                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                if (DEVM.GetControlProp("Step") != "")
                                    step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                try
                                {
                                    // i counts all source rows, including updated ones. AutoValue
                                    // therefore grows by step on every insert after the first
                                    // source row: with AutoValue 100 and step 1, if row 0 is
                                    // updated and rows 1 and 2 are inserted, they receive 101 and
                                    // 102.
                                    if (i != 0)
                                        CardDbFieldLinkSql[j].AutoValue = CardDbFieldLinkSql[j].AutoValue + step;
                                    sql.Append("'" + CardDbFieldLinkSql[j].AutoValue.ToString() + "',");
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            else
                            {
                                int columnIndexSql = GetIndexSql(CardDbFieldLinkSql[j]);
                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLinkSql[j].CardId);
                                string casting = DEVM.GetControlProp("CharacterCasing");
                                string retVal = "";
                                if (CardDbFieldLinkSql[j].Type == "TEXT")
                                {
                                    if (casting == "Normal")
                                        if (columnIndexSql >= 0)
                                            retVal = dataRow[columnIndexSql].ToString();
                                    if (casting == "Upper")
                                        if (columnIndexSql >= 0)
                                            retVal = dataRow[columnIndexSql].ToString().ToUpper();
                                    if (casting == "Lower")
                                        if (columnIndexSql >= 0)
                                            retVal = dataRow[columnIndexSql].ToString().ToLower();
                                    retVal = retVal.Replace("'", "''");
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal + "',");
                                }
                                else if (CardDbFieldLinkSql[j].Type == "PHOTO" ||
                                        CardDbFieldLinkSql[j].Type == "SIGNATURE")
                                {
                                    string path = "";
                                    String fileType = "";
                                    if (!CardDbFieldLinkSql[j].ImageFolder)
                                    {
                                        Random random = new Random();
                                        // The image file name is built from maxRecord as in the
                                        // insert-only mode. maxRecord advances only when a row is
                                        // inserted, never on updates.
                                        String strRandom = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + random.Next(10000, 9999999).ToString() + random.Next(10000, 9999999).ToString() + ".png";

                                        String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + strRandom;
                                        try
                                        {
                                            String[] img = ImageProcess.GetBitmapFromByte((byte[])dataRow[columnIndexSql], SavePath).Split('#');
                                            retVal = SavePath;
                                            // New rows register their images against maxRecord,
                                            // while updated rows use the recids returned by
                                            // SelectRecs.
                                            ImageProcess.InsertImagePath(SavePath,
                                            CardDbFieldLinkSql[j].CardId.ToString(),
                                            int.Parse(SelectedViewSql[0].ToString()),
                                            maxRecord,
                                            strRandom.Split('.')[strRandom.Split('.').Length - 1],
                                            0,
                                            0,
                                            1,
                                            0,
                                            0,
                                            1,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0,
                                            0, true);
                                            fileType = strRandom.Split('.')[strRandom.Split('.').Length - 1];
                                            imgProcess.DefaultImageSave(SavePath, fileType,
                                            int.Parse(SelectedViewSql[0].ToString()),
                                            int.Parse(CardDbFieldLinkSql[j].CardId), maxRecord, int.Parse(img[0]), int.Parse(img[1]));
                                        }
                                        catch
                                        {
                                        }

                                    }
                                    else
                                    {
                                        if (!CardDbFieldLinkSql[j].FolderString.Equals(""))
                                        {
                                            path = path + CardDbFieldLinkSql[j].FolderString;
                                            if (!path.EndsWith(@"\"))
                                                path = path + @"\";
                                        }
                                        String sPath = path + (columnIndexSql >= 0 ? dataRow[columnIndexSql].ToString() : "");
                                        if (CardDbFieldLinkSql[j].imgformat != null)
                                            sPath = sPath + CardDbFieldLinkSql[j].imgformat[0].ToString();

                                        // A missing file leaves this field's path and type empty
                                        // and does not stop the row.
                                        if (File.Exists(sPath))
                                        {
                                            String photoFileName = maxRecord.ToString() + "-" + CardDbFieldLinkSql[j].CardId + "-" + sPath.Split('\\')[sPath.Split('\\').Length - 1];

                                            String SavePath = AppDomain.CurrentDomain.BaseDirectory + @"Photos\" + photoFileName;

                                            using (WebClient webClient = new WebClient())
                                            {
                                                // There is no fallback name here, so a failed copy
                                                // ends the import.
                                                webClient.DownloadFile(sPath, SavePath);
                                            }

                                            retVal = SavePath;
                                            ImageProcess.InsertImagePath(SavePath,
                                            CardDbFieldLinkSql[j].CardId.ToString(),
                                            int.Parse(SelectedViewSql[0].ToString()), maxRecord,
                                            photoFileName.Split('.')[photoFileName.Split('.').Length - 1],
                                            0, 0, 1, 0, 0, 1, 0,
                                            0, 0, 0, 0, 0, 0, 0, true);
                                            fileType = photoFileName.Split('.')[photoFileName.Split('.').Length - 1];
                                            try
                                            {

                                                imgProcess.DefaultImageSave(SavePath, fileType,
                                               int.Parse(SelectedViewSql[0].ToString()),
                                                int.Parse(CardDbFieldLinkSql[j].CardId), maxRecord, true);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',");
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + fileType.Replace("'", "''") + "',");
                                }
                                else if (CardDbFieldLinkSql[j].Type == "DATE")
                                {
                                    try
                                    {
                                        retVal = DateTime.Parse(dataRow[columnIndexSql].ToString()).ToString();
                                    }
                                    catch
                                    {
                                    }
                                    sql.Append((columnIndexSql == -1) ? "''," : "'" + retVal.Replace("'", "''") + "',");
                                }

                            }
                        }
                        // The builder always holds the INSERT by this point, so the comma is
                        // trimmed and maxRecord advanced for every inserted row.
                        if (!sql.ToString().Equals(""))
                        {
                            sql.Remove(sql.ToString().LastIndexOf(","), 1);
                            sql.Append(");");
                            maxRecord++;
                        }

                    }
                    // Either an UPDATE or an INSERT has been built for every row in this mode, so
                    // a statement is saved on each pass.
                    if (!sql.ToString().Equals(""))
                        DataEntryModel.SaveDataEntry(sql.ToString());
                    sql = new StringBuilder();
                    da.Dispose();
                    // Clears the fetched row, and the next pass replaces dsSql with a fresh
                    // DataSet.
                    dsSql.Tables[0].Rows.Clear();
                }
            }
            // Shown after whichever branch ran, including when the mode text matched none of them.
            MessageBox.Show("Data imported successfully", "LORVOTO", MessageBoxButton.OK);

            // MessageBox.Show blocks until the message is dismissed, so ModalService.GoBackward
            // runs only after the user has acknowledged the import.
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
        }
    }
}
