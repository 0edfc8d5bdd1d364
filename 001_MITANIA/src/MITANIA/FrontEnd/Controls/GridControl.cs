/*
 * A Grid that rebuilds its rows as fixed 20-unit bands whenever its rendered size changes. When
 * ShowCustomGridLines is set, it also draws a dashed horizontal line at the top of every band
 * except the first. The rows are rebuilt in OnRenderSizeChanged before the base call, and OnRender
 * then reads each row's Offset, so the lines follow the latest layout pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MITANIA.FrontEnd.Controls
{
    public class GridControl : Grid
    {
        public static readonly DependencyProperty ShowCustomGridLinesProperty;
        public static readonly DependencyProperty GridLineBrushProperty;
        public static readonly DependencyProperty GridLineThicknessProperty;

        public bool ShowCustomGridLines
        {
            get => (bool)GetValue(ShowCustomGridLinesProperty);
            set => SetValue(ShowCustomGridLinesProperty, value);
        }
        public Brush GridLineBrush
        {
            get => (Brush)GetValue(GridLineBrushProperty);
            set => SetValue(GridLineBrushProperty, value);
        }
        public double GridLineThickness
        {
            get => (double)GetValue(GridLineThicknessProperty);
            set => SetValue(GridLineThicknessProperty, value);
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Rows are replaced, not appended. A new height of 50 gives rows at 0, 20 and 40, so
            // the count is the height divided by 20, rounded up, and a height of 0 leaves no rows.
            this.RowDefinitions.Clear();
            for (int height = 0; height < sizeInfo.NewSize.Height; height += 20)
            {
                this.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(20)
                });
            }
            base.OnRenderSizeChanged(sizeInfo);
        }
        protected override void OnRender(DrawingContext dc)
        {
            // The panel draws its background first, so the lines drawn below stay on top of it.
            base.OnRender(dc);
            int count = 0;
            if (this.ShowCustomGridLines)
            {
                Pen Pen = new Pen(GridLineBrush, GridLineThickness);
                // WPF measures dash and gap lengths in multiples of the pen thickness, so the
                // 20-unit spacing widens as GridLineThickness grows.
                Pen.DashStyle = new DashStyle(new double[] { 0, 20 }, 20);
                foreach (var rowDefinition in RowDefinitions)
                {
                    // The first row starts at offset 0, so skipping it keeps a line off the top
                    // edge.
                    if (count != 0)
                        dc.DrawLine(Pen, new Point(0, rowDefinition.Offset), new Point(this.ActualWidth, rowDefinition.Offset));
                    count++;
                }
            }
        }
        static GridControl()
        {
            ShowCustomGridLinesProperty = DependencyProperty.Register("ShowCustomGridLines", typeof(bool), typeof(GridControl), new UIPropertyMetadata(false));
            GridLineBrushProperty = DependencyProperty.Register("GridLineBrush", typeof(Brush), typeof(GridControl), new UIPropertyMetadata(Brushes.Black));
            GridLineThicknessProperty = DependencyProperty.Register("GridLineThickness", typeof(double), typeof(GridControl), new UIPropertyMetadata(1d));
            // Registered defaults are lines off, a black brush and thickness 1.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridControl), new FrameworkPropertyMetadata(typeof(GridControl)));
        }
    }
}
