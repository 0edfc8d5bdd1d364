/*
 * Pastes the element held in CutCopyElement onto the card canvas at mpoint, and backs a dialog
 * that lists, selects and deletes the objects on both card sides. onControlPaste builds rectangle,
 * line and ellipse pastes from scratch with fixed sizes and strokes; any other element is
 * duplicated through CloneObject. The copy then takes the source's property values, matched by
 * PropertyName, joins myCard and gets an undo entry. The dialog commands find an element by
 * matching its Name against SelectedShowAllObjects.ID across canFront and canBack, and delete
 * rebuilds ShowList from both canvases afterwards.
 */
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.Controls.Card;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;


namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DragDropViewModel : ViewModelBase
    {
        /// <summary>
        /// Pastes CutCopyElement at mpoint on myCard. The branch is chosen by exact runtime type,
        /// so a subclass of RectangleControl, LineControl or EllipseControl goes to the generic
        /// clone branch. A null CutCopyElement returns at once without change. Every exception
        /// inside is swallowed by the outer catch, so a failed paste leaves whatever steps already
        /// ran, such as an element added to myCard, in place.
        /// </summary>
        public void onControlPaste()
        {
            // The flag stays false for the whole paste and is set back to true both on the null
            // early return and at the end. Because the outer catch swallows all errors, the reset
            // at the end runs on every path.
            isPropHandlerInvoked = false;
            if (CutCopyElement == null)
            {
                isPropHandlerInvoked = true;
                return;
            }

            try
            {
                // Rectangles are rebuilt rather than cloned: a new control gets a default size of
                // 150 by 150, a black stroke of 1, the default property set and event handlers.
                // The source's property values are then copied over.
                if (CutCopyElement.GetType() == typeof(RectangleControl))
                {
                    try
                    {
                        RectangleControl rectangle = new RectangleControl();

                        // The name is "dc_" followed by CardDesignViewModel.GetMaxID, for example
                        // "dc_12" when that value is 12. The Show All Objects dialog later finds
                        // elements by comparing this Name with AllObjects.ID.
                        rectangle.Name = "dc_" + CardDesignViewModel.GetMaxID.ToString();
                        rectangle.Cursor = System.Windows.Input.Cursors.SizeAll;
                        rectangle.Height = 150;
                        rectangle.Width = 150;
                        rectangle.RectangleStroke = new SolidColorBrush(Colors.Black);
                        rectangle.StrokeThickness = 1;
                        rectangle.AllowDrop = true;
                        rectangle.Drop += canFront_Drop;
                        Canvas.SetLeft(rectangle, mpoint.X);
                        Canvas.SetTop(rectangle, mpoint.Y);
                        ActiveControl.CurrentControl = rectangle;
                        // Starts from the default RECTANGLE property set, so every property that
                        // the source collection lacks keeps its default value.
                        rectangle.SetValue(CtrPCollection, ControlViewModel.GetControlProperty("RECTANGLE", 0));
                        rectangle.SetValue(ControlType, "RECTANGLE");
                        rectangle.SetValue(ControlPlace, currentcanvas);
                        // The value is a long literal because a dependency property's SetValue
                        // throws when the value's type does not match the property type, so a
                        // plain 0 would fail here.
                        rectangle.SetValue(DesignId, 0L);
                        rectangle.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                        rectangle.PreviewMouseMove += txt_PreviewMouseMove;
                        rectangle.SizeChanged += txt_SizeChanged;
                        rectangle.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                        rectangle.PreviewKeyDown += Shape_PreviewKeyDown;

                        // The view is fetched twice from the same collection object.
                        // CollectionViewSource.GetDefaultView returns the same default view for
                        // the same source, so both refer to one view.
                        SetControlPosition(CollectionViewSource.GetDefaultView(rectangle.GetValue(CtrPCollection)), rectangle);
                        ICollectionView view = CollectionViewSource.GetDefaultView(rectangle.GetValue(CtrPCollection));

                        // Walks the source's property items and writes each value into the item of
                        // the new control that has the same PropertyName. Dispatch is by the
                        // runtime type's Name string, so an item whose type name is not in the
                        // list below is not copied.
                        foreach (ControlViewModel sourceItem in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == sourceItem.PropertyName);
                            if (sourceItem.GetType().Name == "TextItem")
                            {
                                // A FIELD NAME is not copied verbatim. It keeps the first word and
                                // adds the next value of the shared counter. Example: source
                                // "Field 3" with cnt at 7 makes cnt 8, adds 8 to cntAddField, and
                                // gives the copy "Field 8". Last() is the value just added, and
                                // the counter is static, so it also advances across all pastes.
                                if (sourceItem.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)sourceItem).TextValue;
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);
                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)sourceItem).TextValue;
                            }
                            else if (sourceItem.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)sourceItem).ItemColor;
                            else if (sourceItem.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)sourceItem).FontValue;
                            else if (sourceItem.GetType().Name == "UpDownItem")
                            {
                                ((UpDownItem)target).TextValue = ((UpDownItem)sourceItem).TextValue;
                            }
                            else if (sourceItem.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)sourceItem).TextValue;
                        }

                        // Position is set again after the property copy, just before the control
                        // joins the canvas, so its final Canvas position is mpoint.
                        Canvas.SetLeft(rectangle, mpoint.X);
                        Canvas.SetTop(rectangle, mpoint.Y);


                        myCard.Children.Add(rectangle);

                        // The drop handlers are attached only after the control has joined myCard.
                        // This shape also keeps the Drop handler attached earlier.
                        rectangle.PreviewDrop += Cntr_Drop;
                        rectangle.DragEnter += Cntr_DragEnter;

                        // Records the paste as an "Add" action under a fresh NewActId, storing the
                        // element, its name and the current side so the entry can be related back
                        // to this control.
                        actionUndoList.Add(new ActionUndo()
                        {
                            FElement = rectangle,
                            ActionUndoId = ControlViewModel.NewActId(),
                            CardControl = rectangle.Name,
                            CardSide = currentcanvas,
                            ElementBool = true,
                            PropertyValue = "Add"
                        });
                        // Of the three rebuilt shapes, only the rectangle gets a z-order update.
                        // It also sets the header before ControlDropped runs.
                        UpdateZOrder(rectangle, true);
                        propertyNameHead = "RECTANGLE";
                        ControlDropped(rectangle);
                    }
                    catch (Exception ex) { }
                }
                else if (CutCopyElement.GetType() == typeof(LineControl))
                {
                    // Lines follow the same rebuild as rectangles, with a 150 by 12 default size.
                    // Unlike the rectangle, they get no drop handlers and no z-order update, and
                    // they take keyboard focus.
                    try
                    {
                        LineControl line = new LineControl();

                        line.Name = "dc_" + CardDesignViewModel.GetMaxID.ToString();
                        line.Cursor = System.Windows.Input.Cursors.SizeAll;
                        line.Height = 12;
                        line.Width = 150;
                        line.LineStroke = new SolidColorBrush(Colors.Black);
                        line.StrokeThickness = 1;
                        Canvas.SetLeft(line, mpoint.X);
                        Canvas.SetTop(line, mpoint.Y);
                        line.SetValue(CtrPCollection, ControlViewModel.GetControlProperty("LINE", 0));
                        line.SetValue(ControlType, "LINE");
                        line.SetValue(ControlPlace, currentcanvas);
                        line.SetValue(DesignId, 0L);
                        line.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                        line.PreviewMouseMove += txt_PreviewMouseMove;
                        line.SizeChanged += txt_SizeChanged;
                        line.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                        line.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);

                        // Here SetControlPosition runs before ActiveControl is set, which is the
                        // reverse of the rectangle branch.
                        SetControlPosition(CollectionViewSource.GetDefaultView(line.GetValue(CtrPCollection)), line);
                        ActiveControl.CurrentControl = line;
                        ICollectionView view = CollectionViewSource.GetDefaultView(line.GetValue(CtrPCollection));

                        // The property copy works the same way as in the rectangle branch,
                        // including the FIELD NAME renumbering through the shared static counter.
                        foreach (ControlViewModel sourceItem in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == sourceItem.PropertyName);
                            if (sourceItem.GetType().Name == "TextItem")
                            {
                                if (sourceItem.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)sourceItem).TextValue;
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);
                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)sourceItem).TextValue;
                            }
                            else if (sourceItem.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)sourceItem).ItemColor;
                            else if (sourceItem.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)sourceItem).FontValue;
                            else if (sourceItem.GetType().Name == "UpDownItem")
                                ((UpDownItem)target).TextValue = ((UpDownItem)sourceItem).TextValue;
                            else if (sourceItem.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)sourceItem).TextValue;
                        }

                        // The final position is mpoint, set again just before the line is added to
                        // the canvas.
                        Canvas.SetLeft(line, mpoint.X);
                        Canvas.SetTop(line, mpoint.Y);

                        myCard.Children.Add(line);
                        // The undo entry for the line has the same shape as the rectangle's: an
                        // "Add" action for this element on the current side.
                        actionUndoList.Add(new ActionUndo()
                        {
                            FElement = line,
                            ActionUndoId = ControlViewModel.NewActId(),
                            CardControl = line.Name,
                            CardSide = currentcanvas,
                            ElementBool = true,
                            PropertyValue = "Add"
                        });
                        // Focus is given to the line, after the undo entry is recorded and before
                        // ControlDropped is called.
                        line.Focus();
                        propertyNameHead = "LINE";
                        ControlDropped(line);
                    }
                    catch (Exception ex) { }
                }
                else if (CutCopyElement.GetType() == typeof(EllipseControl))
                {
                    // Ellipses use the same 150 by 150 rebuild as rectangles, with AllowDrop set
                    // but no Drop handler.
                    try
                    {
                        EllipseControl ellipse = new EllipseControl();
                        ellipse.AllowDrop = true;
                        ellipse.Name = "dc_" + CardDesignViewModel.GetMaxID.ToString();
                        ellipse.Cursor = System.Windows.Input.Cursors.SizeAll;
                        ellipse.Height = 150;
                        ellipse.Width = 150;
                        ellipse.EllipseStroke = new SolidColorBrush(Colors.Black);
                        ellipse.StrokeThickness = 1;

                        // Defaults come from the ELLIPSE property set, and the copy loop below
                        // overwrites the matching entries.
                        ellipse.SetValue(CtrPCollection, ControlViewModel.GetControlProperty("ELLIPSE", 0));
                        ellipse.SetValue(ControlType, "ELLIPSE");
                        ellipse.SetValue(ControlPlace, currentcanvas);
                        ellipse.SetValue(DesignId, 0L);
                        ellipse.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                        ellipse.PreviewMouseMove += txt_PreviewMouseMove;
                        ellipse.SizeChanged += txt_SizeChanged;
                        ellipse.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                        ellipse.PreviewKeyDown += Shape_PreviewKeyDown;

                        SetControlPosition(CollectionViewSource.GetDefaultView(ellipse.GetValue(CtrPCollection)), ellipse);
                        ActiveControl.CurrentControl = ellipse;
                        ICollectionView view = CollectionViewSource.GetDefaultView(ellipse.GetValue(CtrPCollection));

                        // The property copy matches items by PropertyName, the same way as in the
                        // other shape branches.
                        foreach (ControlViewModel sourceItem in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == sourceItem.PropertyName);
                            if (sourceItem.GetType().Name == "TextItem")
                            {
                                if (sourceItem.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)sourceItem).TextValue;
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);

                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)sourceItem).TextValue;
                            }
                            else if (sourceItem.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)sourceItem).ItemColor;
                            else if (sourceItem.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)sourceItem).FontValue;
                            else if (sourceItem.GetType().Name == "UpDownItem")
                                ((UpDownItem)target).TextValue = ((UpDownItem)sourceItem).TextValue;
                            else if (sourceItem.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)sourceItem).TextValue;
                        }
                        // The final position is mpoint again, set just before the ellipse is added
                        // to the canvas.
                        Canvas.SetLeft(ellipse, mpoint.X);
                        Canvas.SetTop(ellipse, mpoint.Y);

                        myCard.Children.Add(ellipse);

                        // As with rectangles, the ellipse gets its drop handlers after joining the
                        // canvas.
                        ellipse.PreviewDrop += Cntr_Drop;
                        ellipse.DragEnter += Cntr_DragEnter;

                        // The undo entry records the ellipse as an "Add" action on the current
                        // side.
                        actionUndoList.Add(new ActionUndo()
                        {
                            FElement = ellipse,
                            ActionUndoId = ControlViewModel.NewActId(),
                            CardControl = ellipse.Name,
                            CardSide = currentcanvas,
                            ElementBool = true,
                            PropertyValue = "Add"
                        });
                        ellipse.Focus();
                        // This branch sets propertyNameHead to an empty string before
                        // ControlDropped, where the rectangle and line branches set their type
                        // names.
                        propertyNameHead = "";

                        ControlDropped(ellipse);

                    }
                    catch (Exception ex) { }
                }

                else
                {
                    // All other element types are duplicated through CloneObject. Unlike the
                    // rebuilt shapes, the clone also gets a KeyUp handler and a context menu. It
                    // gets the source's ControlType before anything reads it.
                    FrameworkElement clone = (FrameworkElement)CloneObject(CutCopyElement);
                    Canvas.SetLeft(clone, mpoint.X);
                    Canvas.SetTop(clone, mpoint.Y);
                    clone.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                    clone.PreviewMouseMove += txt_PreviewMouseMove;
                    clone.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                    clone.KeyUp += txt_KeyUp;
                    clone.SizeChanged += txt_SizeChanged;
                    clone.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);
                    clone.ContextMenu = GetContextMenu();
                    ActiveControl.CurrentControl = clone;
                    clone.SetValue(ControlType, CutCopyElement.GetValue(ControlType));
                    // On Cut, the clone takes the source's property collection object itself, so
                    // both elements share one collection and no values are copied. On Copy, it
                    // gets a fresh default set and the values are copied below.
                    if (CutCopyAction == "Cut")
                    {
                        clone.SetValue(CtrPCollection, CutCopyElement.GetValue(CtrPCollection));
                    }
                    else
                    {
                        // A StackPanel clone gets a BarcodePanel with fixed data before the
                        // defaults are assigned. That panel is later cleared away, when the
                        // StackPanel is rebuilt from the source's own barcode.
                        if (clone.GetType() == typeof(StackPanel))
                        {
                            try
                            {
                                BarcodePanel child = new BarcodePanel();
                                ((StackPanel)clone).Children.Add(child);
                                child.Data = "12345678";
                            }
                            catch
                            {

                            }
                        }
                        // The property defaults are looked up by the control type copied from the
                        // source when clone was set up above, so that value must be set before this
                        // line.
                        clone.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(clone.GetValue(ControlType).ToString(), 0));
                        // The copy loop below fills the fresh defaults from the source's items,
                        // renumbering FIELD NAME through the shared counter in the same way as the
                        // shape branches.
                        ICollectionView view = CollectionViewSource.GetDefaultView(clone.GetValue(CtrPCollection));



                        foreach (ControlViewModel sourceItem in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == sourceItem.PropertyName);
                            if (sourceItem.GetType().Name == "TextItem")
                            {
                                if (sourceItem.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)sourceItem).TextValue;
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);
                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)sourceItem).TextValue;
                            }
                            else if (sourceItem.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)sourceItem).ItemColor;
                            else if (sourceItem.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)sourceItem).FontValue;
                            else if (sourceItem.GetType().Name == "UpDownItem")
                                ((UpDownItem)target).TextValue = ((UpDownItem)sourceItem).TextValue;
                            else if (sourceItem.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)sourceItem).ComboValue;
                            else if (sourceItem.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)sourceItem).TextValue;
                        }

                    }
                    // ControlPlace is set to the current side, so a cut element pasted while the
                    // other side is shown moves to that side.
                    clone.SetValue(ControlPlace, currentcanvas);
                    // Every StackPanel paste, Cut or Copy, ends with exactly one BarcodePanel
                    // whose settings are copied field by field from the source's first child. If
                    // that child is not a BarcodePanel, the cast throws and the outer catch ends
                    // the paste before the clone is added.
                    if (clone.GetType() == typeof(StackPanel))
                    {
                        ((StackPanel)clone).Children.Clear();
                        ((StackPanel)clone).Children.Add(new BarcodePanel
                        {
                            Data = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).Data,
                            BarcodeFont = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).BarcodeFont,
                            alignment = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).alignment,
                            location = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).location,
                            EANStandards = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).EANStandards,
                            CheckDigit = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).CheckDigit,
                            HumanText = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).HumanText,
                            fontsize = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).fontsize,
                            height = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).height,
                            width = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).width,
                            fontName = ((BarcodePanel)((StackPanel)CutCopyElement).Children[0]).fontName
                        });
                    }
                    // A Cut keeps the source's DesignId on the clone, removes the source from
                    // ObjCollection and clears CutCopyElement, so a second paste returns at the
                    // null check. A Copy gets DesignId 0, and CutCopyElement stays set, so it can
                    // be pasted again.
                    if (CutCopyAction == "Cut")
                    {
                        clone.SetValue(DesignId, CutCopyElement.GetValue(DesignId));
                        ObjCollection.Remove(CutCopyElement);
                        CutCopyElement = null;
                    }
                    else if (CutCopyAction == "Copy")
                        clone.SetValue(DesignId, 0L);
                    ICollectionView ctlPropCollection = CollectionViewSource.GetDefaultView(clone.GetValue(CtrPCollection));


                    // This name comes from GetMaxID(myCard), while the rebuilt shapes use
                    // CardDesignViewModel.GetMaxID.
                    clone.Name = "dc_" + GetMaxID(myCard).ToString();
                    // This overload also receives mpoint. The clone is added to myCard only after
                    // it is named and positioned.
                    SetControlPosition(ctlPropCollection, clone, mpoint);
                    myCard.Children.Add(clone);


                    // The clone's undo entry is recorded as "Paste", while the rebuilt shapes
                    // record "Add".
                    actionUndoList.Add(new ActionUndo()
                    {
                        FElement = clone,
                        ActionUndoId = ControlViewModel.NewActId(),
                        CardControl = clone.Name,
                        CardSide = currentcanvas,
                        ElementBool = true,
                        PropertyValue = "Paste"
                    });

                }




            }
            catch (Exception ex) { }

            isPropHandlerInvoked = true;
        }


        private static void canFront_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Each getter builds a new RelayCommand on every read, and each one passes the command
        /// parameter through to the matching handler.
        /// </summary>
        public System.Windows.Input.ICommand ShowAllObjSelect { get { return new RelayCommand(param => this.onShowAllObjSelect(param)); } }
        public System.Windows.Input.ICommand ShowAllObjCancel { get { return new RelayCommand(param => this.onShowAllObjCancel(param)); } }
        public System.Windows.Input.ICommand ShowAllObjDelete { get { return new RelayCommand(param => this.onShowAllObjDelete(param)); } }
        /// <summary>
        /// Deletes the element whose Name equals the selected row's ID on either side, then
        /// rebuilds the list. currentAdornedElement is assigned before onControlDelete runs, and
        /// that call takes no argument. A null SelectedShowAllObjects throws inside the lambda,
        /// which is caught, so nothing is deleted and the list stays as it was.
        /// </summary>
        public void onShowAllObjDelete(object param)
        {
            try
            {
                currentAdornedElement = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>()).Where(x => x.Name == SelectedShowAllObjects.ID).FirstOrDefault();
                onControlDelete();
                List<AllObjects> showobj = new List<AllObjects>();
                // Front children come first, then back children. Union drops repeated references,
                // and an element belongs to only one panel, so each element appears once.
                var children = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>()).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    AllObjects allob = new AllObjects();
                    // ControlPlace is read with ToString for every child, so a child without that
                    // value set throws, and the catch leaves ShowList unchanged.
                    allob.CardSide = children[i].GetValue(ControlPlace).ToString();

                    allob.ID = children[i].Name;
                    // Only these five exact types fill FieldName, Height, Width and Type. A
                    // DesignControl shows its Text as FieldName, while the others show their Name.
                    // Any other type gets only CardSide, ID and Top.
                    if (children[i].GetType() == typeof(StackPanel))
                    {
                        allob.FieldName = ((StackPanel)children[i]).Name;
                        allob.Height = ((StackPanel)children[i]).Height.ToString();
                        allob.Width = ((StackPanel)children[i]).Width.ToString();
                        allob.Type = children[i].GetValue(ControlType).ToString();
                    }
                    else if (children[i].GetType() == typeof(DesignControl))
                    {
                        allob.FieldName = ((DesignControl)children[i]).Text;
                        allob.Height = ((DesignControl)children[i]).Height.ToString();
                        allob.Width = ((DesignControl)children[i]).Width.ToString();
                        allob.Type = children[i].GetValue(ControlType).ToString();
                    }
                    else if (children[i].GetType() == typeof(EllipseControl))
                    {
                        allob.FieldName = ((EllipseControl)children[i]).Name;
                        allob.Height = ((EllipseControl)children[i]).Height.ToString();
                        allob.Width = ((EllipseControl)children[i]).Width.ToString();
                        allob.Type = children[i].GetValue(ControlType).ToString();
                    }
                    else if (children[i].GetType() == typeof(RectangleControl))
                    {
                        allob.FieldName = ((RectangleControl)children[i]).Name;
                        allob.Height = ((RectangleControl)children[i]).Height.ToString();
                        allob.Width = ((RectangleControl)children[i]).Width.ToString();
                        allob.Type = children[i].GetValue(ControlType).ToString();
                    }
                    else if (children[i].GetType() == typeof(LineControl))
                    {
                        allob.FieldName = ((LineControl)children[i]).Name;
                        allob.Height = ((LineControl)children[i]).Height.ToString();
                        allob.Width = ((LineControl)children[i]).Width.ToString();
                        allob.Type = children[i].GetValue(ControlType).ToString();
                    }

                    // Canvas.GetTop returns NaN for an element whose Top was never set, which
                    // shows here as "NaN".
                    allob.Top = Canvas.GetTop(children[i]).ToString();
                    showobj.Add(allob);
                }
                // A new default view over a fresh list has its current item on the first entry, or
                // null when the list is empty. So after a delete, the selection moves to the first
                // listed object, or to null when none remain.
                ShowList = CollectionViewSource.GetDefaultView(showobj);
                SelectedShowAllObjects = (AllObjects)_ShowList.CurrentItem;

            }
            catch
            {

            }
        }



        /// <summary>
        /// Closes the dialog by navigating back through the modal service, with any error ignored.
        /// </summary>
        public void onShowAllObjCancel(object param)
        {
            try
            {
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
            }
            catch
            {

            }

        }

        /// <summary>
        /// Finds the selected row's element by Name on either side, closes the dialog and hands the
        /// element to ShowallelementSelected. A CardTemplate sets the header to "CANVAS", and any
        /// other element uses its ControlType. The dialog closes even when no element matches, and
        /// then nothing else happens.
        /// </summary>
        public void onShowAllObjSelect(object param)
        {
            try
            {
                currentAdornedElement = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>()).Where(x => x.Name == SelectedShowAllObjects.ID).FirstOrDefault();
                if (SelectedShowAllObjects.CardSide == "Front")
                {
                    if (currentAdornedElement != null)
                        propertyNameHead = currentAdornedElement.GetType() == typeof(CardTemplate) ? "CANVAS" :
                        currentAdornedElement.GetValue(ControlType).ToString();
                }
                else
                {
                    // On the back side, the header is set in the same way as on the front side.
                    if (currentAdornedElement != null)
                        propertyNameHead = currentAdornedElement.GetType() == typeof(CardTemplate) ? "CANVAS" :
                        currentAdornedElement.GetValue(ControlType).ToString();
                }
                // Navigation happens before the null check, so the dialog closes whether or not a
                // match was found.
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
                if (currentAdornedElement == null)
                    return;
                ShowallelementSelected(currentAdornedElement);
                // Keyboard focus goes to canFront even when the selected element is on the back
                // side.
                Keyboard.Focus(CardDesignViewModel.canFront);

            }
            catch
            {

            }

        }

        /// <summary>
        /// The list shown in the dialog. It is replaced as a whole after a delete, and the setter
        /// raises PropertyChanged so bindings pick up the new view.
        /// </summary>
        public ICollectionView ShowList
        {
            get
            {
                return _ShowList;

            }
            set
            {
                _ShowList = value;
                OnPropertyChanged("ShowList");
            }
        }

        /// <summary>
        /// The row currently chosen in the dialog. Its ID is matched against element names by the
        /// select and delete handlers, and the setter raises PropertyChanged.
        /// </summary>
        public AllObjects SelectedShowAllObjects
        {
            get { return _SelectedShowAllObjects; }
            set
            {
                _SelectedShowAllObjects = value;
                OnPropertyChanged("SelectedShowAllObjects");
            }
        }



    }



}
