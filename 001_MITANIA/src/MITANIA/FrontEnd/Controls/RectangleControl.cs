/*
 * Shows a rectangle as the only inline of a one-paragraph FlowDocument inside a read-only
 * RichTextBox with a SizeAll cursor. Stroke, thickness, corner radius and fill properties each
 * store their value and push it onto the hosted Rectangle. SizeChanged copies the control's Width
 * and Height onto it. A left press shows a white background at 0.4 opacity, and release returns to
 * transparent at full opacity.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MITANIA.FrontEnd.Controls
{
    public class RectangleControl : RichTextBox
    {
        /// <summary>
        /// The single Rectangle this control shows; every property and size update is applied to
        /// this one instance.
        /// </summary>
        Rectangle rect = new Rectangle();
        public RectangleControl()
        {
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(RectangleControl_PreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(RectangleControl_PreviewMouseLeftButtonUp);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(RectangleControl_SizeChanged);
            // ActualWidth and ActualHeight are 0 before the first layout pass, so the rectangle
            // has no size until SizeChanged runs.
            rect.Width = this.ActualWidth;
            rect.Height = this.ActualHeight;

            FlowDocument dc = new FlowDocument();
            dc.PreviewDragEnter += drgenter;
            // The collection initializer calls Inlines.Add(rect), making the rectangle the
            // paragraph's only inline.
            dc.Blocks.Add(
    new Paragraph
    {
        Inlines = { rect }
    });
            this.DataContext = rect;

            this.Document = dc;

            this.IsReadOnly = true;
            // Centers any RenderTransform, such as a rotation or scale, on the middle of the
            // control.
            this.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            this.Cursor = Cursors.SizeAll;
            this.Padding = new System.Windows.Thickness(-5, 0, -5, 0);
            this.BorderThickness = new System.Windows.Thickness(0);
            this.Background = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Marks drag-enter events on the document handled, so the rest of the route treats them as
        /// already processed.
        /// </summary>
        void drgenter(object sender, System.Windows.DragEventArgs e)
        {
            e.Handled = true;
        }

        void RectangleControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Uses Width and Height as set on the control, not the measured ActualWidth and
            // ActualHeight.
            rect.Width = this.Width;
            rect.Height = this.Height;
        }

        void RectangleControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.Opacity = 1;
        }

        void RectangleControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Background = new SolidColorBrush(Colors.White);
            this.Opacity = 0.4;
        }

        private SolidColorBrush _rectangleStroke;
        public SolidColorBrush RectangleStroke
        {
            get { return _rectangleStroke; }
            set
            {
                _rectangleStroke = value;
                rect.Stroke = _rectangleStroke;
            }
        }

        /// <summary>
        /// Not set by the constructor, so until assigned the getter returns 0 while the rectangle
        /// keeps its own default StrokeThickness.
        /// </summary>
        private double _strokeThickness;
        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set
            {
                _strokeThickness = value;
                rect.StrokeThickness = _strokeThickness;
            }
        }

        /// <summary>
        /// RadiusX and RadiusY round the rectangle's corners; with both at 0 the corners stay
        /// square.
        /// </summary>
        private double _radiusX;
        public double RadiusX
        {
            get { return _radiusX; }
            set
            {
                _radiusX = value;
                rect.RadiusX = _radiusX;
            }
        }

        private double _radiusY;
        public double RadiusY
        {
            get { return _radiusY; }
            set
            {
                _radiusY = value;
                rect.RadiusY = _radiusY;
            }
        }

        private SolidColorBrush _rectBackground;
        public SolidColorBrush RectBackground
        {
            get { return _rectBackground; }
            set
            {
                _rectBackground = value;
                rect.Fill = _rectBackground;
            }
        }
    }
}
