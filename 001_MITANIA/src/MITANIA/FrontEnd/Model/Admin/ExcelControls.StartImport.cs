/*
 * Saves the settings of an import into the Last_Import and Last_Import_Dtls tables and starts the
 * Excel import. The dispatcher picks a source by the active tab. For Excel it checks the overwrite
 * mode and unique field, then checks the mapped card fields. It then stores one parent settings
 * row through UpdateLastImportExcel and one child row per mapped column, then opens an
 * ImportProgress page in a modal. Child rows hang off the parent's ID and carry a type number: 1
 * from InsertExcelChild, 2 Access, 3 SQL, 4 Act. Every command gets its own connection from
 * ConnectionHelper.sqlCon() and closes it after running if it is still open.
 */
using System;
using System.Linq;
using System.Text;
using MITANIA.FrontEnd.ViewModel;
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using System.Windows;
using System.Data.SQLite;
using DalnoTia.View.Admin;

namespace MITANIA.FrontEnd.Model.Admin
{
    public partial class ExcelControls : ViewModelBase
    {
        /// <summary>
        /// Finds the Last_Import row for this project and card. If there is one, it rewrites that
        /// row's Access settings and deletes its Access children; if not, it inserts a new row.
        /// Returns the row's ID, or 0 if any step throws, because the empty catch swallows the
        /// error. For example, an existing row with ID 7 returns 7 after the update. A null or
        /// short AccessUniqueFieldsView, AccessOverritesView, AccessLinkFieldsView or
        /// TableSelectedItem throws here, so the method also returns 0.
        /// </summary>
        public int UpdateLastImportAccess(int projid, int cardid)
        {
            int lastimportid = 0;
            try
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT ID FROM Last_Import WHERE ProjectId = " + projid + " and CardId = " + cardid);

                if (dt.Rows.Count > 0)
                {
                    lastimportid = int.Parse(dt.Rows[0][0].ToString());

                    SQLiteCommand cmdUpdate = new SQLiteCommand("UPDATE Last_Import SET MSAccessFileName = @FileName, MSAccessUserName = @UserName, AccessPrimaryFld = @PrimaryFld,MSAccesPassword = @Password, MSAccessCondition = @Condition, MSAccessUniqueFld = @UniqueFld, AccessTableName = @TableName WHERE ID = " + lastimportid, ConnectionHelper.sqlCon());
                    cmdUpdate.Parameters.AddWithValue("@FileName", AccDb ?? "");
                    cmdUpdate.Parameters.AddWithValue("@UserName", AccUser ?? "");
                    cmdUpdate.Parameters.AddWithValue("@PrimaryFld", AccessUniqueFieldsView[0].ToString());
                    cmdUpdate.Parameters.AddWithValue("@Password", AccPass ?? "");
                    cmdUpdate.Parameters.AddWithValue("@Condition", AccessOverritesView[0].ToString());
                    cmdUpdate.Parameters.AddWithValue("@UniqueFld", AccessLinkFieldsView[1].ToString());
                    cmdUpdate.Parameters.AddWithValue("@TableName", TableSelectedItem[0].ToString());
                    ConnectionHelper.ExecuteNonQuery(cmdUpdate);
                    // The command owns a fresh connection, so it is closed here rather than left
                    // open.
                    if (cmdUpdate.Connection.State == System.Data.ConnectionState.Open) cmdUpdate.Connection.Close();

                    // Only type 2 (Access) children are removed, so the Excel, SQL and Act
                    // mappings under the same parent survive; the caller is then expected to add
                    // fresh rows with InsertAccessChild.
                    SQLiteCommand cmd5 = new SQLiteCommand("Delete from Last_Import_Dtls WHERE type=2 and ParentID = " + lastimportid, ConnectionHelper.sqlCon());
                    ConnectionHelper.ExecuteNonQuery(cmd5);
                    if (cmd5.Connection.State == System.Data.ConnectionState.Open) cmd5.Connection.Close();
                }
                else
                {
                    SQLiteCommand cmdInsert = new SQLiteCommand("INSERT INTO Last_Import(ProjectId, CardId, MSAccessFileName, MSAccessUserName, MSAccesPassword, MSAccessCondition, MSAccessUniqueFld, AccessTableName, AccessPrimaryFld)VALUES(" + projid + "," + cardid + ",@FileName,@UserName,@Password,@Condition,@UniqueFld,@TableName, @PrimaryFld)", ConnectionHelper.sqlCon());
                    cmdInsert.Parameters.AddWithValue("@FileName", AccDb ?? "");
                    cmdInsert.Parameters.AddWithValue("@UserName", AccUser ?? "");
                    cmdInsert.Parameters.AddWithValue("@Password", AccPass ?? "");
                    cmdInsert.Parameters.AddWithValue("@Condition", AccessOverritesView[0].ToString());
                    cmdInsert.Parameters.AddWithValue("@UniqueFld", AccessLinkFieldsView[1].ToString());
                    cmdInsert.Parameters.AddWithValue("@TableName", TableSelectedItem[0].ToString());
                    cmdInsert.Parameters.AddWithValue("@PrimaryFld", AccessUniqueFieldsView[0].ToString());
                    ConnectionHelper.ExecuteNonQuery(cmdInsert);
                    if (cmdInsert.Connection.State == System.Data.ConnectionState.Open) cmdInsert.Connection.Close();

                    // The new row's ID is read back as the largest ID in Last_Import.
                    lastimportid = int.Parse(ConnectionHelper.ExecuteDataSet("Select max(ID) FROM Last_Import").Tables[0].Rows[0][0].ToString());
                }
            }
            catch { }
            return lastimportid;
        }

