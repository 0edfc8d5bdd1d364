/*
 * Loads the records of the selected card into the data-entry list view and keeps a barcode value
 * and conditional visibility in step with the entry controls. OnViewData fetches the rows and
 * calls SetTableHeader, which rebuilds the grid columns and refills imgcolumns. Only then are
 * image bytes written to PNG files and replaced by their paths. GetBarcodeFieldIDS maps the field
 * names in valuefielsNames to design ids in valuefielsId and sizes barcodevalues, so it must run
 * before GetBarcodeString. The date and combo handlers fill barcode slots through
 * GetBarcodeString, and the combo handler also applies the CApply rules that AddToConditionApply
 * records.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using AC.AvalonControlsLibrary.Controls;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;

#endregion

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        #region METHODS
        /// <summary>
        /// To Bind the Dataetry grid based on the selected Record
        /// </summary>
        private void OnViewData()
        {
            try
            {
                // The card id is read from the first column of the selected row. If that value is
                // not numeric, the conversion throws, the outer catch ends the method, and the
                // list view keeps its previous items.
                long CardId = Convert.ToInt64(SelectedView.Row[0]);
                DataTable CardViews = DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType);

                // totalrecords is set before any other step, so an empty result still reports 0.
                DEntry.totalrecords = CardViews.Rows.Count;
                // An empty result still builds the columns, so the grid shows headers with no
                // rows. It returns before image conversion and before the first-record move, and
                // moverecord is not reset on this path.
                if (CardViews.Rows.Count < 1)
                {
                    SetTableHeader(CardId, CardViews);
                    DataEntryForm.listview.ItemsSource = CardViews.DefaultView;
                    return;
                }

                SetTableHeader(CardId, CardViews);
                // count numbers the temporary PNG files across all rows and image columns, so each
                // converted cell gets its own file. For example, three rows with one image column
                // give 0.png, 1.png and 2.png. Files left by an earlier load with the same numbers
                // are overwritten.
                int count = 0;
                // imgcolumns was just rebuilt by SetTableHeader as comma-separated
                // "Field_<DesignId>" names of image-type columns; empty means there is nothing to
                // convert.
                if (!imgcolumns.Equals(""))
                {
                    foreach (DataRow dr in CardViews.Rows)
                    {
                        // Each name is used as a column name on the row; the dr[img] lookup on the
                        // next line is outside the inner try, so a missing column ends the whole
                        // method through the outer catch.
                        foreach (var img in imgcolumns.Split(','))
                        {
                            // Only cells holding raw bytes are converted; DBNull or any other
                            // value is left as it is.
                            if (dr[img].GetType().Name == "Byte[]")
                            {
                                try
                                {
                                    // The bytes are decoded with System.Drawing and saved as PNG
                                    // under TempImgs in the startup folder. If decoding or saving
                                    // fails, the inner catch leaves the bytes in the cell and
                                    // count does not advance.
                                    using (var ms = new MemoryStream((byte[])dr[img]))
                                    {
                                        using (var tn = new System.Drawing.Bitmap(ms))
                                        {
                                            tn.Save(System.Windows.Forms.Application.StartupPath + "\\TempImgs\\" + count + ".png");
                                        }
                                    }

                                    // The cell now holds the file path, which the image cell
                                    // template built in SetTableHeader binds as its Source.
                                    dr[img] = System.Windows.Forms.Application.StartupPath + "\\TempImgs\\" + count + ".png";
                                    count++;
                                }
                                catch { }
                            }
                        }
                    }
                }


                // Binding happens after conversion so the templates read file paths rather than
                // byte arrays.
                DataEntryForm.listview.ItemsSource = CardViews.DefaultView;
                // A value other than -1 asks for a jump to the first record. Resetting it to -1
                // afterwards means later loads do not jump unless it is set again.
                if (moverecord != -1) onFirstRecord(DataEntryForm.grdDataEntry);
                moverecord = -1;
                return;

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Rebuilds the GridView columns from the loaded table and resets dtSrc to an empty table
        /// with the same visible column names (default type, no rows). It also rebuilds imgcolumns,
        /// which OnViewData reads right after this call.
        /// </summary>
        private void SetTableHeader(long CardId, DataTable cardRecordsTable)
        {
            dtSrc = new DataTable();

            // Columns and imgcolumns are cleared first so that repeated loads do not stack columns
            // or keep image names from a previous card.
            DataEntryForm.Grv.Columns.Clear();
            imgcolumns = "";
            // The Select column's checkbox binds two-way to IsCheckedDBCustom. IsHitTestVisible is
            // false, so clicking the cell does not toggle it through this template.
            System.IO.MemoryStream emptyfalsexaml = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">                                                        
                                                     <CheckBox IsChecked=""{Binding IsCheckedDBCustom, Mode = TwoWay }"" IsHitTestVisible=""False"" /></DataTemplate>"));

            var emptytemplatefalse = (DataTemplate)XamlReader.Load(emptyfalsexaml);

            // Select is always added first, before any data column, with width 50.
            DataEntryForm.Grv.Columns.Add(new GridViewColumn { Header = "Select", Width = 50, CellTemplate = emptytemplatefalse });

            try
            {
                string header = "";

                foreach (DataColumn dc in cardRecordsTable.Columns)
                {
                    // Columns whose names contain Field_Bg_ or Field_ImgType_ get no grid column
                    // and are not added to dtSrc.
                    if (!dc.ColumnName.Contains("Field_Bg_") && !dc.ColumnName.Contains("Field_ImgType_"))
                    {
                        // Names with an underscore are treated as designed fields. The part after
                        // the first underscore is the lookup key, so "Field_12" looks up "12".
                        // Names without one, such as RecId or AddedDate, go to the else branch.
                        if (dc.ColumnName.Contains("_"))
                        {
                            try
                            {
                                // Field metadata is queried once for each such column, and only
                                // the first returned row is used.
                                using (DataTable fieldRows = DataEntryModel.GetRecordFieldNames(CardId, dc.ColumnName.Split('_')[1]))
                                {

                                    // If the metadata lookup returns no rows, the column is left
                                    // out of both the grid and dtSrc.
                                    if (fieldRows.Rows.Count > 0)
                                    {
                                        // None of the fixed names tested here contain an
                                        // underscore, and only names with one reach this branch,
                                        // so the header comes from the first row's PropertyValue.
                                        header = dc.ColumnName.Equals("RecId") ? "Record Id" : dc.ColumnName.Equals("AddedDate") ? "Added Date" : dc.ColumnName.Equals("AddedBy") ? "Added By" : dc.ColumnName.Equals("ModifiedDate") ? "Modified Date" : dc.ColumnName.Equals("Modified By") ? "ModifiedBy" : dc.ColumnName.Equals("Printed") ? "Print Count" : fieldRows.Rows[0]["PropertyValue"].ToString();

                                        // TypeID "3" selects the image cell template; every other
                                        // type gets the text template.
                                        if (fieldRows.Rows[0]["TypeID"].ToString().Equals("3"))
                                        {
                                            // The template is made per column by replacing the
                                            // placeholder with the column name, giving an async
                                            // Image Source binding to that column's value.
                                            System.IO.MemoryStream imageTemplateXaml = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
                                                        
                                                     <Image  Source = ""{Binding PHOTO$$$$, IsAsync=True}""  Cursor=""Hand"" Width=""40"" Height=""40"" ToolTip=""PHOTO"" /> </DataTemplate>".Replace("PHOTO$$$$", dc.ColumnName)));
                                            var imageTemplate = (DataTemplate)XamlReader.Load(imageTemplateXaml);
                                            DataEntryForm.Grv.Columns.Add(new GridViewColumn { Header = header, Width = 100, CellTemplate = imageTemplate });

                                            // The name appended is built from DesignId, not taken
                                            // from dc.ColumnName, so OnViewData finds the cell
                                            // only when the two agree. For example, image fields
                                            // with DesignId 7 and then 9 give "Field_7,Field_9".
                                            imgcolumns = imgcolumns + (imgcolumns == "" ? "" : ",") + "Field_" + fieldRows.Rows[0]["DesignId"].ToString();
                                        }
                                        else
                                        {
                                            // The text template binds a TextBlock to the column by
                                            // the same placeholder replacement, inside a fixed
                                            // 100-wide border.
                                            System.IO.MemoryStream textTemplateXaml = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""                                                                             
                                                                 xmlns:c=""clr-namespace:MyApp.Converters;assembly=MyApp"">
                                                           <Border  HorizontalAlignment=""Stretch"" BorderBrush=""#FF000000""  Width=""100"" BorderThickness=""0,0,0,0"" Margin=""0,0,0,0"">
                                                <StackPanel Margin=""0,0,0,0"">
                                                <TextBlock Text=""{Binding MySpecialBinding}""/>
                                                 </StackPanel>
                                                    </Border>
                                              </DataTemplate>".Replace("MySpecialBinding", dc.ColumnName)));
                                            var textTemplate = (DataTemplate)XamlReader.Load(textTemplateXaml);
                                            DataEntryForm.Grv.Columns.Add(new GridViewColumn { Header = header, Width = 100, CellTemplate = textTemplate });
                                        }
                                        // dtSrc receives only the column name, so its column is of
                                        // the default string type.
                                        dtSrc.Columns.Add(new DataColumn { ColumnName = dc.ColumnName });
                                    }
                                }
                            }
                            catch (Exception) { };
                        }
                        else
                        {
                            // Fixed system columns get friendly headers. Other names without an
                            // underscore are shown padded with spaces, so "Status" becomes "
                            // Status ".
                            header = dc.ColumnName.Equals("RecId") ? "Record Id" : dc.ColumnName.Equals("AddedDate") ? "Added Date" : dc.ColumnName.Equals("AddedBy") ? "Added By" : dc.ColumnName.Equals("ModifiedDate") ? "Modified Date" : dc.ColumnName.Equals("ModifiedBy") ? "Modified By" : dc.ColumnName.Equals("Printed") ? "Print Count" : "  " + dc.ColumnName + " ";
                            // The IsCheckedDBCustom column is added with width 0, so its value
                            // stays bound in the grid but takes no visible space.
                            if (dc.ColumnName.Contains("IsCheckedDBCustom"))
                            {
                                DataEntryForm.Grv.Columns.Add(new GridViewColumn
                                {
                                    Header = header,
                                    Width = 0,
                                    DisplayMemberBinding = new Binding(dc.ColumnName),
                                });
                            }
                            else
                            {
                                DataEntryForm.Grv.Columns.Add(new GridViewColumn
                                {
                                    Header = header,
                                    Width = 100,
                                    DisplayMemberBinding = new Binding(dc.ColumnName),
                                });
                            }
                            // dtSrc ends up with one column for each grid column except Select.
                            dtSrc.Columns.Add(new DataColumn { ColumnName = dc.ColumnName });
                        }
                    }
                }
            }
            catch (Exception) { };
        }

        public BitmapSource ConvertByteArrayToBitMapImage(byte[] imageByteArray)
        {
            using (MemoryStream tempStream = new MemoryStream())
            {
                System.Drawing.Image im = System.Drawing.Image.FromFile("C:\\hr.jpg");
                im.Save(tempStream, im.RawFormat);
                byte[] imgdata = tempStream.ToArray();

                Stream stream = new MemoryStream(imgdata, false);
                JpegBitmapDecoder jpgDecoder = new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                BitmapSource returnBitmapSource = jpgDecoder.Frames[0];
                // BitmapCacheOption.OnLoad makes the decoder read the whole stream when it is
                // created, so the stream can be closed before the frame is returned.
                stream.Close();

                return returnBitmapSource;
            }
        }

        private void SaveSignatureDefault(string designid)
        {

        }

        /// <summary>
        /// Builds a barcode element from a design row: a StackPanel holding a BarcodePanel and a
        /// small caption, both showing TypeName. The panel is tagged with control type, property
        /// collection and design id. The row must supply ControlUniqueName, TypeName, DesignId and
        /// Place.
        /// </summary>
        private static void LoadBarcode(Canvas canDrop, DataRow dr, Canvas canBack)
        {
            StackPanel stkpanel = new StackPanel();
            BarcodePanel barcodepanel = new BarcodePanel();
            stkpanel.Name = dr["ControlUniqueName"].ToString();
            barcodepanel.Data = dr["TypeName"].ToString();
            barcodepanel.Cursor = Cursors.SizeAll;
            stkpanel.SetValue(DragDropViewModel.ControlType, "BARCODE");
            // A centred render-transform origin makes any rotation or scale applied later pivot
            // around the middle of the panel.
            stkpanel.RenderTransformOrigin = new Point(0.5, 0.5);
            stkpanel.Children.Add(barcodepanel);
            stkpanel.VerticalAlignment = VerticalAlignment.Center;
            stkpanel.HorizontalAlignment = HorizontalAlignment.Center;

            stkpanel.Children.Add(new TextBlock
            {
                TextAlignment = TextAlignment.Center,
                Text = dr["TypeName"].ToString(),
                FontSize = 6
            });

            ActiveControl.CurrentControl = stkpanel;
            stkpanel.SetValue(DragDropViewModel.CtrPCollection, ControlViewModel.GetControlProperty(dr["TypeName"].ToString(), Convert.ToInt64(dr["DesignId"])));

            stkpanel.SetValue(DragDropViewModel.DesignId, Convert.ToInt64(dr["DesignId"]));
            // Only the exact text "Front" places the panel on the front canvas; any other Place
            // value, including empty, puts it on the back canvas.
            if (dr["Place"].ToString() == "Front")
                canDrop.Children.Add(stkpanel);
            else
                canBack.Children.Add(stkpanel);
        }




        /// <summary>
        /// Reads the Condition, ConditionField and ConditionValue items from the property
        /// collection and records a visibility rule for the sender. Each item must exist and be of
        /// the cast type; otherwise FirstOrDefault yields null and the member access throws to the
        /// caller, as there is no catch here.
        /// </summary>
        public void AddToConditionApply(ICollectionView icv, object sender)
        {
            string condition = ((ComboItem)(icv.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Condition"))).ComboValue.ToString();
            string conditionField = ((CListItem)(icv.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("ConditionField"))).ComboValue.ToString();
            string conditionValue = ((TextItem)(icv.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("ConditionValue"))).TextValue.ToString();
            // The sender's unique name becomes ApplyField, the element that cmb_SelectionChanged
            // later shows or hides by name.
            string applyField = ((DependencyObject)sender).GetValue(UniqueNameProperty).ToString();

            // "Display Object Only If" hides the element at once, so it stays hidden until a
            // matching combo value shows it. For "Do Not Display Object If", the current
            // visibility is left unchanged.
            if (condition == "Display Object Only If")
                ((UIElement)sender).Visibility = Visibility.Hidden;
            // Rules are appended without a duplicate check; the same rule added twice is evaluated
            // twice.
            CApply.Add(new ConditionApply
            {
                ApplyField = applyField,
                Condition = condition,
                Field = conditionField,
                Value = conditionValue
            }
                );

        }


        #region Barcode
        public decimal PropertyDesignId { get; set; }
        public DataTable PropertyDataTable { get; set; }
        /// <summary>
        /// Returns the PropertyValue of the first row whose DesignId equals PropertyDesignId and
        /// whose ActualPropertyName matches. It returns null when no row matches, and also when any
        /// error occurs, such as a null table or a non-numeric DesignId.
        /// </summary>
        public string GetControlProp(string PropertyName)
        {
            try
            {
                DataRow dr = PropertyDataTable.AsEnumerable().Where(s => Convert.ToDecimal(s["DesignId"]) == PropertyDesignId && s["ActualPropertyName"].ToString() == PropertyName).FirstOrDefault();
                if (dr != null)
                    return dr["PropertyValue"].ToString();
            }
            catch (Exception) { }
            return null;
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Turns the field names in valuefielsNames into design ids. For each text or image
        /// accordion row, it takes the second child as the input control. If that control's field
        /// name is listed, the numeric suffix of its name is appended to txtprop. The ids therefore
        /// follow the order of the accordion rows, not the order of the names.
        /// </summary>
        private void GetBarcodeFieldIDS()
        {
            try
            {

                string txtprop = "";

                txtprop.Trim();
                valuefielsNames.Replace('\r', ' ');
                // Lines are split on '\n' only, but each line is trimmed before comparison, so a
                // trailing '\r' on a line does not stop a match.
                string[] strprop = valuefielsNames.Split('\n');

                // Each child must be a Panel with at least two children. Otherwise the cast or
                // index throws, and the outer catch leaves valuefielsId and barcodevalues as they
                // were.
                foreach (Panel row in DataEntryForm.wpanelTextAcc.Children.Cast<UIElement>().Union(DataEntryForm.wpanelImageACC.Children.Cast<UIElement>()))
                {
                    UIElement input = row.Children[1];

                    // Types are compared exactly with GetType, so subclasses of these controls are
                    // not matched.
                    if (input.GetType() == typeof(DesignControl) || input.GetType() == typeof(Design_Date) || input.GetType() == typeof(Design_Combo))
                    {
                        if (input.GetType() == typeof(DesignControl))
                        {
                            TextBox textBox = (TextBox)input;
                            DesignControl preview = (DesignControl)textBox.Tag;
                            foreach (var strcolumn in strprop)
                            {
                                // The first listed name that matches this control ends the inner
                                // loop through break, so one control contributes at most one id.
                                if (strcolumn.Trim() == preview.FieldName)
                                {
                                    try
                                    {
                                        if (preview.Tag == (object)"AUTO NUMBER")
                                            preview.Name = "Field_AUTONUMBER_" + preview.Name.Split('_')[preview.Name.Split('_').Length - 1];
                                        // A new StackPanel is stored both in
                                        // DragDropViewModel.stkpanel and as the preview's Tag. The
                                        // combo branch reuses whatever panel stkpanel holds at
                                        // that moment, and cmb_SelectionChanged checks for a
                                        // StackPanel Tag before refreshing barcode data.
                                        DragDropViewModel.stkpanel = new StackPanel();
                                        preview.Tag = DragDropViewModel.stkpanel;
                                    }
                                    catch
                                    {
                                    }

                                    // The design id is the text after the last underscore:
                                    // "Field_42" gives 42. A name ending in an underscore gives an
                                    // empty suffix and is skipped, and the search goes on with the
                                    // remaining names. A non-numeric suffix throws into the outer
                                    // catch.
                                    if (textBox.Name.Split('_').Last() != "")
                                    {
                                        // PropertyDesignId is left holding the id of the last
                                        // matched control, which changes what GetControlProp
                                        // reads.
                                        PropertyDesignId = Convert.ToInt32(textBox.Name.Split('_').Last());
                                        txtprop = txtprop + PropertyDesignId + "\n";

                                        break;
                                    }
                                }
                            }
                        }
                        else if (input.GetType() == typeof(Design_Date))
                        {
                            // Date fields are matched the same way but keep their preview Tag.
                            AC.AvalonControlsLibrary.Controls.DateTimePicker datePicker = (AC.AvalonControlsLibrary.Controls.DateTimePicker)input;
                            DesignControl preview = (DesignControl)datePicker.Tag;
                            foreach (var strcolumn in strprop)
                            {
                                if (strcolumn.Trim() == preview.FieldName)
                                {
                                    if (datePicker.Name.Split('_').Last() != "")
                                    {
                                        PropertyDesignId = Convert.ToInt32(datePicker.Name.Split('_').Last());

                                        txtprop = txtprop + PropertyDesignId + "\n";

                                        break;
                                    }

                                }
                            }
                        }
                        else if (input.GetType() == typeof(Design_Combo))
                        {
                            ComboBox comboBox = (ComboBox)input;
                            DesignControl preview = ((DesignControl)comboBox.Tag);
                            foreach (var strcolumn in strprop)
                            {
                                if (strcolumn.Trim() == preview.FieldName)
                                {
                                    try
                                    {
                                        // The combo preview is tagged with the panel most recently
                                        // placed in DragDropViewModel.stkpanel rather than a new
                                        // one.
                                        preview.Tag = DragDropViewModel.stkpanel;
                                    }
                                    catch
                                    {
                                    }
                                    if (comboBox.Name.Split('_').Last() != "")
                                    {
                                        PropertyDesignId = Convert.ToInt32(comboBox.Name.Split('_').Last());
                                        txtprop = txtprop + PropertyDesignId + "\n";

                                        break;
                                    }

                                }
                            }

                        }
                    }

                }


                // When the new id list is shorter than the field list, the last field line is
                // added as literal text; GetBarcodeString later treats a final entry that is not a
                // number as fixed barcode text.
                if (txtprop.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length < strprop.Length)
                    txtprop += string.Format(strprop[strprop.Length - 1]);

                // Example: names "Name\nDate\nSUFFIX", where only Name and Date match controls
                // with ids 5 and 8. txtprop becomes "5\n8\nSUFFIX", which is the value stored
                // here.
                valuefielsId = txtprop;
                // barcodevalues gets one slot for each name line, and every slot starts null. This
                // discards values entered before the call.
                barcodevalues = new string[strprop.Length];
            }
            catch
            {
            }

        }

        /// <summary>
        /// Stores Text in the barcode slot whose position in valuefielsId matches Name, then
        /// rebuilds Barvalue from all slots. Name must equal "Field_" followed by the id exactly.
        /// Any exception, including one raised before GetBarcodeFieldIDS has run, is caught and
        /// leaves Barvalue unchanged.
        /// </summary>
        public void GetBarcodeString(string Name = "", string Text = "")
        {


            try
            {

                int result = 0;

                string[] strPC = valuefielsId.Split('\n');
                // A non-numeric last entry is the literal text added by GetBarcodeFieldIDS. It is
                // copied into the last slot on every call, so it always appears at the end of
                // Barvalue.
                bool lastIsNumber = Int32.TryParse(strPC[strPC.Length - 1], out result);
                if (!lastIsNumber)
                    barcodevalues[strPC.Length - 1] = strPC[strPC.Length - 1];

                int iCount = 0;

                foreach (string strid in strPC)
                {
                    // Only the first entry that matches is written; later entries with the same id
                    // are not.
                    if (Name.Equals("Field_" + strid))
                    {
                        barcodevalues[iCount] = Text;
                        break;
                    }
                    iCount++;

                }

                string combined = string.Empty;

                // Null slots add nothing to the concatenation. With valuefielsId "5\n8\nSUFFIX", a
                // call for "Field_8" with "ABC" gives "ABCSUFFIX" while slot 0 is still empty.
                foreach (string test in barcodevalues) combined += test;

                Barvalue = combined;

            }

            catch
            {
            }


        }

        /// <summary>
        /// The picker's Tag must be the TextBox that shows the date, and that TextBox's Tag must
        /// hold the format string. A missing Tag throws, the catch swallows it, and nothing is
        /// updated.
        /// </summary>
        private void dp_SelectedDateTimeChanged(object sender, AC.AvalonControlsLibrary.Controls.DateTimeSelectedChangedRoutedEventArgs e)
        {
            try
            {
                TextBox tx = (TextBox)((FrameworkElement)sender).Tag;
                string fmt = tx.Tag.ToString();
                DateTime dtselected;
                dtselected = ((AC.AvalonControlsLibrary.Controls.DateTimePicker)sender).DateTimeSelected;
                tx.Text = dtselected.ToString(fmt);

                if (valuefielsId != null && valuefielsId != string.Empty)
                {
                    string[] strPC = valuefielsId.Split('\n');
                    foreach (string sample in strPC)
                    {
                        // Contains is a substring test, so id "1" also matches "Field_12", and an
                        // empty entry matches every name. Only GetBarcodeString's exact comparison
                        // decides which slot changes, so the extra calls write nothing new.
                        if (tx.Name.Contains(sample))
                            GetBarcodeString(tx.Name, tx.Text);
                    }
                }

                // Unlike the combo handler, barcode data is refreshed after every date change,
                // whether or not the field feeds the barcode.
                SetBarcodeFldData();

            }
            catch (System.Exception)
            {

            }
        }

        private void cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The save flag is set first, so the design counts as changed even if a later step
                // throws.
                CardDesignViewModel.saveFlag = 1;
                System.Windows.Controls.TextBox tx = (System.Windows.Controls.TextBox)((FrameworkElement)sender).Tag;
                // The selected item's text goes into the linked TextBox. A cleared selection makes
                // SelectedItem null, and the throw skips the barcode and visibility steps.
                tx.Text = ((System.Windows.Controls.Primitives.Selector)sender).SelectedItem.ToString();

                if (valuefielsId != null && valuefielsId != string.Empty)
                {
                    string[] strPC = valuefielsId.Split('\n');
                    foreach (string sample in strPC)
                    {
                        if (tx.Name.Contains(sample))
                            GetBarcodeString(tx.Name, tx.Text);
                    }
                }

                try
                {
                    // The refresh runs only for fields whose TextBox Tag is a StackPanel, which
                    // GetBarcodeFieldIDS sets for barcode fields.
                    if (tx.Tag != null)
                        if (tx.Tag.GetType() == typeof(StackPanel))
                            SetBarcodeFldData();
                }
                catch
                {
                }

                #region ConditionApply

                // Only rules whose trigger Field equals this TextBox's unique name are applied.
                // Several rules are applied in list order, so the last rule that touches an
                // element decides its visibility.
                if (CApply.Where(x => x.Field == tx.GetValue(UniqueNameProperty).ToString()).Count() > 0)
                {

                    using (var itr = CApply.Where(x => x.Field == tx.GetValue(UniqueNameProperty).ToString()).GetEnumerator())
                    {
                        while (itr.MoveNext())
                        {
                            var condition = itr.Current;

                            #region Display Object Only If
                            // On an exact, case-sensitive match with the rule's Value, the first
                            // element on each canvas whose unique name equals ApplyField is shown.
                            // Any other text hides it. For example, with Value "Yes", "yes" hides
                            // it.
                            if (condition.Condition == "Display Object Only If")
                            {
                                if (tx.Text == condition.Value)
                                {
                                    try
                                    {
                                        // Front and back canvases are searched in separate try
                                        // blocks, so an error on one still lets the other be
                                        // updated.
                                        FrameworkElement fele = FrontCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Visible;
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        FrameworkElement fele = BackCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Visible;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        FrameworkElement fele = FrontCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Hidden;
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        FrameworkElement fele = BackCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Hidden;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            #endregion

                            #region Do Not Display Object If
                            else if (condition.Condition == "Do Not Display Object If")
                            {
                                // This is the inverse rule: a matching value hides the element and
                                // any other value shows it.
                                if (tx.Text == condition.Value)
                                {
                                    try
                                    {
                                        FrameworkElement fele = FrontCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Hidden;
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        FrameworkElement fele = BackCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Hidden;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        FrameworkElement fele = FrontCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Visible;
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        FrameworkElement fele = BackCanvas.Children.Cast<FrameworkElement>().Where(x => x.GetValue(UniqueNameProperty).ToString() == condition.ApplyField).FirstOrDefault();
                                        if (fele != null)
                                            fele.Visibility = Visibility.Visible;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            #endregion

                        }
                    }
                }

                #endregion

            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Copies the image source of the sender into the Image held in its Tag and applies the
        /// current effect to that target. After each copy it resets the shared crop rotation angle
        /// to 0. If the Tag is not an Image, the cast throws and nothing changes.
        /// </summary>
        private void img_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ((System.Windows.Controls.Image)((FrameworkElement)sender).Tag).Source = ((System.Windows.Controls.Image)sender).Source;
                ApplyImageEffect(((System.Windows.Controls.Image)((FrameworkElement)sender).Tag));
                CropViewModel.rotateAngle = 0;
            }
            catch (System.Exception)
            {

            }
        }

        #endregion

    }
}
