/*
 * Imports the rows of a loaded Access data set (dsAccess) into the SQL table card_<id> of the
 * selected card by building one text SQL statement per source row. The single handler first works
 * out the next RecId, checks each field link's validation flags, and records the column-to-field
 * mapping through UpdateLastImportAccess and InsertAccessChild. It then branches on the chosen
 * mode text: insert all rows, insert only rows with a new unique value, update only rows with an
 * existing one, or update-or-insert. CardDbFieldLink order fixes both the column list and the
 * value list of every statement, and each statement goes to DataEntryModel.SaveDataEntry on its
 * own. Photo and signature values are saved as files under the application's Photos folder and
 * registered through ImageProcess, while auto-number values come from each link's AutoValue
 * advanced by the Step property read through DEVM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MITANIA.FrontEnd.ViewModel;
using System.IO;
using System.Windows;

using System.Windows.Controls;
using static MITANIA.Card.FrontEnd.GlobalServices;
using System.Data;


using MSExcel = Microsoft.Office.Interop.Excel;
using FocusVMLib;
using MITANIA.FrontEnd.Model.Admin;
using MITANIA.FrontEnd.DataAccess;



using System.Data.OleDb;
using System.Data.SqlClient;

namespace MITANIA.FrontEnd.Model.Admin
{
    public partial class ExcelControls : ViewModelBase
    {
        #region Import From Access

        /// <summary>
        /// Runs the whole Access import for the selected card in one synchronous pass: validation,
        /// mapping template, then one SQL statement per Access row according to
        /// AccessOverritesView[0]. The parameter is not read. It returns early without importing
        /// when a link fails validation, when no Access data set is loaded, or when a unique-field
        /// mode has no unique field chosen. Errors in image decoding, date parsing and auto
        /// numbering are caught per value, so the row is still written with an empty or unchanged
        /// value.
        /// </summary>
        public void onImportFromAccess1(object parameter)
        {
            // Reads the current highest RecId of card_<id>; Convert.ToInt32 on SelectedViewACC[0]
            // means only a number can reach the table name, and a non-numeric selection throws
            // here before anything is written.
            DataTable maxDt = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM card_" + Convert.ToInt32(SelectedViewACC[0]).ToString() + "");
            // maxRec is the RecId the next inserted row is expected to get; it prefixes image file
            // names and is the record id passed to ImageProcess. Example: MAX(RecId) = 41 gives
            // 42.
            int maxRec = 1;
            try
            {
                // On an empty table MAX returns NULL, the cell prints as an empty string,
                // int.Parse throws and the empty catch leaves maxRec at its starting value of 1.
                maxRec = (int.Parse(maxDt.Rows[0][0].ToString()) + 1);
            }
            catch { }
            // Auto-number links are left out of this check; their values are produced from
            // AutoValue in the loops below rather than read from Access.
            foreach (ExcelColumnValue1 e in CardDbFieldLink.FindAll(c => c.Type != "AUTO NUMBER"))
            {
                // A link fails only when Validation is false and it is either mandatory ("YES") or
                // typed Int. Example: Mandatory "YES" with Validation false gives "Validation
                // Failed for <CardFieldName>"; Mandatory "NO" with DataType "Text" passes whatever
                // Validation holds.
                string isValid = (e.Validation == true || !(e.Mandatory == "YES" || e.DataType == "Int")) ? "" : "Validation Failed for " + e.CardFieldName;
                if (isValid != "")
                {
                    // The first failing link ends the import before the data-set check, the
                    // template calls and any SQL, so nothing has been written yet.
                    MessageBox.Show(isValid, "LORVOTO");
                    return;
                }
            }

            StringBuilder appendString = new StringBuilder();
            // Placed after validation, so a missing or table-less data set ends the method
            // silently, with no success message and no navigation back.
            if (dsAccess == null || dsAccess.Tables.Count < 1) return;

            // UpdateLastImportAccess takes the project id and the card id and returns the id that
            // every InsertAccessChild call in the next loop is keyed by. It runs before the mode
            // text is examined, so these calls have already happened when a unique-field branch
            // later returns for a missing unique field.
            int templateId = UpdateLastImportAccess(int.Parse(PrjSelectedViewACC["ProjectId"].ToString()), int.Parse(SelectedViewACC[0].ToString()));
            // Records, for each linked card field, which Access column feeds it; links whose
            // column index comes back as -1 are left out of this record.
            for (int field_count = 0; field_count < CardDbFieldLink.Count; field_count++)
            {
                ExcelColumnValue1 CardDbFd = CardDbFieldLink[field_count];
                // Null links are passed over here and in the column lists of the statements below.
                if (CardDbFd != null)
                {
                    string CardFieldId = CardDbFd.CardId.ToString();
                    // GetIndexAccess gives the position of the link's Access column in
                    // dsAccess.Tables[0]; the same -1 result later makes a field receive an empty
                    // string literal in the data loops.
                    int indxCol = GetIndexAccess(CardDbFieldLink[field_count]);
                    if (indxCol == -1) continue;

                    // Image fields store more than a column name: in folder mode the mapping text
                    // joins the folder, the column name and, when present, the first imgformat
                    // entry with the fixed separator string.
                    if (CardDbFieldLink[field_count].Type == "PHOTO" || CardDbFieldLink[field_count].Type == "SIGNATURE")
                    {
                        string iFolder = "";
                        string ColValue;
                        if (CardDbFieldLink[field_count].ImageFolder)
                        {
                            string r = iFolder + CardDbFieldLink[field_count].FolderString;
                            // A trailing backslash is added so the folder can be joined directly
                            // with a file name.
                            if (!r.EndsWith("\\")) r += "\\";
                            ColValue = r + "#############@@@@@@@@@@@@" + dsAccess.Tables[0].Columns[indxCol].ColumnName;


                            // The format part is added only when imgformat is set; otherwise the
                            // mapping text has two parts instead of three.
                            if (CardDbFieldLink[field_count].imgformat != null)
                                ColValue = ColValue + "#############@@@@@@@@@@@@" + CardDbFieldLink[field_count].imgformat[0].ToString();

                        }
                        else
                        {
                            // Without folder mode the column holds the image data itself, so only
                            // its name is stored.
                            ColValue = dsAccess.Tables[0].Columns[indxCol].ColumnName;
                        }
                        InsertAccessChild(templateId, int.Parse(CardFieldId), ColValue);
                    }
                    else
                    {
                        // Auto-number fields get no mapping entry; they are filled from AutoValue
                        // in the loops below.
                        if (CardDbFieldLink[field_count].Type != "AUTO NUMBER")
                            InsertAccessChild(templateId, int.Parse(CardFieldId), dsAccess.Tables[0].Columns[indxCol].ColumnName);
                    }
                }
            }
            // Insert-all branch: every Access row becomes a new record with no check against
            // existing data. Branches are chosen by exact comparison with the mode text, so any
            // change to those labels has to be matched here.
            if (AccessOverritesView[0].ToString().Equals("Import All Records As New Records"))
            {
                for (int i = 0; i < dsAccess.Tables[0].Rows.Count; i++)
                {
                    // Column list: AddedDate and AddedBy first, then Field_<CardId> for every
                    // non-null link in CardDbFieldLink order, with Field_Bg_ and Field_ImgType_
                    // after each photo or signature field. The value loop below has to emit values
                    // in this same order and number.
                    appendString.Append("Insert into card_" + Convert.ToInt32(SelectedViewACC[0]).ToString() + "(AddedDate, AddedBy, ");
                    foreach (ExcelColumnValue1 e in CardDbFieldLink)
                    {
                        if (e != null)
                        {
                            string CardFieldId = e.CardId.ToString();
                            appendString.Append("Field_" + CardFieldId + ",");

                            if (e.Type == "PHOTO" || e.Type == "SIGNATURE")
                            {
                                appendString.Append("Field_Bg_" + CardFieldId + ",");
                                appendString.Append("Field_ImgType_" + CardFieldId + ",");
                            }
                        }
                    }
                    // Drops the trailing comma of the column list. Example with links 3 (TEXT) and
                    // 5 (PHOTO): "(AddedDate, AddedBy, Field_3,Field_5,Field_Bg_5,Field_ImgType_5"
                    // followed by ")Values(".
                    appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                    // The timestamp uses the fixed yyyy-MM-dd HH:mm:ss pattern, so its text does
                    // not vary with the machine culture; the user name is quote-escaped through
                    // EscapeSqlText.
                    appendString.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeSqlText(Project.CurrentUser) + "', ");
                    for (int field_count = 0; field_count < CardDbFieldLink.Count; field_count++)
                    {
                        // Auto-number fields appear in the column list, so they still produce a
                        // value here even though no Access column feeds them.
                        if (CardDbFieldLink[field_count].Type == "AUTO NUMBER")
                        {
                            // PropertyDesignId selects whose design properties GetControlProp
                            // reads, so it has to be set to this field's CardId before each read.
                            DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                            int incrementValue = 1;
                            // An empty Step leaves the increment at 1; a non-numeric Step makes
                            // Convert.ToInt32 throw outside the try block.
                            if (DEVM.GetControlProp("Step") != "")
                                incrementValue = Convert.ToInt32(DEVM.GetControlProp("Step"));
                            try
                            {
                                // The first Access row keeps the stored AutoValue and each later
                                // row adds Step to it. Example: AutoValue 100 and Step 5 give 100,
                                // 105, 110 for rows 0, 1 and 2. The change is made on the shared
                                // link object, so the last number stays on it after the import.
                                if (i != 0) CardDbFieldLink[field_count].AutoValue += incrementValue;
                                appendString.Append("'" + CardDbFieldLink[field_count].AutoValue.ToString() + "',");
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // Every non-auto field looks up its mapped column again for each row;
                            // -1 leads to an empty string literal in every type branch.
                            int indxCol = GetIndexAccess(CardDbFieldLink[field_count]);

                            DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                            // CharacterCasing is read for every non-auto field, though only the
                            // TEXT branch uses it.
                            string chCase = DEVM.GetControlProp("CharacterCasing");
                            string val = "";
                            // TEXT, PHOTO/SIGNATURE and DATE are the types given values here; each
                            // TEXT or DATE field adds one value and each image field three,
                            // matching the column list.
                            if (CardDbFieldLink[field_count].Type == "TEXT")
                            {
                                if (indxCol != -1)
                                {
                                    // Only Normal, Upper and Lower are handled; any other casing
                                    // text leaves val empty, so an empty string is written for
                                    // that field. The indxCol >= 0 tests repeat the outer check.
                                    if (chCase == "Normal" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                    if (chCase == "Upper" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToUpper();
                                    if (chCase == "Lower" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToLower();
                                }
                                // Single quotes are doubled before the value is wrapped in quotes.
                                // Example: it's becomes 'it''s'.
                                appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                            }
                            else if (CardDbFieldLink[field_count].Type == "PHOTO" || CardDbFieldLink[field_count].Type == "SIGNATURE")
                            {
                                // val ends up as the saved file path and im as its extension; both
                                // stay empty when no image file is produced.
                                string imgFolderPath = "";
                                string im = "";
                                if (indxCol != -1)
                                {
                                    // Embedded mode: the cell is expected to hold image bytes,
                                    // which are decoded and written to a .png-named file under
                                    // Photos in the application base directory.
                                    if (CardDbFieldLink[field_count].ImageFolder == false)
                                    {
                                        Random rand = new Random();
                                        // The file name joins maxRec, CardId and two random draws
                                        // with no separator between the draws. Example: maxRec 42,
                                        // CardId 7 and draws 12345 and 678901 give
                                        // 42-7-12345678901.png. Each draw lies between 10000 and
                                        // 9999998.
                                        string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + rand.Next(10000, 9999999) + rand.Next(10000, 9999999) + ".png";
                                        string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                        try
                                        {
                                            // If the cell is not a byte array the cast throws and
                                            // the catch leaves val and im empty; if the bytes do
                                            // not decode as an image, val already holds the path
                                            // but im stays empty.
                                            byte[] bytes = (byte[])(dsAccess.Tables[0].Rows[i][indxCol]);
                                            val = appPath;
                                            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
                                            {
                                                using (var image = new System.Drawing.Bitmap(stream))
                                                {
                                                    image.Save(appPath);
                                                    // Registers the saved file for this field, this card
                                                    // and the record id maxRec; the extension argument
                                                    // is the text after the last dot of the file name,
                                                    // here png. The remaining numbers and the flag are
                                                    // passed as fixed values.
                                                    ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), maxRec, fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                    // DefaultImageSave gets the same path, extension and
                                                    // maxRec, so both image records point at the row
                                                    // this statement inserts.
                                                    ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), maxRec);
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        // Folder mode: the cell holds a file name that is joined
                                        // to FolderString; an empty FolderString means the cell
                                        // text is used as the path on its own.
                                        if (!CardDbFieldLink[field_count].FolderString.Equals(""))
                                        {
                                            imgFolderPath += CardDbFieldLink[field_count].FolderString;
                                            if (!imgFolderPath.EndsWith("\\")) imgFolderPath += "\\";
                                        }
                                        // Path = folder + cell text, plus the first imgformat
                                        // entry when imgformat is set. Example: FolderString
                                        // C:\Pics and cell john give C:\Pics\john before any
                                        // format entry is added.
                                        string url = imgFolderPath + dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                        if (CardDbFieldLink[field_count].imgformat != null)
                                            url += CardDbFieldLink[field_count].imgformat[0].ToString();

                                        // A missing source file is passed over without error,
                                        // leaving val and im empty so the three image columns
                                        // receive empty strings while the rest of the row is still
                                        // inserted.
                                        if (System.IO.File.Exists(url))
                                        {
                                            // The copy keeps the source file name behind the
                                            // maxRec-CardId prefix. Example: maxRec 42, CardId 7
                                            // and source C:\Pics\john.jpg give 42-7-john.jpg, and
                                            // jpg is passed on as the extension.
                                            string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + url.Split('\\')[url.Split('\\').Length - 1];
                                            string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                            using (System.Net.WebClient client = new System.Net.WebClient())
                                            {
                                                // WebClient.DownloadFile takes the local path as a
                                                // file address and copies it into Photos. This call
                                                // sits outside any try block, so a failed copy ends
                                                // the method with an exception after the earlier
                                                // rows have been saved.
                                                client.DownloadFile(url, appPath);
                                            }
                                            val = appPath;
                                            ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), maxRec, fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                            im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                            ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), maxRec);
                                        }

                                    }
                                }
                                // The saved path fills both Field_ and Field_Bg_, and the
                                // extension fills Field_ImgType_, in the order the image columns
                                // were listed.
                                appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                appendString.Append((indxCol == -1 ? "''," : "'" + im.Replace("'", "''") + "',"));
                            }
                            else if (CardDbFieldLink[field_count].Type == "DATE")
                            {
                                // DATE values are parsed and printed again with DateTime's default
                                // culture format. An unparsable cell, a DBNull cell (empty text)
                                // or a -1 index all throw inside the try and leave val empty.
                                try
                                {
                                    val = DateTime.Parse(dsAccess.Tables[0].Rows[i][indxCol].ToString()).ToString();
                                }
                                catch { }
                                appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                            }
                        }
                    }
                    // Closes the value list of this row's INSERT.
                    appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                    appendString.Append(");");
                    // SaveDataEntry receives one statement per Access row; rows already saved stay
                    // in the table if a later row throws.
                    if (!appendString.ToString().Equals("")) DataEntryModel.SaveDataEntry(appendString.ToString());
                    appendString = new StringBuilder();
                    // maxRec advances once per inserted row so the next row's image names and
                    // records use the following RecId.
                    maxRec++;
                }
            }
            else if (AccessOverritesView[0].ToString().Equals("Import New Records Only"))
            {
                // AccessLinkFieldsView[1] holds the card field id of the unique field; "0" means
                // none was chosen, and the import stops here after the template calls but before
                // any row is written.
                if (AccessLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                for (int i = 0; i < dsAccess.Tables[0].Rows.Count; i++)
                {
                    // The Access column name is the text after the last '>' in
                    // AccessLinkFieldsView[0]. Example: "Sheet>CustNo" reads column CustNo; text
                    // without '>' is used whole, because LastIndexOf returns -1 and the substring
                    // starts at 0.
                    string uniqueVal = dsAccess.Tables[0].Rows[i][AccessLinkFieldsView[0].ToString().Substring(AccessLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                    // IsExistsCardId checks the card table for a record whose unique field equals
                    // this row's value; only rows without a match build an INSERT.
                    if (!Cards.IsExistsCardId(Convert.ToInt32(SelectedViewACC[0]), int.Parse(AccessLinkFieldsView[1].ToString()), uniqueVal))
                    {
                        // The column list is rebuilt from scratch for each new row, since the
                        // builder is reset after every Access row.
                        appendString.Append("Insert into card_" + Convert.ToInt32(SelectedViewACC[0]).ToString() + "(AddedDate, AddedBy,");
                        foreach (ExcelColumnValue1 e in CardDbFieldLink)
                        {
                            if (e != null)
                            {
                                string CardFieldId = e.CardId.ToString();
                                appendString.Append("Field_" + CardFieldId + ",");

                                if (e.Type == "PHOTO" || e.Type == "SIGNATURE")
                                {
                                    appendString.Append("Field_Bg_" + CardFieldId + ",");
                                    appendString.Append("Field_ImgType_" + CardFieldId + ",");
                                }
                            }
                        }
                        appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                        appendString.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeSqlText(Project.CurrentUser) + "', ");
                        for (int field_count = 0; field_count < CardDbFieldLink.Count; field_count++)
                        {
                            if (CardDbFieldLink[field_count].Type == "AUTO NUMBER")
                            {
                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                int incrementValue = 1;
                                if (DEVM.GetControlProp("Step") != "")
                                    incrementValue = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                try
                                {
                                    // The increment depends on the row index i, not on how many
                                    // rows were inserted: if row 0 is skipped as existing, the
                                    // first row that is inserted already gets AutoValue plus Step.
                                    if (i != 0) CardDbFieldLink[field_count].AutoValue += incrementValue;
                                    appendString.Append("'" + CardDbFieldLink[field_count].AutoValue.ToString() + "',");
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                int indxCol = GetIndexAccess(CardDbFieldLink[field_count]);

                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                string chCase = DEVM.GetControlProp("CharacterCasing");
                                string val = "";
                                if (CardDbFieldLink[field_count].Type == "TEXT")
                                {
                                    if (indxCol != -1)
                                    {
                                        if (chCase == "Normal" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                        if (chCase == "Upper" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToUpper();
                                        if (chCase == "Lower" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToLower();
                                    }
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                }
                                else if (CardDbFieldLink[field_count].Type == "PHOTO" || CardDbFieldLink[field_count].Type == "SIGNATURE")
                                {
                                    string imgFolderPath = "";
                                    string im = "";
                                    if (indxCol != -1)
                                    {
                                        // Embedded bytes are saved under Photos with the
                                        // maxRec-CardId-random name and registered against maxRec,
                                        // the RecId this insert is expected to create.
                                        if (CardDbFieldLink[field_count].ImageFolder == false)
                                        {
                                            Random rand = new Random();
                                            string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + rand.Next(10000, 9999999) + rand.Next(10000, 9999999) + ".png";
                                            string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                            try
                                            {
                                                byte[] bytes = (byte[])(dsAccess.Tables[0].Rows[i][indxCol]);
                                                val = appPath;
                                                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
                                                {
                                                    using (var image = new System.Drawing.Bitmap(stream))
                                                    {
                                                        image.Save(appPath);
                                                        ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), maxRec, fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                        ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), maxRec);
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                        else
                                        {

                                            // Folder path, cell text and imgformat entry are
                                            // joined the same way as in the insert-all branch.
                                            if (!CardDbFieldLink[field_count].FolderString.Equals(""))
                                            {
                                                imgFolderPath += CardDbFieldLink[field_count].FolderString;
                                                if (!imgFolderPath.EndsWith("\\")) imgFolderPath += "\\";
                                            }
                                            string url = imgFolderPath + dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                            if (CardDbFieldLink[field_count].imgformat != null)
                                                url += CardDbFieldLink[field_count].imgformat[0].ToString();

                                            // A missing source file leaves this field's three
                                            // values empty while the rest of the row is still
                                            // inserted.
                                            if (System.IO.File.Exists(url))
                                            {
                                                string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + url.Split('\\')[url.Split('\\').Length - 1];
                                                string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                                using (System.Net.WebClient client = new System.Net.WebClient())
                                                {
                                                    client.DownloadFile(url, appPath);
                                                }
                                                val = appPath;
                                                ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), maxRec, fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), maxRec);
                                            }
                                        }
                                    }
                                    // Path into Field_ and Field_Bg_, extension into
                                    // Field_ImgType_, matching the three columns listed for image
                                    // fields.
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    appendString.Append((indxCol == -1 ? "''," : "'" + im.Replace("'", "''") + "',"));
                                }
                                else if (CardDbFieldLink[field_count].Type == "DATE")
                                {
                                    try
                                    {
                                        // As in the insert-all branch, any failure to read or
                                        // parse the date leaves an empty string.
                                        val = DateTime.Parse(dsAccess.Tables[0].Rows[i][indxCol].ToString()).ToString();
                                    }
                                    catch { }
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                }
                            }
                        }
                        // The builder is empty when the row was skipped as existing, so nothing is
                        // closed or counted; maxRec advances only for rows actually inserted.
                        if (!appendString.ToString().Equals(""))
                        {
                            appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                            appendString.Append(");");
                            maxRec++;
                        }
                    }
                    // Each inserted row is saved on its own; skipped rows send nothing.
                    if (!appendString.ToString().Equals("")) DataEntryModel.SaveDataEntry(appendString.ToString());
                    appendString = new StringBuilder();
                }
            }
            else if (AccessOverritesView[0].ToString().Equals("Update Existing Records Only"))
            {
                if (AccessLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                for (int i = 0; i < dsAccess.Tables[0].Rows.Count; i++)
                {
                    // Same '>' split of AccessLinkFieldsView[0] as in the new-only branch to find
                    // the unique column.
                    string uniqueVal = dsAccess.Tables[0].Rows[i][AccessLinkFieldsView[0].ToString().Substring(AccessLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                    if (Cards.IsExistsCardId(Convert.ToInt32(SelectedViewACC[0]), int.Parse(AccessLinkFieldsView[1].ToString()), uniqueVal))
                    {
                        // The SET list gets one Field_<CardId> = 'value' pair per mapped field,
                        // plus Field_Bg_ and Field_ImgType_ pairs for image fields.
                        appendString.Append("UPDATE card_" + Convert.ToInt32(SelectedViewACC[0]).ToString() + " SET ");
                        for (int field_count = 0; field_count < CardDbFieldLink.Count; field_count++)
                        {
                            // The unique field is left out, so the key used in the WHERE clause
                            // keeps its stored value, and auto-number fields are left out, so
                            // existing numbers are not changed. CardId is compared as text with
                            // AccessLinkFieldsView[1].
                            if (AccessLinkFieldsView[1].ToString() != CardDbFieldLink[field_count].CardId && CardDbFieldLink[field_count].Type != "AUTO NUMBER")
                            {
                                if (CardDbFieldLink[field_count].Type == "AUTO NUMBER")
                                {
                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                    int incrementValue = 1;
                                    if (DEVM.GetControlProp("Step") != "")
                                        incrementValue = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (i != 0) CardDbFieldLink[field_count].AutoValue += incrementValue;
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = '" + CardDbFieldLink[field_count].AutoValue.ToString() + "',");
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    // Column index and casing are looked up per field and row, as
                                    // in the insert branches.
                                    int indxCol = GetIndexAccess(CardDbFieldLink[field_count]);

                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                    string chCase = DEVM.GetControlProp("CharacterCasing");
                                    string val = "";
                                    if (CardDbFieldLink[field_count].Type == "TEXT")
                                    {
                                        if (indxCol != -1)
                                        {
                                            if (chCase == "Normal" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                            if (chCase == "Upper" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToUpper();
                                            if (chCase == "Lower" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToLower();
                                        }
                                        // A field whose column is unmapped is set to an empty
                                        // string, replacing the stored value rather than leaving
                                        // it as it was.
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    }
                                    else if (CardDbFieldLink[field_count].Type == "PHOTO" || CardDbFieldLink[field_count].Type == "SIGNATURE")
                                    {
                                        string imgFolderPath = "";
                                        string im = "";
                                        if (indxCol != -1)
                                        {
                                            // Embedded bytes are saved to a single file, and that
                                            // path is registered for every card record matching
                                            // the unique value, each under its own recid rather
                                            // than maxRec.
                                            if (CardDbFieldLink[field_count].ImageFolder == false)
                                            {
                                                Random rand = new Random();
                                                // maxRec only makes the file name distinct here;
                                                // this branch inserts no records.
                                                string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + rand.Next(10000, 9999999) + rand.Next(10000, 9999999) + ".png";
                                                string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                                try
                                                {
                                                    byte[] bytes = (byte[])(dsAccess.Tables[0].Rows[i][indxCol]);
                                                    val = appPath;
                                                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
                                                    {
                                                        using (var image = new System.Drawing.Bitmap(stream))
                                                        {
                                                            image.Save(appPath);
                                                            // SelectRecs returns the card records whose unique
                                                            // field holds uniqueVal; the path and extension are
                                                            // attached to each through its recid column.
                                                            foreach (DataRow r in Cards.SelectRecs(Convert.ToInt32(SelectedViewACC[0]), int.Parse(AccessLinkFieldsView[1].ToString()), uniqueVal).Rows)
                                                            {
                                                                ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), int.Parse(r["recid"].ToString()), fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                                im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                                ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), int.Parse(r["recid"].ToString()));
                                                            }
                                                        }
                                                    }
                                                }
                                                catch { }
                                            }
                                            else
                                            {
                                                if (!CardDbFieldLink[field_count].FolderString.Equals(""))
                                                {
                                                    imgFolderPath += CardDbFieldLink[field_count].FolderString;
                                                    if (!imgFolderPath.EndsWith("\\")) imgFolderPath += "\\";
                                                }
                                                string url = imgFolderPath + dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                                if (CardDbFieldLink[field_count].imgformat != null)
                                                    url += CardDbFieldLink[field_count].imgformat[0].ToString();

                                                // Folder-mode files are copied as in the insert
                                                // branches and registered with maxRec as the record
                                                // id.
                                                if (System.IO.File.Exists(url))
                                                {
                                                    string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + url.Split('\\')[url.Split('\\').Length - 1];
                                                    string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                                    using (System.Net.WebClient client = new System.Net.WebClient())
                                                    {
                                                        client.DownloadFile(url, appPath);
                                                    }
                                                    val = appPath;
                                                    ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), maxRec, fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                    im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                    ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), maxRec);
                                                }
                                            }
                                        }
                                        // Path fills Field_ and Field_Bg_, extension fills
                                        // Field_ImgType_; with no mapped column all three are set
                                        // to empty strings.
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                        appendString.Append("Field_Bg_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                        appendString.Append("Field_ImgType_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + im.Replace("'", "''") + "',"));
                                    }
                                    else if (CardDbFieldLink[field_count].Type == "DATE")
                                    {
                                        try
                                        {
                                            // Parse failures leave an empty date text, which then
                                            // overwrites the stored value.
                                            val = DateTime.Parse(dsAccess.Tables[0].Rows[i][indxCol].ToString()).ToString();
                                        }
                                        catch { }
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                        }
                        // For a matched row the builder holds at least the UPDATE ... SET prefix,
                        // so this block runs for every matched row.
                        if (!appendString.ToString().Equals(""))
                        {
                            // Removes the comma after the last SET pair before the audit columns
                            // are added.
                            appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                            // ModifiedDate and ModifiedBy use the same timestamp pattern and quote
                            // escaping as AddedDate and AddedBy in the inserts.
                            appendString.Append(",ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',ModifiedBy='" + EscapeSqlText(Project.CurrentUser) + "' ");
                            // The WHERE clause compares the unique field's column with the
                            // quote-doubled Access value, so every card record holding that value
                            // is updated. Example: field 4 and value A'1 give WHERE
                            // Field_4='A''1'.
                            appendString.Append(" WHERE Field_" + AccessLinkFieldsView[1].ToString() + "='" + uniqueVal.Replace("'", "''") + "';");
                            // maxRec advances for each updated row although no record is added; in
                            // this branch it only feeds image file names.
                            maxRec++;
                        }
                    }
                    // Rows with no match leave the builder empty and send nothing.
                    if (!appendString.ToString().Equals("")) DataEntryModel.SaveDataEntry(appendString.ToString());
                    appendString = new StringBuilder();
                }
            }
            else if (AccessOverritesView[0].ToString().Equals("Import New Records And Update Existing Records"))
            {
                // The same unique-field requirement as the new-only and update-only branches
                // applies before any row is read.
                if (AccessLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                for (int i = 0; i < dsAccess.Tables[0].Rows.Count; i++)
                {
                    string uniqueVal = dsAccess.Tables[0].Rows[i][AccessLinkFieldsView[0].ToString().Substring(AccessLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();
                    // Existing value: the UPDATE is built as in the update-only branch, with the
                    // image differences noted below.
                    if (Cards.IsExistsCardId(Convert.ToInt32(SelectedViewACC[0]), int.Parse(AccessLinkFieldsView[1].ToString()), uniqueVal))
                    {
                        appendString.Append("UPDATE card_" + Convert.ToInt32(SelectedViewACC[0]).ToString() + " SET ");
                        for (int field_count = 0; field_count < CardDbFieldLink.Count; field_count++)
                        {
                            // Same filter as the update-only branch: the unique field and
                            // auto-number fields are not written.
                            if (AccessLinkFieldsView[1].ToString() != CardDbFieldLink[field_count].CardId && CardDbFieldLink[field_count].Type != "AUTO NUMBER")
                            {
                                if (CardDbFieldLink[field_count].Type == "AUTO NUMBER")
                                {
                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                    int incrementValue = 1;
                                    if (DEVM.GetControlProp("Step") != "")
                                        incrementValue = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (i != 0) CardDbFieldLink[field_count].AutoValue += incrementValue;
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = '" + CardDbFieldLink[field_count].AutoValue.ToString() + "',");
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    int indxCol = GetIndexAccess(CardDbFieldLink[field_count]);

                                    DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                    string chCase = DEVM.GetControlProp("CharacterCasing");
                                    string val = "";
                                    if (CardDbFieldLink[field_count].Type == "TEXT")
                                    {
                                        if (indxCol != -1)
                                        {
                                            if (chCase == "Normal" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                            if (chCase == "Upper" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToUpper();
                                            if (chCase == "Lower" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToLower();
                                        }
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    }
                                    else if (CardDbFieldLink[field_count].Type == "PHOTO" || CardDbFieldLink[field_count].Type == "SIGNATURE")
                                    {
                                        string imgFolderPath = "";
                                        string im = "";
                                        if (indxCol != -1)
                                        {
                                            // Embedded images are saved once and then registered
                                            // for each matching record's recid.
                                            if (CardDbFieldLink[field_count].ImageFolder == false)
                                            {
                                                Random rand = new Random();
                                                string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + rand.Next(10000, 9999999) + rand.Next(10000, 9999999) + ".png";
                                                string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                                try
                                                {
                                                    byte[] bytes = (byte[])(dsAccess.Tables[0].Rows[i][indxCol]);
                                                    val = appPath;
                                                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
                                                    {
                                                        using (var image = new System.Drawing.Bitmap(stream))
                                                        {
                                                            image.Save(appPath);
                                                            foreach (DataRow r in Cards.SelectRecs(Convert.ToInt32(SelectedViewACC[0]), int.Parse(AccessLinkFieldsView[1].ToString()), uniqueVal).Rows)
                                                            {
                                                                ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), int.Parse(r["recid"].ToString()), fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                                im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                                ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), int.Parse(r["recid"].ToString()));
                                                            }
                                                        }
                                                    }
                                                }
                                                catch { }
                                            }
                                            else
                                            {
                                                if (!CardDbFieldLink[field_count].FolderString.Equals(""))
                                                {
                                                    imgFolderPath += CardDbFieldLink[field_count].FolderString;
                                                    if (!imgFolderPath.EndsWith("\\")) imgFolderPath += "\\";
                                                }
                                                string url = imgFolderPath + dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                                if (CardDbFieldLink[field_count].imgformat != null)
                                                    url += CardDbFieldLink[field_count].imgformat[0].ToString();

                                                if (System.IO.File.Exists(url))
                                                {
                                                    // The copied file keeps its source name behind the
                                                    // maxRec-CardId prefix, as in the other branches.
                                                    string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + url.Split('\\')[url.Split('\\').Length - 1];
                                                    string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                                    using (System.Net.WebClient client = new System.Net.WebClient())
                                                    {
                                                        client.DownloadFile(url, appPath);
                                                    }
                                                    val = appPath;
                                                    // Here folder-mode images are also registered per
                                                    // matching recid, not against maxRec as in the
                                                    // update-only branch.
                                                    foreach (DataRow r in Cards.SelectRecs(Convert.ToInt32(SelectedViewACC[0]), int.Parse(AccessLinkFieldsView[1].ToString()), uniqueVal).Rows)
                                                    {
                                                        ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), int.Parse(r["recid"].ToString()), fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                        ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), int.Parse(r["recid"].ToString()));
                                                    }
                                                }
                                            }
                                        }
                                        // Only Field_ and Field_ImgType_ are set for image fields
                                        // on this path; Field_Bg_ keeps its stored value, unlike
                                        // in the update-only branch.
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                        appendString.Append("Field_ImgType_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + im.Replace("'", "''") + "',"));
                                    }
                                    else if (CardDbFieldLink[field_count].Type == "DATE")
                                    {
                                        try
                                        {
                                            val = DateTime.Parse(dsAccess.Tables[0].Rows[i][indxCol].ToString()).ToString();
                                        }
                                        catch { }
                                        appendString.Append("Field_" + CardDbFieldLink[field_count].CardId + " = " + (indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    }
                                }
                            }
                        }
                        // No maxRec increment on the update path; it advances only when a row is
                        // inserted below.
                        if (!appendString.ToString().Equals(""))
                        {
                            appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                            appendString.Append(",ModifiedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',ModifiedBy='" + EscapeSqlText(Project.CurrentUser) + "' ");
                            // Matches records on the unique field's column with the quote-doubled
                            // value, as in the update-only branch.
                            appendString.Append(" WHERE Field_" + AccessLinkFieldsView[1].ToString() + "='" + uniqueVal.Replace("'", "''") + "';");
                        }
                    }
                    else
                    {
                        // New value: the row is inserted with the same column list and value rules
                        // as the new-only branch.
                        appendString.Append("Insert into card_" + Convert.ToInt32(SelectedViewACC[0]).ToString() + "(AddedDate, AddedBy,");
                        foreach (ExcelColumnValue1 e in CardDbFieldLink)
                        {
                            if (e != null)
                            {
                                string CardFieldId = e.CardId.ToString();
                                appendString.Append("Field_" + CardFieldId + ",");

                                if (e.Type == "PHOTO" || e.Type == "SIGNATURE")
                                {
                                    appendString.Append("Field_Bg_" + CardFieldId + ",");
                                    appendString.Append("Field_ImgType_" + CardFieldId + ",");
                                }
                            }
                        }
                        appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                        appendString.Append(")Values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeSqlText(Project.CurrentUser) + "', ");
                        for (int field_count = 0; field_count < CardDbFieldLink.Count; field_count++)
                        {
                            if (CardDbFieldLink[field_count].Type == "AUTO NUMBER")
                            {
                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                int incrementValue = 1;
                                if (DEVM.GetControlProp("Step") != "")
                                    incrementValue = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                try
                                {
                                    // As in the new-only branch, the first inserted row at any
                                    // index other than 0 already receives AutoValue plus Step.
                                    if (i != 0) CardDbFieldLink[field_count].AutoValue += incrementValue;
                                    appendString.Append("'" + CardDbFieldLink[field_count].AutoValue.ToString() + "',");
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                int indxCol = GetIndexAccess(CardDbFieldLink[field_count]);

                                DEVM.PropertyDesignId = Convert.ToDecimal(CardDbFieldLink[field_count].CardId);
                                string chCase = DEVM.GetControlProp("CharacterCasing");
                                string val = "";
                                if (CardDbFieldLink[field_count].Type == "TEXT")
                                {
                                    if (indxCol != -1)
                                    {
                                        if (chCase == "Normal" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                        if (chCase == "Upper" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToUpper();
                                        if (chCase == "Lower" && indxCol >= 0) val = dsAccess.Tables[0].Rows[i][indxCol].ToString().ToLower();
                                    }
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                }
                                else if (CardDbFieldLink[field_count].Type == "PHOTO" || CardDbFieldLink[field_count].Type == "SIGNATURE")
                                {
                                    string imgFolderPath = "";
                                    string im = "";
                                    if (indxCol != -1)
                                    {
                                        // Embedded bytes go to a new .png file registered against
                                        // maxRec, the RecId this insert is expected to take.
                                        if (CardDbFieldLink[field_count].ImageFolder == false)
                                        {
                                            Random rand = new Random();
                                            string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + rand.Next(10000, 9999999) + rand.Next(10000, 9999999) + ".png";
                                            string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                            try
                                            {
                                                byte[] bytes = (byte[])(dsAccess.Tables[0].Rows[i][indxCol]);
                                                val = appPath;
                                                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
                                                {
                                                    using (var image = new System.Drawing.Bitmap(stream))
                                                    {
                                                        image.Save(appPath);
                                                        ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), maxRec, fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                        im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                        ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), maxRec);
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                        else
                                        {
                                            if (!CardDbFieldLink[field_count].FolderString.Equals(""))
                                            {
                                                imgFolderPath += CardDbFieldLink[field_count].FolderString;
                                                if (!imgFolderPath.EndsWith("\\")) imgFolderPath += "\\";
                                            }
                                            string url = imgFolderPath + dsAccess.Tables[0].Rows[i][indxCol].ToString();
                                            if (CardDbFieldLink[field_count].imgformat != null)
                                                url += CardDbFieldLink[field_count].imgformat[0].ToString();

                                            // A missing source file leaves the three image values
                                            // empty without stopping the row.
                                            if (System.IO.File.Exists(url))
                                            {
                                                string fileName = maxRec + "-" + CardDbFieldLink[field_count].CardId + "-" + url.Split('\\')[url.Split('\\').Length - 1];
                                                string appPath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + fileName;
                                                using (System.Net.WebClient client = new System.Net.WebClient())
                                                {
                                                    client.DownloadFile(url, appPath);
                                                }
                                                val = appPath;
                                                ImageProcess.InsertImagePath(appPath, CardDbFieldLink[field_count].CardId.ToString(), int.Parse(SelectedViewACC[0].ToString()), maxRec, fileName.Split('.')[fileName.Split('.').Length - 1], 0.0, 0.0, 1.0, 0, 0, 1.0, 0, 0, 0, 0, 0, 0, 0, 0, true);
                                                im = fileName.Split('.')[fileName.Split('.').Length - 1];
                                                ImageProcess.DefaultImageSave(appPath, im, int.Parse(SelectedViewACC[0].ToString()), int.Parse(CardDbFieldLink[field_count].CardId), maxRec);
                                            }
                                        }
                                    }
                                    // Path into Field_ and Field_Bg_, extension into
                                    // Field_ImgType_, in the order the insert's column list named
                                    // them.
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                    appendString.Append((indxCol == -1 ? "''," : "'" + im.Replace("'", "''") + "',"));
                                }
                                else if (CardDbFieldLink[field_count].Type == "DATE")
                                {
                                    try
                                    {
                                        // Unreadable or missing dates become an empty string, as
                                        // in the other branches.
                                        val = DateTime.Parse(dsAccess.Tables[0].Rows[i][indxCol].ToString()).ToString();
                                    }
                                    catch { }
                                    appendString.Append((indxCol == -1 ? "''," : "'" + val.Replace("'", "''") + "',"));
                                }
                            }
                        }
                        if (!appendString.ToString().Equals(""))
                        {
                            appendString.Remove(appendString.ToString().LastIndexOf(","), 1);
                            appendString.Append(");");
                            // maxRec advances only for inserted rows, keeping it in step with the
                            // RecIds the inserts are expected to take.
                            maxRec++;
                        }
                    }
                    // Each Access row sends either its UPDATE or its INSERT as a separate call.
                    if (!appendString.ToString().Equals("")) DataEntryModel.SaveDataEntry(appendString.ToString());
                    appendString = new StringBuilder();
                }
            }

            // Shown after any branch, including when the mode text matches none of the four
            // labels, in which case only the template calls have run.
            MessageBox.Show("Data imported successfully", "LORVOTO", MessageBoxButton.OK);

            // Navigation back through ModalService runs only on this path; the early returns above
            // skip it.
            ModalService.GoBackward(false);
        }

        /// <summary>
        /// Turns any value into SQL string-literal content: Convert.ToString gives an empty string
        /// for null, then each single quote is doubled. Example: it's becomes it''s, which the
        /// caller wraps in quotes.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
        #endregion

    }
}