        /// <summary>
        /// Adds one Access column mapping (type 2) under a Last_Import parent; a null column name
        /// is stored as an empty string.
        /// </summary>
        public static void InsertAccessChild(int parentid, int designid, string dbcolumn)
        {
            SQLiteCommand cmdInsert = new SQLiteCommand("INSERT INTO Last_Import_Dtls(FieldName, DesignID, ParentID, type)VALUES(@FieldName, " + designid + ", " + parentid + ", 2)", ConnectionHelper.sqlCon());
            cmdInsert.CommandType = System.Data.CommandType.Text;
            cmdInsert.Parameters.AddWithValue("@FieldName", dbcolumn ?? "");
            ConnectionHelper.ExecuteNonQuery(cmdInsert);
            if (cmdInsert.Connection.State == System.Data.ConnectionState.Open) cmdInsert.Connection.Close();
        }

        /// <summary>
        /// Same as InsertAccessChild, but stores the mapping with type 3.
        /// </summary>
        public static void InsertSqlChild(int parentid, int designid, string dbcolumn)
        {
            SQLiteCommand cmdInsert = new SQLiteCommand("INSERT INTO Last_Import_Dtls(FieldName, DesignID, ParentID, type)VALUES(@FieldName, " + designid + ", " + parentid + ", 3)", ConnectionHelper.sqlCon());
            cmdInsert.CommandType = System.Data.CommandType.Text;
            cmdInsert.Parameters.AddWithValue("@FieldName", dbcolumn ?? "");
            ConnectionHelper.ExecuteNonQuery(cmdInsert);
            if (cmdInsert.Connection.State == System.Data.ConnectionState.Open) cmdInsert.Connection.Close();
        }

         /// <summary>
         /// Same as InsertAccessChild, but stores the mapping with type 4.
         /// </summary>
         public static void InsertActChild(int parentid, int designid, string dbcolumn)
        {
            SQLiteCommand cmdInsert = new SQLiteCommand("INSERT INTO Last_Import_Dtls(FieldName, DesignID, ParentID, type)VALUES(@FieldName, " + designid + ", " + parentid + ", 4)", ConnectionHelper.sqlCon());
            cmdInsert.CommandType = System.Data.CommandType.Text;
            cmdInsert.Parameters.AddWithValue("@FieldName", dbcolumn ?? "");
            ConnectionHelper.ExecuteNonQuery(cmdInsert);
            if (cmdInsert.Connection.State == System.Data.ConnectionState.Open) cmdInsert.Connection.Close();
        }

        /// <summary>
        /// Same as InsertAccessChild, but stores the mapping with type 1, which the Excel path
        /// below uses for each mapped column.
        /// </summary>
        public static void InsertExcelChild(int parentid, int designid, string dbcolumn)
        {
            SQLiteCommand cmdInsert = new SQLiteCommand("INSERT INTO Last_Import_Dtls(FieldName, DesignID, ParentID, type)VALUES(@FieldName, " + designid + ", " + parentid + ", 1)", ConnectionHelper.sqlCon());
            cmdInsert.CommandType = System.Data.CommandType.Text;
            cmdInsert.Parameters.AddWithValue("@FieldName", dbcolumn ?? "");
            ConnectionHelper.ExecuteNonQuery(cmdInsert);
            if (cmdInsert.Connection.State == System.Data.ConnectionState.Open) cmdInsert.Connection.Close();
        }

