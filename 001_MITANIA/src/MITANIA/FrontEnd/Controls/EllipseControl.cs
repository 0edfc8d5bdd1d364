/*
 * Shows an ellipse as the only inline of a one-paragraph FlowDocument inside a read-only,
 * non-focusable RichTextBox. The public brush and thickness properties each store their value and
 * write it straight onto the hosted Ellipse. SizeChanged keeps the ellipse matched to the
 * control's Width and Height. A left press shows a white background at 0.4 opacity, and release
 * returns to transparent at full opacity.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MITANIA.FrontEnd.Controls
{
    public class EllipseControl : RichTextBox
    {
        /// <summary>
        /// The single Ellipse this control shows; every shape property and size update is applied
        /// to this one instance.
        /// </summary>
        Ellipse ellipse = new Ellipse();
        public EllipseControl()
        {
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(EllipseControl_PreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(EllipseControl_PreviewMouseLeftButtonUp);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(EllipseControl_SizeChanged);
            // Before the first layout pass ActualWidth and ActualHeight are 0, so the ellipse
            // starts at zero size until SizeChanged sets it.
            ellipse.Width = this.ActualWidth;
            ellipse.Height = this.ActualHeight;

            FlowDocument dc = new FlowDocument();

            Paragraph p = new Paragraph();
            dc.PreviewDragEnter += drgenter;
            p.Inlines.Add(ellipse);
            dc.Blocks.Add(p);
            // Bindings inside this control resolve against the ellipse rather than an inherited
            // data context.
            this.DataContext = ellipse;

            this.Document = dc;

            this.Document.Focusable = false;
            // Assigned directly rather than through EllipseStroke, so that property's getter still
            // returns null until a caller sets it.
            ellipse.Stroke = System.Windows.Media.Brushes.Transparent;



            this.IsReadOnly = true;
            this.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            this.Cursor = Cursors.SizeAll;
            this.Padding = new System.Windows.Thickness(-5, 0, -5, 0);
            this.BorderThickness = new System.Windows.Thickness(0);
            this.BorderBrush = Brushes.Red;
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.Focusable = false;

            // Goes through the property setter, so both the backing field and the ellipse's
            // StrokeThickness become 0.
            StrokeThickness = 0;
            
            
        }

        /// <summary>
        /// Marks drag-enter events on the document handled, so the rest of the event route treats
        /// them as already processed.
        /// </summary>
        void drgenter(object sender, System.Windows.DragEventArgs e)
        {
            e.Handled = true;
        }

        void gotfcs(object sender, System.Windows.RoutedEventArgs e)
        {
        }

      

        void EllipseControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Copies Width and Height as set on the control, not the measured ActualWidth and
            // ActualHeight.
            ellipse.Width = this.Width;
            ellipse.Height = this.Height;
        }

        void EllipseControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            this.Background = new SolidColorBrush(Colors.Transparent);
            this.Opacity = 1;


        }

        private void Cntr_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = System.Windows.DragDropEffects.None;
        }

        void EllipseControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Background = new SolidColorBrush(Colors.White);
            this.Opacity = 0.4;
        }

        private SolidColorBrush _ellipseStroke;

        public SolidColorBrush EllipseStroke
        {
            get { return _ellipseStroke; }
            set
            {
                _ellipseStroke = value;
                ellipse.Stroke = _ellipseStroke;
            }
        }

        private double _strokeThickness;
        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set
            {
                _strokeThickness = value;
                ellipse.StrokeThickness = _strokeThickness;
            }
        }

        private SolidColorBrush _elipseBackground;
        public SolidColorBrush ElipseBackground
        {
            get { return _elipseBackground; }
            set
            {
                _elipseBackground = value;
                ellipse.Fill = _elipseBackground;
            }
        }

        
    }
}
