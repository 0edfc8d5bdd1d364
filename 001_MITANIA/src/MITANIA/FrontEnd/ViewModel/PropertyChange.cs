/*
 * Pushes a value edited in the property panel to every selected design element. Each method walks
 * DragDropViewModel.selectedElementArray and makes each element the ActiveControl in turn. It
 * reads the element's property list from the attached CtrPCollection through its default
 * collection view, finds the matching item and writes the value into it.
 * DragDropViewModel.isPropChanged is false for the whole loop and set back to true afterwards.
 * After the loop, ActiveControl.CurrentControl is left on the last selected element.
 */
using MITANIA.FrontEnd.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using MITANIA.FrontEnd;

namespace MITANIA.FrontEnd.ViewModel
{
    public class PropertyChange
    {
        /// <summary>
        /// Writes the given integer, as text, into each selected element's Left item.
        /// </summary>
        public static void OnLeftChange(int left)
        {
            DragDropViewModel.isPropChanged = false;
            foreach (FrameworkElement view in DragDropViewModel.selectedElementArray)
            {
                ActiveControl.CurrentControl = view;
                // Items are matched by ActualPropertyName here; the item found must be a TextItem
                // or the cast throws.
                ControlViewModel modelview = (CollectionViewSource.GetDefaultView(view.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals("Left"));
                if (modelview != null)
                    ((TextItem)modelview).TextValue = left.ToString();
            }
            DragDropViewModel.isPropChanged = true;
        }

        public static void OnTextPropertySet(string property, object valuetoset)
        {
            DragDropViewModel.isPropChanged = false;
            foreach (FrameworkElement view in DragDropViewModel.selectedElementArray)
            {
                ActiveControl.CurrentControl = view;
                ICollectionView itms = CollectionViewSource.GetDefaultView(view.GetValue(DragDropViewModel.CtrPCollection));
                ControlViewModel modelview = (itms.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals(property));
                if (modelview != null)
                {
                    // Only the first comma-separated part is kept for BorderThickness, so
                    // "2,2,2,2" is written as "2".
                    if (property.Equals("BorderThickness"))
                    {
                        ((TextItem)modelview).TextValue = valuetoset.ToString().Split(',')[0];
                    }
                    else
                    {
                        if (property.Equals("BorderThickness") && valuetoset.ToString().Contains(','))
                            valuetoset = valuetoset.ToString().Split(',')[0];
                        ((TextItem)modelview).TextValue = valuetoset.ToString();
                    }
                }
                // The border colour item is assigned its own current colour, which runs its setter
                // again after the text change.
                ControlViewModel modelcolorview = (itms.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals("BorderBrush"));
                if (modelcolorview != null)
                    ((ColorItem)modelcolorview).ItemColor = ((ColorItem)modelcolorview).ItemColor;

            }
            DragDropViewModel.isPropChanged = true;
        }


        public static void OnPropertySet(string property, object valuetoset)
        {
            DragDropViewModel.isPropChanged = false;
            foreach (FrameworkElement view in DragDropViewModel.selectedElementArray)
            {
                ActiveControl.CurrentControl = view;
                ICollectionView itemscoll = CollectionViewSource.GetDefaultView(view.GetValue(DragDropViewModel.CtrPCollection));
                // Matched by PropertyName; when that fails, VerticalAlignment is retried as
                // "VERTICAL ALIGNMENT". The value is written as text into a ComboItem.
                ControlViewModel modelview = (itemscoll.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.PropertyName.Equals(property));
                if (modelview == null)
                {
                    modelview = (itemscoll.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.PropertyName.Equals(property.Replace("VerticalAlignment", "VERTICAL ALIGNMENT")));
                }
                if (modelview != null)
                    ((ComboItem)modelview).ComboValue = valuetoset.ToString();
            }
            DragDropViewModel.isPropChanged = true;
        }

        public static void OnFontPropertySet(string property, object valuetoset)
        {
            DragDropViewModel.isPropChanged = false;
            foreach (FrameworkElement view in DragDropViewModel.selectedElementArray)
            {
                ActiveControl.CurrentControl = view;
                // Matched by PropertyName and written as text into a FontItem.
                ControlViewModel modelview = (CollectionViewSource.GetDefaultView(view.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.PropertyName.Equals(property));
                if (modelview != null)
                    ((FontItem)modelview).FontValue = valuetoset.ToString();
            }
            DragDropViewModel.isPropChanged = true;
        }

        public static void OnColorChange(string propertyname, Color cl)
        {
            DragDropViewModel.isPropChanged = false;
            foreach (FrameworkElement view in DragDropViewModel.selectedElementArray)
            {
                ActiveControl.CurrentControl = view;
                ICollectionView itemscoll = CollectionViewSource.GetDefaultView(view.GetValue(DragDropViewModel.CtrPCollection));
                ControlViewModel modelview = (itemscoll.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.PropertyName.Equals(propertyname));
                if (modelview == null)
                {
                    // Fallback spelling: a name such as "BORDER COLOR" is retried as "BORDER
                    // COLOUR".
                    modelview = (itemscoll.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.PropertyName.Equals(propertyname.Replace("COLOR", "COLOUR")));
                }
                if (modelview != null)
                    ((ColorItem)modelview).ItemColor = cl;
            }
            DragDropViewModel.isPropChanged = true;
        }

        public static void OnUpDownItemChange(string propertyname, string updown)
        {
            DragDropViewModel.isPropChanged = false;
            foreach (FrameworkElement view in DragDropViewModel.selectedElementArray)
            {
                ActiveControl.CurrentControl = view;
                // The item receives the raw string; the font size below uses the parsed number.
                ControlViewModel modelview = (CollectionViewSource.GetDefaultView(view.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault<ControlViewModel>(m => m.ActualPropertyName.Equals(propertyname));
                if (modelview != null)
                    ((UpDownItem)modelview).TextValue = updown;


                try
                {
                    // Only these three exact types get a font size, 1.25 times the entered value,
                    // so "8" gives 10; subclasses are not matched. A value that does not parse as
                    // a double is dropped by the empty catch, and the item text stays set.
                    if (ActiveControl.CurrentControl.GetType() == typeof(DesignControl))
                        ((System.Windows.Controls.Control)ActiveControl.CurrentControl).FontSize = (double.Parse(updown) * 1.25);
                    if (ActiveControl.CurrentControl.GetType() == typeof(Design_Date))
                        ((System.Windows.Controls.Control)ActiveControl.CurrentControl).FontSize = (double.Parse(updown)* 1.25);
                    if (ActiveControl.CurrentControl.GetType() == typeof(Design_Combo))
                        ((System.Windows.Controls.Control)ActiveControl.CurrentControl).FontSize = (double.Parse(updown) * 1.25);
                   
                }
                catch
                {
                }
            }
            DragDropViewModel.isPropChanged = true;
            // pressedbool is also cleared after the loop, unlike in the other methods.
            DragDropViewModel.pressedbool = false;
        }
    }
}
