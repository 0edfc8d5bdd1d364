using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalnoTia.View.Admin;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.FrontEnd.Model.Admin
{
    /// <summary>
    /// The members the other parts of ExcelControls use but none declares: the field mapping
    /// rows, the source connections, the last-import settings and the commands of the view.
    /// </summary>
    public partial class ExcelControls : ViewModelBase
    {
        /// <summary>
        /// Every field of the chosen template with its source column (auto numbers included); the
        /// view lists the others.
        /// </summary>
        public List<ExcelColumnValue1> tControl2 = new List<ExcelColumnValue1>();
        /// <summary>
        /// Reads the template's control properties (Step, Number, CharacterCasing, ...).
        /// </summary>
        public DataEntryViewModel DEVM = new DataEntryViewModel();
        public static DEntry DataEntryModel = new DEntry();
        /// <summary>
        /// The progress view the running import reports to.
        /// </summary>
        public ImportProgress p1;
        /// <summary>
        /// The admin screen's grid the view is shown in.
        /// </summary>
        public Grid grdMain;
        public List<string> lstExcelCols = new List<string>();
        /// <summary>
        /// Column names of the SQL Server table, comma separated (ExcelColumnValue1 fills it).
        /// </summary>
        public StringBuilder StrFlds = new StringBuilder();
        private bool loadfrmdb = false;
        private bool IsSqlExists = false;
        private DbConnection connection;
        private string _ExcelFilePath = "";
        private string _ActDirServerPath = "";
        private string _AccUser = "";
        private string _AccPass = "";
        private string _sqlservername = "";
        private string _sqlserverdbname = "";
        private string _sqlusername = "";
        private string _sqlpassword = "";

        /// <summary>
        /// The table picked from the Access or SQL Server list. Picking a real table (not the
        /// placeholder) reloads the field mapping for that source.
        /// </summary>
        public DataRowView TableSelectedItem
        {
            get { return _tableSelectedItem; }
            set
            {
                _tableSelectedItem = value;
                if (value != null && value[0].ToString() != "---Select---")
                {
                    if (ConnectedDatabaseName == "Sql Server")
                        onGetSqlColumns(SelectedViewSql);
                    else if (ConnectedDatabaseName == "Access")
                        onGetAccessColumns(SelectedViewACC);
                }
                OnPropertyChanged("TableSelectedItem");
            }
        }

        public ICommand DisplaySqlConnection
        {
            get { return new RelayCommand(param => onDisplaySqlConnection()); }
        }

        public ICommand DisplayAccessTable
        {
            get { return new RelayCommand(param => onDisplayAccessTable()); }
        }

        public ICommand ImportFromExcel
        {
            get { return new RelayCommand(param => onImportFromExcel(param)); }
        }

        private void onBrowseExcelPath()
        {
            LoadExcelSheets();
        }

        /// <summary>
        /// param is the TextBox that shows the image folder.
        /// </summary>
        private void onOpenFolderPath(object param)
        {
            System.Windows.Forms.FolderBrowserDialog fDlg = new System.Windows.Forms.FolderBrowserDialog();
            if (fDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                ((TextBox)param).Text = fDlg.SelectedPath;
        }

        /// <summary>
        /// Asks for the workbook; a cancelled dialog keeps the current path.
        /// </summary>
        private string GetExcelPath()
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Excel Workbook (*.xls;*.xlsx)|*.xls;*.xlsx";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return dialog.FileName;
            return _ExcelFilePath;
        }

        /// <summary>
        /// Position of the field's chosen column in the source's table, or -1 when none is chosen.
        /// </summary>
        public int GetIndex(ExcelColumnValue1 field)
        {
            return IndexOf(dsExcel, field.CardSelection);
        }

        public int GetIndexAccess(ExcelColumnValue1 field)
        {
            return IndexOf(dsAccess, field.CardSelectionACC);
        }

        public int GetIndexSql(ExcelColumnValue1 field)
        {
            return IndexOf(dsSql, field.CardSelectionSql);
        }

        public int GetIndexActDir(ExcelColumnValue1 field)
        {
            if (field.cardSelectionActDir == null || lstActDirColsdb == null)
                return -1;
            return lstActDirColsdb.Columns.IndexOf(field.cardSelectionActDir[0].ToString());
        }

        private static int IndexOf(DataSet source, DataRowView column)
        {
            if (column == null || source == null || source.Tables.Count < 1)
                return -1;
            return source.Tables[0].Columns.IndexOf(column[0].ToString());
        }

        /// <summary>
        /// One mapping row per field of the template, in the form the other sources build them
        /// (see onConnectActiveDirectoryPath); fields gives the source's columns.
        /// </summary>
        private List<ExcelColumnValue1> GetFieldLinks(DataRowView card, DataTable fields, string source)
        {
            List<ExcelColumnValue1> links = new List<ExcelColumnValue1>();
            if (card == null || fields == null)
                return links;
            DataEntryModel.CardId = Convert.ToInt32(card[0]);
            DEVM.PropertyDataTable = DataEntryModel.DataEntryLoadControls.Tables[1];
            foreach (DataRowView item in DataEntryModel.GetCardFields(Convert.ToInt64(card[0])))
            {
                string TypeName = item["TypeName"].ToString();
                if (TypeName != "TEXT" && TypeName != "DATE" && TypeName != "PHOTO" && TypeName != "SIGNATURE" && TypeName != "LIST" && TypeName != "AUTO NUMBER")
                    continue;
                DEVM.PropertyDesignId = Convert.ToDecimal(item["DesignId"].ToString());
                ExcelColumnValue1 link = new ExcelColumnValue1() { CardFieldName = item["PropertyValue"].ToString(), CardId = item["DesignId"].ToString(), DesignId = Convert.ToInt32(item["DesignId"]), Type = TypeName, DataType = DEVM.GetControlProp("DataType"), Mandatory = DEVM.GetControlProp("Mandatory") };
                if (TypeName == "AUTO NUMBER")
                {
                    // Next number: the configured start, or the last issued plus the step.
                    int last = Convert.ToInt32(DataEntryModel.GetAutoincrementID(Convert.ToInt32(DataEntryModel.CardId), "Field_" + link.CardId));
                    link.AutoValue = last == 0 ? Convert.ToInt32(DEVM.GetControlProp("Number")) : last + Convert.ToInt32(DEVM.GetControlProp("Step"));
                }
                else if (source == "sql")
                    link.GetExcelFieldSql = fields.Copy();
                else if (source == "access")
                    link.GetExcelFieldACC = fields.Copy();
                else
                    link.GetExcelField = fields;
                links.Add(link);
            }
            return links;
        }

        /// <summary>
        /// Maps the template's fields to the header row of the loaded sheet.
        /// </summary>
        private void onGetExcelColumn(DataRowView card)
        {
            tControl2 = GetFieldLinks(card, lstExcelColsdb, "excel");
            ExcelColumns1 = tControl2.FindAll(c => c.Type != "AUTO NUMBER");
        }

        /// <summary>
        /// Reads the chosen SQL Server table's columns (dsSql holds its empty schema until the
        /// import fills it) and maps the template's fields to them.
        /// </summary>
        private void onGetSqlColumns(DataRowView card)
        {
            if (TableSelectedItem == null || ConnectedDatabaseName != "Sql Server")
                return;
            ExcelColumnValue1.strDbType = "sql";
            ExcelColumnValue1.constr = SqlConStr;
            ExcelColumnValue1.tablename = TableSelectedItem["TABLE_NAME"].ToString();
            DataTable fields = new DataTable();
            fields.Columns.Add("FieldName");
            fields.Columns.Add("data_type");
            using (SqlConnection con = new SqlConnection(SqlConStr))
            {
                con.Open();
                foreach (DataRow dr in con.GetSchema("Columns", new string[] { null, null, ExcelColumnValue1.tablename, null }).Rows)
                    fields.Rows.Add(dr["COLUMN_NAME"].ToString(), dr["data_type"].ToString());
                dsSql = new DataSet();
                new SqlDataAdapter("SELECT * FROM [" + ExcelColumnValue1.tablename + "] WHERE 1=0", con).FillSchema(dsSql, SchemaType.Source);
            }
            DataTable unique = new DataTable();
            unique.Columns.Add("FieldName");
            unique.Rows.Add("Please select Primary/Unique Field");
            foreach (DataRow dr in fields.Rows)
                unique.Rows.Add(dr["FieldName"]);
            SqlUniqueFields = System.Windows.Data.CollectionViewSource.GetDefaultView(unique);
            SqlLinkFields = null;
            CardDbFieldLinkSql = GetFieldLinks(card, fields, "sql");
            CardDbFieldLink1Sql = CardDbFieldLinkSql.FindAll(c => c.Type != "AUTO NUMBER");
        }

        /// <summary>
        /// Reads the chosen Access table's columns and maps the template's fields to them.
        /// </summary>
        private void onGetAccessColumns(DataRowView card)
        {
            ExcelColumnValue1.strDbType = "access";
            ExcelColumnValue1.constr = SqlConStr;
            ExcelColumnValue1.tablename = TableSelectedItem[0].ToString();
            DataTable fields = new DataTable();
            fields.Columns.Add("FieldName");
            fields.Columns.Add("data_type");
            DbProviderFactory provider = DbProviderFactories.GetFactory("System.Data.OleDb");
            using (connection = provider.CreateConnection())
            {
                connection.ConnectionString = SqlConStr;
                connection.Open();
                foreach (DataRow dr in connection.GetSchema("Columns", new string[] { null, null, ExcelColumnValue1.tablename, null }).Rows)
                    fields.Rows.Add(dr["COLUMN_NAME"].ToString(), dr["data_type"].ToString());
            }
            AccessLinkFields = null;
            CardDbFieldLink = GetFieldLinks(card, fields, "access");
            CardDbFieldLink1 = CardDbFieldLink.FindAll(c => c.Type != "AUTO NUMBER");
        }

        /// <summary>
        /// Reads the users of the directory at ActDirServerPath into lstActDirColsdb (one column per
        /// attribute) and gives the attribute names as FieldName rows; scope is a SearchScope.
        /// </summary>
        public DataTable GetActiveDirectoryTable(int scope)
        {
            DataTable fields = new DataTable();
            fields.Columns.Add("FieldName");
            lstActDirColsdb = new DataTable();
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(ActDirServerPath))
                using (DirectorySearcher searcher = new DirectorySearcher(entry, "(&(objectCategory=person)(objectClass=user))"))
                {
                    searcher.SearchScope = (SearchScope)scope;
                    foreach (SearchResult result in searcher.FindAll())
                    {
                        foreach (string name in result.Properties.PropertyNames)
                        {
                            if (lstActDirColsdb.Columns.Contains(name))
                                continue;
                            lstActDirColsdb.Columns.Add(name);
                            fields.Rows.Add(name);
                        }
                        DataRow row = lstActDirColsdb.NewRow();
                        foreach (string name in result.Properties.PropertyNames)
                            row[name] = result.Properties[name][0].ToString();
                        lstActDirColsdb.Rows.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not connect to Active Directory" + Environment.NewLine + ex.Message, "LORVOTO");
            }
            return fields;
        }

        /// <summary>
        /// Saves the Excel import settings for one project/card pair in Last_Import (as
        /// UpdateLastImportAccess does for Access) and returns that row's ID.
        /// </summary>
        public static int UpdateLastImportExcel(int projid, int cardid, string fileName, string condition, string uniqueFld, int sheetIndex)
        {
            DataTable dt = ConnectionHelper.ExecuteDataSet(LastImportCommand("SELECT ID FROM Last_Import WHERE ProjectId = @ProjectId and CardId = @CardId", projid, cardid)).Tables[0];
            SQLiteCommand cmd = LastImportCommand(dt.Rows.Count > 0 ?
                "UPDATE Last_Import SET MSExcelFileName = @FileName, MSExcelSheetIndex = @SheetIndex, MSExcelUniqueFld = @UniqueFld, MSSExcelCondition = @Condition WHERE ProjectId = @ProjectId and CardId = @CardId" :
                "INSERT INTO Last_Import(ProjectId, CardId, MSExcelFileName, MSExcelSheetIndex, MSExcelUniqueFld, MSSExcelCondition) VALUES(@ProjectId, @CardId, @FileName, @SheetIndex, @UniqueFld, @Condition)", projid, cardid);
            cmd.Parameters.AddWithValue("@FileName", fileName ?? "");
            cmd.Parameters.AddWithValue("@SheetIndex", sheetIndex.ToString());
            cmd.Parameters.AddWithValue("@UniqueFld", uniqueFld ?? "");
            cmd.Parameters.AddWithValue("@Condition", condition ?? "");
            return SaveLastImport(cmd, dt, 1);
        }

        /// <summary>
        /// Saves the SQL Server import settings (connection, table, condition, link and primary
        /// field) and returns the Last_Import row's ID.
        /// </summary>
        public int UpdateLastImportSql(int projid, int cardid)
        {
            DataTable dt = ConnectionHelper.ExecuteDataSet(LastImportCommand("SELECT ID FROM Last_Import WHERE ProjectId = @ProjectId and CardId = @CardId", projid, cardid)).Tables[0];
            SQLiteCommand cmd = LastImportCommand(dt.Rows.Count > 0 ?
                "UPDATE Last_Import SET SQLServerName = @Server, SQLDBName = @Db, SQLUSerName = @User, SQLPassword = @Password, SqlTableName = @Table, SqlCondition = @Condition, SqlUniqueFld = @UniqueFld, SqlPrimaryFld = @PrimaryFld WHERE ProjectId = @ProjectId and CardId = @CardId" :
                "INSERT INTO Last_Import(ProjectId, CardId, SQLServerName, SQLDBName, SQLUSerName, SQLPassword, SqlTableName, SqlCondition, SqlUniqueFld, SqlPrimaryFld) VALUES(@ProjectId, @CardId, @Server, @Db, @User, @Password, @Table, @Condition, @UniqueFld, @PrimaryFld)", projid, cardid);
            cmd.Parameters.AddWithValue("@Server", sqlservername ?? "");
            cmd.Parameters.AddWithValue("@Db", sqlserverdbname ?? "");
            cmd.Parameters.AddWithValue("@User", sqlusername ?? "");
            cmd.Parameters.AddWithValue("@Password", sqlpassword ?? "");
            cmd.Parameters.AddWithValue("@Table", TableSelectedItem["TABLE_NAME"].ToString());
            cmd.Parameters.AddWithValue("@Condition", SqlOverritesView[0].ToString());
            cmd.Parameters.AddWithValue("@UniqueFld", SqlLinkFieldsView[0].ToString());
            cmd.Parameters.AddWithValue("@PrimaryFld", SqlUniqueFieldsView[0].ToString());
            return SaveLastImport(cmd, dt, 3);
        }

        /// <summary>
        /// A command on the Last_Import row of a project/card pair (@ProjectId, @CardId).
        /// </summary>
        private static SQLiteCommand LastImportCommand(string sql, int projid, int cardid)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, ConnectionHelper.sqlCon());
            cmd.Parameters.AddWithValue("@ProjectId", projid);
            cmd.Parameters.AddWithValue("@CardId", cardid);
            return cmd;
        }

        /// <summary>
        /// Runs the insert or update; an updated row drops its old mappings of that type, which
        /// the caller then inserts anew.
        /// </summary>
        private static int SaveLastImport(SQLiteCommand cmd, DataTable existing, int type)
        {
            ConnectionHelper.ExecuteNonQuery(cmd);
            if (cmd.Connection.State == ConnectionState.Open) cmd.Connection.Close();
            if (existing.Rows.Count == 0)
                return int.Parse(ConnectionHelper.ExecuteDataSet("Select max(ID) FROM Last_Import").Tables[0].Rows[0][0].ToString());
            cmd = new SQLiteCommand("Delete from Last_Import_Dtls WHERE type = @Type and ParentID = @ParentID", ConnectionHelper.sqlCon());
            cmd.Parameters.AddWithValue("@Type", type);
            cmd.Parameters.AddWithValue("@ParentID", existing.Rows[0][0]);
            ConnectionHelper.ExecuteNonQuery(cmd);
            return int.Parse(existing.Rows[0][0].ToString());
        }

        /// <summary>
        /// Access, SQL Server and Active Directory imports run in the progress view, as the Excel
        /// one does. Access and Active Directory save their settings and field mappings first, in
        /// the form SelectLastImportAccess and SelectLastImportAccDir read back (the SQL Server
        /// import saves its own).
        /// </summary>
        private void onImportFromAccess(object parameter)
        {
            int id = UpdateLastImportAccess(int.Parse(PrjSelectedViewACC["ProjectId"].ToString()), int.Parse(SelectedViewACC[0].ToString()));
            foreach (ExcelColumnValue1 field in CardDbFieldLink.FindAll(c => c.Type != "AUTO NUMBER" && c.CardSelectionACC != null))
            {
                string column = field.CardSelectionACC[0].ToString();
                if ((field.Type == "PHOTO" || field.Type == "SIGNATURE") && field.ImageFolder)
                    column = ImageColumn(field, column);
                InsertAccessChild(id, int.Parse(field.CardId), column);
            }
            ShowImportProgress("access");
        }

        private void ActDirImport(object parameter)
        {
            int projid = int.Parse(PrjSelectedViewActDir["ProjectId"].ToString()), cardid = int.Parse(SelectedViewAccDir[0].ToString());
            DataTable dt = ConnectionHelper.ExecuteDataSet(LastImportCommand("SELECT ID FROM Last_Import WHERE ProjectId = @ProjectId and CardId = @CardId", projid, cardid)).Tables[0];
            SQLiteCommand cmd = LastImportCommand(dt.Rows.Count > 0 ?
                "UPDATE Last_Import SET ActDirServerName = @Server, ActDirCondition = @Condition, ActDirUniqueFld = @UniqueFld, ActDirlPrimaryFld = @PrimaryFld WHERE ProjectId = @ProjectId and CardId = @CardId" :
                "INSERT INTO Last_Import(ProjectId, CardId, ActDirServerName, ActDirCondition, ActDirUniqueFld, ActDirlPrimaryFld) VALUES(@ProjectId, @CardId, @Server, @Condition, @UniqueFld, @PrimaryFld)", projid, cardid);
            cmd.Parameters.AddWithValue("@Server", ActDirServerPath ?? "");
            cmd.Parameters.AddWithValue("@Condition", ActDirOverritesView[0].ToString());
            cmd.Parameters.AddWithValue("@UniqueFld", ActDirFieldsView[0].ToString());
            cmd.Parameters.AddWithValue("@PrimaryFld", ActDirUniqueFieldsView[0].ToString());
            int id = SaveLastImport(cmd, dt, 4);
            foreach (ExcelColumnValue1 field in tControl2)
            {
                int index = GetIndexActDir(field);
                if (index == -1 || field.Type == "AUTO NUMBER")
                    continue;
                string column = lstActDirColsdb.Columns[index].ColumnName;
                if (field.Type == "DATE")
                    column += "#############@@@@@@@@@@@@" + (field.dateformat == null ? "" : field.dateformat[0].ToString());
                else if (field.Type == "PHOTO" || field.Type == "SIGNATURE")
                    column = ImageColumn(field, column);
                InsertActChild(id, int.Parse(field.CardId), column);
            }
            ShowImportProgress("ActString");
        }

        /// <summary>
        /// An image mapping: folder, column and image type joined by the separator.
        /// </summary>
        private static string ImageColumn(ExcelColumnValue1 field, string column)
        {
            string path = field.FolderString ?? "";
            if (path != "" && !path.EndsWith("\\")) path += "\\";
            column = path + "#############@@@@@@@@@@@@" + column;
            if (field.imgformat != null) column += "#############@@@@@@@@@@@@" + field.imgformat[0].ToString();
            return column;
        }

        private void SqlImport(object parameter)
        {
            ShowImportProgress("sql");
        }

        private void ShowImportProgress(string source)
        {
            p1 = new ImportProgress();
            p1.DBString = source;
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.NavigateTo(p1, delegate(bool returnValue) { });
        }
    }
}
