/*
 * Links a card of a project to an outside table or sheet. Choosing a project loads its cards and
 * saved links. A Connect or Browse command builds a connection string and lists the source's
 * tables through SetTables, which also keeps the connection, LinkedTo and ConType that the later
 * steps read. Choosing a table gives every card field that table and connection, plus the header
 * columns for Excel, and loads the unique-field list for that source kind. Choosing a card after
 * the table re-runs the table setter, so the new fields are filled too. SaveLink hands everything
 * to LiveLinkModel and reloads the links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Backs the LiveLink screen: pick a project and card, connect to a SQL Server, Access, Excel or
    /// Oracle source, pick its table (an Excel sheet), pair each card field with a column, pick the
    /// unique column, and save or remove the link through LiveLinkModel.
    /// </summary>
    public class LiveLinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty Grid, so CloseForm removes nothing until it is replaced.
        /// </summary>
        public Grid grdMain = new Grid();
        private LiveLinkModel liveLinkModel = new LiveLinkModel();

        /// <summary>The tabs of the LiveLink view in order, as Card_LiveLink.LinkedTo names them.</summary>
        private static readonly string[] LinkedToNames = { "Sql Server", "Access", "Excel", "Oracle" };
        /// <summary>The same kinds as LinkDbFields.contype names them.</summary>
        private static readonly string[] ConTypes = { "Sql", "Access", "Excel", "Oracle" };

        /// <summary>
        /// The card, table and unique-field lists start from the model's defaults and are replaced
        /// once a project is picked and a source is connected.
        /// </summary>
        public LiveLinkViewModel()
        {
            ProjectTemplates = liveLinkModel.GetProjectTemplates;
            CardTemplates = liveLinkModel.ComboDefault;
            Tables = liveLinkModel.TableDefault;
            UniqueFields = liveLinkModel.FieldDefault;
        }

        #region Properties

        private ICollectionView _projectTemplates;
        public ICollectionView ProjectTemplates
        {
            get { return _projectTemplates; }
            set { _projectTemplates = value; OnPropertyChanged("ProjectTemplates"); }
        }

        private DataRowView _selectedProject;
        public DataRowView SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                _selectedProject = value;
                OnPropertyChanged("SelectedProject");
                // Clearing the selection keeps the previous cards and links.
                if (value == null) return;
                // The model is told the project first, because the two properties read next are
                // read for that project.
                liveLinkModel.ProjectId = value["ProjectId"].ToString();
                CardTemplates = liveLinkModel.GetCardTemplates;
                LiveLinks = liveLinkModel.LiveLinkSource;
            }
        }

        private ICollectionView _liveLinks;
        public ICollectionView LiveLinks
        {
            get { return _liveLinks; }
            set { _liveLinks = value; OnPropertyChanged("LiveLinks"); }
        }

        /// <summary>
        /// Picking a saved link selects its card and source kind; Save then updates that link and
        /// Delete removes it.
        /// </summary>
        private DataRowView _selectedLiveLink;
        public DataRowView SelectedLiveLink
        {
            get { return _selectedLiveLink; }
            set
            {
                _selectedLiveLink = value;
                OnPropertyChanged("SelectedLiveLink");
                if (value == null) return;
                // Finds the row with the same CardId in the current card list; if none matches,
                // SelectedCard stays as it was. Setting it reloads that card's fields.
                foreach (DataRowView card in (DataView)CardTemplates.SourceCollection)
                    if (card["CardId"].ToString() == value["CardId"].ToString())
                        SelectedCard = card;
                // Maps the stored LinkedTo text to its tab, e.g. "Excel" gives 2. An unknown name
                // gives -1, which SourceIndex turns into 0.
                SourceIndex = Array.IndexOf(LinkedToNames, value["LinkedTo"].ToString());
                // Passed to SaveLink by onSaveLink; onDeleteLink sets it back to true.
                IsNewMode = false;
            }
        }

        private ICollectionView _cardTemplates;
        public ICollectionView CardTemplates
        {
            get { return _cardTemplates; }
            set { _cardTemplates = value; OnPropertyChanged("CardTemplates"); }
        }

        /// <summary>Choosing a card lists its fields, each to be paired with a column.</summary>
        private DataRowView _selectedCard;
        public DataRowView SelectedCard
        {
            get { return _selectedCard; }
            set
            {
                _selectedCard = value;
                OnPropertyChanged("SelectedCard");
                // A null card or the row with CardId 0 leaves an empty field list.
                List<LinkDbFields> fields = new List<LinkDbFields>();
                if (value != null && value["CardId"].ToString() != "0")
                {
                    // Each row becomes a LinkDbFields with the field's DesignId, TypeId, label and
                    // type name. A null table also leaves the list empty.
                    DataTable dt = liveLinkModel.GetCardFieldsLvLnk(Convert.ToInt64(value["CardId"]));
                    if (dt != null)
                        foreach (DataRow dr in dt.Rows)
                            fields.Add(new LinkDbFields { DesignId = Convert.ToDecimal(dr["DesignId"]), TypeId = Convert.ToDecimal(dr["TypeId"]), PropertyValue = dr["PropertyValue"].ToString(), Type = dr["TypeName"].ToString() });
                }
                // A new list replaces the old one, so pairings made for the previous card are
                // dropped.
                CardDbFieldLink = fields;
                // Assigning the same table runs its setter again, so the new card's fields get the
                // table, connection and columns at once.
                if (SelectedTable != null)
                    SelectedTable = SelectedTable;
            }
        }

        private List<LinkDbFields> _cardDbFieldLink = new List<LinkDbFields>();
        public List<LinkDbFields> CardDbFieldLink
        {
            get { return _cardDbFieldLink; }
            set { _cardDbFieldLink = value; OnPropertyChanged("CardDbFieldLink"); }
        }

        /// <summary>The selected tab: 0 SQL Server, 1 Access, 2 Excel, 3 Oracle.</summary>
        private int _sourceIndex;
        public int SourceIndex
        {
            get { return _sourceIndex; }
            // Negative values are clamped to 0, so an unmatched Array.IndexOf still shows the
            // first tab.
            set { _sourceIndex = value < 0 ? 0 : value; OnPropertyChanged("SourceIndex"); }
        }

        /// <summary>
        /// True until a saved link is picked; SaveLink gets it to choose between adding and
        /// updating.
        /// </summary>
        public bool IsNewMode { get; set; } = true;

        public string SqlServer { get; set; }
        public string SqlDatabase { get; set; }
        public string SqlUser { get; set; }
        public string SqlPassword { get; set; }
        public bool SqlWindowsAuthentication { get; set; }

        private string _accessFile;
        public string AccessFile
        {
            get { return _accessFile; }
            set { _accessFile = value; OnPropertyChanged("AccessFile"); }
        }
        /// <summary>
        /// While empty, no password part is added to the Access connection string.
        /// </summary>
        public string AccessPassword { get; set; } = "";

        private string _excelFile;
        public string ExcelFile
        {
            get { return _excelFile; }
            set { _excelFile = value; OnPropertyChanged("ExcelFile"); }
        }

        public string OracleServer { get; set; }
        public string OracleService { get; set; }
        /// <summary>
        /// Port used in the Oracle address unless changed.
        /// </summary>
        public string OraclePort { get; set; } = "1521";
        public string OracleUser { get; set; }
        public string OraclePassword { get; set; }

        /// <summary>The connection the tables came from, as saved in Card_LiveLink.</summary>
        private string ConnectionString = "";
        /// <summary>
        /// LinkedTo and ConType are set only by SetTables; onSaveLink refuses to save while
        /// LinkedTo is empty.
        /// </summary>
        private string LinkedTo = "";
        private string ConType = "";
        /// <summary>The Excel sheet's header row: its columns as a FieldName table.</summary>
        private DataTable excelColumns;

        private ICollectionView _tables;
        public ICollectionView Tables
        {
            get { return _tables; }
            set { _tables = value; OnPropertyChanged("Tables"); }
        }

        /// <summary>Choosing a table offers its columns to every card field and as the unique field.</summary>
        private DataRowView _selectedTable;
        public DataRowView SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                _selectedTable = value;
                OnPropertyChanged("SelectedTable");
                // The ---Select--- row that SetTables puts first is not a table.
                if (value == null || value["TableName"].ToString() == "---Select---")
                    return;
                string table = value["TableName"].ToString();
                // The sheet's headers are read first, because the loop below and the Excel unique
                // list both use excelColumns.
                if (ConType == "Excel")
                    ReadExcelColumns(table);
                foreach (LinkDbFields link in CardDbFieldLink)
                {
                    // Every card field gets the same source kind, table and connection.
                    link.contype = ConType;
                    link.TableName = table;
                    link.ConStr = ConnectionString;
                    // Only Excel fields get their column list here; for the other kinds
                    // ImageFolder is set to false.
                    if (ConType == "Excel")
                        link.DisplayTableFields = CollectionViewSource.GetDefaultView(excelColumns);
                    else
                        link.ImageFolder = false;
                }
                // The unique-field list is loaded according to the source kind; the last branch
                // covers Excel.
                if (ConType == "Sql")
                    UniqueFields = liveLinkModel.GetDbFieldsUniqueFltr(table, ConnectionString);
                else if (ConType == "Oracle")
                    UniqueFields = liveLinkModel.GetOracleDbFieldsUniqueFltr(table, ConnectionString);
                else if (ConType == "Access")
                    UniqueFields = liveLinkModel.GetDbFieldsUniqueFltrAccess(table, ConnectionString);
                else
                {
                    // The prompt row goes into a copy, so the card fields' column lists, which use
                    // excelColumns itself, do not show it.
                    DataTable unique = excelColumns.Copy();
                    DataRow drnew = unique.NewRow();
                    drnew[0] = "Please select unique field";
                    unique.Rows.InsertAt(drnew, 0);
                    UniqueFields = CollectionViewSource.GetDefaultView(unique);
                }
            }
        }

        private ICollectionView _uniqueFields;
        public ICollectionView UniqueFields
        {
            get { return _uniqueFields; }
            set { _uniqueFields = value; OnPropertyChanged("UniqueFields"); }
        }

        private DataRowView _selectedUniqueField;
        public DataRowView SelectedUniqueField
        {
            get { return _selectedUniqueField; }
            set { _selectedUniqueField = value; OnPropertyChanged("SelectedUniqueField"); }
        }

        #endregion

        #region Commands

        public ICommand ConnectSql { get { return new RelayCommand(param => onConnectSql()); } }
        public ICommand ConnectAccess { get { return new RelayCommand(param => onConnectAccess()); } }
        public ICommand BrowseAccess { get { return new RelayCommand(param => onBrowseAccess()); } }
        public ICommand BrowseExcel { get { return new RelayCommand(param => onBrowseExcel()); } }
        public ICommand ConnectOracle { get { return new RelayCommand(param => onConnectOracle()); } }
        public ICommand SaveLink { get { return new RelayCommand(param => onSaveLink()); } }
        public ICommand DeleteLink { get { return new RelayCommand(param => onDeleteLink()); } }
        public ICommand CloseForm { get { return new RelayCommand(param => onCloseForm(param)); } }

        private void onConnectSql()
        {
            // Windows authentication replaces the user and password. For example, server S and
            // database D with it checked give Data Source=S;Initial Catalog=D;Integrated
            // Security=True.
            string constr = "Data Source=" + SqlServer + ";Initial Catalog=" + SqlDatabase + (SqlWindowsAuthentication ? ";Integrated Security=True" : ";User ID=" + SqlUser + ";Password=" + SqlPassword);
            try
            {
                DataTable dt = new DataTable();
                // Lists user tables (U) and views (V) by name.
                new SqlDataAdapter("select name as TableName from sysobjects where xtype in ('U','V') order by name", constr).Fill(dt);
                SetTables(dt, 0, constr);
            }
            catch (Exception ex)
            {
                // Any failure, in connecting or in the query, only shows this message; the
                // previous table list and connection stay.
                MessageBox.Show("Could not Connect to Sql Server" + Environment.NewLine + ex.Message);
            }
        }

        private void onBrowseAccess()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Access Database (*.mdb;*.accdb)|*.mdb;*.accdb";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                AccessFile = dlg.FileName;
        }

        private void onConnectAccess()
        {
            // Files ending in .accdb, in any case, use the ACE provider; every other name,
            // including an empty one, uses Jet.
            string constr = (AccessFile ?? "").ToLower().EndsWith(".accdb") ? "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + AccessFile : "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + AccessFile;
            if (!string.IsNullOrEmpty(AccessPassword))
                constr = constr + ";Jet OLEDB:Database Password=" + AccessPassword;
            try
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("TableName");
                // Opens an OleDb connection and lists the rows of its Tables schema that are
                // restricted to table type Table.
                using (DbConnection connection = DbProviderFactories.GetFactory("System.Data.OleDb").CreateConnection())
                {
                    connection.ConnectionString = constr;
                    connection.Open();
                    foreach (DataRow dr in connection.GetSchema("Tables", new string[] { null, null, null, "Table" }).Rows)
                        dt.Rows.Add(dr["TABLE_NAME"].ToString());
                }
                SetTables(dt, 1, constr);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not Connect to Access" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>The workbook's sheets are its tables (read through ReadExcel's Excel interop).</summary>
        private void onBrowseExcel()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Excel Files (*.xls;*.xlsx)|*.xls;*.xlsx";
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            ExcelFile = dlg.FileName;
            Microsoft.Office.Interop.Excel.Application oXL = null;
            try
            {
                // Starts an Excel instance. It is quit after the try whether reading worked or
                // not, unless creating it failed.
                oXL = new Microsoft.Office.Interop.Excel.ApplicationClass();
                Microsoft.Office.Interop.Excel.Workbook wb = oXL.Workbooks.Open(ExcelFile);
                DataTable dt = new DataTable();
                dt.Columns.Add("TableName");
                // Excel interop numbers sheets from 1.
                for (int i = 1; i <= wb.Sheets.Count; i++)
                    dt.Rows.Add(((Microsoft.Office.Interop.Excel.Worksheet)wb.Sheets[i]).Name);
                // For Excel, the file path is kept as the connection string.
                SetTables(dt, 2, ExcelFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not read the Excel file" + Environment.NewLine + ex.Message);
            }
            if (oXL != null)
                oXL.Quit();
        }

        /// <summary>
        /// Reads the first row of the named sheet into excelColumns. On failure, excelColumns stays
        /// an empty FieldName table.
        /// </summary>
        private void ReadExcelColumns(string sheet)
        {
            excelColumns = new DataTable();
            excelColumns.Columns.Add("FieldName");
            Microsoft.Office.Interop.Excel.Application oXL = null;
            try
            {
                oXL = new Microsoft.Office.Interop.Excel.ApplicationClass();
                Microsoft.Office.Interop.Excel.Workbook wb = oXL.Workbooks.Open(ExcelFile);
                Microsoft.Office.Interop.Excel.Worksheet ws = (Microsoft.Office.Interop.Excel.Worksheet)wb.Sheets[sheet];
                // Reads one name per column of the used range from row 1, as displayed text; for
                // example, a used range of three columns gives three names.
                for (int k = 1; k <= ws.UsedRange.Cells.Columns.Count; k++)
                    excelColumns.Rows.Add(((Microsoft.Office.Interop.Excel.Range)ws.Cells[1, k]).Text.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not read the Excel file" + Environment.NewLine + ex.Message);
            }
            if (oXL != null)
                oXL.Quit();
        }

        private void onConnectOracle()
        {
            // Puts the host, port and service name straight into a connect descriptor.
            string constr = "Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=" + OracleServer + ")(PORT=" + OraclePort + "))(CONNECT_DATA=(SERVICE_NAME=" + OracleService + ")));User Id=" + OracleUser + ";Password=" + OraclePassword;
            try
            {
                DataTable dt = new DataTable();
                // Lists the connected user's tables and views in one column.
                new OracleDataAdapter("select table_name as TableName from user_tables union select view_name from user_views", constr).Fill(dt);
                // The union's column is renamed TableName, which the table list and SelectedTable
                // read.
                dt.Columns[0].ColumnName = "TableName";
                SetTables(dt, 3, constr);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not Connect to Oracle" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>Keeps the connection the tables came from and lists them after ---Select---.</summary>
        private void SetTables(DataTable dt, int source, string constr)
        {
            // SelectedTable and onSaveLink read these three fields, so they change only once a
            // table list has been read.
            ConnectionString = constr;
            LinkedTo = LinkedToNames[source];
            ConType = ConTypes[source];
            // A ---Select--- row is put first; SelectedTable ignores it.
            DataRow dr = dt.NewRow();
            dr[0] = "---Select---";
            dt.Rows.InsertAt(dr, 0);
            Tables = CollectionViewSource.GetDefaultView(dt);
            // Clears the table of the previous source, so Save refuses until a table of this
            // source is picked.
            SelectedTable = null;
        }

        private void onSaveLink()
        {
            // All four are needed. The unique column is taken from the first cell of its row.
            if (SelectedCard == null || SelectedTable == null || SelectedUniqueField == null || LinkedTo == "")
            {
                MessageBox.Show("Select the card, connect to the source and select its table and unique field");
                return;
            }
            // The card id, source name, connection, table, field pairings and unique column go to
            // the model; IsNewMode picks add or update.
            liveLinkModel.SaveLink(SelectedCard["CardId"].ToString(), LinkedTo, ConnectionString, SelectedTable["TableName"].ToString(), CardDbFieldLink, SelectedUniqueField[0].ToString(), IsNewMode);
            // Reloads the saved links so the list shows the change.
            LiveLinks = liveLinkModel.LiveLinkSource;
        }

        private void onDeleteLink()
        {
            if (SelectedLiveLink == null)
            {
                MessageBox.Show("Select a live link to delete");
                return;
            }
            // Only Yes goes on.
            if (MessageBox.Show("Delete the live link of " + SelectedLiveLink["CardName"] + "?", "LORVOTO", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;
            liveLinkModel.DeleteLink(SelectedLiveLink["LiveLinkId"].ToString());
            LiveLinks = liveLinkModel.LiveLinkSource;
            // The next Save adds a new link.
            IsNewMode = true;
        }

        /// <summary>
        /// Removes the passed element from grdMain.
        /// </summary>
        private void onCloseForm(object param)
        {
            if (grdMain != null)
                grdMain.Children.Remove((UIElement)param);
        }

        #endregion
    }
}
