/*
 * Connects the admin import screen to its data sources (SQL Server, an Access file, an Excel
 * workbook) and restores the settings of a card's last import. Each source loader opens the
 * source, builds a DataTable of table or sheet names, wraps it in a collection view and selects
 * its first row. These views feed the bindings through shared members: GetSqlTableNames,
 * TableSelectedItem, SqlConStr, ConnectedDatabaseName, dsExcel, lstExcelCols and lstExcelColsdb.
 * The SelectLastImport methods read the Last_Import row for a project and card, reload the source,
 * then match each saved detail row against the per-card lists in CardDbFieldLink or tControl2.
 * Lookup views such as AccessOverrites and ExcelLinkFields are cast to DataView, so they must
 * already be filled before those methods run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Office.Interop.Excel;
using MITANIA.FrontEnd.Common;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;
using System.Windows.Controls;
using System.DirectoryServices;
using System.Data.SqlClient;
using Application = Microsoft.Office.Interop.Excel.Application;
using DataTable = System.Data.DataTable;


namespace MITANIA.FrontEnd.Model.Admin
{
    public partial class ExcelControls : MITANIA.FrontEnd.ViewModel.ViewModelBase
    {
        #region MsSQL Server

        /// <summary>
        /// Server name passed to the SQL Server connection dialog and written back from it. Like
        /// the three properties below, the setter only stores the value and raises no change
        /// notification.
        /// </summary>
        public string sqlservername
        {
            get
            {
                return _sqlservername;
            }
            set
            {
                _sqlservername = value;
            }
        }
        public string sqlserverdbname
        {
            get
            {
                return _sqlserverdbname;
            }
            set
            {
                _sqlserverdbname = value;
            }
        }

        public string sqlusername
        {
            get
            {
                return _sqlusername;
            }
            set
            {
                _sqlusername = value;
            }
        }
        public string sqlpassword
        {
            get
            {
                return _sqlpassword;
            }
            set
            {
                _sqlpassword = value;
            }
        }
        /// <summary>
        /// Opens the connection dialog pre-filled with the four stored values and waits for it to
        /// close. It then copies the dialog's values back and lists the tables and views on the
        /// server.
        /// </summary>
        private void onDisplaySqlConnection()
        {
            DalnoTia.View.Admin.SqlServerConnection SqlConn = new DalnoTia.View.Admin.SqlServerConnection(sqlservername, sqlserverdbname, sqlusername, sqlpassword);
            SqlConn.ShowDialog();

            // The stored values, SqlConStr and the table list change only when the dialog returns
            // a connection string other than an empty one. Otherwise the previous settings stay as
            // they were.
            if (SqlConn.connectionstring != "")
            {
                sqlservername = SqlConn.sqlservername;
                sqlserverdbname = SqlConn.sqlserverdbname;
                sqlusername = SqlConn.sqlusername;
                sqlpassword = SqlConn.sqlpassword;
                SqlConStr = SqlConn.connectionstring;
                ConnectedDatabaseName = "Sql Server";
                SqlConnection sqlConnection = new SqlConnection(SqlConn.connectionstring);
                sqlConnection.Open();
                // In sysobjects, xtype 'U' marks user tables and 'V' marks views. The aliased,
                // sorted result gives one table with a single TABLE_NAME column.
                SqlCommand sqlCommand = new SqlCommand("select [name] as TABLE_NAME from sysobjects where xtype in ('U','V') ORDER BY TABLE_NAME ASC", sqlConnection);
                sqlCommand.CommandType = CommandType.Text;
                SqlDataAdapter adapeter = new SqlDataAdapter(sqlCommand);
                DataSet DataSet = new DataSet();
                adapeter.Fill(DataSet);
                GetSqlTableNames = System.Windows.Data.CollectionViewSource.GetDefaultView(DataSet.Tables[0]);
                // This list has no placeholder row, so the first real table or view is selected.
                // With no tables or views, the [0] index throws, and nothing in this method
                // catches it.
                TableSelectedItem = ((DataView)GetSqlTableNames.SourceCollection)[0];
            }
        }
        #endregion
        #region Access Database
        /// <summary>
        /// Each read builds a new RelayCommand. The command parameter is ignored, and every
        /// execution calls onBrowseCommand.
        /// </summary>
        public ICommand BrowseCommand
        {
            get
            {
                {
                    return new RelayCommand(param =>
                        onBrowseCommand()
                    );

                }
            }
        }
        /// <summary>
        /// Lets the user pick an .mdb or .accdb file. It only sets AccDb; the table list is built
        /// later by onDisplayAccessTable.
        /// </summary>
        private void onBrowseCommand()
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.DefaultExt = ".mdb";
            dialog.Filter = "Microsoft Access Database (.mdb)|*.mdb|Microsoft Office Access 2007 Database(.accdb)|*.accdb";
            // Display OpenFileDialog by calling ShowDialog method
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();


            // Get the selected file name and display in a TextBox
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // AccDb changes only when the dialog is confirmed with OK. Cancelling keeps the
                // earlier path.
                AccDb = dialog.FileName;
            }
        }
        /// <summary>
        /// Opens the Access file in AccDb, lists its tables through the OLE DB schema API and puts
        /// them behind a "---Select---" placeholder row in GetSqlTableNames. On a missing file or
        /// any failure it shows a message and leaves the table list as it was.
        /// </summary>
        private void onDisplayAccessTable()
        {
            // ConnectedDatabaseName is set before the file check, so it reads "Access" even when
            // the file is missing and nothing loads.
            ConnectedDatabaseName = "Access";
            if (!File.Exists(AccDb))
            {
                MessageBox.Show("File Does Not Exists");
                return;
            }
            OleDbConnection oleDbConnection = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + AccDb + ";User Id=;Password=;");
            try
            {
                var provider = DbProviderFactories.GetFactory("System.Data.OleDb");
                // The connection is held in the shared connection member. The using block disposes
                // it at the end, so afterwards that member refers to a closed, disposed
                // connection.
                using (connection = provider.CreateConnection())
                {
                    // The provider is chosen from the extension, compared in lower case. For
                    // example, "C:\Data\Staff.ACCDB" gets the ACE 12.0 provider, and any other
                    // name, such as "Staff.mdb", keeps Jet 4.0.
                    SqlConStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + AccDb;
                    if (AccDb.ToLower().EndsWith(".accdb"))
                        SqlConStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + AccDb;
                    // AccPass is appended as the database password only when it is non-empty. If
                    // AccPass is null, Equals throws and the catch below reports the error.
                    if (!AccPass.Equals(""))
                        SqlConStr = SqlConStr + ";Database Password=" + AccPass;

                    connection.ConnectionString = SqlConStr;


                    // The Tables schema takes four restrictions in order: catalog, owner, table
                    // name and type. Only the type is fixed, to "Table", so the result lists the
                    // file's ordinary tables.
                    var restrictions = new string[4];
                    //catalog
                    restrictions[0] = null;
                    //owner
                    restrictions[1] = null;
                    //table name
                    restrictions[2] = null;
                    //type
                    restrictions[3] = "Table";

                    connection.Open();
                    var userTables = connection.GetSchema("Tables", restrictions);
                    DataTable table2 = new DataTable();
                    table2.Columns.Add(new DataColumn("TableName"));
                    // The placeholder goes in at position 0 before any table names. The selection
                    // made below therefore starts on "---Select---" and not on a real table.
                    DataRow dr = table2.NewRow();
                    dr[0] = "---Select---";
                    table2.Rows.InsertAt(dr, 0);
                    table2.AcceptChanges();

                    // Only TABLE_NAME is copied from each schema row into the single TableName
                    // column, which is the column the saved-table lookup in SelectLastImportAccess
                    // filters on.
                    foreach (DataRow dtr in userTables.Rows)
                    {
                        DataRow row = table2.NewRow();
                        row["TableName"] = dtr["TABLE_NAME"].ToString();
                        table2.Rows.Add(row);
                        table2.AcceptChanges();

                    }
                    GetSqlTableNames = System.Windows.Data.CollectionViewSource.GetDefaultView(table2);
                    TableSelectedItem = ((DataView)GetSqlTableNames.SourceCollection)[0];
                }
            }
            catch (Exception ex)
            {
                // The message shows the provider's error text, for example for a missing provider
                // or a wrong password.
                MessageBox.Show("Could not Connect to Access Database" + Environment.NewLine + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Restores a card's last Access import. It reads the Last_Import row for the card and
        /// project, and only if the saved file still exists does it restore the password, user,
        /// condition, link field, table and per-field mappings. The order matters:
        /// onDisplayAccessTable must rebuild the table list before the saved table name can be
        /// selected in it.
        /// </summary>
        public void SelectLastImportAccess(int projectid, int cardid)
        {
            SQLiteCommand cmd = new SQLiteCommand("select * from Last_Import WHERE CardId=" + cardid + " and ProjectId=" + projectid, ConnectionHelper.sqlCon());
            // The query is built by concatenating the two integer ids. Only the first matching row
            // is used.
            DataTable DtLastImprt = ConnectionHelper.ExecuteDataTable("select * from Last_Import WHERE CardId=" + cardid + " and ProjectId=" + projectid);
            if (DtLastImprt.Rows.Count > 0)
            {
                AccDb = DtLastImprt.Rows[0]["MSAccessFileName"].ToString();
                if (System.IO.File.Exists(AccDb))
                {
                    AccPass = DtLastImprt.Rows[0]["MSAccesPassword"].ToString();
                    AccUser = DtLastImprt.Rows[0]["MSAccessUserName"].ToString();
                    // Every view lookup in this method follows one pattern. It finds the matching
                    // DataRow with Table.Select, then picks DefaultView[Rows.IndexOf(row)]. That
                    // position only lines up when the default view is neither sorted nor filtered.
                    DataRow[] dr = ((DataView)AccessOverrites.SourceCollection).Table.Select("Conditions='" + DtLastImprt.Rows[0]["MSAccessCondition"].ToString() + "'");
                    if (dr.Length != 0)
                        AccessOverritesView = ((DataView)AccessOverrites.SourceCollection).Table.DefaultView[((DataView)AccessOverrites.SourceCollection).Table.Rows.IndexOf(dr[0])];

                    DataRow[] dr2 = ((DataView)AccessLinkFields.SourceCollection).Table.Select("SqlFieldName='" + DtLastImprt.Rows[0]["MSAccessUniqueFld"].ToString() + "'");
                    if (dr2.Length != 0)
                        AccessLinkFieldsView = ((DataView)AccessLinkFields.SourceCollection).Table.DefaultView[((DataView)AccessLinkFields.SourceCollection).Table.Rows.IndexOf(dr2[0])];

                    this.onDisplayAccessTable();

                    // Single quotes in the saved table name are doubled so that a name like O'Neil
                    // forms a valid DataTable filter expression.
                    DataRow[] dr3 = ((DataView)GetSqlTableNames.SourceCollection).Table.Select("TableName='" + DtLastImprt.Rows[0]["AccessTableName"].ToString().Replace("'", "''") + "'");
                    if (dr3.Length != 0)
                        TableSelectedItem = ((DataView)GetSqlTableNames.SourceCollection).Table.DefaultView[((DataView)GetSqlTableNames.SourceCollection).Table.Rows.IndexOf(dr3[0])];


                    // Detail rows of type 2 hold this card's Access field mappings and are linked
                    // to the parent by its Id.
                    DataTable dtcardFields = ConnectionHelper.ExecuteDataTable("Select * from Last_Import_Dtls Where type=2 and ParentID =" + DtLastImprt.Rows[0]["Id"].ToString());
                    foreach (DataRow drcardfs in dtcardFields.Rows)//get Card Setup Details
                    {
                        // Each detail row is compared with every CardDbFieldLink entry, and every
                        // entry whose CardId equals the saved DesignId is updated.
                        for (int i = 0; i < CardDbFieldLink.Count; i++)
                        {
                            //Folder Selection
                            if (CardDbFieldLink[i].CardId == drcardfs["DesignId"].ToString())
                            {
                                // A value containing the separator is split into three parts: [0]
                                // folder, [1] field, [2] image type. For example, "Photos" +
                                // separator + "EmpPhoto" + separator + "JPG" gives FolderString
                                // "Photos", field "EmpPhoto" and image type "JPG".
                                if (drcardfs["FieldName"].ToString().Contains("#############@@@@@@@@@@@@"))
                                {
                                    CardDbFieldLink[i].ImageFolder = true;
                                    string[] strarray = new string[] { "#############@@@@@@@@@@@@" };
                                    // RemoveEmptyEntries drops empty parts, so the positions only
                                    // hold when all three parts are present. An index error from a
                                    // shorter split lands in the empty catch, and the remaining
                                    // selections for that entry stay unset.
                                    try
                                    {
                                        // isImport is true while the saved selections are
                                        // assigned. It is set back to false after the try block,
                                        // whether or not the catch ran.
                                        CardDbFieldLink[i].isImport = true;
                                        DataRow[] dr4 = CardDbFieldLink[i].GetExcelFieldACC.Select("FieldName='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[1].Replace("'", "''") + "'");
                                        if (dr4.Length != 0)
                                        {
                                            CardDbFieldLink[i].CardSelectionACC = CardDbFieldLink[i].GetExcelFieldACC.DefaultView[CardDbFieldLink[i].GetExcelFieldACC.Rows.IndexOf(dr4[0])];
                                            CardDbFieldLink[i].FolderString = drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[0];
                                            CardDbFieldLink[i].CardSelectionACC = CardDbFieldLink[i].GetExcelFieldACC.DefaultView[CardDbFieldLink[i].GetExcelFieldACC.Rows.IndexOf(dr4[0])];

                                        }

                                        DataRow[] dr5 = CardDbFieldLink[i].DtImageType.Select("ImageType='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[2] + "'");

                                        if (dr5.Length != 0)
                                            CardDbFieldLink[i].imgformat = CardDbFieldLink[i].DtImageType.DefaultView[CardDbFieldLink[i].DtImageType.Rows.IndexOf(dr5[0])];

                                    }
                                    catch { }
                                    CardDbFieldLink[i].isImport = false;
                                }
                                else
                                {
                                    try
                                    {
                                        // A value without the separator is a plain field name,
                                        // matched against the FieldName column of the entry's
                                        // Access field list.
                                        CardDbFieldLink[i].isImport = true;
                                        DataRow[] dr4 = CardDbFieldLink[i].GetExcelFieldACC.Select("FieldName='" + drcardfs["FieldName"].ToString().Replace("'", "''") + "'");
                                        if (dr4.Length != 0)
                                            CardDbFieldLink[i].CardSelectionACC = CardDbFieldLink[i].GetExcelFieldACC.DefaultView[CardDbFieldLink[i].GetExcelFieldACC.Rows.IndexOf(dr4[0])];
                                    }
                                    catch { }
                                    CardDbFieldLink[i].isImport = false;
                                }
                            }

                        }




                    }
                    // After the field loop, the condition is selected again. The link-field lookup
                    // here filters on the DesignId column instead of SqlFieldName.
                    DataRow[] dr8 = ((DataView)AccessOverrites.SourceCollection).Table.Select("Conditions='" + DtLastImprt.Rows[0]["MSAccessCondition"].ToString() + "'");
                    if (dr8.Length != 0)
                        AccessOverritesView = ((DataView)AccessOverrites.SourceCollection).Table.DefaultView[((DataView)AccessOverrites.SourceCollection).Table.Rows.IndexOf(dr8[0])];

                    DataRow[] dr9 = ((DataView)AccessLinkFields.SourceCollection).Table.Select("DesignId='" + DtLastImprt.Rows[0]["MSAccessUniqueFld"].ToString() + "'");
                    if (dr9.Length != 0)
                        AccessLinkFieldsView = ((DataView)AccessLinkFields.SourceCollection).Table.DefaultView[((DataView)AccessLinkFields.SourceCollection).Table.Rows.IndexOf(dr9[0])];

                    // AccessPrimaryFld selects the unique field, with quotes doubled as in the
                    // table lookup.
                    DataRow[] dr10 = ((DataView)AccessUniqueFields.SourceCollection).Table.Select("FieldName='" + DtLastImprt.Rows[0]["AccessPrimaryFld"].ToString().Replace("'", "''") + "'");
                    if (dr10.Length != 0)
                        AccessUniqueFieldsView = ((DataView)AccessUniqueFields.SourceCollection).Table.DefaultView[((DataView)AccessUniqueFields.SourceCollection).Table.Rows.IndexOf(dr10[0])];

                }


            }

            // Closes the connection handed to cmd by ConnectionHelper.sqlCon(). This runs whether
            // or not a saved row was found.
            cmd.Connection.Close();
        }

        /// <summary>
        /// Restores a card's last directory import: the server path, the type 4 field mappings for
        /// tControl2 entries, and the condition, link and primary-field selections.
        /// onConnectActiveDirectoryPath runs after the path is set and before any field is matched.
        /// </summary>
        public void SelectLastImportAccDir(int projectid, int cardid)
        {
            DataTable DtLastImprt = ConnectionHelper.ExecuteDataTable("select * from Last_Import WHERE CardId=" + cardid + " and ProjectId=" + projectid);
            if (DtLastImprt.Rows.Count > 0)
            {
                ActDirServerPath = DtLastImprt.Rows[0]["ActDirServerName"].ToString();
                string[] strarray = new string[] { "#############@@@@@@@@@@@@" };
                DataTable dtdtcardFields = ConnectionHelper.ExecuteDataTable("Select * from Last_Import_Dtls Where type=4 and ParentID =" + DtLastImprt.Rows[0]["Id"].ToString());

                onConnectActiveDirectoryPath();
                foreach (DataRow drcardfs in dtdtcardFields.Rows)//get Card Setup Details
                {
                    for (int i = 0; i < tControl2.Count; i++)
                    {
                        //Folder Selection
                        if (tControl2[i].CardId == drcardfs["DesignId"].ToString())
                        {
                            // For DATE entries the saved value is either field + separator +
                            // format, or separator + format with no field. Other entries use the
                            // folder, field and image type layout.
                            if (drcardfs["FieldName"].ToString().Contains("#############@@@@@@@@@@@@"))
                            {
                                if (tControl2[i].Type == "DATE")
                                {
                                    // For example, "HireDate" + separator + "dd/MM/yyyy" splits
                                    // into field "HireDate" at [0] and format "dd/MM/yyyy" at [1].
                                    // The format is optional, hence the length check below.
                                    if (!drcardfs["FieldName"].ToString().StartsWith("#############@@@@@@@@@@@@"))
                                    {
                                        DataRow[] dr4 = tControl2[i].GetExcelFieldActDir.Select("FieldName='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[0].Replace("'", "''") + "'");

                                        if (dr4.Length != 0)
                                            tControl2[i].cardSelectionActDir = tControl2[i].GetExcelFieldActDir.DefaultView[tControl2[i].GetExcelFieldActDir.Rows.IndexOf(dr4[0])];

                                        if (drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries).Length > 1)
                                        {
                                            DataRow[] dr5 = tControl2[i].DtFormats.Select("dateformat='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[1] + "'");
                                            if (dr5.Length != 0)
                                                tControl2[i].dateformat = tControl2[i].DtFormats.DefaultView[tControl2[i].DtFormats.Rows.IndexOf(dr5[0])];

                                        }
                                    }
                                    else
                                    {
                                        // A value that starts with the separator loses its empty
                                        // first part to RemoveEmptyEntries, so the date format
                                        // sits at [0].
                                        DataRow[] dr5 = tControl2[i].DtFormats.Select("dateformat='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[0] + "'");
                                        if (dr5.Length != 0)
                                            tControl2[i].dateformat = tControl2[i].DtFormats.DefaultView[tControl2[i].DtFormats.Rows.IndexOf(dr5[0])];

                                    }
                                }
                                else
                                {
                                    // Same three-part layout as the Access image case, but this
                                    // method has no catch. A split with fewer than three parts
                                    // throws out of it.
                                    DataRow[] dr4 = tControl2[i].GetExcelFieldActDir.Select("FieldName='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[1].Replace("'", "''") + "'");
                                    if (dr4.Length != 0)
                                    {
                                        tControl2[i].cardSelectionActDir = tControl2[i].GetExcelFieldActDir.DefaultView[tControl2[i].GetExcelFieldActDir.Rows.IndexOf(dr4[0])];
                                        tControl2[i].FolderString = drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[0];
                                    }

                                    DataRow[] dr5 = tControl2[i].DtImageType.Select("ImageType='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[2] + "'");
                                    if (dr5.Length != 0)
                                        tControl2[i].imgformat = tControl2[i].DtImageType.DefaultView[tControl2[i].DtImageType.Rows.IndexOf(dr5[0])];
                                }


                            }
                            else
                            {
                                DataRow[] dr4 = tControl2[i].GetExcelFieldActDir.Select("FieldName='" + drcardfs["FieldName"].ToString().Replace("'", "''") + "'");
                                if (dr4.Length != 0)
                                    tControl2[i].cardSelectionActDir = tControl2[i].GetExcelFieldActDir.DefaultView[tControl2[i].GetExcelFieldActDir.Rows.IndexOf(dr4[0])];
                            }
                        }


                    }
                }
                // The three selections below are restored after the field loop, from the
                // ActDirCondition, ActDirUniqueFld and ActDirlPrimaryFld columns.
                DataRow[] dr = ((DataView)ActDirOverrites.SourceCollection).Table.Select("Conditions='" + DtLastImprt.Rows[0]["ActDirCondition"].ToString() + "'");
                if (dr.Length != 0)
                    ActDirOverritesView = ((DataView)ActDirOverrites.SourceCollection).Table.DefaultView[((DataView)ActDirOverrites.SourceCollection).Table.Rows.IndexOf(dr[0])];

                DataRow[] dr2 = ((DataView)ActDirLinkFields.SourceCollection).Table.Select("SqlFieldName='" + DtLastImprt.Rows[0]["ActDirUniqueFld"].ToString().Replace("'", "''") + "'");
                if (dr2.Length != 0)
                    ActDirFieldsView = ((DataView)ActDirLinkFields.SourceCollection).Table.DefaultView[((DataView)ActDirLinkFields.SourceCollection).Table.Rows.IndexOf(dr2[0])];



                DataRow[] dr3 = ((DataView)ActDirUniqueFields.SourceCollection).Table.Select("FieldName='" + DtLastImprt.Rows[0]["ActDirlPrimaryFld"].ToString().Replace("'", "''") + "'");
                if (dr3.Length != 0)
                    ActDirUniqueFieldsView = ((DataView)ActDirUniqueFields.SourceCollection).Table.DefaultView[((DataView)ActDirUniqueFields.SourceCollection).Table.Rows.IndexOf(dr3[0])];

            }
        }

        /// <summary>
        /// Restores a card's last Excel import. It reopens the saved workbook on the saved sheet,
        /// maps the type 1 detail rows onto tControl2 by header name, then selects the saved
        /// condition and link field.
        /// </summary>
        public void SelectLastImportExcel(int projectid, int cardid)
        {
            DataTable DtLastImprt = ConnectionHelper.ExecuteDataTable("select * from Last_Import WHERE CardId=" + cardid + " and ProjectId=" + projectid);
            if (DtLastImprt.Rows.Count > 0)
            {

                ExcelFilePath = DtLastImprt.Rows[0]["MSExcelFileName"].ToString();
                // If the stored sheet index is missing or not a number, the parse throws and the
                // default of 1 is kept. For example, "" or "abc" both select the first worksheet.
                int sheetindex = 1;
                try
                {
                    sheetindex = Int32.Parse(DtLastImprt.Rows[0]["MSExcelSheetIndex"].ToString());
                }
                catch { }
                // LoadExcelSheets rebuilds the sheet list and reads the header row into each
                // entry's lookup. Saved field names can only be matched after it has run.
                this.LoadExcelSheets(ExcelFilePath, sheetindex);
                DataTable dtcardFields = ConnectionHelper.ExecuteDataTable("Select * from Last_Import_Dtls Where type=1 and ParentID =" + DtLastImprt.Rows[0]["Id"].ToString());
                string[] strarray = new string[] { "#############@@@@@@@@@@@@" };
                foreach (DataRow drcardfs in dtcardFields.Rows)//get Card Setup Details
                {
                    for (int i = 0; i < tControl2.Count; i++)
                    {
                        //Folder Selection
                        if (tControl2[i].CardId == drcardfs["DesignId"].ToString())
                        {
                            if (drcardfs["FieldName"].ToString().Contains("#############@@@@@@@@@@@@"))
                            {
                                if (tControl2[i].Type == "DATE")
                                {
                                    if (!drcardfs["FieldName"].ToString().StartsWith("#############@@@@@@@@@@@@"))
                                    {
                                        // Excel mappings match on the Name column, which holds the
                                        // header texts read from row 1 of the sheet. The DATE and
                                        // image layouts are the same as in SelectLastImportAccDir.
                                        DataRow[] dr4 = tControl2[i].GetExcelField.Select("Name='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[0].Replace("'", "''") + "'");

                                        if (dr4.Length != 0)
                                            tControl2[i].CardSelection = tControl2[i].GetExcelField.DefaultView[tControl2[i].GetExcelField.Rows.IndexOf(dr4[0])];

                                        if (drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries).Length > 1)
                                        {
                                            DataRow[] dr5 = tControl2[i].DtFormats.Select("dateformat='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[1] + "'");
                                            if (dr5.Length != 0)
                                                tControl2[i].dateformat = tControl2[i].DtFormats.DefaultView[tControl2[i].DtFormats.Rows.IndexOf(dr5[0])];

                                        }
                                    }
                                    else
                                    {
                                        DataRow[] dr5 = tControl2[i].DtFormats.Select("dateformat='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[0] + "'");
                                        if (dr5.Length != 0)
                                            tControl2[i].dateformat = tControl2[i].DtFormats.DefaultView[tControl2[i].DtFormats.Rows.IndexOf(dr5[0])];

                                    }
                                }
                                else
                                {
                                    DataRow[] dr4 = tControl2[i].GetExcelField.Select("Name='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[1].Replace("'", "''") + "'");
                                    if (dr4.Length != 0)
                                    {
                                        tControl2[i].CardSelection = tControl2[i].GetExcelField.DefaultView[tControl2[i].GetExcelField.Rows.IndexOf(dr4[0])];
                                        tControl2[i].FolderString = drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[0];
                                    }

                                    DataRow[] dr5 = tControl2[i].DtImageType.Select("ImageType='" + drcardfs["FieldName"].ToString().Split(strarray, StringSplitOptions.RemoveEmptyEntries)[2] + "'");
                                    if (dr5.Length != 0)
                                        tControl2[i].imgformat = tControl2[i].DtImageType.DefaultView[tControl2[i].DtImageType.Rows.IndexOf(dr5[0])];
                                }


                            }
                            else
                            {
                                DataRow[] dr4 = tControl2[i].GetExcelField.Select("Name='" + drcardfs["FieldName"].ToString().Replace("'", "''") + "'");
                                if (dr4.Length != 0)
                                    tControl2[i].CardSelection = tControl2[i].GetExcelField.DefaultView[tControl2[i].GetExcelField.Rows.IndexOf(dr4[0])];
                            }
                        }


                    }
                }
                // The Excel condition is read from the MSSExcelCondition column, and the link
                // field from MSExcelUniqueFld with quotes doubled.
                DataRow[] dr = ((DataView)ExcelOverrites.SourceCollection).Table.Select("Conditions='" + DtLastImprt.Rows[0]["MSSExcelCondition"].ToString() + "'");
                if (dr.Length != 0)
                    ExcelOverritesView = ((DataView)ExcelOverrites.SourceCollection).Table.DefaultView[((DataView)ExcelOverrites.SourceCollection).Table.Rows.IndexOf(dr[0])];

                DataRow[] dr2 = ((DataView)ExcelLinkFields.SourceCollection).Table.Select("SqlFieldName='" + DtLastImprt.Rows[0]["MSExcelUniqueFld"].ToString().Replace("'", "''") + "'");
                if (dr2.Length != 0)
                    ExcelLinkFieldsView = ((DataView)ExcelLinkFields.SourceCollection).Table.DefaultView[((DataView)ExcelLinkFields.SourceCollection).Table.Rows.IndexOf(dr2[0])];

            }
        }
        #endregion
        #region Excels functions

        /// <summary>
        /// Reads the whole first worksheet of ExcelFilePath into dsExcel as table "dtExcel". Row 1
        /// becomes the column names and the header lists, and every later row becomes a data row.
        /// The loadfrmDB argument is not read.
        /// </summary>
        private void LoadExcelValues(bool loadfrmDB)
        {
            Application excelCreate = null;
            try
            {
                dsExcel = new DataSet();
                lstExcelCols = new List<string>();
                lstExcelColsdb = new DataTable();
                string FileName = ExcelFilePath;
                // Excel is only started when Common_Functions.IsFileLocked returns false for the
                // file. Otherwise the user sees a warning.
                if (Common_Functions.IsFileLocked(new FileInfo(FileName)) == false)
                {
                    lstExcelColsdb.Columns.Add("Name");

                    excelCreate = new ApplicationClass();
                    Worksheet m_objSheet;
                    // Worksheets are indexed from 1, so Sheets[1] is the first sheet in the
                    // workbook, whatever its name.
                    m_objSheet = (Worksheet)excelCreate.Workbooks.Open(FileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing).Sheets[1];

                    // create new datatable which contains excel coloumn header names
                    DataTable data = new DataTable("dtExcel");
                    dsExcel.Tables.Add(data);

                    // The sizes come from UsedRange, the block of cells Excel counts as used.
                    // Cells are then read from row 1 and column 1 up to those counts.
                    int totalCount = m_objSheet.UsedRange.Cells.Columns.Count;
                    int totalRows = m_objSheet.UsedRange.Cells.Rows.Count;
                    //creat columns for dataTable
                    for (int k = 1; k <= totalCount; k++)
                    {
                        // Column names are the header cells' displayed Text. Two identical header
                        // texts make Columns.Add throw, and the outer catch shows that message.
                        string excelCol = (((Microsoft.Office.Interop.Excel.Range)m_objSheet.Cells[1, k]).Text).ToString();
                        data.Columns.Add(excelCol, System.Type.GetType("System.String"));
                    }
                    for (int j = 1; j <= totalRows; j++)
                    {

                        //Draw row from the sheet into the table
                        DataRow row = dsExcel.Tables["dtExcel"].NewRow();
                        for (int i = 1; i <= totalCount; i++)
                        {
                            string cellText = (((Microsoft.Office.Interop.Excel.Range)m_objSheet.Cells[j, i]).Text).ToString();
                            // Header texts are collected in two forms: a string list and a
                            // one-column DataTable named "Name", which is the table the
                            // saved-mapping lookups filter on.
                            if (j == 1)
                            {
                                lstExcelCols.Add(cellText);
                                lstExcelColsdb.Rows.Add(cellText);
                            }
                            row[i - 1] = cellText;


                        }
                        // j>1 to ignore coloumn header
                        if (j > 1)
                            dsExcel.Tables["dtExcel"].Rows.Add(row);
                    }
                    onGetExcelColumn(SelectedView);
                }
                else
                {
                    MessageBox.Show("Required file is in use", "Access denied !", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Excel", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Quit runs after the catch, so Excel is closed even when reading fails. Exceptions
            // are reported to the user.
            if (excelCreate != null)
                excelCreate.Quit();
        }
        /// <summary>
        /// Opens the workbook, fills Sheets with a "--Select--" placeholder followed by each
        /// worksheet name and its 1-based index, and selects the row at the given index. It then
        /// reads only the header row of that sheet into the column lists; data rows are not loaded
        /// here.
        /// </summary>
        private void LoadExcelSheets(string filename, int index)
        {
            Application excelCreate = null;
            try
            {
                dsExcel = new DataSet();
                lstExcelCols = new List<string>();
                lstExcelColsdb = new DataTable();

                ExcelFilePath = filename;
                if (Common_Functions.IsFileLocked(new FileInfo(ExcelFilePath)) == false)
                {
                    lstExcelColsdb.Columns.Add("Name");

                    excelCreate = new ApplicationClass();
                    Workbook workBook = excelCreate.Workbooks.Open(ExcelFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    DataTable sheets = new DataTable();
                    sheets.Columns.Add("SheetName");
                    sheets.Columns.Add("SheetIndex");
                    DataRow dr = sheets.NewRow();
                    dr["SheetName"] = "--Select--";
                    // The placeholder stores index "0", so the data row position in the list
                    // equals the worksheet number.
                    dr["SheetIndex"] = "0";
                    sheets.Rows.Add(dr);
                    for (int i = 1; i <= workBook.Sheets.Count; i++)
                    {
                        Worksheet ws = (Worksheet)workBook.Sheets[i];

                        //Load dropdown
                        DataRow row = sheets.NewRow();
                        row["SheetName"] = ws.Name;
                        row["SheetIndex"] = i.ToString();
                        sheets.Rows.Add(row);
                    }

                    Sheets = System.Windows.Data.CollectionViewSource.GetDefaultView(sheets);
                    // loadfrmdb is set before SelectedViewSheets is assigned, so whatever that
                    // setter does runs with the flag already true.
                    loadfrmdb = true;
                    // Row 0 is the "--Select--" placeholder, so a saved sheet index n selects the
                    // n-th worksheet. An index past the last sheet throws, and the catch below
                    // reports it.
                    SelectedViewSheets = ((DataView)Sheets.SourceCollection)[index];
                    // Column [1] is SheetIndex. For example, with sheets "Data" and "Lookup" and
                    // an index of 2, the row is "Lookup" with "2", and Sheets[2] is opened. An
                    // index of 0 picks the placeholder, and Sheets[0] throws because Excel counts
                    // from 1.
                    Worksheet m_objSheet = (Worksheet)workBook.Sheets[Int32.Parse(SelectedViewSheets[1].ToString())];
                    // create new datatable which contains excel coloumn header names
                    DataTable data = new DataTable("dtExcel");
                    dsExcel.Tables.Add(data);

                    // Only row 1 is read here, so dsExcel's "dtExcel" table gets columns but no
                    // data rows.
                    int totalCount = m_objSheet.UsedRange.Cells.Columns.Count;
                    int totalRows = m_objSheet.UsedRange.Cells.Rows.Count;
                    //creat columns for dataTable
                    for (int k = 1; k <= totalCount; k++)
                    {
                        string excelCol = (((Microsoft.Office.Interop.Excel.Range)m_objSheet.Cells[1, k]).Text).ToString();
                        data.Columns.Add(excelCol, System.Type.GetType("System.String"));
                        lstExcelCols.Add(excelCol);
                        lstExcelColsdb.Rows.Add(excelCol);
                    }
                    onGetExcelColumn(SelectedView);


                    if (excelCreate != null)
                        excelCreate.Quit();
                }
                else
                {
                    MessageBox.Show("Required file is in use", "Access denied !", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Excel", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            if (excelCreate != null)
                excelCreate.Quit();
        }
        /// <summary>
        /// Lists the worksheets of the file from GetExcelPath and selects the "--Select--"
        /// placeholder. It reads no headers, so the column lists stay empty.
        /// </summary>
        private void LoadExcelSheets()
        {
            Application excelCreate = null;
            try
            {
                dsExcel = new DataSet();
                lstExcelCols = new List<string>();
                lstExcelColsdb = new DataTable();

                ExcelFilePath = GetExcelPath();
                if (Common_Functions.IsFileLocked(new FileInfo(ExcelFilePath)) == false)
                {
                    lstExcelColsdb.Columns.Add("Name");

                    excelCreate = new ApplicationClass();
                    Workbook workBook = excelCreate.Workbooks.Open(ExcelFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    DataTable sheets = new DataTable();
                    sheets.Columns.Add("SheetName");
                    sheets.Columns.Add("SheetIndex");
                    DataRow dr = sheets.NewRow();
                    dr["SheetName"] = "--Select--";
                    dr["SheetIndex"] = "0";
                    sheets.Rows.Add(dr);
                    for (int i = 1; i <= workBook.Sheets.Count; i++)
                    {
                        Worksheet ws = (Worksheet)workBook.Sheets[i];

                        //Load dropdown
                        DataRow row = sheets.NewRow();
                        row["SheetName"] = ws.Name;
                        row["SheetIndex"] = i.ToString();
                        sheets.Rows.Add(row);
                    }
                    Sheets = System.Windows.Data.CollectionViewSource.GetDefaultView(sheets);
                    // Row 0 is the placeholder, so no real sheet is selected yet.
                    SelectedViewSheets = ((DataView)Sheets.SourceCollection)[0];

                    if (excelCreate != null)
                        excelCreate.Quit();
                    // excelCreate is cleared after Quit, so the Quit check at the end of the
                    // method does nothing on the success path.
                    excelCreate = null;
                }
                else
                {
                    MessageBox.Show("Required file is in use", "Access denied !", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception)
            {
            }
            if (excelCreate != null)
                excelCreate.Quit();
        }
        #endregion
    }
}
