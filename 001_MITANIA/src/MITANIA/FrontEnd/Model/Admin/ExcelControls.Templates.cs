/*
 * Holds the selection state behind importing card data from an Excel sheet, an SQL Server
 * database, an ACC source and a directory search, with one set of properties for each source.
 * Choosing a project row loads that project's card templates through DataEntryModel. Assigning or
 * reading a template collection sets the matching selected template from its CurrentItem, and that
 * selection restores the saved import settings for the card from the Last_Import tables. Several
 * getters have side effects, so a binding that only reads them still changes the selection and
 * reloads data. LoadExcelValues reads the header row of the chosen sheet through Excel interop
 * into dsExcel, lstExcelCols and lstExcelColsdb, then calls onGetExcelColumn.
 * onConnectActiveDirectoryPath builds the field-mapping list for a directory import and writes
 * shared static state on DataEntryModel, ExcelColumnValue1 and ImportFromExcel.ObjExcelCntrls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Reflection;

using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Text;
using MITANIA.FrontEnd.Common;
using System.IO;
using System.Timers;

using MITANIA.FrontEnd.DataAccess;
using MITANIA.Card.FrontEnd.Admin;
using System.Windows.Documents;



namespace MITANIA.FrontEnd.Model.Admin
{
    public partial class ExcelControls : MITANIA.FrontEnd.ViewModel.ViewModelBase
    {
        #region properties

        /// <summary>
        /// Raises the change notification on every set, even when the new value equals the old one.
        /// </summary>
        public string ActDirServerPath
        {
            get { return _ActDirServerPath; }
            set
            {
                _ActDirServerPath = value;
                OnPropertyChanged("ActDirServerPath");
            }
        }
        /// <summary>
        /// Reads the column headers of the selected sheet and rebuilds the Excel column containers,
        /// then hands the current template to onGetExcelColumn so the field mapping can be
        /// refreshed.
        /// </summary>
        private void LoadExcelValues()
        {
            // loadfrmdb skips exactly one call: the flag is cleared and nothing is read, so the
            // call after that reads the sheet.
            if (loadfrmdb)
            { loadfrmdb = false; }
            else
            {
                // Declared outside the try so the Quit call after the catch still reaches the
                // Excel instance when opening or reading throws.
                Microsoft.Office.Interop.Excel.Application app = null;
                try
                {
                    // Column 1 of the selected sheet row holds the sheet index as text, and "0" is
                    // the placeholder row that the ExcelFilePath getter builds, so no real sheet
                    // is chosen and ExcelColumns1 is emptied instead.
                    if (SelectedViewSheets[1].ToString() != "0")
                    {
                        // New containers on each run keep headers from a previously read sheet
                        // from carrying over. They are replaced even when the file turns out to be
                        // locked, so in that case they stay empty.
                        dsExcel = new DataSet();
                        lstExcelCols = new List<string>();
                        lstExcelColsdb = new DataTable();

                        if (!Common_Functions.IsFileLocked(new FileInfo(ExcelFilePath)))
                        {
                            lstExcelColsdb.Columns.Add("Name");

                            // The Excel instance is started only after the lock check passes. A
                            // locked file produces a message and never opens Excel.
                            app = new Excel.ApplicationClass();
                            // Type.Missing fills every optional argument, so the workbook opens
                            // with Excel's defaults.
                            Excel.Workbook workBook = app.Workbooks.Open(ExcelFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            // Excel's Sheets collection is 1-based, so the parsed index maps
                            // directly: "2" opens the second sheet.
                            Excel.Worksheet worksheet = (Excel.Worksheet)workBook.Sheets[int.Parse(SelectedViewSheets[1].ToString())];
                            DataTable dtExcel = new DataTable("dtExcel");
                            dsExcel.Tables.Add(dtExcel);


                            // Headers come from row 1, columns 1 through the used-range column
                            // count. With four used columns this reads A1, B1, C1 and D1.
                            for (int j = 1, column = worksheet.UsedRange.Cells.Columns.Count, row = worksheet.UsedRange.Cells.Rows.Count; j <= column; j++)
                            {
                                // Text returns the cell as it is displayed, so a formatted number
                                // or date header becomes its displayed string.
                                string ColumnName = ((Excel.Range)worksheet.Cells[1, j]).Text.ToString();
                                // DataTable column names must be unique, so a repeated header
                                // throws here. Reading then stops, the exception is reported
                                // below, and the lists keep only the columns added before it.
                                dtExcel.Columns.Add(ColumnName, System.Type.GetType("System.String"));
                                // Each header lands in three places in the same order: a column of
                                // dtExcel, an entry of lstExcelCols, and a row under the single
                                // "Name" column of lstExcelColsdb.
                                lstExcelCols.Add(ColumnName);
                                lstExcelColsdb.Rows.Add(ColumnName);
                            }

                            // Called only after every header has been read, so the mapping sees
                            // the complete column list.
                            onGetExcelColumn(SelectedView);
                        }
                        else
                        {
                            MessageBox.Show("Required file is in use", "Access denied !", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                        ExcelColumns1 = new List<ExcelColumnValue1>();
                }
                catch (Exception e1)
                {
                    // A null sheet only means the sheet list is being replaced.
                    if (SelectedViewSheets != null)
                        MessageBox.Show(e1.Message, "Excel", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // Asks the Excel instance to quit both after a successful read and after a caught
                // exception.
                if (app != null)
                {
                   
                    app.Quit();
                }


            }
        }

        public System.Data.DataRowView PrjSelectedView
        {
            get { return _prjSelectedView; }
            // The templates are reloaded before the notification fires. The CardTemplates setter
            // then moves SelectedView, which restores that card's last Excel import.
            set { _prjSelectedView = value; CardTemplates = GetCardTemplate(); OnPropertyChanged("PrjSelectedView"); }
        }
        public System.Data.DataRowView PrjSelectedViewACC
        {
            get { return _prjSelectedViewACC; }
            // The template list for this source comes from GetCardTemplateACC, which also sets
            // SelectedViewACC.
            set { _prjSelectedViewACC = value; CardTemplatesACC = GetCardTemplateACC(); OnPropertyChanged("PrjSelectedViewACC"); }
        }
        public System.Data.DataRowView PrjSelectedViewSql
        {
            get { return _prjSelectedViewSql; }
            set { _prjSelectedViewSql = value; CardTemplatesSql = GetCardTemplateSql(); OnPropertyChanged("PrjSelectedViewSql"); }
        }
        public System.Data.DataRowView PrjSelectedViewActDir
        {
            get { return _PrjSelectedViewActDir; }
            set { _PrjSelectedViewActDir = value; CardTemplatesACtDir = GetCardTemplateAccDir(); OnPropertyChanged("PrjSelectedViewActDir"); }
        }

        /// <summary>
        /// Each read re-fetches Project.GetProjectTemplates and makes its current item the selected
        /// project, which reloads CardTemplatesACC. Any exception from the cast or the reload is
        /// discarded so the collection is still returned.
        /// </summary>
        public System.ComponentModel.ICollectionView ProjectAccTemplates
        {
            get
            {
                System.ComponentModel.ICollectionView temp = Project.GetProjectTemplates;
                try { PrjSelectedViewACC = (DataRowView)temp.CurrentItem; }
                catch (Exception) { }
                return temp;
            }
        }
        /// <summary>
        /// Same read-time side effect as ProjectAccTemplates, driving PrjSelectedViewSql and
        /// CardTemplatesSql.
        /// </summary>
        public System.ComponentModel.ICollectionView ProjectSqlTemplates
        {
            get
            {
                System.ComponentModel.ICollectionView temp = Project.GetProjectTemplates;
                try { PrjSelectedViewSql = (DataRowView)temp.CurrentItem; }
                catch (Exception) { }
                return temp;
            }
        }
        /// <summary>
        /// Same read-time side effect, driving PrjSelectedViewActDir and CardTemplatesACtDir.
        /// </summary>
        public System.ComponentModel.ICollectionView ProjectActiveDirectoryTemplates
        {
            get
            {
                System.ComponentModel.ICollectionView temp = Project.GetProjectTemplates;
                try { PrjSelectedViewActDir = (DataRowView)temp.CurrentItem; }
                catch (Exception) { }
                return temp;
            }
        }

        public System.Data.DataRowView SelectedView
        {
            get { return _selectedView; }
            set
            {
                _selectedView = value;
                    // The Excel column mapping is refreshed on every assignment, null included,
                    // and before the saved import is looked up.
                    onGetExcelColumn(SelectedView);
                if (value != null)
                {
                    try
                    {
                        int cardId = 0;
                        // Column 0 is the card id. TryParse leaves 0 when the value is not
                        // numeric.
                        int.TryParse(SelectedView[0].ToString(), out cardId);
                        // int.Parse throws when no project row is selected or its id is not
                        // numeric. The catch below absorbs that, so the property still notifies.
                        SelectLastImportExcel(int.Parse(PrjSelectedView[0].ToString()), cardId);
                    }
                    catch (Exception e)
                    {
                    }
                }
                OnPropertyChanged("SelectedView");
            }
        }


        public System.Data.DataRowView SelectedViewAccDir
        {
            get { return _SelectedViewAccDir; }
            set
            {
                _SelectedViewAccDir = value;
                // Unlike SelectedView, this setter does not refresh any column mapping. It only
                // restores the last directory import for the card.
                if (value != null)
                {
                    try
                    {
                        int cardId = 0;
                        int.TryParse(SelectedViewAccDir[0].ToString(), out cardId);
                        SelectLastImportAccDir(int.Parse(PrjSelectedViewActDir[0].ToString()), cardId);
                    }
                    catch (Exception e)
                    {
                    }
                }
                OnPropertyChanged("SelectedViewAccDir");
            }
        }

        public string ExcelFilePath
        {
            get
            {
                // File.Exists is false for a null, empty or missing path. In that case every read
                // rebuilds Sheets as a single "--Select--" row with index "0" and selects it,
                // which makes LoadExcelValues clear the columns rather than open a file.
                if (!System.IO.File.Exists(_ExcelFilePath))
                {
                   System.Data.DataTable res = new System.Data.DataTable();
                    res.Columns.Add("SheetName");
                    res.Columns.Add("SheetIndex");
                    System.Data.DataRow dr = res.NewRow();
                    dr["SheetName"] = "--Select--";
                    dr["SheetIndex"] = "0";
                    res.Rows.Add(dr);
                    Sheets = System.Windows.Data.CollectionViewSource.GetDefaultView(res);
                    SelectedViewSheets = ((System.Data.DataView)Sheets.SourceCollection)[0];
                }
                return _ExcelFilePath;
            }
            set
            {
                _ExcelFilePath = value;
                OnPropertyChanged("ExcelFilePath");
            }
        }


        public System.Data.DataRowView SelectedViewACC
        {
            get { return _selectedViewACC; }
            set
            {
                _selectedViewACC = value;
                if (value != null)
                {
                    try
                    {
                        // Clears the stored ACC credentials and replaces the table list with a
                        // lone "---Select---" row. Nothing from a previously selected card
                        // survives, even when this card has no saved import.
                        AccDb = "";
                        AccPass = "";
                        AccUser = "";

                        System.Data.DataTable tmpdstable = new System.Data.DataTable();
                        tmpdstable.Columns.Add(new System.Data.DataColumn("TableName"));
                        System.Data.DataRow tmpdrow = tmpdstable.NewRow();
                        tmpdrow[0] = "---Select---";
                        // InsertAt 0 followed by AcceptChanges makes the placeholder the first
                        // row, and that row becomes TableSelectedItem.
                        tmpdstable.Rows.InsertAt(tmpdrow, 0);
                        tmpdstable.AcceptChanges();
                        GetSqlTableNames = System.Windows.Data.CollectionViewSource.GetDefaultView(tmpdstable);
                        TableSelectedItem = ((System.Data.DataView)GetSqlTableNames.SourceCollection)[0];




                        int cardId = 0;
                        int.TryParse(SelectedViewACC[0].ToString(), out cardId);
                        // Saved settings are restored only for a positive card id. A non-numeric
                        // id parses to 0 and is skipped.
                        if (cardId > 0)
                            SelectLastImportAccess(int.Parse(PrjSelectedViewACC[0].ToString()), cardId);
                    }
                    catch (Exception e)
                    {
                    }
                }
                // GetSqlTableNames is also announced because this setter replaced it with the
                // placeholder list.
                OnPropertyChanged("SelectedViewACC"); OnPropertyChanged("GetSqlTableNames");
            }
        }
        public System.Data.DataRowView SelectedViewSql
        {
            get { return _selectedViewSql; }
            set
            {
                _selectedViewSql = value;
                try
                {
                    if (value != null)
                    {
                        // The SQL import is restored only when the card id parses to a positive
                        // number. A non-numeric id throws, and the empty catch leaves the restore
                        // undone.
                        if (int.Parse(SelectedViewSql[0].ToString()) > 0)
                            SelectLastImportSql(int.Parse(PrjSelectedViewSql["ProjectId"].ToString()), int.Parse(SelectedViewSql[0].ToString()));
                    }
                }
                catch { }
                // When SelectLastImportSql found a saved server, it has already called
                // onGetSqlColumns with the restored table. Otherwise the columns are loaded here,
                // so they are loaded exactly once per selection.
                if (!IsSqlExists)
                    onGetSqlColumns(SelectedViewSql);
                OnPropertyChanged("SelectedViewSql");
            }
        }
        /// <summary>
        /// Restores a saved SQL Server import for one card of one project. It rebuilds the
        /// connection string, lists the server's tables and views, reselects the saved table, and
        /// reapplies the field, image, condition, link and key selections. Only the first
        /// Last_Import row is used. IsSqlExists reports whether a saved server was found.
        /// </summary>
        public void SelectLastImportSql(int projectid, int cardid)
        {
            IsSqlExists = false;
            System.Data.DataTable dtCard = ConnectionHelper.ExecuteDataTable("select * from Last_Import WHERE CardId=" + cardid.ToString() + " and ProjectId=" + projectid.ToString());
            if (dtCard.Rows.Count > 0)
            {
                sqlservername = dtCard.Rows[0]["SQLServerName"].ToString();
                sqlserverdbname = dtCard.Rows[0]["SQLDBName"].ToString();
                sqlusername = dtCard.Rows[0]["SQLUSerName"].ToString();
                sqlpassword = dtCard.Rows[0]["SQLPassword"].ToString();
                // An empty server name means no SQL import was stored, so IsSqlExists stays false
                // and every selection is left untouched.
                if (!sqlservername.Equals(""))
                {
                    IsSqlExists = true;
                    // An empty stored user name switches to Windows integrated security instead of
                    // a user name and password.
                    if (!sqlusername.Equals(""))
                    {
                        SqlConStr = "Server=" + sqlservername + ";Database=" + sqlserverdbname + ";User Id=" + sqlusername + ";Password=" + sqlpassword + ";";
                    }
                    else
                        SqlConStr = "Server=" + sqlservername + ";Database=" + sqlserverdbname + ";Integrated Security=True;";
                    ConnectedDatabaseName = "Sql Server";

                    SqlConnection SqlCon1 = new SqlConnection(SqlConStr);
                    SqlCon1.Open();
                    // In sysobjects, xtype 'U' marks user tables and 'V' marks views. Both are
                    // listed by name in ascending order.
                    SqlCommand SqlCmd1 = new SqlCommand("select [name] as TABLE_NAME from sysobjects where xtype in ('U','V') ORDER BY TABLE_NAME ASC", SqlCon1);
                    SqlCmd1.CommandType = CommandType.Text;
                    SqlDataAdapter dtadapter = new SqlDataAdapter(SqlCmd1);
                    DataSet ds = new DataSet();
                    dtadapter.Fill(ds);
                    dtadapter.Dispose(); SqlCmd1.Dispose(); SqlCon1.Close(); SqlCon1.Dispose();
                    GetSqlTableNames = System.Windows.Data.CollectionViewSource.GetDefaultView(ds.Tables[0]);

                    // Single quotes are doubled for the DataTable.Select literal, so a table named
                    // O'Neil is matched with 'O''Neil'.
                    DataRow[] drImp = ((System.Data.DataView)GetSqlTableNames.SourceCollection).Table.Select("TABLE_NAME='" + dtCard.Rows[0]["SqlTableName"].ToString().Replace("'", "''") + "'");
                    // The row's position in Table.Rows is reused as an index into DefaultView.
                    // This relies on the default view being unsorted and unfiltered so that both
                    // positions line up.
                    if (drImp.Length != 0)
                        TableSelectedItem = ((System.Data.DataView)GetSqlTableNames.SourceCollection).Table.DefaultView[((System.Data.DataView)GetSqlTableNames.SourceCollection).Table.Rows.IndexOf(drImp[0])];
                    // Runs after TableSelectedItem is restored, so the columns are loaded for the
                    // saved table.
                    onGetSqlColumns(SelectedViewSql);
                    // Type 3 detail rows are the per-field SQL mappings. They are linked to the
                    // Last_Import row through ParentID.
                    System.Data.DataTable dtDtls = ConnectionHelper.ExecuteDataTable("Select * from Last_Import_Dtls Where type=3 and ParentID =" + dtCard.Rows[0]["Id"].ToString());

                    foreach (System.Data.DataRow drDtls in dtDtls.Rows)
                    {
                        // Every link entry is checked against the detail row's DesignId, so each
                        // matching entry is updated, not just the first one.
                        for (int i = 0; i < CardDbFieldLinkSql.Count; i++)
                        {
                            if (CardDbFieldLinkSql[i].CardId == drDtls["DesignId"].ToString())
                            {
                                // A FieldName containing the separator is an image mapping stored
                                // as folder, field and image type joined by it. For example imgs +
                                // separator + Photo + separator + jpg splits into [0]=imgs,
                                // [1]=Photo and [2]=jpg.
                                if (drDtls["FieldName"].ToString().Contains("#############@@@@@@@@@@@@"))
                                {
                                    CardDbFieldLinkSql[i].ImageFolder = true;
                                    string[] strRef = { "#############@@@@@@@@@@@@" };


                                    try
                                    {
                                        // isImport stays true only while the saved selections are
                                        // applied. It is set back to false after the catch, so it
                                        // is cleared even when a step throws.
                                        CardDbFieldLinkSql[i].isImport = true;
                                        // RemoveEmptyEntries drops an empty part. With an empty
                                        // folder the parts shift down one place and [2] throws,
                                        // and the catch keeps whatever had been assigned before
                                        // that point.
                                        System.Data.DataRow[] drImpFld1 = CardDbFieldLinkSql[i].GetExcelFieldSql.Select("FieldName='" + drDtls["FieldName"].ToString().Split(strRef, StringSplitOptions.RemoveEmptyEntries)[1].Replace("'", "''") + "'");
                                        if (drImpFld1.Length != 0)
                                        {
                                            CardDbFieldLinkSql[i].CardSelectionSql = CardDbFieldLinkSql[i].GetExcelFieldSql.DefaultView[CardDbFieldLinkSql[i].GetExcelFieldSql.Rows.IndexOf(drImpFld1[0])];
                                            CardDbFieldLinkSql[i].FolderString = drDtls["FieldName"].ToString().Split(strRef, StringSplitOptions.RemoveEmptyEntries)[0];
                                                    CardDbFieldLinkSql[i].CardSelectionSql = CardDbFieldLinkSql[i].GetExcelFieldSql.DefaultView[CardDbFieldLinkSql[i].GetExcelFieldSql.Rows.IndexOf(drImpFld1[0])];
                                        }
                                        // The third part is matched against the ImageType column
                                        // of DtImageType, and imgformat changes only on a match.
                                        System.Data.DataRow[] drImpFldImgType1 = CardDbFieldLinkSql[i].DtImageType.Select("ImageType='" + drDtls["FieldName"].ToString().Split(strRef, StringSplitOptions.RemoveEmptyEntries)[2] + "'");
                                        if (drImpFldImgType1.Length != 0)
                                            CardDbFieldLinkSql[i].imgformat = CardDbFieldLinkSql[i].DtImageType.DefaultView[CardDbFieldLinkSql[i].DtImageType.Rows.IndexOf(drImpFldImgType1[0])];
                                    }
                                    catch { }
                                    CardDbFieldLinkSql[i].isImport = false;


                                }
                                else
                                {
                                    try
                                    {
                                        CardDbFieldLinkSql[i].isImport = true;
                                        System.Data.DataRow[] drImpFld = CardDbFieldLinkSql[i].GetExcelFieldSql.Select("FieldName='" + drDtls["FieldName"].ToString().Replace("'", "''") + "'");
                                        if (drImpFld.Length != 0)
                                            CardDbFieldLinkSql[i].CardSelectionSql = CardDbFieldLinkSql[i].GetExcelFieldSql.DefaultView[CardDbFieldLinkSql[i].GetExcelFieldSql.Rows.IndexOf(drImpFld[0])];


                                    }
                                    catch { }
                                    CardDbFieldLinkSql[i].isImport = false;
                                }
                            }
                        }
                    }
                    // Each of the three restores below changes its view only when the stored value
                    // matches a row. The condition is matched against Conditions, the unique field
                    // against SqlFieldName, and the primary field against FieldName.
                    DataRow[] drImpFld2 = ((System.Data.DataView)SqlOverrites.SourceCollection).Table.Select("Conditions='" + dtCard.Rows[0]["SqlCondition"].ToString() + "'");
                    if (drImpFld2.Length != 0)
                        SqlOverritesView = ((System.Data.DataView)SqlOverrites.SourceCollection).Table.DefaultView[((System.Data.DataView)SqlOverrites.SourceCollection).Table.Rows.IndexOf(drImpFld2[0])];

                    DataRow[] drImpFld3 = ((System.Data.DataView)SqlLinkFields.SourceCollection).Table.Select("SqlFieldName='" + dtCard.Rows[0]["SqlUniqueFld"].ToString().Replace("'", "''") + "'");
                    if (drImpFld3.Length != 0)
                        SqlLinkFieldsView = ((System.Data.DataView)SqlLinkFields.SourceCollection).Table.DefaultView[((System.Data.DataView)SqlLinkFields.SourceCollection).Table.Rows.IndexOf(drImpFld3[0])];

                    DataRow[] drImpFld4 = ((System.Data.DataView)SqlUniqueFields.SourceCollection).Table.Select("FieldName='" + dtCard.Rows[0]["SqlPrimaryFld"].ToString().Replace("'", "''") + "'");
                    if (drImpFld4.Length != 0)
                        SqlUniqueFieldsView = ((System.Data.DataView)SqlUniqueFields.SourceCollection).Table.DefaultView[((System.Data.DataView)SqlUniqueFields.SourceCollection).Table.Rows.IndexOf(drImpFld4[0])];



                }
            }
        }
        public System.ComponentModel.ICollectionView CardTemplates
        {
            get
            {
                // Every read of the collection resets SelectedView to its current item, which
                // refreshes the Excel mapping and restores the last import again.
                SelectedView = (System.Data.DataRowView)_CardTemplates.CurrentItem;
                return _CardTemplates;
            }
            set
            {
                // The field is stored before SelectedView is derived from it, so the selection
                // always refers to the new collection.
                _CardTemplates = value; SelectedView = (System.Data.DataRowView)_CardTemplates.CurrentItem; OnPropertyChanged("CardTemplates");
            }
        }
        public System.ComponentModel.ICollectionView CardTemplatesACtDir
        {
            get
            {
                // Each read resets SelectedViewAccDir to the collection's current item, which
                // reruns the directory restore.
                SelectedViewAccDir = (System.Data.DataRowView)_CardTemplatesACtDir.CurrentItem;
                return _CardTemplatesACtDir;
            }
            set
            {
                _CardTemplatesACtDir = value; SelectedViewAccDir = (System.Data.DataRowView)_CardTemplatesACtDir.CurrentItem; OnPropertyChanged("CardTemplatesACtDir");
            }
        }
        public System.ComponentModel.ICollectionView CardTemplatesACC
        {
            get
            {
                // Each read resets SelectedViewACC, which clears the stored ACC credentials and
                // the table list before restoring them.
                SelectedViewACC = (System.Data.DataRowView)_CardTemplatesACC.CurrentItem;
                return _CardTemplatesACC;
            }
            set
            {
                _CardTemplatesACC = value;
                try
                {
                    // The setter guards against a null collection and discards errors from the
                    // selection, unlike the getter, which dereferences _CardTemplatesACC directly.
                    if (_CardTemplatesACC != null)
                        SelectedViewACC = (System.Data.DataRowView)_CardTemplatesACC.CurrentItem;
                }
                catch { }
                OnPropertyChanged("CardTemplatesACC");
            }
        }

        public System.ComponentModel.ICollectionView CardTemplatesSql
        {
            get
            {
                // The selection is set here on read, not in the setter. GetCardTemplateSql has
                // already set it when the list was loaded.
                SelectedViewSql = (System.Data.DataRowView)_CardTemplatesSql.CurrentItem;
                return _CardTemplatesSql;
            }
            set
            {
                _CardTemplatesSql = value; OnPropertyChanged("CardTemplatesSql");
            }
        }

        /// <summary>
        /// Writes the static ProjectViewModel.projectID from column 0 of the selected project
        /// before loading that project's templates. Every template loader in this class overwrites
        /// the same shared id.
        /// </summary>
        private System.ComponentModel.ICollectionView GetCardTemplate()
        {
            ProjectViewModel.projectID = System.Convert.ToInt64(PrjSelectedView.Row[0]);
            System.ComponentModel.ICollectionView templates = DataEntryModel.DataEntryCardTemplates(ProjectViewModel.projectID.ToString());            

            return templates;
        }
        private System.ComponentModel.ICollectionView GetCardTemplateACC()
        {
            ProjectViewModel.projectID = System.Convert.ToInt64(PrjSelectedViewACC.Row[0]);
            // This source loads its list through DataEntryCardTemplatesImport, while the other
            // three use DataEntryCardTemplates.
            System.ComponentModel.ICollectionView templates = DataEntryModel.DataEntryCardTemplatesImport(ProjectViewModel.projectID.ToString());
            // The selection is set from the new list here and set again by the CardTemplatesACC
            // setter once the list is assigned.
            SelectedViewACC = (System.Data.DataRowView)templates.CurrentItem;
            return templates;
        }

        private System.ComponentModel.ICollectionView GetCardTemplateSql()
        {
            ProjectViewModel.projectID = System.Convert.ToInt64(PrjSelectedViewSql.Row[0]);
            System.ComponentModel.ICollectionView templates = DataEntryModel.DataEntryCardTemplates(ProjectViewModel.projectID.ToString());
            SelectedViewSql = (System.Data.DataRowView)templates.CurrentItem;
            return templates;
        }
        private System.ComponentModel.ICollectionView GetCardTemplateAccDir()
        {
            ProjectViewModel.projectID = System.Convert.ToInt64(PrjSelectedViewActDir.Row[0]);
            System.ComponentModel.ICollectionView templates = DataEntryModel.DataEntryCardTemplates(ProjectViewModel.projectID.ToString());
            SelectedViewAccDir = (System.Data.DataRowView)templates.CurrentItem;
            return templates;
        }
        public System.ComponentModel.ICollectionView CardFields
        {
            get
            {
                // Queries the fields for the selected template on every read and throws when
                // SelectedView is null.
                long cardID = System.Convert.ToInt64(SelectedView.Row[0]);
                return DataEntryModel.GetCardFields(cardID);
            }
            set { _CardFields = value; OnPropertyChanged("CardFields"); }
        }
        public System.ComponentModel.ICollectionView CardFieldsActDir
        {
            get
            {
                long cardID = System.Convert.ToInt64(SelectedViewAccDir.Row[0]);
                return DataEntryModel.GetCardFields(cardID);
            }
            set { _CardFieldsActDir = value; OnPropertyChanged("CardFieldsActDir"); }
        }
        public System.ComponentModel.ICollectionView CardFieldsACC
        {
            get
            {
                long cardID = System.Convert.ToInt64(SelectedViewACC.Row[0]);
                return DataEntryModel.GetCardFields(cardID);
            }
            set { _CardFieldsACC = value; OnPropertyChanged("CardFieldsACC"); }
        }
        public System.ComponentModel.ICollectionView CardFieldsSql
        {
            get
            {
                long cardID = System.Convert.ToInt64(SelectedViewSql.Row[0]);
                return DataEntryModel.GetCardFields(cardID);
            }
            set { _CardFieldsSql = value; OnPropertyChanged("CardFieldsSql"); }
        }

        public List<ExcelColumnValue1> ExcelColumns
        {
            get { return _ExcelColumns; }
            set { _ExcelColumns = value; OnPropertyChanged("ExcelColumns"); }
        }
        public List<ExcelColumnValue1> ExcelColumns1
        {
            get { return _ExcelColumns1; }
            set { _ExcelColumns1 = value; OnPropertyChanged("ExcelColumns1"); }
        }
        public List<ExcelColumnValue1> CardDbFieldLink1ActiveDir
        {
            get { return _CardDbFieldLink1ActiveDir; }
            set { _CardDbFieldLink1ActiveDir = value; OnPropertyChanged("CardDbFieldLink1ActiveDir"); }
        }

        #endregion
        #region commands
        public ICommand BrowseExcelPath
        {
            get
            {
                // Each read creates a new RelayCommand that calls onBrowseExcelPath.
                return new MITANIA.FrontEnd.RelayCommand(param => onBrowseExcelPath());
            }
        }



        public ICommand OpenFolderPath
        {
            get
            {
                // The command parameter is passed through to onOpenFolderPath unchanged.
                return new MITANIA.FrontEnd.RelayCommand(param => onOpenFolderPath(param));
            }
        }
        public ICommand ConnectActiveDirectoryPath
        {
            get
            {
                return new MITANIA.FrontEnd.RelayCommand(param => onConnectActiveDirectoryPath());
            }
        }
        /// <summary>
        /// Builds the field-mapping list for a directory import of the selected card. It offers the
        /// source's field names as unique-key choices, maps text-like fields directly, and gives
        /// each auto-number field the next value to issue.
        /// </summary>
        private void onConnectActiveDirectoryPath()
        {
            tControl2 = new List<ExcelColumnValue1>();
            // DataEntryModel.CardId must be set before GetAutoincrementID below, which reads it
            // back as the card to query.
            DataEntryModel.CardId = Convert.ToInt32(SelectedViewAccDir[0]);
            DEVM.PropertyDataTable = DataEntryModel.DataEntryLoadControls.Tables[1];
            ICollectionView PropertyViewActImp = CardFieldsActDir;
            // Reads the directory with a subtree search. Each row of the result carries a
            // FieldName used below.
            System.Data.DataTable dt = GetActiveDirectoryTable((int)System.DirectoryServices.SearchScope.Subtree);
            // strDbType is static, so setting it to "ActDir" affects every ExcelColumnValue1
            // instance, not just the ones created here.
            ExcelColumnValue1.strDbType = "ActDir";
            System.Data.DataTable dtUniqueFields = new System.Data.DataTable();
            dtUniqueFields.Columns.Add("FieldName");
            foreach (System.Data.DataRow item in dt.Rows)
            {
                System.Data.DataRow drField = dtUniqueFields.NewRow();
                drField["FieldName"] = item["FieldName"];
                dtUniqueFields.Rows.Add(drField);
            }
                                System.Data.DataRow dtrow = dtUniqueFields.NewRow();
                    dtrow["FieldName"] = "Please select Primary/Unique Field";
                    // The prompt row goes in at index 0, so it is the collection's first item and
                    // becomes the initial ActDirUniqueFieldsView.
                    dtUniqueFields.Rows.InsertAt(dtrow, 0);
            // The key list is stored on the shared ImportFromExcel.ObjExcelCntrls instance, not on
            // this object.
            MITANIA.Card.FrontEnd.Admin.ImportFromExcel.ObjExcelCntrls.ActDirUniqueFields = CollectionViewSource.GetDefaultView(dtUniqueFields);
            MITANIA.Card.FrontEnd.Admin.ImportFromExcel.ObjExcelCntrls.ActDirUniqueFieldsView = (DataRowView)MITANIA.Card.FrontEnd.Admin.ImportFromExcel.ObjExcelCntrls.ActDirUniqueFields.CurrentItem;
            if (dt != null)
            {
                foreach (DataRowView item in PropertyViewActImp)
                {
                    string Prop = item["PropertyValue"].ToString();
                    string TypeName = item["TypeName"].ToString();

                    #region controltype textfields
                    // TEXT, DATE, PHOTO, SIGNATURE and LIST fields map directly to a source field
                    // and carry their DataType and Mandatory properties. Other types fall through
                    // to the auto-number branch or are ignored.
                    if (TypeName == "TEXT" || TypeName == "DATE" || TypeName == "PHOTO" || TypeName == "SIGNATURE" || TypeName=="LIST")
                    {
                            if (item["ActualPropertyName"].ToString().ToUpper() != "TEXT"|| TypeName!="DATE")
                            {
                                // The design id is set for each field before its properties are
                                // read, so each GetControlProp call reads this field.
                                DEVM.PropertyDesignId = Convert.ToDecimal(item["DesignId"].ToString());
                                string Mandatory = DEVM.GetControlProp("Mandatory");
                                string DataType = DEVM.GetControlProp("DataType");
                                tControl2.Add(new ExcelColumnValue1() { CardFieldName = Prop, CardId = item["DesignId"].ToString(), GetExcelFieldActDir = dt, Type = TypeName, DataType = DataType, Mandatory = Mandatory });
                            }
                    }
                    #endregion
                    #region controltype Autonumber
                    else if (TypeName == "AUTO NUMBER")
                    {
                            DEVM.PropertyDesignId = Convert.ToDecimal(item["DesignId"].ToString());
                            int step = Convert.ToInt32(DEVM.GetControlProp("Step"));
                            int start = Convert.ToInt32(DEVM.GetControlProp("Number"));
                            int lastIssued = Convert.ToInt32(DataEntryModel.GetAutoincrementID(Convert.ToInt32(DataEntryModel.CardId), "Field_" + item["DesignId"].ToString()));

                            // A last issued value of 0 means nothing has been issued yet, so the
                            // configured start is used. Otherwise the next value is last plus
                            // step: start 100, step 5 and last issued 120 give 125.
                            if (lastIssued == 0)
                            {
                                tControl2.Add(new ExcelColumnValue1() { CardFieldName = Prop, CardId = item["DesignId"].ToString(), GetExcelFieldActDir = dt, Type = TypeName, AutoValue = start });

                            }
                            else
                            {
                                int val = lastIssued + step;
                                tControl2.Add(new ExcelColumnValue1() { CardFieldName = Prop, CardId = item["DesignId"].ToString(), GetExcelFieldActDir = dt, Type = TypeName, AutoValue = val });
                            }
                    }
                    #endregion
                }
                // Auto-number entries are left out of the bound list. They remain in tControl2
                // with their computed AutoValue.
                CardDbFieldLink1ActiveDir = tControl2.FindAll(c => c.Type != "AUTO NUMBER");
            }

        }


        #endregion
    }
}
