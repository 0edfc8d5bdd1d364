/*
 * Imports the rows of the first table in the loaded Excel DataSet into the card table named card_
 * plus the selected view id, following the field mappings held in tControl2. The method first
 * checks each mapping's validation flags. It then records the import settings and each mapped
 * field's source column through UpdateLastImportExcel and InsertExcelChild. Next it turns every
 * sheet row into SQL INSERT or UPDATE text according to the chosen mode: all rows as new, only
 * rows whose link value is absent, only rows whose link value exists, or both. TEXT, DATE,
 * PHOTO/SIGNATURE and AUTO NUMBER fields each get their own conversion, and image files are copied
 * and registered through ImageProcess while rows are built. A counter seeded from the table's
 * highest RecId numbers those images, and every statement collects in one StringBuilder that
 * DataEntryModel.SaveDataEntry receives once at the end.
 */
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using MITANIA.Card.FrontEnd;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using Microsoft.Office.Interop.Excel;
using System.Globalization;

namespace MITANIA.FrontEnd.Model.Admin
{
    public partial class ExcelControls : ViewModelBase
    {
        /// <summary>
        /// Reads its inputs from the view model's shared state: SelectedView[0] is the view id,
        /// ExcelOverritesView[0] is the mode text, ExcelLinkFieldsView[0] holds the link column
        /// text and ExcelLinkFieldsView[1] the link field id, and dsExcel holds the sheet data.
        /// tControl2 holds the mappings and DEVM supplies per-field properties. All of these must
        /// be filled before the call, since the method reads them without null checks apart from
        /// dsExcel.
        /// </summary>
        public void onImportFromExcel1(object parameter)
        {
            // Convert.ToInt32 turns the view id into a plain integer before it goes into the table
            // name, and the same conversion is repeated wherever card_ plus the id is built below.
            // The query returns the highest RecId already in that table.
            DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM card_" + Convert.ToInt32(this.SelectedView[0]).ToString());
            int counter = 1;

            try
            {
                // The counter starts one above the highest RecId. For example, a highest RecId of
                // 41 gives 42. On an empty table MAX yields NULL, which arrives as DBNull; its
                // ToString is empty, so int.Parse throws, the empty catch swallows it and counter
                // stays 1. A result with no rows takes the same path.
                counter = int.Parse(dt.Rows[0][0].ToString()) + 1;
            }
            catch
            {
            }

            // AUTO NUMBER mappings are left out of the check because their values come from
            // AutoValue rather than from the sheet.
            foreach (ExcelColumnValue1 x in tControl2.FindAll(c => c.Type != "AUTO NUMBER"))
            {
                // A mapping fails only when its Validation flag is false and it is either
                // mandatory (Mandatory "YES") or typed "Int". A false flag on an optional non-Int
                // field passes. For example, Validation false, Mandatory "NO" and DataType "Int"
                // fails with the field's CardFieldName in the message.
                string validateError = (!((x.Validation == false) && (x.Mandatory == "YES" || x.DataType == "Int")) ? "" : "Validation Failed for " + x.CardFieldName);
                if (validateError != "")
                {
                    // The first failure shows its message and ends the method before the DataSet
                    // check, the import record or any statement is created, so nothing at all is
                    // written.
                    MessageBox.Show(validateError, "LORVOTO");
                    return;
                }
            }

            // One builder gathers the statements for every row and every mode; each statement ends
            // with a semicolon, and nothing reaches the database until the single call at the end.
            StringBuilder strInsert = new StringBuilder();

            // With no DataSet or no table in it, the method returns without any message. This
            // happens after validation but before any import record is made.
            if (dsExcel == null || dsExcel.Tables.Count < 1)
                return;

            // Passes the project id, view id, file path, mode text, link column text and
            // SelectedViewSheets[1], and keeps the returned id. That id ties every
            // InsertExcelChild call below to this import. These calls run before the unique-field
            // check of the later modes, so an early return there still leaves them made.
            int iExcelImportId = UpdateLastImportExcel(int.Parse(PrjSelectedView["ProjectId"].ToString()), int.Parse(this.SelectedView[0].ToString()), ExcelFilePath, ExcelOverritesView[0].ToString(), ExcelLinkFieldsView[0].ToString(), int.Parse(SelectedViewSheets[1].ToString()));

            // Records which sheet column fed which card field. Nulls are skipped, mappings for
            // which GetIndex reports -1 are skipped, and AUTO NUMBER mappings produce no child
            // row.
            for (int i = 0; i < tControl2.Count; i++)
            {
                var lststr = tControl2[i];

                if (lststr != null)
                {
                    // CardId is passed through int.Parse below, so it must hold digits; a
                    // non-numeric CardId throws here, outside any try.
                    string strObjectId = lststr.CardId.ToString();
                    // GetIndex gives the position of this mapping's column in dsExcel.Tables[0],
                    // and -1 means the mapping has no column in the sheet.
                    int index = GetIndex(tControl2[i]);
                    if (index == -1)
                        continue;
                    if (tControl2[i].Type == "PHOTO" || tControl2[i].Type == "SIGNATURE")
                    {
                        string str = "";
                        if (!tControl2[i].FolderString.Equals(""))
                        {
                            str = str + tControl2[i].FolderString;
                            if (!str.EndsWith("\\"))
                                str = str + "\\";
                        }
                        // For PHOTO and SIGNATURE the stored text joins three parts with the fixed
                        // marker string: the folder (with a backslash added when missing), the
                        // sheet column name, and, when imgformat is set, its first entry. For
                        // example, folder "D:\Pics" and column "Photo" with no format give
                        // "D:\Pics\" followed by the marker and "Photo".
                        string ColumnName = str + "#############@@@@@@@@@@@@" + dsExcel.Tables[0].Columns[index].ColumnName;
                        if (tControl2[i].imgformat != null)
                            ColumnName += "#############@@@@@@@@@@@@" + tControl2[i].imgformat[0].ToString();
                        InsertExcelChild(iExcelImportId, int.Parse(strObjectId), ColumnName);
                    }
                    else
                        if (tControl2[i].Type != "AUTO NUMBER")
                    {
                        // Other non-AUTO NUMBER types store only the sheet column name as the
                        // child value.
                        InsertExcelChild(iExcelImportId, int.Parse(strObjectId), dsExcel.Tables[0].Columns[index].ColumnName);
                    }
                }
            }

            // The mode is chosen by exact, case-sensitive comparison of ExcelOverritesView[0] with
            // four texts. Any other text builds no statement, so SaveDataEntry receives an empty
            // string and the success message still shows.
            if (ExcelOverritesView[0].ToString().Equals("Import All Records As New Records"))
            {
                // Every row of the first table becomes one INSERT, with no check against existing
                // records.
                for (int rowcounter = 0; rowcounter < dsExcel.Tables[0].Rows.Count; rowcounter++)
                {
                    // Every row repeats the full column list, so each INSERT stands on its own
                    // inside the joined text.
                    strInsert.Append("Insert into card_" + Convert.ToInt32(this.SelectedView[0]).ToString() + "(");

                    foreach (var lststr in tControl2)
                    {
                        if (lststr != null)
                        {
                            string strObjectId = lststr.CardId.ToString();
                            // Column order follows tControl2 order: Field_<CardId> for each
                            // non-null mapping, including AUTO NUMBER ones. The value loop below
                            // appends values in the same order, which keeps each value paired with
                            // its column.
                            strInsert.Append("Field_" + strObjectId + ",");
                            if (lststr.Type == "PHOTO" || lststr.Type == "SIGNATURE")
                            {
                                // PHOTO and SIGNATURE fields take three columns in a row: the
                                // field itself, Field_Bg_ and Field_ImgType_. The value branch
                                // below appends exactly three values for them.
                                strInsert.Append("Field_Bg_" + strObjectId + ",");
                                strInsert.Append("Field_ImgType_" + strObjectId + ",");
                            }
                        }
                    }
                    // LastIndexOf searches the whole builder, which already holds earlier rows'
                    // statements. The comma just appended is the last one in it, so only this
                    // list's trailing comma is dropped. For example, "...Field_3,Field_4," becomes
                    // "...Field_3,Field_4".
                    strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                    strInsert.Append(")Values(");

                    for (int i = 0; i < tControl2.Count; i++)
                    {
                        // AUTO NUMBER values come from the mapping's AutoValue, not from the
                        // sheet, and each value is written as a quoted string.
                        if (tControl2[i].Type == "AUTO NUMBER")
                        {
                            // PropertyDesignId is set to this mapping's CardId before each
                            // GetControlProp call in this loop. Keep that order when moving code,
                            // so the property lookups run after this field's id is set.
                            DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                            int step = 1;
                            // An empty Step property gives a step of 1. A non-numeric one makes
                            // Convert.ToInt32 throw, and because this line sits outside the try,
                            // the exception leaves the method.
                            if (DEVM.GetControlProp("Step") != "")
                                step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                            try
                            {
                                // The first sheet row uses AutoValue unchanged, and each later row
                                // adds the step first. For example, AutoValue 100 with step 5 over
                                // three rows gives 100, 105 and 110. The sum is stored back on the
                                // mapping, so AutoValue holds the last number used once the import
                                // ends.
                                if (rowcounter != 0)
                                    tControl2[i].AutoValue += step;

                                strInsert.Append("'" + tControl2[i].AutoValue.ToString() + "',");
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // An index of -1 still produces a value (an empty string) rather than
                            // skipping the field, so the value count keeps matching the column
                            // list built above.
                            int index = GetIndex(tControl2[i]);
                            DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                            // Casing is read per field, after PropertyDesignId has been switched
                            // to this field's CardId.
                            string strCharacterCasing = DEVM.GetControlProp("CharacterCasing");

                            string cellValue = "";

                            if (tControl2[i].Type == "TEXT")
                            {
                                if (index != -1)
                                {
                                    // Only the exact texts Normal, Upper and Lower copy the cell.
                                    // Any other casing, including empty, leaves cellValue empty,
                                    // so '' is stored. ToUpper and ToLower follow the current
                                    // culture.
                                    if (strCharacterCasing == "Normal" && index >= 0)
                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                    if (strCharacterCasing == "Upper" && index >= 0)
                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToUpper();
                                    if (strCharacterCasing == "Lower" && index >= 0)
                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToLower();
                                }
                                // Single quotes inside the cell are doubled so the text stays
                                // inside its SQL literal: it's becomes 'it''s'. An unmapped column
                                // gives ''.
                                strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                            }
                            else if (tControl2[i].Type == "PHOTO" || tControl2[i].Type == "SIGNATURE")
                            {
                                // In this branch str collects the source folder and ImgType the
                                // copied file's extension. Both stay empty unless the source file
                                // exists and its copy succeeds.
                                string str = "";
                                string ImgType = "";
                                try
                                {
                                    if (index != -1)
                                    {
                                        if (!tControl2[i].FolderString.Equals(""))
                                        {
                                            str = str + tControl2[i].FolderString;
                                            if (!str.EndsWith("\\"))
                                                str = str + "\\";
                                        }
                                        // The source path is the folder, a backslash, the cell
                                        // text and the optional imgformat suffix appended as is.
                                        // For example, folder "D:\Pics", cell "E17" and
                                        // imgformat[0] ".png" give "D:\Pics\E17.png".
                                        string strFile = str + dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                        if (tControl2[i].imgformat != null)
                                            strFile += tControl2[i].imgformat[0].ToString();
                                        // A missing source file leaves cellValue and ImgType
                                        // empty, so all three photo columns get ''.
                                        if (File.Exists(strFile))
                                        {
                                            // The copy is named counter, dash, CardId, dash, then
                                            // the source file name after its last backslash. For
                                            // example, counter 42, CardId "7" and source
                                            // "D:\Pics\E17.png" give "42-7-E17.png". Because
                                            // counter rises per inserted row, two rows naming the
                                            // same source file get separate copies.
                                            string strImageDefaultFile = counter + "-" + tControl2[i].CardId + "-" + strFile.Split('\\')[strFile.Split('\\').Length - 1];

                                            // The copy goes into a Photos folder under the
                                            // application's base directory; the path joins them
                                            // with a backslash and no further checks.
                                            string strImagePathDefault = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strImageDefaultFile;

                                            using (System.Net.WebClient client = new System.Net.WebClient())
                                            {
                                                // WebClient.DownloadFile takes the local source path
                                                // as a file URI and writes the copy to
                                                // strImagePathDefault. If the copy fails, the catch
                                                // below leaves both cellValue and ImgType empty.
                                                client.DownloadFile(strFile, strImagePathDefault);
                                            }

                                            // cellValue is set only after the copy, so it holds
                                            // the copied path rather than the source path.
                                            cellValue = strImagePathDefault;

                                            // The image record uses view id, CardId and counter as
                                            // this row's number. The extension passed is the text
                                            // after the last dot of the copy's name, "png" in the
                                            // example above. If this call throws, cellValue keeps
                                            // the path but ImgType stays empty.
                                            ImageProcess.InsertImagePath(strImagePathDefault, tControl2[i].CardId.ToString(), int.Parse(this.SelectedView[0].ToString()), counter, strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);

                                            ImgType = strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1];

                                            // DefaultImageSave gets the same copy, extension, view
                                            // id and counter, with CardId parsed to an int.
                                            ImageProcess.DefaultImageSave(strImagePathDefault, ImgType, int.Parse(this.SelectedView[0].ToString()), int.Parse(tControl2[i].CardId), counter);
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                // The copied path fills both Field_<CardId> and Field_Bg_<CardId>,
                                // and the extension fills Field_ImgType_<CardId>. These are the
                                // three values matching the three columns listed for this field.
                                strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                strInsert.Append((index == -1 ? "''," : "'" + ImgType + "',"));
                            }
                            else if (tControl2[i].Type == "DATE")
                            {
                                // Dates take one of three routes. With no dateformat list, or with
                                // an empty first format, the cell goes through DateTime.Parse
                                // under the current culture. With a non-empty format, the parts
                                // are padded and ParseExact runs with the invariant culture. Any
                                // parse failure is caught and leaves '' for the field.
                                if (tControl2[i].dateformat != null)
                                {
                                    if (tControl2[i].dateformat[0].ToString().Equals("")) // No date format available. so, have to give a default format
                                    {
                                        try
                                        {
                                            // The parsed value is written back with
                                            // DateTime.ToString(), so the stored text follows the
                                            // current culture's general date and time pattern,
                                            // time part included.
                                            cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            string toparse = "";

                                            // Single-digit parts are padded to two digits so
                                            // formats using dd or MM can match. For example,
                                            // "3/7/2021" splits into 3, 7 and 2021, builds
                                            // "03/07/2021/", and the trailing slash is then
                                            // removed. Slash is checked before dash, so a text
                                            // containing both is split on slashes only.
                                            if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("/"))
                                            {
                                                foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('/'))
                                                    toparse += (s.Length == 1 ? "0" + s + "/" : s + "/");
                                                if (toparse.EndsWith("/"))
                                                    toparse = toparse.Remove(toparse.LastIndexOf('/'));
                                            }
                                            else if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("-"))
                                            {
                                                // The dash route pads the same way: "2021-3-7"
                                                // becomes "2021-03-07".
                                                foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('-'))
                                                    toparse += (s.Length == 1 ? "0" + s + "-" : s + "-");
                                                if (toparse.EndsWith("-"))
                                                    toparse = toparse.Remove(toparse.LastIndexOf('-'));
                                            }
                                            else
                                                toparse = dsExcel.Tables[0].Rows[rowcounter][index].ToString();

                                            // With format "dd/MM/yyyy", "03/07/2021" parses as 3
                                            // July 2021. Text that does not match the format
                                            // exactly throws, and the field gets ''.
                                            cellValue = DateTime.ParseExact(toparse, tControl2[i].dateformat[0].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None).ToString();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // A null dateformat list falls back to the
                                        // culture-dependent parse. An index of -1 makes the row
                                        // indexer throw here, which the catch absorbs, and the
                                        // append below writes ''.
                                        cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                    }
                                    catch
                                    {
                                    }
                                }
                                strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                            }
                        }
                    }
                    // Closes the value list, then advances counter so the next row's images get
                    // the next number. In this mode counter moves once per sheet row.
                    strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                    strInsert.Append(");");
                    counter++;
                }
            }
            else if (ExcelOverritesView[0].ToString().Equals("Import New Records Only"))
            {
                // The three modes that compare against stored records need a link field, and a
                // link id of "0" ends the method with a message. By then the import record and the
                // child rows above have already been passed on, but no statement has been built.
                if (ExcelLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                for (int rowcounter = 0; rowcounter < dsExcel.Tables[0].Rows.Count; rowcounter++)
                {
                    // The compared column is the text after the last '>' in
                    // ExcelLinkFieldsView[0]. For example, "Sheet1>EmpCode" gives "EmpCode". Text
                    // without '>' is used whole, because LastIndexOf returns -1 and Substring then
                    // starts at 0. A name that is not a column of the table makes the row indexer
                    // throw, and nothing here catches it.
                    string strCompareValue = dsExcel.Tables[0].Rows[rowcounter][ExcelLinkFieldsView[0].ToString().Substring(ExcelLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();

                    // A row whose compare value already exists for the link field in this view is
                    // skipped entirely: it gets no statement, no image copy and no counter step.
                    if (!Cards.IsExistsCardId(Convert.ToInt32(this.SelectedView[0]), int.Parse(ExcelLinkFieldsView[1].ToString()), strCompareValue))
                    {
                        strInsert.Append("Insert into card_" + Convert.ToInt32(this.SelectedView[0]).ToString() + "(");

                        foreach (var lststr in tControl2)
                        {
                            if (lststr != null)
                            {
                                string strObjectId = lststr.CardId.ToString();
                                strInsert.Append("Field_" + strObjectId + ",");
                                if (lststr.Type == "PHOTO" || lststr.Type == "SIGNATURE")
                                {
                                    strInsert.Append("Field_Bg_" + strObjectId + ",");
                                    strInsert.Append("Field_ImgType_" + strObjectId + ",");
                                }
                            }
                        }
                        strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                        strInsert.Append(")Values(");

                        // Values are built exactly as in the all-new mode, in tControl2 order, so
                        // they line up with the column list just written.
                        for (int i = 0; i < tControl2.Count; i++)
                        {
                            if (tControl2[i].Type == "AUTO NUMBER")
                            {
                                DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                int step = 1;
                                if (DEVM.GetControlProp("Step") != "")
                                    step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                try
                                {
                                    // rowcounter counts sheet rows, not inserted ones, so the step
                                    // is held back only on sheet row 0. For example, with
                                    // AutoValue 100 and step 1, if row 0 is skipped as existing
                                    // and row 1 is new, row 1 is stored with 101.
                                    if (rowcounter != 0)
                                        tControl2[i].AutoValue += step;

                                    strInsert.Append("'" + tControl2[i].AutoValue.ToString() + "',");
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                int index = GetIndex(tControl2[i]);
                                DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                string strCharacterCasing = DEVM.GetControlProp("CharacterCasing");

                                string cellValue = "";

                                if (tControl2[i].Type == "TEXT")
                                {
                                    // Here the cell read sits inside a try, so a failing read
                                    // leaves '' instead of ending the method.
                                    try
                                    {
                                        if (index != -1)
                                        {
                                            if (strCharacterCasing == "Normal" && index >= 0)
                                                cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                            if (strCharacterCasing == "Upper" && index >= 0)
                                                cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToUpper();
                                            if (strCharacterCasing == "Lower" && index >= 0)
                                                cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToLower();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                }
                                else if (tControl2[i].Type == "PHOTO" || tControl2[i].Type == "SIGNATURE")
                                {
                                    string str = "";
                                    string ImgType = "";
                                    try
                                    {
                                        if (index != -1)
                                        {
                                            if (!tControl2[i].FolderString.Equals(""))
                                            {
                                                str = str + tControl2[i].FolderString;
                                                if (!str.EndsWith("\\"))
                                                    str = str + "\\";
                                            }
                                            string strFile = str + dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                            if (tControl2[i].imgformat != null)
                                                strFile += tControl2[i].imgformat[0].ToString();

                                            if (File.Exists(strFile))
                                            {
                                                // Image names use counter, which in this mode
                                                // advances only for inserted rows. Skipped rows
                                                // therefore leave no gaps in the numbering.
                                                string strImageDefaultFile = counter + "-" + tControl2[i].CardId + "-" + strFile.Split('\\')[strFile.Split('\\').Length - 1];

                                                string strImagePathDefault = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strImageDefaultFile;

                                                using (System.Net.WebClient client = new System.Net.WebClient())
                                                {
                                                    client.DownloadFile(strFile, strImagePathDefault);
                                                }

                                                cellValue = strImagePathDefault;

                                                // The image record is keyed by counter, the same
                                                // number used in the copy's name.
                                                ImageProcess.InsertImagePath(strImagePathDefault, tControl2[i].CardId.ToString(), int.Parse(this.SelectedView[0].ToString()), counter, strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);

                                                ImgType = strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1];

                                                ImageProcess.DefaultImageSave(strImagePathDefault, ImgType, int.Parse(this.SelectedView[0].ToString()), int.Parse(tControl2[i].CardId), counter);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                    strInsert.Append((index == -1 ? "''," : "'" + ImgType + "',"));
                                }
                                else if (tControl2[i].Type == "DATE")
                                {
                                    if (tControl2[i].dateformat != null)
                                    {
                                        if (tControl2[i].dateformat[0].ToString().Equals("")) // No date format available. so, have to give a default format
                                        {
                                            try
                                            {
                                                cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                string toparse = "";

                                                // Same padding as in the all-new mode: "1-2-2021"
                                                // becomes "01-02-2021" before the exact parse.
                                                if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("/"))
                                                {
                                                    foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('/'))
                                                        toparse += (s.Length == 1 ? "0" + s + "/" : s + "/");
                                                    if (toparse.EndsWith("/"))
                                                        toparse = toparse.Remove(toparse.LastIndexOf('/'));
                                                }
                                                else if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("-"))
                                                {
                                                    foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('-'))
                                                        toparse += (s.Length == 1 ? "0" + s + "-" : s + "-");
                                                    if (toparse.EndsWith("-"))
                                                        toparse = toparse.Remove(toparse.LastIndexOf('-'));
                                                }
                                                else
                                                    toparse = dsExcel.Tables[0].Rows[rowcounter][index].ToString();

                                                cellValue = DateTime.ParseExact(toparse, tControl2[i].dateformat[0].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None).ToString();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                }
                            }
                        }
                        // The builder is never empty here, because this row's column list was just
                        // appended. Every inserted row is therefore closed and moves counter.
                        if (!strInsert.ToString().Equals(""))
                        {
                            strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                            strInsert.Append(");");
                            counter++;
                        }
                    }
                }
            }
            else if (ExcelOverritesView[0].ToString().Equals("Update Existing Records Only"))
            {
                // Update-only mode builds an UPDATE for each row whose link value exists and
                // ignores the rest, after the same unique-field check.
                if (ExcelLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                for (int rowcounter = 0; rowcounter < dsExcel.Tables[0].Rows.Count; rowcounter++)
                {
                    string strCompareValue = dsExcel.Tables[0].Rows[rowcounter][ExcelLinkFieldsView[0].ToString().Substring(ExcelLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();

                    // Only rows whose compare value is found are processed; new values are not
                    // inserted in this mode.
                    if (Cards.IsExistsCardId(Convert.ToInt32(this.SelectedView[0]), int.Parse(ExcelLinkFieldsView[1].ToString()), strCompareValue))
                    {
                        // One UPDATE per matching sheet row, with a SET list of Field_<CardId> =
                        // 'value' pairs.
                        strInsert.Append("UPDATE card_" + Convert.ToInt32(this.SelectedView[0]).ToString() + " SET ");

                        for (int i = 0; i < tControl2.Count; i++)
                        {
                            // The link field itself and AUTO NUMBER fields are left out of SET, so
                            // the key used in WHERE and the stored auto numbers keep their values.
                            // CardId is compared as text with the link id.
                            if (ExcelLinkFieldsView[1].ToString() != tControl2[i].CardId && tControl2[i].Type != "AUTO NUMBER")
                            {
                                if (tControl2[i].Type == "AUTO NUMBER")
                                {
                                    DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                    int step = 1;
                                    if (DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (rowcounter != 0)
                                            tControl2[i].AutoValue += step;

                                        strInsert.Append("Field_" + tControl2[i].CardId + " = '" + tControl2[i].AutoValue.ToString() + "',");
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    // The column index and casing for each field are found the
                                    // same way as for inserts.
                                    int index = GetIndex(tControl2[i]);
                                    DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                    string strCharacterCasing = DEVM.GetControlProp("CharacterCasing");
                                    {

                                        string cellValue = "";

                                        if (tControl2[i].Type == "TEXT")
                                        {
                                            try
                                            {
                                                if (index != -1)
                                                {
                                                    if (strCharacterCasing == "Normal" && index >= 0)
                                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                                    if (strCharacterCasing == "Upper" && index >= 0)
                                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToUpper();
                                                    if (strCharacterCasing == "Lower" && index >= 0)
                                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToLower();
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            // The TEXT pair uses the same casing rules and quote
                                            // doubling, prefixed with its Field_ column name.
                                            strInsert.Append("Field_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                        }
                                        else if (tControl2[i].Type == "PHOTO" || tControl2[i].Type == "SIGNATURE")
                                        {
                                            string str = "";
                                            string ImgType = "";
                                            try
                                            {
                                                if (index != -1)
                                                {
                                                    if (!tControl2[i].FolderString.Equals(""))
                                                    {
                                                        str = str + tControl2[i].FolderString;
                                                        if (!str.EndsWith("\\"))
                                                            str = str + "\\";
                                                    }
                                                    string strFile = str + dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                                    if (tControl2[i].imgformat != null)
                                                        strFile += tControl2[i].imgformat[0].ToString();
                                                    if (File.Exists(strFile))
                                                    {
                                                        // Copies still get counter in their names, and in
                                                        // this mode counter advances once per updated row.
                                                        string strImageDefaultFile = counter + "-" + tControl2[i].CardId + "-" + strFile.Split('\\')[strFile.Split('\\').Length - 1];

                                                        string strImagePathDefault = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strImageDefaultFile;

                                                        using (System.Net.WebClient client = new System.Net.WebClient())
                                                        {
                                                            client.DownloadFile(strFile, strImagePathDefault);
                                                        }

                                                        cellValue = strImagePathDefault;

                                                        // The image is registered once for every row
                                                        // Cards.SelectRecs returns for the view, link field
                                                        // and compare value, using that row's recid instead
                                                        // of counter. Several returned rows give several
                                                        // image records for the one copy.
                                                        foreach (DataRow drowDetails in Cards.SelectRecs(Convert.ToInt32(this.SelectedView[0]), int.Parse(ExcelLinkFieldsView[1].ToString()), strCompareValue).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(strImagePathDefault, tControl2[i].CardId.ToString(), int.Parse(this.SelectedView[0].ToString()), int.Parse(drowDetails["recid"].ToString()), strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);

                                                            // ImgType is assigned only inside this loop. If
                                                            // SelectRecs returns no rows, the path is still
                                                            // written but Field_ImgType_ gets ''.
                                                            ImgType = strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1];
                                                            ImageProcess.DefaultImageSave(strImagePathDefault, ImgType, int.Parse(this.SelectedView[0].ToString()), int.Parse(tControl2[i].CardId), int.Parse(drowDetails["recid"].ToString()));
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            // The photo field sets three pairs: Field_, Field_Bg_
                                            // and Field_ImgType_.
                                            strInsert.Append("Field_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                            strInsert.Append("Field_Bg_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                            strInsert.Append("Field_ImgType_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + ImgType + "',"));
                                        }
                                        else if (tControl2[i].Type == "DATE")
                                        {
                                            if (tControl2[i].dateformat != null)
                                            {
                                                if (tControl2[i].dateformat[0].ToString().Equals("")) // No date format available. so, have to give a default format
                                                {
                                                    try
                                                    {
                                                        cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        string toparse = "";

                                                        if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("/"))
                                                        {
                                                            foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('/'))
                                                                toparse += (s.Length == 1 ? "0" + s + "/" : s + "/");
                                                            if (toparse.EndsWith("/"))
                                                                toparse = toparse.Remove(toparse.LastIndexOf('/'));
                                                        }
                                                        else if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("-"))
                                                        {
                                                            foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('-'))
                                                                toparse += (s.Length == 1 ? "0" + s + "-" : s + "-");
                                                            if (toparse.EndsWith("-"))
                                                                toparse = toparse.Remove(toparse.LastIndexOf('-'));
                                                        }
                                                        else
                                                            toparse = dsExcel.Tables[0].Rows[rowcounter][index].ToString();

                                                        cellValue = DateTime.ParseExact(toparse, tControl2[i].dateformat[0].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None).ToString();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            // Date text comes from the same three routes as for
                                            // inserts and is written as a quoted SET pair.
                                            strInsert.Append("Field_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                        }
                                    }
                                }
                            }
                        }
                        if (!strInsert.ToString().Equals(""))
                        {
                            strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                            // WHERE matches the link field against the quote-doubled compare
                            // value, so every record holding that value gets the same SET list.
                            // For example, link id 5 and value "A-1" give "WHERE Field_5='A-1';".
                            strInsert.Append(" WHERE Field_" + ExcelLinkFieldsView[1].ToString() + "='" + strCompareValue.Replace("'", "''") + "';");
                            // Counter advances per updated row, which only affects the names of
                            // later image copies.
                            counter++;
                        }
                    }
                }
            }
            else if (ExcelOverritesView[0].ToString().Equals("Import New Records And Update Existing Records"))
            {
                // The mixed mode updates rows whose link value exists and inserts the rest, after
                // the same unique-field check.
                if (ExcelLinkFieldsView[1].ToString() == "0")
                {
                    MessageBox.Show("Please select the unique field", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                for (int rowcounter = 0; rowcounter < dsExcel.Tables[0].Rows.Count; rowcounter++)
                {
                    string strCompareValue = dsExcel.Tables[0].Rows[rowcounter][ExcelLinkFieldsView[0].ToString().Substring(ExcelLinkFieldsView[0].ToString().LastIndexOf('>') + 1)].ToString();

                    // Each sheet row goes down exactly one branch: an UPDATE if the value is
                    // found, otherwise an INSERT.
                    if (Cards.IsExistsCardId(Convert.ToInt32(this.SelectedView[0]), int.Parse(ExcelLinkFieldsView[1].ToString()), strCompareValue))
                    {
                        strInsert.Append("UPDATE card_" + Convert.ToInt32(this.SelectedView[0]).ToString() + " SET ");

                        for (int i = 0; i < tControl2.Count; i++)
                        {
                            // As in update-only mode, the link field and AUTO NUMBER fields stay
                            // out of the SET list.
                            if (ExcelLinkFieldsView[1].ToString() != tControl2[i].CardId && tControl2[i].Type != "AUTO NUMBER")
                            {
                                if (tControl2[i].Type == "AUTO NUMBER")
                                {
                                    DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                    int step = 1;
                                    if (DEVM.GetControlProp("Step") != "")
                                        step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                    try
                                    {
                                        if (rowcounter != 0)
                                            tControl2[i].AutoValue += step;

                                        strInsert.Append("Field_" + tControl2[i].CardId + " = '" + tControl2[i].AutoValue.ToString() + "',");
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    int index = GetIndex(tControl2[i]);
                                    DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                    string strCharacterCasing = DEVM.GetControlProp("CharacterCasing");
                                    {

                                        string cellValue = "";

                                        if (tControl2[i].Type == "TEXT")
                                        {
                                            try
                                            {
                                                if (index != -1)
                                                {
                                                    if (strCharacterCasing == "Normal" && index >= 0)
                                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                                    if (strCharacterCasing == "Upper" && index >= 0)
                                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToUpper();
                                                    if (strCharacterCasing == "Lower" && index >= 0)
                                                        cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToLower();
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            strInsert.Append("Field_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                        }
                                        else if (tControl2[i].Type == "PHOTO" || tControl2[i].Type == "SIGNATURE")
                                        {
                                            string str = "";
                                            string ImgType = "";
                                            try
                                            {
                                                if (index != -1)
                                                {
                                                    if (!tControl2[i].FolderString.Equals(""))
                                                    {
                                                        str = str + tControl2[i].FolderString;
                                                        if (!str.EndsWith("\\"))
                                                            str = str + "\\";
                                                    }
                                                    string strFile = str + dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                                    if (tControl2[i].imgformat != null)
                                                        strFile += tControl2[i].imgformat[0].ToString();
                                                    if (File.Exists(strFile))
                                                    {
                                                        // The copy's name uses the current counter, which in
                                                        // this mode moves only after inserts.
                                                        string strImageDefaultFile = counter + "-" + tControl2[i].CardId + "-" + strFile.Split('\\')[strFile.Split('\\').Length - 1];

                                                        string strImagePathDefault = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strImageDefaultFile;

                                                        using (System.Net.WebClient client = new System.Net.WebClient())
                                                        {
                                                            client.DownloadFile(strFile, strImagePathDefault);
                                                        }

                                                        cellValue = strImagePathDefault;

                                                        // As in update-only mode, the image is registered
                                                        // against each returned recid rather than counter.
                                                        foreach (DataRow drowDetails in Cards.SelectRecs(Convert.ToInt32(this.SelectedView[0]), int.Parse(ExcelLinkFieldsView[1].ToString()), strCompareValue).Rows)
                                                        {
                                                            ImageProcess.InsertImagePath(strImagePathDefault, tControl2[i].CardId.ToString(), int.Parse(this.SelectedView[0].ToString()), int.Parse(drowDetails["recid"].ToString()), strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);

                                                            ImgType = strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1];
                                                            ImageProcess.DefaultImageSave(strImagePathDefault, ImgType, int.Parse(this.SelectedView[0].ToString()), int.Parse(tControl2[i].CardId), int.Parse(drowDetails["recid"].ToString()));
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            strInsert.Append("Field_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                            strInsert.Append("Field_Bg_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                            strInsert.Append("Field_ImgType_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + ImgType + "',"));
                                        }
                                        else if (tControl2[i].Type == "DATE")
                                        {
                                            if (tControl2[i].dateformat != null)
                                            {
                                                if (tControl2[i].dateformat[0].ToString().Equals("")) // No date format available. so, have to give a default format
                                                {
                                                    try
                                                    {
                                                        cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        string toparse = "";

                                                        if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("/"))
                                                        {
                                                            foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('/'))
                                                                toparse += (s.Length == 1 ? "0" + s + "/" : s + "/");
                                                            if (toparse.EndsWith("/"))
                                                                toparse = toparse.Remove(toparse.LastIndexOf('/'));
                                                        }
                                                        else if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("-"))
                                                        {
                                                            foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('-'))
                                                                toparse += (s.Length == 1 ? "0" + s + "-" : s + "-");
                                                            if (toparse.EndsWith("-"))
                                                                toparse = toparse.Remove(toparse.LastIndexOf('-'));
                                                        }
                                                        else
                                                            toparse = dsExcel.Tables[0].Rows[rowcounter][index].ToString();

                                                        cellValue = DateTime.ParseExact(toparse, tControl2[i].dateformat[0].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None).ToString();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            strInsert.Append("Field_" + tControl2[i].CardId + " = " + (index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                        }
                                    }
                                }
                            }
                        }
                        if (!strInsert.ToString().Equals(""))
                        {
                            strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                            // No counter step follows an UPDATE in this mode. An updated row's
                            // copies therefore carry the number the next inserted row will use.
                            strInsert.Append(" WHERE Field_" + ExcelLinkFieldsView[1].ToString() + "='" + strCompareValue.Replace("'", "''") + "';");
                        }
                    }
                    else
                    {
                        // Rows with no stored match are inserted with the full column list,
                        // exactly as in the all-new mode.
                        strInsert.Append("Insert into card_" + Convert.ToInt32(this.SelectedView[0]).ToString() + "(");

                        foreach (var lststr in tControl2)
                        {
                            if (lststr != null)
                            {
                                string strObjectId = lststr.CardId.ToString();
                                strInsert.Append("Field_" + strObjectId + ",");
                                if (lststr.Type == "PHOTO" || lststr.Type == "SIGNATURE")
                                {
                                    strInsert.Append("Field_Bg_" + strObjectId + ",");
                                    strInsert.Append("Field_ImgType_" + strObjectId + ",");
                                }
                            }
                        }
                        strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                        strInsert.Append(")Values(");

                        for (int i = 0; i < tControl2.Count; i++)
                        {
                            if (tControl2[i].Type == "AUTO NUMBER")
                            {
                                DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                int step = 1;
                                if (DEVM.GetControlProp("Step") != "")
                                    step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                                try
                                {
                                    // rowcounter includes updated rows. For example, with
                                    // AutoValue 100 and step 1, if row 0 is updated and row 1
                                    // inserted, row 1 gets 101.
                                    if (rowcounter != 0)
                                        tControl2[i].AutoValue += step;

                                    strInsert.Append("'" + tControl2[i].AutoValue.ToString() + "',");
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                int index = GetIndex(tControl2[i]);
                                DEVM.PropertyDesignId = Convert.ToDecimal(tControl2[i].CardId);
                                string strCharacterCasing = DEVM.GetControlProp("CharacterCasing");

                                string cellValue = "";

                                if (tControl2[i].Type == "TEXT")
                                {
                                    try
                                    {
                                        if (index != -1)
                                        {
                                            if (strCharacterCasing == "Normal" && index >= 0)
                                                cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                            if (strCharacterCasing == "Upper" && index >= 0)
                                                cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToUpper();
                                            if (strCharacterCasing == "Lower" && index >= 0)
                                                cellValue = dsExcel.Tables[0].Rows[rowcounter][index].ToString().ToLower();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                }
                                else if (tControl2[i].Type == "PHOTO" || tControl2[i].Type == "SIGNATURE")
                                {
                                    string str = "";
                                    string ImgType = "";
                                    try
                                    {
                                        if (index != -1)
                                        {
                                            if (!tControl2[i].FolderString.Equals(""))
                                            {
                                                str = str + tControl2[i].FolderString;
                                                if (!str.EndsWith("\\"))
                                                    str = str + "\\";
                                            }
                                            string strFile = str + dsExcel.Tables[0].Rows[rowcounter][index].ToString();
                                            if (tControl2[i].imgformat != null)
                                                strFile += tControl2[i].imgformat[0].ToString();

                                            if (File.Exists(strFile))
                                            {
                                                // Counter here has advanced only for earlier
                                                // inserted rows, so copy names follow insert order.
                                                string strImageDefaultFile = counter + "-" + tControl2[i].CardId + "-" + strFile.Split('\\')[strFile.Split('\\').Length - 1];

                                                string strImagePathDefault = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + strImageDefaultFile;

                                                using (System.Net.WebClient client = new System.Net.WebClient())
                                                {
                                                    client.DownloadFile(strFile, strImagePathDefault);
                                                }

                                                cellValue = strImagePathDefault;

                                                // The image record for an inserted row is keyed by
                                                // counter, not by a stored recid.
                                                ImageProcess.InsertImagePath(strImagePathDefault, tControl2[i].CardId.ToString(), int.Parse(this.SelectedView[0].ToString()), counter, strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1], 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, true);

                                                ImgType = strImageDefaultFile.Split('.')[strImageDefaultFile.Split('.').Length - 1];

                                                ImageProcess.DefaultImageSave(strImagePathDefault, ImgType, int.Parse(this.SelectedView[0].ToString()), int.Parse(tControl2[i].CardId), counter);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                    strInsert.Append((index == -1 ? "''," : "'" + ImgType + "',"));
                                }
                                else if (tControl2[i].Type == "DATE")
                                {
                                    if (tControl2[i].dateformat != null)
                                    {
                                        if (tControl2[i].dateformat[0].ToString().Equals("")) // No date format available. so, have to give a default format
                                        {
                                            try
                                            {
                                                cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                string toparse = "";

                                                if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("/"))
                                                {
                                                    // The padding loop works as in the other modes: each
                                                    // single-digit part is prefixed with 0 and followed
                                                    // by a slash.
                                                    foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('/'))
                                                    {
                                                        toparse += (s.Length == 1 ? "0" + s + "/" : s + "/");
                                                    }
                                                    if (toparse.EndsWith("/"))
                                                        toparse = toparse.Remove(toparse.LastIndexOf('/'));
                                                }
                                                else if (dsExcel.Tables[0].Rows[rowcounter][index].ToString().Contains("-"))
                                                {
                                                    foreach (string s in dsExcel.Tables[0].Rows[rowcounter][index].ToString().Split('-'))
                                                    {
                                                        toparse += (s.Length == 1 ? "0" + s + "-" : s + "-");
                                                    }
                                                    if (toparse.EndsWith("-"))
                                                        toparse = toparse.Remove(toparse.LastIndexOf('-'));
                                                }
                                                else
                                                    toparse = dsExcel.Tables[0].Rows[rowcounter][index].ToString();

                                                cellValue = DateTime.ParseExact(toparse, tControl2[i].dateformat[0].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None).ToString();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            cellValue = DateTime.Parse(dsExcel.Tables[0].Rows[rowcounter][index].ToString()).ToString();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    strInsert.Append((index == -1 ? "''," : "'" + cellValue.Replace("'", "''") + "',"));
                                }
                            }
                        }
                        if (!strInsert.ToString().Equals(""))
                        {
                            // Closes the INSERT and moves counter, so the next inserted row, and
                            // any updated row's copies before it, use the next number.
                            strInsert.Remove(strInsert.ToString().LastIndexOf(","), 1);
                            strInsert.Append(");");
                            counter++;
                        }
                    }
                }
            }
            // All statements for all rows go to SaveDataEntry as one string in a single call, so
            // card rows are written only here. Image copies, image records and the import's child
            // rows were already created during the loops.
            DataEntryModel.SaveDataEntry(strInsert.ToString());
            // The message appears after the call whatever number of statements was built,
            // including none.
            MessageBox.Show("Data imported successfully", "LORVOTO", MessageBoxButton.OK);
            // Leaves the import screen through the modal service once saving has returned.
            GlobalServices.ModalService.GoBackward(false);
        }
    }
}
