/*
 * Backs one row of a field-mapping grid that links a card field to a column of an imported source:
 * the first table of ExcelControls.dsExcel, an OleDb table (the ACC members), a SqlClient table or
 * an ActDir list. Reading Type or ImageFolder recomputes the widths and visibilities the row binds
 * to. Assigning a column table to GetExcelFieldACC or GetExcelFieldSql filters it by data_type
 * according to _type and ImageFolder, so Type must be set before the tables arrive.
 * ChangeResetFields reloads those tables from the static strDbType, constr and tablename, which
 * every instance shares. The CardSelection setters check source rows against Mandatory and
 * DataType, then write a link text into link tables on ObjExcelCntrls.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.OleDb;
using System.Data.SqlClient;
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.Common;
using static MITANIA.Card.FrontEnd.Admin.ImportFromExcel;

namespace MITANIA.FrontEnd.Model.Admin
{
    /// <summary>
    /// Every notifying setter passes its property name to ViewModelBase.OnPropertyChanged as a
    /// literal string, so renaming a property means renaming that string too, or bindings stop
    /// updating.
    /// </summary>
    public class ExcelColumnValue1 : ViewModelBase
    {
        /// <summary>
        /// Set to true at the start of each selection setter; only CardSelection and
        /// CardSelectionACC set it to false, when a source row fails the mandatory or integer
        /// check.
        /// </summary>
        public bool Validation { get; set; }
        private string _CardFieldName;
        public string CardFieldName
        {
            get { return _CardFieldName; }
            set
            {
                _CardFieldName = value;
                OnPropertyChanged("CardFieldName");
            }
        }
        public string CardId { get; set; }
        public string DataType { get; set; }
        public string Mandatory { get; set; }
        /// <summary>
        /// Shared by every instance: "sql" makes ChangeResetFields read the schema through
        /// SqlClient, "ActDir" makes it return at once, and any other value, null included, makes
        /// it use OleDb.
        /// </summary>
        public static string strDbType;
        /// <summary>
        /// Public, so code can assign it without going through Type; the setter only stores it, and
        /// nothing on screen changes until Type is read again.
        /// </summary>
        public string _type = null;
        public string Type
        {
            // Every read has side effects: it resets the folder widths, then sets visibilities and
            // widths for the stored type. Example: "PHOTO" or "SIGNATURE" shows PhotoVisibility,
            // hides Formatvisibility and sets widths 20, 120 and 120; any other value, null
            // included, hides both.
            get
            {
                // Both folder widths start at zero so only the PHOTO and SIGNATURE branches give
                // them a size. ImageFolder's getter writes the same two widths with other numbers
                // (23 and 100, or 0), so the values shown come from whichever property was read
                // last.
                FolderbtnWidth = 0;
                FoldertxtWidth = 0;
                if (_type == "DATE")
                {
                    Formatvisibility = Visibility.Visible;
                    PhotoVisibility = Visibility.Hidden;
                    FolderChkWidth = 0;
                    ImgExtWith = 0;
                }
                else if (_type == "PHOTO")
                {
                    Formatvisibility = Visibility.Hidden;
                    PhotoVisibility = Visibility.Visible;
                    FolderbtnWidth = 20;
                    FoldertxtWidth = 120;
                    FolderChkWidth = 120;
                    ImgExtWith = 0;
                }
                else if (_type == "SIGNATURE")
                {
                    Formatvisibility = Visibility.Hidden;
                    PhotoVisibility = Visibility.Visible;
                    FolderbtnWidth = 20;
                    FoldertxtWidth = 120;
                    FolderChkWidth = 120;
                    ImgExtWith = 0;
                }
                else
                {
                    Formatvisibility = Visibility.Hidden;
                    PhotoVisibility = Visibility.Hidden;
                    FolderChkWidth = 0;
                    ImgExtWith = 0;
                }
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        private int _FolderbtnWidth = 0;
        public int FolderbtnWidth
        {
            get { return _FolderbtnWidth; }
            set { _FolderbtnWidth = value; OnPropertyChanged("FolderbtnWidth"); }
        }

        private int _FolderChkWidth = 0;
        public int FolderChkWidth
        {
            get { return _FolderChkWidth; }
            set { _FolderChkWidth = value; OnPropertyChanged("FolderChkWidth"); }
        }

        private int _FoldertxtWidth = 0;
        public int FoldertxtWidth
        {
            get { return _FoldertxtWidth; }
            set { _FoldertxtWidth = value; OnPropertyChanged("FoldertxtWidth"); }
        }

        private string _FolderString = "";
        public string FolderString
        {
            get { return _FolderString; }
            set { _FolderString = value; OnPropertyChanged("FolderString"); }
        }

        private DataRowView _cardSelectedItem;
        public DataRowView CardSelectedItem
        {
            get { return _cardSelectedItem; }
            set { _cardSelectedItem = value; OnPropertyChanged("CardSelectedItem"); }
        }

        /// <summary>
        /// The setter raises no change notification, so a value changed in code is not pushed to
        /// the view.
        /// </summary>
        private int _AutoValue;
        public int AutoValue
        {
            get { return _AutoValue; }
            set { _AutoValue = value; }
        }

        /// <summary>
        /// These backing fields are public; assigning them directly skips both the filtering done
        /// by the property setters and the change notification.
        /// </summary>
        public DataTable _GetExcelField = null;
        public DataTable _GetExcelFieldActDir = null;
        public DataTable _GetExcelFieldACC = null;
        public DataTable _GetExcelFieldSql = null;
        private bool _ImageFolder = false;
        public bool isImport = false;
        /// <summary>
        /// GetExcelField and GetExcelFieldActDir only store and notify; unlike the ACC and SQL
        /// tables their rows are never filtered by type.
        /// </summary>
        public DataTable GetExcelField
        {
            get
            {
                return _GetExcelField;
            }
            set
            {
                _GetExcelField = value;
                OnPropertyChanged("GetExcelField");
            }
        }
        public DataTable GetExcelFieldActDir
        {
            get
            {
                return _GetExcelFieldActDir;
            }
            set
            {
                _GetExcelFieldActDir = value;
                OnPropertyChanged("GetExcelFieldActDir");
            }
        }

        /// <summary>
        /// Connection string and table name read by ChangeResetFields; being static, setting them
        /// for one row sets them for every row.
        /// </summary>
        public static string constr = "";
        public static string tablename="";
        public DataTable GetExcelFieldACC
        {
            get
            {
                return _GetExcelFieldACC;
            }
            // For DATE, PHOTO and SIGNATURE the incoming table is replaced by a filtered copy
            // holding only FieldName, so data_type is gone afterwards; other types keep the table
            // as given. Code reading this property later must not count on that column.
            set
            {
                _GetExcelFieldACC = value;
                #region unique
                try
                {
                    // The unique-field list is built from the full incoming table before any type
                    // filter, keeping rows whose data_type is '130' or '3'. If the table is null
                    // or lacks a data_type or FieldName column, the empty catch leaves
                    // AccessUniqueFields and AccessUniqueFieldsView as they were and the setter
                    // carries on.
                    DataRow[] acUnqFlds = _GetExcelFieldACC.Select("data_type in ('130','3')");

                    DataTable dtAcUnqFlds = new DataTable();
                    dtAcUnqFlds.Columns.Add("FieldName");
                    foreach (DataRow dRow in acUnqFlds)
                    {
                        DataRow dr = dtAcUnqFlds.NewRow();
                        dr["FieldName"] = dRow["FieldName"];
                        dtAcUnqFlds.Rows.Add(dr);
                    }

                    // The prompt row is inserted at index 0 after the copy loop, so it always
                    // heads the list; two qualifying fields give a three-row list.
                    DataRow dRow1 = dtAcUnqFlds.NewRow();
                    dRow1["FieldName"] = "Please select Primary/Unique Field";
                    dtAcUnqFlds.Rows.InsertAt(dRow1, 0);

                    ObjExcelCntrls.AccessUniqueFields = CollectionViewSource.GetDefaultView(dtAcUnqFlds);
                    // The view belongs to a table created just above, so its current item is its
                    // first row and the selection starts on the prompt.
                    ObjExcelCntrls.AccessUniqueFieldsView = (DataRowView)CollectionViewSource.GetDefaultView(dtAcUnqFlds).CurrentItem;
                }
                catch { }
                #endregion

                #region DateType
                // DATE keeps only fields whose data_type is '7'. Formatvisibility is hidden here,
                // but the next read of Type sets it visible again for DATE.
                if (_type == "DATE")
                {
                    Formatvisibility = Visibility.Hidden;
                    DataRow[] DateFields = _GetExcelFieldACC.Select("data_type='7'");

                    DataTable dtDateFields = new DataTable();
                    dtDateFields.Columns.Add("FieldName");
                    foreach (DataRow dRow in DateFields)
                    {
                        DataRow dr = dtDateFields.NewRow();
                        dr["FieldName"] = dRow["FieldName"];
                        dtDateFields.Rows.Add(dr);
                    }

                    _GetExcelFieldACC = dtDateFields;
                }
                else if (_type == "SIGNATURE" || _type == "PHOTO")
                {
                    // Reading ImageFolder here also runs its getter, which rewrites
                    // PhotoFolderVisibility and the folder widths. Without an image folder the
                    // field may only map to '128' columns; with one it maps to '130' or '3'
                    // columns, the same codes as the unique list.
                    if (!ImageFolder)
                    {
                        DataRow[] fields = _GetExcelFieldACC.Select("data_type='128'");

                        DataTable dtFields = new DataTable();
                        dtFields.Columns.Add("FieldName");
                        foreach (DataRow dRow in fields)
                        {
                            DataRow dr = dtFields.NewRow();
                            dr["FieldName"] = dRow["FieldName"];
                            dtFields.Rows.Add(dr);
                        }

                        _GetExcelFieldACC = dtFields;
                    }
                    else
                    {
                        DataRow[] fields = _GetExcelFieldACC.Select("data_type in ('130','3')");

                        DataTable dtFields = new DataTable();
                        dtFields.Columns.Add("FieldName");
                        foreach (DataRow dRow in fields)
                        {
                            DataRow dr = dtFields.NewRow();
                            dr["FieldName"] = dRow["FieldName"];
                            dtFields.Rows.Add(dr);
                        }

                        _GetExcelFieldACC = dtFields;
                    }
                }
                #endregion
                // The notification follows the filtering, so bindings read the filtered table
                // rather than the one passed in.
                OnPropertyChanged("GetExcelFieldACC");
            }
        }

        public DataTable GetExcelFieldSql
        {
            get
            {
                return _GetExcelFieldSql;
            }
            set
            {
                _GetExcelFieldSql = value;
                // StrFlds is rebuilt from every incoming row before filtering: strCount equals
                // Rows.Count only on the last row, so rows A, B, C give "A,B,C" with no trailing
                // comma. An empty table leaves it empty, and a null value throws here, before any
                // filter runs.
                ObjExcelCntrls.StrFlds = new StringBuilder();
                int strCount = 1;
                foreach (DataRow dRow in _GetExcelFieldSql.Rows)
                {
                    ObjExcelCntrls.StrFlds.Append(dRow["FieldName"].ToString());
                    if (strCount != _GetExcelFieldSql.Rows.Count)
                        ObjExcelCntrls.StrFlds.Append(",");
                    strCount = strCount + 1;
                }
                #region DateType
                if (_type == "DATE")
                {
                    Formatvisibility = Visibility.Hidden;
                    // The date filter lists SqlClient type names and also the code '7' used by the
                    // ACC date filter, so it keeps date columns from either kind of schema table.
                    DataRow[] DateFields = _GetExcelFieldSql.Select("data_type in ('date','datetime','datetime2','datetimeoffset','smalldatetime','time','timestamp','7')");

                    DataTable dtDateFields = new DataTable();
                    dtDateFields.Columns.Add("FieldName");
                    foreach (DataRow dRow in DateFields)
                    {
                        DataRow dr = dtDateFields.NewRow();
                        dr["FieldName"] = dRow["FieldName"];
                        dtDateFields.Rows.Add(dr);
                    }

                    _GetExcelFieldSql = dtDateFields;
                }
                else if (_type == "SIGNATURE" || _type == "PHOTO")
                {
                    if (!ImageFolder)
                    {
                        // Without an image folder only columns of type 'image' remain; a varbinary
                        // column, for instance, is dropped.
                        DataRow[] fields = _GetExcelFieldSql.Select("data_type='image'");

                        DataTable dtFields = new DataTable();
                        dtFields.Columns.Add("FieldName");
                        foreach (DataRow dRow in fields)
                        {
                            DataRow dr = dtFields.NewRow();
                            dr["FieldName"] = dRow["FieldName"];
                            dtFields.Rows.Add(dr);
                        }

                        _GetExcelFieldSql = dtFields;
                    }
                    else
                    {
                        // With an image folder the same scalar type list as the default branch
                        // applies; any type not named, such as image, varbinary or xml, is
                        // dropped.
                        DataRow[] fields = _GetExcelFieldSql.Select("data_type in ('bigint','bit','char','date','datetime','datetime2','datetimeoffset','decimal','float','int','money','nchar','ntext','numeric','nvarchar','real','smalldatetime','smallint','smallmoney','text','time','timestamp','tinyint','uniqueidentifier','varchar')");

                        DataTable dtFields = new DataTable();
                        dtFields.Columns.Add("FieldName");
                        foreach (DataRow dRow in fields)
                        {
                            DataRow dr = dtFields.NewRow();
                            dr["FieldName"] = dRow["FieldName"];
                            dtFields.Rows.Add(dr);
                        }
                        _GetExcelFieldSql = dtFields;
                    }
                }
                else
                {
                    DataRow[] fields = _GetExcelFieldSql.Select("data_type in ('bigint','bit','char','date','datetime','datetime2','datetimeoffset','decimal','float','int','money','nchar','ntext','numeric','nvarchar','real','smalldatetime','smallint','smallmoney','text','time','timestamp','tinyint','uniqueidentifier','varchar')");
                    DataTable dtFields = new DataTable();
                    dtFields.Columns.Add("FieldName");
                    foreach (DataRow dRow in fields)
                    {
                        DataRow dr = dtFields.NewRow();
                        dr["FieldName"] = dRow["FieldName"];
                        dtFields.Rows.Add(dr);
                    }

                    #region unique
                    // The unique list is a separate copy of the filtered fields plus a prompt at
                    // index 0, so the prompt never enters GetExcelFieldSql. It is rebuilt only in
                    // this branch; for DATE, PHOTO and SIGNATURE, SqlUniqueFields keeps its
                    // earlier view.
                    DataTable dtUniqueFields = new DataTable();
                    dtUniqueFields.Columns.Add("FieldName");
                    foreach (DataRow dr in dtFields.Rows)
                    {
                        DataRow drUniqueField = dtUniqueFields.NewRow();
                        drUniqueField["FieldName"] = dr["FieldName"];
                        dtUniqueFields.Rows.Add(drUniqueField);
                    }
                    DataRow dRow1 = dtUniqueFields.NewRow();
                    dRow1["FieldName"] = "Please select Primary/Unique Field";
                    dtUniqueFields.Rows.InsertAt(dRow1, 0);
                    ObjExcelCntrls.SqlUniqueFields = CollectionViewSource.GetDefaultView(dtUniqueFields);
                    #endregion
                    
                    _GetExcelFieldSql = dtFields;
                }
                #endregion

                OnPropertyChanged("GetExcelFieldSql");
            }
        }

        private DataTable _DtFormats = null;

        public DataTable DtFormats
        {
            get
            {
                // Built once on first read from fixed .NET custom format strings, where MMM and
                // MMMM are the abbreviated and full month names and tt is the AM/PM designator.
                // Assigning null through the setter makes the next read rebuild these defaults.
                if (_DtFormats == null)
                {
                    _DtFormats = new DataTable();
                    _DtFormats.Columns.Add("dateformat");

                    AddNewRow(_DtFormats, "dd/MM/yyyy");
                    AddNewRow(_DtFormats, "MM/dd/yyyy");
                    AddNewRow(_DtFormats, "yyyy/MM/dd");
                    AddNewRow(_DtFormats, "dd/MMM/yyyy");
                    AddNewRow(_DtFormats, "dd/MMMM/yyyy");
                    AddNewRow(_DtFormats, "dd-MM-yyyy");
                    AddNewRow(_DtFormats, "MM-dd-yyyy");
                    AddNewRow(_DtFormats, "yyyy-MM-dd");
                    AddNewRow(_DtFormats, "dd-MMM-yyyy");
                    AddNewRow(_DtFormats, "dd-MMMM-yyyy");
                    AddNewRow(_DtFormats, "hh:mm:ss tt");
                    AddNewRow(_DtFormats, "hh:mm:ss");
                    AddNewRow(_DtFormats, "hh:mm");
                }
                return _DtFormats;
            }
            set
            {
                _DtFormats = value;
            }
        }
        /// <summary>
        /// Static and shared with DtFormats; the table passed must have a "dateformat" column,
        /// otherwise the row assignment throws.
        /// </summary>
        public static void AddNewRow(DataTable dtFrmts, string format)
        {
            DataRow drFrmts = dtFrmts.NewRow();
            drFrmts["dateformat"] = format;
            dtFrmts.Rows.Add(drFrmts);
        }
        private DataTable _DtImageType = null;
        public DataTable DtImageType
        {
            get
            {
                // Filled on first read with five upper-case extensions, each with its leading dot;
                // setting null brings these defaults back on the next read.
                if (_DtImageType == null)
                {
                    _DtImageType = new DataTable();
                    _DtImageType.Columns.Add("ImageType");

                    AddNewImgType(_DtImageType, ".JPG");
                    AddNewImgType(_DtImageType, ".BMP");
                    AddNewImgType(_DtImageType, ".PNG");
                    AddNewImgType(_DtImageType, ".GIF");
                    AddNewImgType(_DtImageType, ".TIF");
                }
                return _DtImageType;
            }
            set
            {
                _DtImageType = value;
            }
        }

        private void AddNewImgType(DataTable DtImageType, string ImageType)
        {
            DataRow drIT = DtImageType.NewRow();
            drIT["ImageType"] = ImageType;
            DtImageType.Rows.Add(drIT);
        }

        private Visibility _Formatvisibility = Visibility.Hidden;
        public Visibility Formatvisibility
        {
            get { return _Formatvisibility; }
            set
            {
                _Formatvisibility = value;
                OnPropertyChanged("Formatvisibility");
            }
        }

        public bool ImageFolder
        {
            // The getter repeats the setter's width block, so each read rewrites
            // PhotoFolderVisibility, both folder widths and ImgExtWith from the stored flag.
            get
            {
                if (_ImageFolder)
                {
                    PhotoFolderVisibility = Visibility.Visible;
                    FolderbtnWidth = 23;
                    FoldertxtWidth = 100;
                    ImgExtWith = 50;
                }
                else
                {
                    PhotoFolderVisibility = Visibility.Hidden;
                    FolderbtnWidth = 0;
                    FoldertxtWidth = 0;
                    ImgExtWith = 0;
                }
                return _ImageFolder;
            }
            set
            {
                // The flag is stored first because ChangeResetFields reassigns the column tables,
                // whose setters read ImageFolder to choose their filter. That reload opens a
                // connection from constr and tablename; a failure there is not caught, so it
                // leaves this setter before any notification is raised.
                _ImageFolder = value;
                if (_ImageFolder)
                {
                    PhotoFolderVisibility = Visibility.Visible;
                    FolderbtnWidth = 23;
                    FoldertxtWidth = 100;
                    ImgExtWith = 50;
                }
                else
                {
                    PhotoFolderVisibility = Visibility.Hidden;
                    FolderbtnWidth = 0;
                    FoldertxtWidth = 0;
                    ImgExtWith = 0;
                }
                ChangeResetFields();
                OnPropertyChanged("ImageFolder");
                // Both table notifications are raised whatever the source; for ActDir
                // ChangeResetFields changes nothing, so bindings simply re-read the same tables.
                OnPropertyChanged("GetExcelFieldACC");
                OnPropertyChanged("GetExcelFieldSql");
            }
        }

        /// <summary>
        /// Rebuilds a two-column FieldName and data_type table from the schema of tablename and
        /// passes it through the GetExcelFieldSql or GetExcelFieldACC setter, so StrFlds, the
        /// unique lists and the type filters are all recomputed.
        /// </summary>
        public void ChangeResetFields()
        {
            if (strDbType == "sql")
            {
                DataTable sdataTypes = null;
                DbProviderFactory dbFactory = DbProviderFactories.GetFactory("System.Data.SqlClient");
                DataTable dstable = new DataTable();
                using (DbConnection con = dbFactory.CreateConnection())
                {
                    con.ConnectionString = constr;
                    // The Columns restrictions are catalog, owner, table and column; only the
                    // table is set, so columns of a table with that name in any reachable schema
                    // are returned.
                    string[] restrictions = { null, null, tablename, null };

                    con.Open();

                    DataTable dtInfo = con.GetSchema("Columns", restrictions);

                    dstable.Columns.Add(new DataColumn("FieldName"));
                    dstable.Columns.Add(new DataColumn("data_type"));

                    sdataTypes = con.GetSchema("DataTypes");

                    foreach (DataRow dr in dtInfo.Rows)
                    {
                        DataRow dsrow = dstable.NewRow();
                        dsrow["FieldName"] = dr["COLUMN_NAME"].ToString();
                        // SqlClient's schema puts the type name here, such as "nvarchar", which
                        // the filters in GetExcelFieldSql match by name.
                        dsrow["data_type"] = dr["data_type"].ToString();
                        dstable.Rows.Add(dsrow);
                        dstable.AcceptChanges();
                    }
                }
                // Assigned through the property, not the field, so the filters and StrFlds run;
                // the connection is already closed by then.
                GetExcelFieldSql = dstable;
            }
            else if (strDbType == "ActDir")
            {
                // ActDir columns are not reloaded; GetExcelFieldActDir keeps whatever was assigned
                // earlier.
                return;
            }
            else
            {
                DataTable dataTypes = null;
                DataTable dstable = new DataTable();
                using (OleDbConnection con = new OleDbConnection(constr))
                {
                    string[] restrictions = { null, null, tablename, null };

                    con.Open();

                    DataTable dtInfo = con.GetSchema("Columns", restrictions);

                    dstable.Columns.Add(new DataColumn("FieldName"));
                    dstable.Columns.Add(new DataColumn("data_type"));

                    dataTypes = con.GetSchema("DataTypes");

                    foreach (DataRow dr in dtInfo.Rows)
                    {
                        DataRow dsrow = dstable.NewRow();
                        dsrow["FieldName"] = dr["COLUMN_NAME"].ToString();
                        // The OleDb schema gives a numeric type code, which ToString turns into
                        // text such as "3", the form the ACC filters compare against.
                        dsrow["data_type"] = dr["data_type"].ToString();
                        dstable.Rows.Add(dsrow);
                        dstable.AcceptChanges();
                    }
                    GetExcelFieldACC = dstable;
                }
            }

        }

        /// <summary>
        /// Starts hidden and changes only when Type is read; the selection setters read it to
        /// decide whether to write a link.
        /// </summary>
        private Visibility _PhotoVisibility = Visibility.Hidden;

        public Visibility PhotoVisibility
        {
            get { return _PhotoVisibility; }
            set
            {
                _PhotoVisibility = value;
                OnPropertyChanged("PhotoVisibility");
            }
        }

        private Visibility _PhotoFolderVisibility = Visibility.Hidden;

        public Visibility PhotoFolderVisibility
        {
            get { return _PhotoFolderVisibility; }
            set
            {
                _PhotoFolderVisibility = value;
                OnPropertyChanged("PhotoFolderVisibility");
            }
        }

        private DataRowView _cardSelection;

        public DataRowView CardSelection
        {
            get { return _cardSelection; }
            // Before storing, every row of the first table in ExcelControls.dsExcel is checked in
            // the column named by the chosen row's first item. The first failing row shows one
            // message and returns, keeping the old selection and raising no notification. Example:
            // Mandatory "YES" and an empty third row report row 3 (i + 1); a non-empty value with
            // DataType "Int" goes to Common_Functions.IsInteger.
            set
            {
                Validation = true;
                for (int i = 0; i < ExcelControls.dsExcel.Tables[0].Rows.Count;i++ )
                {
                    string valu = ExcelControls.dsExcel.Tables[0].Rows[i][value.Row.ItemArray[0].ToString()].ToString();
                    string msge = (Mandatory == "YES" && valu == "") ? "This field is mandatory.\nThe " + (i + 1).ToString() + " row value is seems with out any value" : "";
                    if (msge != "")
                        Validation = false;
                    if (msge == "" && DataType == "Int" && !Common_Functions.IsInteger(valu))
                    {
                        msge = "This field accepts only digits, " + valu + " Is not a digits value";
                        Validation = false;
                    }
                    if (msge != "")
                    {
                        MessageBox.Show(msge, "LORVOTO");
                        return;
                    }
                }
                _cardSelection = value;
                // Photo and signature fields, whose PhotoVisibility is visible after Type was
                // read, write no link.
                if (PhotoVisibility != Visibility.Visible)
                {
                    // The link table keeps one row per DesignId matched on CardId: the first pick
                    // adds SqlFieldName "CardFieldName=>column", later picks overwrite it with
                    // "=>>". Example: card field Name and column FullName give "Name=>FullName",
                    // then "Name=>>FullName".
                    if (((DataView)ObjExcelCntrls.ExcelLinkFields.SourceCollection).Table.Select("DesignId=" + CardId.ToString()).Length == 0)
                    {
                        DataRow dr = ((DataView)ObjExcelCntrls.ExcelLinkFields.SourceCollection).Table.NewRow();
                        dr["SqlFieldName"] = CardFieldName + "=>" + value.Row.ItemArray[0].ToString();
                        dr["DesignId"] = CardId;
                        ((DataView)ObjExcelCntrls.ExcelLinkFields.SourceCollection).Table.Rows.Add(dr);
                    }
                    else
                    {
                        foreach (DataRow dr in ((DataView)ObjExcelCntrls.ExcelLinkFields.SourceCollection).Table.Select("DesignId=" + CardId.ToString()))
                            dr["SqlFieldName"] = CardFieldName + "=>>" + value.Row.ItemArray[0].ToString();
                    }
                }
                OnPropertyChanged("CardSelection");
            }
        }

        private DataRowView _cardSelectionActDir;

        public DataRowView cardSelectionActDir
        {
            get { return _cardSelectionActDir; }
            // The ActDir selection runs no row checks: Validation stays true and the value is
            // always stored before the link is written to ActDirLinkFields.
            set
            {
                Validation = true;
                _cardSelectionActDir = value;
                if (PhotoVisibility != Visibility.Visible)
                {
                    if (((DataView)ObjExcelCntrls.ActDirLinkFields.SourceCollection).Table.Select("DesignId=" + CardId.ToString()).Length == 0)
                    {
                        DataRow dr = ((DataView)ObjExcelCntrls.ActDirLinkFields.SourceCollection).Table.NewRow();
                        dr["SqlFieldName"] = CardFieldName + "=>" + value.Row.ItemArray[0].ToString();
                        dr["DesignId"] = CardId;
                        ((DataView)ObjExcelCntrls.ActDirLinkFields.SourceCollection).Table.Rows.Add(dr);
                    }
                    else
                    {
                        foreach (DataRow dr in ((DataView)ObjExcelCntrls.ActDirLinkFields.SourceCollection).Table.Select("DesignId=" + CardId.ToString()))
                            dr["SqlFieldName"] = CardFieldName + "=>>" + value.Row.ItemArray[0].ToString();
                    }
                }
                OnPropertyChanged("CardSelection");
            }
        }


        private DataRowView _CardSelectionSql;

        public DataRowView CardSelectionSql
        {
            get { return _CardSelectionSql; }
            // The SQL selection runs no row checks and keys SqlLinkFields rows on the integer
            // DesignId rather than CardId, so DesignId must be set for an existing link to be
            // found and updated.
            set
            {
                  Validation = true;
                _CardSelectionSql = value;
                if (PhotoVisibility != Visibility.Visible)
                {
                    if (((DataView)ObjExcelCntrls.SqlLinkFields.SourceCollection).Table.Select("DesignId=" + DesignId.ToString()).Length == 0)
                    {
                        DataRow dr = ((DataView)ObjExcelCntrls.SqlLinkFields.SourceCollection).Table.NewRow();
                        dr["SqlFieldName"] = CardFieldName + "=>" + value.Row.ItemArray[0].ToString();
                        dr["DesignId"] = DesignId;
                        ((DataView)ObjExcelCntrls.SqlLinkFields.SourceCollection).Table.Rows.Add(dr);
                    }
                    else
                    {
                        foreach (DataRow dr in ((DataView)ObjExcelCntrls.SqlLinkFields.SourceCollection).Table.Select("DesignId=" + DesignId.ToString()))
                            dr["SqlFieldName"] = CardFieldName + "=>>" + value.Row.ItemArray[0].ToString();
                    }
                }
                OnPropertyChanged("CardSelectionSql");
            }
        }

        private DataRowView _cardSelectionACC;

        public DataRowView CardSelectionACC
        {
            get { return _cardSelectionACC; }
            set
            {
                Validation = true;
                // A null selection clears the stored value and notifies, with no row checks and no
                // link change.
                if (value == null)
                {
                    _cardSelectionACC = null;
                    OnPropertyChanged("CardSelectionACC");
                    return;
                }
                // Same checks as CardSelection, run over the first table of
                // ExcelControls.dsAccess; a failing row leaves the previous selection in place.
                for (int i = 0; i < ExcelControls.dsAccess.Tables[0].Rows.Count; i++)
                {
                    string valu = ExcelControls.dsAccess.Tables[0].Rows[i][value.Row.ItemArray[0].ToString()].ToString();
                    string msge = (Mandatory == "YES" && valu == "") ? "This field is mandatory.\nThe " + (i + 1).ToString() + " row value is seems with out any value" : "";
                    if (msge != "")
                        Validation = false;
                    if (msge == "" && DataType == "Int" && !Common_Functions.IsInteger(valu))
                    {
                        msge = "This field accepts only digits, " + valu + " Is not a digits value";
                        Validation = false;
                    }
                    if (msge != "")
                    {
                        MessageBox.Show(msge, "LORVOTO");
                        return;
                    }
                }
                _cardSelectionACC = value;
                if (PhotoVisibility != Visibility.Visible)
                {
                    if (((DataView)ObjExcelCntrls.AccessLinkFields.SourceCollection).Table.Select("DesignId=" + CardId.ToString()).Length == 0)
                    {
                        DataRow dr = ((DataView)ObjExcelCntrls.AccessLinkFields.SourceCollection).Table.NewRow();
                        dr["SqlFieldName"] = CardFieldName + "=>" + value.Row.ItemArray[0].ToString();
                        dr["DesignId"] = CardId;
                        ((DataView)ObjExcelCntrls.AccessLinkFields.SourceCollection).Table.Rows.Add(dr);
                    }
                    else
                    {
                        foreach (DataRow dr in ((DataView)ObjExcelCntrls.AccessLinkFields.SourceCollection).Table.Select("DesignId=" + CardId.ToString()))
                            dr["SqlFieldName"] = CardFieldName + "=>>" + value.Row.ItemArray[0].ToString();
                    }
                }
                OnPropertyChanged("CardSelectionACC");
            }
        }

        private DataRowView _dateformat;

        public DataRowView dateformat
        {
            get { return _dateformat; }
            set
            {
                _dateformat = value;
                OnPropertyChanged("dateformat");
            }
        }

        /// <summary>
        /// Set to 50 by ImageFolder when true and to 0 by every branch of Type's getter, so
        /// whichever of the two ran last decides the width.
        /// </summary>
        private int _ImgExtWith=0;
        public int ImgExtWith
        {
            get { return _ImgExtWith; }
            set
            {
                _ImgExtWith = value;
                OnPropertyChanged("ImgExtWith");
            }
        }

        private DataRowView _imgformat;

        public DataRowView imgformat
        {
            get { return _imgformat; }
            set
            {
                // A null value is ignored, so clearing the selection in the view keeps the last
                // chosen image type.
                if (value == null)
                    return;

                _imgformat = value;
                OnPropertyChanged("imgformat");
            }
        }

        /// <summary>
        /// Used only by CardSelectionSql as the link key; its setter raises no change notification.
        /// </summary>
        private int _DesignId;

        public int DesignId
        {
            get { return _DesignId; }
            set { _DesignId = value; }
        }

        public ICommand OpenFolderPath
        {
            get
            {
                // A new RelayCommand is built on each read; the parameter must be the TextBox to
                // fill, since the handler casts it.
                return new RelayCommand(param => onOpenFolderPath(param));
            }
        }
        private void onOpenFolderPath(object param)
        {
            System.Windows.Forms.FolderBrowserDialog fDlg = new System.Windows.Forms.FolderBrowserDialog();
            // The text changes only when the dialog returns OK, but focus returns to the TextBox
            // either way.
            if (fDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                ((TextBox)param).Text = fDlg.SelectedPath;
            ((TextBox)param).Focus();
        }
    }
}
