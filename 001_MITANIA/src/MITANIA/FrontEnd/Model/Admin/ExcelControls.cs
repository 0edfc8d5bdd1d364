/*
 * Holds the bindable state for an import screen that maps columns from Excel, Access, Sql and
 * ActDir sources onto database fields. Static DataSets keep loaded source data shared by every
 * instance. Each source has its own link-field list, unique-field list and four-choice
 * import-condition list, and each list is paired with a DataRowView property that mirrors its
 * current item. The lazy getters build a one-row prompt table the first time they are read, wrap
 * it with CollectionViewSource.GetDefaultView, and copy the view's current item into the paired
 * property on every read. Choosing a sheet through Sheets or SelectedViewSheets calls
 * LoadExcelValues and then resets ExcelLinkFields to its prompt table, so a sheet must be chosen
 * before its link field.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Data;

namespace MITANIA.FrontEnd.Model.Admin
{
    public partial class ExcelControls : MITANIA.FrontEnd.ViewModel.ViewModelBase
    {
        //######################### Public Declarations ##########################
        public static DataSet dsExcel = new DataSet();
        /// <summary>
        /// dsExcel, dsAccess and dsSql are static, so all instances of this class share the same
        /// three DataSets. A table added or cleared through one instance is seen by every other
        /// instance until it is removed.
        /// </summary>
        public static DataSet dsAccess = new DataSet();
        public static DataSet dsSql = new DataSet();
        /// <summary>
        /// lstExcelColsdb belongs to each instance, while lstActDirColsdb below is static and
        /// shared across instances.
        /// </summary>
        public DataTable lstExcelColsdb;
        public static DataTable lstActDirColsdb;
        private string _accDb;
        /// <summary>
        /// AccDb, AccUser and AccPass each store the value and then raise OnPropertyChanged with
        /// their own name. Bound fields therefore refresh when these are set in code. The string
        /// passed must match the property name exactly, or WPF bindings ignore the notification.
        /// </summary>
        public string AccDb
        {
            get { return _accDb; }
            set
            {
                _accDb = value;
                OnPropertyChanged("AccDb");
            }
        }

        public string AccUser
        {
            get { return _AccUser; }
            set
            {
                _AccUser = value;
                OnPropertyChanged("AccUser");
            }
        }

        public string AccPass
        {
            get { return _AccPass; }
            set
            {
                _AccPass = value;
                OnPropertyChanged("AccPass");
            }
        }


        private ICollectionView _getDbFields;
        public ICollectionView GetDbFields
        {
            get { return _getDbFields; }
            set
            {
                _getDbFields = value;
                OnPropertyChanged("GetDbFields");
            }
        }

        /// <summary>
        /// This public backing field can be assigned directly, which bypasses the Sheets setter. In
        /// that case SelectedViewSheets is not updated and LoadExcelValues does not run.
        /// </summary>
        public ICollectionView _Sheets;
        public ICollectionView Sheets
        {
            get { return _Sheets; }
            set
            {
                // The new view is stored before its CurrentItem is read, so the value must be
                // non-null. The items of a DataTable's default view are DataRowView, so the cast
                // holds. When the view is empty or positioned before its first row, CurrentItem is
                // null and SelectedViewSheets becomes null.
                _Sheets = value;
                // Assigning through the property, not the field, runs the SelectedViewSheets
                // setter. Setting Sheets therefore immediately loads the view's current sheet and
                // clears the Excel link fields.
                SelectedViewSheets = (DataRowView)_Sheets.CurrentItem;
                OnPropertyChanged("Sheets");
            }
        }

        private DataRowView _SelectedViewSheets;
        public DataRowView SelectedViewSheets
        {
            get { return _SelectedViewSheets; }
            set
            {
                // The row is stored before LoadExcelValues runs, so any read of SelectedViewSheets
                // inside that call returns the newly chosen row rather than the previous one.
                _SelectedViewSheets = value;
                LoadExcelValues();
                // Assigning null goes through the ExcelLinkFields setter, which replaces it with a
                // fresh one-row prompt table and points ExcelLinkFieldsView at that prompt row.
                // Any link chosen for the previous sheet is dropped.
                ExcelLinkFields = null;
                OnPropertyChanged("SelectedViewSheets");
            }
        }

        /// <summary>
        /// SqlConStr is an auto-property and raises no change notification, so a binding will not
        /// refresh if it is changed in code.
        /// </summary>
        public string SqlConStr { get; set; }

        private ICollectionView _getSqlTableNames;
        public ICollectionView GetSqlTableNames
        {
            get { return _getSqlTableNames; }
            set
            {
                _getSqlTableNames = value;
                OnPropertyChanged("GetSqlTableNames");
            }
        }

        private ICollectionView _SqlLinkFields;

        public ICollectionView SqlLinkFields
        {
            get
            {
                // The table is built only while the backing field is null, so the prompt is
                // created once and reused. Columns added by name alone are string columns, which
                // is why DesignId holds the text "0". A fresh default view makes its first row
                // current, so the prompt row starts out selected.
                if (_SqlLinkFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("SqlFieldName");
                    dt.Columns.Add("DesignId");
                    var row = dt.NewRow();
                    row["SqlFieldName"] = "Please select unique field";
                    row["DesignId"] = "0";
                    dt.Rows.Add(row);
                    _SqlLinkFields = CollectionViewSource.GetDefaultView(dt);
                }
                // This runs on every read, not only on the first build. Each time a binding reads
                // SqlLinkFields, SqlLinkFieldsView is overwritten with the view's current item and
                // raises its own change notification.
                SqlLinkFieldsView = (DataRowView)_SqlLinkFields.CurrentItem;


                return _SqlLinkFields;
            }
            set
            {
                // The setter does not update SqlLinkFieldsView; that happens on the next read of
                // the getter. Assigning null makes the next read rebuild the prompt table.
                _SqlLinkFields = value;
                OnPropertyChanged("SqlLinkFields");
            }
        }

        private ICollectionView _SqlUniqueFields;
        public ICollectionView SqlUniqueFields
        {
            get
            {
                // This uses the same lazy pattern as the link lists, but with a single FieldName
                // column. ActDirUniqueFields and AccessUniqueFields below repeat it exactly, each
                // writing its own …UniqueFieldsView on every read.
                if (_SqlUniqueFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("FieldName");
                    var row = dt.NewRow();
                    row["FieldName"] = "Please select Primary/Unique Field";
                    dt.Rows.Add(row);
                    _SqlUniqueFields = CollectionViewSource.GetDefaultView(dt);
                }
                SqlUniqueFieldsView = (DataRowView)_SqlUniqueFields.CurrentItem;


                return _SqlUniqueFields;
            }
            set
            {
                _SqlUniqueFields = value;
                OnPropertyChanged("SqlUniqueFields");
            }
        }
        private ICollectionView _ActDirUniqueFields;
        public ICollectionView ActDirUniqueFields
        {
            get
            {
                if (_ActDirUniqueFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("FieldName");
                    var row = dt.NewRow();
                    row["FieldName"] = "Please select Primary/Unique Field";
                    dt.Rows.Add(row);
                    _ActDirUniqueFields = CollectionViewSource.GetDefaultView(dt);
                }
                ActDirUniqueFieldsView = (DataRowView)_ActDirUniqueFields.CurrentItem;


                return _ActDirUniqueFields;
            }
            set
            {
                _ActDirUniqueFields = value;
                OnPropertyChanged("ActDirUniqueFields");
            }
        }

        private ICollectionView _AccessUniqueFields;
        public ICollectionView AccessUniqueFields
        {
            get
            {
                if (_AccessUniqueFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("FieldName");
                    var row = dt.NewRow();
                    row["FieldName"] = "Please select Primary/Unique Field";
                    dt.Rows.Add(row);
                    _AccessUniqueFields = CollectionViewSource.GetDefaultView(dt);
                }
                AccessUniqueFieldsView = (DataRowView)_AccessUniqueFields.CurrentItem;


                return _AccessUniqueFields;
            }
            set
            {
                _AccessUniqueFields = value;
                OnPropertyChanged("AccessUniqueFields");
            }
        }
        private DataRowView _AccessUniqueFieldsView;
        /// <summary>
        /// AccessUniqueFieldsView, SqlUniqueFieldsView and ActDirUniqueFieldsView are plain
        /// notifying properties. Their matching collection getters write to them, so a user
        /// selection made only here can be replaced by the view's current item on the next read of
        /// that collection.
        /// </summary>
        public DataRowView AccessUniqueFieldsView
        {
            get { return _AccessUniqueFieldsView; }
            set
            {
                _AccessUniqueFieldsView = value;
                OnPropertyChanged("AccessUniqueFieldsView");
            }
        }

        private DataRowView _SqlUniqueFieldsView;
        public DataRowView SqlUniqueFieldsView
        {
            get { return _SqlUniqueFieldsView; }
            set
            {
                _SqlUniqueFieldsView = value;
                OnPropertyChanged("SqlUniqueFieldsView");
            }
        }

        private DataRowView _ActDirUniqueFieldsView;
        public DataRowView ActDirUniqueFieldsView
        {
            get { return _ActDirUniqueFieldsView; }
            set
            {
                _ActDirUniqueFieldsView = value;
                OnPropertyChanged("ActDirUniqueFieldsView");
            }
        }

        
        private ICollectionView _ExcelLinkFields;

        public ICollectionView ExcelLinkFields
        {
            get
            {
                // The getter matches SqlLinkFields: it builds the two-column prompt table once and
                // syncs ExcelLinkFieldsView on every read.
                if (_ExcelLinkFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("SqlFieldName");
                    dt.Columns.Add("DesignId");
                    var row = dt.NewRow();
                    row["SqlFieldName"] = "Please select unique field";
                    row["DesignId"] = "0";
                    dt.Rows.Add(row);
                    _ExcelLinkFields = CollectionViewSource.GetDefaultView(dt);
                }
                ExcelLinkFieldsView = (DataRowView)_ExcelLinkFields.CurrentItem;


                return _ExcelLinkFields;
            }
            set
            {
                _ExcelLinkFields = value;
                // Unlike SqlLinkFields, this setter itself turns null into a new prompt table.
                // After ExcelLinkFields = null the field is never null, and ExcelLinkFieldsView
                // already points at the prompt row before the change is raised.
                if (_ExcelLinkFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("SqlFieldName");
                    dt.Columns.Add("DesignId");
                    var row = dt.NewRow();
                    row["SqlFieldName"] = "Please select unique field";
                    row["DesignId"] = "0";
                    dt.Rows.Add(row);
                    _ExcelLinkFields = CollectionViewSource.GetDefaultView(dt);
                }
                // The selection is synced before OnPropertyChanged, so listeners reacting to the
                // ExcelLinkFields change see a matching ExcelLinkFieldsView.
                ExcelLinkFieldsView = (DataRowView)_ExcelLinkFields.CurrentItem;
                OnPropertyChanged("ExcelLinkFields");
            }
        }

        private ICollectionView _ActDirLinkFields;

        public ICollectionView ActDirLinkFields
        {
            get
            {
                // This works the same as ExcelLinkFields, including turning null into the prompt
                // table in the setter. Its selection mirror is ActDirFieldsView rather than a
                // property named after ActDirLinkFields.
                if (_ActDirLinkFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("SqlFieldName");
                    dt.Columns.Add("DesignId");
                    var row = dt.NewRow();
                    row["SqlFieldName"] = "Please select unique field";
                    row["DesignId"] = "0";
                    dt.Rows.Add(row);
                    _ActDirLinkFields = CollectionViewSource.GetDefaultView(dt);
                }
                ActDirFieldsView = (DataRowView)_ActDirLinkFields.CurrentItem;


                return _ActDirLinkFields;
            }
            set
            {
                _ActDirLinkFields = value;
                if (_ActDirLinkFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("SqlFieldName");
                    dt.Columns.Add("DesignId");
                    var row = dt.NewRow();
                    row["SqlFieldName"] = "Please select unique field";
                    row["DesignId"] = "0";
                    dt.Rows.Add(row);
                    _ActDirLinkFields = CollectionViewSource.GetDefaultView(dt);
                }
                ActDirFieldsView = (DataRowView)_ActDirLinkFields.CurrentItem;
                OnPropertyChanged("ActDirLinkFields");
            }
        }

        private ICollectionView _SqlOverrites;

        public ICollectionView SqlOverrites
        {
            get
            {
                // The four conditions are added in a fixed order, at positions 0 to 3. Because a
                // fresh view makes its first row current, "Import New Records Only" is the default
                // choice. The Excel, ActDir and Access lists below use identical text, so code
                // comparing the Conditions string behaves the same for every source.
                if (_SqlOverrites == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("Conditions");
                    var row = dt.NewRow();
                    row["Conditions"] = "Import New Records Only";
                    dt.Rows.Add(row);
                    var row1 = dt.NewRow();
                    row1["Conditions"] = "Import New Records And Update Existing Records";
                    dt.Rows.Add(row1);
                    var row3 = dt.NewRow();
                    row3["Conditions"] = "Update Existing Records Only";
                    dt.Rows.Add(row3);
                    var row4 = dt.NewRow();
                    row4["Conditions"] = "Import All Records As New Records";
                    dt.Rows.Add(row4);
                    _SqlOverrites = CollectionViewSource.GetDefaultView(dt);
                }
                // SqlOverritesView is refreshed from the current item on each read, just as the
                // link and unique lists do.
                SqlOverritesView = (DataRowView)_SqlOverrites.CurrentItem;


                // The same view instance is returned on every read after the first, so its current
                // position persists between reads.
                return _SqlOverrites;
            }
            set
            {
                _SqlOverrites = value;
                OnPropertyChanged("SqlOverrites");
            }
        }
        private ICollectionView _ActDirOverrites;

        public ICollectionView ActDirOverrites
        {
            get
            {
                if (_ActDirOverrites == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("Conditions");
                    var row = dt.NewRow();
                    row["Conditions"] = "Import New Records Only";
                    dt.Rows.Add(row);
                    var row1 = dt.NewRow();
                    row1["Conditions"] = "Import New Records And Update Existing Records";
                    dt.Rows.Add(row1);
                    var row3 = dt.NewRow();
                    row3["Conditions"] = "Update Existing Records Only";
                    dt.Rows.Add(row3);
                    var row4 = dt.NewRow();
                    row4["Conditions"] = "Import All Records As New Records";
                    dt.Rows.Add(row4);
                    _ActDirOverrites = CollectionViewSource.GetDefaultView(dt);
                }
                ActDirOverritesView = (DataRowView)_ActDirOverrites.CurrentItem;


                return _ActDirOverrites;
            }
            set
            {
                _ActDirOverrites = value;
                OnPropertyChanged("ActDirOverrites");
            }
        }

        private ICollectionView _ExcelOverrites;
        public ICollectionView ExcelOverrites
        {
            get
            {
                // Another copy of the four-condition table; ExcelOverritesView is set from its
                // current item on each read.
                if (_ExcelOverrites == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("Conditions");
                    var row = dt.NewRow();
                    row["Conditions"] = "Import New Records Only";
                    dt.Rows.Add(row);
                    var row1 = dt.NewRow();
                    row1["Conditions"] = "Import New Records And Update Existing Records";
                    dt.Rows.Add(row1);
                    var row3 = dt.NewRow();
                    row3["Conditions"] = "Update Existing Records Only";
                    dt.Rows.Add(row3);
                    var row4 = dt.NewRow();
                    row4["Conditions"] = "Import All Records As New Records";
                    dt.Rows.Add(row4);

                    _ExcelOverrites = CollectionViewSource.GetDefaultView(dt);
                }
                ExcelOverritesView = (DataRowView)_ExcelOverrites.CurrentItem;


                return _ExcelOverrites;
            }
            set
            {
                _ExcelOverrites = value;
                OnPropertyChanged("ExcelOverrites");
            }
        }

        private ICollectionView _AccessOverrites;
        public ICollectionView AccessOverrites
        {
            get
            {
                // Another copy of the four-condition table; AccessOverritesView is set from its
                // current item on each read.
                if (_AccessOverrites == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("Conditions");
                    var row = dt.NewRow();
                    row["Conditions"] = "Import New Records Only";
                    dt.Rows.Add(row);
                    var row1 = dt.NewRow();
                    row1["Conditions"] = "Import New Records And Update Existing Records";
                    dt.Rows.Add(row1);
                    var row3 = dt.NewRow();
                    row3["Conditions"] = "Update Existing Records Only";
                    dt.Rows.Add(row3);
                    var row4 = dt.NewRow();
                    row4["Conditions"] = "Import All Records As New Records";
                    dt.Rows.Add(row4);
                    _AccessOverrites = CollectionViewSource.GetDefaultView(dt);
                }
                AccessOverritesView = (DataRowView)_AccessOverrites.CurrentItem;


                return _AccessOverrites;
            }
            set
            {
                _AccessOverrites = value;
                OnPropertyChanged("AccessOverrites");
            }
        }
        private DataRowView _AccessOverritesView;
        /// <summary>
        /// AccessOverritesView, SqlOverritesView, ActDirOverritesView and ExcelOverritesView hold
        /// the chosen Conditions row for each source. Each is written by its collection getter as
        /// well as by bindings.
        /// </summary>
        public DataRowView AccessOverritesView
        {
            get { return _AccessOverritesView; }
            set
            {
                _AccessOverritesView = value;
                OnPropertyChanged("AccessOverritesView");
            }
        }
        private DataRowView _SqlOverritesView;
        public DataRowView SqlOverritesView
        {
            get { return _SqlOverritesView; }
            set
            {
                _SqlOverritesView = value;
                OnPropertyChanged("SqlOverritesView");
            }
        }
        private DataRowView _ActDirOverritesView;
        public DataRowView ActDirOverritesView
        {
            get { return _ActDirOverritesView; }
            set
            {
                _ActDirOverritesView = value;
                OnPropertyChanged("ActDirOverritesView");
            }
        }
        private DataRowView _ExcelOverritesView;
        public DataRowView ExcelOverritesView
        {
            get { return _ExcelOverritesView; }
            set
            {
                _ExcelOverritesView = value;
                OnPropertyChanged("ExcelOverritesView");
            }
        }

        private ICollectionView _getSqlServerTableNames;
        /// <summary>
        /// GetSqlServerTableNames is kept separate from GetSqlTableNames, and each notifies only
        /// under its own name.
        /// </summary>
        public ICollectionView GetSqlServerTableNames
        {
            get { return _getSqlServerTableNames; }
            set
            {
                _getSqlServerTableNames = value;
                OnPropertyChanged("GetSqlServerTableNames");
            }
        }

        private ICollectionView _AccessLinkFields;

        public ICollectionView AccessLinkFields
        {
            get
            {
                if (_AccessLinkFields == null)
                {
                    var dt = new DataTable();
                    dt.Columns.Add("SqlFieldName");
                    dt.Columns.Add("DesignId");
                    var row = dt.NewRow();
                    row["SqlFieldName"] = "Please select unique field";
                    row["DesignId"] = "0";
                    dt.Rows.Add(row);
                    _AccessLinkFields = CollectionViewSource.GetDefaultView(dt);
                }
                // This is the Access copy of the link-list pattern; like SqlLinkFields, its setter
                // does not rebuild a prompt table for null.
                AccessLinkFieldsView = (DataRowView)_AccessLinkFields.CurrentItem;


                return _AccessLinkFields;
            }
            set
            {
                _AccessLinkFields = value;
                OnPropertyChanged("AccessLinkFields");
            }
        }

        private DataRowView _AccessLinkFieldsView;
        /// <summary>
        /// AccessLinkFieldsView, SqlLinkFieldsView, ExcelLinkFieldsView and ActDirFieldsView hold
        /// the chosen link row for each source. All four are written by their collection getters on
        /// every read.
        /// </summary>
        public DataRowView AccessLinkFieldsView
        {
            get { return _AccessLinkFieldsView; }
            set
            {
                _AccessLinkFieldsView = value;
                OnPropertyChanged("AccessLinkFieldsView");
            }
        }

        private DataRowView _SqlLinkFieldsView;
        public DataRowView SqlLinkFieldsView
        {
            get { return _SqlLinkFieldsView; }
            set
            {
                _SqlLinkFieldsView = value;
                OnPropertyChanged("SqlLinkFieldsView");
            }
        }
        private DataRowView _ExcelLinkFieldsView;
        public DataRowView ExcelLinkFieldsView
        {
            get { return _ExcelLinkFieldsView; }
            set
            {
                _ExcelLinkFieldsView = value;
                OnPropertyChanged("ExcelLinkFieldsView");
            }
        }
        private DataRowView _ActDirFieldsView;
        public DataRowView ActDirFieldsView
        {
            get { return _ActDirFieldsView; }
            set
            {
                _ActDirFieldsView = value;
                OnPropertyChanged("ActDirFieldsView");
            }
        }

        private DataRowView _cardSelectedItem;

        /// <summary>
        /// CardSelectedItem stores the row and notifies, with no other side effect.
        /// </summary>
        public DataRowView CardSelectedItem
        {
            get { return _cardSelectedItem; }
            set
            {
                _cardSelectedItem = value;
                OnPropertyChanged("CardSelectedItem");
            }
        }

        /// <summary>
        /// ConnectedDatabaseName is an auto-property with no change notification.
        /// </summary>
        public string ConnectedDatabaseName { get; set; }
        /// <summary>
        /// These collection views are public fields. Reassigning them raises no notification, so a
        /// binding pointed at them directly will not refresh.
        /// </summary>
        public ICollectionView _CardTemplates;
        public ICollectionView _CardTemplatesACtDir;
        public ICollectionView _CardTemplatesACC;
        public ICollectionView _CardTemplatesSql;
        public ICollectionView _CardFields;
        public ICollectionView _CardFieldsActDir;
        public ICollectionView _CardFieldsACC;
        public ICollectionView _CardFieldsSql;

        private ICollectionView _projectTemplates;
        public ICollectionView ProjectTemplates
        {
            get
            {
                // Project.GetProjectTemplates is re-read on every get, which overwrites whatever
                // the setter stored. A value assigned through the setter therefore lasts only
                // until the next read. PrjSelectedView is then set from that view's current item.
                _projectTemplates = Project.GetProjectTemplates;
                PrjSelectedView = (DataRowView)_projectTemplates.CurrentItem;
                return _projectTemplates;
            }
            set
            {
                _projectTemplates = value;
                OnPropertyChanged("ProjectTemplates");
            }
        }
        /// <summary>
        /// These are public list fields of ExcelColumnValue1 with no change notification.
        /// </summary>
        public List<ExcelColumnValue1> _ExcelColumns;
        public List<ExcelColumnValue1> _ExcelColumns1;
        private List<ExcelColumnValue1> _cardDbFieldLink;
        /// <summary>
        /// CardDbFieldLink notifies only when the whole list is replaced. Adding to or removing
        /// from the existing List raises nothing, because List&lt;T&gt; is not observable, so bound
        /// views refresh only when a new list is assigned. The same holds for CardDbFieldLinkSql,
        /// CardDbFieldLink1 and CardDbFieldLink1Sql.
        /// </summary>
        public List<ExcelColumnValue1> CardDbFieldLink
        {
            get { return _cardDbFieldLink; }
            set
            {
                _cardDbFieldLink = value;
                OnPropertyChanged("CardDbFieldLink");
            }
        }

        private List<ExcelColumnValue1> _cardDbFieldLinkSql;
        public List<ExcelColumnValue1> CardDbFieldLinkSql
        {
            get { return _cardDbFieldLinkSql; }
            set
            {
                _cardDbFieldLinkSql = value;
                OnPropertyChanged("CardDbFieldLinkSql");
            }
        }
        private List<ExcelColumnValue1> _cardDbFieldLink1;
        public List<ExcelColumnValue1> CardDbFieldLink1
        {
            get { return _cardDbFieldLink1; }
            set
            {
                _cardDbFieldLink1 = value;
                OnPropertyChanged("CardDbFieldLink1");
            }
        }

        private List<ExcelColumnValue1> _cardDbFieldLink1Sql;
        public List<ExcelColumnValue1> CardDbFieldLink1Sql
        {
            get { return _cardDbFieldLink1Sql; }
            set
            {
                _cardDbFieldLink1Sql = value;
                OnPropertyChanged("CardDbFieldLink1Sql");
            }
        }

        /// <summary>
        /// This is a public field, so assigning it raises no change notification, unlike the
        /// CardDbFieldLink properties above.
        /// </summary>
        public List<ExcelColumnValue1> _CardDbFieldLink1ActiveDir;

        /// <summary>
        /// These are plain private DataRowView fields. Writing them directly raises no
        /// OnPropertyChanged, unlike the properties above that wrap their fields.
        /// </summary>
        private DataRowView _tableSelectedItem;
        private DataRowView _prjSelectedView;
        private DataRowView _prjSelectedViewACC;
        private DataRowView _prjSelectedViewSql;
        private DataRowView _PrjSelectedViewActDir;
        private DataRowView _selectedView;
        private DataRowView _SelectedViewAccDir;
        private DataRowView _selectedViewACC;
        private DataRowView _selectedViewSql;

     
    }
}
