/*
 * A read-only RichTextBox whose only content is one horizontal Line, shown with a size-all cursor.
 * It turns semi-transparent white while the left button is held. Every layout pass stretches the
 * line to the control's width and sets its thickness from the control's height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MITANIA.FrontEnd.Controls
{
    public class LineControl : RichTextBox
    {
        private Line line = new Line();

        public LineControl()
        {
            PreviewMouseLeftButtonDown += LineControl_PreviewMouseLeftButtonDown;
            PreviewMouseLeftButtonUp += LineControl_PreviewMouseLeftButtonUp;
            LayoutUpdated += LineControl_LayoutUpdated;

            line.X1 = 0;
            // ActualWidth is 0 in the constructor; the first layout pass sets the real width.
            line.X2 = ActualWidth;
            line.Y1 = 5;
            line.Y2 = 5;

            FlowDocument doc = new FlowDocument();
            doc.Blocks.Add(new Paragraph { Inlines = { line } });
            DataContext = line;
            Document = doc;
            IsReadOnly = true;
            RenderTransformOrigin = new Point(0.5, 0.5);
            Cursor = Cursors.SizeAll;
            // The negative side padding lets the line reach past the document's inner margin.
            Padding = new Thickness(-5, 0, -5, 0);
            BorderThickness = new Thickness(0);
            Background = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Preview events fire even though RichTextBox handles the mouse itself, so the press
        /// highlight is reliably undone.
        /// </summary>
        private void LineControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Background = new SolidColorBrush(Colors.Transparent);
            Opacity = 1;
        }

        private void LineControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Background = new SolidColorBrush(Colors.White);
            Opacity = 0.4;
        }

        private void LineControl_LayoutUpdated(object sender, EventArgs e)
        {
            line.X2 = ActualWidth;
            line.X1 = 0;
            // A height of 31 gives thickness 20, and Y 20/2+5 = 15 centres the stroke below a
            // 5-unit offset.
            line.StrokeThickness = ActualHeight - 11;
            line.Y1 = line.StrokeThickness / 2 + 5;
            line.Y2 = line.StrokeThickness / 2 + 5;
        }

        private SolidColorBrush _lineStroke;
        public SolidColorBrush LineStroke
        {
            get { return _lineStroke; }
            set { _lineStroke = value; line.Stroke = _lineStroke; }
        }

        private double _strokeThickness;
        /// <summary>
        /// Only sets the line until the next layout pass, which replaces its thickness with
        /// ActualHeight - 11.
        /// </summary>
        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set { _strokeThickness = value; line.StrokeThickness = _strokeThickness; }
        }
    }
}
