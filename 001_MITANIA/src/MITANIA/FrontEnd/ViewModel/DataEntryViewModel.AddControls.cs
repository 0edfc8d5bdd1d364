/*
 * Builds the data-entry screen for one card design from the DataSet returned by
 * DataEntryModel.DataEntryLoadControls. Table 2 gives the card's size, printed sides and face
 * backgrounds; table 0 lists the design elements; table 1 holds name/value properties keyed by
 * DesignId. Before any control is built, the card's storage table is either created or extended
 * with columns for design fields that lack one. Each design row may then yield an input control in
 * the text or image wrap panel, when it accepts input, and a preview on the front or back canvas
 * chosen by its Place value. Input controls point at their canvas previews through Tag, and
 * elements whose ApplyCondition is YES are passed to AddToConditionApply. A failure inside one row
 * abandons only that row, while a failure outside the loop ends the load with a message box.
 */
using AC.AvalonControlsLibrary.Controls;
using MITANIA.FrontEnd.Common;
using DalnoTia.Utilities;
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;
namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Each call rebuilds everything: the two wrap panels and two canvases found in grd are
        /// emptied before new children are added, so no controls from a previous card stay on them.
        /// grd must contain elements named wpanelText, wpanelImage, canFront and canBack. If one of
        /// them is absent, the Children access on the null result throws, and the outer catch shows
        /// that message.
        /// </summary>
        public void AddControls(Grid grd, long cardid){
            try
            {
                // The call receives the CardId property, not the cardid parameter, and it runs
                // before DataEntryModel.CardId is assigned further down.
                ImageProcess.DeleteCardIDImages(CardId);
                // CApply is emptied at the start of every load, before any AddToConditionApply
                // call in the row loop.
                CApply.Clear();
                WrapPanel wrappaneltext = (WrapPanel)LogicalTreeHelper.FindLogicalNode(grd, "wpanelText");
                // The image panel and both canvases are stored in fields, unlike the text panel,
                // so they stay reachable after this method returns.
                wrapPanelImage = (WrapPanel)LogicalTreeHelper.FindLogicalNode(grd, "wpanelImage");
                Canvas FrontCVS = (Canvas)LogicalTreeHelper.FindLogicalNode(grd, "canFront");
                Canvas BackCVS = (Canvas)LogicalTreeHelper.FindLogicalNode(grd, "canBack");
                FrontCanvas=FrontCVS;
                BackCanvas=BackCVS;
                // The image panel is looked up again by name rather than through wrapPanelImage,
                // but both refer to the same element.
                wrappaneltext.Children.Clear();
                ((WrapPanel)LogicalTreeHelper.FindLogicalNode(grd, "wpanelImage")).Children.Clear();
                FrontCVS.Children.Clear();
                BackCVS.Children.Clear();
                // The model's card id is assigned before DataEntryLoadControls is read, so that
                // read is made for this card.
                DataEntryModel.CardId = cardid;               
                DataSet ds = DataEntryModel.DataEntryLoadControls;
                // Only the first row of table 2 is used, and its CardHeight and CardWidth values
                // must convert to double.
                DataRow cardrow = ds.Tables[2].Rows[0];
                CardHeight = Convert.ToDouble(cardrow["CardHeight"]);
                CardWidth = Convert.ToDouble(cardrow["CardWidth"]);
                // The border sizes add a fixed 5 units to each dimension of the card. For example,
                // a card 204 high and 324 wide gives 209 and 329.
                CardHeightBorder = Convert.ToDouble(cardrow["CardHeight"]) + 5;
                CardWidthBorder = Convert.ToDouble(cardrow["CardWidth"]) + 5;
                // Only the three exact strings tested below change the flags. Any other
                // Print_Sides value, including an empty one, leaves PrintFront and PrintBack as
                // they already were.
                string printsides = cardrow["Print_Sides"].ToString();
                if (printsides == "Both Sides")
                {
                    PrintBack = true;
                    PrintFront = true;
                }
                if (printsides == "Front Side Only")
                {
                    PrintBack = false;
                    PrintFront = true;
                }
                if (printsides == "Back Side Only")
                {
                    PrintBack = true;
                    PrintFront = false;
                }
                // A background picture is used only when the path is non-empty and the file exists
                // on disk. Otherwise the face falls back to a solid brush built from FrontBgColor.
                if ((!cardrow["FrontBgPic"].ToString().Equals("") && File.Exists(cardrow["FrontBgPic"].ToString())))
                {
                    // An empty colour becomes White, and the colour is passed to GetBackBitMap
                    // together with CardWidth and CardHeight.
                    string bgcolor = (cardrow["FrontBgColor"].ToString() == "" ? "White" : cardrow["FrontBgColor"].ToString());
                    using (Bitmap bmp = GetBackBitMap(cardrow["FrontBgPic"].ToString(), CardWidth, CardHeight, bgcolor))
                    {
                        var memory = new MemoryStream();
                        // The GDI bitmap is encoded as PNG into memory so that a WPF BitmapImage
                        // can load it from a stream.
                        bmp.Save(memory, ImageFormat.Png);
                        var Bmpi = new BitmapImage();
                        Bmpi.BeginInit();
                        // OnLoad makes EndInit decode the whole image at once, so the brush no
                        // longer needs the stream. Freeze then makes the image read-only and
                        // usable from other threads.
                        Bmpi.CacheOption = BitmapCacheOption.OnLoad;
                        Bmpi.StreamSource = memory;
                        Bmpi.EndInit();
                        Bmpi.Freeze();
                        FrontCardBackImage = new ImageBrush(Bmpi);
                    }
                }
                else
                {
                    // BrushConverter accepts colour names and hex strings. A value it cannot parse
                    // throws, which ends the whole load in the outer catch.
                    FrontCardBackImage = (cardrow["FrontBgColor"].ToString() == "" ? (Brush)new BrushConverter().ConvertFromString("White") :
                        (Brush)new BrushConverter().ConvertFromString(cardrow["FrontBgColor"].ToString()));
                }
                // The back face follows the same rules as the front. A picture is used only when
                // its path is non-empty and exists, and the background colour defaults to White.
                if ((!cardrow["BackBgPic"].ToString().Equals("") && File.Exists(cardrow["BackBgPic"].ToString())))
                {
                     string bgcolor = (cardrow["BackBgColor"].ToString() == "" ? "White" : cardrow["BackBgColor"].ToString());
                     Bitmap bmp = GetBackBitMap(cardrow["BackBgPic"].ToString(), CardWidth, CardHeight, bgcolor);
                     var memory = new MemoryStream();
                     bmp.Save(memory, ImageFormat.Png);
                     var Bmpi = new BitmapImage();
                     Bmpi.BeginInit();
                     Bmpi.CacheOption = BitmapCacheOption.OnLoad;
                     Bmpi.StreamSource = memory;
                     Bmpi.EndInit();
                     Bmpi.Freeze();
                     BackCardBackImage = new ImageBrush(Bmpi);
                }
                else
                {
                    BackCardBackImage = (cardrow["BackBgColor"].ToString() == "" ? (Brush)new BrushConverter().ConvertFromString("White") :
                        (Brush)new BrushConverter().ConvertFromString(cardrow["BackBgColor"].ToString()));
                }
                // Table 1 supplies the ActualPropertyName, DesignId and PropertyValue columns that
                // the row loop below searches.
                PropertyDataTable = ds.Tables[1];
                // Only the states NOTCREATED and UPDATED lead to schema work. Any other returned
                // string leaves the card's table untouched.
                string tableState = DataEntryModel.TableCreated(cardid);
                if (tableState == "NOTCREATED")
                {

                    // Every new table starts with four added/modified columns of the
                    // DataTypeStringShort type, followed by a Printed Number column. The design
                    // fields are appended after these.
                    string FieldNames = "AddedDate " + ConnectionHelper.DataTypeStringShort + ",AddedBy " + ConnectionHelper.DataTypeStringShort + ",ModifiedDate " + ConnectionHelper.DataTypeStringShort + ",ModifiedBy " + ConnectionHelper.DataTypeStringShort + ",Printed Number";
                  
                    // Non-image input fields become Field_ plus the DesignId, followed directly by
                    // the DataTypeString text. The leading comma is always present, so with no
                    // such rows strtxt is a single comma. Example: input rows 7 of type TEXT and 9
                    // of type PHOTO give strtxt ",Field_7<DataTypeString>".
                    string strtxt = "," + string.Join(",", ds.Tables[0].Rows.Cast<DataRow>().Where(x => x["AllowInput"].ToString() == "1" &&
                        x["TypeName"].ToString() != "PHOTO" && x["TypeName"].ToString() != "SIGNATURE").Select(x => ("Field_" + x["DesignId"].ToString() + ConnectionHelper.DataTypeString)).ToArray());
                    // A trailing comma is added only when strtxt holds at least one field, so the
                    // image columns can be appended directly. In the example, strtxt becomes
                    // ",Field_7<DataTypeString>,".
                    if (!strtxt.Equals("") && !strtxt.EndsWith(",")) strtxt += ",";
                    // PHOTO and SIGNATURE input fields use DataTypeStringImage. Continuing the
                    // example, fieldimage becomes
                    // ",Field_7<DataTypeString>,Field_9<DataTypeStringImage>".
                    string fieldimage = strtxt + string.Join(",", ds.Tables[0].Rows.Cast<DataRow>().Where(
                        x => x["AllowInput"].ToString() == "1" && (x["TypeName"].ToString() == "PHOTO" || x["TypeName"].ToString() == "SIGNATURE")).Select
                        (x => ("Field_" + x["DesignId"].ToString() + ConnectionHelper.DataTypeStringImage)).ToArray());
                    // Every input PHOTO, LOGO or SIGNATURE field also gets a Field_ImgType_ column
                    // of the short type. An input LOGO therefore has this column besides its
                    // ordinary field column. In the example this gives
                    // "Field_ImgType_9<DataTypeStringShort>".
                    string fieldimagetype = string.Join(",", ds.Tables[0].Rows.Cast<DataRow>().Where(x => x["AllowInput"].ToString() == "1").
                        Where(x => x["TypeName"].ToString() == "PHOTO" || x["TypeName"].ToString() == "LOGO" || x["TypeName"].ToString() == "SIGNATURE")
                        .Select(x => ("Field_ImgType_" + x["DesignId"].ToString() + ConnectionHelper.DataTypeStringShort)).ToArray());
                    // fieldimage ends with a comma only when it holds no PHOTO or SIGNATURE
                    // columns, because strtxt then supplied that comma. In every other case a
                    // joining comma is put in front of fieldimagetype.
                    if (!fieldimagetype.Equals("") && !fieldimage.EndsWith(","))
                        fieldimagetype = "," + fieldimagetype;
                    string fieldall = fieldimage + fieldimagetype;
                    // Trims the single trailing comma left when there are no image-type columns.
                    // With text fields only, ",Field_7<...>," becomes ",Field_7<...>". With no
                    // input fields at all, "," becomes empty, so FieldNames keeps just the base
                    // columns.
                    if(fieldall.EndsWith(","))
                        fieldall = fieldall.Remove(fieldall.LastIndexOf(','));
                    // A non-empty fieldall always starts with a comma, which joins it to the
                    // Printed Number column.
                    if (fieldall != ",") FieldNames += fieldall;

                    DataEntryModel.CreateTable(cardid, FieldNames);
                }
                else if (tableState == "UPDATED")
                {
                    // The schema update only adds columns and never drops any. Each design row is
                    // checked against the existing columns, whatever its AllowInput value.
                    DataTable existingcols = DataEntryModel.GetTableColumns(cardid);
                    foreach (DataRow rw in ds.Tables[0].Rows)
                    {
                        // DesignId must fit in Int16, which allows values up to 32767. A larger
                        // value throws here and ends the load in the outer catch.
                        Int16 desginid = Convert.ToInt16(rw["DesignId"]);
                        bool foundfieldname = false;
                        foreach (DataRow colrow in existingcols.Rows)
                        {
                            // A column matches when its name starts with field_ in any letter case
                            // and the number after its last underscore equals the DesignId. So
                            // both Field_9 and Field_ImgType_9 match design 9. Columns without the
                            // prefix are skipped by the short-circuit. A field_ column whose last
                            // segment is not a number makes Convert.ToInt16 throw, ending the load
                            // in the outer catch.
                            if (colrow[ConnectionHelper.ColumnFieldName].ToString().ToLower().StartsWith("field_") &&
                                Convert.ToInt16(colrow[ConnectionHelper.ColumnFieldName].ToString().Substring(colrow[ConnectionHelper.ColumnFieldName].ToString().LastIndexOf('_') + 1)) == desginid)
                                foundfieldname = true;
                        }
                        if (!foundfieldname)
                        {                           
                            // A field with no matching column is added once, using its type name.
                            // PHOTO, LOGO and SIGNATURE then get a second AlterTable call through
                            // the overload that takes a bool.
                            DataEntryModel.AlterTable(cardid, rw["DesignId"].ToString(), rw["TypeName"].ToString());
                            if ((rw["TypeName"].ToString().Equals("PHOTO"))||(rw["TypeName"].ToString().Equals("LOGO")) || (rw["TypeName"].ToString().Equals("SIGNATURE")))
                                DataEntryModel.AlterTable(cardid, rw["DesignId"].ToString(), true);
                        }
                    }
                }
                int barcodeSeen = 0;
                // Each design row runs inside its own try, so one malformed row does not stop the
                // others. Any controls already added for a failing row stay where they were put.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    try
                    {
                        // MandRow is the row's Mandatory property row, or null when there is none.
                        // Only a non-null value is copied to the input controls below.
                        DataRow MandRow = ds.Tables[1].Rows.Cast<DataRow>().ToList().Where(x => x["ActualPropertyName"].ToString()
                         == "Mandatory" && x["DesignId"].ToString() == dr["DesignId"].ToString()).FirstOrDefault();
                        StackPanel stp = new StackPanel();
                        stp.Orientation = Orientation.Horizontal;
                        // PropertyDesignId is set before any GetControlProp lookup for this row.
                        // The 2D BARCODE, BARCODE and DATE paths assign it again before their own
                        // later lookups.
                        PropertyDesignId =Convert.ToDecimal(dr["DesignId"]);
                        Label lbl = new Label();
                        // The label prefers the Field Name property and falls back to Text only
                        // when the Field Name lookup returns null. An empty result shows
                        // UNDEFINED. For example, a STATIC TEXT whose Field Name lookup is null
                        // and whose Text is "Member" is labelled Member.
                        string name = GetControlProp("Field Name") == null ? GetControlProp("Text") : GetControlProp("Field Name");
                        lbl.Content = new TextBlock { TextWrapping = TextWrapping.Wrap, Text = (name != "" ? name : "UNDEFINED") };
                        lbl.VerticalAlignment = VerticalAlignment.Top;
                        lbl.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lbl.Padding = new Thickness(2);
                        // A NaN height lets the label size itself to its wrapped text, while its
                        // width stays fixed at 80.
                        lbl.Height = Double.NaN;
                        lbl.Width = 80;
                        stp.Children.Add(lbl);
                        // These three are declared outside the switch because the preview code
                        // after it sets their Tag. txt and cmb are created for every text-like
                        // type, and dp only for an input DATE.
                        DesignControl txt = null;
                        Design_Combo cmb = null;
                        Design_Date dp = null;
                        switch (dr["TypeName"].ToString())
                        {
                            // The six text-like types share one path. An input control is built
                            // only when AllowInput is 1, and the canvas preview is built after the
                            // switch. STATIC TEXT and LOGO match none of the inner branches, so
                            // they get no input control and their label panel is never added.
                            case "TEXT":
                            case "STATIC TEXT":
                            case "LOGO":
                            case "AUTO NUMBER":
                            case "DATE":
                            case "LIST":
                                txt = new DesignControl();
                                cmb = new Design_Combo();
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    if (dr["TypeName"].ToString() == "DATE")
                                    {
                                        dp = new Design_Date();
                                        dp.Name = "Ctr_" + dr["DesignId"].ToString();
                                        dp.Margin = new Thickness(2, 2, 2, 2);
                                        dp.Width = 200;
                                        dp.Height = 26;
                                        if (MandRow != null)
                                            dp.Mandatory = MandRow["PropertyValue"].ToString();
                                        // The thread's culture and UI culture are switched to
                                        // en-US and are not restored. Formatting and parsing on
                                        // this thread therefore follow en-US from the first input
                                        // DATE row onward.
                                        var culture = new CultureInfo("en-US");
                                        Thread.CurrentThread.CurrentCulture = culture;
                                        Thread.CurrentThread.CurrentUICulture = culture;
                                        // The starting date is read by position from the second
                                        // column of the element's Text property row and parsed
                                        // with en-US rules, month before day. If no Text row
                                        // exists, dtr is null and the row throws, which skips this
                                        // DATE row including its preview.
                                        DataRow dtr = ds.Tables[1].Rows.Cast<DataRow>().ToList().Where(x => x["ActualPropertyName"].ToString()
                                         == "Text" && x["DesignId"].ToString() == dr["DesignId"].ToString()).FirstOrDefault();
                                        DateTimeFormatInfo dtfi = new CultureInfo("en-US", false).DateTimeFormat;
                                        dp.DateTimeSelected = DateTime.Parse(dtr[1].ToString(), dtfi);
                                        dp.SelectedDateTimeChanged += new DateTimeSelectedChangedRoutedEventHandler(dp_SelectedDateTimeChanged);
                                        dp.LostFocus += new RoutedEventHandler(txt_LostFocus);
                                        stp.Children.Add(dp);
                                        wrappaneltext.Children.Add(stp);
                                        // This break leaves the whole switch, so the preview code
                                        // after the switch still runs for this row.
                                        break;
                                    }
                                    else if (dr["TypeName"].ToString() == "LIST")
                                    {
                                        cmb = new Design_Combo();
                                        if (MandRow != null)
                                            cmb.Mandatory = MandRow["PropertyValue"].ToString();
                                        cmb.Name = "Ctr_" + dr["DesignId"].ToString();
                                        // List items are one per line: CRLF and LF both separate
                                        // them, and empty lines are dropped. A blank first entry
                                        // lets the combo show no choice. Example: Red, CRLF, Blue,
                                        // LF, LF, Green gives the items "", Red, Blue and Green. A
                                        // null List property throws and skips the row.
                                        var items = GetControlProp("List").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                                        cmb.Items.Add("");
                                        foreach (var str in items)
                                        {
                                            cmb.Items.Add(str);
                                        }
                                        cmb.Width = 200;
                                        cmb.Height = 26;
                                        cmb.SelectionChanged += new SelectionChangedEventHandler(cmb_SelectionChanged);
                                        stp.Children.Add(cmb);
                                        wrappaneltext.Children.Add(stp);
                                        break;
                                    }
                                    else if (dr["TypeName"].ToString() == "AUTO NUMBER")
                                    {
                                        // The auto number is shown read-only because its value is
                                        // computed, not typed.
                                        txt.IsReadOnly = true;
                                        // Step defaults to 1 when the Step property is the empty
                                        // string. A null Step passes the check and converts to 0,
                                        // and a non-numeric Step throws and skips the row.
                                        int Step=1;
                                        if (GetControlProp("Step") != "")
                                            Step = Convert.ToInt32(GetControlProp("Step"));
                                        int number =0;
                                        try
                                        {
                                            // The next number is the stored last value plus Step.
                                            // If the lookup or the conversion fails, the exception
                                            // is ignored and number stays 0. Example: Step 5 with
                                            // a stored 120 gives 125.
                                            number = Step+Convert.ToInt32(DataEntryModel.GetAutoincrementID(Convert.ToInt32(cardid), "Field_" + dr["DesignId"]));
                                        }
                                        catch
                                        {}
                                        // The design's starting Number property is shown instead
                                        // of a computed value in two cases: when the stored value
                                        // was 0, so number equals Step, or when the lookup failed.
                                        if (number == Step || number == 0)
                                            txt.Text = GetControlProp("Number");
                                        else
                                            txt.Text = number.ToString();
                                        txt.Name = "Ctr_" + dr["DesignId"].ToString();
                                        txt.Margin = new Thickness(2, 2, 2, 2);
                                        txt.Width = 200;
                                        txt.Height = 20;
                                        txt.TextChanged += new TextChangedEventHandler(txt_TextChanged);
                                        txt.LostFocus += new RoutedEventHandler(txt_LostFocus);
                                        // MaxLength is applied only when the property is neither
                                        // empty nor null. Otherwise the box keeps its default
                                        // length setting.
                                        if (GetControlProp("MaxLength") != "" && GetControlProp("MaxLength")!=null)
                                            txt.MaxLength = Convert.ToInt32(GetControlProp("MaxLength"));
                                        stp.Children.Add(txt);
                                        stp.VerticalAlignment = VerticalAlignment.Center;
                                        wrappaneltext.Children.Add(stp);
                                    }
                                    else if (dr["TypeName"].ToString() == "TEXT")
                                    {
                                        // The TEXT input takes DataType, Mandatory and Unique from
                                        // separate property rows. Any of these that has no row is
                                        // left unset.
                                        DataRow dtr = ds.Tables[1].Rows.Cast<DataRow>().ToList().Where(x => x["ActualPropertyName"].ToString()
                                             == "DataType" && x["DesignId"].ToString() == dr["DesignId"].ToString()).FirstOrDefault();
                                        DataRow unique = ds.Tables[1].Rows.Cast<DataRow>().ToList().Where(x => x["ActualPropertyName"].ToString()
                                           == "Unique" && x["DesignId"].ToString() == dr["DesignId"].ToString()).FirstOrDefault();
                                        if (dtr != null)
                                        {
                                            txt.DataType = dtr["PropertyValue"].ToString();
                                        }
                                        if (MandRow != null)
                                            txt.Mandatory = MandRow["PropertyValue"].ToString();
                                        if (unique != null)
                                        {
                                            txt.Unique = unique["PropertyValue"].ToString();
                                        }
                                        txt.Name = "Ctr_" + dr["DesignId"].ToString();
                                        txt.Margin = new Thickness(2, 2, 2, 2);
                                        txt.Width = 200;
                                        // Only Lower, Upper and Normal are recognised. Any other
                                        // CharacterCasing value leaves the control's default
                                        // casing.
                                        DataRow caserow = ds.Tables[1].Rows.Cast<DataRow>().ToList().Where(x => x["ActualPropertyName"].ToString()
                                             == "CharacterCasing" && x["DesignId"].ToString() == dr["DesignId"].ToString()).FirstOrDefault();
                                        if (caserow != null)
                                        {
                                            switch (caserow["PropertyValue"].ToString())
                                            {
                                                case "Lower":
                                                    txt.CharacterCasing = CharacterCasing.Lower;
                                                    break;
                                                case "Upper":
                                                    txt.CharacterCasing = CharacterCasing.Upper;
                                                    break;
                                                case "Normal":
                                                    txt.CharacterCasing = CharacterCasing.Normal;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        DataRow leadingspacerow = ds.Tables[1].Rows.Cast<DataRow>().ToList().Where(x => x["ActualPropertyName"].ToString()
                                              == "FillUnusedLeadingSpaceWith" && x["DesignId"].ToString() == dr["DesignId"].ToString()).FirstOrDefault();
                                        if (leadingspacerow != null)
                                            txt.LeadingSpace = leadingspacerow["PropertyValue"].ToString();
                                        txt.TextChanged += new TextChangedEventHandler(txt_TextChanged);
                                        txt.LostFocus += new RoutedEventHandler(txt_LostFocus);
                                        if (GetControlProp("MaxLength") != "" && GetControlProp("MaxLength")!=null)
                                            txt.MaxLength = Convert.ToInt32(GetControlProp("MaxLength"));
                                        stp.Children.Add(txt);
                                        txt.Height = 20;
                                        txt.VerticalAlignment = VerticalAlignment.Center;
                                        stp.VerticalAlignment = VerticalAlignment.Center;
                                        wrappaneltext.Children.Add(stp);
                                    }
                                }
                                // A text-like row whose AllowInput is not 1 reaches here with txt
                                // and cmb created but attached to no panel. The preview code after
                                // the switch still uses them through Tag.
                                break;
                            // The 2D barcode's own control is not placed in any panel. Only its
                            // name, the design row and the field list go to
                            // Draw2DBarcodeWithBoder, along with the chosen canvas and the origin
                            // point.
                            case "2D BARCODE":
                                DesignControl barcode2d = new DesignControl();
                                barcode2d.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                PropertyDesignId =Convert.ToDecimal(dr["DesignId"]);
                                // Angle brackets are stripped from the Data property, so "<Name>"
                                // becomes "Name". Each barcode row overwrites valuefielsNames, so
                                // after the loop it holds the value from the last one.
                                string datamembers2d = GetControlProp("Data").Replace("<", "").Replace(">", "");
                                valuefielsNames = datamembers2d;
                                // Setting Source to this binds Text to Barvalue on this view model
                                // instead of on an inherited DataContext.
                                barcode2d.SetBinding(DesignControl.TextProperty, new Binding("Barvalue") { Source = this, });
                                barcode2d.Name = "Ctr_" + dr["DesignId"].ToString();
                                barcode2d.Margin = new Thickness(2, 2, 2, 2);
                                barcode2d.BorderBrush = Brushes.Red;
                                barcode2d.VerticalAlignment = VerticalAlignment.Top;
                                barcode2d.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                // ActiveControl.CurrentControl is assigned before
                                // GetControlProperty here and in every other case below that calls
                                // it. Keep that order when editing.
                                ActiveControl.CurrentControl = barcode2d;
                                barcode2d.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty
                                    (barcode2d.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                // Among the two barcode kinds, only the 2D barcode takes Height
                                // and Width from its properties and gets a red border brush.
                                barcode2d.Height = Convert.ToDouble(GetControlProp("Height"));
                                barcode2d.Width = Convert.ToDouble(GetControlProp("Width"));
                                // Any Place other than Front, including an empty one, puts the
                                // element on the back canvas. The same rule holds for every canvas
                                // element in this loop.
                                if(dr["Place"].ToString()=="Front")
                                    DragDropViewModel.Draw2DBarcodeWithBoder("2D BARCODE", FrontCVS, new Point(0, 0), "Front", barcode2d.Name, dr, datamembers2d);
                                else
                                    DragDropViewModel.Draw2DBarcodeWithBoder("2D BARCODE", BackCVS, new Point(0, 0), "Back", barcode2d.Name, dr, datamembers2d);
                                barcodeSeen = 1;
                                break;
                            case "BARCODE":
                                DesignControl barcode = new DesignControl();
                                barcode.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                PropertyDesignId =Convert.ToDecimal(dr["DesignId"]);
                                string datamembers = GetControlProp("Data").Replace("<", "").Replace(">", "");
                                valuefielsNames = datamembers;
                                barcode.SetBinding(DesignControl.TextProperty, new Binding("Barvalue") { Source = this, });
                                barcode.Name = "Ctr_" + dr["DesignId"].ToString();
                                barcode.Margin = new Thickness(2, 2, 2, 2);
                                barcode.VerticalAlignment = VerticalAlignment.Top;
                                barcode.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                ActiveControl.CurrentControl = barcode;
                                barcode.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty
                                    (barcode.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                if (dr["Place"].ToString() == "Front")
                                    DragDropViewModel.DrawBarcodeWithBoder("BARCODE", FrontCVS, new Point(0, 0), "Front",barcode.Name,dr,datamembers);
                                else
                                    DragDropViewModel.DrawBarcodeWithBoder("BARCODE", BackCVS, new Point(0, 0), "Back", barcode.Name, dr, datamembers);
                                barcodeSeen = 1;
                                break;
                            // A PHOTO gets an entry button in the image panel only when AllowInput
                            // is 1, but its canvas Image is always built. The Design_Image inside
                            // the button points at the canvas Image through Tag.
                            case "PHOTO":
                                Design_Image image = new Design_Image();
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    Button btnImg = new Button();
                                    image.Name = "Ctr_" + dr["DesignId"].ToString();
                                    image.Height = Convert.ToDouble(GetControlProp("Height"));
                                    image.Width = Convert.ToDouble(GetControlProp("Width"));
                                    // The placeholder comes from the noimg resource bitmap, whose
                                    // GDI handle from GetHbitmap is passed to
                                    // CreateSourceAndRelease.
                                    image.Source = new ImageBrush(CreateSourceAndRelease(Resource1.noimg.GetHbitmap())).ImageSource;
                                    btnImg.Content = image;
                                    if (MandRow != null)
                                        image.Mandatory = MandRow["PropertyValue"].ToString();
                                    btnImg.Click += new RoutedEventHandler(btn_Click);
                                    stp.Children.Add(btnImg);
                                    ((WrapPanel)LogicalTreeHelper.FindLogicalNode(grd, "wpanelImage")).Children.Add(stp);
                                }
                                Image imagectrl = new Image();
                                imagectrl.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                // The canvas copy is named Ctri_ plus the DesignId, which keeps it
                                // apart from the entry image's Ctr_ name so both can be found by
                                // name.
                                imagectrl.Name = "Ctri_" + dr["DesignId"].ToString();
                                imagectrl.Height = Convert.ToDouble(GetControlProp("Height"));
                                imagectrl.Width = Convert.ToDouble(GetControlProp("Width"));
                                Canvas.SetLeft(imagectrl, Convert.ToDouble(GetControlProp("Left")));
                                Canvas.SetTop(imagectrl, Convert.ToDouble(GetControlProp("Top")));
                                imagectrl.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                ActiveControl.CurrentControl = imagectrl;
                                Border border = new Border();
                                image.Tag = imagectrl;
                                imagectrl.ToolTip = dr["TypeName"].ToString();
                                image.ToolTip = dr["TypeName"].ToString();
                                // The handler is attached before DataContext is set. Assigning the
                                // placeholder source as DataContext therefore raises
                                // DataContextChanged for this image right away.
                                image.DataContextChanged += new DependencyPropertyChangedEventHandler(img_DataContextChanged);
                                image.DataContext = image.Source;
                                // sizes is declared in this switch section, but all sections share
                                // one scope. The SIGNATURE section reuses it, just as it reuses
                                // defaultViewimg and CApcom.
                                string sizes = GetControlProp("BorderThickness");
                                if (sizes != null && sizes != "")
                                {

                                    int top = 0;
                                    int bottom = 0;

                                    int left = 0;

                                    int right = 0;

                                    // A comma list is read as left, top, right, bottom, the same
                                    // order as Thickness, so "2,4,6,8" gives left 2, top 4, right
                                    // 6 and bottom 8. Parsing runs left, right, top, bottom and
                                    // stops at the first bad or absent entry, keeping earlier
                                    // values. So "2,4" leaves left 2 and the other three 0.
                                    if (sizes.Contains(','))
                                    {
                                        try
                                        {
                                            string[] bordersize = sizes.Split(',');
                                            left = int.Parse(bordersize[0]);
                                            right = int.Parse(bordersize[2]);
                                            top = int.Parse(bordersize[1]);
                                            bottom = int.Parse(bordersize[3]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        // A single number sets all four sides. A non-numeric value
                                        // is ignored, leaving all four at 0.
                                        try
                                        {
                                            left = Convert.ToInt32(sizes);

                                            right = Convert.ToInt32(sizes);
                                            top = Convert.ToInt32(sizes);
                                            bottom = Convert.ToInt32(sizes);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // With a border, the Border sits on the canvas at the
                                    // element's Left and Top with the full Height and Width, and
                                    // the Image becomes its child.
                                    border.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                    Canvas.SetLeft(border, Convert.ToDouble(GetControlProp("Left")));
                                    Canvas.SetTop(border, Convert.ToDouble(GetControlProp("Top")));
                                    Thickness t = new Thickness(left, top, right, bottom);
                                    border.BorderThickness = t;
                                    border.Height = Convert.ToDouble(GetControlProp("Height"));
                                    border.Width = Convert.ToDouble(GetControlProp("Width"));
                                    border.HorizontalAlignment = HorizontalAlignment.Center;
                                    SolidColorBrush bordercolor = new BrushConverter().ConvertFromString(GetControlProp("BorderBrush")) as SolidColorBrush;
                                    border.BorderBrush = bordercolor;
                                    border.Child = imagectrl;
                                    border.RenderTransformOrigin = new Point(0.5, 0.5);
                                    // CurrentImageBorder holds this border while
                                    // GetControlProperty runs. It is set back to null after the
                                    // ApplyCondition check.
                                    ActiveControl.CurrentImageBorder = border;
                                    imagectrl.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty
                                        (imagectrl.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                    // The picture shrinks by the border on each axis so it fits
                                    // inside. Height 120 and Width 100 with "2,4,6,8" give 108 by
                                    // 92, and the entry image is resized to match.
                                    imagectrl.Height = Convert.ToDouble(GetControlProp("Height")) - (top + bottom);
                                    imagectrl.Width = Convert.ToDouble(GetControlProp("Width")) - (left + right);
                                    image.Height = imagectrl.Height;
                                    image.Width = imagectrl.Width;
                                    // A ZIndex that is empty or not an integer is ignored, and the
                                    // element keeps the default z-order. The same holds for every
                                    // ZIndex read below.
                                    try
                                    {
                                            Panel.SetZIndex(border, Int32.Parse(dr["ZIndex"].ToString()));
                                    }
                                    catch { }
                                    if (dr["Place"].ToString() == "Front")
                                        FrontCVS.Children.Add(border);
                                    else
                                        BackCVS.Children.Add(border);
                                }
                                else
                                {
                                    // Without a border thickness the Image goes straight onto the
                                    // canvas, and the Border created above is placed on no canvas.
                                    imagectrl.RenderTransformOrigin = new Point(0.5, 0.5);
                                    imagectrl.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty
                                        (imagectrl.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                    try
                                    {
                                            Panel.SetZIndex(imagectrl, Int32.Parse(dr["ZIndex"].ToString()));
                                    }
                                    catch { }
                                    if (dr["Place"].ToString() == "Front")
                                        FrontCVS.Children.Add(imagectrl);
                                    else
                                        BackCVS.Children.Add(imagectrl);
                                }
                                // The element's ApplyCondition property is read from its property
                                // collection, and a value of YES registers the element through
                                // AddToConditionApply. If that property is absent or is not a
                                // ComboItem, CApcom is null and the row throws at ComboValue.
                                ICollectionView defaultViewimg = CollectionViewSource.GetDefaultView(imagectrl.GetValue(DragDropViewModel.CtrPCollection));
                                ComboItem CApcom = defaultViewimg.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("ApplyCondition")) as ComboItem;
                                if (CApcom.ComboValue == "YES")
                                    AddToConditionApply(defaultViewimg, border);
                                // Cleared at the end of the row so CurrentImageBorder does not
                                // keep this row's border.
                                ActiveControl.CurrentImageBorder = null;
                                break;
                            // SIGNATURE follows the PHOTO layout, using the signature resource as
                            // its placeholder. Its canvas copy, Tag link, DataContextChanged
                            // handler and SaveSignatureDefault call all require NonPrintEntry not
                            // to be 1. The entry button is still added for input rows either way.
                            case "SIGNATURE":
                                Design_Image signature = new Design_Image();
                                if (dr["AllowInput"].ToString() == "1")
                                {
                                    Button btnSign = new Button();
                                    signature.Name = "Ctr_" + dr["DesignId"].ToString();
                                    signature.Height = Convert.ToDouble(GetControlProp("Height"));
                                    signature.Width = Convert.ToDouble(GetControlProp("Width"));
                                    signature.Source = new ImageBrush(CreateSourceAndRelease(Resource1.signature.GetHbitmap())).ImageSource;
                                    if (MandRow != null)
                                        signature.Mandatory = MandRow["PropertyValue"].ToString();
                                    btnSign.Content = signature;
                                    btnSign.Click += new RoutedEventHandler(btn_Click);
                                    stp.Children.Add(btnSign);
                                    ((WrapPanel)LogicalTreeHelper.FindLogicalNode(grd, "wpanelImage")).Children.Add(stp);
                                }
                                if (dr["NonPrintEntry"].ToString() != "1")
                                {
                                    Image picbox = new Image();
                                    picbox.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                    picbox.Height = Convert.ToDouble(GetControlProp("Height"));
                                    picbox.Width = Convert.ToDouble(GetControlProp("Width"));
                                    Canvas.SetLeft(picbox, Convert.ToDouble(GetControlProp("Left")));
                                    Canvas.SetTop(picbox, Convert.ToDouble(GetControlProp("Top")));
                                    picbox.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                    ActiveControl.CurrentControl = picbox;
                                    Border bordered = new Border();
                                    signature.Tag = picbox;
                                    picbox.ToolTip = dr["TypeName"].ToString();
                                    signature.ToolTip = dr["TypeName"].ToString();
                                    signature.DataContextChanged += new DependencyPropertyChangedEventHandler(img_DataContextChanged);
                                    SaveSignatureDefault(dr["DesignId"].ToString());
                                    signature.DataContext = signature.Source;
                                    sizes = GetControlProp("BorderThickness");
                                    if (sizes != null && sizes != "")
                                    {
                                        int top = 0;
                                        int bottom = 0;

                                        int left = 0;

                                        int right = 0;

                                        // Same parsing as for PHOTO: left, top, right and bottom
                                        // from a comma list, or one number for all sides, stopping
                                        // at the first failure.
                                        if (sizes.Contains(','))
                                        {
                                            try
                                            {
                                                var bordersize = sizes.Split(',');
                                                left = int.Parse(bordersize[0]);
                                                right = int.Parse(bordersize[2]);
                                                top = int.Parse(bordersize[1]);
                                                bottom = int.Parse(bordersize[3]);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                left = Convert.ToInt32(sizes);

                                                right = Convert.ToInt32(sizes);

                                                top = Convert.ToInt32(sizes);
                                                bottom = Convert.ToInt32(sizes);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        bordered.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                        // The picture is sized to fit inside the border and offset
                                        // by the left and top widths, so Left 10, Top 20 and
                                        // "2,4,6,8" give 12 and 24. Once the picture becomes the
                                        // Border's child, though, only the Border's own Left and
                                        // Top decide where it appears.
                                        picbox.Height = Convert.ToDouble(GetControlProp("Height")) - (top + bottom);
                                        picbox.Width = Convert.ToDouble(GetControlProp("Width")) - (left + right);
                                        Canvas.SetLeft(picbox, Convert.ToDouble(GetControlProp("Left")) + left);
                                        Canvas.SetTop(picbox, Convert.ToDouble(GetControlProp("Top")) + top);
                                        Canvas.SetLeft(bordered, Convert.ToDouble(GetControlProp("Left")));
                                        Canvas.SetTop(bordered, Convert.ToDouble(GetControlProp("Top")));
                                        Thickness t = new Thickness(left, top, right, bottom);
                                        bordered.BorderThickness = t;
                                        bordered.Height = Convert.ToDouble(GetControlProp("Height"));
                                        bordered.Width = Convert.ToDouble(GetControlProp("Width"));
                                        SolidColorBrush bordercolor = new BrushConverter().ConvertFromString(GetControlProp("BorderBrush")) as SolidColorBrush;
                                        bordered.BorderBrush = bordercolor;
                                        bordered.Child = picbox;
                                        bordered.RenderTransformOrigin = new Point(0.5, 0.5);
                                        ActiveControl.CurrentImageBorder = bordered;
                                        // The Ctri_ name is given only in this bordered branch, so
                                        // an unbordered signature picture stays unnamed.
                                        picbox.Name = "Ctri_" + dr["DesignId"].ToString();
                                        picbox.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty
                                            (picbox.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                        picbox.Height = Convert.ToDouble(GetControlProp("Height")) - (top + bottom);
                                        picbox.Width = Convert.ToDouble(GetControlProp("Width")) - (left + right);

                                        signature.Height = picbox.Height;
                                        signature.Width = picbox.Width;

                                        try
                                        {
                                                Panel.SetZIndex(bordered, Int32.Parse(dr["ZIndex"].ToString()));
                                        }
                                        catch { }
                                        if (dr["Place"].ToString() == "Front")
                                            FrontCVS.Children.Add(bordered);
                                        else
                                            BackCVS.Children.Add(bordered);
                                    }
                                    else
                                    {
                                        picbox.RenderTransformOrigin = new Point(0.5, 0.5);
                                        picbox.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty
                                            (picbox.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                        if (dr["Place"].ToString() == "Front")
                                            FrontCVS.Children.Add(picbox);
                                        else
                                            BackCVS.Children.Add(picbox);
                                    }
                                    // As with PHOTO, an absent or non-ComboItem ApplyCondition
                                    // property makes the row throw at ComboValue.
                                    defaultViewimg = CollectionViewSource.GetDefaultView(picbox.GetValue(DragDropViewModel.CtrPCollection));
                                    CApcom = defaultViewimg.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("ApplyCondition")) as ComboItem;
                                    if (CApcom.ComboValue == "YES")
                                        AddToConditionApply(defaultViewimg, bordered);
                                    ActiveControl.CurrentImageBorder = null;
                                }
                                break;
                            // ELLIPSE, RECTANGLE and LINE share one pattern. Size and position
                            // come from the properties, the stroke is black with width 1, and the
                            // type and property collection are attached. Then the ZIndex is
                            // applied and the face is chosen by Place.
                            case "ELLIPSE":
                                EllipseControl elipse = new EllipseControl();
                                elipse.Name = "Ctr_" + dr["DesignId"].ToString();
                                elipse.RenderTransformOrigin = new Point(0.5, 0.5);
                                elipse.Height = Convert.ToDouble(GetControlProp("Height"));
                                elipse.Width = Convert.ToDouble(GetControlProp("Width"));
                                elipse.EllipseStroke = new SolidColorBrush(Colors.Black);
                                elipse.StrokeThickness = 1;
                                Canvas.SetLeft(elipse, Convert.ToDouble(GetControlProp("Left")));
                                Canvas.SetTop(elipse, Convert.ToDouble(GetControlProp("Top")));
                                elipse.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                ActiveControl.CurrentControl = elipse;
                                elipse.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(elipse.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                elipse.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                try
                                {
                                        Panel.SetZIndex(elipse, Int32.Parse(dr["ZIndex"].ToString()));
                                }
                                catch { }
                                if (dr["Place"].ToString() == "Front")
                                    FrontCVS.Children.Add(elipse);
                                else
                                    BackCVS.Children.Add(elipse);
                                break;
                            case "RECTANGLE":
                                RectangleControl rectangle = new RectangleControl();
                                rectangle.Name = "Ctr_" + dr["DesignId"].ToString();
                                rectangle.RenderTransformOrigin = new Point(0.5, 0.5);
                                rectangle.Height = Convert.ToDouble(GetControlProp("Height"));
                                rectangle.Width = Convert.ToDouble(GetControlProp("Width"));
                                rectangle.RectangleStroke = new SolidColorBrush(Colors.Black);
                                rectangle.StrokeThickness = 1;
                                Canvas.SetLeft(rectangle, Convert.ToDouble(GetControlProp("Left")));
                                Canvas.SetTop(rectangle, Convert.ToDouble(GetControlProp("Top")));
                                rectangle.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                ActiveControl.CurrentControl = rectangle;
                                rectangle.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(rectangle.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                rectangle.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                try
                                {
                                        Panel.SetZIndex(rectangle, Int32.Parse(dr["ZIndex"].ToString()));
                                }
                                catch { }
                                if (dr["Place"].ToString() == "Front")
                                    FrontCVS.Children.Add(rectangle);
                                else
                                    BackCVS.Children.Add(rectangle);
                                break;
                            case "LINE":
                                LineControl line = new LineControl();
                                line.Name = "Ctr_" + dr["DesignId"].ToString();
                                line.RenderTransformOrigin = new Point(0.5, 0.5);
                                line.Height = Convert.ToDouble(GetControlProp("Height"));
                                line.Width = Convert.ToDouble(GetControlProp("Width"));
                                line.LineStroke = new SolidColorBrush(Colors.Black);
                                line.StrokeThickness = 1;
                                Canvas.SetLeft(line, Convert.ToDouble(GetControlProp("Left")));
                                Canvas.SetTop(line, Convert.ToDouble(GetControlProp("Top")));
                                line.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                ActiveControl.CurrentControl = line;
                                line.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(line.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                line.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                try
                                {
                                    Panel.SetZIndex(line, Int32.Parse(dr["ZIndex"].ToString()));
                                }
                                catch { }
                                if (dr["Place"].ToString() == "Front")
                                    FrontCVS.Children.Add(line);
                                else
                                    BackCVS.Children.Add(line);
                                break;
                            // The magnetic stripe is a read-only black TextBox. It has no
                            // ControlType or property collection, so it takes no part in the
                            // ApplyCondition check.
                            case "MAGNETIC STRIPE":
                                TextBox magstripe = new TextBox();
                                magstripe.IsReadOnly = true;
                                Canvas.SetLeft(magstripe, Convert.ToDouble(GetControlProp("Left")));
                                Canvas.SetTop(magstripe, Convert.ToDouble(GetControlProp("Top")));
                                magstripe.Height = Convert.ToDouble(GetControlProp("Height"));
                                magstripe.Width = Convert.ToDouble(GetControlProp("Width"));
                                // A Position of TOP or BOTTOM overrides one coordinate: a stripe
                                // wider than it is tall moves vertically, any other moves
                                // horizontally. BOTTOM uses the front canvas size on either face,
                                // so on a canvas 204 high a horizontal stripe goes to top 149. Any
                                // other Position keeps Left and Top from the properties.
                                switch (GetControlProp("Position"))
                                {
                                    case "TOP":
                                        if (magstripe.Height < magstripe.Width)
                                        {
                                            Canvas.SetTop(magstripe,  15);
                                        }
                                        else
                                        {
                                            Canvas.SetLeft(magstripe, 15);
                                            
                                        }
                                        break;
                                    case "BOTTOM":
                                        if (magstripe.Height < magstripe.Width)
                                        {
                                            Canvas.SetTop(magstripe, FrontCVS.Height-55);
                                        }
                                        else
                                        {
                                            Canvas.SetLeft(magstripe, FrontCVS.Width - 55);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                magstripe.Background = Brushes.Black;
                                magstripe.Name = "Ctr_" + dr["DesignId"].ToString();
                                magstripe.TextChanged += new TextChangedEventHandler(txt_TextChanged);
                                magstripe.LostFocus += new RoutedEventHandler(txt_LostFocus);
                                magstripe.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                if (dr["Place"].ToString() == "Front")
                                {
                                    FrontCVS.Children.Add(magstripe);
                                    // magposition records the face in lower case, front or back,
                                    // for the last magnetic stripe row processed.
                                    magposition = "front";
                                }
                                else
                                {
                                    BackCVS.Children.Add(magstripe);
                                    magposition = "back";
                                }
                                break;
                            // A smart card shows a fixed 50 by 45 icon and makes SmartCardVisible
                            // visible. dtSmartCardCntrls is replaced for each smart card row, so
                            // after the loop it describes only the last one.
                            case "SMART CARD":
                                SmartCardVisible = Visibility.Visible;
                                Image smartcard = new Image();
                                smartcard.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                smartcard.Source = new ImageBrush(CreateSourceAndRelease(Resource1.smartcard.GetHbitmap())).ImageSource;
                                Canvas.SetLeft(smartcard, Convert.ToDouble(GetControlProp("Left")));
                                Canvas.SetTop(smartcard, Convert.ToDouble(GetControlProp("Top")));
                                smartcard.Height = 45;
                                smartcard.Width = 50;
                                smartcard.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                                smartcard.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                                ActiveControl.CurrentControl = smartcard;
                                ActiveControl.CurrentControl = smartcard;
                                smartcard.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(smartcard.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                                ICollectionView smartCardProps = CollectionViewSource.GetDefaultView(smartcard.GetValue(DragDropViewModel.CtrPCollection));
                                dtSmartCardCntrls = new DataTable();
                                dtSmartCardCntrls.Columns.Add("FieldName");
                                dtSmartCardCntrls.Columns.Add("FieldValue");
                                dtSmartCardCntrls.Columns.Add("BlockNo");
                                dtSmartCardCntrls.Columns.Add("Sector");
                                ControlViewModel dataFieldProp = smartCardProps.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("DataField"));
                                // DataField is a comma list, and each entry yields a field name, a
                                // sector and a block. For "[Sector 2][Block 1]<Name>", the name is
                                // the text after the last < with > removed, giving Name. Removing
                                // "[Sector " and splitting on ] gives 2, [Block 1 and <Name>, so
                                // Sector is 2 and BlockNo is 1. An entry with no ] throws at index
                                // 1 and skips the row.
                                if (!((DataFieldItem)dataFieldProp).TextValue.Equals(""))
                                {
                                    string scardtext = ((DataFieldItem)dataFieldProp).TextValue;
                                    char[] delimiter = new char[] { ',' };
                                    string[] scardarr = scardtext.Split(delimiter);

                                    for (int i = 0; i < scardarr.Length; i++)
                                    {
                                        String BlockField = scardarr[i];

                                        DataRow drow = dtSmartCardCntrls.NewRow();
                                        drow["FieldName"] = BlockField.Substring(BlockField.LastIndexOf('<') + 1).Replace(">", "");
                                        drow["FieldValue"] = "";
                                        drow["BlockNo"] = BlockField.Replace("[Sector ", "").Split(']')[1].Replace("[Block ", "").Split(']')[0];
                                        drow["Sector"] = BlockField.Replace("[Sector ", "").Split(']')[0];
                                        dtSmartCardCntrls.Rows.Add(drow);

                                    }
                                }
                                if (dr["Place"].ToString() == "Front")
                                {
                                    FrontCVS.Children.Add(smartcard);
                                }
                                else
                                    BackCVS.Children.Add(smartcard);
                                break;
                            default:
                                break;
                        }

                        // The canvas preview is built for the six text-like types. It is a
                        // read-only, non-focusable DesignControl whose FieldName is the label text
                        // chosen above.
                        if (((dr["TypeName"].ToString() == "TEXT") || (dr["TypeName"].ToString() == "STATIC TEXT") || (dr["TypeName"].ToString() == "DATE") ||
                            (dr["TypeName"].ToString() == "AUTO NUMBER") || (dr["TypeName"].ToString() == "LIST") || (dr["TypeName"].ToString() == "LOGO")) && ((dr["TypeName"].ToString() != "BARCODE")))
                        {
                            DesignControl rdtext = new DesignControl();
                            rdtext.SetValue(UniqueNameProperty, dr["ControlUniqueName"].ToString());
                            rdtext.IsReadOnly = true;
                            rdtext.Focusable = false;
                            rdtext.FieldName = name;
                            // STATIC TEXT shows its fixed Text. Wrap becomes WrapWithOverflow, so
                            // a word too long for the width runs past the edge instead of being
                            // broken.
                            if (dr["TypeName"].ToString() == "STATIC TEXT")
                            {
                                rdtext.Text = GetControlProp("Text");
                                if (rdtext.TextWrapping == TextWrapping.Wrap)
                                    rdtext.TextWrapping = TextWrapping.WrapWithOverflow;
                            }
                            // The AUTO NUMBER preview starts from the Number property, not from
                            // the computed next value shown in the input box.
                            if (dr["TypeName"].ToString() == "AUTO NUMBER")
                                rdtext.Text = GetControlProp("Number");
                            rdtext.RenderTransformOrigin = new Point(0.5, 0.5);
                            // Only the width comes from the properties. The height stays automatic
                            // except for LOGO, which sets it below.
                            rdtext.Width = Convert.ToDouble(GetControlProp("Width"));
                            Canvas.SetLeft(rdtext, Convert.ToDouble(GetControlProp("Left")));
                            Canvas.SetTop(rdtext, Convert.ToDouble(GetControlProp("Top")));
                            rdtext.SetValue(DragDropViewModel.ControlType, dr["TypeName"].ToString());
                            ActiveControl.CurrentControl = rdtext;
                            rdtext.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(rdtext.GetValue(DragDropViewModel.ControlType).ToString(), Convert.ToInt64(dr["DesignId"])));
                            ICollectionView defaultView = CollectionViewSource.GetDefaultView(rdtext.GetValue(DragDropViewModel.CtrPCollection));
                            if (dr["TypeName"].ToString() == "LOGO")
                            {
                                // A LOGO whose BackgroundImage path does not exist on disk first
                                // gets a type-based background from UtilityFunctions. The image
                                // stored for the element is decoded further down.
                                ControlViewModel logoimagepath = defaultView.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("BackgroundImage"));
                                if (logoimagepath != null && !File.Exists(((FileItem)logoimagepath).SelectedPath))
                                {
                                    rdtext.Background = UtilityFunctions.GetImageBackground(rdtext.GetValue(DragDropViewModel.ControlType).ToString());
                                    using (DataTable dtlogoimage = ConnectionHelper.ExecuteDataTable("select extras from Design_Property where DesignId=" + Convert.ToInt64(dr["DesignId"]) + " and TypeDetId=124"))
                                    {
                                        if (dtlogoimage.Rows.Count > 0)
                                        {
                                            var imgbrush = new ImageBrush();
                                            imgbrush.ImageSource = Base64ToImage(dtlogoimage.Rows[0][0].ToString());
                                        }
                                    }
                                }
                                rdtext.Height = Convert.ToDouble(GetControlProp("Height"));
                                ControlViewModel logostrech = defaultView.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Stretch"));
                                // The logo's Stretch value is encoded in the name. For example,
                                // "dc_Txt_Uniform_12". The "Field_" naming further down keeps this
                                // name because it renames only when the name is empty.
                                if (logoimagepath != null)
                                    rdtext.Name = "dc_Txt_" + ((ComboItem)logostrech).ComboValue + "_" + dr["DesignId"].ToString();
                                ControlViewModel logoimagepath2 = defaultView.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("BackgroundImage"));
                                if (logoimagepath2 != null && !File.Exists(((FileItem)logoimagepath2).SelectedPath))
                                {
                                    txt.Background = UtilityFunctions.GetImageBackground(rdtext.GetValue(DragDropViewModel.ControlType).ToString());
                                    using (DataTable dtlogoimage = ConnectionHelper.ExecuteDataTable("select extras from Design_Property where DesignId=" + Convert.ToInt64(dr["DesignId"]) + " and TypeDetId=124"))
                                    {
                                        if (dtlogoimage.Rows.Count > 0)
                                        {
                                            try
                                            {
                                                // Failures while decoding the stored value through
                                                // Base64ToImage or reading the Stretch setting are
                                                // swallowed, leaving the type-based background in
                                                // place.
                                                var logoImage = Base64ToImage(dtlogoimage.Rows[0][0].ToString());
                                                ImageBrush logobrush = new ImageBrush();
                                                ControlViewModel stretchlogo = defaultView.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Stretch"));
                                                // Uniform, UniformToFill, Fill and None map to the
                                                // matching WPF Stretch values. Any other value keeps
                                                // the ImageBrush default, Fill.
                                                if (((ComboItem)stretchlogo).ComboValue.Equals("Uniform"))
                                                    logobrush.Stretch = Stretch.Uniform;
                                                else if (((ComboItem)stretchlogo).ComboValue.Equals("UniformToFill"))
                                                    logobrush.Stretch = Stretch.UniformToFill;
                                                else if (((ComboItem)stretchlogo).ComboValue.Equals("Fill"))
                                                    logobrush.Stretch = Stretch.Fill;
                                                else if (((ComboItem)stretchlogo).ComboValue.Equals("None"))
                                                    logobrush.Stretch = Stretch.None;
                                                logobrush.ImageSource = logoImage;
                                                // The brush replaces the background only when the
                                                // first column of the first design row is non-empty.
                                                if (!ds.Tables[0].Rows[0][0].ToString().Equals(""))
                                                    rdtext.Background = logobrush;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }

                            if (dr["TypeName"].ToString() == "AUTO NUMBER")
                            {
                           
                                rdtext.Tag = "AUTO NUMBER";
                                // Auto number previews are marked by Tag, and their name is fixed
                                // here rather than by the empty-name fallback further down.
                                rdtext.Name = "Field_" + dr["DesignId"].ToString();
                            }
                            // Every preview, whatever its type, reports text changes through
                            // t_TextChanged.
                            rdtext.TextChanged += new TextChangedEventHandler(t_TextChanged);
                            if (dr["TypeName"].ToString() == "DATE")
                            {
                                PropertyDesignId =Convert.ToDecimal(dr["DesignId"]);
                                // A DATE preview carries its display format in Tag: the Format
                                // property, or CustomFormat when Format is Custom. An input
                                // picker, when one exists, points at the preview through its own
                                // Tag.
                                rdtext.Tag = GetControlProp("Format");
                                if (rdtext.Tag.Equals("Custom"))
                                    rdtext.Tag = GetControlProp("CustomFormat");
                                if (dp != null)
                                    dp.Tag = rdtext;
                                rdtext.Name = "Field_" + dr["DesignId"].ToString();
                            }
                            else if (dr["TypeName"].ToString() == "LIST")
                            {
                                // The LIST preview starts empty, matching the blank first item
                                // added to an input combo, and the combo's Tag points at it.
                                rdtext.Text = string.Empty;
                                cmb.Tag = rdtext;
                                rdtext.Name = "Field_" + dr["DesignId"].ToString();
                            }
                            else
                            {
                                // txt and cmb are never null in this block, because every type
                                // allowed into it created both in the first switch group.
                                if (rdtext.Name.Equals(""))
                                    rdtext.Name = "Field_" + dr["DesignId"].ToString();
                                txt.Tag = rdtext;
                                rdtext.Text = rdtext.Text;
                            }
                            // ApplyCondition is checked here as it is for pictures. If the
                            // property is absent, the row throws at this point: after the preview
                            // has been linked, but before it is placed on a canvas.
                            ICollectionView defaultViewsmt = CollectionViewSource.GetDefaultView(rdtext.GetValue(DragDropViewModel.CtrPCollection));
                            ComboItem CApcons = defaultViewsmt.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("ApplyCondition")) as ComboItem;
                            if (CApcons.ComboValue == "YES")
                                AddToConditionApply(defaultViewsmt, rdtext);
                            try
                            {
                                    Panel.SetZIndex(rdtext, Int32.Parse(dr["ZIndex"].ToString()));
                            }
                            catch { }
                            // A NonPrintEntry of 1 keeps the preview off both canvases, though its
                            // input control and Tag link are still created.
                            if (dr["NonPrintEntry"].ToString() != "1")
                            {
                                if (dr["Place"].ToString() == "Front")
                                    FrontCVS.Children.Add(rdtext);
                                else
                                    BackCVS.Children.Add(rdtext);
                            }
                        }
                        // Once any barcode row has been seen, barcodeSeen stays 1.
                        // GetBarcodeFieldIDS therefore runs after that row and after every row
                        // that follows it.
                        if (barcodeSeen.Equals(1))
                            GetBarcodeFieldIDS();
                    }
                    catch (Exception ee) {}
                }
                // ClearControls runs once, after every row has been processed, whether or not some
                // rows failed.
                ClearControls();
            }
            catch (Exception ee)
            {
                // A failed load (for example a card with no settings row) is reported instead of
                // leaving a half-built form without a word.
                MessageBox.Show(ee.Message);
            }
        }
    }
}
