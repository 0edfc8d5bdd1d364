/*
 * Builds the visual controls that make up a card design on a WPF Canvas, either when a toolbox
 * item is dropped or when a saved design row is reloaded. OnDragDrop is the entry point for a
 * drop: it checks smart-card rules, resets shared state such as the default text size and the
 * context menu, and then sends the object type to one Draw method. Each drop-time Draw method
 * creates its element and names it "dc_" plus CardDesignViewModel.GetMaxID. It attaches the
 * property collection, type, side and DesignId 0 as attached values, wires the shared mouse and
 * key handlers, adds the element to the canvas, and records an "Add" undo entry. The two WithBoder
 * methods instead rebuild barcodes from a DataRow and take name, type, side, DesignId and the
 * saved Left/Top from it. All methods are static and share static fields of the partial class, so
 * they assume one design surface at a time.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MITANIA.FrontEnd.Common;
using DalnoTia.Utilities;
using static MITANIA.FrontEnd.Model.Cards;
namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DragDropViewModel : ViewModelBase
    {
        /// <summary>
        /// Adorner layer of the element last placed by Draw2DBarcode or DrawDesignControl;
        /// RemoveAdornerLayer is called at the start of every drop, before a new element is placed.
        /// </summary>
        private static AdornerLayer myAdornerLayer;
        private static Vector ctrDiff;
        /// <summary>
        /// Element the adorner layer was taken from. Draw2DBarcode and DrawDesignControl both set
        /// it to the element they create.
        /// </summary>
        public static FrameworkElement currentAdornedElement;
        /// <summary>
        /// Canvas that received the most recent drop, set by OnDragDrop before any Draw method
        /// runs.
        /// </summary>
        public static Canvas myCard = null;
        public static FrameworkElement selectedElement;
        public static FrameworkElement CutCopyElement;
        /// <summary>
        /// Backing view for ShowList. The constructor fills it from CollectionViewSource's default
        /// view of the supplied list.
        /// </summary>
        private ICollectionView _ShowList;
        private AllObjects _SelectedShowAllObjects;

        /// <summary>
        /// Parameterless constructor that leaves ShowList and SelectedShowAllObjects unset.
        /// </summary>
        public DragDropViewModel()
        {
        }
        /// <summary>
        /// Populates Show List
        /// </summary>
        /// <param name="ls"></param>
        public DragDropViewModel(List<AllObjects> ls)
        {
           
            // The default view of a List places its current item on the first element, so
            // SelectedShowAllObjects starts as ls[0]. For an empty list CurrentItem is null and
            // the selection starts null.
            ShowList = CollectionViewSource.GetDefaultView(ls);
            SelectedShowAllObjects = (AllObjects)_ShowList.CurrentItem;
           
        }

        /// <summary>
        /// Entry point for a toolbox drop. objType picks the element kind, pos is the canvas point
        /// where it is placed, and place is the card side stored on the element. isPropChanged
        /// stays false while the element is built and becomes true again at the end. Because
        /// exceptions are caught, that reset also happens when a Draw method throws. The early
        /// returns for smart cards exit before isOnDrag is set.
        /// </summary>
        public static void OnDragDrop(Canvas canDrop, String objType, Point pos, string place)
        {
            isPropChanged = false;
            // A smart card needs the "Ultimate" version and may appear only once per card. Both
            // canFront and canBack are searched for an existing DesignControl of that type.
            if (objType == "SMART CARD")
            {
                // check for ultamate version
                if (!RegisterFunctions.SelectVersions().Equals("Ultimate"))
                {
                    MessageBox.Show("Please upgrade the software");
                    return;
                }
                // If the scan throws, the catch lets the drop continue as though no smart card
                // exists.
                try
                {
                    foreach (FrameworkElement child in CardDesignViewModel.canFront.Children)
                    {
                        // Only DesignControl children are compared, because smart cards are
                        // created as DesignControl in DrawDesignControl's default path.
                        if (child.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))
                        {

                            if (child.GetValue(ControlType).ToString() == "SMART CARD")
                            {
                                MessageBox.Show("Smartcard already added.");
                                return;
                            }
                        }
                    }
                    foreach (FrameworkElement child in CardDesignViewModel.canBack.Children)
                    {
                        if (child.GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))
                        {


                            if (child.GetValue(ControlType).ToString() == "SMART CARD")
                            {
                                MessageBox.Show("Smartcard already added.");
                                return;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // isOnDrag is true only while the element is being built, and becomes false again
            // after the try block.
            isOnDrag = true;
            try
            {
                try
                {
                    RemoveAdornerLayer();
                }
                catch { }
                // Marks the design as changed before the element is created.
                CardDesignViewModel.saveFlag = 1;
                // Default text size of 120 by 16. DrawDesignControl passes these to
                // UtilityFunctions to size generic controls.
                txtWidth = 120;
                txtHeight = 16;
                myCard = canDrop;
                // The drop canvas gets a fresh context menu on each drop.
                canDrop.ContextMenu = GetContextMenu();
               
                
                // Exact, case-sensitive string match. Any type not listed here, including "SMART
                // CARD", "DATE" and "MAGNETIC STRIPE", goes to DrawDesignControl.
                if (objType == "RECTANGLE")
                    DrawRectangle(objType, canDrop, pos, place);
                else if (objType == "ELLIPSE")
                    DrawEllipse(objType, canDrop, pos, place);
                else if (objType == "LINE")
                    DrawLine(objType, canDrop, pos, place);
                else if (objType == "BARCODE")
                    DrawBarcode(objType, canDrop, pos, place);
                else if (objType == "2D BARCODE")
                    Draw2DBarcode(objType, canDrop, pos, place);
                else
                    DrawDesignControl(objType, canDrop, pos, place);

                ControlLoading = false;
            }
            catch (Exception) { }
            isOnDrag = false;
            isPropChanged = true;
        }

        /// <summary>
        /// Computes the next numeric suffix from child names shaped like prefix_number. Names dc_3
        /// and dc_7 give 3 and 7, and Max(x + 1) returns 8. On an empty canvas DefaultIfEmpty
        /// supplies a single 0, so the result is 1. If any name ends without digits, int.Parse
        /// throws, the catch keeps max at 0, and 0 is returned. A name without '_' gives
        /// LastIndexOf -1, so the whole name is parsed.
        /// </summary>
        private static int GetMaxID(Canvas canDrop)
        {
            int max = 0;
            try
            {
                max = canDrop.Children.Cast<FrameworkElement>().
               Select(e => int.Parse(e.Name.Substring(e.Name.LastIndexOf('_') + 1)))
                .DefaultIfEmpty()
               .Max(x => x + 1);
            }
            catch (Exception) { }
            return max;
        }

        /// <summary>
        /// Places a new 2D barcode at pos with DesignId 0. The exception handler ignores failures,
        /// so a failed drop adds nothing further and raises no message.
        /// </summary>
        public static void Draw2DBarcode(string objType, Canvas canDrop, Point pos, string place)
        {
            try
            {
                MITANIA.FrontEnd.Controls.TwoDBarcodePanel barcodePanel = new MITANIA.FrontEnd.Controls.TwoDBarcodePanel();
                
                barcodePanel.Width = 70;

                // CardDesignViewModel.GetMaxID supplies the number, so names follow the dc_
                // pattern that GetMaxID-style scans read back.
                barcodePanel.Name = "dc_" + CardDesignViewModel.GetMaxID;

                Canvas.SetLeft(barcodePanel, pos.X);
                Canvas.SetTop(barcodePanel, pos.Y);

                barcodePanel.Focusable = false;
                // A centre origin of (0.5, 0.5) makes any render transform, such as a rotation,
                // pivot around the control's middle.
                barcodePanel.RenderTransformOrigin = new Point(0.5, 0.5);

                // The editable property list for this type is stored on the element itself. Later
                // code reads Left, Top, Width and Height back through a collection view over it.
                barcodePanel.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(objType, 0));
                barcodePanel.SetValue(ControlType, objType);

                barcodePanel.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);
                barcodePanel.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(txt_PreviewMouseLeftButtonDown);
                barcodePanel.PreviewMouseMove += new MouseEventHandler(txt_PreviewMouseMove);
                barcodePanel.KeyUp += new KeyEventHandler(txt_KeyUp);
                barcodePanel.PreviewMouseRightButtonDown += new MouseButtonEventHandler(txt_PreviewMouseRightButtonDown);

                barcodePanel.SetValue(ControlType, objType);
                barcodePanel.SetValue(ControlPlace, place);
                barcodePanel.SetValue(DesignId, 0L);

                // Runs after the property list and handlers are attached, because it reads the
                // same view.
                SetControlPosition(CollectionViewSource.GetDefaultView(barcodePanel.GetValue(CtrPCollection)), barcodePanel);

                ActiveControl.CurrentControl = barcodePanel;

                currentAdornedElement = barcodePanel;
                myAdornerLayer = AdornerLayer.GetAdornerLayer(currentAdornedElement);

                barcodePanel.SizeChanged += new SizeChangedEventHandler(txt_SizeChanged);

                barcodePanel.SetValue(ControlPlace, place);
                barcodePanel.VerticalAlignment = VerticalAlignment.Center;
                barcodePanel.HorizontalAlignment = HorizontalAlignment.Center;

                // Added to the canvas before ControlDropped and before the undo entry, so both see
                // an element that is already a child.
                canDrop.Children.Add(barcodePanel);
                ControlDropped(barcodePanel);

                // ElementBool true with PropertyValue "Add" records the element's creation.
                // CardControl and CardSide let the entry find it by name and side.
                actionUndoList.Add(new ActionUndo
                {
                    FElement = (barcodePanel), ActionUndoId = ControlViewModel.NewActId(),
                    CardControl = barcodePanel.Name, CardSide = place, ElementBool = true, PropertyValue = "Add"
                });

                // After the element is placed, the Width and Height property items are set to
                // "60". This square default replaces the 70 width set earlier, in the property
                // list.
                ICollectionView _view = CollectionViewSource.GetDefaultView(barcodePanel.GetValue(CtrPCollection));
                ControlViewModel wNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Width"));
                if (wNode != null)
                    ((TextItem)wNode).TextValue = "60";
                ControlViewModel hNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Height"));
                if (hNode != null)
                    ((TextItem)hNode).TextValue = "60";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Places a linear barcode at pos. A StackPanel wrapper carries the name, property list,
        /// handlers and undo entry, and the inner BarcodePanel only renders.
        /// </summary>
        public static void DrawBarcode(string objType, Canvas canDrop, Point pos, string place)
        {
            try
            {
                StackPanel stkpanel = new StackPanel();
                stkpanel.Name = "dc_" + CardDesignViewModel.GetMaxID;
                Canvas.SetLeft(stkpanel, pos.X);
                Canvas.SetTop(stkpanel, pos.Y);

                stkpanel.Focusable = false;
                stkpanel.RenderTransformOrigin = new Point(0.5, 0.5);

                stkpanel.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(objType, 0));
                stkpanel.SetValue(ControlType, objType);

                stkpanel.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);
                stkpanel.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(txt_PreviewMouseLeftButtonDown);
                stkpanel.PreviewMouseMove += new MouseEventHandler(txt_PreviewMouseMove);
                stkpanel.KeyUp += new KeyEventHandler(txt_KeyUp);
                stkpanel.PreviewMouseRightButtonDown += new MouseButtonEventHandler(txt_PreviewMouseRightButtonDown);

                stkpanel.SetValue(ControlType, objType);
                stkpanel.SetValue(ControlPlace, place);
                stkpanel.SetValue(DesignId, 0L);

                SetControlPosition(CollectionViewSource.GetDefaultView(stkpanel.GetValue(CtrPCollection)), stkpanel);

                MITANIA.FrontEnd.Controls.BarcodePanel barCodePanel = new MITANIA.FrontEnd.Controls.BarcodePanel();

                // Every dropped linear barcode starts with the "Code 128 Auto" font. Reloaded ones
                // take their font from the BarCodeFontFamily property instead.
                barCodePanel.BarcodeFont = "Code 128 Auto";
                barCodePanel.Cursor = Cursors.SizeAll;
                barCodePanel.Focusable = false;

                ActiveControl.CurrentControl = stkpanel;

                stkpanel.SizeChanged += new SizeChangedEventHandler(txt_SizeChanged);

                barCodePanel.SetValue(ControlPlace, place);
                stkpanel.SetValue(ControlPlace, place);

                stkpanel.Children.Add(barCodePanel);
                stkpanel.VerticalAlignment = VerticalAlignment.Center;
                stkpanel.HorizontalAlignment = HorizontalAlignment.Center;
                barCodePanel.Focusable = false;
                // The wrapper's size is copied from the BarcodePanel's height and width fields
                // after it becomes a child, so the panel starts exactly the size of the rendered
                // barcode.
                int _height = barCodePanel.height;
                stkpanel.Height = _height;
                int _width = barCodePanel.width;
                stkpanel.Width = _width;;
                // Default sample data, the same value the reload paths fall back to when no text
                // is stored.
                barCodePanel.Data = "12345678";
                canDrop.Children.Add(stkpanel);
                ControlDropped(stkpanel);

                actionUndoList.Add(new ActionUndo
                {
                    FElement = (stkpanel),
                    ActionUndoId = ControlViewModel.NewActId(),
                    CardControl = stkpanel.Name, CardSide = place, ElementBool = true, PropertyValue = "Add"
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds a saved 2D barcode from a design row. It reads the ControlUniqueName, TypeName,
        /// DesignId and Place columns, so a DBNull DesignId makes Convert.ToInt64 throw. This
        /// method has no try block, so parse and conversion errors reach the caller. No handlers or
        /// undo entry are added here.
        /// </summary>
        public static void Draw2DBarcodeWithBoder(string objType, Canvas canDrop, Point pos, string place, string name, System.Data.DataRow dr,string txt)
        {
            MITANIA.FrontEnd.Controls.TwoDBarcodePanel barCodePanel = new MITANIA.FrontEnd.Controls.TwoDBarcodePanel();

           

            ActiveControl.CurrentControl = barCodePanel;

            Canvas.SetLeft(barCodePanel, pos.X);
            Canvas.SetTop(barCodePanel, pos.Y);

            barCodePanel.Name = dr["ControlUniqueName"].ToString();
            barCodePanel.SetValue(ControlPlace, place);
            barCodePanel.SetValue(ControlType, dr["TypeName"].ToString());

            barCodePanel.RenderTransformOrigin = new Point(0.5, 0.5);

            barCodePanel.VerticalAlignment = VerticalAlignment.Center;
            barCodePanel.HorizontalAlignment = HorizontalAlignment.Center;
            // The property list is loaded for the stored DesignId rather than 0, so it holds the
            // saved values.
            barCodePanel.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(dr["TypeName"].ToString(), Convert.ToInt64( dr["DesignId"])));

            barCodePanel.SetValue(DesignId, Convert.ToInt64(dr["DesignId"]));
            ICollectionView _view = CollectionViewSource.GetDefaultView(barCodePanel.GetValue(CtrPCollection));
            // An empty txt argument means "use the stored Text property". If that is also empty,
            // the code later falls back to "12345678".
            if (txt.Equals(""))
            {
                ControlViewModel txtNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Text"));
                if (txtNode != null)
                    txt = ((TextItem)txtNode).TextValue;
            }
            ControlViewModel lNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
            if (lNode != null)
            {
                // Left and Top are parsed as double here, the same way as in the second pass below.
                double left = double.Parse(((TextItem)lNode).TextValue);
                Canvas.SetLeft(barCodePanel, left);
            }
            ControlViewModel topNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
            if (topNode != null)
            {
                double top = double.Parse(((TextItem)topNode).TextValue);
                Canvas.SetTop(barCodePanel, top);
            }
            ControlViewModel hTxt = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("HumanText"));
            // Assigns HumanText its own current value, which passes it through the ComboValue
            // setter once.
            if (hTxt!= null)
                ((ComboItem)hTxt).ComboValue = ((ComboItem)hTxt).ComboValue;
            if(txt.Equals(""))
            {
                txt = "12345678";
            }
            // Newlines are removed before the text becomes barcode data, and Tag keeps the same
            // cleaned string.
            barCodePanel.DataField = txt.Replace("\n", "");

            barCodePanel.Tag = barCodePanel.DataField;
            barCodePanel.SetValue(ControlPlace, dr["Place"].ToString());
            SetControlPosition(_view, barCodePanel);

            // Left and Top are applied again after SetControlPosition, so the stored coordinates
            // are what the canvas finally uses.
            ControlViewModel lNode1 = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
            if (lNode1 != null)
                Canvas.SetLeft(barCodePanel, double.Parse(((TextItem)lNode1).TextValue));
            ControlViewModel topNodeh = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
            if (topNodeh != null)
                Canvas.SetTop(barCodePanel, double.Parse(((TextItem)topNodeh).TextValue));

            // Width and Height use int.Parse, so a stored fractional value such as "60.5" throws,
            // unlike Left and Top, which accept decimals.
            topNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Width"));
            if (topNode != null)
                barCodePanel.Width = int.Parse(((TextItem)topNode).TextValue);
            hTxt = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Height"));
            if (hTxt != null)
                barCodePanel.Height = int.Parse(((TextItem)hTxt).TextValue);

            // Both branches add to the same canDrop, so the stored side does not change which
            // canvas receives the element.
            if (dr["Place"].ToString() == Side.Front.ToString())
                canDrop.Children.Add(barCodePanel);
            else
                canDrop.Children.Add(barCodePanel);
            
        }

        /// <summary>
        /// Rebuilds a saved linear barcode from a design row into a StackPanel wrapper, in the same
        /// order as the 2D version. The inner BarcodePanel gets a 1-pixel margin and the wrapper a
        /// white background, which shows as a thin white border. Unlike the 2D version, it does not
        /// apply stored Width or Height.
        /// </summary>
        public static void DrawBarcodeWithBoder(string objType, Canvas canDrop, Point pos, string place, string name, System.Data.DataRow dr,string txt)
        {
            StackPanel stkpanel = new StackPanel();
            ActiveControl.CurrentControl = stkpanel;
            MITANIA.FrontEnd.Controls.BarcodePanel barCodePanel = new MITANIA.FrontEnd.Controls.BarcodePanel();
            
            Thickness ll = new Thickness(1, 1, 1, 1);
            barCodePanel.Margin = ll;
            Canvas.SetLeft(stkpanel, pos.X);
            Canvas.SetTop(stkpanel, pos.Y);

             stkpanel.Name = dr["ControlUniqueName"].ToString();
            barCodePanel.SetValue(ControlPlace, place);
            stkpanel.SetValue(ControlPlace, place);

            barCodePanel.Cursor = Cursors.SizeAll;
            stkpanel.SetValue(ControlType, dr["TypeName"].ToString());

            stkpanel.RenderTransformOrigin = new Point(0.5, 0.5);
            stkpanel.Children.Add(barCodePanel);

            stkpanel.VerticalAlignment = VerticalAlignment.Center;
            stkpanel.HorizontalAlignment = HorizontalAlignment.Center;
            stkpanel.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(dr["TypeName"].ToString(), Convert.ToInt64( dr["DesignId"])));

            stkpanel.SetValue(DesignId, Convert.ToInt64(dr["DesignId"]));
            ICollectionView _view = CollectionViewSource.GetDefaultView(stkpanel.GetValue(CtrPCollection));
            // The stored BarCodeFontFamily choice replaces the panel's font. When the property is
            // absent, the panel keeps its own default.
            ControlViewModel bNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("BarCodeFontFamily"));
            if (bNode != null)
                barCodePanel.BarcodeFont= ((ComboItem)bNode).ComboValue;
           
            if (txt.Equals(""))
            {
                ControlViewModel txtNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Text"));
                if (txtNode != null)
                    txt = ((TextItem)txtNode).TextValue;
            }
            ControlViewModel lNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
            if (lNode != null)
            {
                double left = double.Parse(((TextItem)lNode).TextValue);
                Canvas.SetLeft(stkpanel, left);
            }
            ControlViewModel topNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
            if (topNode != null)
            {
                double top = double.Parse(((TextItem)topNode).TextValue);
                Canvas.SetTop(stkpanel, top);
            }
            ControlViewModel hTxt = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("HumanText"));
            if (hTxt!= null)
                ((ComboItem)hTxt).ComboValue = ((ComboItem)hTxt).ComboValue;
            if(txt.Equals(""))
            {
                txt = "12345678";
            }
            // Same cleaning as in the 2D case: newlines are stripped and the result is mirrored
            // into Tag.
            barCodePanel.Data = txt.Replace("\n", "");

            barCodePanel.Tag = barCodePanel.Data;
            barCodePanel.SetValue(ControlPlace, dr["Place"].ToString());
            SetControlPosition(_view, stkpanel);

            stkpanel.Background = Brushes.White;

            ControlViewModel lNode1 = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
            if (lNode1 != null)
                Canvas.SetLeft(stkpanel, double.Parse(((TextItem)lNode1).TextValue));
            ControlViewModel topNodeh = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
            if (topNodeh != null)
                Canvas.SetTop(stkpanel, double.Parse(((TextItem)topNodeh).TextValue));

            if (dr["Place"].ToString() == Side.Front.ToString())
                canDrop.Children.Add(stkpanel);
            else
                canDrop.Children.Add(stkpanel);
            // The rebuilt wrapper is kept in the shared static stkpanel field, so each reload
            // overwrites the previous reference.
            DragDropViewModel.stkpanel = stkpanel;
        }

        /// <summary>
        /// Places a 150 by 12 horizontal line with a black 1-pixel stroke. Its right-click goes to
        /// shape_PreviewMouseRightButtonDown rather than the txt_ handler the other drop-time Draw
        /// methods use, and it registers no KeyUp handler.
        /// </summary>
        private static void DrawLine(string objType, Canvas canDrop, Point pos, string place)
        {
            try
            {
                MITANIA.FrontEnd.Controls.LineControl myLine = new MITANIA.FrontEnd.Controls.LineControl();

                myLine.Name = "dc_" + CardDesignViewModel.GetMaxID;
                myLine.Cursor = Cursors.SizeAll;
                myLine.Height = 12;
                myLine.Width = 150;
                myLine.LineStroke = new SolidColorBrush(Colors.Black);
                myLine.StrokeThickness = 1;

                Canvas.SetLeft(myLine, pos.X);
                Canvas.SetTop(myLine, pos.Y);
                myLine.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(objType, 0));
                myLine.SetValue(ControlType, objType);
                myLine.SetValue(ControlPlace, place);
                myLine.SetValue(DesignId, 0L);
                myLine.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(txt_PreviewMouseLeftButtonDown);
                myLine.PreviewMouseMove += new MouseEventHandler(txt_PreviewMouseMove);
                myLine.SizeChanged += new SizeChangedEventHandler(txt_SizeChanged);
                myLine.PreviewMouseRightButtonDown += new MouseButtonEventHandler(shape_PreviewMouseRightButtonDown);
                myLine.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);
                SetControlPosition(CollectionViewSource.GetDefaultView(myLine.GetValue(CtrPCollection)), myLine);


                canDrop.Children.Add(myLine);
                ControlDropped(myLine);

                actionUndoList.Add(new ActionUndo
                {
                    FElement = (myLine), ActionUndoId = ControlViewModel.NewActId(),
                    CardControl = myLine.Name, CardSide = place, ElementBool = true, PropertyValue = "Add"
                });

                // Focus is requested only after the line is a child of the canvas.
                myLine.Focus();
            }
            catch (Exception) { }
        }

      

       

        /// <summary>
        /// Creates the generic read-only DesignControl used for DATE, MAGNETIC STRIPE, SMART CARD
        /// and every unlisted type, with per-type sizing in the branches below. Unlike the other
        /// Draw methods, a failure here shows the exception message.
        /// </summary>
        private static void DrawDesignControl(string objType, Canvas canDrop, Point pos, string place)
        {
            try
            {
                MITANIA.FrontEnd.Controls.DesignControl designControl = new MITANIA.FrontEnd.Controls.DesignControl();
                ActiveControl.CurrentControl = designControl;
                designControl.Cursor = Cursors.SizeAll;
                // AllowDrop lets items be dropped onto this control; the PreviewDrop and DragEnter
                // handlers are wired further down.
                designControl.AllowDrop = true;
                designControl.Name = "dc_" + CardDesignViewModel.GetMaxID;
                designControl.IsReadOnly = true;
                designControl.IsTabStop = false;
                designControl.RenderTransformOrigin = new Point(0.5, 0.5);
                designControl.Cursor = Cursors.SizeAll;
                designControl.VerticalAlignment = VerticalAlignment.Center;
                Canvas.SetLeft(designControl, pos.X);
                Canvas.SetTop(designControl, pos.Y);

                currentAdornedElement = designControl;
                myAdornerLayer = AdornerLayer.GetAdornerLayer(currentAdornedElement);

                // DATE text is first set to the type name and later replaced by the property
                // list's "Field Name" value.
                if (objType == "DATE")
                    designControl.Text = objType;
                else if (objType == "MAGNETIC STRIPE")
                {
                    designControl.Background = Brushes.Black;

                    // Only one stripe is allowed. When PlaceStripe is already set, the method
                    // returns before the control is added, so nothing appears.
                    if (PlaceStripe)
                        return;

                    // The stripe always runs along the long side of the card, 40 thick and ending
                    // 15 short of the edge. For a 540 by 340 canvas, the stripe is 540 wide with
                    // top 285, so it spans 285 to 325.
                    if (canDrop.ActualHeight < canDrop.ActualWidth)
                    {
                        Canvas.SetLeft(designControl, 0);
                        Canvas.SetTop(designControl, canDrop.ActualHeight - 55);
                        designControl.Width = canDrop.ActualWidth;
                        designControl.Height = 40;
                    }
                    else
                    {
                        // In portrait, the stripe is a 40-wide column starting at ActualWidth
                        // minus 55 and spanning the full height.
                        Canvas.SetLeft(designControl, canDrop.ActualWidth - 55);
                        Canvas.SetTop(designControl, 0);
                        designControl.Width = 40;
                        designControl.Height = canDrop.ActualHeight;
                    }
                   

                    PlaceStripe = true;
                }
                else if (objType == "SMART CARD")
                {
                    // Equal min and max values fix the smart card chip at exactly 50 by 45,
                    // whatever later layout or resizing asks for.
                    designControl.Background = UtilityFunctions.GetImageBackground(objType);
                    designControl.Height = 45;
                    designControl.Width = 50;
                    designControl.MinHeight = 45;
                    designControl.MaxHeight = 45;
                    designControl.MinWidth = 50;
                    designControl.MaxWidth = 50;

                }
                else if (objType == "BARCODE")
                {
                    MITANIA.FrontEnd.Controls.BarcodePanel barCodePanel = new MITANIA.FrontEnd.Controls.BarcodePanel();
                    barCodePanel.Data = "123456 1";
                    barCodePanel.Width = 0;
                    barCodePanel.Height = 50;
                }
                else
                {
                    // UtilityFunctions sizes the control by type, given the 120 by 16 defaults
                    // from OnDragDrop.
                    designControl.Height = UtilityFunctions.GetDesignControlHeight(objType, txtHeight);
                    designControl.Width = UtilityFunctions.GetDesignControlWidth(objType, txtWidth);
                    designControl.Background = UtilityFunctions.GetImageBackground(objType);
                    designControl.Text = objType.ToString();

                }
                
                designControl.ContextMenu = GetContextMenu();
                designControl.SetValue(ControlType, objType);
                designControl.SetValue(ControlPlace, place);
                designControl.SetValue(DesignId, 0L);
                designControl.PreviewKeyDown += new KeyEventHandler(Shape_PreviewKeyDown);
                designControl.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(txt_PreviewMouseLeftButtonDown);
                designControl.PreviewMouseRightButtonDown += new MouseButtonEventHandler(txt_PreviewMouseRightButtonDown);
                designControl.KeyUp += new KeyEventHandler(txt_KeyUp);
                // Both KeyDown and KeyUp are routed to txt_KeyUp, so that handler runs for press
                // and release.
                designControl.KeyDown += new KeyEventHandler(txt_KeyUp);
                designControl.SizeChanged += new SizeChangedEventHandler(txt_SizeChanged);
                // The property list is looked up with the ControlType just stored on the element,
                // which equals objType.
                designControl.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(designControl.GetValue(ControlType).ToString(), 0));

                designControl.PreviewDrop += new DragEventHandler(Cntr_Drop);
                designControl.DragEnter += new DragEventHandler(Cntr_DragEnter);
                ICollectionView _view = CollectionViewSource.GetDefaultView(designControl.GetValue(CtrPCollection));
                if (objType == "DATE")
                {
                    ControlViewModel FLD = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Field Name"));

                    // The cast has no null check. If "Field Name" is missing, the
                    // NullReferenceException lands in this method's catch and is shown as a
                    // message.
                    designControl.Text = ((TextItem)FLD).TextValue;
                }

                
                SetControlPosition(_view, designControl);
                 
                // The stripe is the only type here that gets no PreviewMouseMove handler. Its
                // "Custom" property item records ActualHeight minus 55, the same top used for the
                // landscape stripe.
                if (objType != "MAGNETIC STRIPE")
                {
                    designControl.PreviewMouseMove += new MouseEventHandler(txt_PreviewMouseMove);
                }
                else
                {
                    ControlViewModel custNode = (_view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Custom"));
                    if (custNode != null)
                        ((TextItem)custNode).TextValue = (canDrop.ActualHeight - 55).ToString();
                }
                // Tag takes the last entry of ControlViewModel.cntAddField, or the default value
                // when that list is empty.
                designControl.Tag = ControlViewModel.cntAddField.LastOrDefault();
                designControl.TextWrapping = TextWrapping.Wrap;
                 
                canDrop.Children.Add(designControl);

                actionUndoList.Add(new ActionUndo { FElement = (designControl), ActionUndoId = ControlViewModel.NewActId(), CardControl = designControl.Name, CardSide = place,  ElementBool = true, PropertyValue = "Add" });

                // The z-order is updated only after the control is a child of the canvas and its
                // undo entry exists.
                UpdateZOrder(designControl, true);
                designControl.SetValue(ControlType, objType);
                // propertyNameHead is set to the dropped type just before ControlDropped runs.
                propertyNameHead = objType;
                ControlDropped(designControl);


            }
            catch (Exception ex)
            {
                
                MessageBox.Show(ex.Message); }
        }
    }
}
