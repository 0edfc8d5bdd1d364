/*
 * Lets the user drag a crop rectangle over a displayed image and turns its on-screen placement
 * into a pixel region of the source bitmap. Setting Source shows the image and starts a 50 ms
 * DispatcherTimer. The timer waits until the adorner exists and the image has been laid out. It
 * then sizes and places the rectangle from the static values kept in CropImage and clamps it
 * inside the image. Dragging the rectangle and resizing it through the adorner write its position
 * and size back into CropImage and raise PropertyChanged. CropRectangle scales the rectangle from
 * displayed size to pixel size, and CroppedImage and GetCroppedImage cut and encode the bitmap
 * with it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SizeF = System.Drawing.SizeF;
using MITANIA.Card.FrontEnd;

namespace MITANIA.FrontEnd.Controls
{
    /// <summary>
    /// Interaction logic for ImageCrop.xaml
    /// </summary>
    public partial class ImageCrop : UserControl, INotifyPropertyChanged
    {
        public static double _ImgBottom = 0;
        public static double _ImgRight = 0;
        /// <summary>
        /// Static, so it is shared by every instance; each finished timer run sets it to the
        /// image's left edge in this control's coordinates.
        /// </summary>
        public static double _ImgLeft = 0;
        /// <summary>
        /// CropFill and CropOpacity have no change callbacks; the constructor gives them red and
        /// 0.2.
        /// </summary>
        public static readonly DependencyProperty CropFillProperty =
                DependencyProperty.Register("CropFill", typeof(Brush), typeof(ImageCrop));

        public static readonly DependencyProperty CropOpacityProperty =
            DependencyProperty.Register("CropOpacity", typeof(double), typeof(ImageCrop));

        /// <summary>
        /// A new Source goes through OnSourceChanged, which restarts the wait for the image to be
        /// laid out.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
               DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageCrop), new FrameworkPropertyMetadata(null, OnSourceChanged));


        /// <summary>
        /// Both stay null until UserControl_Loaded, which is why the property setters and
        /// timer_Tick check adorner for null.
        /// </summary>
        private AdornerLayer myAdornerLayer;
        private ImageCropAdorner adorner;

        /// <summary>
        /// Drag state; _startPoint is in rectangle coordinates, so each move is measured from the
        /// point where the rectangle was grabbed.
        /// </summary>
        private bool _isDown;
        private Point _startPoint;
        /// <summary>
        /// Filled from Source in WaitImageRender; while it is null, CropRectangle is empty and
        /// CroppedImage is null.
        /// </summary>
        private BitmapImage bi;
        private bool squareSelection = false;
        /// <summary>
        /// Before Loaded the value only lives in the field and is handed to the adorner's
        /// constructor; afterwards it is also pushed to the adorner.
        /// </summary>
        public bool SquareSelection
        {
            get
            {
                return squareSelection;
            }
            set
            {
                squareSelection = value;
                if (adorner == null)
                    return;
                adorner.SquareSelection = value;
            }
        }

        private double imgHeight;
        /// <summary>
        /// Seeds CropImage.ImgHeight only while it is still 0, so a height stored by an earlier
        /// crop is kept.
        /// </summary>
        public double ImgHeight
        {
            get
            {
                return imgHeight;
            }
            set
            {
                imgHeight = value;
                if (adorner != null)
                    adorner.ImgHeight = value;
                if (MITANIA.Card.FrontEnd.CropImage.ImgHeight == 0)
                    MITANIA.Card.FrontEnd.CropImage.ImgHeight = value;
            }
        }

        private double imgWidth;
        /// <summary>
        /// Same rule as ImgHeight: CropImage.ImgWidth is written only while it is 0.
        /// </summary>
        public double ImgWidth
        {
            get
            {
                return imgWidth;
            }
            set
            {
                imgWidth = value;
                if (adorner != null)
                    adorner.ImgWidth = value;
                if (MITANIA.Card.FrontEnd.CropImage.ImgWidth == 0)
                    MITANIA.Card.FrontEnd.CropImage.ImgWidth = value;
            }
        }

        public Brush CropFill
        {
            get { return (Brush)GetValue(CropFillProperty); }
            set { SetValue(CropFillProperty, value); }
        }

        public double CropOpacity
        {
            get { return (double)GetValue(CropOpacityProperty); }
            set { SetValue(CropOpacityProperty, value); }
        }

        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }

        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageCrop).OnSourceChanged(e);
        }

        protected virtual void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            image.Source = e.NewValue as ImageSource;
            WaitImageRender();
        }

        private DispatcherTimer timer = null;

        /// <summary>
        /// The timer starts only if the image element is already loaded; otherwise
        /// UserControl_Loaded calls this again. A non-BitmapImage Source makes the cast throw, and
        /// the message box shows the error.
        /// </summary>
        private void WaitImageRender()
        {
            try
            {
                bi = (BitmapImage)Source;
                if (image.IsLoaded) //action to do if image is already loaded
                {
                    // The null check keeps at most one polling timer running.
                    if (timer == null)
                    {
                        timer = new DispatcherTimer();
                        timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                        timer.Tick += new EventHandler(timer_Tick);
                        timer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Keeps polling until layout has given the image a width, since the transforms and
            // sizes below are zero before that.
            if (adorner == null || image.ActualWidth == 0 )
                return;

            timer.Stop();
            // Clearing the field lets the next Source change start a new timer.
            timer = null;

            adorner.RecalculateBorder();
            // Sizes the rectangle from the stored crop first; the lines below then clamp it inside
            // the image.
            SetCropFullSize();

            // When image.Height is not set it is NaN, the comparison is false, and nothing
            // changes.
            if (image.Height < MITANIA.Card.FrontEnd.CropImage.ImgHeight)
                MITANIA.Card.FrontEnd.CropImage.ImgHeight = image.Height;

            Point point = image.TransformToVisual(this).Transform(new Point(0, 0));
            Size size = new Size(image.ActualWidth, image.ActualHeight);
            double _x = CropImage.ImgLeft;
            double _y = CropImage.ImgTop;

            if (_x < point.X) _x = point.X;
            if (_y < point.Y) _y = point.Y;

            // If the rectangle would pass the image's right edge, it is pushed left to touch it,
            // e.g. image at X 10 and 200 wide, rectangle 80 wide, _x 150: 210-150-80 = -20, so
            // Left becomes 10+200-80 = 130.
            if ((point.X + size.Width) - _x - rectangle.Width > 0)
                rectangle.SetValue(Canvas.LeftProperty, _x);
            else
                rectangle.SetValue(Canvas.LeftProperty, point.X + size.Width - rectangle.Width);

            // The else branch sets Top to image bottom minus rectangle height, then shrinks the
            // rectangle if it is taller than the image.
            if ((point.Y + size.Height) - (_y + rectangle.Height) > 0)
            {
                rectangle.SetValue(Canvas.TopProperty, _y);
            }
            else {
                rectangle.SetValue(Canvas.TopProperty, _y + (point.Y + size.Height) - (_y + rectangle.Height));

                if (rectangle.Height > size.Height)
                    rectangle.Height = size.Height;
            }


            RaiseCropRegionChanged();
            RaiseCropRegionChanged();
            _ImgLeft = image.TransformToVisual(this).Transform(new Point(0, 0)).X;
        }

        public ImageCrop()
        {
            InitializeComponent();
            // Lets the XAML bindings resolve against the control's own properties.
            DataContext = this;
            CropOpacity = 0.2;
            CropFill = Brushes.Red;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // The adorner is attached to the rectangle's layer and gets squareSelection, so a
                // value set before Loaded applies. Exceptions are swallowed, which leaves adorner
                // null, and timer_Tick keeps returning early.
                myAdornerLayer = AdornerLayer.GetAdornerLayer(rectangle);
                adorner = new ImageCropAdorner(rectangle, squareSelection, image, this);
                adorner.SizeChanged += adorner_SizeChanged;
                myAdornerLayer.Add(adorner);

                WaitImageRender();
            }
            catch { }
        }

        /// <summary>
        /// Writes the backing fields directly, so the setters' adorner and CropImage updates are
        /// skipped. A stored size larger than the displayed image is shrunk to fit, keeping the
        /// ratio of the longer to the shorter side, e.g. 400x200 on a 300x300 image: ratio 2,
        /// giving 300x150; 200x400 gives 150x300.
        /// </summary>
        private void SetCropFullSize()
        {
            rectangle.Visibility = Visibility.Visible;
            adorner.Visibility = Visibility.Visible;

            Point point = image.TransformToVisual(this).Transform(new Point(CropImage.ImgLeft, CropImage.ImgTop));
            Size size = new Size(image.ActualWidth, image.ActualHeight);
            rectangle.SetValue(Canvas.LeftProperty, point.X);
            rectangle.SetValue(Canvas.TopProperty, point.Y);

            imgWidth = CropImage.ImgWidth;
            imgHeight = CropImage.ImgHeight;

            double _Width = ImgWidth;
            double _Height = ImgHeight;
            if (ImgWidth > size.Width || ImgHeight > size.Height)
            {
                double aspectRatio = (ImgWidth > ImgHeight ? ImgWidth : ImgHeight) / (ImgWidth < ImgHeight ? ImgWidth : ImgHeight);
                _Width = size.Width;
                _Height = (size.Width / aspectRatio);

                if (ImgHeight > ImgWidth)
                {
                    _Width = size.Height / aspectRatio;
                    _Height = size.Height;
                }
            }

            rectangle.SetValue(Canvas.WidthProperty, _Width);
            rectangle.SetValue(Canvas.HeightProperty, _Height);
        }

        /// <summary>
        /// Raises the change notification and stores the adorner's new size as the crop size.
        /// </summary>
        void adorner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RaiseCropRegionChanged();
            MITANIA.Card.FrontEnd.CropImage.ImgHeight = e.NewSize.Height;
            MITANIA.Card.FrontEnd.CropImage.ImgWidth = e.NewSize.Width;
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDown = true;
            // Capturing the mouse keeps moves and the release coming to the rectangle even when
            // the pointer leaves it.
            _startPoint = e.GetPosition(rectangle);

            Mouse.Capture(rectangle);
            e.Handled = true;
        }

        private void rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDown = false;
            Mouse.Capture(null);
        }

        /// <summary>
        /// Each move shifts the rectangle by the pointer's offset from the grab point; once the
        /// rectangle catches up, that offset returns to zero. The position is clamped to the
        /// image's left, top, right and bottom edges.
        /// </summary>
        private void rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDown) return;

            Point point2 = Mouse.GetPosition(rectangle);
            Point point = image.TransformToVisual(this).Transform(new Point(0, 0));
            Size size = new Size(image.ActualWidth, image.ActualHeight);

            double x = Canvas.GetLeft(rectangle);
            double y = Canvas.GetTop(rectangle);
            double _x = x + (point2.X - _startPoint.X);
            double _y = y + (point2.Y - _startPoint.Y);

            if (_x < point.X) _x = point.X;
            if (_y < point.Y) _y = point.Y;

            if ((point.X + size.Width) - _x - rectangle.Width > 0)
                rectangle.SetValue(Canvas.LeftProperty, _x);
            else
                rectangle.SetValue(Canvas.LeftProperty, point.X + size.Width - rectangle.Width);

            if ((point.Y + size.Height) - _y - rectangle.Height > 0)

                rectangle.SetValue(Canvas.TopProperty, _y);
            else
                rectangle.SetValue(Canvas.TopProperty, point.Y + size.Height - rectangle.Height);


            // Stores the crop in CropImage so that SetCropFullSize can restore it for the next
            // image.
            MITANIA.Card.FrontEnd.CropImage.ImgLeft = _x;
            MITANIA.Card.FrontEnd.CropImage.ImgTop = _y;
            MITANIA.Card.FrontEnd.CropImage.ImgWidth = rectangle.Width;
            MITANIA.Card.FrontEnd.CropImage.ImgHeight = rectangle.Height;


            RaiseCropRegionChanged();
        }

        /// <summary>
        /// Returns null when there is no valid region. The frame is added to the given encoder, and
        /// a WPF encoder can only be saved once, so pass a new one each call, as
        /// GetCroppedImageInPng does.
        /// </summary>
        public byte[] GetCroppedImage(BitmapEncoder encoder)
        {
            CroppedBitmap cropped = CroppedImage;
            if (cropped == null)
                return null;
            MemoryStream stream = new MemoryStream();
            encoder.Frames.Add(BitmapFrame.Create(cropped));
            encoder.Save(stream);
            Byte[] bArray;
            bArray = stream.ToArray();
            stream.Close();
            return bArray;
        }

        public byte[] GetCroppedImageInPng()
        {
            return GetCroppedImage(new PngBitmapEncoder());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both properties come from the rectangle's placement, so both are announced together.
        /// </summary>
        private void RaiseCropRegionChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("CroppedImage"));
                PropertyChanged(this, new PropertyChangedEventArgs("CropRectangle"));
            }
        }

        /// <summary>
        /// Maps the rectangle from control coordinates to bitmap pixels. Before layout the image
        /// origin falls back to (100,100) and a zero size to 100. Example: a 1000x500 bitmap shown
        /// at 400x200 gives ratio 2.5; Left 60 with origin 10 gives X (60-10)*2.5 = 125, and width
        /// 80 gives 200. The int casts truncate.
        /// </summary>
        public Int32Rect CropRectangle
        {
            get
            {
                if (bi == null)
                    return new Int32Rect();

                SizeF pixelSize = new SizeF(bi.PixelWidth, bi.PixelHeight);

                Point imageOrigin = new Point(100, 100);
                try
                {
                    if (ActualHeight > 0)
                        imageOrigin = image.TransformToVisual(this).Transform(new Point(0, 0));
                }
                catch
                {
                    
                }
                Size imageSize = new Size(image.ActualWidth == 0 ? 100 : image.ActualWidth, image.ActualHeight == 0 ? 100 : image.ActualHeight);

                Point framePosition = new Point(Canvas.GetLeft(rectangle), Canvas.GetTop(rectangle));

                double _widthRatio = pixelSize.Width / imageSize.Width;
                double _heightRatio = pixelSize.Height / imageSize.Height;

                Int32Rect rect = new Int32Rect(
                   (int)((framePosition.X - imageOrigin.X) * _widthRatio),
                   (int)((framePosition.Y - imageOrigin.Y) * _heightRatio),
                    (int)(rectangle.Width * _widthRatio),
                    (int)(rectangle.Height * _heightRatio));


                return rect;
            }
        }

        /// <summary>
        /// Returns null unless the region has positive size, starts at or after 0 and fits inside
        /// the bitmap's pixels; otherwise each read builds a new CroppedBitmap.
        /// </summary>
        public CroppedBitmap CroppedImage
        {
            get
            {
                if (bi == null)
                    return null;

                Int32Rect rect = CropRectangle;

                SizeF pixelSize = new SizeF(bi.PixelWidth, bi.PixelHeight);

                if (((rect.Width > 0) && (CropRectangle.Height > 0) & (CropRectangle.X >= 0) && (CropRectangle.Y >= 0)) && (pixelSize.Width >= (rect.X + rect.Width)) && (pixelSize.Height >= (rect.Y + rect.Height)))
                {
                    try
                    {
                        BitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(new CroppedBitmap(bi, rect)));

                        using (FileStream fs = new FileStream("C:\\TEST\\cccc.jpg", FileMode.Create))
                        {
                            encoder.Save(fs);
                        }

                    }
                    catch (Exception ex)
                    {

                    } return new CroppedBitmap(bi, rect);
                }
                else
                {
                    return null;
                }
            }
        }

    }
}
