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
        public void onControlPaste()
        {
            // The flag stays false while values are copied into the new element's properties, and
            // goes back to true at the end. Any caught exception still reaches that reset, because
            // every branch catches its own errors or falls into the outer catch.
            isPropHandlerInvoked = false;
            // With nothing cut or copied, paste does nothing. A cut element is cleared after its
            // first paste, so pasting again after a cut also returns here.
            if (CutCopyElement == null)
            {
                isPropHandlerInvoked = true;
                return;
            }

            try
            {
                // The type check is an exact match, not "is". A subclass of RectangleControl,
                // LineControl or EllipseControl is handled by the generic clone branch below.
                if (CutCopyElement.GetType() == typeof(RectangleControl))
                {
                    try
                    {
                        RectangleControl c1 = new RectangleControl();

                        // Shape names come from CardDesignViewModel.GetMaxID. The generic branch
                        // instead uses GetMaxID(myCard), so the two kinds of paste take their
                        // names from different sources.
                        c1.Name = "dc_" + CardDesignViewModel.GetMaxID.ToString();
                        c1.Cursor = System.Windows.Input.Cursors.SizeAll;
                        c1.Height = 150;
                        c1.Width = 150;
                        c1.RectangleStroke = new SolidColorBrush(Colors.Black);
                        c1.StrokeThickness = 1;
                        c1.AllowDrop = true;
                        c1.Drop += canFront_Drop;
                        Canvas.SetLeft(c1, mpoint.X);
                        Canvas.SetTop(c1, mpoint.Y);
                        ActiveControl.CurrentControl = c1;
                        // The new element gets its own default property set for the type. Values
                        // from the source are then copied into it by property name, so the two
                        // collections never share items.
                        c1.SetValue(CtrPCollection, ControlViewModel.GetControlProperty("RECTANGLE", 0));
                        c1.SetValue(ControlType, "RECTANGLE");
                        c1.SetValue(ControlPlace, currentcanvas);
                        // A pasted shape always starts with DesignId 0, even when it was cut. Only
                        // the generic branch carries the source DesignId over on a cut.
                        c1.SetValue(DesignId, 0L);
                        c1.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                        c1.PreviewMouseMove += txt_PreviewMouseMove;
                        c1.SizeChanged += txt_SizeChanged;
                        c1.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                        c1.PreviewKeyDown += Shape_PreviewKeyDown;

                        // The position is taken from the fresh default property collection before
                        // any values are copied from the source.
                        SetControlPosition(CollectionViewSource.GetDefaultView(c1.GetValue(CtrPCollection)), c1);
                        ICollectionView view = CollectionViewSource.GetDefaultView(c1.GetValue(CtrPCollection));

                        // Each source property is matched to the target by PropertyName, not by
                        // position, so the two collections may list their properties in different
                        // orders.
                        foreach (ControlViewModel cl in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == cl.PropertyName);
                            if (cl.GetType().Name == "TextItem")
                            {
                                // The copy gets a new field name: the first word of the source
                                // name plus a fresh counter value. For example, "Photo 3" with cnt
                                // at 7 becomes "Photo 8", and 8 is recorded in cntAddField. The
                                // value appended is always the one just added, because Add puts it
                                // last.
                                if (cl.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)cl).TextValue;
                                    // The counter is static and shared across all pastes, so every
                                    // pasted FIELD NAME gets a number that no earlier paste in
                                    // this session used.
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);
                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)cl).TextValue;
                            }
                            else if (cl.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)cl).ItemColor;
                            else if (cl.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)cl).FontValue;
                            else if (cl.GetType().Name == "UpDownItem")
                            {
                                ((UpDownItem)target).TextValue = ((UpDownItem)cl).TextValue;
                            }
                            else if (cl.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)cl).TextValue;
                        }

                        // The paste point is applied again after the source values are copied.
                        // This puts the element at the mouse position whatever the copied values
                        // set.
                        Canvas.SetLeft(c1, mpoint.X);
                        Canvas.SetTop(c1, mpoint.Y);


                        // The element is added to the card before its drop handlers and undo
                        // entry, so the undo entry always refers to an element that is already on
                        // the card.
                        myCard.Children.Add(c1);

                        c1.PreviewDrop += Cntr_Drop;
                        c1.DragEnter += Cntr_DragEnter;

                        // The undo record is marked "Add", while the generic branch marks its
                        // record "Paste". Undo code that tells the two apart depends on this
                        // string.
                        actionUndoList.Add(new ActionUndo()
                        {
                            FElement = c1,
                            ActionUndoId = ControlViewModel.NewActId(),
                            CardControl = c1.Name,
                            CardSide = currentcanvas,
                            ElementBool = true,
                            PropertyValue = "Add"
                        });
                        // Only the rectangle branch updates the z-order here. The line and ellipse
                        // branches leave it unchanged.
                        UpdateZOrder(c1, true);
                        propertyNameHead = "RECTANGLE";
                        // propertyNameHead is set just before ControlDropped, so the header
                        // matches the new element when the drop logic runs.
                        ControlDropped(c1);
                    }
                    catch (Exception ex) { }
                }
                else if (CutCopyElement.GetType() == typeof(LineControl))
                {
                    try
                    {
                        // Unlike the rectangle and ellipse branches, a pasted line does not set
                        // AllowDrop and gets no drop or drag-enter handlers.
                        LineControl c1 = new LineControl();

                        c1.Name = "dc_" + CardDesignViewModel.GetMaxID.ToString();
                        c1.Cursor = System.Windows.Input.Cursors.SizeAll;
                        // A new line starts at 150 by 12, before any copied values are applied.
                        c1.Height = 12;
                        c1.Width = 150;
                        c1.LineStroke = new SolidColorBrush(Colors.Black);
                        c1.StrokeThickness = 1;
                        Canvas.SetLeft(c1, mpoint.X);
                        Canvas.SetTop(c1, mpoint.Y);
                        c1.SetValue(CtrPCollection, ControlViewModel.GetControlProperty("LINE", 0));
                        c1.SetValue(ControlType, "LINE");
                        c1.SetValue(ControlPlace, currentcanvas);
                        c1.SetValue(DesignId, 0L);
                        c1.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                        c1.PreviewMouseMove += txt_PreviewMouseMove;
                        c1.SizeChanged += txt_SizeChanged;
                        c1.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                        c1.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);

                        SetControlPosition(CollectionViewSource.GetDefaultView(c1.GetValue(CtrPCollection)), c1);
                        ActiveControl.CurrentControl = c1;
                        ICollectionView view = CollectionViewSource.GetDefaultView(c1.GetValue(CtrPCollection));

                        foreach (ControlViewModel cl in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == cl.PropertyName);
                            if (cl.GetType().Name == "TextItem")
                            {
                                if (cl.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)cl).TextValue;
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);
                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)cl).TextValue;
                            }
                            else if (cl.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)cl).ItemColor;
                            else if (cl.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)cl).FontValue;
                            else if (cl.GetType().Name == "UpDownItem")
                                ((UpDownItem)target).TextValue = ((UpDownItem)cl).TextValue;
                            else if (cl.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)cl).TextValue;
                        }

                        Canvas.SetLeft(c1, mpoint.X);
                        Canvas.SetTop(c1, mpoint.Y);

                        myCard.Children.Add(c1);
                        actionUndoList.Add(new ActionUndo()
                        {
                            FElement = c1,
                            ActionUndoId = ControlViewModel.NewActId(),
                            CardControl = c1.Name,
                            CardSide = currentcanvas,
                            ElementBool = true,
                            PropertyValue = "Add"
                        });
                        // The new line takes keyboard focus, so the key handlers attached above
                        // respond to it right away.
                        c1.Focus();
                        propertyNameHead = "LINE";
                        ControlDropped(c1);
                    }
                    catch (Exception ex) { }
                }
                else if (CutCopyElement.GetType() == typeof(EllipseControl))
                {
                    try
                    {
                        EllipseControl c1 = new EllipseControl();
                        // The ellipse accepts drops in the same way as the rectangle, through the
                        // Cntr_Drop and Cntr_DragEnter handlers attached after it is added to the
                        // card.
                        c1.AllowDrop = true;
                        c1.Name = "dc_" + CardDesignViewModel.GetMaxID.ToString();
                        c1.Cursor = System.Windows.Input.Cursors.SizeAll;
                        c1.Height = 150;
                        c1.Width = 150;
                        c1.EllipseStroke = new SolidColorBrush(Colors.Black);
                        c1.StrokeThickness = 1;

                        c1.SetValue(CtrPCollection, ControlViewModel.GetControlProperty("ELLIPSE", 0));
                        c1.SetValue(ControlType, "ELLIPSE");
                        c1.SetValue(ControlPlace, currentcanvas);
                        c1.SetValue(DesignId, 0L);
                        c1.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                        c1.PreviewMouseMove += txt_PreviewMouseMove;
                        c1.SizeChanged += txt_SizeChanged;
                        c1.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                        c1.PreviewKeyDown += Shape_PreviewKeyDown;

                        SetControlPosition(CollectionViewSource.GetDefaultView(c1.GetValue(CtrPCollection)), c1);
                        ActiveControl.CurrentControl = c1;
                        ICollectionView view = CollectionViewSource.GetDefaultView(c1.GetValue(CtrPCollection));

                        foreach (ControlViewModel cl in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == cl.PropertyName);
                            if (cl.GetType().Name == "TextItem")
                            {
                                if (cl.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)cl).TextValue;
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);

                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)cl).TextValue;
                            }
                            else if (cl.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)cl).ItemColor;
                            else if (cl.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)cl).FontValue;
                            else if (cl.GetType().Name == "UpDownItem")
                                ((UpDownItem)target).TextValue = ((UpDownItem)cl).TextValue;
                            else if (cl.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)cl).TextValue;
                        }
                        Canvas.SetLeft(c1, mpoint.X);
                        Canvas.SetTop(c1, mpoint.Y);

                        myCard.Children.Add(c1);

                        c1.PreviewDrop += Cntr_Drop;
                        c1.DragEnter += Cntr_DragEnter;

                        actionUndoList.Add(new ActionUndo()
                        {
                            FElement = c1,
                            ActionUndoId = ControlViewModel.NewActId(),
                            CardControl = c1.Name,
                            CardSide = currentcanvas,
                            ElementBool = true,
                            PropertyValue = "Add"
                        });
                        c1.Focus();
                        // The ellipse branch sets an empty header, whereas the rectangle and line
                        // branches use their type names.
                        propertyNameHead = "";

                        ControlDropped(c1);

                    }
                    catch (Exception ex) { }
                }

                else
                {
                    // Every element that is not one of the three shapes is cloned from the source,
                    // and the clone keeps the source's control type.
                    FrameworkElement fr = (FrameworkElement)CloneObject(CutCopyElement);
                    Canvas.SetLeft(fr, mpoint.X);
                    Canvas.SetTop(fr, mpoint.Y);
                    fr.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                    fr.PreviewMouseMove += txt_PreviewMouseMove;
                    fr.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                    fr.KeyUp += txt_KeyUp;
                    fr.SizeChanged += txt_SizeChanged;
                    fr.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);
                    // Cloned elements get their own context menu and a KeyUp handler, which the
                    // three shape branches do not attach.
                    fr.ContextMenu = GetContextMenu();
                    ActiveControl.CurrentControl = fr;
                    fr.SetValue(ControlType, CutCopyElement.GetValue(ControlType));
                    // A cut hands the source's own property collection to the clone. A copy builds
                    // a new collection and copies the values into it below.
                    if (CutCopyAction == "Cut")
                    {
                        fr.SetValue(CtrPCollection, CutCopyElement.GetValue(CtrPCollection));
                    }
                    else
                    {
                        // A StackPanel is treated as a barcode holder. In a copy, a BarcodePanel
                        // with preset data is added before the property set is built, and any
                        // error here is ignored so the paste can continue.
                        if (fr.GetType() == typeof(StackPanel))
                        {
                            try
                            {
                                BarcodePanel child = new BarcodePanel();
                                ((StackPanel)fr).Children.Add(child);
                                child.Data = "12345678";
                            }
                            catch
                            {

                            }
                        }
                        // The property defaults are looked up by the control type copied from the
                        // source when fr was set up above, so that value must be set before this
                        // line.
                        fr.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(fr.GetValue(ControlType).ToString(), 0));
                        ICollectionView view1 = CollectionViewSource.GetDefaultView(fr.GetValue(CtrPCollection));



                        foreach (ControlViewModel cl in CollectionViewSource.GetDefaultView(CutCopyElement.GetValue(CtrPCollection)).SourceCollection)
                        {
                            ControlViewModel target = view1.SourceCollection.OfType<ControlViewModel>().FirstOrDefault(m => m.PropertyName == cl.PropertyName);
                            if (cl.GetType().Name == "TextItem")
                            {
                                if (cl.PropertyName.Equals("FIELD NAME"))
                                {
                                    string tf = ((TextItem)cl).TextValue;
                                    ControlViewModel.cnt++;
                                    ControlViewModel.cntAddField.Add(ControlViewModel.cnt);
                                    ((TextItem)target).TextValue = tf.Split(' ')[0] + " " + ControlViewModel.cntAddField.Last().ToString();
                                }
                                else
                                    ((TextItem)target).TextValue = ((TextItem)cl).TextValue;
                            }
                            else if (cl.GetType().Name == "ComboItem")
                                ((ComboItem)target).ComboValue = ((ComboItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ColorItem")
                                ((ColorItem)target).ItemColor = ((ColorItem)cl).ItemColor;
                            else if (cl.GetType().Name == "FontItem")
                                ((FontItem)target).FontValue = ((FontItem)cl).FontValue;
                            else if (cl.GetType().Name == "UpDownItem")
                                ((UpDownItem)target).TextValue = ((UpDownItem)cl).TextValue;
                            else if (cl.GetType().Name == "CListItem")
                                ((CListItem)target).ComboValue = ((CListItem)cl).ComboValue;
                            else if (cl.GetType().Name == "ListItem")
                                ((ListItem)target).TextValue = ((ListItem)cl).TextValue;
                        }

                    }
                    // The side comes from the canvas currently in use, not from the source, so a
                    // paste can move an element to the other side of the card.
                    fr.SetValue(ControlPlace, currentcanvas);
                    // The barcode settings are read from the source panel's first child. If that
                    // child is not a BarcodePanel, the cast throws and the outer catch ends the
                    // paste before the clone is added to the card.
                    if (fr.GetType() == typeof(StackPanel))
                    {
                        ((StackPanel)fr).Children.Clear();
                        ((StackPanel)fr).Children.Add(new BarcodePanel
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
                    if (CutCopyAction == "Cut")
                    {
                        // A cut keeps the source DesignId, removes the source from ObjCollection
                        // and clears CutCopyElement. This makes a cut paste exactly once.
                        fr.SetValue(DesignId, CutCopyElement.GetValue(DesignId));
                        ObjCollection.Remove(CutCopyElement);
                        CutCopyElement = null;
                    }
                    else if (CutCopyAction == "Copy")
                        fr.SetValue(DesignId, 0L);
                    ICollectionView ctlPropCollection = CollectionViewSource.GetDefaultView(fr.GetValue(CtrPCollection));


                    // The name is assigned after the values are copied and before the element is
                    // added, so the undo entry records the final name.
                    fr.Name = "dc_" + GetMaxID(myCard).ToString();
                    // This overload takes the paste point as well, so the position comes from the
                    // property collection together with mpoint.
                    SetControlPosition(ctlPropCollection, fr, mpoint);
                    myCard.Children.Add(fr);


                    actionUndoList.Add(new ActionUndo()
                    {
                        FElement = fr,
                        ActionUndoId = ControlViewModel.NewActId(),
                        CardControl = fr.Name,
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
        /// Each read creates a new RelayCommand, so bindings get a new instance every time they ask
        /// for one.
        /// </summary>
        public System.Windows.Input.ICommand ShowAllObjSelect { get { return new RelayCommand(param => this.onShowAllObjSelect(param)); } }
        public System.Windows.Input.ICommand ShowAllObjCancel { get { return new RelayCommand(param => this.onShowAllObjCancel(param)); } }
        public System.Windows.Input.ICommand ShowAllObjDelete { get { return new RelayCommand(param => this.onShowAllObjDelete(param)); } }
        /// <summary>
        /// Deletes the element picked in the object list, then rebuilds the list from both sides of
        /// the card.
        /// </summary>
        public void onShowAllObjDelete(object param)
        {
            try
            {
                // The element is found by Name across the front and back canvases, and the first
                // match wins. If nothing matches, currentAdornedElement becomes null before
                // onControlDelete runs.
                currentAdornedElement = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>()).Where(x => x.Name == SelectedShowAllObjects.ID).FirstOrDefault();
                onControlDelete();
                List<AllObjects> showobj = new List<AllObjects>();
                // Union removes duplicate references, so an element is listed once even if both
                // Children collections reached it.
                var children = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>()).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    AllObjects allob = new AllObjects();
                    allob.CardSide = children[i].GetValue(ControlPlace).ToString();

                    allob.ID = children[i].Name;
                    // Only these five exact types fill in a name, size and type. Any other child
                    // shows only its side, ID and top.
                    if (children[i].GetType() == typeof(StackPanel))
                    {
                        allob.FieldName = ((StackPanel)children[i]).Name;
                        allob.Height = ((StackPanel)children[i]).Height.ToString();
                        allob.Width = ((StackPanel)children[i]).Width.ToString();
                        allob.Type = children[i].GetValue(ControlType).ToString();
                    }
                    else if (children[i].GetType() == typeof(DesignControl))
                    {
                        // For DesignControl, the FieldName column shows its Text; for the other
                        // types it shows the element name.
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

                    // Top is stored as text. An element with no Canvas.Top set shows NaN.
                    allob.Top = Canvas.GetTop(children[i]).ToString();
                    showobj.Add(allob);
                }
                // Replacing the view raises ShowList and makes the selection its current item.
                // That is the first row, or null when the card is empty.
                ShowList = CollectionViewSource.GetDefaultView(showobj);
                SelectedShowAllObjects = (AllObjects)_ShowList.CurrentItem;

            }
            catch
            {

            }
        }



        /// <summary>
        /// Closes the object list dialog without changing anything.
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
        /// Selects on the card the element that was picked in the object list and closes the
        /// dialog.
        /// </summary>
        public void onShowAllObjSelect(object param)
        {
            try
            {
                currentAdornedElement = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>()).Where(x => x.Name == SelectedShowAllObjects.ID).FirstOrDefault();
                // On the front side, the header becomes "CANVAS" for the card template and the
                // element's control type for anything else, and it is left unchanged when no
                // element was found.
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
                // The dialog closes before the null check, so it closes even when the picked
                // element is no longer on the card.
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
                if (currentAdornedElement == null)
                    return;
                ShowallelementSelected(currentAdornedElement);
                // Focus goes to the front canvas whichever side the element is on.
                Keyboard.Focus(CardDesignViewModel.canFront);

            }
            catch
            {

            }

        }

        public ICollectionView ShowList
        {
            get
            {
                return _ShowList;

            }
            set
            {
                _ShowList = value;
                // Notifies bindings that the list was replaced, so the dialog shows the new rows.
                OnPropertyChanged("ShowList");
            }
        }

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
