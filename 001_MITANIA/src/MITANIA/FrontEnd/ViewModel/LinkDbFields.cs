/*
 * Lets the user pick which column of a database table supplies a design field, and shows or hides
 * the image-folder controls for that choice. contype, TableName and ConStr determine where the
 * column list comes from. TypeId and ImageFolder determine which columns appear in the list. Every
 * column list assigned to DisplayTableFields goes through its setter, which replaces it with a
 * filtered copy and resets FieldSelectedItem to the first row. Toggling ImageFolder resizes the
 * folder controls and reloads the columns, so contype, TableName and ConStr must be set before it
 * is toggled. Reading Type also changes visibility and widths, and for "Excel" it sets
 * ImageFolder.
 */
using System;
using System.ComponentModel;
using System.Data;
using MITANIA.FrontEnd.Model;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Data.Common;

namespace MITANIA.FrontEnd.ViewModel
{
    public class LinkDbFields : ViewModelBase
    {
        #region Parameters
        /// <summary>
        /// Written only by the DisplayTableFields setter, which always stores its own filtered view
        /// rather than the caller's one whenever contype is "Sql", "Oracle" or "Access".
        /// </summary>
        private ICollectionView _displayTableFields;

        public decimal DesignId { get; set; }
        public decimal TypeId { get; set; }

        public string PropertyValue { get; set; }

        public string TableName { get; set; }

        public string ConStr { get; set; }

        /// <summary>
        /// Public field: reading or writing it directly skips the visibility updates that the Type
        /// getter applies.
        /// </summary>
        public string _type;

        /// <summary>
        /// Each read recomputes the layout from _type and contype. "PHOTO" and "SIGNATURE" are
        /// handled the same way, and the match is case-sensitive, so "photo" falls into the else
        /// branch. Example: with "PHOTO" and contype "Excel", PhotoVisibility becomes Hidden and
        /// FolderChkWidth 0. ImageFolder = true then sets FolderbtnWidth to 23, FoldertxtWidth to
        /// 100 and ImgExtWith to 50, and raises a DisplayTableFields change without reloading,
        /// because ChangeResetFields has no "Excel" branch.
        /// </summary>
        public string Type
        {
            get
            {
                if (_type == "PHOTO")
                {
                    PhotoVisibility = Visibility.Visible;
                    FolderChkWidth = 120;
                    if (contype == "Excel")
                    {
                        PhotoFolderVisibility = Visibility.Visible;
                        PhotoVisibility = Visibility.Hidden;
                        FolderChkWidth=0;
                        ImageFolder = true;
                    }
                }
                else if (_type == "SIGNATURE")
                {
                    PhotoVisibility = Visibility.Visible;
                    FolderChkWidth = 120;
                    if (contype == "Excel")
                    {
                        PhotoFolderVisibility = Visibility.Visible;
                        PhotoVisibility = Visibility.Hidden;
                        FolderChkWidth = 0;
                        ImageFolder = true;
                    }
                }
                else
                {
                    PhotoVisibility = Visibility.Hidden;
                    FolderChkWidth = 0;
                    ImgExtWith = 0;
                }
                return _type;
            }
            // The setter neither raises PropertyChanged nor updates the layout; the new value
            // takes effect only on the next read of Type.
            set { _type = value; }
        }

        private bool _ImageFolder;
        /// <summary>
        /// get or set ImageFolder
        /// </summary>
        public bool ImageFolder
        {
            get
            {
                return this._ImageFolder;
            }
            // true gives the folder button, text box and extension widths of 23, 100 and 50 and
            // makes them visible; false hides them and sets all three widths to 0. The new value
            // is stored before the reload, because the DisplayTableFields setter reads ImageFolder
            // to choose between image columns and non-image columns.
            set
            {
                this._ImageFolder = value;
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
                OnPropertyChanged("DisplayTableFields");
            }
        }

