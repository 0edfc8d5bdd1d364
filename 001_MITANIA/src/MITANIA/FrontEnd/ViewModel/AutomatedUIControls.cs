/*
 * Property-editor view models for card design controls. Each item class wraps one editable value
 * and, in most setters, records the previous value for undo when it changes, raises
 * PropertyChanged, and passes itself to ActiveControl.AssignControlProperty while a control is
 * selected. Several items open dialogs (file, print, list, data field) and write the result back
 * through their own setter, so dialog edits follow the same undo and notify path as direct edits.
 * The FrameworkElement helpers map between an item's stored string or color and a list of choices
 * for binding; CListValues and ComboBoxValues keep that list in a static field refreshed whenever
 * their item dependency property changes. Printer settings are kept as count-prefixed Base64 text
 * of a binary-serialized object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Data;
using MITANIA.Card.FrontEnd;
namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Keeps one color in two linked forms, a Color and a SolidColorBrush, and each setter updates
    /// the other so bindings to either form follow changes.
    /// </summary>
    public class ColorItem : ControlViewModel
    {
        /// <summary>
        /// Starts as default(Color) while the brush below starts white, so the two forms only agree
        /// once one of the setters has run.
        /// </summary>
        public Color _itemcolor = new Color();
        public SolidColorBrush _itemsolidcolor = new SolidColorBrush(Colors.White);
        public SolidColorBrush ItemSolidColor
        {
            get
            {
                return _itemsolidcolor;
            }
            set
            {
                // A brush set from outside is stored first, then its ARGB channels are copied into
                // a Color; only if that differs from ItemColor does control pass to the ItemColor
                // setter, which records undo and updates the selected control.
                _itemsolidcolor = value;

                Color c = new Color();
                c.A = value.Color.A;
                c.R = value.Color.R;
                c.G = value.Color.G;
                c.B = value.Color.B;
                // This check ends the mutual calls: when reached from the ItemColor setter,
                // _itemcolor already holds the same channels, so ItemColor is not set again.
                if (!ItemColor.Equals(c))
                    ItemColor = c;
                OnPropertyChanged("ItemSolidColor");
            }
        }
        public Color ItemColor
        {
            get
            {
                return _itemcolor;
            }
            set
            {
                // Colors are compared by their string form, e.g. "#FFFF0000", and the old string
                // is what goes onto the undo list.
                if (_itemcolor.ToString() != value.ToString())
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _itemcolor.ToString());

                // _itemcolor must be assigned before the brush is replaced, so the nested
                // ItemSolidColor setter finds an equal ItemColor and returns without calling back
                // here.
                _itemcolor = value;
                // The brush stored here is a new SolidColorBrush built from the new color, so
                // after a change through ItemColor the brush object is not one passed in earlier.
                if (!ItemSolidColor.Equals(new SolidColorBrush(value)))
                    ItemSolidColor = new SolidColorBrush(value);
                OnPropertyChanged("ItemColor");

                // AssignControlProperty receives this item only while a design control is
                // selected; with none selected the value changes only in the view model.
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
    }

    /// <summary>
    /// Holds seven image adjustment values as plain strings; every setter follows the same order:
    /// record the old value for undo if it differs, store, notify, then push to the selected
    /// control.
    /// </summary>
    public class EffectItem : ControlViewModel
    {
        private string _brightness;
        private string _contrast;
        private string _Hue;
        private string _Transparency;
        private string _Saturation;
        private string _Chroma;
        private string _Sharpness;
        public string Brightness
        {
            get
            {
                return _brightness;
            }
            set
            {
                // Changing "10" to "20" pushes "10" onto the undo list; setting "10" again pushes
                // nothing but still raises PropertyChanged and reassigns the control property.
                if (_brightness != value)
                    AddToActionUndo(NewActId(), ActualPropertyName, _brightness);

                _brightness = value;

                OnPropertyChanged("Brightness");
                if (ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public string Contrast
        {
            get
            {
                return _contrast;
            }
            set
            {
                if (_contrast != value)
                    AddToActionUndo(NewActId(), ActualPropertyName, _contrast);

                _contrast = value;
                OnPropertyChanged("Contrast");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public string Hue
        {
            get
            {
                return _Hue;
            }
            set
            {

                if (_Hue != value)
                    AddToActionUndo(NewActId(), ActualPropertyName, _Hue);
                _Hue = value;
                OnPropertyChanged("Hue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public string Saturation
        {
            get
            {
                return _Saturation;
            }
            set
            {
                if (value != _Saturation)
                    AddToActionUndo(NewActId(), ActualPropertyName, _Saturation);
                _Saturation = value;
                OnPropertyChanged("Saturation");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public string Transparency
        {
            get
            {
                return _Transparency;
            }
            set
            {
                // Values are compared directly as strings, so null on either side does not throw
                // here.
                if (_Transparency != value)
                    AddToActionUndo(NewActId(), ActualPropertyName, _Transparency);
                _Transparency = value;
                OnPropertyChanged("Transparency");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public string Chroma
        {
            get
            {
                return _Chroma;
            }
            set
            {
                if (_Chroma != value)
                    AddToActionUndo(NewActId(), ActualPropertyName, _Chroma);
                _Chroma = value;
                OnPropertyChanged("Chroma");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public string Sharpness
        {
            get
            {
                return _Sharpness;
            }
            set
            {
                if (value != _Sharpness)
                    AddToActionUndo(NewActId(), ActualPropertyName, _Sharpness);
                _Sharpness = value;
                OnPropertyChanged("Sharpness");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }

        /// <summary>
        /// Each read creates a new RelayCommand bound to this instance.
        /// </summary>
        public ICommand ExecuteOpenFileDialog
        {
            get
            {
                return new RelayCommand((param) => this.onExecuteOpenFileDialog());
            }
        }

        private void onExecuteOpenFileDialog()
        {
            try
            {
            }
            catch (Exception e)
            {
            }
        }
    }

    /// <summary>
    /// Stores printer settings as text; the print dialog converts between that text and a
    /// PrinterSettings object.
    /// </summary>
    public class PrinterItem : ControlViewModel
    {
        private string _Printersettings;

        public string Printersettings
        {
            get
            {
                return _Printersettings;
            }
            // Unlike most setters in this file, no undo entry is recorded for printer settings.
            set
            {
                _Printersettings = value;
                OnPropertyChanged("Printersettings");
                if (ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public ICommand ExecuteOpenPrintDialog
        {
            get
            {
                return new RelayCommand((param) => this.onExecuteOpenPrintDialog());
            }
        }

        /// <summary>
        /// Opens a Windows Forms print dialog, preloaded with the stored settings when any exist.
        /// </summary>
        private void onExecuteOpenPrintDialog()
        {
            try
            {
                System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
                // The stored text is decoded back into a PrinterSettings object before the dialog
                // is shown; any decoding failure comes back as null from DeserializeBase64.
                if (Printersettings != null)
                    printDialog.PrinterSettings = (System.Drawing.Printing.PrinterSettings)DeserializeBase64(Printersettings);
                // Cancelling or closing the dialog leaves Printersettings unchanged.
                if (!printDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
                    return;

                // A clone of the chosen settings is serialized, and the assignment goes through
                // the setter so PropertyChanged fires and the selected control is updated.
                Printersettings = SerializeBase64(printDialog.PrinterSettings.Clone());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Produces text of the form "count:base64", where count is the number of bytes encoded;
        /// DeserializeBase64 splits on the first colon to recover it. Any serialization exception
        /// yields null instead of throwing.
        /// </summary>
        public string SerializeBase64(Object o)
        {
            try
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Serialize(ms, o);
                // GetBuffer returns the stream's internal array, not a trimmed copy. Trailing
                // bytes beyond the stream's length are therefore also encoded and counted.
                byte[] data = ms.GetBuffer();
                int size=data.Length;
                return size.ToString() + ":" +
                    Convert.ToBase64String(data, 0, data.Length,System.Base64FormattingOptions.None);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Reverses SerializeBase64: the digits before the first colon give a byte count, the text
        /// after it is Base64-decoded, and the MemoryStream window is limited to that many bytes.
        /// Text with no colon makes IndexOf return -1 and Substring throw, so it returns null like
        /// any other failure, including a binder rejection.
        /// </summary>
        public object DeserializeBase64(string s)
        {
            try
            {
                int nColon = s.IndexOf(':');
                int nBytes = Convert.ToInt32(s.Substring(0, nColon));
                // The binder is installed so every type named in the stream is resolved through
                // PrinterSettingsBinder before an object is created.
                return (new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new PrinterSettingsBinder() }).Deserialize(
                    new System.IO.MemoryStream(Convert.FromBase64String(s.Substring(nColon + 1)), 0, nBytes));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Limits which types the formatter may resolve while reading printer settings.
        /// </summary>
        private sealed class PrinterSettingsBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType with an assembly-qualified name returns null when the type cannot
                // be found, which falls through to the exception below.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                // A type is accepted only if it lives in the same assembly as PrinterSettings and
                // in the System.Drawing.Printing namespace; PrinterSettings or PageSettings pass,
                // a type from another namespace of that assembly does not.
                if (type != null
                    && type.Assembly == typeof(System.Drawing.Printing.PrinterSettings).Assembly
                    && type.Namespace == "System.Drawing.Printing")
                    return type;
                // The exception stops deserialization; DeserializeBase64 catches it and returns
                // null.
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in printer settings: " + typeName);
            }
        }

    }

    
    /// <summary>
    /// Holds a path chosen through an open-file dialog, plus a separate extra string.
    /// </summary>
    public class FileItem : ControlViewModel
    {
            private string _selectedPath;
            private string _defaultPath;
            private string _extras="";
            public string SelectedPath
            {
                get
                {
                    
                    return _selectedPath;
                }
                // The previous path is recorded for undo only when the new one differs.
                set
                {
                    if (_selectedPath != value)
                        AddToActionUndo(NewActId(), this.ActualPropertyName, _selectedPath);
                    _selectedPath = value;
                    OnPropertyChanged("SelectedPath");
                    if(ActiveControl.CurrentControl != null)
                        ActiveControl.AssignControlProperty(this);
                }
            }
             
            public string Extras
            {
                get
                {

                    return _extras;
                }
                // Extras is stored without undo, without PropertyChanged and without touching the
                // selected control, so bound views are not told of changes made here.
                set
                {
                   _extras = value;
                  
                }
            }  
            public ICommand ExecuteOpenFileDialog
            {
                get
                {
                    return new RelayCommand((param) => this.onExecuteOpenFileDialog());
                }
            }
        
        /// <summary>
        /// Shows an open-file dialog starting in _defaultPath; only an OK result replaces
        /// SelectedPath, so cancel keeps the current path. Nothing here catches exceptions raised
        /// by the dialog.
        /// </summary>
        private void onExecuteOpenFileDialog()
        {
         
                System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
                fileDialog.InitialDirectory = _defaultPath;
                if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    
                    return;
                }

                // Going through the setter gives the chosen file an undo entry and pushes it to
                // the selected control.
                SelectedPath = fileDialog.FileName; 
        }

         
    }

    /// <summary>
    /// Edits a text value through a modal list dialog.
    /// </summary>
    public class ListItem : ControlViewModel
    {
        public string _textvalue;

        public string TextValue
        {
            get
            {
                return _textvalue;
            }
            set
            {
                if (_textvalue != value)
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _textvalue);
                _textvalue = value;
                OnPropertyChanged("TextValue");
                if(ActiveControl.CurrentControl!=null)
                    ActiveControl.AssignControlProperty(this);
            }
        }

        public ICommand ExecuteListValueDialog
        {
            get
            {
                return new RelayCommand((param) => this.onExecuteListValueDialog());
            }
        }

        /// <summary>
        /// The dialog's text box is seeded with the current value; the callback passed to
        /// ModalService.NavigateTo copies the edited text back only when it receives true.
        /// </summary>
        private void onExecuteListValueDialog()
        {
            try
            {
                ListDialog listDialog = new ListDialog();
                listDialog.listBox1Acc.Text = TextValue;

                GlobalServices.ModalService.NavigateTo(listDialog, delegate(bool returnValue)
                {
                    if (returnValue)
                    {
                        // Writing through TextValue records the old text for undo and updates the
                        // selected control.
                        TextValue = listDialog.listBox1Acc.Text;                                           
                    }
                });
            }

            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Builds a text value out of field references such as "&lt;Name&gt;", one per line, chosen
    /// from the data-bearing controls on both card faces.
    /// </summary>
    public class DataFieldItem : ControlViewModel
    {
        public string _textvalue;
        public string TextValue
        {
            get
            {
                return _textvalue;
            }
            set
            {
                if (_textvalue != value)
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _textvalue);
                _textvalue = value;
                OnPropertyChanged("TextValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }

        public ICommand ExecuteListValueDialog
        {
            get
            {
                return new RelayCommand((param) => this.onExecuteListValueDialog());
            }
        }

        /// <summary>
        /// Takes one of two paths by the selected control's type: a smart card opens a memory
        /// mapping dialog for four specific property names, any other control opens the data field
        /// dialog with the existing lines and the candidate fields. Any exception while preparing
        /// either dialog is swallowed, and then no dialog opens.
        /// </summary>
        private void onExecuteListValueDialog()
        {
            try
            {
                MITANIA.Card.FrontEnd.DataFieldDialog listDialog = new MITANIA.Card.FrontEnd.DataFieldDialog();
                // The property being edited is published through a static member of
                // StaticTextValue before the dialog is used.
                MITANIA.Card.FrontEnd.StaticTextValue.ActualPropertyName = this.ActualPropertyName;
                listDialog.StaticTextAcc.Text = "";
                // Reads the ControlType value of the selected control, so a control must be
                // selected when this command runs.
                if (ActiveControl.CurrentControl.GetValue(DragDropViewModel.ControlType).ToString() == "SMART CARD")
                {
                    // Only these four property names get the smart card dialog; for any other
                    // property name on a smart card nothing is shown.
                    if (ActualPropertyName == "Type Of Encoding" || ActualPropertyName == "Card Type" || ActualPropertyName == "DataField" || ActualPropertyName == "Encoder")
                    {
                        // Single-column table whose rows are the candidate field references
                        // offered in the mapping dialog.
                        DataTable dataTableFields = new DataTable();
                        dataTableFields.Columns.Add("FldName");

                        // Candidates are the DesignControl children of the front and back
                        // canvases; Union yields each element once.
                        foreach (UIElement eachelement in CardDesignViewModel.canFront.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl)).Union(
                                       CardDesignViewModel.canBack.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))))
                        {
                            // Logos, static text, photos and signatures are not offered as fields.
                            if ((eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "LOGO") &&
                            (eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "STATIC TEXT") &&
                            (eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "PHOTO") &&
                            (eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "SIGNATURE"))
                            {

                                var data = (System.ComponentModel.ICollectionView)eachelement.GetValue(DragDropViewModel.CtrPCollection);
                                // A control's label comes from its first property whose name
                                // contains "Field Name", falling back to the first whose name
                                // contains "Text".
                                var itemData = data.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("Field Name"));
                                if (itemData == null)
                                {
                                    itemData = data.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("Text"));
                                }
                                if (itemData != null)
                                {
                                    // For Track2 and Track3 with the ISO property type, the text
                                    // box gets the digits-only handler and controls whose DataType
                                    // combo is not "Number" are skipped, e.g. a field with
                                    // DataType "Text" is left out.
                                    if (ActualPropertyName == "Track2" || ActualPropertyName == "Track3")
                                    {
                                        if (MITANIA.Card.FrontEnd.StaticTextValue.PropertyType.Equals("ISO"))
                                        {
                                            listDialog.StaticTextAcc.TextChanged += new TextChangedEventHandler(StaticText_TextChanged);
                                            ControlViewModel citem = data.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("DataType"));
                                            if (citem == null || (citem as ComboItem).ComboValue != "Number")
                                            {
                                                continue;
                                            }
                                        }
                                    }

                                    // The label is wrapped in angle brackets, e.g. TextValue
                                    // "Name" becomes "<Name>". The cast requires the found item to
                                    // be a TextItem; otherwise the exception ends the whole method
                                    // through the outer catch.
                                    String textvalue = "<" + ((TextItem)itemData).TextValue + ">";
                                    if (textvalue != "")
                                    {
                                        DataRow dr = dataTableFields.NewRow();
                                        dr["FldName"] = textvalue;
                                        dataTableFields.Rows.Add(dr);
                                    }
                                }
                            }
                        }

                        MITANIA.Card.FrontEnd.SmartCardMemoryMapping listDialog1 = new MITANIA.Card.FrontEnd.SmartCardMemoryMapping();
                        var viewmodel = new DataFieldDialogViewModel();
                        // The table reaches the dialog as its default collection view, held by a
                        // new DataFieldDialogViewModel set as DataContext.
                        viewmodel.Fields = (CollectionViewSource.GetDefaultView(dataTableFields));
                        listDialog1.DataContext = viewmodel;
                        GlobalServices.ModalService.NavigateTo(listDialog1, delegate(bool returnValue)
                        {
                            if (returnValue)
                            {
                                String strval = "";
                                foreach (ListBoxItem eachitem in listDialog.wpFields1.Items)
                                {
                                    strval += eachitem.Content?.ToString() + "\n";
                                }
                            }
                        });
                    }
                }
                else
                {
                    // The existing value is split on newlines; each non-empty line becomes an
                    // entry in wpFields1, and the lines are also concatenated without separators
                    // into StaticTextAcc, which is then disabled. E.g. "<Name>\n<Id>\n" gives two
                    // entries and the text "<Name><Id>".
                    if (TextValue != null)
                    {
                        foreach (string str in TextValue.Split('\n'))
                        {
                            if (!str.Equals(""))
                            {
                                System.Windows.Controls.ListBoxItem lbntemplist = new System.Windows.Controls.ListBoxItem();
                                lbntemplist.Content = str;
                                listDialog.wpFields1.Items.Add(lbntemplist);
                                listDialog.StaticTextAcc.Text += str;
                            }
                        }

                        listDialog.StaticTextAcc.IsEnabled = false;

                    }

                    // Same candidate scan as the smart card branch, but each label is added
                    // straight to wpFields as a string.
                    foreach (UIElement eachelement in CardDesignViewModel.canFront.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl)).Union(
              CardDesignViewModel.canBack.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))))
                    {
                        if ((eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "LOGO") &&
                            (eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "STATIC TEXT") &&
                            (eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "PHOTO") &&
                            (eachelement.GetValue(DragDropViewModel.ControlType).ToString() != "SIGNATURE"))
                        {

                            var data = (System.ComponentModel.ICollectionView)eachelement.GetValue(DragDropViewModel.CtrPCollection);
                            var itemData = data.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("Field Name"));
                            if (itemData == null)
                            {
                                itemData = data.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("Text"));
                            }
                            
                            if (itemData != null)
                            {

                                if (ActualPropertyName == "Track2" || ActualPropertyName == "Track3")
                                {
                                    if (MITANIA.Card.FrontEnd.StaticTextValue.PropertyType.Equals("ISO"))
                                    {
                                        listDialog.StaticTextAcc.TextChanged += new TextChangedEventHandler(StaticText_TextChanged);
                                        ControlViewModel citem = data.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("DataType"));
                                        if (citem == null || (citem as ComboItem).ComboValue != "Number")
                                        {
                                            continue;

                                        }
                                    }
                                }
                                String textvalue = "<" + ((TextItem)itemData).TextValue + ">";
                                if (textvalue != "")
                                    listDialog.wpFields.Items.Add(textvalue);

                            }
                        }
                    }

                    // A fixed "<Static Text>" entry is appended after the scanned fields.
                    listDialog.wpFields.Items.Add("<Static Text>");

                    // On confirmation, each wpFields1 entry's content is followed by a newline,
                    // e.g. entries "<Name>" and "<Id>" give "<Name>\n<Id>\n", which the split
                    // above reads back as the same two lines. Assigning TextValue records undo and
                    // updates the selected control.
                    GlobalServices.ModalService.NavigateTo(listDialog, delegate(bool returnValue)
                    {
                        if (returnValue)
                        {
                            String strval = "";
                            // The loop casts each wpFields1 item to ListBoxItem, so entries there
                            // must be ListBoxItem objects, as the seeding above adds them.
                            foreach (System.Windows.Controls.ListBoxItem eachitem in listDialog.wpFields1.Items)
                            {
                                strval += eachitem.Content?.ToString() + "\n";
                            }
                            TextValue = strval;
                        }
                    });
                   
                }
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checked handler used for Track2: the sender's Tag must be the design control whose
        /// property collection holds a "MAX LENGTH" entry. When that entry is found, a value above
        /// 40 shows a warning, and the toggle is unchecked whatever the value. For other property
        /// names nothing happens.
        /// </summary>
        private void chk_add_Checked(object sender, RoutedEventArgs e)
        {
            if (this.ActualPropertyName == "Track2")
            {
                var data = (System.ComponentModel.ICollectionView)((DependencyObject)((FrameworkElement)sender).Tag).GetValue(DragDropViewModel.CtrPCollection);
                var maxLen = data.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.PropertyName.Contains("MAX LENGTH"));
                if (maxLen != null)
                {
                    // Convert.ToInt32 gives 0 for a null string and throws for non-numeric text;
                    // "41" shows the warning, "40" does not.
                    if (Convert.ToInt32((maxLen as UpDownItem).TextValue) > 40)
                    {
                        MessageBox.Show(" Data exceeds the maximum length of track encoding");
                    }
                    ((System.Windows.Controls.Primitives.ToggleButton)sender).IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Allows only digits and dots in the text box: any other character clears the whole text
        /// and returns focus to it, e.g. "12.5" stays while "12a" becomes empty. Clearing raises
        /// TextChanged again, and the empty string passes the check.
        /// </summary>
        private void StaticText_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox txt = (System.Windows.Controls.TextBox)sender;
            String strVal = txt.Text;
            for (int i = 0; i < strVal.Length; i++)
            {
                char chr = strVal[i];
                if (!Char.IsDigit(chr) && chr != '.')

                {
                    txt.Text = "";
                    txt.Focus();

                }
            }
        }
    }

    /// <summary>
    /// Holds a string value and keeps an integer reading of it in IntVal.
    /// </summary>
    public class TextItem : ControlViewModel
    {
        public string _textvalue;

        public string TextValue
        {
            get
            {
                return _textvalue;
            }
            set
            {
                if (_textvalue != value)
                {
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _textvalue);
                }

                _textvalue = value;
                // IntVal is recomputed on every assignment, so it follows TextValue; "42" gives 42
                // while "4.2", "abc" or null give 0.
                IntVal = TryParseInt(_textvalue);
                OnPropertyChanged("TextValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
        public int IntVal = 0;

        /// <summary>
        /// int.TryParse sets its out value to 0 on failure, so unparsable text returns 0 instead of
        /// throwing.
        /// </summary>
        private int TryParseInt(string text)
        {
            var x = 0;
            int.TryParse(text, out x);
            return x;
        }
        /// <summary>
        /// Setting IntValue changes only IntVal; TextValue and undo are untouched, and the next
        /// TextValue assignment overwrites it.
        /// </summary>
        public int IntValue
        {
            get { return IntVal; }
            set
            { IntVal = value; }
        }
    }

    /// <summary>
    /// Unlike the other items, the old date is pushed onto the undo list on every assignment, even
    /// when the value is unchanged.
    /// </summary>
    public class DateItem : ControlViewModel
    {
        public DateTime _datevalue;

        public DateTime DateValue
        {
            get
            {
                return _datevalue;
            }
            set
            {
                // The undo entry holds the previous date formatted by DateTime.ToString, which
                // follows the current culture.
                AddToActionUndo(NewActId(), this.ActualPropertyName, _datevalue.ToString());
                _datevalue = value;
                OnPropertyChanged("DateValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
    }

    public class UpDownItem : ControlViewModel
    {
        public string _textvalue;
        public string TextValue
        {
            get
            {
                return _textvalue;
            }
            set
            {
                // Undo entries are recorded only while DragDropViewModel.pressedbool is set and
                // the value changed; other updates change the value without an undo entry.
                if (DragDropViewModel.pressedbool && _textvalue != value)
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _textvalue);

                _textvalue = value;
                OnPropertyChanged("TextValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }

        /// <summary>
        /// MinValue and MaxValue are plain stored bounds; nothing in this class clamps TextValue to
        /// them. MaxValue is a long while MinValue is an int.
        /// </summary>
        public int _minValue = 0;
        public int MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
            }
        }

        public long _maxValue = 0;
        public long MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
            }
        }
    }

    /// <summary>
    /// Stores the name of another design control chosen from a list.
    /// </summary>
    public class CListItem : ControlViewModel{
        public string _combovalue;
        public string ComboValue
        {
            get
            {
                return _combovalue;
            }
            set
            {
                if (_combovalue != value)
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _combovalue);
                _combovalue = value;
                OnPropertyChanged("ComboValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }

       /// <summary>
       /// Rebuilt on every read: all entries of CardDesignViewModel.GetControlList except the one
       /// whose Name matches the selected control, so a control cannot pick itself. The filter
       /// reads ActiveControl.CurrentControl for each entry.
       /// </summary>
       public List<ControlList> FillData
        {
            get
            {
                return CardDesignViewModel.GetControlList.Where<ControlList>(x => x.Name != ActiveControl.CurrentControl.Name).ToList<ControlList>();
            }
        }


    }
    /// <summary>
    /// Turns a CListItem's stored name into a selected ControlList entry for binding, and back.
    /// </summary>
    public class CListValues : FrameworkElement
    {
        /// <summary>
        /// Registered under the name "CListSelValue"; the change callback reloads the choice list
        /// from the new item.
        /// </summary>
        public static readonly DependencyProperty CListSelectedValue = DependencyProperty.Register("CListSelValue", typeof(CListItem), typeof(CListValues), new FrameworkPropertyMetadata(onCListSelectedValue));
        public static void onCListSelectedValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // availableValues is static, so the list loaded for the most recently assigned item is
            // shared by every CListValues instance.
            availableValues = ((CListItem)e.NewValue).FillData;
        }

        public CListItem CListSelValue
        {
            get { return (CListItem)GetValue(CListSelectedValue); }
            set { SetValue(CListSelectedValue, value); }
        }

        /// <summary>
        /// The getter matches the item's ComboValue against entry names and returns the first match
        /// or null; the setter writes the chosen entry's Name back through ComboValue, which
        /// records undo. With no item assigned, reads return null and writes are ignored.
        /// </summary>
        public ControlList CListSelection
        {
            get
            {
                if (CListSelValue == null)
                {
                    return null;
                }
                else
                {
                    foreach (var item in availableValues)
                    {
                        if (item.Name == CListSelValue.ComboValue)
                        {
                            return item;
                        }
                    }
                    return null;
                }
            }
            set
            {
                if (CListSelValue == null)
                {
                    return;
                }
                CListSelValue.ComboValue = value.Name;
            }
        }

        private static List<ControlList> availableValues = null;

        public List<ControlList> GetListValue
        {
            get { return availableValues; }
        }
    }

    public class ComboItem : ControlViewModel
    {
        public string _combovalue;
        public string ComboValue
        {
            get
            {
                return _combovalue;
            }
            set
            {
                if (_combovalue != value)
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _combovalue);
                _combovalue = value;
                OnPropertyChanged("ComboValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }

        /// <summary>
        /// Fixed choices offered for ComboValue, supplied by whoever creates the item.
        /// </summary>
        public String[] FillData { get; set; }
    }

    /// <summary>
    /// Does for ComboItem what CListValues does for CListItem, with choices built from the item's
    /// string array.
    /// </summary>
    public class ComboBoxValues : FrameworkElement
    {
        public class ListComboValues
        {
            public string ListItemValue { get; set; }
            public string ListItemName { get; set; }
        }

        public static readonly DependencyProperty ComboSelectedValue = DependencyProperty.Register("ComboSelValue", typeof(ComboItem), typeof(ComboBoxValues), new FrameworkPropertyMetadata(onComboSelectedValue));
        public static void onComboSelectedValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // As in CListValues, the static list is replaced whenever any instance gets a new
            // item.
            availableValues = GetListValues(((ComboItem)e.NewValue).FillData);
        }

        /// <summary>
        /// Each string becomes an entry whose name and value are both that string, e.g.
        /// {"Number","Text"} yields two entries; a null array yields an empty array.
        /// </summary>
        static ListComboValues[] GetListValues(String[] fdata)
        {
            List<ListComboValues> items = null;
            try
            {
                items = new List<ListComboValues>();
                if (fdata != null)
                {
                    foreach (var item in fdata)
                        items.Add(new ListComboValues() { ListItemName = item, ListItemValue = item });
                }
            }
            catch (Exception er)
            {
            }
            return items.ToArray();
        }

        public ComboItem ComboSelValue
        {
            get { return (ComboItem)GetValue(ComboSelectedValue); }
            set { SetValue(ComboSelectedValue, value); }
        }

        /// <summary>
        /// Matching is on ListItemName against ComboValue; a stored value not in the list makes the
        /// getter return null.
        /// </summary>
        public ListComboValues ComboSelection
        {
            get
            {
                if (ComboSelValue == null)
                {
                    return null;
                }
                else
                {
                    foreach (var item in availableValues)
                    {
                        if (item.ListItemName == ComboSelValue.ComboValue)
                        {
                            return item;
                        }
                    }
                    return null;
                }
            }
            set
            {
                if (ComboSelValue == null)
                {
                    return;
                }
                ComboSelValue.ComboValue = value.ListItemName;
            }
        }

        private static ListComboValues[] availableValues = null;

        public ListComboValues[] GetListValue
        {
            get { return availableValues; }
        }
    }

    /// <summary>
    /// Font name stored as a string with the same undo, notify and assign order as the other items.
    /// </summary>
    public class FontItem : ControlViewModel
    {
        public string _fontvalue;

        public string FontValue
        {
            get
            {
                return _fontvalue;
            }
            set
            {
                if (_fontvalue != value)
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _fontvalue);
                _fontvalue = value;
                OnPropertyChanged("FontValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
    }

    /// <summary>
    /// Same storage and update order as FontItem, kept as a separate type.
    /// </summary>
    public class DrawFontItem : ControlViewModel
    {
        public string _fontvalue;

        public string FontValue
        {
            get
            {
                return _fontvalue;
            }
            set
            {
                if (_fontvalue != value)
                    AddToActionUndo(NewActId(), this.ActualPropertyName, _fontvalue);
                _fontvalue = value;
                OnPropertyChanged("FontValue");
                if(ActiveControl.CurrentControl != null)
                    ActiveControl.AssignControlProperty(this);
            }
        }
    }

    /// <summary>
    /// Maps a ColorItem's color to one of the named colors of System.Windows.Media.Colors for a
    /// picker.
    /// </summary>
    public class ColorItemViewModel : FrameworkElement
    {
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register("Item", typeof(ColorItem), typeof(ColorItemViewModel));
        public ColorItem Item
        {
            get { return (ColorItem)GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public class ColorSelection
        {
            public Color Color { get; set; }
            public string Name { get; set; }
        }

        public ColorSelection ColorSel
        {
            get
            {
                if (Item == null)
                {
                    return null;
                }
                else
                {
                    // Matching compares all four ARGB channels, so a custom color that equals no
                    // named color returns null.
                    Color c = Item.ItemColor;

                    foreach (ColorSelection color in availableColors)
                    {
                        if (color.Color == c)
                        {
                            return color;
                        }
                    }
                    return null;
                }
            }
            set
            {
                if (Item == null)
                {
                    return;
                }
                // Assigning through ItemColor records undo, refreshes the item's brush and updates
                // the selected control.
                Item.ItemColor = value.Color;
            }
        }

        /// <summary>
        /// Each instance builds its own array when it is constructed.
        /// </summary>
        private ColorSelection[] availableColors = GetAvailableColors();
        public ColorSelection[] AvailableColors
        {
            get { return availableColors; }
        }

        /// <summary>
        /// Reads every public property of Colors through reflection and pairs each color value with
        /// a spaced display name.
        /// </summary>
        static ColorSelection[] GetAvailableColors()
        {
            List<ColorSelection> items = new List<ColorSelection>();
            foreach (PropertyInfo color in typeof(Colors).GetProperties())
                items.Add(new ColorSelection()
                {
                    Color = (Color)color.GetValue(null, null),
                    Name = AddSpaces(color.Name)
                });
            return items.ToArray();
        }

        /// <summary>
        /// After the first character, each uppercase letter becomes a space plus its lowercase
        /// form; e.g. "AliceBlue" gives "Alice blue". The first character is always copied
        /// unchanged, since afterFirst is still false when it is read.
        /// </summary>
        static string AddSpaces(string name)
        {
            StringBuilder result = new StringBuilder(name.Length);
            bool afterFirst = false;
            for (int i = 0; i < name.Length; i++)
            {
                if (afterFirst && Char.IsUpper(name[i]))
                {
                    result.Append(' ');
                    result.Append(Char.ToLower(name[i]));
                }
                else
                {
                    result.Append(name[i]);
                    afterFirst = true;
                }
            }
            return result.ToString();
        }
    }
}
