/*
 * Saves the record shown on the data-entry form as a row of the table Card_<CardId>, using the
 * view root passed in as param to find its input panels by name. When RecordId is null it builds a
 * column list and a matching value list and inserts a row; otherwise it builds "Field_N='value'"
 * assignments and updates the row whose RecId equals RecordId. After the database write it
 * refreshes print fields and image tables through Model.ImageProcess, copies any queued photo
 * files, resets the search state and reloads the card records. RecordId, saveChangesFlag and the
 * active connection name decide which branches run, and savefailed reports the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Data;
using System.Windows.Threading;
using System.IO;
using System.Timers;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        #region Commands Functions

        /// <summary>
        /// To Save the Record into the Database
        /// </summary>
        /// <param name="param"></param>
        void onSaveRecord(object param)
        {

            // Any exception in validation, SQL building, saving or reloading lands in the catch
            // below, so the timer restart after the using block is skipped on failure.
            try
            {
                // Queues photo copies found while building SQL; the copies run only after the
                // record is saved and reloaded. The columns are added without a type, so they hold
                // strings, and "IsCopied" is later tested with the filter "IsCopied=0".
                using (DataTable FileToCopy = new DataTable())
                {
                    FileToCopy.Columns.Add("FromFiles");
                    FileToCopy.Columns.Add("ToFiles");
                    FileToCopy.Columns.Add("IsCopied");
                    FileToCopy.Columns.Add("DesignID");
                    // Cleared before the attempt so callers see false unless the catch below runs.
                    savefailed = false;
                    // Keeps the current count so an update can restore it afterwards; only an
                    // insert asks the model for a new count.
                    tmprecordId = RecordCount;
                    bool isNewFlag = false;

                    // Nothing is written and no state is reset when validation fails, but the
                    // timer restart after this block still runs.
                    if (ValidateFields(param))
                    {
                        // Once the flag is set, later saves skip the directory check.
                        // CreateDirectory builds every missing folder along the path.
                        if (!dirExistsCheckOnce)
                        {
                            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Images\\dEntry\\Card_" + CardId.ToString()))
                                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Images\\dEntry\\Card_" + CardId.ToString());
                            dirExistsCheckOnce = true;
                        }

                        // For an insert this holds the "Field_N, " column list; for an update it
                        // holds the whole "Field_N='value', " set clause, and no second builder is
                        // used.
                        StringBuilder FldNames = new StringBuilder();
                        // A null RecordId means the form holds a new record, so an insert is
                        // built; any other value updates that RecId.
                        if (RecordId == null)
                        {
                            isNewFlag = true;
                            StringBuilder FldVal = new StringBuilder();
                            // Each child of the two panels is cast to Panel, and the input control
                            // sits at index 1 of its children. Union drops any element that
                            // appears in both panels, so no column is listed twice.
                            foreach (Panel controls in ((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "wpanelText")).Children.Cast<UIElement>().Union(((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "wpanelImage")).Children.Cast<UIElement>()))
                            {
                                // The exact type is compared below, so a subclass of any of these
                                // controls adds no column.
                                UIElement element = controls.Children[1];
                                if (element.GetType() == typeof(Controls.DesignControl))
                                {
                                    // The column number is the part of the control name after its
                                    // last underscore, so "txt_12" gives "Field_12". With no
                                    // underscore, LastIndexOf returns -1, the index becomes 0 and
                                    // the whole name is used.
                                    FldNames.Append("Field_").Append(((FrameworkElement)element).Name.Substring(((FrameworkElement)element).Name.LastIndexOf("_") + 1) + ", ");
                                    // Single quotes are doubled for the SQL literal, so O'Neil is
                                    // written as 'O''Neil'.
                                    FldVal.Append("'").Append(((TextBox)element).Text.Replace("'", "''")).Append("', ");
                                }
                                else if (element.GetType() == typeof(Controls.Design_Combo))
                                {
                                    FldNames.Append("Field_").Append(((FrameworkElement)element).Name.Substring(((FrameworkElement)element).Name.LastIndexOf("_") + 1)).Append(", ");
                                    // An empty selection makes SelectedItem null, so ToString
                                    // throws and the outer catch reports the save as failed.
                                    FldVal.Append("'").Append(((System.Windows.Controls.Primitives.Selector)element).SelectedItem.ToString().Replace("'", "''")).Append("', ");
                                }
                                else if (element.GetType() == typeof(Controls.Design_Date))
                                {
                                    FldNames.Append("Field_").Append(((FrameworkElement)element).Name.Substring(((FrameworkElement)element).Name.LastIndexOf("_") + 1)).Append(", ");
                                    // The date is written in the current culture's default
                                    // DateTime format.
                                    FldVal.Append("'").Append(((AC.AvalonControlsLibrary.Controls.DateTimePicker)element).DateTimeSelected.ToString().Replace("'", "''")).Append("', ");
                                }
                                else if (element.GetType() == typeof(System.Windows.Controls.Button))
                                {
                                    // Outside save-changes mode the button image goes back to a
                                    // placeholder before the stored source is read. The
                                    // "SIGNATURE" tooltip picks the signature picture; any other
                                    // tooltip picks the no-image picture.
                                    if (!saveChangesFlag)
                                    {
                                        if (((FrameworkElement)((ContentControl)element).Content).ToolTip.ToString().Equals("SIGNATURE"))
                                        {
                                            ((Image)((ContentControl)element).Content).Source = new ImageBrush(CreateSourceAndRelease(MITANIA.FrontEnd.Resource1.signature.GetHbitmap())).ImageSource;
                                            ((FrameworkElement)((ContentControl)element).Content).DataContext = ((Image)((ContentControl)element).Content).Source;
                                        }
                                        else
                                        {
                                            ((Image)((ContentControl)element).Content).Source = new ImageBrush(CreateSourceAndRelease(MITANIA.FrontEnd.Resource1.noimg.GetHbitmap())).ImageSource;
                                            ((FrameworkElement)((ContentControl)element).Content).DataContext = ((Image)((ContentControl)element).Content).Source;
                                        }
                                    }

                                    // A new record has no id yet, so "0" is used; this keeps
                                    // int.Parse from throwing when image sources are looked up for
                                    // the unsaved record.
                                    if (RecordIDSt == null) RecordIDSt = "0";

                                    // Looks up stored image sources by design id (the name
                                    // suffix), record id and card id. Only the first row of the
                                    // first table is used.
                                    using (DataSet ds = Model.ImageProcess.SelectImageSources(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1), int.Parse(RecordIDSt), CardId.ToString()))
                                    {
                                        if (ds.Tables[0].Rows.Count > 0)
                                        {
                                            // For the "Default" connection the image is stored as
                                            // a path under Photos, and the file is queued for
                                            // copying. Other connections store an empty path and
                                            // only the image type.
                                            if (DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                            {
                                                string dFile = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + ((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1) + "_" + ds.Tables[0].Rows[0]["Id"].ToString() + "_" + ds.Tables[0].Rows[0]["FileName"].ToString().Split('\\')[ds.Tables[0].Rows[0]["FileName"].ToString().Split('\\').Length - 1];
                                                FldNames.Append("Field_").Append(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                                FldVal.Append("'").Append(dFile.Replace("'", "''")).Append("', ");

                                                // A second column, Field_ImgType_<design id>, holds
                                                // the image type beside the path column.
                                                FldNames.Append("Field_ImgType_").Append(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                                FldVal.Append("'").Append(ds.Tables[0].Rows[0]["ImageType"].ToString().Replace("'", "''")).Append("', ");

                                                // Records source and target so the file can be
                                                // fetched after the database write; IsCopied 0 marks
                                                // it pending.
                                                DataRow r = FileToCopy.NewRow();
                                                r["FromFiles"] = ds.Tables[0].Rows[0]["FileName"].ToString();
                                                r["ToFiles"] = dFile;
                                                r["IsCopied"] = 0;
                                                r["DesignID"] = ((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1);
                                                FileToCopy.Rows.Add(r);

                                                // Stores the crop data for the source row under the
                                                // new Photos path, matching the path written to the
                                                // record.
                                                Model.ImageProcess.SaveImageCrop(ds.Tables[0].Rows[0], dFile);
                                            }
                                            else
                                            {
                                                FldNames.Append("Field_").Append(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                                FldVal.Append("'").Append("").Append("', ");

                                                FldNames.Append("Field_ImgType_").Append(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                                FldVal.Append("'").Append(ds.Tables[0].Rows[0]["ImageType"].ToString().Replace("'", "''")).Append("', ");

                                                // Outside "Default" the crop is keyed to the source
                                                // file name, with single quotes doubled as in the
                                                // SQL literals.
                                                Model.ImageProcess.SaveImageCrop(ds.Tables[0].Rows[0], ds.Tables[0].Rows[0]["FileName"].ToString().Replace("'", "''"));
                                            }
                                        }
                                        else if (((FrameworkElement)((ContentControl)element).Content).ToolTip.ToString() == "SIGNATURE")
                                        {
                                            Image imgsig = new Image();
                                            MemoryStream mem = new MemoryStream();
                                            MITANIA.FrontEnd.Resource1.signature.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                                            BitmapImage bitimg = new BitmapImage();
                                            bitimg.BeginInit();
                                            bitimg.CacheOption = BitmapCacheOption.OnLoad;
                                            bitimg.StreamSource = mem;
                                            bitimg.EndInit();
                                            bitimg.Freeze();
                                            imgsig.Source = bitimg;
                                            imgsig.Height = imgsig.Source.Height;
                                            imgsig.Width = imgsig.Source.Width;

                                            FldNames.Append("Field_").Append(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                            // The marker tells signature placeholders apart from
                                            // the ordinary no-image placeholder written in the
                                            // branch below.
                                            FldVal.Append("'Signature', ");

                                            FldNames.Append("Field_ImgType_" + ((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                            FldVal.Append("'png', ");
                                        }
                                        else
                                        {
                                            Image imgNoImage = new Image();
                                            MemoryStream mem = new MemoryStream();
                                            MITANIA.FrontEnd.Resource1.noimg.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                                            BitmapImage bitimg = new BitmapImage();
                                            bitimg.BeginInit();
                                            bitimg.CacheOption = BitmapCacheOption.OnLoad;
                                            bitimg.StreamSource = mem;
                                            bitimg.EndInit();
                                            bitimg.Freeze();
                                            imgNoImage.Source = bitimg;
                                            imgNoImage.Height = imgNoImage.Source.Height;
                                            imgNoImage.Width = imgNoImage.Source.Width;

                                            FldNames.Append("Field_").Append(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                            FldVal.Append("'Image', ");

                                            FldNames.Append("Field_ImgType_").Append(((FrameworkElement)((ContentControl)element).Content).Name.Substring(((FrameworkElement)((ContentControl)element).Content).Name.LastIndexOf("_") + 1)).Append(", ");
                                            FldVal.Append("'png', ");
                                        }
                                    }
                                }
                            }
                            // Audit columns go last in the list, so their values are appended last
                            // to keep the two lists aligned. The added date is stored to the
                            // minute, while ModifiedDate below keeps seconds.
                            FldNames.Append("AddedDate, ");
                            FldNames.Append("AddedBy, ");
                            FldVal.Append("'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm")).Append("', ");
                            // Convert.ToString gives an empty string for a null user, so Replace
                            // never sees null here.
                            FldVal.Append("'").Append(Convert.ToString(Model.Project.CurrentUser).Replace("'", "''")).Append("', ");
                            if (DataAccess.ConnectionHelper.ActiveConnection == "Oracle")
                            {
                                // The next RecId is the table's highest RecId plus one, and NVL
                                // makes an empty table start at 1.
                                string maxrec = DataAccess.ConnectionHelper.ExecuteDataTable("SELECT NVL(MAX(RecId),0)+1 FROM Card_" + CardId.ToString()).Rows[0][0].ToString();
                                // Remove(Length - 2) strips the trailing ", " left by the last
                                // column and value. The lists are never empty here, because the
                                // audit columns are always added.
                                DataEntryModel.SaveDataEntry("insert into Card_" + CardId.ToString() + "(RecId, " + FldNames.ToString().Remove(FldNames.ToString().Length - 2) + ") values(" + maxrec + "," + FldVal.ToString().Remove(FldVal.ToString().Length - 2) + ")");
                            }
                            // Access gets a plain insert. On the else branch the text from
                            // DataAccess.ConnectionHelper.GetLastInsertRowID is appended after a
                            // semicolon in the same command.
                            if (DataAccess.ConnectionHelper.ActiveConnection == "Access")
                                DataEntryModel.SaveDataEntry("insert into Card_" + CardId.ToString() + "(" + FldNames.ToString().Remove(FldNames.ToString().Length - 2) + ") values(" + FldVal.ToString().Remove(FldVal.ToString().Length - 2) + ")");
                            else
                                DataEntryModel.SaveDataEntry("insert into Card_" + CardId.ToString() + "(" + FldNames.ToString().Remove(FldNames.ToString().Length - 2) + ") values(" + FldVal.ToString().Remove(FldVal.ToString().Length - 2) + ");" + DataAccess.ConnectionHelper.GetLastInsertRowID);
                            // Clears the form after the insert; the new record id is fetched from
                            // the model further down.
                            ClearControls();
                        }

                        else
                        {
                            // Same panel walk as the insert, but each element is cast to Panel
                            // where it is used, and every field adds a "Field_N='value', "
                            // assignment.
                            foreach (UIElement controls in ((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "wpanelText")).Children.Cast<UIElement>().Union(((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "wpanelImage")).Children.Cast<UIElement>()))
                            {
                                if (((Panel)controls).Children[1].GetType() == typeof(Controls.DesignControl))
                                {
                                    // The value is appended before the auto-number step below, so
                                    // the record keeps the current number and only the form moves
                                    // on.
                                    FldNames.Append("Field_" + ((FrameworkElement)((Panel)controls).Children[1]).Name.Substring(((FrameworkElement)((Panel)controls).Children[1]).Name.LastIndexOf("_") + 1)).Append("='").Append(((TextBox)((Panel)controls).Children[1]).Text.Replace("'", "''")).Append("', ");
                                    // Only text boxes tagged "AUTO NUMBER" advance, and only
                                    // outside save-changes mode. For example, "41" is saved and
                                    // the box then shows "42". Text that is not a number throws,
                                    // and the outer catch aborts the save.
                                    if (!saveChangesFlag && ((FrameworkElement)((Panel)controls).Children[1]).Tag != null)
                                    {
                                        switch (((FrameworkElement)((Panel)controls).Children[1]).Tag.ToString())
                                        {
                                            case "AUTO NUMBER":
                                                ((TextBox)((Panel)controls).Children[1]).Text = (Convert.ToInt32(((TextBox)((Panel)controls).Children[1]).Text) + 1).ToString();
                                                break;
                                        }
                                    }
                                }
                                else if (((Panel)controls).Children[1].GetType() == typeof(Controls.Design_Combo))
                                    FldNames.Append("Field_" + ((FrameworkElement)((Panel)controls).Children[1]).Name.Substring(((FrameworkElement)((Panel)controls).Children[1]).Name.LastIndexOf("_") + 1)).Append("='").Append(((System.Windows.Controls.Primitives.Selector)((Panel)controls).Children[1]).SelectedItem.ToString().Replace("'", "''")).Append("', ");
                                else if (((Panel)controls).Children[1].GetType() == typeof(Controls.Design_Date))
                                    FldNames.Append("Field_").Append(((FrameworkElement)((Panel)controls).Children[1]).Name.Substring(((FrameworkElement)((Panel)controls).Children[1]).Name.LastIndexOf("_") + 1)).Append("='").Append(((AC.AvalonControlsLibrary.Controls.DateTimePicker)((Panel)controls).Children[1]).DateTimeSelected.ToString().Replace("'", "''")).Append("', ");
                                else if (((Panel)controls).Children[1].GetType() == typeof(System.Windows.Controls.Button))
                                {
                                    // Any failure while reading image sources is swallowed,
                                    // including int.Parse on RecordIDSt. That image field is then
                                    // left out of the update, and the rest of the record is still
                                    // saved.
                                    try
                                    {
                                        using (DataSet ds = Model.ImageProcess.SelectImageSources(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1), int.Parse(RecordIDSt), CardID.ToString()))
                                        {
                                            if (ds.Tables[0].Rows.Count > 0)
                                            {
                                                if (DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                                {
                                                    string dFile = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + ((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1) + "_" + ds.Tables[0].Rows[0]["Id"].ToString() + "_" + ds.Tables[0].Rows[0]["FileName"].ToString().Split('\\')[ds.Tables[0].Rows[0]["FileName"].ToString().Split('\\').Length - 1];
                                                    // Only the path column is set here; the image type
                                                    // column is not part of this assignment.
                                                    FldNames.Append("Field_" + ((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1)).Append("='").Append(dFile.Replace("'", "''")).Append("', ");
                                                    Model.ImageProcess.SaveImageCrop(ds.Tables[0].Rows[0], dFile);
                                                    DataRow r = FileToCopy.NewRow();
                                                    r["FromFiles"] = ds.Tables[0].Rows[0]["FileName"].ToString();
                                                    r["ToFiles"] = dFile;
                                                    r["IsCopied"] = 0;
                                                    r["DesignID"] = ((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1);
                                                    FileToCopy.Rows.Add(r);
                                                }
                                                else
                                                {
                                                    // Outside "Default" the path column is set to an
                                                    // empty string, and only the image type is written.
                                                    FldNames.Append("Field_" + ((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1)).Append("=").Append("''").Append(", ");
                                                    FldNames.Append("Field_ImgType_" + ((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1)).Append("='").Append(ds.Tables[0].Rows[0]["ImageType"].ToString().Replace("'", "''")).Append("', ");
                                                    Model.ImageProcess.SaveImageCrop(ds.Tables[0].Rows[0], ds.Tables[0].Rows[0]["FileName"].ToString());
                                                }
                                            }
                                            else if (((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).ToolTip.ToString() == "SIGNATURE")
                                            {
                                                Image imgsig = new Image();
                                                MemoryStream mem = new MemoryStream();
                                                MITANIA.FrontEnd.Resource1.signature.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                                                BitmapImage bitimg = new BitmapImage();
                                                bitimg.BeginInit();
                                                bitimg.CacheOption = BitmapCacheOption.OnLoad;
                                                bitimg.StreamSource = mem;
                                                bitimg.EndInit();
                                                bitimg.Freeze();
                                                imgsig.Source = bitimg;
                                                imgsig.Height = imgsig.Source.Height;
                                                imgsig.Width = imgsig.Source.Width;
                                                // A signature placeholder sets only the marker
                                                // 'Signature'; no image-type assignment is added for
                                                // it.
                                                FldNames.Append("Field_").Append(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1)).Append("='").Append("Signature").Append("', ");
                                            }
                                            else
                                            {
                                                Image imgNoImage = new Image();
                                                using (MemoryStream mem = new MemoryStream())
                                                {
                                                    MITANIA.FrontEnd.Resource1.noimg.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                                                    BitmapImage bitimg = new BitmapImage();
                                                    bitimg.BeginInit();
                                                    bitimg.CacheOption = BitmapCacheOption.OnLoad;
                                                    bitimg.StreamSource = mem;
                                                    bitimg.EndInit();
                                                    bitimg.Freeze();
                                                    imgNoImage.Source = bitimg;
                                                    imgNoImage.Height = imgNoImage.Source.Height;
                                                    imgNoImage.Width = imgNoImage.Source.Width;

                                                    // The no-image placeholder sets both the marker
                                                    // 'Image' and type 'png', as the insert branch does.
                                                    FldNames.Append("Field_" + ((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1)).Append("='").Append("Image").Append("', ");
                                                    FldNames.Append("Field_ImgType_").Append(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.Substring(((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).Name.LastIndexOf("_") + 1)).Append("='").Append("png").Append("', ");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception) { }
                                    // After an update, every image button outside save-changes
                                    // mode goes back to the no-image picture, whatever its
                                    // tooltip. The insert branch instead picks the picture by
                                    // tooltip.
                                    if (!saveChangesFlag)
                                    {
                                        ((Image)((ContentControl)((Panel)controls).Children[1]).Content).Source = new ImageBrush(CreateSourceAndRelease(MITANIA.FrontEnd.Resource1.noimg.GetHbitmap())).ImageSource;
                                        ((FrameworkElement)((ContentControl)((Panel)controls).Children[1]).Content).DataContext = ((Image)((ContentControl)((Panel)controls).Children[1]).Content).Source;
                                    }
                                }
                            }
                            // Only updates read barcode panels. The back canvas is read first,
                            // then the front, and each adds its Data under the panel's name
                            // suffix.
                            foreach (UIElement controls in ((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "canBack")).Children.Cast<UIElement>())
                            {
                                if (controls.GetType() == typeof(Controls.BarcodePanel))
                                    FldNames.Append("Field_").Append(((FrameworkElement)controls).Name.Substring(((FrameworkElement)controls).Name.LastIndexOf("_") + 1)).Append("='").Append(((Controls.BarcodePanel)controls).Data.Replace("'", "''")).Append("', ");
                            }
                            foreach (UIElement controls in ((Panel)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "canFront")).Children.Cast<UIElement>())
                            {
                                if (controls.GetType() == typeof(Controls.BarcodePanel))
                                    FldNames.Append("Field_").Append(((FrameworkElement)controls).Name.Substring(((FrameworkElement)controls).Name.LastIndexOf("_") + 1)).Append("='").Append(((Controls.BarcodePanel)controls).Data.Replace("'", "''")).Append("', ");
                            }

                            // The modified pair ends the set clause without a trailing comma, so
                            // the builder is used as it stands in the statement below.
                            FldNames.Append("ModifiedDate='").Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            FldNames.Append("',ModifiedBy='").Append(Convert.ToString(Model.Project.CurrentUser).Replace("'", "''")).Append("'");
                            // RecordId is placed unquoted, so RecId is matched as a number.
                            DataEntryModel.SaveDataEntry("update Card_" + CardId.ToString() + " set " + FldNames.ToString() + " where RecId=" + RecordId);
                            ClearControls();
                        }
                        // The status label is cleared only when saveChangesFlag is off.
                        if (!saveChangesFlag)
                            ((ContentControl)LogicalTreeHelper.FindLogicalNode((DependencyObject)param, "txtRecordStatus")).Content = "";

                        // RecordId is still unchanged at this point, so it tells again whether an
                        // insert just ran.
                        if (RecordId == null)
                        {
                            // The id comes from DataEntryModel.GetRecordID for this card. Print
                            // fields, image paths, crops and image sources are then updated
                            // against it in this order.
                            int sRecordId = DataEntryModel.GetRecordID(Convert.ToInt32(CardId));
                            DataEntryModel.SetPrintFields(CardId.ToString(), sRecordId.ToString(), "save");
                            Model.ImageProcess.UpdateImgPaths(sRecordId.ToString(), (int)CardId);
                            Model.ImageProcess.UpdateCroppedImage((int)CardID, sRecordId);
                            Model.ImageProcess.UpdateImageSources(CardID, sRecordId.ToString());
                        }
                        else
                        {
                            // An update already knows its RecId and skips UpdateImgPaths. It
                            // refreshes crops first, then print fields, then image sources.
                            Model.ImageProcess.UpdateCroppedImage((int)CardID, int.Parse(RecordId));
                            DataEntryModel.SetPrintFields(CardId.ToString(), RecordId, "save");
                            Model.ImageProcess.UpdateImageSources(CardID, RecordId);
                        }
                        // Resetting RecordId to null puts the form back into insert mode for the
                        // next save.
                        Printed = Visibility.Hidden;
                        RecordId = null;
                        // Search type, quick search and criteria are cleared before the reload
                        // below, so the list reloads unfiltered.
                        Model.DEntry.SearchType = string.Empty;
                        QuickSearchData = string.Empty;
                        searchCriteria = string.Empty;
                        // After an insert the count is queried again to include the new row; after
                        // an update the count saved at the start is restored.
                        RecordCount = isNewFlag ? Model.DEntry.SelectRecordCount(CardID) : tmprecordId;
                        // The confirmation appears before queued photos are copied, so copying
                        // still runs after the message box is closed.
                        if (isMsgShow)
                            MessageBox.Show("Record Saved");
                        // Only rows still marked 0 are processed. Each copy has its own try, so
                        // one failed download leaves that row at 0 and the loop goes on with the
                        // next row.
                        foreach (DataRow dRow in FileToCopy.Select("IsCopied=0"))
                        {
                            try
                            {
                                if (DataAccess.ConnectionHelper.ActiveConnection == "Default")
                                {
                                    using (System.Net.WebClient wc = new System.Net.WebClient())
                                    {
                                        // WebClient.DownloadFile reads the stored FileName as its
                                        // address and writes to the Photos path, overwriting any
                                        // existing file there.
                                        wc.DownloadFile(dRow["FromFiles"].ToString(), dRow["ToFiles"].ToString());
                                        dRow["IsCopied"] = "1";
                                    }
                                }
                                else
                                    dRow["IsCopied"] = "1";
                            }
                            catch
                            { }
                        }
                        // Reloads the grid with the search state just cleared and the count chosen
                        // above.
                        LoadControls(DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, Model.DEntry.SearchType, RecordCount), grdDataEntry, "all");
                    }
                }
                // These two lines run whenever no exception occurs, including when validation
                // fails. A failed save skips them.
                moverecord = -1;
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                // Signals failure to other code and shows the exception text; nothing already
                // written to the database is undone.
                savefailed = true;
                MessageBox.Show("Record not saved: " + ex.Message);
            }
            // Runs after both success and failure, because it sits outside the try.
            CardDesignViewModel.saveFlag = 0;

        }
        #endregion
    }
}