        /// <summary>
        /// Reloads the unfiltered column list for TableName and assigns it through
        /// DisplayTableFields, so it is filtered again using the current ImageFolder. For any
        /// contype other than the three handled here, nothing is reloaded. Exceptions from opening
        /// the connection propagate out of the ImageFolder setter.
        /// </summary>
        private void ChangeResetFields()
        {
            if (contype == "Sql")
                DisplayTableFields = new LiveLinkModel().GetDbFields(TableName, ConStr);
            else if (contype == "Oracle")
            {
                DisplayTableFields = new LiveLinkModel().GetOracleDbFields(TableName, ConStr);
            }
            else if (contype == "Access")
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory("System.Data.OleDb");
                DataTable dt = new DataTable();
                using (DbConnection connection = factory.CreateConnection())
                {
                    connection.ConnectionString = ConStr;
                    // OleDb column-schema restrictions are ordered as catalog, schema, table,
                    // column. Only the table slot is filled, and a null means no restriction.
                    string[] restrictions = { null, null, TableName, null };
                    connection.Open();
                    DataTable schema = connection.GetSchema("Columns", restrictions);
                    // The setter reads the type from the second column by position (row[1]), so
                    // the type must stay in that position even though this column is named
                    // TypeName.
                    dt.Columns.Add(new DataColumn("FieldName"));
                    dt.Columns.Add(new DataColumn("TypeName"));
                    foreach (DataRow row in schema.Rows)
                    {
                        DataRow dr = dt.NewRow();
                        dr["FieldName"] = row["COLUMN_NAME"].ToString();
                        dr["TypeName"] = row["DATA_TYPE"].ToString();
                        dt.Rows.Add(dr);
                        dt.AcceptChanges();
                    }
                    // Assigned through the property, not the field, so the Access column list goes
                    // through the same filter as the SQL and Oracle lists.
                    DisplayTableFields = CollectionViewSource.GetDefaultView(dt);

                }
            }
        }

        private DataRowView _imgformat;
        public DataRowView imgformat
        {
            get
            {
                return _imgformat;
            }
            set
            {
                _imgformat = value;
                OnPropertyChanged("imgformat");
            }
        }


        /// <summary>
        /// These widths are in device-independent units; 0 collapses the bound control. Only
        /// ImageFolder and the Type getter change them.
        /// </summary>
        int _ImgExtWith = 0;
        public int ImgExtWith
        {
            get
            {
                return _ImgExtWith;
            }
            set
            {
                _ImgExtWith = value;
                OnPropertyChanged("ImgExtWith");
            }
        }

        Visibility _PhotoVisibility = Visibility.Hidden;
        public Visibility PhotoVisibility
        {
            get
            {
                return _PhotoVisibility;
            }
            set
            {
                _PhotoVisibility = value;
                OnPropertyChanged("PhotoVisibility");
            }
        }

        Visibility _PhotoFolderVisibility = Visibility.Hidden;
        public Visibility PhotoFolderVisibility
        {
            get
            {
                return _PhotoFolderVisibility;
            }
            set
            {
                _PhotoFolderVisibility = value;
                OnPropertyChanged("PhotoFolderVisibility");
            }
        }

        int _FolderbtnWidth = 0;
        public int FolderbtnWidth
        {
            get
            {
                return _FolderbtnWidth;
            }
            set
            {
                _FolderbtnWidth = value;
                OnPropertyChanged("FolderbtnWidth");
            }
        }

        private int _FolderChkWidth;
        public int FolderChkWidth
        {
            get { return _FolderChkWidth; }
            set
            {
                _FolderChkWidth = value;
                OnPropertyChanged("FolderChkWidth");
            }
        }

        int _FoldertxtWidth = 0;
        public int FoldertxtWidth
        {
            get { return _FoldertxtWidth; }
            set
            {
                _FoldertxtWidth = value;
                OnPropertyChanged("FoldertxtWidth");
            }
        }

        public string FolderString
        {
            get { return _FolderString; }
            set
            {
                _FolderString = value;
                OnPropertyChanged("FolderString");
            }
        }
        string _FolderString = "";
        /// <summary>
        /// Compared case-sensitively with "Sql", "Oracle", "Access" and "Excel". Any other value
        /// skips the filtering in DisplayTableFields and the reload in ChangeResetFields.
        /// </summary>
        public string contype = "Sql";

