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
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    // SHAPES, SELECTION, CONTEXT MENU AND Z-ORDER

    public partial class DragDropViewModel : ViewModelBase
    {
        public static void DrawRectangle(string objType, Canvas canDrop, Point pos, string place)
        {
            DrawShape(new RectangleControl { RectangleStroke = new SolidColorBrush(Colors.Black), StrokeThickness = 1 }, objType, canDrop, pos, place);
        }

        public static void DrawEllipse(string objType, Canvas canDrop, Point pos, string place)
        {
            DrawShape(new EllipseControl { EllipseStroke = new SolidColorBrush(Colors.Black), StrokeThickness = 1 }, objType, canDrop, pos, place);
        }

        /// <summary>
        /// Puts a new 150 x 150 shape on the canvas at the drop point, with its handlers and its undo entry.
        /// </summary>
        private static void DrawShape(RichTextBox shape, string objType, Canvas canDrop, Point pos, string place)
        {
            try
            {
                shape.Name = "dc_" + CardDesignViewModel.GetMaxID;
                shape.Cursor = Cursors.SizeAll;
                shape.Height = 150;
                shape.Width = 150;
                shape.AllowDrop = true;
                Canvas.SetLeft(shape, pos.X);
                Canvas.SetTop(shape, pos.Y);
                ActiveControl.CurrentControl = shape;
                shape.SetValue(CtrPCollection, ControlViewModel.GetControlProperty(objType, 0));
                shape.SetValue(ControlType, objType);
                shape.SetValue(ControlPlace, place);
                shape.SetValue(DesignId, 0L);
                shape.PreviewMouseLeftButtonDown += txt_PreviewMouseLeftButtonDown;
                shape.PreviewMouseMove += txt_PreviewMouseMove;
                shape.SizeChanged += txt_SizeChanged;
                shape.PreviewMouseRightButtonDown += shape_PreviewMouseRightButtonDown;
                shape.PreviewKeyDown += Shape_PreviewKeyDown;
                SetControlPosition(CollectionViewSource.GetDefaultView(shape.GetValue(CtrPCollection)), shape);

                canDrop.Children.Add(shape);
                shape.PreviewDrop += Cntr_Drop;
                shape.DragEnter += Cntr_DragEnter;

                actionUndoList.Add(new ActionUndo
                {
                    FElement = shape, ActionUndoId = ControlViewModel.NewActId(),
                    CardControl = shape.Name, CardSide = place, ElementBool = true, PropertyValue = "Add"
                });
                UpdateZOrder(shape, true);
                propertyNameHead = objType;
                ControlDropped(shape);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Puts the element at its place on the canvas and writes that place into the Left and Top
        /// items of its property collection, so the property grid shows where it stands.
        /// </summary>
        public static void SetControlPosition(ICollectionView view, FrameworkElement fe)
        {
            SetControlPosition(view, fe, new Point(Canvas.GetLeft(fe), Canvas.GetTop(fe)));
        }

        public static void SetControlPosition(ICollectionView view, FrameworkElement fe, Point pos)
        {
            // The items apply their values to the active control, so the element is made active;
            // ControlLoading keeps these writes out of the undo list.
            bool loading = ControlLoading;
            ControlLoading = true;
            try
            {
                ActiveControl.CurrentControl = fe;
                Canvas.SetLeft(fe, pos.X);
                Canvas.SetTop(fe, pos.Y);
                ControlViewModel lNode = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
                if (lNode != null)
                    ((TextItem)lNode).TextValue = pos.X.ToString("0");
                ControlViewModel tNode = (view.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Top"));
                if (tNode != null)
                    ((TextItem)tNode).TextValue = pos.Y.ToString("0");
            }
            catch (Exception) { }
            ControlLoading = loading;
        }

        /// <summary>
        /// Clears the selection: every selected element loses its resizing adorner.
        /// </summary>
        public static void RemoveAdornerLayer()
        {
            foreach (FrameworkElement fe in selectedElementArray)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(fe);
                if (layer == null)
                    continue;
                Adorner[] adorners = layer.GetAdorners(fe);
                if (adorners != null)
                    foreach (Adorner adorner in adorners)
                        layer.Remove(adorner);
            }
            selectedElementArray.Clear();
        }

        /// <summary>
        /// The right-click menu of the card and of its elements.
        /// </summary>
        public static ContextMenu GetContextMenu()
        {
            DragDropViewModel vm = new DragDropViewModel();
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(new MenuItem { Header = "Cut", Command = vm.ControlCut, InputGestureText = "Ctrl+X" });
            menu.Items.Add(new MenuItem { Header = "Copy", Command = vm.ControlCopy, InputGestureText = "Ctrl+C" });
            menu.Items.Add(new MenuItem { Header = "Paste", Command = vm.ControlPaste, InputGestureText = "Ctrl+V" });
            menu.Items.Add(new MenuItem { Header = "Delete", Command = vm.ControlDelete, InputGestureText = "Del" });
            menu.Items.Add(new Separator());
            MenuItem bringForward = new MenuItem { Header = "Bring Forward" };
            bringForward.Click += (s, e) => { if (currentAdornedElement != null) UpdateZOrder(currentAdornedElement, true); };
            menu.Items.Add(bringForward);
            MenuItem sendBack = new MenuItem { Header = "Send Back" };
            sendBack.Click += (s, e) => { if (currentAdornedElement != null) UpdateZOrder(currentAdornedElement, false); };
            menu.Items.Add(sendBack);
            menu.Items.Add(new Separator());
            MenuItem align = new MenuItem { Header = "Align" };
            align.Items.Add(new MenuItem { Header = "Left", Command = vm.ControlAlignLeft, InputGestureText = "Ctrl+L" });
            align.Items.Add(new MenuItem { Header = "Right", Command = vm.ControlAlignRight, InputGestureText = "Ctrl+R" });
            align.Items.Add(new MenuItem { Header = "Top", Command = vm.ControlAlignTop, InputGestureText = "Ctrl+T" });
            align.Items.Add(new MenuItem { Header = "Bottom", Command = vm.ControlAlignBottom, InputGestureText = "Ctrl+B" });
            menu.Items.Add(align);
            MenuItem size = new MenuItem { Header = "Make Same Size" };
            size.Items.Add(new MenuItem { Header = "Width", Command = vm.ControlSizeWidth, InputGestureText = "Ctrl+W" });
            size.Items.Add(new MenuItem { Header = "Height", Command = vm.ControlSizeHeight, InputGestureText = "Ctrl+H" });
            size.Items.Add(new MenuItem { Header = "Both", Command = vm.ControlSizeBoth, InputGestureText = "Ctrl+O" });
            menu.Items.Add(size);
            return menu;
        }

        /// <summary>
        /// Brings the element in front of all others on its canvas, or sends it behind them.
        /// </summary>
        public static void UpdateZOrder(FrameworkElement fe, bool bringForward)
        {
            Panel parent = fe.Parent as Panel;
            if (parent == null)
                return;
            IEnumerable<int> others = parent.Children.Cast<UIElement>().Where(x => x != fe).Select(x => Panel.GetZIndex(x)).DefaultIfEmpty(0);
            Panel.SetZIndex(fe, bringForward ? others.Max() + 1 : others.Min() - 1);
            CardDesignViewModel.saveFlag = 1;
        }

        /// <summary>
        /// Arrow keys move the selected elements: one step with Shift, four without.
        /// </summary>
        private static void Shape_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            DragDropViewModel vm = new DragDropViewModel();
            switch (e.Key)
            {
                case Key.Left: vm.onKeyLeft(Keyboard.Modifiers); e.Handled = true; break;
                case Key.Right: vm.onKeyRight(Keyboard.Modifiers); e.Handled = true; break;
                case Key.Up: vm.onKeyUp(Keyboard.Modifiers); e.Handled = true; break;
                case Key.Down: vm.onKeyDown(Keyboard.Modifiers); e.Handled = true; break;
            }
        }

        /// <summary>
        /// A right click selects the element (keeping a selection it belongs to) and remembers
        /// its canvas and the click point for a paste from the menu.
        /// </summary>
        private static void txt_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                FrameworkElement fe = (FrameworkElement)sender;
                myCard = fe.Parent as Canvas;
                mpoint = e.GetPosition(myCard);
                currentcanvas = fe.GetValue(ControlPlace).ToString();
                if (!selectedElementArray.Contains(fe))
                {
                    RemoveAdornerLayer();
                    ControlDropped(fe);
                }
                currentAdornedElement = fe;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shapes are made without a menu, so they get it here before it opens.
        /// </summary>
        private static void shape_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)sender).ContextMenu = GetContextMenu();
            txt_PreviewMouseRightButtonDown(sender, e);
        }

        /// <summary>
        /// A toolbox item dropped on an element is placed on the element's canvas at the drop point.
        /// </summary>
        private static void Cntr_Drop(object sender, DragEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            Canvas canvas = fe.Parent as Canvas;
            string objType = e.Data.GetData(typeof(string)) as string;
            if (canvas == null || objType == null)
                return;
            OnDragDrop(canvas, objType, e.GetPosition(canvas), fe.GetValue(ControlPlace).ToString());
            e.Handled = true;
        }

        private static void Cntr_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(typeof(string)) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// The shortcut keys hand the element over in selectedElement: one still on the card is
        /// pasted as a copy, one taken off it (cut or deleted) is put back.
        /// </summary>
        private static void pasteItem_Click(object sender, KeyEventArgs e)
        {
            if (selectedElement == null)
                return;
            CutCopyElement = selectedElement;
            CutCopyAction = selectedElement.Parent == null ? "Cut" : "Copy";
            new DragDropViewModel().onControlPaste();
        }

        /// <summary>
        /// A new element of the same type with the source's own values (size, text, colours,
        /// transform, attached values); its name, children and handlers are not copied.
        /// </summary>
        private static object CloneObject(object source)
        {
            DependencyObject clone = (DependencyObject)Activator.CreateInstance(source.GetType());
            LocalValueEnumerator values = ((DependencyObject)source).GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                if (values.Current.Property.ReadOnly || values.Current.Property == FrameworkElement.NameProperty || values.Current.Value is Expression)
                    continue;
                clone.SetValue(values.Current.Property, values.Current.Value);
            }
            return clone;
        }

        /// <summary>
        /// Makes the saved card the one data entry opens by default.
        /// </summary>
        public static void InsertDefaultCardTemplate(string cardId)
        {
            new DEntry().InsertDefaultCardTemplate(cardId);
        }
    }
}
