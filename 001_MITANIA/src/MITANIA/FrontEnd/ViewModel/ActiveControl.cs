/*
 * Applies an edit made in the property grid to the design element that is currently selected. The
 * selection lives in static fields: CurrentControl is the element being edited, and the other
 * fields hold the card border, the back card, an image border and the list of hidden entries. Each
 * AssignControlProperty overload takes one kind of grid row and sets CardDesignViewModel.saveFlag
 * to 1. It then finds the CLR property named by the row's ActualPropertyName through reflection,
 * turns the row's text into that property's type with its TypeConverter, and sets it. When
 * DragDropViewModel reports a property edit across a multi-selection, the value goes to
 * PropertyChange instead of being set directly. Barcodes are StackPanels whose first child is a
 * BarcodePanel and whose second is a TextBlock, and many branches reach into those children by
 * index. Callers must set CurrentControl before calling; every overload catches its own exceptions
 * and returns without reporting them.
 */
using MITANIA.FrontEnd.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.ComponentModel;
using MITANIA.FrontEnd.Model;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Windows.Ink;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// All state here is static, so the whole process shares one selection, and every overload
    /// reads the same CurrentControl.
    /// </summary>
    public class ActiveControl
    {
        /// <summary>
        /// Element sized along with the card. A card Width or Height edit sets it to the new size,
        /// an orientation change sets it to the swapped size plus 10, and the zoomed sizes on the
        /// view model are worked out from it.
        /// </summary>
        public static FrameworkElement CurrentBrControl;
        /// <summary>
        /// Backing field for CurrentControl. The ComboItem and ColorItem overloads point it at a
        /// barcode child for one call and restore it in their finally blocks.
        /// </summary>
        private static FrameworkElement _CurrentControl;
        /// <summary>
        /// Second card that follows the front one: it gets the same Width and Height, the BackImage
        /// path and the BackColor brush. Its ActualHeight also places an element set to Position
        /// BOTTOM.
        /// </summary>
        public static FrameworkElement CurrentBackCard;
        /// <summary>
        /// When this is not null, a Rotation edit rotates this element instead of CurrentControl.
        /// </summary>
        public static FrameworkElement CurrentImageBorder;
        /// <summary>
        /// List that gains a ListViewItem each time an element is hidden with Visibility NO.
        /// Showing the element again removes this list's selected entry, so it is treated as both
        /// an ItemsControl and a Selector.
        /// </summary>
        public static FrameworkElement CurrentNonPritableEntry;
        /// <summary>
        /// Distinct values typed into rows whose display name is "field name", kept in the order
        /// they were first entered. Nothing in this class removes entries.
        /// </summary>
        public static List<string> FieldNames = new List<string>();
        /// <summary>
        /// Plain static accessor with no change notification, so bindings are not told when the
        /// selection moves.
        /// </summary>
        public static FrameworkElement CurrentControl
        {
            get { return _CurrentControl; }
            set { _CurrentControl = value; }
        }
        /// <summary>
        /// Handles a printer-settings row. The row's Printersettings text goes through the
        /// converter of the property named by ActualPropertyName. Nothing is set when that property
        /// does not exist, when Printersettings is null, or when the converter cannot read that
        /// input type.
        /// </summary>
        public static void AssignControlProperty(PrinterItem di)
        {
            try
            {

                // The flag is raised before the property lookup, so even an edit that ends up
                // changing nothing marks the design as unsaved. Every overload except the
                // EffectItem one does this first.
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(di.ActualPropertyName);
                if (pi == null) return;
                // The converter is chosen by the target property's type, so the same row text can
                // become a double, a brush or an enum, depending on which property the name
                // resolves to.
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType);
                if (di.Printersettings != null)
                {
                    if (tc.CanConvertFrom(di.Printersettings.GetType()))
                    {
                        var x = tc.ConvertFromString(di.Printersettings);
                        pi.SetValue(CurrentControl, x, null);
                    }
                }

            }
            catch
            {

            }
        }
        /// <summary>
        /// Handles a text row. If the selected element has a CLR property with the row's
        /// ActualPropertyName, the text is converted and applied, with special cases for barcodes,
        /// 2D barcodes and the card template. Otherwise the name is matched by hand against values
        /// that are not plain properties: Left, Top, CustomFormat, Custom, Rotation, field name and
        /// Text.
        /// </summary>
        public static void AssignControlProperty(TextItem ti)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                object o = null;
                // Names such as Left and Top are Canvas attached properties, not CLR properties of
                // the element, so pi is null for them and they are handled in the else branch
                // further down.
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ti.ActualPropertyName);
                // The card's name is saved from the design view model.
                if (CurrentControl.GetType() == typeof(Controls.Card.CardTemplate) && ti.ActualPropertyName == "Name")
                    ((CardDesignViewModel)CurrentControl.DataContext).CardName = ti.TextValue;
                if (pi != null)
                {
                    System.ComponentModel.TypeConverter tc = TypeDescriptor.GetConverter(pi.PropertyType);
                    // The check passes the row text's own runtime type, so it asks whether the
                    // converter reads that type, and ConvertFromString is used after it.
                    if (tc.CanConvertFrom(ti.TextValue.GetType()))
                    {
                        // A multi-selection edit that is not part of a drag takes this path. The
                        // value is handed to PropertyChange, which decides how to apply it,
                        // instead of being set on CurrentControl here.
                        if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged && !DragDropViewModel.isOnDrag)
                        {
                            // The card template is excluded by type name. A card size edit made
                            // during a multi-selection therefore leaves o null and is applied only
                            // by the card block below.
                            if (!(CurrentControl.GetType().Name == "CardTemplate"))
                            {
                                o = tc.ConvertFromString(ti.TextValue);

                                // Height and Width are cut to whole numbers by dropping everything
                                // after the first '.' in the text. For example 120.6 becomes the
                                // string "120", with no rounding, so o changes from the converted
                                // number to a string before it is forwarded.
                                if (ti.ActualPropertyName.Equals("Height"))
                                {
                                    if (o.ToString().Contains('.')) o = o.ToString().Split('.')[0];
                                    // A 2D barcode also keeps its own integer height, parsed from
                                    // the truncated text, in addition to the forwarded edit.
                                    if (CurrentControl.GetType() == typeof(Controls.TwoDBarcodePanel)) (CurrentControl as Controls.TwoDBarcodePanel).TwoDHeight = int.Parse(o.ToString());
                                }

                                if (ti.ActualPropertyName.Equals("Width"))
                                {
                                    if (o.ToString().Contains('.')) o = o.ToString().Split('.')[0];
                                    // Same whole-number rule for the 2D barcode's width.
                                    if (CurrentControl.GetType() == typeof(Controls.TwoDBarcodePanel)) (CurrentControl as Controls.TwoDBarcodePanel).TwoDWidth = int.Parse(o.ToString());
                                }
                                // Both the truncated and the untouched values are forwarded under
                                // the property's real name, together with o.
                                PropertyChange.OnTextPropertySet(ti.ActualPropertyName, o);
                            }
                        }
                        else
                        {
                            // For a barcode StackPanel, the size also goes to its first child.
                            // int.Parse accepts only whole-number text here, so "10.5" throws, and
                            // the catch at the end leaves the method before the panel itself is
                            // set.
                            if (CurrentControl.GetType() == typeof(StackPanel))
                            {
                                if (ti.ActualPropertyName.Equals("Height"))
                                    ((FrameworkElement)((StackPanel)CurrentControl).Children[0]).Height = int.Parse(ti.TextValue);
                                if (ti.ActualPropertyName.Equals("Width"))
                                    ((FrameworkElement)((StackPanel)CurrentControl).Children[0]).Width = int.Parse(ti.TextValue);

                            }
                            // Single-element path: the converted value is set straight on the
                            // selected element. For a barcode, this happens after its child has
                            // been sized.
                            o = tc.ConvertFromString(ti.TextValue);
                            pi.SetValue(CurrentControl, o, null);

                        }
                    }
                    // A card template resize keeps three elements in step: the border element
                    // (CurrentBrControl), the front card and, when present, the back card. It then
                    // recomputes the zoomed size on the view model. This block uses PropertyName,
                    // while the block above uses ActualPropertyName.
                    if (CurrentControl.GetType() == typeof(Controls.Card.CardTemplate) && CurrentBrControl != null)
                    {
                        if (ti.PropertyName == "Width" || ti.PropertyName == "Height")
                        {
                            // o is still null when the multi-selection block skipped the card
                            // template, so the text is converted again here.
                            double d = Convert.ToDouble(o ?? tc.ConvertFromString(ti.TextValue));

                            pi.SetValue(CurrentBrControl, d, null);
                            object x = tc.ConvertFromString(ti.TextValue);
                            pi.SetValue(CurrentControl, x, null);
                            if (CurrentBackCard != null)
                                pi.SetValue(CurrentBackCard, x, null);
                            ((CardDesignViewModel)CurrentControl.DataContext).ZoomWidth = CurrentBrControl.Width + (CurrentBrControl.Width * (((CardDesignViewModel)CurrentControl.DataContext).Zoom *10) / 100);
                            ((CardDesignViewModel)CurrentControl.DataContext).ZoomHeight = CurrentBrControl.Height + (CurrentBrControl.Height * (((CardDesignViewModel)CurrentControl.DataContext).Zoom *10) / 100);
                        }
                    }
                }
                else
                {
                    // Without a matching CLR property, an empty text is ignored entirely, and each
                    // name check below runs only for non-empty text.
                    if (ti.TextValue != "")
                    {
                        // Left skips the text "NaN" and truncates decimals in the row itself, so
                        // TextValue is rewritten; for example "35.8" becomes "35". Unlike Top, the
                        // multi-selection path here does not require a non-empty selection array.
                        if (ti.ActualPropertyName == "Left")
                        {
                            if (ti.TextValue != "NaN")
                            {
                                if (ti.TextValue.Contains('.')) ti.TextValue = ti.TextValue.Split('.')[0];
                                if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.isPropChanged) PropertyChange.OnLeftChange(int.Parse(ti.TextValue));
                                else Canvas.SetLeft(CurrentControl, Convert.ToDouble(ti.TextValue));
                            }


                        }
                        // Top has no "NaN" guard. A multi-selection forwards the truncated text as
                        // a string, while a single element is moved with Canvas.SetTop.
                        if (ti.ActualPropertyName == "Top")
                        {
                            if (ti.TextValue.Contains('.')) ti.TextValue = ti.TextValue.Split('.')[0];
                            if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged) PropertyChange.OnTextPropertySet(ti.ActualPropertyName, ti.TextValue);
                            else Canvas.SetTop(CurrentControl, Convert.ToDouble(ti.TextValue));
                        }
                        // A custom date pattern is applied only while the element's Format row
                        // reads "Custom". The element must be a TextBox, and the date comes from
                        // its Text row. If the Format row is missing, the lookup returns null, and
                        // the outer catch ends the call.
                        if (ti.ActualPropertyName == "CustomFormat")
                        {
                            // Each element carries its own property rows in the CtrPCollection
                            // attached value, and the default collection view over that value
                            // gives access to its sibling rows.
                            ICollectionView view1 = CollectionViewSource.GetDefaultView(CurrentControl.GetValue(DragDropViewModel.CtrPCollection));
                            if (((ComboItem)(view1.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Format"))).ComboValue.Equals("Custom"))
                            {
                                TextBox txt = (TextBox)CurrentControl;
                                DateTime tempDt = ((DateItem)(view1.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Text"))).DateValue;
                                // This round-trips the date through en-US text, written and read
                                // in the same culture, before it is formatted with the user's
                                // custom pattern.
                                tempDt = DateTime.Parse(tempDt.ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US")), System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                                // The row text is used as the format pattern. An invalid pattern
                                // throws, and the outer catch leaves the TextBox unchanged.
                                txt.Text = tempDt.ToString(ti.TextValue);
                            }

                        }
                        // A custom offset applies only while the element's Position row is
                        // "CUSTOM". A wider-than-tall element moves vertically (Top); any other
                        // moves horizontally (Left). Before layout, ActualHeight and ActualWidth
                        // are both 0, so the Left case is taken.
                        if (ti.ActualPropertyName == "Custom")
                        {
                            ICollectionView view = CollectionViewSource.GetDefaultView(CurrentControl.GetValue(DragDropViewModel.CtrPCollection));
                            // This return leaves the whole method, so the Rotation, field name and
                            // Text checks below are skipped for this call.
                            if (view == null) return;
                            ControlViewModel tempControl = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Position"));
                            if (tempControl != null)
                            {
                                if (((ComboItem)tempControl).ComboValue.ToString() == "CUSTOM")
                                {
                                    if (CurrentControl.ActualHeight < CurrentControl.ActualWidth)
                                        Canvas.SetTop(CurrentControl, Convert.ToDouble(ti.TextValue));
                                    else
                                        Canvas.SetLeft(CurrentControl, Convert.ToDouble(ti.TextValue));
                                }
                            }
                        }
                        // The inner try keeps bad rotation text from reaching the outer catch, so
                        // the field name and Text checks below still run. Each call replaces any
                        // existing RenderTransform with a new RotateTransform, so only the angle
                        // is kept.
                        if (ti.ActualPropertyName == "Rotation")
                        {
                            try
                            {
                                if (CurrentImageBorder != null)
                                {
                                    if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged)
                                    {

                                        PropertyChange.OnTextPropertySet("Rotation", ti.TextValue);
                                    }
                                    else
                                        CurrentImageBorder.RenderTransform = new RotateTransform(Convert.ToDouble(ti.TextValue));
                                }
                                else
                                {
                                    if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged)
                                    {
                                        PropertyChange.OnTextPropertySet("Rotation", ti.TextValue);

                                    }
                                    else
                                        CurrentControl.RenderTransform = new RotateTransform(Convert.ToDouble(ti.TextValue));
                                }
                            }

                            catch
                            {
                            }
                        }
                        // This matches the display name, compared without case, rather than
                        // ActualPropertyName. A value already in the list is not added again.
                        if (ti.PropertyName.ToLower() == "field name")
                        {
                            if (!FieldNames.Contains(ti.TextValue))
                            {
                                FieldNames.Add(ti.TextValue);
                            }
                        }
                        // Only a barcode StackPanel reacts to a Text row here: the text becomes
                        // the Data of the BarcodePanel in its first child.
                        if (ti.ActualPropertyName.Equals("Text"))
                        {
                            if (ti.ActualPropertyName == "Text")
                            {
                                if (CurrentControl.GetType() == typeof(StackPanel))
                                {
                                    MITANIA.FrontEnd.Controls.BarcodePanel barCodePanel =
                                        (MITANIA.FrontEnd.Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0];
                                    barCodePanel.Data = ti.TextValue;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Handles a drop-down row: visibility in print, barcode options, card orientation, date
        /// format, image stretch, 2D barcode type and stripe position. Options that match a real
        /// CLR property are also converted and set through reflection, or forwarded for a
        /// multi-selection.
        /// </summary>
        public static void AssignControlProperty(ComboItem ci)
        {
            // Set only on the branch that can repoint CurrentControl at a barcode child. The
            // finally block puts the original selection back even after an early return or an
            // exception.
            FrameworkElement savedControl = null;
            try
            {
                CardDesignViewModel.saveFlag = 1;
                // "NO" hides the element and lists it in the non-printable list. Any other value
                // removes the list's selected entry and shows the element again.
                if (ci.ActualPropertyName == "Visibility")
                {
                    if (ci.ComboValue.ToString() == "NO")
                    {
                        if (CollectionViewSource.GetDefaultView(CurrentControl.GetValue(DragDropViewModel.CtrPCollection)) != null)
                        {
                            ControlViewModel temp = (CollectionViewSource.GetDefaultView(CurrentControl.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Text"));

                            ListViewItem li = new ListViewItem();
                            // A DATE element shows its date value in the list; any other element
                            // shows its Text row value. The entry's Tag holds the element itself,
                            // so clicking the entry can select it again.
                            if (CurrentControl.GetValue(DragDropViewModel.ControlType).ToString() == "DATE")
                                li.Content = ((DateItem)temp).DateValue;
                            else
                                li.Content = ((TextItem)temp).TextValue;
                            li.Tag = CurrentControl;
                            li.Name = CurrentControl.Name;
                            li.PreviewMouseLeftButtonDown += li_PreviewMouseLeftButtonDown;
                            if (CurrentNonPritableEntry as ItemsControl != null) (CurrentNonPritableEntry as ItemsControl).Items.Add(li);
                            // The new entry is selected here because showing an element later
                            // removes whichever entry is selected.
                            if (CurrentNonPritableEntry as Selector != null) (CurrentNonPritableEntry as Selector).SelectedItem = li;

                            if (CurrentNonPritableEntry != null) CurrentNonPritableEntry.Focus();
                            CurrentControl.Visibility = System.Windows.Visibility.Collapsed;
                            // Once the element is collapsed, the selection adorner around it is
                            // removed.
                            DragDropViewModel.RemoveAdornerLayer();
                        }
                    }
                    else
                    {
                        if (CurrentNonPritableEntry != null)
                        {
                            (CurrentNonPritableEntry as ItemsControl).Items.RemoveAt((CurrentNonPritableEntry as Selector).SelectedIndex);
                            CurrentControl.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                else
                {
                    savedControl = CurrentControl;

                    #region Barcode Settings
                    // Barcode options work on the StackPanel's children by index: child 0 is cast
                    // to BarcodePanel and child 1 to TextBlock. A panel with another layout
                    // throws, and the catch ends the call.
                    if (CurrentControl.GetType() == typeof(StackPanel))
                    {
                        if (ci.ActualPropertyName == "Interpretation")
                        {

                            // With interpretation ON, the caption repeats the barcode data; any
                            // other value empties it.
                            if (ci.ComboValue.ToString() == "ON") ((TextBlock)((StackPanel)CurrentControl).Children[1]).Text = ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).Data;
                            else
                                ((TextBlock)((StackPanel)CurrentControl).Children[1]).Text = "";
                        }
                        else if (ci.ActualPropertyName.Equals("CheckDigit"))
                        {
                            // Only the exact text "Yes" turns the option on; any other value turns
                            // it off.
                            if (ci.ComboValue.Equals("Yes")) ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).CheckDigit = true;
                            else ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).CheckDigit = false;
                        }

                        else if (ci.ActualPropertyName.Equals("BarCodeFontFamily"))
                        {
                            // This points CurrentControl at the inner BarcodePanel so the
                            // reflection step below looks up the property on the panel, not the
                            // StackPanel. The finally block at the end restores the original
                            // selection from savedControl, so the swap only lasts for this call.
                            CurrentControl = ((StackPanel)CurrentControl).Children[0] as FrameworkElement;
                            ((Controls.BarcodePanel)CurrentControl).BarcodeFont = ci.ComboValue;
                        }
                        else if (ci.ActualPropertyName.Equals("Alignment"))
                        {
                            // Same temporary swap as for the font family, so the reflection step
                            // below runs against the BarcodePanel.
                            CurrentControl = ((StackPanel)CurrentControl).Children[0] as FrameworkElement;
                            ((Controls.BarcodePanel)CurrentControl).alignment = ci.ComboValue;
                        }
                        else if (ci.ActualPropertyName.Equals("Location"))
                        {
                            CurrentControl = ((StackPanel)CurrentControl).Children[0] as FrameworkElement;
                            ((Controls.BarcodePanel)CurrentControl).location = ci.ComboValue;
                        }
                        else if (ci.ActualPropertyName.Equals("HumanText"))
                        {
                            // HumanText follows the same exact-"Yes" rule as CheckDigit.
                            if (ci.ComboValue.Equals("Yes")) ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).HumanText = true;
                            else ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).HumanText = false;
                        }
                        else if (ci.ActualPropertyName.Equals("EAN"))
                        {
                            // Each option sets the inner barcode's EANStandards to the barcode
                            // library's value of the same name.
                            if (ci.ComboValue == "None") ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).EANStandards = (int)Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.None;
                            if (ci.ComboValue == "ISBN") ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).EANStandards = (int)Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISBN;
                            if (ci.ComboValue == "ISBN13") ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).EANStandards = (int)Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISBN13;
                            if (ci.ComboValue == "ISSN") ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).EANStandards = (int)Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISSN;
                        }
                    }
                    #endregion

                    // CurrentControl may now be the inner BarcodePanel. Names that neither it nor
                    // the panel define leave pi null and fall to the name checks in the else
                    // branch.
                    PropertyInfo pi = CurrentControl.GetType().GetProperty(ci.ActualPropertyName);
                    if (pi != null)
                    {
                        System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType);
                        if ((ci != null))
                        {
                            if (ci.ComboValue != null)
                            {
                                if (tc.CanConvertFrom(ci.ComboValue.GetType()))
                                {
                                    try
                                    {
                                        // The "Photo From File" option is never converted or set
                                        // here.
                                        if (ci.ComboValue != "Photo From File")
                                        {
                                            var x = tc.ConvertFromString(ci.ComboValue);
                                            // A multi-selection gets the display name and the raw
                                            // option text, not the converted value.
                                            if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged) PropertyChange.OnPropertySet(ci.PropertyName, ci.ComboValue);
                                            else pi.SetValue(CurrentControl, x, null);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        // Turning the card swaps its Width and Height and refreshes everything
                        // that depends on them. For a card 340 wide and 215 high, the card becomes
                        // 215 wide and 340 high, and the border becomes 225 by 350.
                        if (ci.ActualPropertyName == "CardOrientation")
                        {
                            try
                            {
                                // The old height is read before the orientation is stored, and the
                                // width after, and both are read before any size is written.
                                double height = CurrentControl.Height;
                                ((CardDesignViewModel)CurrentControl.DataContext).CardOrientation = ci.ComboValue;
                                CardProperty.CardOrientation = ci.ComboValue;
                                ((Controls.Card.CardTemplate)CurrentControl).CardOrientation = ci.ComboValue;
                                double width = CurrentControl.Width;
                                // With an automatic (NaN) size, the orientation is still recorded,
                                // but nothing is swapped or resized.
                                if (double.IsNaN(height) || double.IsNaN(width)) return;
                                CurrentControl.Height = width;
                                CurrentControl.Width = height;
                                if (CurrentBrControl != null)
                                {
                                    CurrentBrControl.Height = width + 10;
                                    CurrentBrControl.Width = height + 10;
                                    // Above Zoom 1, the zoomed size adds 10 percent per step; at
                                    // Zoom 3 a 225 border gives 225 + 225 * 30 / 100 = 292.5. At
                                    // Zoom 1 or below, the zoomed size equals the border size.
                                    if (((CardDesignViewModel)CurrentControl.DataContext).Zoom > 1)
                                    {
                                        ((CardDesignViewModel)CurrentControl.DataContext).ZoomWidth = CurrentBrControl.Width + (CurrentBrControl.Width * (((CardDesignViewModel)CurrentControl.DataContext).Zoom *10) / 100);
                                        ((CardDesignViewModel)CurrentControl.DataContext).ZoomHeight = CurrentBrControl.Height + (CurrentBrControl.Height * (((CardDesignViewModel)CurrentControl.DataContext).Zoom *10) / 100);
                                    }
                                    else
                                    {
                                        ((CardDesignViewModel)CurrentControl.DataContext).ZoomHeight = CurrentBrControl.Height;
                                        ((CardDesignViewModel)CurrentControl.DataContext).ZoomWidth = CurrentBrControl.Width;
                                    }
                                }
                                // The orientation is stored in CardProperty a second time after
                                // resizing.
                                CardProperty.CardOrientation = ci.ComboValue;
                                // The card's own Height and Width rows are rewritten with the
                                // swapped numbers so the grid shows the new size.
                                ICollectionView view = CollectionViewSource.GetDefaultView(((Controls.Card.CardTemplate)CurrentControl).CardProperties);
                                if (view != null)
                                {
                                    ControlViewModel heightItem = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Height"));

                                    if (heightItem != null) ((TextItem)heightItem).TextValue = width.ToString();
                                    ControlViewModel widthItem = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Width"));

                                    if (widthItem != null) ((TextItem)widthItem).TextValue = height.ToString();
                                    // The pre-swap width and height are passed in that order,
                                    // together with the view model's MinWidth.
                                    CardDesignViewModel.SetRowColumnVis(width, height, ((CardDesignViewModel)CurrentControl.DataContext).MinWidth);
                                    // SingleOrDefault expects at most one MAGNETIC STRIPE element
                                    // per canvas. Two raise an exception, and the catch skips the
                                    // rest of the stripe placement.
                                    UIElement frontStripe = CardDesignViewModel.canFront.Children.Cast<UIElement>().Where(x => (x.GetValue(DragDropViewModel.ControlType).ToString() == "MAGNETIC STRIPE")).SingleOrDefault();
                                    if (frontStripe != null)
                                    {
                                        ControlViewModel positionItem = (CollectionViewSource.GetDefaultView(frontStripe.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Position"));
                                        if (positionItem != null)
                                        {
                                            // A BOTTOM stripe is placed 55 above the canvas
                                            // height, for example at 285 on a canvas 340 high; any
                                            // other value puts it at 15.
                                            if (((ComboItem)positionItem).ComboValue == "BOTTOM")
                                                Canvas.SetTop(frontStripe, CardDesignViewModel.canFront.Height - 55);
                                            else
                                                Canvas.SetTop(frontStripe, 15);
                                        }

                                    }
                                    UIElement backStripe = CardDesignViewModel.canBack.Children.Cast<UIElement>().Where(x => (x.GetValue(DragDropViewModel.ControlType).ToString() == "MAGNETIC STRIPE")).SingleOrDefault();
                                    if (backStripe != null)
                                    {
                                        ControlViewModel positionItem = (CollectionViewSource.GetDefaultView(backStripe.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Position"));
                                        if (positionItem != null)
                                        {
                                            if (((ComboItem)positionItem).ComboValue == "BOTTOM")
                                                Canvas.SetTop(backStripe, CardDesignViewModel.canFront.Height - 55);
                                            else
                                                Canvas.SetTop(backStripe, 15);
                                        }

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    else
                    {
                        // Date display for a DesignControl. Custom uses the element's CustomFormat
                        // row as the pattern; any other option is itself used as the pattern.
                        if (ci.ActualPropertyName == "Format")
                        {
                            if (CurrentControl.GetType() == typeof(Controls.DesignControl))
                            {
                                try
                                {
                                    Controls.DesignControl designControl = (Controls.DesignControl)CurrentControl;
                                    ICollectionView view = CollectionViewSource.GetDefaultView(CurrentControl.GetValue(DragDropViewModel.CtrPCollection));
                                    if (ci.ComboValue.Equals("Custom"))
                                    {
                                        if (view != null)
                                        {
                                            ControlViewModel customFormat = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("CustomFormat"));

                                            // An empty or missing CustomFormat row leaves the text
                                            // as it is. The CustomFormat text row applies the
                                            // pattern once one is typed.
                                            if (customFormat != null && (customFormat as TextItem).TextValue != string.Empty)
                                            {
                                                // Same en-US round trip as the CustomFormat text row
                                                // before the pattern is applied.
                                                DateTime tempDt = DateTime.Parse(
                                                    ((DateItem)(view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Text"))).DateValue.ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                                                    System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                                                designControl.Text = tempDt.ToString((customFormat as TextItem).TextValue);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (view != null)
                                        {
                                            ControlViewModel dateVal;
                                            dateVal = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Text"));
                                            // The stored date keeps only its date part, taken from
                                            // current-culture text, and gets the current clock
                                            // time. A pattern such as "HH:mm" therefore shows the
                                            // time at which the option was picked.
                                            DateTime tempDt = DateTime.
                                                Parse(
                                                ((DateItem)dateVal).DateValue.Date.ToString().Split(' ')[0]
                                                + " "
                                                + DateTime.Now.Hour
                                                + ':'
                                                + DateTime.Now.Minute
                                                + ':'
                                                + DateTime.Now.Second
                                                );
                                            designControl.Text = tempDt.ToString(ci.ComboValue);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        // The element's Background must be an ImageBrush; any other brush makes
                        // the cast throw, and the catch ends the call. Each choice of
                        // UniformToFill also takes 5 off the width, so 120 becomes 115, and
                        // picking it again shrinks it further.
                        if (ci.ActualPropertyName == "Stretch")
                        {
                            ImageBrush brush = (ImageBrush)((Control)CurrentControl).Background;
                            if (brush != null)
                            {
                                switch (ci.ComboValue.ToString())
                                {
                                    case "UniformToFill":
                                        brush.Stretch = Stretch.UniformToFill;
                                        CurrentControl.Width = CurrentControl.Width - 5;
                                        break;
                                    case "Uniform":
                                        brush.Stretch = Stretch.Uniform;
                                        break;
                                    case "Fill":
                                        brush.Stretch = Stretch.Fill;
                                        break;
                                    case "None":
                                        brush.Stretch = Stretch.None;
                                        break;
                                }
                            }
                        }
                        if (ci.ActualPropertyName == "IsoType")
                        {
                            // The ISO type choice is kept in a static value shared outside this
                            // element.
                            MITANIA.Card.FrontEnd.StaticTextValue.PropertyType = ci.ComboValue;
                        }
                        // Only these three names change the 2D barcode type; any other value
                        // leaves it unchanged. The cast requires a TwoDBarcodePanel.
                        if (ci.ActualPropertyName.Equals("2DBarCodeFontFamily"))
                        {
                            if (ci.ComboValue.Equals("PDF417")) ((Controls.TwoDBarcodePanel)CurrentControl).BarcodeType = TXTextControl.Barcode.BarcodeType.Pdf417;
                            else if (ci.ComboValue.Equals("QR Code")) ((Controls.TwoDBarcodePanel)CurrentControl).BarcodeType = TXTextControl.Barcode.BarcodeType.QRCode;
                            else if (ci.ComboValue.Equals("DataMatrix")) ((Controls.TwoDBarcodePanel)CurrentControl).BarcodeType = TXTextControl.Barcode.BarcodeType.DataMatrix;
                        }
                        if (ci.ActualPropertyName == "Position")
                        {
                            // TOP and BOTTOM place the element here; CUSTOM is placed by the
                            // Custom text row instead.
                            if (ci.ComboValue.ToString() == "TOP" || ci.ComboValue.ToString() == "BOTTOM")
                            {
                                switch (ci.ComboValue.ToString())
                                {
                                    case "TOP":
                                        if (CurrentControl.ActualHeight < CurrentControl.ActualWidth)
                                        {
                                            // TOP puts a wider-than-tall element 15 from the top
                                            // edge and any other element 15 from the left edge.
                                            Canvas.SetTop(CurrentControl, 15);
                                        }
                                        else
                                            Canvas.SetLeft(CurrentControl, 15);
                                        break;
                                    case "BOTTOM":
                                        // BOTTOM always sets Top, to 55 above the back card's
                                        // ActualHeight; for a height of 215 that is 160.
                                        // CurrentBackCard must be set.
                                        Canvas.SetTop(CurrentControl, CurrentBackCard.ActualHeight - 55);
                                        break;
                                }
                                // The resulting offset is copied into the element's Custom row, so
                                // switching to CUSTOM starts from the current position.
                                ICollectionView view = CollectionViewSource.GetDefaultView(CurrentControl.GetValue(DragDropViewModel.CtrPCollection));
                                // This early return still runs the finally block, which restores
                                // the saved selection.
                                if (view == null) return;
                                ControlViewModel customControl = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Custom"));
                                if (customControl != null)
                                {
                                    if (CurrentControl.ActualHeight < CurrentControl.ActualWidth)
                                        ((TextItem)customControl).TextValue = Canvas.GetTop(CurrentControl).ToString();
                                    else
                                        ((TextItem)customControl).TextValue = Canvas.GetLeft(CurrentControl).ToString();
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Restores the selection if a barcode option had moved CurrentControl to a child.
                if (savedControl != null)
                    CurrentControl = savedControl;
            }
        }
        /// <summary>
        /// Click handler on an entry in the non-printable list. It selects the hidden element
        /// stored in the entry's Tag and shows its rows in the property grid.
        /// </summary>
        public static void li_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var hiddenElement = (FrameworkElement)((FrameworkElement)sender).Tag;

                if (hiddenElement == null) return;

                ICollectionView view = CollectionViewSource.GetDefaultView(hiddenElement.GetValue(DragDropViewModel.CtrPCollection));

                if (view != null)
                {
                    // The grid is bound to the hidden element's own row view, so edits made
                    // afterwards go to that element through CurrentControl.
                    CardDesignViewModel.cardPropertyGrid.lvPropertyACC.ItemsSource = view;
                    CurrentControl = hiddenElement;
                }
                // This runs even when the view is null, and then the adorned element becomes the
                // previous selection.
                DragDropViewModel.currentAdornedElement = CurrentControl;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Handles a row whose ComboValue is converted with the target property's converter. Unlike
        /// the other combo overload, there are no special names and no multi-selection forwarding.
        /// </summary>
        public static void AssignControlProperty(CListItem cl)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(cl.ActualPropertyName);
                if (pi == null) return;
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType);
                if (tc.CanConvertFrom(cl.ComboValue.GetType()))
                {
                    var x = tc.ConvertFromString(cl.ComboValue);
                    pi.SetValue(CurrentControl, x, null);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Handles a date row. The converter is asked about DateValue's own type, but it is given
        /// the date's current-culture text. A missing property ends the call without any change.
        /// </summary>
        public static void AssignControlProperty(DateItem di)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(di.ActualPropertyName);
                if (pi == null) return;
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType);
                if (tc.CanConvertFrom(di.DateValue.GetType()))
                {
                    var x = tc.ConvertFromString(di.DateValue.ToString());
                    pi.SetValue(CurrentControl, x, null);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Handles a numeric up-down row. A multi-selection additionally needs
        /// DragDropViewModel.pressedbool before it takes the group path.
        /// </summary>
        public static void AssignControlProperty(UpDownItem ui)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ui.ActualPropertyName);
                if (pi != null)
                {
                    System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType);
                    // Text the converter cannot read ends the call before anything is changed.
                    if (!tc.CanConvertFrom(ui.TextValue.GetType())) return;
                    var x = tc.ConvertFromString(ui.TextValue);
                    if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged && DragDropViewModel.pressedbool)
                    {
                        if (ui.ActualPropertyName == "FontSize")
                        {
                            // FontSize goes to PropertyChange; any other value is set directly on
                            // each selected element, and CurrentControl is not written separately.
                            PropertyChange.OnUpDownItemChange("FontSize", ui.TextValue);
                        }
                        else
                            foreach (FrameworkElement temp in DragDropViewModel.selectedElementArray)
                                pi.SetValue(temp, x, null);
                    }
                    else
                    {
                        // Single-element FontSize is set first with the plain number and then
                        // overwritten below for the three design control types.
                        pi.SetValue(CurrentControl, x, null);
                        if (ui.ActualPropertyName == "FontSize")
                        {
                            try
                            {
                                if (CurrentControl.GetType() == typeof(Controls.DesignControl))
                                    ((Controls.DesignControl)CurrentControl).FontSize = double.Parse(x.ToString()) * 1.25;
                                if (CurrentControl.GetType() == typeof(Controls.Design_Date))
                                    ((Controls.Design_Date)CurrentControl).FontSize = double.Parse(x.ToString()) * 1.25;
                                if (CurrentControl.GetType() == typeof(Controls.Design_Combo))
                                    ((Controls.Design_Combo)CurrentControl).FontSize = double.Parse(x.ToString()) * 1.25;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
                else
                {
                    // A StackPanel has no CLR FontSize property, so a barcode's size goes to the
                    // BarcodePanel's fontsize text, and only when the text differs.
                    if (CurrentControl.GetType() == typeof(StackPanel))
                    {
                        if (ui.ActualPropertyName == "FontSize")
                        {
                            if (((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).fontsize != ui.TextValue)
                                ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).fontsize = ui.TextValue;
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Handles a font-family row. A barcode StackPanel has no FontFamily property, so the name
        /// goes to its BarcodePanel instead. Other elements get the converted value, or a
        /// multi-selection gets it through PropertyChange.
        /// </summary>
        public static void AssignControlProperty(FontItem ci)
        {

            try
            {
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ci.ActualPropertyName);
                if (pi == null)
                {
                    if (CurrentControl.GetType() == typeof(StackPanel))
                    {
                        if (ci.ActualPropertyName.Equals("FontFamily"))
                        {
                            ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).fontName = ci.FontValue;
                        }
                    }
                    return;
                }
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType);
                if (!tc.CanConvertFrom(ci.FontValue.GetType())) return;
                // For a multi-selection, the converted value is forwarded, not the raw text.
                var x = tc.ConvertFromString(ci.FontValue);
                if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged)
                    PropertyChange.OnFontPropertySet(ci.PropertyName, x);
                else
                pi.SetValue(CurrentControl, x, null);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same steps as the FontItem overload, for the DrawFontItem row type.
        /// </summary>
        public static void AssignControlProperty(DrawFontItem ci)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ci.ActualPropertyName);
                if (pi == null)
                {
                    if (CurrentControl.GetType() == typeof(StackPanel))
                    {
                        if (ci.ActualPropertyName.Equals("FontFamily"))
                        {
                            ((Controls.BarcodePanel)((StackPanel)CurrentControl).Children[0]).fontName = ci.FontValue;
                        }
                    }
                    return;
                }
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(pi.PropertyType);
                if (!tc.CanConvertFrom(ci.FontValue.GetType())) return;
                var x = tc.ConvertFromString(ci.FontValue);
                if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged)
                    PropertyChange.OnFontPropertySet(ci.PropertyName, x);
                else
                pi.SetValue(CurrentControl, x, null);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Handles a list row. Its TextValue is set on the property as it is, with no converter, so
        /// the property must accept that exact type; otherwise SetValue throws and the catch ends
        /// the call.
        /// </summary>
        public static void AssignControlProperty(ListItem ci)
        {

            try
            {
                CardDesignViewModel.saveFlag = 1;
                if (ci.ActualPropertyName == null) return;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ci.ActualPropertyName);
                if (pi == null) return;
                if (ci.TextValue == null) return;
                try
                {
                    // A DesignControl set to Wrap is switched to WrapWithOverflow before the value
                    // is set. For any other element the cast gives null, and the empty catch lets
                    // the assignment below go ahead.
                    if (( CurrentControl as Controls.DesignControl).TextWrapping == TextWrapping.Wrap)
                        (CurrentControl as Controls.DesignControl).TextWrapping = TextWrapping.WrapWithOverflow;
                }
                catch { }

                pi.SetValue(CurrentControl, ci.TextValue, null);
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Handles an image-path row. On a card template, BackImage goes to the back card and
        /// FrontImage to the front card. A non-empty path sets both SelectedPath and the property.
        /// An empty path restores the solid colour from the card's BackColor or FrontColor row. A
        /// null path changes only SelectedPath.
        /// </summary>
        public static void AssignControlProperty(FileItem ci)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ci.ActualPropertyName);
                if (pi != null)
                {
                    if (CurrentControl.GetType() == typeof(Controls.Card.CardTemplate))
                    {
                        if (ci.PropertyName == "BackImage")
                        {
                            if (CurrentBackCard != null)
                            {
                                ((Controls.Card.CardTemplate)CurrentBackCard).SelectedPath = ci.SelectedPath;
                                if (ci.SelectedPath != null && ci.SelectedPath != string.Empty)
                                {
                                    ((Controls.Card.CardTemplate)CurrentBackCard).SelectedPath = ci.SelectedPath;
                                    pi.SetValue(CurrentBackCard, ci.SelectedPath, null);
                                }
                                else if (ci.SelectedPath == string.Empty)
                                {
                                    ICollectionView view = CollectionViewSource.GetDefaultView(((Controls.Card.CardTemplate)CurrentControl).CardProperties);
                                    if (view != null)
                                    {
                                        ControlViewModel backColorItem = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.PropertyName.Equals("BackColor"));
                                        // Without a BackColor row the method returns, leaving the
                                        // old back image property in place.
                                        if (backColorItem == null) return;
                                        else
                                        {
                                            pi.SetValue(CurrentBackCard, ci.SelectedPath, null);
                                            ((Panel)CurrentBackCard).Background = new SolidColorBrush(((ColorItem)backColorItem).ItemColor);
                                        }
                                    }
                                    else
                                        pi.SetValue(CurrentBackCard, ci.SelectedPath, null);
                                }
                            }
                        }
                        else if (ci.PropertyName == "FrontImage")
                        {
                            if (CurrentControl != null)
                            {
                                ((Controls.Card.CardTemplate)CurrentControl).SelectedPath = ci.SelectedPath;
                                if (ci.SelectedPath != null && ci.SelectedPath != string.Empty)
                                {
                                    ((Controls.Card.CardTemplate)CurrentControl).SelectedPath = ci.SelectedPath;
                                    pi.SetValue(CurrentControl, ci.SelectedPath, null);
                                }
                                else if (ci.SelectedPath == string.Empty)
                                {
                                    ICollectionView view = CollectionViewSource.GetDefaultView(((Controls.Card.CardTemplate)CurrentControl).CardProperties);
                                    if (view != null)
                                    {
                                        ControlViewModel frontColorItem = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.PropertyName.Equals("FrontColor"));
                                        // Likewise, without a FrontColor row the front image
                                        // property is left unchanged.
                                        if (frontColorItem == null) return;
                                        else
                                        {
                                            pi.SetValue(CurrentControl, ci.SelectedPath, null);
                                            ((Panel)CurrentControl).Background = new SolidColorBrush(((ColorItem)frontColorItem).ItemColor);
                                        }
                                    }
                                    else
                                    {
                                        ((Controls.Card.CardTemplate)CurrentControl).SelectedPath = ci.SelectedPath;
                                        pi.SetValue(CurrentControl, ci.SelectedPath, null);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // On other elements, a null or empty path is set as it is, and the stretch
                        // is not touched.
                        if (ci.SelectedPath == null || ci.SelectedPath == string.Empty)
                        {
                            pi.SetValue(CurrentControl, ci.SelectedPath, null);
                        }
                        else
                        {
                            pi.SetValue(CurrentControl, ci.SelectedPath, null);
                            // After a real path is set, the element's Stretch row is applied to
                            // whatever ImageBrush its Background now holds. Unlike the Stretch
                            // option, UniformToFill here does not change the width.
                            ICollectionView view = CollectionViewSource.GetDefaultView(CurrentControl.GetValue(DragDropViewModel.CtrPCollection));
                            if (view == null) return;
                            ControlViewModel stretchItem = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Stretch"));
                            if (stretchItem != null)
                            {
                                ImageBrush brush = (ImageBrush)((Control)CurrentControl).Background;
                                if (brush != null)
                                {
                                    switch (((ComboItem)stretchItem).ComboValue.ToString())
                                    {
                                        case "UniformToFill":
                                            brush.Stretch = Stretch.UniformToFill;
                                            break;
                                        case "Uniform":
                                            brush.Stretch = Stretch.Uniform;
                                            break;
                                        case "Fill":
                                            brush.Stretch = Stretch.Fill;
                                            break;
                                        case "None":
                                            brush.Stretch = Stretch.None;
                                            break;
                                    }
                                }

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Handles a data-field row. For a barcode StackPanel, Data is cleaned of carriage returns
        /// and line feeds, so "AB\r\nC" becomes "ABC". The result is written to child 0's Text
        /// (when it has one), to the caption TextBlock and to BarcodePanel.Data.
        /// </summary>
        public static void AssignControlProperty(DataFieldItem ci)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ci.ActualPropertyName);
                bool setOnControl = true;
                if (ci.ActualPropertyName.Equals("Data") && CurrentControl.GetType().Name.Equals("StackPanel"))
                {
                    pi = ((StackPanel)CurrentControl).Children[0].GetType().GetProperty("Text");
                    if (pi != null) pi.SetValue(((StackPanel)CurrentControl).Children[0], ci.TextValue.Replace("\r", "").Replace("\n", ""), null);
                    var sPanel = (StackPanel)CurrentControl;
                    ((TextBlock)sPanel.Children[1]).Text = ci.TextValue.Replace("\r", "").Replace("\n", "");
                    ((Controls.BarcodePanel)sPanel.Children[0]).Data = ci.TextValue.Replace("\r", "").Replace("\n", "");
                    // The panel is made 30 wider than the barcode child, for example 230 for a
                    // child 200 wide.
                    sPanel.Width = ((FrameworkElement)sPanel.Children[0]).Width + 30;
                    // This stops the StackPanel itself from receiving the raw text through the
                    // general setter below.
                    setOnControl = false;
                }
                if ((pi != null && setOnControl != false) && ci.TextValue != null)
                    pi.SetValue(CurrentControl, ci.TextValue, null);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Handles a colour row. A barcode StackPanel's colour goes to its caption TextBlock (child
        /// 1) for this call only, and the finally block restores the selection.
        /// </summary>
        public static void AssignControlProperty(ColorItem ci)
        {
            FrameworkElement savedControl = null;
            try
            {
                CardDesignViewModel.saveFlag = 1;
                savedControl = CurrentControl;
                if (CurrentControl.GetType() == typeof(StackPanel))
                    CurrentControl = ((StackPanel)CurrentControl).Children[1] as FrameworkElement;
                PropertyInfo pi = CurrentControl.GetType().GetProperty(ci.ActualPropertyName);
                if (ci.PropertyName == "BackColor" && CurrentBackCard != null)
                {
                    // BackColor casts CurrentControl to a card template. For any other element the
                    // cast throws, and the catch ends the call before any colour is set.
                    ICollectionView view = CollectionViewSource.GetDefaultView(((Controls.Card.CardTemplate)CurrentControl).CardProperties);
                    // The brush is set on the back card through a property found on
                    // CurrentControl, so both must be the same type.
                    pi.SetValue(CurrentBackCard, new System.Windows.Media.SolidColorBrush(ci.ItemColor), null);
                    if (CurrentBackCard.GetType() != typeof(Controls.Card.CardTemplate)) return;
                    ((Controls.Card.CardTemplate)CurrentBackCard).BackgroundColor = ci.ItemColor.ToString();
                }
                else if (ci.PropertyName == "FrontColor" && CurrentControl != null)
                {
                    ICollectionView view = CollectionViewSource.GetDefaultView(((Controls.Card.CardTemplate)CurrentControl).CardProperties);
                    pi.SetValue(CurrentControl, new System.Windows.Media.SolidColorBrush(ci.ItemColor), null);
                    if (CurrentControl.GetType() != typeof(Controls.Card.CardTemplate)) return;
                    ((Controls.Card.CardTemplate)CurrentControl).BackgroundColor = ci.ItemColor.ToString();
                }
                else if (pi != null)
                {
                    // A 2D barcode keeps its field and font colours as text instead of brushes.
                    if (ci.PropertyName == "FIELD COLOR" && CurrentControl.GetType() == typeof(Controls.TwoDBarcodePanel))
                        ((Controls.TwoDBarcodePanel)CurrentControl).BackColor = ci.ItemColor.ToString();
                    else if (ci.PropertyName == "FONT COLOR" && CurrentControl.GetType() == typeof(Controls.TwoDBarcodePanel))
                        ((Controls.TwoDBarcodePanel)CurrentControl).FontColor = ci.ItemColor.ToString();
                
                   else  if (DragDropViewModel.isPropHandlerInvoked && DragDropViewModel.selectedElementArray.Count > 0 && DragDropViewModel.isPropChanged)
                        PropertyChange.OnColorChange(ci.PropertyName, ci.ItemColor);
                    else
                        pi.SetValue(CurrentControl, new System.Windows.Media.SolidColorBrush(ci.ItemColor), null);

                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (savedControl != null)
                    CurrentControl = savedControl;
            }
        }
        /// <summary>
        /// Handles a brightness and contrast row. Each call replaces the element's Effect with a
        /// new BrightContrastEffect.
        /// </summary>
        internal static void AssignControlProperty(EffectItem ei)
        {
            try
            {
                // Brightness may hold both values as "brightness,contrast", so "0.2,0.5" gives
                // Brightness 0.2 and Contrast 0.5. Without a comma, Contrast is read from its own
                // field.
                if (ei.Brightness.Contains(","))
                {
                    CurrentControl.Effect = new Controls.BrightContrastEffect() { Contrast = Convert.ToDouble(ei.Brightness.Split(',')[1]), Brightness = Convert.ToDouble(ei.Brightness.Split(',')[0])
                    };
                }
                else
                    CurrentControl.Effect =
                        new Controls.BrightContrastEffect() { Brightness = Convert.ToDouble(ei.Brightness), Contrast = Convert.ToDouble(ei.Contrast) };
            }
            catch (Exception ex)
            {
            }
        }
    }
}
