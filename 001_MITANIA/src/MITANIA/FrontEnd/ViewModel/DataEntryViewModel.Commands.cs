/*
 * Loads one stored card record into a grid of generated input controls, builds the quick-search
 * filter, and exposes the data-entry commands. LoadControls reads each design row from
 * SelectCardRecords and finds the matching control by the name "Ctr_" plus its DesignId. It then
 * fills the control from the reader column "Field_" plus the same id; images come from byte
 * arrays, from file paths, or from a saved crop. The methods share view-model state: RecordId,
 * CardId, searchCriteria, lstSearch, moverecord and dispatcherTimer. Selecting a card, deleting
 * records and finishing an Excel import all set this state and then start dispatcherTimer. The
 * quick-search form turns its inputs into searchCriteria before the modal is closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Input;

using AC.AvalonControlsLibrary.Controls;

using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.Model.Admin;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.Card.FrontEnd;
using MITANIA.Card.FrontEnd.Admin;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Copies the reader's current row into the controls of the grid passed as param. Types is
        /// passed on to SelectCardRecords, and the value "ShowAll" redirects the work to
        /// grdDataEntry. Each optional column read sits in its own empty catch, so a missing column
        /// skips only that field. Any failure outside those blocks is swallowed by the outer catch
        /// and leaves the remaining controls as they were.
        /// </summary>
        private void LoadControls(IDataReader rd, object param, string Types = "all")
        {
            try
            {
                // param must be a Grid; any other object makes this cast throw, and the outer
                // catch then skips the whole load.
                Grid gr = (Grid)param;
                // In live-link mode the record key is taken from the UFLDEXCELREFNEW_U column and
                // RecordIDSt is set to "L". If that column is absent, the reader indexer throws
                // and RecordId keeps its previous value.
                if (UseLiveLink)
                {
                    try
                    {
                        RecordId = rd["UFLDEXCELREFNEW_U"].ToString();
                        RecordIDSt = "L";
                    }
                    catch { }
                }
                // Only the exact string "ShowAll" swaps the target; the default "all" keeps the
                // grid that was passed in.
                if (Types.Equals("ShowAll"))
                    gr = grdDataEntry;

                // Writes a status such as "Record:3 Of 10" from RecordCount and
                // DEntry.totalrecords when the grid holds a txtRecordStatus label.
                if ((System.Windows.Controls.Label)LogicalTreeHelper.FindLogicalNode(gr, "txtRecordStatus") != null)
                    ((System.Windows.Controls.Label)LogicalTreeHelper.FindLogicalNode(gr, "txtRecordStatus")).Content = "Record:" + RecordCount + " Of " + DEntry.totalrecords.ToString();

                // An empty table turns the form into a blank new record. It passes the original
                // param, not the possibly swapped grid, because onNewRecord does its own lookup.
                if (DEntry.totalrecords == 0)
                {
                    onNewRecord(param);
                    return;
                }
                if ((System.Windows.Controls.Label)LogicalTreeHelper.FindLogicalNode(gr, "txtRecordStatus") != null)
                {
                    // The label was just given text starting with "Record:", so when both label
                    // and button exist the save button reads "Update" here. A missing btnSave
                    // makes this cast return null and the outer catch ends the load.
                    if (((System.Windows.Controls.Label)LogicalTreeHelper.FindLogicalNode(gr, "txtRecordStatus")).Content.ToString().Contains("Record:"))
                        ((System.Windows.Controls.Button)LogicalTreeHelper.FindLogicalNode(gr, "btnSave")).Content = "Update";
                    else
                        ((System.Windows.Controls.Button)LogicalTreeHelper.FindLogicalNode(gr, "btnSave")).Content = "Save";
                }
                // totalrecords of zero already returned above, so only a negative total or a
                // negative RecordCount clears the controls here.
                if (DEntry.totalrecords <= 0 || RecordCount < 0)
                {
                    ClearControls();
                    return;
                }

                try
                {
                    // IDataReader indexers throw for unknown columns rather than returning null,
                    // so the catch handles a reader without Printed. A value of "2" shows the
                    // printed marker. A value of "0", an empty string or text that fails TryParse
                    // leaves iPrinted at 0 and hides it.
                    if (rd["Printed"] != null)
                    {
                        int iPrinted = 0;
                        int.TryParse(rd["Printed"].ToString(), out iPrinted);
                        Printed = iPrinted <= 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
                    }
                }
                catch { }
                try
                {
                    // Runs after the live-link read, so a RecId column overrides the
                    // UFLDEXCELREFNEW_U key when both exist. A DBNull value yields an empty
                    // RecordId.
                    if (rd["RecId"] != null)
                        RecordId = rd["RecId"].ToString();
                }
                catch { }

                // Each row of the first table describes one designed field: TypeName selects the
                // control kind, AllowInput gates editing, and DesignId links control name and
                // reader column.
                using (DataSet ds = SelectCardRecords(Types))
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        switch (dr["TypeName"].ToString())
                        {
                            case "TEXT":
                            case "STATIC TEXT":
                            case "AUTO NUMBER":
                            case "BARCODE":
                                // Text-like fields are filled only when AllowInput is "1";
                                // otherwise the control keeps whatever it showed before.
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    // The text is cleared before the lookup, so if the Field_
                                    // column is missing the box ends up empty rather than showing
                                    // the previous record's value.
                                    try
                                    {
                                        ((TextBox)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Text = "";
                                        try
                                        { 
                                            // The TextBox's Tag holds its design element. That
                                            // element becomes ActiveControl.CurrentControl, and
                                            // its CtrPCollection is rebuilt from
                                            // GetControlProperty using the element's ControlType
                                            // and the DesignId. A failure here is swallowed so the
                                            // text is still filled below.
                                            ActiveControl.CurrentControl = (FrameworkElement)((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Tag; ((System.Windows.DependencyObject)((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Tag).SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(((System.Windows.DependencyObject)((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Tag).GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                        }
                                        catch { }
                                        ((TextBox)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Text = rd["Field_" + dr["DesignId"].ToString()].ToString();
                                    }
                                    catch { }
                                }
                                else
                                    break;
                                break;
                            case "DATE":
                                // DateTime.Parse throws on an empty, DBNull-derived or non-date
                                // string. The catch then leaves the picker on its previous date,
                                // since it is not cleared first.
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    try
                                    {
                                        ((DateTimePicker)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DateTimeSelected = DateTime.Parse(rd["Field_" + dr["DesignId"].ToString()].ToString());
                                    }
                                    catch { }
                                }
                                else
                                    break;
                                break;
                            case "LIST":
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    // The stored string itself is handed to the Selector as
                                    // SelectedItem, so the list's items have to be strings equal
                                    // to the saved value for it to show as selected.
                                    try
                                    {
                                        ((System.Windows.Controls.Primitives.Selector)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).SelectedItem = rd["Field_" + dr["DesignId"].ToString()].ToString();
                                    }
                                    catch { }
                                }
                                else
                                    break;
                                break;
                            case "PHOTO":
                            // Photo and signature fields are loaded regardless of AllowInput.
                            case "SIGNATURE":
                                #region PHOTO/SIGNATURE
                                try
                                {
                                    bool isStoredAsPath = false;
                                    // Anything other than a byte array is treated as a file path.
                                    // For example, a DBNull value has type System.DBNull, so it
                                    // follows the path branch with an empty path and gets a
                                    // placeholder.
                                    if (rd["Field_" + dr["DesignId"].ToString()].GetType().ToString() != "System.Byte[]")
                                    {
                                        isStoredAsPath = true;
                                    }
                                    if (isStoredAsPath)
                                    {
                                        string strpath = "";
                                        try
                                        {
                                            // The path is read from the Field_Bg_ column first.
                                            // The Field_ column is used only when Field_Bg_ does
                                            // not exist in the reader.
                                            strpath = rd["Field_Bg_" + dr["DesignId"].ToString()].ToString();
                                        }
                                        catch
                                        {
                                            try
                                            {
                                                strpath = rd["Field_" + dr["DesignId"].ToString()].ToString();
                                            }
                                            catch { }
                                        }
                                        // File.Exists returns false for empty or invalid paths,
                                        // which sends those fields to the placeholder branches
                                        // below.
                                        if (System.IO.File.Exists(strpath))
                                        {
                                            // With a live-link row, the whole picture is shown
                                            // uncropped. The break after it ends the case, so the
                                            // saved crop lookup below is skipped.
                                            if (LiveLinkRow != null)
                                            {
                                                // This table only serves as a holder for the copy
                                                // rectangle. Column lookups in a DataTable ignore
                                                // case, so the "TopPoint" writes below land in the
                                                // "Toppoint" column.
                                                using (DataTable cropimage = new DataTable())
                                                {
                                                    cropimage.Columns.Add("ImgWidth");
                                                    cropimage.Columns.Add("ImgHeight");
                                                    cropimage.Columns.Add("DesignID");
                                                    cropimage.Columns.Add("FileName");
                                                    cropimage.Columns.Add("ID");
                                                    cropimage.Columns.Add("CardID");
                                                    cropimage.Columns.Add("RecId");
                                                    cropimage.Columns.Add("ImageType");
                                                    cropimage.Columns.Add("Transparency");
                                                    cropimage.Columns.Add("ChromaKey");
                                                    cropimage.Columns.Add("Sharpness");
                                                    cropimage.Columns.Add("Saturation");
                                                    cropimage.Columns.Add("Contrast");
                                                    cropimage.Columns.Add("Brightness");
                                                    cropimage.Columns.Add("LeftPoint");
                                                    cropimage.Columns.Add("Toppoint");
                                                    cropimage.Columns.Add("Height");
                                                    cropimage.Columns.Add("Width");
                                                    cropimage.Columns.Add("CropTop");
                                                    cropimage.Columns.Add("CropLeft");

                                                    DataRow dr1 = cropimage.NewRow();

                                                    using (Bitmap sourceBitmap = new Bitmap(strpath))
                                                    {
                                                        dr1["ImgWidth"] = sourceBitmap.Width;
                                                        dr1["ImgHeight"] = sourceBitmap.Height;
                                                        dr1["TopPoint"] = 0;
                                                        dr1["LeftPoint"] = 0;
                                                        // Source and destination are both the full image
                                                        // size at offset 0,0. An 800x600 file becomes an
                                                        // 800x600 copy with the same pixels.
                                                        using (System.Drawing.Bitmap bmp = new Bitmap(int.Parse(dr1["ImgWidth"].ToString()), int.Parse(dr1["ImgHeight"].ToString())))
                                                        {
                                                            System.Drawing.Rectangle destinationRectangle = new System.Drawing.Rectangle(0, 0, int.Parse(dr1["ImgWidth"].ToString()), int.Parse(dr1["ImgHeight"].ToString()));
                                                            System.Drawing.Rectangle sourceRectangle = new System.Drawing.Rectangle(int.Parse(dr1["LeftPoint"].ToString()), int.Parse(dr1["TopPoint"].ToString()), int.Parse(dr1["ImgWidth"].ToString()), int.Parse(dr1["ImgHeight"].ToString()));
                                                            using (var grp = System.Drawing.Graphics.FromImage(bmp))
                                                            {
                                                                grp.DrawImage(sourceBitmap, destinationRectangle, sourceRectangle, System.Drawing.GraphicsUnit.Pixel);
                                                            }

                                                            // The copy is re-encoded as PNG in memory, and WPF
                                                            // decodes it from there. OnLoad reads the stream
                                                            // fully during EndInit, and Freeze makes the image
                                                            // immutable so it can be shared.
                                                            MemoryStream ms1 = new MemoryStream();
                                                            bmp.Save(ms1, System.Drawing.Imaging.ImageFormat.Png);
                                                            BitmapImage img = new BitmapImage();
                                                            img.BeginInit();
                                                            img.CacheOption = BitmapCacheOption.OnLoad;
                                                            img.StreamSource = ms1;
                                                            img.EndInit();
                                                            img.Freeze();

                                                            // The image effect is applied to the control before
                                                            // its Source and DataContext are replaced with the
                                                            // new bitmap.
                                                            ApplyImageEffect((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString()));
                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source = img;
                                                            ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DataContext = img;
                                                            // This break leaves the switch case, not just the
                                                            // using blocks, so nothing after it runs for this
                                                            // field.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            // Looks up the saved crop for this card, record and
                                            // design field. int.Parse throws when RecordId is not
                                            // numeric, and the catch then leaves this image
                                            // control unchanged.
                                            DataRow row = MITANIA.FrontEnd.Model.ImageProcess.SelectCroppedImage((int)CardID, int.Parse(RecordId), int.Parse(dr["DesignId"].ToString()));
                                            if (row != null)
                                            {
                                                using (Bitmap sourceBitmap = new Bitmap(strpath))
                                                {
                                                    // A stored width or height of "0" means the full
                                                    // source dimension. For example, 0 by 0 on a 640x480
                                                    // file copies the whole 640x480 image.
                                                    if (row["ImgWidth"].ToString().Equals("0"))
                                                        row["ImgWidth"] = sourceBitmap.Width;
                                                    if (row["ImgHeight"].ToString().Equals("0"))
                                                        row["ImgHeight"] = sourceBitmap.Height;
                                                    using (Bitmap bmp = new Bitmap(int.Parse(row["ImgWidth"].ToString()), int.Parse(row["ImgHeight"].ToString())))
                                                    {
                                                        System.Drawing.Rectangle destinationRectangle = new System.Drawing.Rectangle(0, 0, int.Parse(row["ImgWidth"].ToString()), int.Parse(row["ImgHeight"].ToString()));
                                                        // The crop copies the rectangle starting at
                                                        // LeftPoint, TopPoint with the stored size into a
                                                        // bitmap of that size. For example, Left 50, Top 40,
                                                        // 200x300 copies source pixels x 50 to 249 and y 40
                                                        // to 339 without scaling.
                                                        System.Drawing.Rectangle sourceRectangle = new System.Drawing.Rectangle(int.Parse(row["LeftPoint"].ToString()), int.Parse(row["TopPoint"].ToString()), int.Parse(row["ImgWidth"].ToString()), int.Parse(row["ImgHeight"].ToString()));
                                                        using (var gr1 = System.Drawing.Graphics.FromImage(bmp))
                                                        {
                                                            gr1.DrawImage(sourceBitmap, destinationRectangle, sourceRectangle, System.Drawing.GraphicsUnit.Pixel);
                                                        }

                                                        // OnLoad caching makes EndInit read the whole
                                                        // stream, so disposing the MemoryStream at the end
                                                        // of this block does not empty the image.
                                                        using (MemoryStream ms = new MemoryStream())
                                                        {
                                                            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                                            BitmapImage img = new BitmapImage();
                                                            img.BeginInit();
                                                            img.CacheOption = BitmapCacheOption.OnLoad;
                                                            img.StreamSource = ms;
                                                            img.EndInit();
                                                            img.Freeze();

                                                            // Brightness, contrast, transparency, chroma key,
                                                            // saturation and sharpness are copied from the saved
                                                            // crop into the view-model fields before
                                                            // ApplyImageEffect runs. A non-numeric stored value
                                                            // throws here and leaves the image unchanged.
                                                            bVal = double.Parse(row["Brightness"].ToString());
                                                            cVal = double.Parse(row["Contrast"].ToString());
                                                            Transp_Val = double.Parse(row["Transparency"].ToString());
                                                            ChromaVal = double.Parse(row["ChromaKey"].ToString());
                                                            SVal = double.Parse(row["Saturation"].ToString());
                                                            SharpVal = double.Parse(row["Sharpness"].ToString());

                                                            ApplyImageEffect((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString()));
                                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source = img;
                                                            ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DataContext = img;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With a file but no saved crop, the field shows the
                                                // built-in placeholder for its type instead of the
                                                // file.
                                                if (dr["TypeName"].ToString() == "PHOTO")
                                                {
                                                    ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source = new ImageBrush(CreateSourceAndRelease(MITANIA.FrontEnd.Resource1.photo.GetHbitmap())).ImageSource;
                                                    ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                }
                                                else
                                                {
                                                    ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source = new ImageBrush(CreateSourceAndRelease(MITANIA.FrontEnd.Resource1.signature.GetHbitmap())).ImageSource;
                                                    ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source;
                                                }
                                            }
                                        }
                                        else if (dr["TypeName"].ToString() == "PHOTO")
                                        {
                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source = new ImageBrush(CreateSourceAndRelease(MITANIA.FrontEnd.Resource1.photo.GetHbitmap())).ImageSource;
                                            ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source;
                                        }
                                        else
                                        {
                                            ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source = new ImageBrush(CreateSourceAndRelease(MITANIA.FrontEnd.Resource1.signature.GetHbitmap())).ImageSource;
                                            ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source;
                                        }
                                        // Ends the path-based case, so the byte-array code below
                                        // runs only when the column holds a byte[].
                                        break;
                                    }
                                    // Stored bytes are decoded by GetBitmapImage. DataContext is
                                    // pointed at the same ImageSource as Source, as in every other
                                    // branch.
                                    ApplyImageEffect((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString()));
                                    ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source = GetBitmapImage((byte[])rd["Field_" + dr["DesignId"].ToString()]);
                                    ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).DataContext = ((System.Windows.Controls.Image)LogicalTreeHelper.FindLogicalNode(gr, "Ctr_" + dr["DesignId"].ToString())).Source;
                                }
                                catch { }
                                break;
                                #endregion
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public DataTable GetTableColumns(long CardId)
        {
            return ConnectionHelper.ExecuteDataTable("PRAGMA table_info(Card_" + CardId.ToString() + ")");
        }
        #region QuickSearch
        /// <summary>
        /// Each read builds a new RelayCommand; the command keeps no state of its own.
        /// </summary>
        public ICommand QuickSearchCancel
        {
            get { return new RelayCommand(param => onSearchcancel()); }
        }
        /// <summary>
        /// Closes the quick-search modal with false as its result, leaving searchCriteria
        /// untouched.
        /// </summary>
        public void onSearchcancel()
        {
            try
            {
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(false);
            }
            catch { }
        }

        /// <summary>
        /// Builds the filter from the QuickSearch form passed as param, restores CardId from
        /// dataentrycardId, and closes the modal with true. Any exception is swallowed and the
        /// modal stays open.
        /// </summary>
        public void onQuickSearchRecords(object param)
        {
            try
            {
                // Must run before GoBackward, while the form's controls still hold the user's
                // input.
                searchCriteria = GetSearchCriteria(param);
                CardId = dataentrycardId;
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
                CardDesignViewModel.saveFlag = 0;
                // The list filled by GetSearchCriteria is discarded again, so only the
                // searchCriteria string carries the filter onward.
                lstSearch = new List<searchcriteria>();
            }
            catch { }
        }

        /// <summary>
        /// Returns a SQL condition fragment without WHERE. Single quotes in the search text are
        /// doubled so they stay inside the string literal. When ActiveConnection is "Oracle", both
        /// the field and the value are wrapped in LOWER to match regardless of case.
        /// </summary>
        private string GetSearchCriteria(object param)
        {
            string strSearch = "";
            MITANIA.Card.FrontEnd.QuickSearch searchForm = (MITANIA.Card.FrontEnd.QuickSearch)param;
            // lstSearch is rebuilt on every call, holding at most one criterion for the selected
            // field.
            lstSearch = new List<searchcriteria>();
            // With no field selected, only the printed-status filter below can contribute to the
            // result.
            if (searchForm.comboBox1.SelectedIndex != -1)
            {
                string operatorText = GetOperatorText(searchForm.comboBox2.Text);
                lstSearch.Add(new searchcriteria()
                {
                    ConditionString = searchForm.txtSearch.Text,
                    DbFld = "Field_" + searchForm.comboBox1.SelectedValue.ToString(),
                    DesignId = searchForm.comboBox1.SelectedValue.ToString(),
                    OperatorString = operatorText,
                    Search = searchForm.comboBox2.Text
                });
                // "Equal to" and any unrecognised choice map to LIKE. The comboBox2 text then
                // decides where the % wildcards go.
                if (operatorText.Contains("LIKE"))
                {
                    // End With puts % before the text. For example, field 5 and "smith" give "
                    // Field_5 LIKE  '%smith' " outside Oracle.
                    if (searchForm.comboBox2.Text == "End With")
                    {
                        if (ConnectionHelper.ActiveConnection == "Oracle")
                            strSearch += "LOWER(Field_" + searchForm.comboBox1.SelectedValue.ToString() + ") " + operatorText + " LOWER('%" + searchForm.txtSearch.Text.Replace("'", "''") + "') ";
                        else
                            strSearch += " Field_" + searchForm.comboBox1.SelectedValue.ToString() + operatorText + " '%" + searchForm.txtSearch.Text.Replace("'", "''") + "' ";
                    }
                    else if (searchForm.comboBox2.Text == "Starts With")
                    {
                        // Starts With puts % after the text. For example, "O'Neil" becomes
                        // 'O''Neil%'.
                        if (ConnectionHelper.ActiveConnection == "Oracle")
                            strSearch += " LOWER(Field_" + searchForm.comboBox1.SelectedValue.ToString() + ") " + operatorText + " LOWER('" + searchForm.txtSearch.Text.Replace("'", "''") + "%') ";
                        else
                            strSearch += " Field_" + searchForm.comboBox1.SelectedValue.ToString() + operatorText + " '" + searchForm.txtSearch.Text.Replace("'", "''") + "%' ";
                    }
                    else if (searchForm.comboBox2.Text == "Contains")
                    {
                        // Contains wraps the text in % on both sides.
                        if (ConnectionHelper.ActiveConnection == "Oracle")
                            strSearch += " LOWER(Field_" + searchForm.comboBox1.SelectedValue.ToString() + ") " + operatorText + " LOWER('%" + searchForm.txtSearch.Text.Replace("'", "''") + "%') ";
                        else
                            strSearch += " Field_" + searchForm.comboBox1.SelectedValue.ToString() + operatorText + " '%" + searchForm.txtSearch.Text.Replace("'", "''") + "%' ";
                    }
                    else
                    {
                        // "Equal to" reaches this branch: LIKE with no wildcard, so it matches the
                        // whole value, apart from any % or _ the user typed.
                        if (ConnectionHelper.ActiveConnection == "Oracle")
                            strSearch += " LOWER(Field_" + searchForm.comboBox1.SelectedValue.ToString() + ") " + operatorText + " LOWER('" + searchForm.txtSearch.Text.Replace("'", "''") + "') ";
                        else
                            strSearch += " Field_" + searchForm.comboBox1.SelectedValue.ToString() + operatorText + " '" + searchForm.txtSearch.Text.Replace("'", "''") + "' ";
                    }
                }
                else
                {
                    // For >= and <=, which GetOperatorText returns without spaces, this gives
                    // "Field_5>='100'" outside Oracle. Values are compared as quoted strings.
                    if (ConnectionHelper.ActiveConnection == "Oracle")
                        strSearch += " LOWER(Field_" + searchForm.comboBox1.SelectedValue.ToString() + ") " + operatorText + " LOWER('" + searchForm.txtSearch.Text.Replace("'", "''") + "')";
                    else
                        strSearch += " Field_" + searchForm.comboBox1.SelectedValue.ToString() + operatorText + "'" + searchForm.txtSearch.Text.Replace("'", "''") + "'";
                }

            }
            // " And " joins the field condition to the printed filter unless radioButton1 is
            // checked.
            if (!strSearch.Equals("") && !(bool)searchForm.radioButton1.IsChecked)
                strSearch += " And ";
            // radioButton2 keeps printed records (Printed!=0) and radioButton3 keeps unprinted
            // ones (Printed=0). With neither checked, no printed filter is appended.
            if ((bool)searchForm.radioButton2.IsChecked)
                strSearch += " Printed!=0";
            else if ((bool)searchForm.radioButton3.IsChecked)
                strSearch += " Printed=0";
            return strSearch;

        }

        /// <summary>
        /// Maps the comparison captions to SQL operators; the LIKE results carry surrounding spaces
        /// and the &gt;= and &lt;= results do not.
        /// </summary>
        private string GetOperatorText(string Text)
        {
            try
            {
                // "Equal to" deliberately shares LIKE with the default branch, so equality is done
                // by pattern match.
                if (Text == "Equal to")
                {
                    return " LIKE ";
                }
                else if (Text == "Greater than or equal to")
                {
                    return ">=";
                }
                else if (Text == "Less than or equal to")
                {
                    return "<=";
                }
                else
                {
                    return " LIKE ";
                }
            }
            catch (Exception)
            {
            }
            // Reached only if the comparisons above throw; callers then get an empty operator.
            return "";
        }
        #endregion
        #region ImportFrommExcel
        public ICommand ImportFromExcel
        {
            get { return new RelayCommand(param => onImportFromExcel(param)); }
        }

        /// <summary>
        /// Opens the Excel import control with a fresh ExcelControls as its DataContext, kept in
        /// ec, and shows the button2Acc button.
        /// </summary>
        private void onImportFromExcel(object param)
        {
            ImportFromExcel usercontrol = new ImportFromExcel();
            ec = new ExcelControls();
            usercontrol.DataContext = ec;
            usercontrol.button2Acc.Visibility = Visibility.Visible;
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.NavigateTo(usercontrol, new BackNavigationEventHandler((returnValue) =>
            {
                // Only a true result from the import modal resets moverecord to 0 and restarts
                // dispatcherTimer.
                if (returnValue)
                {
                    moverecord = 0;
                    dispatcherTimer.Start();
                }
            }));
        }
        #endregion

        #region ExportProject
        public ICommand ExportProject
        {
            get { return new RelayCommand(param => onExportProject(param)); }
        }

        /// <summary>
        /// Only shows a fixed notice; no export is performed.
        /// </summary>
        private void onExportProject(object param)
        {
            MessageBox.Show("This function is not available in this version. Please upgrade to LORVOTO Professional");
        }

        #endregion

        #region LoadCards

        public ICommand CloseCommand
        {
            get { return new RelayCommand(param => onCloseCommad(param)); }
        }

        /// <summary>
        /// Closes the current modal with a true result.
        /// </summary>
        private void onCloseCommad(object param)
        {
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
        }

        public ICommand ShowControl
        {
            get { return new RelayCommand(param => onShowControl(param)); }
        }

        /// <summary>
        /// Switches data entry to the card selected in the list. The view row's first column is the
        /// card id and the second its caption.
        /// </summary>
        private void onShowControl(object param)
        {
            // Clears any quick-search filter so the newly chosen card starts unfiltered.
            searchCriteria = "";
            if (SelectedView != null)
            {
                // Choosing the card that is already open does nothing, which avoids rebuilding its
                // controls.
                if (SelectedView == CurSelectedView)
                {
                    return;
                }
                CurSelectedView = SelectedView;
                DataRow d = SelectedView.Row;
                CardId = Convert.ToInt64(d[0]);
                Grid gr = (Grid)param;
                // Clears the form and record state for the card id just assigned before
                // AddControls builds its controls in the grid.
                onNewRecord(param);
                AddControls(gr, CardId);
                ShowSaveGrid = "Visible";
                CardCaption = d[1].ToString();
                ShowHideControls();
                // The live-link option is offered only when CheckLiveLink returns something, and
                // it starts switched off for every newly opened card.
                canEnableUseLiveLink = CheckLiveLink() != null;
                UseLiveLink = false;
                DataEntryForm.grdDataEntryAcc.Visibility = Visibility.Visible;
                DataEntryModel.InsertDefaultCardTemplate(CardId.ToString());
                // The timer is started last, after the card id, controls and visibility are in
                // place.
                dispatcherTimer.Start();
            }
            else
            {
                MessageBox.Show("Select a Card from List...", Resource1.SoftwareName);
            }
        }

        /// <summary>
        /// Variant for the print path. It switches the card but refreshes the properties of the
        /// existing canvas elements through ResetControls instead of clearing the record and
        /// rebuilding controls. It leaves searchCriteria, UseLiveLink and the timer untouched.
        /// </summary>
        private void onShowControl(object param, bool print)
        {
            if (SelectedView != null)
            {
                if (SelectedView == CurSelectedView)
                {
                    return;
                }
                CurSelectedView = SelectedView;
                CardId = Convert.ToInt64(SelectedView.Row[0]);
                ResetControls();
                ShowSaveGrid = "Visible";
                CardCaption = SelectedView.Row[1].ToString();
                ShowHideControls();
                canEnableUseLiveLink = CheckLiveLink() != null;
                DataEntryForm.grdDataEntryAcc.Visibility = Visibility.Visible;
            }
            else
            {
                MessageBox.Show("Select a Card from List...", Resource1.SoftwareName);
            }
        }

        /// <summary>
        /// Rebuilds the property collection of every designed element on the front and back
        /// canvases.
        /// </summary>
        private void ResetControls()
        {
            // Union compares DependencyObjects by reference, so an element found on both canvases
            // is processed once.
            foreach (var obj in FrontCanvas.Children.Cast<UIElement>().Union(BackCanvas.Children.Cast<UIElement>()))
            {
                // GetType is compared exactly, so only these four control types are refreshed and
                // subclasses are skipped.
                if (obj.GetType() == typeof(Controls.DesignControl))
                {
                    ActiveControl.CurrentControl = (FrameworkElement)obj;
                    // The control id is the last underscore-separated part of the element name.
                    // For example, "Ctr_42" yields 42. A name whose last part is not numeric makes
                    // Convert.ToInt64 throw and stops the loop.
                    obj.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(obj.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(((FrameworkElement)obj).Name.Split(new char[] { '_' })[((FrameworkElement)obj).Name.Split(new char[] { '_' }).Length - 1])));
                }
                else if (obj.GetType() == typeof(RectangleControl))
                {
                    ActiveControl.CurrentControl = (FrameworkElement)obj;
                    obj.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(obj.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(((FrameworkElement)obj).Name.Split(new char[] { '_' })[((FrameworkElement)obj).Name.Split(new char[] { '_' }).Length - 1])));
                }
                else if (obj.GetType() == typeof(EllipseControl))
                {
                    ActiveControl.CurrentControl = (FrameworkElement)obj;
                    obj.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(obj.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(((FrameworkElement)obj).Name.Split(new char[] { '_' })[((FrameworkElement)obj).Name.Split(new char[] { '_' }).Length - 1])));
                }
                else if (obj.GetType() == typeof(LineControl))
                {
                    ActiveControl.CurrentControl = (FrameworkElement)obj;
                    obj.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(obj.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(((FrameworkElement)obj).Name.Split(new char[] { '_' })[((FrameworkElement)obj).Name.Split(new char[] { '_' }).Length - 1])));
                }


            }
        }
        #endregion
        #region Record
        public ICommand NewRecord
        {
            // UseLiveLink is reset whenever this property is read, for example by a binding, not
            // when the command executes.
            get { UseLiveLink = false; return new RelayCommand(param => onNewRecord(param)); }
        }

        /// <summary>
        /// Starts a blank record: deletes the image records stored for CardID, marks the status as
        /// "New Record", clears the controls, drops RecordId and hides the printed marker. param
        /// must be a Grid containing a txtRecordStatus label, or setting Content throws.
        /// </summary>
        private void onNewRecord(object param)
        {
            MITANIA.FrontEnd.Model.ImageProcess.DeleteCardIDImages(CardID);
            Grid gr = (Grid)param;
            ((Label)LogicalTreeHelper.FindLogicalNode(gr, "txtRecordStatus")).Content = "New Record";
            this.ClearControls();
            this.RecordId = null;
            this.Printed = System.Windows.Visibility.Hidden;
        }

        public ICommand DeleteRecord
        {
            get { return new RelayCommand(param => onDeleteRecord(param)); }
        }

        /// <summary>
        /// Only a Yes answer proceeds; No and Cancel both leave the data alone.
        /// </summary>
        private void onDeleteRecord(object param)
        {
            if (MessageBox.Show("Are you sure want to delete this record?", Resource1.SoftwareName, MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
            {
                if (RecordId != "")
                {
                    // Every row ticked in the list (IsCheckedDBCustom=1) is removed by its RecID.
                    // RecordId only gates the loop and does not choose which records are deleted.
                    foreach (DataRow dr in ((DataView)DataEntryForm.listview.ItemsSource).ToTable().Select("IsCheckedDBCustom=1"))
                    {
                        DataEntryModel.RemoveCardRecord(CardId, dr["RecID"].ToString());
                    }
                    // Resets moverecord to 0 and restarts the timer, as after an import.
                    moverecord = 0;
                    dispatcherTimer.Start();
                }
            }
        }
        #endregion
        /// <summary>
        /// The previous and next buttons are enabled only when TableCreated reports the card's
        /// table as anything other than "NOTCREATED".
        /// </summary>
        private void ShowHideControls()
        {
            if (DataEntryModel.TableCreated(CardId) == "NOTCREATED")
            {
                ShowPrevious = false;
                ShowNext = false;
            }
            else
            {
                ShowPrevious = true;
                ShowNext = true;
            }
        }

        #region SaveCardRecord
        public ICommand SaveRecord
        {
            // isMsgShow is set to true each time the property is read. Execution is handed to
            // SaveRecordParam with the command parameter.
            get { isMsgShow = true; return new RelayCommand(param => SaveRecordParam(param)); }
        }
        #endregion
    }
}