        public void onImportFromExcel(object parameter)
        {
            // ActiveTab selects the source: 1 Access, 2 SQL, 3 Active Directory, and any other
            // value falls through to the Excel path below.
            if (MITANIA.Card.FrontEnd.Admin.ImportFromExcel.ActiveTab == 1)
            {
                onImportFromAccess("");
            }
            else if (MITANIA.Card.FrontEnd.Admin.ImportFromExcel.ActiveTab == 2)
            {
                SqlImport("");
            }
            else if (MITANIA.Card.FrontEnd.Admin.ImportFromExcel.ActiveTab == 3)
            {
                ActDirImport("");
            }
            
            else
            {
                #region for Excel
                // A unique field is needed only when existing records may be matched; importing
                // all records as new skips this check.
                if (!ExcelOverritesView[0].ToString().Equals("Import All Records As New Records"))
                {
                    if (ExcelLinkFieldsView == null)
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // A value of "0" at index 1 is treated as no field chosen.
                    if (ExcelLinkFieldsView[1].ToString() == "0")
                    {
                        MessageBox.Show("Please select the unique field", "LORVOTO", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // Next record number for the selected card's table. If the table is empty, MAX
                // gives NULL, parsing fails, and index stays 1; a maximum of 41 gives 42.
                DataTable maxid = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM card_" + Convert.ToInt32(SelectedView[0]));
                int index = 1;
                try
                {
                    index = int.Parse(maxid.Rows[0][0].ToString()) + 1;
                }
                catch { }

                foreach (ExcelColumnValue1 control in tControl2.FindAll(c => c.Type != "AUTO NUMBER"))
                {
                    // A field fails only when Validation is not true and it is mandatory or of
                    // type Int. For example, a mandatory field named Name that is not validated
                    // stops the import with "Validation Failed for Name".
                    string message = control.Validation == true || !(control.Mandatory == "YES" || control.DataType == "Int") ? "" : "Validation Failed for " + control.CardFieldName;
                    if (message != "")
                    {
                        MessageBox.Show(message, "LORVOTO");
                        return;
                    }
                }

                // With no loaded sheet data, nothing is written to the settings tables.
                if (dsExcel == null || dsExcel.Tables.Count < 1) return;

                // Saves the parent row with project, card, file path, overwrite mode, link field
                // name (empty when none) and the sheet value at index 1; its ID links the child
                // rows below.
                int lastimportId = UpdateLastImportExcel(int.Parse(PrjSelectedView["ProjectId"].ToString()), int.Parse(SelectedView[0].ToString()), ExcelFilePath, ExcelOverritesView[0].ToString(), ExcelLinkFieldsView == null ? "" : ExcelLinkFieldsView[0].ToString(),int.Parse(SelectedViewSheets[1].ToString()));

                for (int i = 0; i < tControl2.Count; i++)
                {
                    ExcelColumnValue1 control = tControl2[i];
                    if (control != null)
                    {
                        string designid = control.CardId.ToString();
                        // -1 means the card field has no Excel column mapped, so no child row is
                        // written for it.
                        int valueIndex = GetIndex(tControl2[i]);
                        if (valueIndex == -1) continue;
                        if (tControl2[i].Type == "PHOTO" || tControl2[i].Type == "SIGNATURE")
                        {
                            string path = "";
                            if (!tControl2[i].FolderString.Equals(""))
                            {
                                path += tControl2[i].FolderString;
                                if (!path.EndsWith("\\")) path += "\\";
                            }
                            // Photo and signature values join the folder (given a trailing
                            // backslash), the separator string and the column name; an image
                            // format adds a second separator and the format. A folder "C:\Pics"
                            // and column "Photo" give "C:\Pics\" + separator + "Photo".
                            string colval = path + "#############@@@@@@@@@@@@" + dsExcel.Tables[0].Columns[valueIndex].ColumnName;
                            if (tControl2[i].imgformat != null) colval += "#############@@@@@@@@@@@@" + tControl2[i].imgformat[0].ToString();

                            InsertExcelChild(lastimportId, int.Parse(designid), colval);
                        }
                        else if (tControl2[i].Type == "DATE")
                        {
                            // The separator is appended even with no date format chosen, so the
                            // stored value always has a format part, possibly empty.
                            if (tControl2[i].dateformat == null)
                                InsertExcelChild(lastimportId, int.Parse(designid), dsExcel.Tables[0].Columns[valueIndex].ColumnName + "#############@@@@@@@@@@@@");
                            else InsertExcelChild(lastimportId, int.Parse(designid), dsExcel.Tables[0].Columns[valueIndex].ColumnName + "#############@@@@@@@@@@@@" + tControl2[i].dateformat[0].ToString());
                        }
                        else if (tControl2[i].Type != "AUTO NUMBER") InsertExcelChild(lastimportId, int.Parse(designid), dsExcel.Tables[0].Columns[valueIndex].ColumnName);
                    }
                }
                // Starts the import in a modal progress page with the "excel" source. The callback
                // runs when the page closes; a false result shows nothing, and true confirms
                // success and closes the modal.
                p1 = new ImportProgress();
                p1.DBString = "excel";
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.NavigateTo(p1, delegate(bool returnValue)
                {
                    if (!returnValue)
                        return;
                    MessageBox.Show("Data imported successfully", "LORVOTO", System.Windows.MessageBoxButton.OK);
                    MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
                });
                #endregion
            }
        }
    }
}
