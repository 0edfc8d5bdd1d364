/*
 * Produces the editable property rows for the selected card or design control. Each row is a
 * ControlViewModel subtype (text, combo, color, file and so on) that carries a label, the
 * underlying property name, a category and a current value. GetControlProperty is the entry point:
 * it picks one of four builders from the control type and id, then wraps the filled list in a
 * collection view grouped by Category. Card rows come from the in-memory CardProperty defaults or
 * from Cards loaded by id, while control rows come from SQLite queries over the field-type tables,
 * either the saved values of one design or the defaults of a control type. New text-like controls
 * draw a sequence number from static counters shared by every call, and NewActId and
 * AddToActionUndo append entries to the undo list held by DragDropViewModel.
 */
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Media;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;


namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Base row type for the property list. The builders below create its subclasses and fill these
    /// shared fields, while each subclass adds its own value field (TextValue, ComboValue,
    /// ItemColor, SelectedPath and so on).
    /// </summary>
    public class ControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Label shown for the row, e.g. FrontImage. It can differ from ActualPropertyName, and it
        /// is the only thing that tells apart rows sharing one ActualPropertyName.
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// Group heading text. GetControlProperty groups by this property through the string
        /// "Category", so renaming it silently breaks the grouping.
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// Name of the property the row edits. Several rows can share it: the front and back image
        /// rows both use BackgroundImage, and both color rows use Background.
        /// </summary>
        public string ActualPropertyName { get; set; }
        /// <summary>
        /// Static, so one value is shared by every instance and call.
        /// </summary>
        public static int CardID { get; set; }
        /// <summary>
        /// Key from FieldType_Details, kept as text. Rows built for cards leave it unset.
        /// </summary>
        public string TypeDetId { get; set; }
        /// <summary>
        /// Type text copied from the DataType column, or the literals "string" and "int" on the
        /// card rows that set it.
        /// </summary>
        public string DataTypes { get; set; }
        /// <summary>
        /// Numbers released for reuse. GetControlDefaultProperties takes from the end of this list
        /// before drawing a fresh number from cnt.
        /// </summary>
        public static List<int> cntDelField = new List<int>();
        /// <summary>
        /// Every number handed to a new Field Name or Text row, in the order handed out. Its last
        /// entry is the suffix of the row built most recently.
        /// </summary>
        public static List<int> cntAddField = new List<int>();

        /// <summary>
        /// Next never-used number. It starts at 0, is only ever incremented here, and is shared
        /// across all calls because it is static.
        /// </summary>
        public static int cnt = 0;

        /// <summary>
        /// Retrieve all the property of each control(or card) from the current design
        /// </summary>
        /// <param name="ControlType">Control type</param>
        /// <param name="CtrId">Control Id</param>
        /// <returns></returns>
        public static ICollectionView GetControlProperty(string ControlType, Int64 CtrId)
        {
            // Replaced by the list the chosen builder creates. If that builder fails early, the
            // list stays empty or partial, but a view is still built from it.
            List<ControlViewModel> properties = new List<ControlViewModel>();

            // Errors are swallowed here and inside each builder. Because each builder assigns its
            // out list before entering its own try, any rows added before a failure still reach
            // properties and are shown.
            try
            {

                // Any type other than the exact, case-sensitive text "Card" goes to the
                // database-backed builders.
                if (ControlType != "Card")
                {
                    // An id of 0 means the control has not been saved yet, so its type's defaults
                    // are loaded. Every other id, negatives included, is read as a saved design
                    // id.
                    if (CtrId == 0) // New control
                        GetControlDefaultProperties(out properties, ControlType);
                    else
                        GetControlProperties(out properties, ControlType, CtrId);
                }
                else
                {
                    // For cards the test is greater than zero, so 0 and negative ids both fall
                    // back to the CardProperty defaults.
                    if (CtrId > 0)
                        GetCardProperties(out properties, CtrId);
                    else
                        GetCardDefaultProperties(out properties);
                }
            }
            catch (Exception)
            {
            }
            // The view wraps the list just built, so edits made through the rows act on these row
            // objects.
            ICollectionView itemSourceList = CollectionViewSource.GetDefaultView(properties);
            // No sorting is applied, so rows keep the order the builder added them in. For
            // database rows that is category id, then display order.
            itemSourceList.SortDescriptions.Clear();
            // Rows are grouped under their Category text, using the property named by the string.
            itemSourceList.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

            return itemSourceList;
        }

        /// <summary>
        /// Gets card default properties when new card created
        /// </summary>
        /// <param name="lstProp">Receives the list of property rows built here.</param>
        private static void GetCardDefaultProperties(out List<ControlViewModel> lstProp)
        {
            // Values are read from the static CardProperty members at call time, so the rows
            // reflect whatever those members hold at that moment.
            lstProp = new List<ControlViewModel>();
            try
            {
                // Ten rows are added here in the same fixed order GetCardProperties uses, so a new
                // card and a saved card show the same layout.
                lstProp.Add(new TextItem
                {
                    DataTypes = "string", ActualPropertyName = "Name", PropertyName = "Name",
                    TextValue = CardProperty.CardName, Category = "General"
                });
                // FillData supplies the choices, and ComboValue is expected to be one of them.
                lstProp.Add(new ComboItem
                {
                    DataTypes = "string", ActualPropertyName = "CardOrientation", PropertyName = "Orientation", 
                    ComboValue = CardProperty.CardOrientation , FillData = new string[] { "Landscape", "Portrait" }, Category = "General"
                });
                lstProp.Add(new TextItem
                {
                    DataTypes = "int", ActualPropertyName = "Width",
                    PropertyName = "Width", TextValue = CardProperty.CardWidth.ToString(), Category = "General"
                });
                lstProp.Add(new TextItem
                {
                    DataTypes = "int", ActualPropertyName = "Height",
                    PropertyName = "Height", TextValue = CardProperty.CardHeight.ToString(), Category = "General"
                });
                // Print Sides has no CardProperty source and always starts at "Both Sides".
                lstProp.Add(new ComboItem
                {
                    DataTypes = "string", ActualPropertyName = "PrintSides", PropertyName = "Print Sides",
                    ComboValue = "Both Sides", FillData = new string[] { "Both Sides", "Front Side Only", "Back Side Only" }, Category = "General"
                });
                // Both image rows edit BackgroundImage, differ only by label, and start with an
                // empty path.
                lstProp.Add(new FileItem { ActualPropertyName = "BackgroundImage", PropertyName = "FrontImage", SelectedPath = "", Category = "Background" });
                lstProp.Add(new FileItem { ActualPropertyName = "BackgroundImage", PropertyName = "BackImage", SelectedPath = "", Category = "Background" });
                // Both color rows edit Background and start white. DataTypes is left unset on
                // these rows, the file rows and the printer row.
                lstProp.Add(new ColorItem { ActualPropertyName = "Background", PropertyName = "FrontColor", ItemColor = Colors.White, Category = "Background" });
                lstProp.Add(new ColorItem { ActualPropertyName = "Background", PropertyName = "BackColor", ItemColor = Colors.White, Category = "Background" });

                // Adding printer properties to control.
                lstProp.Add(new PrinterItem { ActualPropertyName = "PrinterSettings", PropertyName = "PrinterSettings",  Category = "General" });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets control properties for the card
        /// </summary>
        /// <param name="lstProp">Receives the list of property rows built here.</param>
        /// <param name="cardID">CardID</param>
        private static void GetCardProperties(out List<ControlViewModel> lstProp, Int64 cardID)
        {
            // Stays empty if no card matches the id.
            lstProp = new List<ControlViewModel>();

            try
            {
                // Each returned card adds the full set of ten rows, so more than one match would
                // repeat the whole set.
                foreach (Cards card in Cards.LoadCardPropertiesByID(cardID))
                {
                    lstProp.Add(new TextItem { DataTypes = "string", ActualPropertyName = "Name", PropertyName = "Name", TextValue = card.CardName, Category = "General" });
                    lstProp.Add(new ComboItem
                    {
                        DataTypes = "string", ActualPropertyName = "CardOrientation", PropertyName = "Orientation",
                        ComboValue = card.CardOrientation, FillData = new string[] { "Landscape", "Portrait" }, Category = "General"
                    });
                    lstProp.Add(new TextItem
                    {
                        DataTypes = "int", ActualPropertyName = "Width",
                        PropertyName = "Width", TextValue = card.CardWidth.ToString(), Category = "General"
                    });
                    lstProp.Add(new TextItem
                    {
                        DataTypes = "int", ActualPropertyName = "Height",
                        PropertyName = "Height", TextValue = card.CardHeight.ToString(), Category = "General"
                    });
                    lstProp.Add(new ComboItem
                    {
                        DataTypes = "string", ActualPropertyName = "PrintSides", PropertyName = "Print Sides",
                        ComboValue = card.PrintSides, FillData = new string[] { "Both Sides", "Front Side Only", "Back Side Only" }, Category = "General"
                    });
                    // Stored image paths are passed through as they are, with no check that the
                    // file exists.
                    lstProp.Add(new FileItem { ActualPropertyName = "BackgroundImage", PropertyName = "FrontImage", SelectedPath = card.FrontBgImage, Category = "Background" });
                    lstProp.Add(new FileItem { ActualPropertyName = "BackgroundImage", PropertyName = "BackImage", SelectedPath = card.BackBgImage, Category = "Background" });
                    // An empty stored color means white. Any other text goes through
                    // ColorConverter, e.g. "#FF0000FF" gives opaque blue. Text it cannot parse
                    // throws, which ends the loop with only the rows added so far kept.
                    lstProp.Add(new ColorItem { ActualPropertyName = "Background", PropertyName = "FrontColor", ItemColor = card.FrontBgColor== "" ? Colors.White : (Color)ColorConverter.ConvertFromString(card.FrontBgColor), Category = "Background" });
                    lstProp.Add(new ColorItem { ActualPropertyName = "Background", PropertyName = "BackColor", ItemColor = card.BackBgColor == "" ? Colors.White : (Color)ColorConverter.ConvertFromString(card.BackBgColor), Category = "Background" });

                    // Adding printer properties to control
                    lstProp.Add(new PrinterItem { ActualPropertyName = "PrinterSettings", PropertyName = "PrinterSettings", Category = "General", Printersettings = card.PrinterSettings });
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Gets properties for the current control
        /// </summary>
        /// <param name="lstProp">Receives the list of property rows built here.</param>
        /// <param name="ControlType">ControlType</param>
        /// <param name="CtrId">CtrId</param>
        private static void GetControlProperties( out List<ControlViewModel> lstProp, string ControlType, Int64 CtrId)
        {
            // Rows are appended in query order, so the list follows category id and then display
            // order.
            lstProp = new List<ControlViewModel>();
            try
            {
                using (SQLiteConnection sqlCon = ConnectionHelper.sqlCon())
                {
                    // Joins each saved property value of design CtrId with its field definition
                    // and category name. CtrId is a 64-bit number, so concatenating it adds only
                    // digits to the SQL.
                    foreach (DataRow drControlFields in ConnectionHelper.ExecuteDataTable("select cm.Category, dp.DesignPropId,fd.TypeDetId, fd.ControlType, fd.DataType, fd.ActualPropertyName, fd.PropertyName, fd.PropertyValues, dp.PropertyValue, dp.extras from (Design_Property dp inner join FieldType_Details fd on dp.TypeDetId = fd.TypeDetId ) inner join Category_Master cm on fd.CategoryId = cm.CategoryId  Where dp.DesignId = " + CtrId.ToString()+ " order by fd.CategoryId, fd.displayorder").Rows)
                        {
                            // PropertyValues holds the field's options or limits separated by '|',
                            // e.g. "Left|Center|Right" gives three entries. In this method it
                            // supplies combo choices and up-down limits, while the current value
                            // always comes from PropertyValue.
                            string[] Value = drControlFields["PropertyValues"].ToString().Split('|');
                            // The ControlType column chooses the row subtype. Any value without a
                            // case falls to a plain text row.
                            switch (drControlFields["ControlType"].ToString())
                            {
                                // The stored PropertyValue is the current selection, and every '|'
                                // part of PropertyValues is offered as a choice.
                                case "Combo":
                                    lstProp.Add(new ComboItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), ComboValue = drControlFields["PropertyValue"].ToString(), FillData = Value
                                    });
                                    break;

                                // Unlike Combo, no choices are passed; only the stored value is
                                // set.
                                case "CList":
                                    lstProp.Add(new CListItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), ComboValue = drControlFields["PropertyValue"].ToString()
                                    });
                                    break;
                                case "Font":
                                    lstProp.Add(new FontItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), FontValue = drControlFields["PropertyValue"].ToString()
                                    });
                                    break;
                                case "DrawFont":
                                    lstProp.Add(new DrawFontItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), FontValue = drControlFields["PropertyValue"].ToString()
                                    });
                                    break;
                                // The stored text must parse as a color. Otherwise the exception
                                // ends the whole loop, and later rows are not added.
                                case "Color":
                                        lstProp.Add(new ColorItem
                                        {
                                            DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                            ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                            Category = drControlFields["Category"].ToString(), ItemColor = (Color)ColorConverter.ConvertFromString(drControlFields["PropertyValue"].ToString())
                                        });
                                    break;
                                // File rows are the only ones that carry the extras column.
                                case "File":
                                    lstProp.Add(new FileItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        SelectedPath = drControlFields["PropertyValue"].ToString(), Category = drControlFields["Category"].ToString(),
                                        Extras = drControlFields["extras"].ToString()
                                    });
                                    break;
                                case "List":
                                    lstProp.Add(new ListItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        TextValue = drControlFields["PropertyValue"].ToString(), Category = drControlFields["Category"].ToString()
                                    });
                                    break;
                                case "Data":
                                    lstProp.Add(new DataFieldItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        TextValue = drControlFields["PropertyValue"].ToString(), Category = drControlFields["Category"].ToString()
                                    });
                                    break;
                                // The stored value is placed in Brightness.
                                case "Effect":
                                    lstProp.Add(new EffectItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), Brightness = drControlFields["PropertyValue"].ToString()
                                    });
                                    break;
                                // Expects at least three '|' parts: the second is read as an Int16
                                // minimum and the third as an Int64 maximum. For example,
                                // "5|0|100" gives limits 0 and 100. Fewer parts or non-numeric
                                // text throws and ends the loop.
                                case "UpDown":
                                    lstProp.Add(new UpDownItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), TextValue = drControlFields["PropertyValue"].ToString(),
                                        MinValue = Value[1] == null ? 0 : Convert.ToInt16(Value[1]), MaxValue = Value[2] == null ? 0 : Convert.ToInt64(Value[2])
                                    });
                                    break;
                                // The stored date text is parsed with Convert.ToDateTime under the
                                // current culture. Text it cannot parse throws and ends the loop.
                                case "Date":
                                    lstProp.Add(new DateItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(),
                                        DateValue = Convert.ToDateTime(drControlFields["PropertyValue"].ToString())
                                    });
                                    break;
                                // Any other control type becomes a text row holding the stored
                                // value unchanged.
                                default:
                                    lstProp.Add(new TextItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), TextValue = drControlFields["PropertyValue"].ToString()
                                    });
                                    break;
                           }
                     }
                    // Closed explicitly, and also disposed when the using block ends.
                    sqlCon.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets control default properties when new control created
        /// </summary>
        /// <param name="lstProp">Receives the list of property rows built here.</param>
        /// <param name="ControlType">ControlType</param>
        private static void GetControlDefaultProperties(out List<ControlViewModel> lstProp, string ControlType)
        {
            lstProp = new List<ControlViewModel>();
            try
            {
                using (SQLiteConnection sqlCon = ConnectionHelper.sqlCon())
                {
                    // Lists every field defined for the type named ControlType, with its category
                    // name, in category then display order. Null becomes an empty name, and each
                    // single quote is doubled so the name stays a single SQL literal, e.g. It's
                    // becomes 'It''s'.
                    foreach (DataRow drControlFields in ConnectionHelper.ExecuteDataTable("select cm.Category, ftd.DataType, ftd.TypeDetId, ftd.TypeId, ftd.ControlType, ftd.ActualPropertyName, ftd.PropertyName, ftd.PropertyValues from ( FieldType_Details ftd inner join FieldType_Master ftm on ftd.TypeId = ftm.TypeId ) inner join Category_Master cm on ftd.CategoryId = cm.CategoryId where ftm.TypeName = '" + (ControlType ?? string.Empty).Replace("'", "''") + "' order by ftd.CategoryId, ftd.DisplayOrder").Rows)
                    {
                        // Here the first '|' part serves as the default value, e.g.
                        // "Left|Center|Right" gives Left.
                        string[] Value = drControlFields["PropertyValues"].ToString().Split('|');
                        switch (drControlFields["ControlType"].ToString())
                        {
                            case "Combo":

                                // The default selection is the first option, which also stays in
                                // FillData. For "Left|Center|Right", Left is selected from all
                                // three choices.
                                lstProp.Add(new ComboItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString(), ComboValue = Value[0], FillData = Value
                                });
                                break;

                            // Only the default value is set; no choices are passed.
                            case "CList":
                                lstProp.Add(new CListItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString(), ComboValue = Value[0]
                                });
                                break;
                            case "Font":
                                lstProp.Add(new FontItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString(), FontValue = Value[0]
                                });
                                break;
                            case "DrawFont":
                                lstProp.Add(new DrawFontItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString(), FontValue = Value[0]
                                });
                                break;
                            case "Color":
                                // A Color field with an empty default gets no row at all, so the
                                // list can be shorter than the field definitions. A non-empty
                                // default that ColorConverter cannot parse throws and ends the
                                // loop.
                                if (Value[0] != "")
                                {
                                    lstProp.Add(new ColorItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), ItemColor = (Color)ColorConverter.ConvertFromString(Value[0])
                                    });
                                }
                                break;
                            // New file rows start with no path and no extras.
                            case "File":
                                lstProp.Add(new FileItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString()
                                });
                                break;
                            case "List":
                                lstProp.Add(new ListItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString(), TextValue = Value[0]
                                });
                                break;
                            case "Data":
                                lstProp.Add(new DataFieldItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    TextValue = Value[0], Category = drControlFields["Category"].ToString()
                                });
                                break;
                            // New effect rows start with no Brightness value.
                            case "Effect":
                                lstProp.Add(new EffectItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString()
                                });
                                break;
                            // The parts are, in order, the default value, the minimum and the
                            // maximum. For example, "12|1|72" shows 12, limited to 1 through 72.
                            // Fewer than three parts, or non-numeric limits, throw and end the
                            // loop.
                            case "UpDown":
                                lstProp.Add(new UpDownItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString(), TextValue = Value[0],MinValue = Value[1] == null ? 0 : Convert.ToInt16(Value[1]),
                                    MaxValue = Value[2] == null ? 0 : Convert.ToInt64(Value[2])
                                });
                                break;
                            // New date rows start at the current local time.
                            case "Date":
                                lstProp.Add(new DateItem
                                {
                                    DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                    ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                    Category = drControlFields["Category"].ToString(), DateValue = DateTime.Now
                                });
                                break;
                            default:
                                // Only rows whose property is "Field Name" or "Text" get a space
                                // and a sequence number appended to their default; all other text
                                // rows keep the plain first part.
                                if (drControlFields["ActualPropertyName"].ToString() == "Field Name" || drControlFields["ActualPropertyName"].ToString() == "Text")
                                {
                                    // With no released number waiting, a new number is taken from
                                    // cnt. Because cnt++ yields the old value, the first such row
                                    // gets 0 and cnt becomes 1.
                                    if (cntDelField.Count < 1)
                                    {
                                        cntAddField.Add(cnt++);
                                    }
                                    else
                                    {
                                        // Otherwise the most recently released number is reused
                                        // and recorded in cntAddField as handed out.
                                        cntAddField.Add(cntDelField.Last());
                                        // Remove deletes the first entry equal to that value,
                                        // which is the last entry whenever the released numbers
                                        // are distinct.
                                        cntDelField.Remove(cntDelField.Last());
                                    }

                                    // Trace: with a default of "Text", cnt at 2 and cntDelField
                                    // empty, the row gets "Text 2" and cnt becomes 3. If
                                    // cntDelField held [0], the row would get "Text 0" and
                                    // cntDelField would end up empty.
                                    lstProp.Add(new TextItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), TextValue = Value[0] + " " + cntAddField.Last().ToString()
                                    });
                                }
                                else
                                {
                                    lstProp.Add(new TextItem
                                    {
                                        DataTypes = drControlFields["DataType"].ToString(), TypeDetId = drControlFields["TypeDetId"].ToString(),
                                        ActualPropertyName = drControlFields["ActualPropertyName"].ToString(), PropertyName = drControlFields["PropertyName"].ToString(),
                                        Category = drControlFields["Category"].ToString(), TextValue = Value[0]
                                    });
                                }
                                break;
                        }
                    }
                    // Closed explicitly, and also disposed when the using block ends.
                    sqlCon.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Get new Action Id
        /// </summary>
        /// <returns>new Action Id</returns>
        public static int NewActId()
        {
            // Left at 0 if the lookup throws, for example when the undo list is null.
            int actId = 0;
            try
            {
                // ActionUndoId is nullable, hence the ??. Max skips null ids and returns null for
                // an empty list, which then becomes 1. For example, ids 3 and 5 give 6.
                actId = DragDropViewModel.actionUndoList.Max(d => d.ActionUndoId + 1) ?? 1;
            }
            catch (Exception)
            {
            }
            // Yields 0 only after a failure; an empty undo list yields 1.
            return actId;
        }

        /// <summary>
        /// Records one property change (CProperty set to PValue) of the current control under
        /// actId. The id is stored as given, so calls that pass the same id produce entries sharing
        /// it.
        /// </summary>
        public static void AddToActionUndo(int actId, string CProperty, string PValue)
        {
            try
            {
                // Changes made while a control is being loaded are not recorded.
                if (DragDropViewModel.ControlLoading)
                    return;
                FrameworkElement fw = ActiveControl.CurrentControl;

                // Nothing is recorded when there is no current control.
                if (fw == null)
                    return;
                // CardSide holds the text of the control's ControlPlace value, or an empty string
                // when that value is null. A control with a null name is stored with an empty
                // name.
                DragDropViewModel.actionUndoList.Add(new ActionUndo
                {
                    ActionUndoId = actId,
                    CardSide = fw.GetValue(DragDropViewModel.ControlPlace) != null ? fw.GetValue(DragDropViewModel.ControlPlace).ToString() : "",
                    CardControl = fw.Name ?? string.Empty,
                    ControlProperty = CProperty,
                    PropertyValue = PValue
                });
            }
            catch (Exception)
            {
            }

        }

    }
}