        private DataTable _DtImageType = null;
        /// <summary>
        /// Built lazily on first read, with the five extensions in a fixed order. The setter raises
        /// no notification, and assigning null makes the next read rebuild the default list.
        /// </summary>
        public DataTable DtImageType
        {
            get
            {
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

        /// <summary>
        /// Writes to the table passed in as a parameter, which shadows the property of the same
        /// name, so filling the list does not re-enter the lazy getter.
        /// </summary>
        private void AddNewImgType(DataTable DtImageType, string ImageType)
        {
            DataRow newrow = DtImageType.NewRow();
            newrow["ImageType"] = ImageType;
            DtImageType.Rows.Add(newrow);
        }

        /// <summary>
        /// The incoming view must wrap a DataView, because its SourceCollection is cast to one.
        /// Each row's FieldName and second column are copied into a new table. If TypeId is 3 or 9,
        /// the filter keeps only image-type columns when ImageFolder is false and only the
        /// remaining columns when it is true. Any other TypeId always drops image-type columns.
        /// Example for "Sql": given a column Pic typed "34" and a column Id of another type, TypeId
        /// 3 keeps only Pic without a folder and only Id with one, while TypeId 1 keeps only Id.
        /// Any other contype stores the view unchanged.
        /// </summary>
        public ICollectionView DisplayTableFields
        {
            get
            {
                return _displayTableFields;
            }
            set
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("FieldName");
                dt.Columns.Add("Type");
                if (contype == "Sql")
                {
                    if (TypeId == 3 || TypeId == 9)
                    //chk photo/signtaure and photo/signtaure with folder
                    {
                        foreach (DataRow row in ((System.Data.DataView)value.SourceCollection).Table.Rows)
                        {
                            // For "Sql", the type values are compared as exact strings with "34";
                            // no case folding applies to them.
                            if (ImageFolder == false)
                            {
                                if (row[1].ToString() == "34")
                                //chk photo/signtaure - image
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["FieldName"] = row["FieldName"].ToString();
                                    dr[1] = row[1].ToString();
                                    dt.Rows.Add(dr);
                                }
                            }
                            else
                            {
                                if (row[1].ToString() != "34")
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["FieldName"] = row["FieldName"].ToString();
                                    dr[1] = row[1].ToString();
                                    dt.Rows.Add(dr);
                                }
                            }


                        }
                        _displayTableFields = CollectionViewSource.GetDefaultView(dt);
                    }
                    else
                    {
                        foreach (DataRow row in ((System.Data.DataView)value.SourceCollection).Table.Rows)
                        {
                            if (row[1].ToString() != "34")
                            {
                                DataRow dr = dt.NewRow();
                                dr["FieldName"] = row["FieldName"].ToString();
                                dr[1] = row[1].ToString();
                                dt.Rows.Add(dr);
                            }
                        }
                        _displayTableFields = CollectionViewSource.GetDefaultView(dt);
                    }
                }
                else if (contype == "Oracle")
                {
                    if (TypeId == 3 || TypeId == 9)
                    {
                        foreach (DataRow row in ((System.Data.DataView)value.SourceCollection).Table.Rows)
                        {
                            if (ImageFolder == false)
                            {
                                // Oracle type names are upper-cased before comparison. The include
                                // test here and the two exclude tests below list the same six
                                // names, so with and without a folder the two results are exact
                                // complements.
                                if (row[1].ToString().ToUpper() == "BLOB" || row[1].ToString().ToUpper() == "BFILE" || row[1].ToString().ToUpper() == "CLOB" || row[1].ToString().ToUpper() == "NCLOB" || row[1].ToString().ToUpper() == "BINARY_FLOAT" || row[1].ToString().ToUpper() == "BINARY DOUBLE")
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["FieldName"] = row["FieldName"].ToString();
                                    dr[1] = row[1].ToString();
                                    dt.Rows.Add(dr);
                                }
                            }
                            else
                            {
                                if (row[1].ToString().ToUpper() != "BLOB" && row[1].ToString().ToUpper() != "BFILE" && row[1].ToString().ToUpper() != "CLOB" && row[1].ToString().ToUpper() != "BINARY_FLOAT" && row[1].ToString().ToUpper() != "BINARY DOUBLE" && row[1].ToString().ToUpper() != "NCLOB")
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["FieldName"] = row["FieldName"].ToString();
                                    dr[1] = row[1].ToString();
                                    dt.Rows.Add(dr);
                                }
                            }

                        }
                        _displayTableFields = CollectionViewSource.GetDefaultView(dt);
                    }
                    else
                    {
                        foreach (DataRow row in ((System.Data.DataView)value.SourceCollection).Table.Rows)
                        {
                            if (row[1].ToString().ToUpper() != "CLOB" && row[1].ToString().ToUpper() != "BLOB" && row[1].ToString().ToUpper() != "BFILE" && row[1].ToString().ToUpper() != "BINARY_FLOAT" && row[1].ToString().ToUpper() != "BINARY DOUBLE" && row[1].ToString().ToUpper() != "NCLOB")
                            {
                                DataRow dr = dt.NewRow();
                                dr["FieldName"] = row["FieldName"].ToString();
                                dr[1] = row[1].ToString();
                                dt.Rows.Add(dr);
                            }
                        }
                        _displayTableFields = CollectionViewSource.GetDefaultView(dt);
                    }
                }
                else if (contype == "Access")
                {
                    if (TypeId == 3 || TypeId == 9)
                    {
                        foreach (DataRow row in ((System.Data.DataView)value.SourceCollection).Table.Rows)
                        {
                            if (ImageFolder == false)
                            {
                                // For "Access", the schema's DATA_TYPE is compared as text with
                                // "128", both for inclusion here and for exclusion in the other
                                // branches.
                                if (row[1].ToString() == "128")
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["FieldName"] = row["FieldName"].ToString();
                                    dr[1] = row[1].ToString();
                                    dt.Rows.Add(dr);
                                }
                            }
                            else
                            {
                                if (row[1].ToString() != "128")
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["FieldName"] = row["FieldName"].ToString();
                                    dr[1] = row[1].ToString();
                                    dt.Rows.Add(dr);
                                }
                            }

                        }
                        _displayTableFields = CollectionViewSource.GetDefaultView(dt);
                    }
                    else
                    {
                        foreach (DataRow row in ((System.Data.DataView)value.SourceCollection).Table.Rows)
                        {
                            if (row[1].ToString() != "128")
                            {
                                DataRow dr = dt.NewRow();
                                dr["FieldName"] = row["FieldName"].ToString();
                                dr[1] = row[1].ToString();
                                dt.Rows.Add(dr);
                            }
                        }
                        _displayTableFields = CollectionViewSource.GetDefaultView(dt);
                    }
                }
                else
                    _displayTableFields = value;
                // A new default view starts positioned on its first row, so the selection resets
                // to that row each time, or to null when the filtered list is empty.
                FieldSelectedItem = (DataRowView)_displayTableFields.CurrentItem;
                OnPropertyChanged("DisplayTableFields");
            }
        }

        private DataRowView _fieldSelectedItem;
        public DataRowView FieldSelectedItem
        {
            get
            {
                return _fieldSelectedItem;
            }
            set
            {
                _fieldSelectedItem = value;
                OnPropertyChanged("FieldSelectedItem");
            }
        }

        public ICommand OpenFolderPath
        {
            get
            {

                return new RelayCommand(param => onOpenFolderPath(param));
            }
        }

        /// <summary>
        /// The parameter must be a TextBox. Its text changes only when the dialog returns OK, but
        /// it gets focus back either way.
        /// </summary>
        private void onOpenFolderPath(object param)
        {
            System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog();
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                ((TextBox)param).Text = fd.SelectedPath;
            ((TextBox)param).Focus();
        }

        #endregion
    }
}
