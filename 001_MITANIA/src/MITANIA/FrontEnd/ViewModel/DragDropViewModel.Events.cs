/*
 * Handles mouse, size and key events for elements on the card canvases, plus the right-click
 * alignment commands. A left press on an element (txt_PreviewMouseLeftButtonDown), or a selection
 * made through ControlDropped or ShowallelementSelected, sets the shared static
 * currentAdornedElement. It also attaches a ResizingAdorner, adds the element to
 * selectedElementArray and binds the property grid to the element's CtrPCollection. Later
 * left-button moves drag that element and the other selected elements, then write the new Left and
 * Top back into the collection. PressedBool links a press to the first move after it, which
 * records the pre-drag position as an undo pair. Key handlers send shortcuts through
 * HandleShortcutKeyes and track CtrlKeyPressed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MITANIA.FrontEnd.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

namespace MITANIA.FrontEnd.ViewModel
{
    // STANDARD ELEMENT DRAG

    public partial class DragDropViewModel : ViewModelBase
    {
        #region Events

        //Get current MouseMove event 
        public static void OnCanBackPreviewMouseMove(object sender, MouseEventArgs e)
        {

            // The outer try swallows any exception, so a failure during a mouse move never reaches
            // WPF's event routing.
            try
            {
                // Every direct child of canBack whose exact type is RectangleControl,
                // EllipseControl or DesignControl is cast to TextBoxBase and made read-only, which
                // stops typing into it. GetType() is an exact match, so subclasses of these types
                // are skipped.
                try
                {
                    foreach (UIElement ui in CardDesignViewModel.canBack.Children)
                    {
                        if (ui.GetType() == typeof(MITANIA.FrontEnd.Controls.RectangleControl))
                            ((TextBoxBase)ui).IsReadOnly = true;
                        if (ui.GetType() == typeof(MITANIA.FrontEnd.Controls.EllipseControl))
                            ((TextBoxBase)ui).IsReadOnly = true;
                        if (ui.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))
                            ((TextBoxBase)ui).IsReadOnly = true;
                    }

                }
                catch
                {

                }
                // This has its own try, so an exception while walking canBack's children does not
                // stop canFront's children from being set read-only too.
                try
                {
                    foreach (UIElement ui in CardDesignViewModel.canFront.Children)
                    {
                        if (ui.GetType() == typeof(MITANIA.FrontEnd.Controls.RectangleControl))
                            ((TextBoxBase)ui).IsReadOnly = true;
                        if (ui.GetType() == typeof(MITANIA.FrontEnd.Controls.EllipseControl))
                            ((TextBoxBase)ui).IsReadOnly = true;
                        if (ui.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))
                            ((TextBoxBase)ui).IsReadOnly = true;
                    }
                }
                catch
                {

                }

                // A right-button move only records the pointer position relative to myCard;
                // nothing is dragged or changed on this path.
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    mpoint = e.GetPosition(myCard);

                    currentcanvas = "Back";
                }

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    currentcanvas = "Front";
                    mpoint = e.GetPosition(myCard);

                    // With no selected element there is nothing to raise or switch, so the
                    // left-button path stops after recording mpoint.
                    if (currentAdornedElement == null)
                        return;

                    // A Z-index of 6 draws the dragged element above siblings that keep a lower
                    // Z-index.
                    Panel.SetZIndex(currentAdornedElement, 6);

                    currentcanvas = "Back";
                    mpoint = e.GetPosition(myCard);

                    //Switches the magnetic stripe position when it is dragged across the middle of the card
                    if (currentAdornedElement != null && currentAdornedElement.GetValue(ControlType).ToString() == "MAGNETIC STRIPE")
                    {
                        // Finds the entry named "Position" in the element's property collection
                        // and treats it as a ComboItem holding TOP or BOTTOM.
                        ControlViewModel item = (CollectionViewSource.GetDefaultView((ICollectionView)currentAdornedElement.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Position"));
                        if (item != null)
                        {
                            if (((ComboItem)item).ComboValue.ToString() == "BOTTOM")
                            {
                                // A stripe wider than tall is treated as horizontal, so the
                                // pointer's Y is compared with half the card height. Example: on a
                                // card 340 high, a pointer at Y 150 is above 170, so a BOTTOM
                                // stripe becomes TOP.
                                if (currentAdornedElement.ActualHeight < currentAdornedElement.ActualWidth)
                                {
                                    if (e.GetPosition(myCard).Y < myCard.ActualHeight / 2)
                                        ((ComboItem)item).ComboValue = "TOP";
                                }
                                else
                                {
                                    // A stripe at least as tall as it is wide takes the vertical
                                    // case, so the pointer's X is compared with half the card
                                    // width instead; a square stripe also lands here.
                                    if (e.GetPosition(myCard).X < myCard.ActualWidth / 2)
                                        ((ComboItem)item).ComboValue = "TOP";
                                }
                            }
                            else
                            {
                                // This mirrors the branch above: a TOP stripe, or any other value,
                                // becomes BOTTOM once the pointer passes beyond the card's midline
                                // on the relevant axis.
                                if (currentAdornedElement.ActualHeight < currentAdornedElement.ActualWidth)
                                {
                                    if (e.GetPosition(myCard).Y > myCard.ActualHeight / 2)
                                        ((ComboItem)item).ComboValue = "BOTTOM";
                                }
                                else
                                {
                                    if (e.GetPosition(myCard).X > myCard.ActualWidth / 2)
                                        ((ComboItem)item).ComboValue = "BOTTOM";
                                }
                            }
                        }
                    }


                }
            }
            catch
            {
            }
        }
        //Element MouseMove
        private static void txt_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Exceptions are swallowed. An early return inside this try also skips the
            // isPropHandlerInvoked assignment at the end of the method.
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    ControlLoading = true;
                    if (currentAdornedElement == null)
                        return;
                    // PressedBool is set by the press and selection handlers. The first move after
                    // a press stores the element's position before the drag, then clears the flag,
                    // so the rest of that drag adds no more undo entries.
                    if (PressedBool == true)
                    {
                        // Both entries share one ActionUndoId, so the Top and Left values belong
                        // to one undo step.
                        Int32 newActId = ControlViewModel.NewActId();
                        actionUndoList.Add(new ActionUndo()
                        {
                            ActionUndoId = newActId,
                            CardSide = currentAdornedElement.GetValue(ControlPlace).ToString(),
                            CardControl = currentAdornedElement.Name,
                            ControlProperty = "Top",
                            PropertyValue = Canvas.GetTop(currentAdornedElement).ToString()
                        });
                        actionUndoList.Add(new ActionUndo()
                        {
                            ActionUndoId = newActId,
                            CardSide = currentAdornedElement.GetValue(ControlPlace).ToString(),
                            CardControl = currentAdornedElement.Name,
                            ControlProperty = "Left",
                            PropertyValue = Canvas.GetLeft(currentAdornedElement).ToString()
                        });

                        PressedBool = false;
                    }
                    // Elements of type MAGNETIC STRIPE are not moved here.
                    // OnCanBackPreviewMouseMove switches their Position between TOP and BOTTOM
                    // instead.
                    if (currentAdornedElement.GetValue(ControlType).ToString() != "MAGNETIC STRIPE")
                    {
                        FrameworkElement flem = currentAdornedElement.Parent as FrameworkElement;
                        // The pointer is read relative to the element's parent, which is the
                        // coordinate space of Canvas.Left and Canvas.Top.
                        Point position = e.GetPosition(flem);

                        // ctrDiff is the pointer's offset inside the element, captured on press,
                        // so subtracting it keeps the grab point under the pointer. Example:
                        // pressed at (120,80) on an element at Left 100, Top 70 gives ctrDiff
                        // (20,10); a pointer at (150,95) then gives Left 130, Top 85.
                        double left = position.X - ctrDiff.X;
                        double top = position.Y - ctrDiff.Y;
                        // The old position is read before the setters run, so the same delta can
                        // then be applied to the other selected elements.
                        double oleft = Canvas.GetLeft(currentAdornedElement);
                        double otop = Canvas.GetTop(currentAdornedElement);

                        Canvas.SetLeft(currentAdornedElement, left);
                        Canvas.SetTop(currentAdornedElement, top);

                        // The other selected elements move by the same offset.
                        selectedElementArray.Cast<FrameworkElement>().Where(ce => ce != currentAdornedElement).ToList().ForEach(fe => Canvas.SetLeft(fe, Canvas.GetLeft(fe) - (oleft - left)));

                        // Subtracting (otop - top) adds the vertical delta. Example: otop 70 and
                        // top 85 move every other selected element down by 15.
                        selectedElementArray.Cast<FrameworkElement>().Where(ce => ce != currentAdornedElement).ToList().ForEach(fe => Canvas.SetTop(fe, Canvas.GetTop(fe) - (otop - top)));

                        FrameworkElement panel = e.Source as FrameworkElement;

                        // When the event source is a Run whose Tag is not "BARCODE", the property
                        // grid is not updated for this move, although the elements have already
                        // been moved.
                        if (panel == null && e.Source.GetType() == typeof(Run) && ((Run)e.Source).Tag.ToString() != "BARCODE")
                        {
                            return;
                        }
                        else
                        {
                            panel = null;

                            //Updating the XY co-ordinates in PC collection
                            ICollectionView dtview = CollectionViewSource.GetDefaultView((ICollectionView)currentAdornedElement.GetValue(CtrPCollection));
                            // The "Left" entry is a TextItem and receives the canvas Left rounded
                            // to a whole number by the "0" format. Example: 130.6 is written as
                            // "131".
                            ControlViewModel item = (dtview.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                            if (item != null)
                            {
                                TextItem twSrc = (TextItem)item;
                                var lleft = Canvas.GetLeft(currentAdornedElement);
                                if (lleft == double.NaN)
                                {
                                    twSrc.TextValue = twSrc.TextValue;
                                }
                                twSrc.TextValue = lleft.ToString("0");
                            }

                            // The "Top" entry is updated the same way, so the property grid
                            // follows the drag on every move.
                            ControlViewModel item1 = (dtview.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
                            if (item1 != null)
                            {
                                TextItem twSrc = (TextItem)item1;
                                var ltop = Canvas.GetTop(currentAdornedElement);
                                twSrc.TextValue = ltop.ToString("0");
                            }

                            if (panel != null)
                                panel.InvalidateVisual();
                        }


                    }
                    // ControlLoading is cleared only when the left-button branch runs to its end.
                    ControlLoading = false;
                }
            }
            catch (Exception)
            {

            }

            // Reached after the try unless one of its early returns fired, including on moves with
            // no button pressed.
            isPropHandlerInvoked = true;
        }
        //Element MouseDown
        private static void txt_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared at the start of a press. It is set back to true at the end, except after an
            // early return or when the active control is a TwoDBarcodePanel.
            isPropHandlerInvoked = false;
            try
            {
                ControlLoading = true;
                // Maps the event source, which may be text content inside the control, to the
                // hosting element.
                FrameworkElement panel = GetFrameworkElement(e);

                // A source that GetFrameworkElement could not resolve leaves the current selection
                // unchanged.
                if (panel == null)
                    return;
                currentAdornedElement = panel;
                FrameworkElement flem = currentAdornedElement.Parent as FrameworkElement;
                // Stores the pointer offset from the element's top-left corner.
                // txt_PreviewMouseMove subtracts it to keep the grab point fixed during the drag.
                ctrDiff = e.GetPosition(flem) - new Point(Canvas.GetLeft(currentAdornedElement), Canvas.GetTop(currentAdornedElement));
                if (panel == null)
                    return;

                //adorner
                myAdornerLayer = AdornerLayer.GetAdornerLayer(panel);
                // GetAdorners returns null when the element has no adorners yet. An already
                // adorned element therefore gets no second ResizingAdorner and is not added to
                // selectedElementArray again.
                if (myAdornerLayer.GetAdorners(panel) == null)
                {
                    myAdornerLayer.Add(new ResizingAdorner(panel));
                    selectedElementArray.Add(currentAdornedElement);
                }
                //adorner
                ActiveControl.CurrentControl = panel;
                // Both branches bind the property grid's list to the element's CtrPCollection.
                if (currentAdornedElement.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))
                    CardDesignViewModel.cardPropertyGrid.lvPropertyACC.ItemsSource = (IEnumerable)currentAdornedElement.GetValue(CtrPCollection);
                else
                    CardDesignViewModel.cardPropertyGrid.lvPropertyACC.ItemsSource = (IEnumerable)currentAdornedElement.GetValue(CtrPCollection);

                // Arms the one-time undo capture in the next left-button mouse move.
                PressedBool = true;

                ControlLoading = false;
            }
            catch (Exception)
            {

            }
            // For a TwoDBarcodePanel the method returns here, leaving isPropHandlerInvoked false.
            if (ActiveControl.CurrentControl.GetType() == typeof(MITANIA.FrontEnd.Controls.TwoDBarcodePanel))
                return;
            isPropHandlerInvoked = true;

        }


        //Controls Tree,Thumbnail selection
        public static void ControlDropped(FrameworkElement flem)
        {
            // This runs the press logic for selections made outside the canvas, without a pointer
            // offset, so ctrDiff keeps its previous value.
            try
            {
                ControlLoading = true;
                if (flem == null)
                    return;
                currentAdornedElement = flem;
                if (flem == null)
                    return;

                //adorner
                myAdornerLayer = AdornerLayer.GetAdornerLayer(flem);
                // Unlike the mouse press path, this checks the adorner layer for null.
                // AdornerLayer.GetAdornerLayer returns null when no adorner layer exists above the
                // element in the visual tree.
                if (myAdornerLayer != null && myAdornerLayer.GetAdorners(flem) == null)
                {
                    myAdornerLayer.Add(new ResizingAdorner(flem));
                    selectedElementArray.Add(currentAdornedElement);
                }
                //adorner
                ActiveControl.CurrentControl = flem;
                if (currentAdornedElement.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))
                    CardDesignViewModel.cardPropertyGrid.lvPropertyACC.ItemsSource = (IEnumerable)currentAdornedElement.GetValue(CtrPCollection);
                else
                    CardDesignViewModel.cardPropertyGrid.lvPropertyACC.ItemsSource = (IEnumerable)currentAdornedElement.GetValue(CtrPCollection);

                // Arms the undo capture, so a drag after this selection records the starting
                // position.
                PressedBool = true;

                ControlLoading = false;
            }
            catch (Exception)
            {

            }
        }

        //Shows the control properties from ControlTree, Proeprty and Layer Tree Item Selected
        public void ShowallelementSelected(FrameworkElement adornerElement)
        {
            // Runs before the null check, so a null argument still runs RemoveAdornerLayer and
            // then returns without selecting anything.
            RemoveAdornerLayer();
            if (adornerElement == null)
                return;
            myAdornerLayer = AdornerLayer.GetAdornerLayer(adornerElement);
            currentAdornedElement = adornerElement;
            // The element is adorned and added to selectedElementArray only if it has no adorners
            // yet, as in the press handler.
            if (myAdornerLayer != null && myAdornerLayer.GetAdorners(adornerElement) == null)
            {
                myAdornerLayer.Add(new ResizingAdorner(adornerElement));
                selectedElementArray.Add(currentAdornedElement);
            }
            ActiveControl.CurrentControl = adornerElement;

            // Arms the undo capture for the next drag and marks the selection as finished through
            // ControlLoading and isPropChanged.
            PressedBool = true;

            ControlLoading = false;
            isPropChanged = true;
        }
        //Get Real Element
        public static FrameworkElement GetFrameworkElement(MouseButtonEventArgs e)
        {
            FrameworkElement panel = null;
            try
            {
                // Walks from the clicked content up to its hosting control. A FlowDocument goes up
                // one level, a Paragraph two levels and a Run three levels. Any other source is
                // returned as is, except a BarcodePanel, which is replaced by its parent.
                if (e.Source.GetType() == typeof(FlowDocument))
                    panel = (FrameworkElement)((FrameworkContentElement)e.Source).Parent;
                else if (e.Source.GetType() == typeof(Paragraph))
                    panel = (FrameworkElement)((FrameworkContentElement)((FrameworkContentElement)e.Source).Parent).Parent;  //FlowDocument ->RichTextBox              
                else if (e.Source.GetType() == typeof(Run))
                {
                    // The Run path ends at the RichTextBox level. When that level is a
                    // BarcodePanel, one more step returns the panel's parent instead.
                    panel = (FrameworkElement)((FrameworkContentElement)((FrameworkContentElement)((FrameworkContentElement)e.Source).Parent).Parent).Parent; //Run ->Paragraph->FlowDocument ->RichTextBox
                    if (panel.GetType() == typeof(BarcodePanel))
                        panel = (FrameworkElement)(panel.Parent);
                }
                else
                    panel = e.Source.GetType() == typeof(BarcodePanel) ? (FrameworkElement)((FrameworkElement)e.Source).Parent : (FrameworkElement)e.Source;
            }
            catch (Exception)
            {

            }
            // A failed cast, such as a parent that is not a FrameworkElement, is swallowed and
            // leaves panel null for the caller to check.
            return panel;
        }
        //Size change Event
        private static void txt_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Makes the resized element the active control. This has its own try, so a failed
                // cast does not stop the size sync below.
                ActiveControl.CurrentControl = (FrameworkElement)sender;
            }
            catch
            {
            }
            try
            {


                FrameworkElement element = e.Source as FrameworkElement;

                // A BarcodePanel only widens its parent. When the new width exceeds the parent's
                // Width, the parent takes that width and a height 20 above the panel's
                // ActualHeight. Example: parent Width 150 and new width 180 give parent Width 180.
                if (element.GetType() == typeof(BarcodePanel))
                {
                    if (((FrameworkElement)element.Parent).Width < e.NewSize.Width)
                    {
                        ((StackPanel)element.Parent).Width = e.NewSize.Width;
                        ((FrameworkElement)element.Parent).Height = element.ActualHeight + 20;

                        // These entries are looked up in the parent's property collection and
                        // receive the panel's unrounded ActualWidth and ActualHeight.
                        ICollectionView dtview = CollectionViewSource.GetDefaultView((ICollectionView)element.Parent.GetValue(CtrPCollection));
                        ControlViewModel item2 = (dtview.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Width"));
                        if (item2 != null)
                            ((TextItem)item2).TextValue = element.ActualWidth.ToString();

                        ControlViewModel item3 = (dtview.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Height"));
                        if (item3 != null)
                            ((TextItem)item3).TextValue = element.ActualHeight.ToString();
                    }
                }
                else
                {
                    // Without an element there is nothing to sync. Returning here also skips
                    // setting isChangebool.
                    if (element == null)
                        return;

                    // Elements of type SMART CARD are forced to 45 high by 50 wide, and the
                    // property grid is not updated for them.
                    if (element.GetValue(ControlType).ToString().Equals("SMART CARD"))
                    {
                        element.Height = 45;
                        element.Width = 50;
                        return;
                    }

                    // For other elements, the Width and Height entries are synced with the actual
                    // size truncated to an integer. Example: ActualWidth 120.7 is written as
                    // "120".
                    ICollectionView dtview = CollectionViewSource.GetDefaultView((ICollectionView)element.GetValue(CtrPCollection));
                    ControlViewModel item1 = (dtview.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Width"));
                    if (item1 != null)
                    {
                        // Writing only when the text differs avoids setting TextValue again when
                        // the integer size is unchanged.
                        if (((TextItem)item1).TextValue != ((int)element.ActualWidth).ToString())
                            ((TextItem)item1).TextValue = ((int)element.ActualWidth).ToString();
                    }
                    ControlViewModel item2 = (dtview.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Height"));
                    if (item2 != null)
                    {
                        if (((TextItem)item2).TextValue != ((int)element.ActualHeight).ToString())
                            ((TextItem)item2).TextValue = ((int)element.ActualHeight).ToString();
                    }

                    // A barcode's host StackPanel passes its size on to the BarcodePanel inside it.

                    if (element.GetType() == typeof(StackPanel))
                    {
                        ((BarcodePanel)((Panel)element).Children[0]).width = (int)element.ActualWidth;
                        ((BarcodePanel)((Panel)element).Children[0]).height = (int)element.ActualHeight;

                    }


                }
            }
            catch (Exception)
            {

            }
            // Set after the try unless one of its early returns fired, including after a swallowed
            // exception.
            isChangebool = true;

        }

        #endregion
        //*********************END OF DRAG AND DROP  **********************************
        private static void txt_KeyUp(object sender, KeyEventArgs e)
        {
           // Every key release on an element goes through the shared shortcut handler.
           HandleShortcutKeyes(e, sender);

        }

        /// <summary>
        /// A null KeyEventArgs does nothing. Each shortcut acts on e.Source, the element that
        /// raised the key event.
        /// </summary>
        private static void HandleShortcutKeyes(KeyEventArgs e, object sender)
        {
            if (e != null)
            {
                // Delete records the element in ObjCollection, where Ctrl+Z can restore it. The
                // element is not removed from the canvas here.
                if (e.Key == Key.Delete)
                {
                    ObjCollection.Add((FrameworkElement)e.Source);

                    if (e.Source.GetType() == typeof(DesignControl))
                    {
                        // For a DesignControl with an int Tag, the Tag moves from cntAddField to
                        // cntDelField.
                        DesignControl ctr = (DesignControl)e.Source;
                        if (ctr.Tag != null)
                        {
                            ControlViewModel.cntDelField.Add((int)ctr.Tag);
                            ControlViewModel.cntAddField.Remove((int)ctr.Tag);
                        }

                    }
                }
                //copy concept
                if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // Ctrl+C only remembers the element. The copy itself is made by
                    // pasteItem_Click when Ctrl+V is pressed.
                    selectedElement = (FrameworkElement)e.Source;
                }
                //paste concept
                if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    pasteItem_Click(sender, e);
                }
                // Ctrl+X remembers the element and removes it from myCard. Only a direct child of
                // myCard is actually removed.
                if (e.Key == Key.X && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    selectedElement = (FrameworkElement)e.Source;
                    myCard.Children.Remove(selectedElement);
                }
                if (e.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Control)
                {

                    // Undo restores the latest deleted element first, and does so through the
                    // paste path.
                    if (ObjCollection.Any())
                    {
                        // Undo takes the most recently recorded element, runs the paste path on
                        // it, and then drops that entry from ObjCollection.
                        selectedElement = ObjCollection.LastOrDefault();
                        pasteItem_Click(sender, e);
                        ObjCollection.Remove(selectedElement);
                    }

                }
            }
        }

        /// <summary>
        /// With a non-null e, shortcuts run first and CtrlKeyPressed is set only for the Ctrl keys.
        /// With a null e, CtrlKeyPressed is set directly.
        /// </summary>
        public static void canFront_KeyDown(object sender, KeyEventArgs e)
        {
            if (e != null)
            {
                HandleShortcutKeyes(e, sender);

                if (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
                {
                    return;
                }
            }
            CtrlKeyPressed = true;
        }


        /// <summary>
        /// Same as canFront_KeyDown but without the null check: shortcuts run, and CtrlKeyPressed
        /// is set only for LeftCtrl or RightCtrl.
        /// </summary>
        public static void canBack_KeyDown(object sender, KeyEventArgs e)
        {
            HandleShortcutKeyes(e, sender);
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                CtrlKeyPressed = true;
            }
        }

        /// <summary>
        /// Releasing either Ctrl key clears CtrlKeyPressed; any other key leaves it unchanged.
        /// </summary>
        public static void canFront_KeyUp(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                CtrlKeyPressed = false;
            }
        }


        public static void canBack_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                CtrlKeyPressed = false;
            }
        }

        //right click on the card properties aligning options
        public ICommand ControlAlignLeft { get { return new RelayCommand((param) => this.onControlAlignLeft()); } }
        /// <summary>
        /// The first entry in selectedElementArray is the reference, and every selected element,
        /// that one included, takes its canvas Left.
        /// </summary>
        public void onControlAlignLeft()
        {
            try
            {
                double firstLeft = 0;
                if (selectedElementArray.Count == 0)
                    return;
                firstLeft = Canvas.GetLeft((FrameworkElement)selectedElementArray[0]);
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => Canvas.SetLeft(x, firstLeft));

                // ControlLoading is held true while the Left entries of the property collections
                // are rewritten.
                ControlLoading = true;

                foreach (FrameworkElement ctr in selectedElementArray)
                {
                    // isPropChanged is false around each property write and set back to true
                    // afterward. The Left entry receives the unrounded value.
                    isPropChanged = false;
                    ControlViewModel item = (CollectionViewSource.GetDefaultView(ctr.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                    if (item != null)
                        ((TextItem)item).TextValue = firstLeft.ToString();
                    isPropChanged = true;
                }
                ControlLoading = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each read of the property creates a new RelayCommand bound to this instance.
        /// </summary>
        public ICommand ControlAlignMiddle { get { return new RelayCommand((param) => this.onControlAlignMiddle()); } }
        public void onControlAlignMiddle()
        {
            try
            {
                double centerX = 0;

                if (selectedElementArray.Count == 0)
                    return;

                // Centers all selected elements on the first one's horizontal center. Example:
                // Left 40 and width 100 give centerX 90, so an element 60 wide gets Left 60.
                FrameworkElement firstElem = (FrameworkElement)selectedElementArray[0];
                centerX = (Canvas.GetLeft(firstElem) + firstElem.ActualWidth / 2);
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => Canvas.SetLeft(x, centerX - x.ActualWidth / 2));
                foreach (FrameworkElement ctr in selectedElementArray)
                {
                    isPropChanged = false;
                    ControlViewModel item = (CollectionViewSource.GetDefaultView(ctr.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                    if (item != null)
                        ((TextItem)item).TextValue = (centerX - ctr.ActualWidth / 2).ToString();
                    isPropChanged = true;
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Each read of the property creates a new RelayCommand bound to this instance.
        /// </summary>
        public ICommand ControlAlignRight { get { return new RelayCommand((param) => this.onControlAlignRight()); } }
        public void onControlAlignRight()
        {
            try
            {
                double rightEdge = 0;

                if (selectedElementArray.Count == 0)
                    return;

                FrameworkElement firstElem = (FrameworkElement)selectedElementArray[0];
                ControlViewModel item = (CollectionViewSource.GetDefaultView(firstElem.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                // The right edge uses the first element's Left from the property grid, not from
                // the canvas; if no Left item exists, rightEdge stays 0.
                if (item != null)
                    rightEdge = (double.Parse(((TextItem)item).TextValue) + firstElem.ActualWidth);
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => Canvas.SetLeft(x, rightEdge - x.ActualWidth));
                foreach (FrameworkElement ctr in selectedElementArray)
                {
                    isPropChanged = false;
                    ControlViewModel item1 = (CollectionViewSource.GetDefaultView(ctr.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                    if (item1 != null)
                        ((TextItem)item1).TextValue = (rightEdge - ctr.ActualWidth).ToString();
                    isPropChanged = true;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each read of the property creates a new RelayCommand bound to this instance.
        /// </summary>
        public ICommand ControlAlignTop { get { return new RelayCommand((param) => this.onControlAlignTop()); } }
        public void onControlAlignTop()
        {
            try
            {
                double firstTop = 0;
                if (selectedElementArray.Count == 0)
                    return;
                // Every selected element takes the first element's canvas Top, and the Top entries
                // receive that same value.
                firstTop = Canvas.GetTop((FrameworkElement)selectedElementArray[0]);
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => Canvas.SetTop(x, firstTop));
                foreach (FrameworkElement ctr in selectedElementArray)
                {
                    isPropChanged = false;
                    ControlViewModel item = (CollectionViewSource.GetDefaultView(ctr.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
                    if (item != null)
                        ((TextItem)item).TextValue = firstTop.ToString();
                    isPropChanged = true;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each read of the property creates a new RelayCommand bound to this instance.
        /// </summary>
        public ICommand ControlAlignBottom { get { return new RelayCommand((param) => this.onControlAlignBottom()); } }
        public void onControlAlignBottom()
        {
            try
            {
                double bottomEdge = 0;
                if (selectedElementArray.Count == 0)
                    return;
                FrameworkElement firstElem = (FrameworkElement)selectedElementArray[0];
                // Bottom edges are lined up with the first element's bottom. Example: Top 30 and
                // height 50 give bottomEdge 80, so an element 20 high gets Top 60.
                bottomEdge = (Canvas.GetTop(firstElem) + firstElem.ActualHeight);
                selectedElementArray.Cast<FrameworkElement>().ToList().ForEach(x => Canvas.SetTop(x, bottomEdge - x.ActualHeight));
                foreach (FrameworkElement ctr in selectedElementArray)
                {
                    isPropChanged = false;
                    ControlViewModel item = (CollectionViewSource.GetDefaultView(ctr.GetValue(CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
                    // The Top entry is read back from the canvas after the move, so it matches the
                    // value just set.
                    if (item != null)
                        ((TextItem)item).TextValue = Canvas.GetTop(ctr).ToString();
                    isPropChanged = true;
                }
            }
            catch (Exception)
            {

            }
        }

        //Execute commands for resize
        public ICommand ControlSizeWidth { get { return new RelayCommand((param) => this.onControlSizeWidth()); } }
    }
}
