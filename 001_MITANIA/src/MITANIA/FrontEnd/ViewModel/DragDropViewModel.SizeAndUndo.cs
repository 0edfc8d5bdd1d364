/*
 * Nudges, resizes and centres the selected design controls, and undoes the newest recorded
 * designer step. Each layout method first changes the WPF element itself (Width, Height,
 * Canvas.Left or Canvas.Top). It then writes the same number as text into the matching entry of
 * that element's property collection, which is read from the CtrPCollection attached value, so the
 * element and its editable property items agree. Undo takes every actionUndoList entry with the
 * highest ActionUndoId and applies it to the front or back canvas of CardDesignViewModel. For each
 * entry it adds an ActionRedo with the same id that holds the value or action word it replaced.
 * The shared flags isPropChanged and ControlLoading are switched off or on while values are
 * written and set back afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MITANIA.FrontEnd.Controls;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The card designer's drag-and-drop, selection, clipboard, size/align and undo/redo handling.
    /// </summary>
    public partial class DragDropViewModel : ViewModelBase
    {
        #region Properties

        #region ControlSizeWidth

        /// <summary>
        /// Gives every selected element the width of the first selected one. Example: if the first
        /// element is 120 wide, every other selected element gets Width 120 and its "Width"
        /// property item reads "120". Any exception is caught and dropped, so a failure part-way
        /// leaves the elements that were already changed as they are.
        /// </summary>
        public void onControlSizeWidth()
        {
           
            try
            {
                
                // With nothing selected the method returns before index 0 is read, so an empty
                // selection does nothing.
                double targetSize = 0;
                if (selectedElementArray.Count == 0) return;
                // ActualWidth is the rendered width of the first element, not its Width setting,
                // so an element sized by layout still yields a number.
                targetSize = ((FrameworkElement)selectedElementArray[0]).ActualWidth;
                // The Width is set on every element, including the first, before any property item
                // is touched.
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => x.Width = targetSize);
                foreach (FrameworkElement sConv in selectedElementArray)
                {
                    // isPropChanged is false only while each property item is written and is set
                    // back to true after it, one element at a time.
                    isPropChanged = false;
                    // The element's property items come from the source collection behind the
                    // default view of its CtrPCollection value; each item is matched by its
                    // ActualPropertyName.
                    var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                    var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Width"));
                    // An element with no "Width" item keeps its new Width, but no property text is
                    // written for it.
                    if (CollectionResource != null) ((TextItem)CollectionResource).TextValue = targetSize.ToString();
                    isPropChanged = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region ArrowKeysEvent

        /// <summary>
        /// Moves every selected element left by 4 units, or by 1 when the modifier is exactly
        /// Shift; Shift combined with another modifier still moves 4. Example: a Left text of "100"
        /// becomes 96, or 99 with Shift. Unlike the size methods, isPropChanged is not touched
        /// here.
        /// </summary>
        public void onKeyLeft(ModifierKeys modifierKeys)
        {
            foreach (FrameworkElement sConv in selectedElementArray)
            {


                // The current position is read from the "Left" property text, not from
                // Canvas.GetLeft, so that text is what the step is added to.
                var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                if (CollectionResource == null)
                {
                    // A selected element without a "Left" item ends the whole loop, so it and
                    // every element after it stay put while the earlier ones have already moved.
                    break;
                }
                // The text is parsed with the current culture, and the new value is written back
                // with ToString in the same culture.
                double val = Convert.ToDouble(((TextItem)CollectionResource).TextValue);
                double newval = modifierKeys == ModifierKeys.Shift ? val - 1 : val - 4;
                // The canvas position is set first and then the property text, so both hold the
                // same number.
                Canvas.SetLeft(sConv, newval);
                ((TextItem)CollectionResource).TextValue = newval.ToString();
            }
        }

        /// <summary>
        /// Mirror of onKeyLeft that adds the step: "100" becomes 104, or 101 with Shift alone.
        /// </summary>
        public void onKeyRight(ModifierKeys modifierKeys)
        {
            foreach (FrameworkElement sConv in selectedElementArray)
            {

                var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                if (CollectionResource == null)
                {
                    break;
                }
                double val = Convert.ToDouble(((TextItem)CollectionResource).TextValue);
                // Positive steps move right, because Canvas.Left grows to the right.
                double newval = modifierKeys == ModifierKeys.Shift ? val + 1 : val + 4;
                Canvas.SetLeft(sConv, newval);
                ((TextItem)CollectionResource).TextValue = newval.ToString();
            }
        }

        /// <summary>
        /// Moves the selected elements up by lowering Canvas.Top, because Top grows downward on a
        /// WPF canvas. Example: "50" becomes 46, or 49 with Shift alone. A missing "Top" item stops
        /// the loop, as in onKeyLeft.
        /// </summary>
        public void onKeyUp(ModifierKeys modifierKeys)
        {
            foreach (FrameworkElement sConv in selectedElementArray)
            {

                var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
                if (CollectionResource == null)
                {
                    break;
                }
                double val = Convert.ToDouble(((TextItem)CollectionResource).TextValue);
                // Subtracting from Top is what moves an element up.
                double newval = modifierKeys == ModifierKeys.Shift ? val - 1 : val - 4;
                Canvas.SetTop(sConv, newval);
                ((TextItem)CollectionResource).TextValue = newval.ToString();
            }
        }

        /// <summary>
        /// Moves the selected elements down by raising Canvas.Top by 4, or 1 with Shift alone.
        /// Example: "50" becomes 54. It stops at the first element that has no "Top" item.
        /// </summary>
        public void onKeyDown(ModifierKeys modifierKeys)
        {

            foreach (FrameworkElement sConv in selectedElementArray)
            {

                var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
                if (CollectionResource == null)
                {
                    break;
                }
                double val = Convert.ToDouble(((TextItem)CollectionResource).TextValue);
                double newval = modifierKeys == ModifierKeys.Shift ? val + 1 : val + 4;
                Canvas.SetTop(sConv, newval);
                ((TextItem)CollectionResource).TextValue = newval.ToString();
            }
        }

        #endregion

        #region ControlSizeHeight

        /// <summary>
        /// Each read of the property builds a new RelayCommand that calls onControlSizeHeight.
        /// </summary>
        public ICommand ControlSizeHeight
        {
            get { return new RelayCommand(param => onControlSizeHeight()); }
        }
        /// <summary>
        /// Gives every selected element the rendered height of the first selected one and writes
        /// that number into each element's "Height" property text. Unlike the width method, it
        /// leaves isPropChanged unchanged. Errors are caught and dropped.
        /// </summary>
        public void onControlSizeHeight()
        {
            try
            {

                double targetSize = 0;
                if (selectedElementArray.Count == 0) return;
                // Example: if the first element renders 30 high, every selected element gets
                // Height 30 and its "Height" item reads "30".
                targetSize = ((FrameworkElement)selectedElementArray[0]).ActualHeight;
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => x.Height = targetSize);

                // The elements are taken as DependencyObject here because only GetValue is needed
                // to reach the property collection.
                foreach (DependencyObject sConv in selectedElementArray)
                {
                    var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                    var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Height"));
                    // Elements without a "Height" item keep the new Height, and no property text
                    // is written for them.
                    if (CollectionResource != null) ((TextItem)CollectionResource).TextValue = targetSize.ToString();
                }

            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region ControlSizeBoth

        public ICommand ControlSizeBoth
        {
            get { return new RelayCommand(param => onControlSizeBoth()); }
        }

        /// <summary>
        /// Matches both width and height to the first selected element. The two calls each read the
        /// first element's own rendered size, so the width step does not change the height that is
        /// used.
        /// </summary>
        public void onControlSizeBoth()
        {
            // Width goes first, with isPropChanged toggled around each write; height follows
            // without the toggle. Each call swallows its own errors, so a failure in one does not
            // stop the other.
            onControlSizeWidth();
            onControlSizeHeight();
        }
        #endregion

        #region ControlHorizontally

        public ICommand ControlHorizontally
        {
            get { return new RelayCommand(param => onControlHorizontally()); }
        }
        /// <summary>
        /// Centres every selected element across the card: Left = card width / 2 − element width /
        /// 2. Example: card 400 wide, element 100 wide gives Left 150. The new Left is then copied
        /// into the element's "Left" property text.
        /// </summary>
        private void onControlHorizontally()
        {
            try
            {
                if (selectedElementArray.Count == 0) return;
                // Both widths are rendered (Actual) sizes. An element wider than the card gets a
                // negative Left.
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => Canvas.SetLeft(x, myCard.ActualWidth / 2 - x.ActualWidth / 2));

                foreach (FrameworkElement sConv in selectedElementArray)
                {

                    var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                    var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                    // The text is read back from Canvas.GetLeft, so it holds exactly the value
                    // that was just set.
                    if (CollectionResource != null) ((TextItem)CollectionResource).TextValue = Canvas.GetLeft(sConv).ToString();
                    
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region ControlVertically

        public ICommand ControlVertically
        {
            get { return new RelayCommand(param => onControlVertically()); }
        }
        /// <summary>
        /// Centres every selected element down the card with Top = card height / 2 − element height
        /// / 2. Example: card 250 high, element 50 high gives Top 100. That value is copied into
        /// the "Top" property text, and errors are swallowed.
        /// </summary>
        private void onControlVertically()
        {
            try
            {
                if (selectedElementArray.Count == 0) return;
                // Only Top changes here, so an element's horizontal position stays as it was.
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => Canvas.SetTop(x, myCard.ActualHeight / 2 - x.ActualHeight / 2));


                foreach (FrameworkElement sConv in selectedElementArray)
                {

                    var properties = CollectionViewSource.GetDefaultView(sConv.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                    var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
                    if (CollectionResource != null) ((TextItem)CollectionResource).TextValue = Canvas.GetTop(sConv).ToString();

                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region Undo

        /// <summary>
        /// Each read builds a new RelayCommand that calls onUndo.
        /// </summary>
        public ICommand Undo
        {
            get { return new RelayCommand(param => onUndo()); }
        }
        /// <summary>
        /// Reverses one undo step, made of all actionUndoList entries that share the highest
        /// ActionUndoId. Each entry is handled on the canvas named by CardSide, and each one adds
        /// an ActionRedo with the same id. For an element entry, that ActionRedo holds the action
        /// word; for a property entry, it holds the value that was there before the undo. When the
        /// list is empty, neither the loop nor the removal in finally evaluates its predicate.
        /// </summary>
        public void onUndo()
        {

            try
            {
                // ControlLoading is true for the whole undo and is set back to false in finally.
                ControlLoading = true;
                // PropVal carries, into each entry's ActionRedo, either the action word or the
                // property value that was just replaced.
                string PropVal = "";
                // Every entry with the highest ActionUndoId is undone; one step can hold several
                // entries, such as the Top and Left of a move.
                foreach (ActionUndo actUndo in actionUndoList.Where(x => x.ActionUndoId == actionUndoList.Max(y => y.ActionUndoId)))
                {
                    // Entries whose CardSide is neither "Front" nor "Back" change nothing but
                    // still add an ActionRedo, holding whatever PropVal last had.
                    if (actUndo.CardSide == "Front")
                    {
                        // The target control is found by comparing each canvas child's Name with
                        // CardControl. It is null when no child matches, as for a deleted element.
                        var UIElem = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().ToList().FirstOrDefault(x => x.Name.ToString() == actUndo.CardControl.ToString());
                        // ElementBool marks an entry that added or removed a whole element;
                        // otherwise the entry holds an earlier value of one property.
                        if (actUndo.ElementBool)
                        {
                            //Add/Del/Cut - Based on the the value element will be added/ deleted / cutted       

                            //Text of the listviewitem
                            string LiElemContent = "";
                            // PropertyValue holds the action that is being reversed, and the same
                            // word is kept for the redo entry.
                            switch (actUndo.PropertyValue)
                            {
                                // Undoing an add removes the matching element from the canvas.
                                case "Add":
                                    PropVal = "Add";
                                    CardDesignViewModel.canFront.Children.Remove(UIElem);
                                    break;
                                // Undoing a delete puts the stored FElement back onto the canvas.
                                // If that element is hidden, it is also listed again in the
                                // non-printable entries list.
                                case "Del":
                                    {
                                        PropVal = "Del";

                                        // The restored element gets a new name built from GetMaxID
                                        // of the canvas, so it may no longer match the CardControl
                                        // that the entry recorded.
                                        actUndo.FElement.Name = "dc_" + GetMaxID(CardDesignViewModel.canFront).ToString();

                                        // Only hidden elements get a list item, which shows either
                                        // today's short date or the control's text.
                                        if (actUndo.FElement.Visibility.Equals(Visibility.Hidden))
                                        {
                                            ListViewItem li = new ListViewItem();
                                            // A control whose ControlType is "DATE" is listed with
                                            // the current date rather than its own text.
                                            if (actUndo.FElement.GetValue(DragDropViewModel.ControlType).ToString() == "DATE")
                                                LiElemContent = DateTime.Now.ToShortDateString();
                                            else
                                                LiElemContent = (actUndo.FElement as MITANIA.FrontEnd.Controls.DesignControl).Text;
                                            li.Content = LiElemContent;

                                            // The list item shares ActiveControl's click handler
                                            // and keeps the element in Tag and its name in Name,
                                            // so the item and the element stay linked.
                                            li.PreviewMouseLeftButtonDown += ActiveControl.li_PreviewMouseLeftButtonDown;
                                            li.Tag = actUndo.FElement;
                                            li.Name = actUndo.FElement.Name;

                                            ((ItemsControl)ActiveControl.CurrentNonPritableEntry).Items.Add(li);
                                        }

                                        // The element is added to the canvas after its list item,
                                        // whether or not it is hidden.
                                        CardDesignViewModel.canFront.Children.Add(actUndo.FElement);
                                        break;
                                    }
                                // Undoing a paste removes the pasted element, the same way undoing
                                // an add does.
                                case "Paste":
                                    PropVal = "Paste";
                                    CardDesignViewModel.canFront.Children.Remove(UIElem);
                                    break;
                                // Undoing a cut puts the stored FElement back on the canvas
                                // without renaming it or adding a list item.
                                case "Cut":
                                    PropVal = "Cut";
                                    CardDesignViewModel.canFront.Children.Add(actUndo.FElement);
                                    break;
                            }
                        }
                        else
                        {
                            // A property entry whose control is no longer on the canvas changes
                            // nothing, but it still adds an ActionRedo below.
                            if (UIElem != null)
                            {
                                //ControlProperty - Gets the original value of particular property

                                ActiveControl.CurrentControl = UIElem;
                                // Setting CurrentControl first makes the control being changed the
                                // active one before its property item is written.
                                var properties = CollectionViewSource.GetDefaultView(UIElem.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                                var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.ToString() == actUndo.ControlProperty.ToString());
                                //property collection of item
                                if (CollectionResource != null)
                                {
                                    // isPropChanged stays false while the old value is written
                                    // back and is set to true again after the type branches.
                                    isPropChanged = false;
                                    // The type tests use exact GetType equality, so an item of any
                                    // other type, derived ones included, keeps its value and
                                    // leaves PropVal unchanged.
                                    if (CollectionResource.GetType() == typeof(TextItem))
                                    {
                                        // The present value is saved in PropVal before the stored
                                        // value replaces it.
                                        PropVal = ((TextItem)CollectionResource).TextValue.ToString();
                                        ((TextItem)CollectionResource).TextValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(ComboItem))
                                    {
                                        PropVal = ((ComboItem)CollectionResource).ComboValue.ToString();
                                        ((ComboItem)CollectionResource).ComboValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(FontItem))
                                    {
                                        PropVal = ((FontItem)CollectionResource).FontValue.ToString();
                                        ((FontItem)CollectionResource).FontValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(ListItem))
                                    {
                                        PropVal = ((ListItem)CollectionResource).TextValue.ToString();
                                        ((ListItem)CollectionResource).TextValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(FileItem))
                                    {
                                        PropVal = ((FileItem)CollectionResource).SelectedPath.ToString();
                                        ((FileItem)CollectionResource).SelectedPath = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(ColorItem))
                                    {
                                        // Colours are kept as text. The present colour is saved as
                                        // its Color string, and the stored string is parsed back
                                        // with ColorConverter.
                                        Color cval = ((ColorItem)CollectionResource).ItemColor;
                                        PropVal = cval.ToString();
                                        ((ColorItem)CollectionResource).ItemColor =
                                            (Color)ColorConverter.ConvertFromString(
                                                actUndo.PropertyValue.ToString());
                                    }
                                    else if (CollectionResource.GetType() == typeof(UpDownItem))
                                    {
                                        PropVal = ((UpDownItem)CollectionResource).TextValue.ToString();
                                        ((UpDownItem)CollectionResource).TextValue = actUndo.PropertyValue.ToString();
                                    }
                                    // isPropChanged is set back here only when a matching property
                                    // item was found.
                                    isPropChanged = true;
                                }

                            }
                        }

                    }
                    else if (actUndo.CardSide == "Back")
                    {
                        // The back side repeats the front-side handling against canBack: the same
                        // lookup by name, the same four action words and the same property-type
                        // branches.
                        var UIElem = CardDesignViewModel.canBack.Children.Cast<FrameworkElement>().ToList().FirstOrDefault(x => x.Name.ToString() == actUndo.CardControl.ToString());
                        if (actUndo.ElementBool)
                        {
                            //Add/Del/Cut - Based on the the value element will be added/ deleted / cutted       
                            //Text of the listviewitem
                            string LiElemContent = "";
                            switch (actUndo.PropertyValue)
                            {
                                case "Add":
                                    PropVal = "Add";
                                    CardDesignViewModel.canBack.Children.Remove(UIElem);
                                    break;
                                case "Del":
                                    {
                                        PropVal = "Del";

                                        // As on the front, a restored element is renamed from the
                                        // back canvas's GetMaxID.
                                        actUndo.FElement.Name = "dc_" + GetMaxID(CardDesignViewModel.canBack).ToString();

                                        if (actUndo.FElement.Visibility.Equals(Visibility.Hidden))
                                        {
                                            ListViewItem li = new ListViewItem();
                                            if (actUndo.FElement.GetValue(DragDropViewModel.ControlType).ToString() == "DATE")
                                                LiElemContent = DateTime.Now.ToShortDateString();
                                            else
                                                LiElemContent = (actUndo.FElement as MITANIA.FrontEnd.Controls.DesignControl).Text;

                                            li.Content = LiElemContent;
                                            li.PreviewMouseLeftButtonDown += ActiveControl.li_PreviewMouseLeftButtonDown;
                                            li.Tag = actUndo.FElement;
                                            li.Name = actUndo.FElement.Name;

                                            ((ItemsControl)ActiveControl.CurrentNonPritableEntry).Items.Add(li);
                                        }

                                        CardDesignViewModel.canBack.Children.Add(actUndo.FElement);
                                        break;
                                    }
                                case "Paste":
                                    PropVal = "Paste";
                                    CardDesignViewModel.canBack.Children.Remove(UIElem);
                                    break;
                                case "Cut":
                                    PropVal = "Cut";
                                    CardDesignViewModel.canBack.Children.Add(actUndo.FElement);
                                    break;
                            }
                        }
                        else
                        {
                            // A property entry for a back-side control that is missing is skipped,
                            // but it still adds an ActionRedo.
                            if (UIElem != null)
                            {
                                //ControlProperty - Gets the original value of particular property
                                ActiveControl.CurrentControl = UIElem;
                                var properties = CollectionViewSource.GetDefaultView(UIElem.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>;
                                var CollectionResource = properties.FirstOrDefault(m => m.ActualPropertyName.ToString() == actUndo.ControlProperty.ToString());
                                //property collection of item
                                if (CollectionResource != null)
                                {
                                    isPropChanged = false;
                                    if (CollectionResource.GetType() == typeof(TextItem))
                                    {
                                        PropVal = ((TextItem)CollectionResource).TextValue.ToString();
                                        ((TextItem)CollectionResource).TextValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(ComboItem))
                                    {
                                        PropVal = ((ComboItem)CollectionResource).ComboValue.ToString();
                                        ((ComboItem)CollectionResource).ComboValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(FontItem))
                                    {
                                        PropVal = ((FontItem)CollectionResource).FontValue.ToString();
                                        ((FontItem)CollectionResource).FontValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(ListItem))
                                    {
                                        PropVal = ((ListItem)CollectionResource).TextValue.ToString();
                                        ((ListItem)CollectionResource).TextValue = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(FileItem))
                                    {
                                        PropVal = ((FileItem)CollectionResource).SelectedPath.ToString();
                                        ((FileItem)CollectionResource).SelectedPath = actUndo.PropertyValue.ToString();
                                    }
                                    else if (CollectionResource.GetType() == typeof(ColorItem))
                                    {
                                        Color cval = ((ColorItem)CollectionResource).ItemColor;
                                        PropVal = cval.ToString();
                                        ((ColorItem)CollectionResource).ItemColor =
                                            (Color)ColorConverter.ConvertFromString(
                                                actUndo.PropertyValue.ToString());
                                    }
                                    else if (CollectionResource.GetType() == typeof(UpDownItem))
                                    {
                                        PropVal = ((UpDownItem)CollectionResource).TextValue.ToString();
                                        ((UpDownItem)CollectionResource).TextValue = actUndo.PropertyValue.ToString();
                                    }
                                    // Set back after the property item on the back side is
                                    // written.
                                    isPropChanged = true;
                                }

                            }
                        }
                    }
                    //Adding Action to Redo List - Storing Last performed Action in a collection
                    actionRedoList.Add(new ActionRedo() { ActionUndoId = actUndo.ActionUndoId, CardControl = actUndo.CardControl, CardSide = actUndo.CardSide, ControlProperty = actUndo.ControlProperty, ElementBool = actUndo.ElementBool, FElement = actUndo.FElement, PropertyValue = PropVal });
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user in a message box. The finally block still drops
                // the step, so the entries after the failing one are not retried.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Every entry with the highest ActionUndoId is removed from the undo list.
                actionUndoList.RemoveAll(x => x.ActionUndoId == actionUndoList.Max(y => y.ActionUndoId));
                // Runs whether or not anything above throws.
                isPropChanged = true;
                // Pairs with the ControlLoading = true at the start of the undo.
                ControlLoading = false;
            }
        }

        #endregion

        #region Redo
        /// <summary>
        /// Each read builds a new RelayCommand that calls onRedo.
        /// </summary>
        public ICommand Redo
        {
            get { return new RelayCommand(param => onRedo()); }
        }
        #endregion
        #endregion Properties
    }
}
