/*
 * Draws a gray outline and eight resize thumbs around a crop-selection element on a Canvas, four
 * at the corners and four on the edges, and resizes or moves that element as the thumbs are
 * dragged. RecalculateBorder finds the image's rectangle in imageCrop's coordinates, stores its
 * edges in minX, minY, maxX and maxY and in ImageCrop's static _ImgRight and _ImgBottom, and snaps
 * the selection inside it. It runs once in the constructor and again on every size change of
 * imageCrop. Each drag handler first calls EnforceSize, which turns an automatic size into a fixed
 * one and copies the static edges into MaxWidth and MaxHeight, then checks its result against
 * those bounds. Corner drags keep the current aspect ratio, and SquareSelection forces width and
 * height to one value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;



namespace MITANIA.FrontEnd.Controls
{
    class ImageCropAdorner : Adorner 
    {
        /// <summary>
        /// When true, the paths that check it reduce the selection to a square whose side is the
        /// smaller of width and height.
        /// </summary>
        public bool SquareSelection { get; set; }
        Pen drawingPen;
        Thumb topLeft, topRight, bottomLeft, bottomRight;
        Thumb midLeft, midRight, midTop, midBottom;
        Thumb rotateControl;
        /// <summary>
        /// Holds every thumb so that VisualChildrenCount and GetVisualChild can expose them; a
        /// thumb not added here is neither rendered nor hit-tested.
        /// </summary>
        VisualCollection visualChildren;

        /// <summary>
        /// Image edges in imageCrop's coordinates, written only by RecalculateBorder and read by
        /// the drag handlers as limits.
        /// </summary>
        public double maxX, maxY, minX, minY;
        

        /// <summary>
        /// Setting either size also writes it onto the adorned element, which is cast to
        /// FrameworkElement.
        /// </summary>
        public double ImgHeight
        {
            get { return imgHeight; }
            set { imgHeight = value; (AdornedElement as FrameworkElement).Height = imgHeight; }
        }
        public double ImgWidth
        {
            get { return imgWidth; }
            set { imgWidth = value; (AdornedElement as FrameworkElement).Width = imgWidth; }
        }

        System.Windows.Controls.Image image = null;
        ImageCrop imageCrop = null;
        public ImageCropAdorner(UIElement adornedElement, bool squareSelection,Image image,ImageCrop imageCrop)
            : base(adornedElement)
        {
            this.image = image;
            this.imageCrop = imageCrop;
            this.SquareSelection = squareSelection;



            // Must exist before the Build calls below, since each of them adds its thumb to this
            // collection.
            visualChildren = new VisualCollection(this);

            // Each builder takes the field by ref and returns early if it is already set, so each
            // thumb is created and added once.
            BuildAdornerCorner(ref topLeft, Cursors.SizeNWSE);
            BuildAdornerCorner(ref topRight, Cursors.SizeNESW);
            BuildAdornerCorner(ref bottomLeft, Cursors.SizeNESW);
            BuildAdornerCorner(ref bottomRight, Cursors.SizeNWSE);

            BuildAdornerCornerHorz(ref midTop, Cursors.SizeNS);
            BuildAdornerCornerHorz(ref midBottom, Cursors.SizeNS);
            BuildAdornerCornerVert(ref midLeft, Cursors.SizeWE);
            BuildAdornerCornerVert(ref midRight, Cursors.SizeWE);

            bottomLeft.DragDelta += new DragDeltaEventHandler(HandleBottomLeft);
            bottomRight.DragDelta += new DragDeltaEventHandler(HandleBottomRight);
            topLeft.DragDelta += new DragDeltaEventHandler(HandleTopLeft);
            topRight.DragDelta += new DragDeltaEventHandler(HandleTopRight);
            midTop.DragDelta += new DragDeltaEventHandler(HandleMiddleTop);
            midBottom.DragDelta += new DragDeltaEventHandler(HandleMiddleBottom);
            midLeft.DragDelta += new DragDeltaEventHandler(HandleMiddleLeft);
            midRight.DragDelta += new DragDeltaEventHandler(HandleMiddleRight);


            midRight.PreviewMouseDown += new MouseButtonEventHandler(midRight_PreviewMouseDown);
            midRight.PreviewMouseUp += new MouseButtonEventHandler(midRight_PreviewMouseUp);

            midLeft.PreviewMouseDown += new MouseButtonEventHandler(midLeft_PreviewMouseDown);
            midLeft.PreviewMouseUp += new MouseButtonEventHandler(midLeft_PreviewMouseUp);

            midBottom.PreviewMouseDown += new MouseButtonEventHandler(midBottom_PreviewMouseDown);
            midBottom.PreviewMouseUp += new MouseButtonEventHandler(midBottom_PreviewMouseUp);

            midTop.PreviewMouseDown += new MouseButtonEventHandler(midTop_PreviewMouseDown);
            midTop.PreviewMouseUp += new MouseButtonEventHandler(midTop_PreviewMouseUp);

            
          

            drawingPen = new Pen(Brushes.LightSlateGray, 2);
            drawingPen.LineJoin = PenLineJoin.Round;


            // Runs after the thumbs are built because it reads bottomLeft's size as the smallest
            // allowed width and height.
            RecalculateBorder();
            imageCrop.SizeChanged += new SizeChangedEventHandler(imageCrop_SizeChanged);



        }

        internal void RecalculateBorder()
        {
            // Any exception inside, such as TransformToVisual failing when image and imageCrop
            // share no common ancestor, is discarded by the empty catch, leaving the bounds from
            // the previous run and any changes already made.
            try
            {

            // The image's top-left corner in imageCrop's space; an image drawn at (10, 20) inside
            // it gives minX 10 and minY 20.
            Point p2 = image.TransformToVisual(imageCrop).Transform(new Point(0, 0));

            // Right and bottom image edges; a 300 by 200 image at (10, 20) gives maxX 310 and maxY
            // 220.
            maxX = image.ActualWidth + p2.X;
            maxY = image.ActualHeight + p2.Y;
            ImageCrop._ImgBottom = maxY;
            ImageCrop._ImgRight = maxX;
            minX = p2.X;
            minY = p2.Y;


            // Make sure that we snap this to the boundries we defined at the beginning.

            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            // left and top keep the values read before the snapping below, so the width and height
            // checks use the unsnapped position.
            double left = Canvas.GetLeft(adornedElement);
            double top = Canvas.GetTop(adornedElement);

            if (left < p2.X) Canvas.SetLeft(adornedElement, p2.X);
            if (top < p2.Y) Canvas.SetTop(adornedElement, p2.Y);

            double width = adornedElement.Width;
            double height = adornedElement.Height;

            // If the selection runs past the image's right edge its width is cut to reach that
            // edge: left 280 with image right 310 gives width 30, and a result below the 10-unit
            // corner thumb width is raised to 10 with left moved back so the right edge stays at
            // 310.
            if (left + adornedElement.Width > p2.X + image.ActualWidth)
            {
                width = p2.X + image.ActualWidth - left;
                if (width < bottomLeft.Width)
                {
                    Canvas.SetLeft(adornedElement, left + width - bottomLeft.Width);
                    width = bottomLeft.Width;
                }
                
                

            }
            // Same cut for height against the image bottom; unlike width, the height is written
            // back at once inside this branch.
            if (top + adornedElement.Height > p2.Y + image.ActualHeight)
            {
                height = p2.Y + image.ActualHeight - top;
                if (height < bottomLeft.Height)
                {
                    Canvas.SetTop(adornedElement, top + height - bottomLeft.Height);
                    height = bottomLeft.Height;
                }
                adornedElement.Height = height;
                
            }

            // In square mode both sides take the smaller value, so 120 by 80 becomes 80 by 80.
            if (SquareSelection && height != width) height = width = Math.Min(height, width);
            if (height != adornedElement.Height) adornedElement.Height = height;
            if (width != adornedElement.Width) adornedElement.Width = width;
            

        
            }
            catch
            {
            
            }
        
        
        }

        /// <summary>
        /// Keeps the bounds current whenever imageCrop is resized, since the image's place and size
        /// inside it can change.
        /// </summary>
        void imageCrop_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            RecalculateBorder();
        
        }

        /// <summary>
        /// The adorner's origin is the adorned element's top-left, so the rectangle traces the
        /// element's desired bounds.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect rect = new Rect(AdornedElement.DesiredSize);
            base.OnRender(drawingContext);

            drawingContext.DrawRectangle(null, drawingPen, rect);
        }

        /// <summary>
        /// Bottom-right drag: the top-left corner stays fixed and only the size changes.
        /// </summary>
        void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(adornedElement);
            double left = Canvas.GetLeft(adornedElement);
            double top = Canvas.GetTop(adornedElement);

            // ratio is always the long side over the short side, at least 1; a 200 by 100
            // selection gives 2 in either orientation.
            double ratio =
            adornedElement.Width > adornedElement.Height
                    ? adornedElement.Width / adornedElement.Height
                    : adornedElement.Height / adornedElement.Width;
            double height = args.VerticalChange + adornedElement.Height;
            double newheight = Math.Max(height, hitThumb.DesiredSize.Height);
            double width = adornedElement.Width + args.HorizontalChange;
         double newwidth =   Math.Max(width, hitThumb.DesiredSize.Width);
         // When width is at least height the new width drives, so 200 by 100 dragged right by 20
         // becomes 220 by 110; a taller 100 by 200 dragged down by 20 is driven by height and
         // becomes 110 by 220.
         double finalWidth = newwidth;
         double finalHeight = newwidth / ratio;
         if (adornedElement.Height > adornedElement.Width)
         {
          finalWidth = newheight / ratio;
          finalHeight = newheight;
         }
         // A step that would cross the image's right or bottom edge is dropped whole, keeping the
         // current size rather than clamping to the edge.
         if ((finalHeight + top > maxY) || (finalWidth + left > maxX))
         {
          finalWidth = adornedElement.Width;
          finalHeight = adornedElement.Height;
         }

         if (SquareSelection && finalHeight != finalWidth) finalHeight = finalWidth = Math.Min(finalHeight, finalWidth);
       
         adornedElement.Height  = finalHeight;
         adornedElement.Width = finalWidth;
        }

        /// <summary>
        /// Bottom edge drag: the top stays fixed and height follows the vertical change, never
        /// below the thumb's desired height.
        /// </summary>
        void HandleMiddleBottom(object sender, DragDeltaEventArgs args)
        {
            try
            {
                FrameworkElement adornedElement = AdornedElement as FrameworkElement;
                Thumb hitThumb = sender as Thumb;

                if (adornedElement == null || hitThumb == null) return;

                // Ensure that the Width and Height are properly initialized after the resize.
                EnforceSize(adornedElement);


                // Change the size by the amount the user drags the mouse, as long as it's larger 
                // than the width or height of an adorner, respectively.

                double height = args.VerticalChange + adornedElement.Height;
                double newheight = Math.Max(height, hitThumb.DesiredSize.Height);


                // MaxHeight holds the image bottom set by EnforceSize, so MaxHeight minus top is
                // the room left below; with bottom 220, top 180 and a requested 60, the height
                // becomes 40.
                if (adornedElement.MaxHeight <= newheight || Canvas.GetTop(adornedElement) + newheight >= adornedElement.MaxHeight)
                    newheight = adornedElement.MaxHeight - Canvas.GetTop(adornedElement);
                // Square mode moves the right edge with it, as far as the image allows.
                if (SquareSelection) newheight = Math.Min(newheight, maxX - Canvas.GetLeft(adornedElement));

                adornedElement.Height = newheight;
                if (SquareSelection) adornedElement.Width = newheight;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Top edge drag runs only EnforceSize, which fixes an automatic size and refreshes
        /// MaxWidth and MaxHeight; the selection's height and top are left as they were.
        /// </summary>
        void HandleMiddleTop(object sender, DragDeltaEventArgs args)
        {
            try
            {
                FrameworkElement adornedElement = AdornedElement as FrameworkElement;
                Thumb hitThumb = sender as Thumb;

                if (adornedElement == null || hitThumb == null) return;

                // Ensure that the Width and Height are properly initialized after the resize.
                EnforceSize(adornedElement);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Left edge drag: the right edge stays fixed, so left moves by however much the width
        /// grows.
        /// </summary>
        void HandleMiddleLeft(object sender, DragDeltaEventArgs args)
        {
            
            try
            {
                FrameworkElement adornedElement = AdornedElement as FrameworkElement;
                Thumb hitThumb = sender as Thumb;

                if (adornedElement == null || hitThumb == null) return;

                // Ensure that the Width and Height are properly initialized after the resize.
                EnforceSize(adornedElement);

                double width0 = adornedElement.Width;
                // HorizontalChange is negative when dragging left, so subtracting it widens; width
                // 100 dragged by -20 becomes 120 and left 50 becomes 30.
                double newwidth = Math.Max(adornedElement.Width - args.HorizontalChange, hitThumb.DesiredSize.Width);

                double left = Canvas.GetLeft(adornedElement);
                // Square mode moves the bottom edge with it, as far as the image allows.
                if (SquareSelection) newwidth = Math.Min(newwidth, maxY - Canvas.GetTop(adornedElement));

                // ImageCrop._ImgLeft is the static left limit; a step that would cross it is
                // skipped, leaving width and left unchanged.
                if (left - (newwidth - width0) >= ImageCrop._ImgLeft)
                {
                    
                    adornedElement.Width = newwidth;
                    if (SquareSelection) adornedElement.Height = newwidth;

                    Canvas.SetLeft(adornedElement, left - (newwidth - width0));
                }
                

            }
            catch (Exception) { }
        }

       
        private double imgHeight;

        private double imgWidth;
        /// <summary>
        /// Right edge drag: left stays fixed and width follows the horizontal change.
        /// </summary>
        void HandleMiddleRight(object sender, DragDeltaEventArgs args)
        {
            
            try
            {
                FrameworkElement adornedElement = AdornedElement as FrameworkElement;
                Thumb hitThumb = sender as Thumb;

                if (adornedElement == null || hitThumb == null) return;

                // Ensure that the Width and Height are properly initialized after the resize.
                EnforceSize(adornedElement);

                double newwidth = Math.Max(adornedElement.Width + args.HorizontalChange, hitThumb.DesiredSize.Width);
               

                


                // MaxWidth holds the image right edge set by EnforceSize; with right 310, left 250
                // and a requested 100, the width becomes 310 - 1 - 250 = 59, one unit short of the
                // edge.
                if (adornedElement.MaxWidth <= newwidth || Canvas.GetLeft(adornedElement) + newwidth >= adornedElement.MaxWidth)
                    newwidth = adornedElement.MaxWidth - 1 - Canvas.GetLeft(adornedElement);
                // Square mode moves the bottom edge with it, as far as the image allows.
                if (SquareSelection) newwidth = Math.Min(newwidth, maxY - Canvas.GetTop(adornedElement));

                adornedElement.Width = newwidth;
                if (SquareSelection) adornedElement.Height = newwidth;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Top-right drag: the bottom-left corner stays fixed, so top moves up by the height
        /// gained.
        /// </summary>
        void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(adornedElement);

            double left = Canvas.GetLeft(adornedElement);
            double ratio =
                    adornedElement.Width > adornedElement.Height
                            ? adornedElement.Width / adornedElement.Height
                            : adornedElement.Height / adornedElement.Width;

            double width = adornedElement.Width + args.HorizontalChange;
            
            // The width is clamped to the image's right edge before the thumb minimum and the
            // ratio are applied.
            if (adornedElement.Width + args.HorizontalChange + left > maxX) width = maxX - left;

            double newwidth = Math.Max(width, hitThumb.DesiredSize.Width);

            double height0 = adornedElement.Height;

            double height = (adornedElement.Height - args.VerticalChange);
            double newheight = Math.Max(height, hitThumb.DesiredSize.Height);




            double top = Canvas.GetTop(adornedElement);

            double finalWidth = newwidth;
            // The dominant side drives and the other follows the ratio; a 100 by 200 selection
            // dragged by VerticalChange -10 becomes 105 by 210, and top rises by 10.
            double finalHeight = newwidth / ratio;
            if (adornedElement.Height > adornedElement.Width)
            {
                finalWidth = newheight / ratio;
                finalHeight = newheight;
            }
            // If the new top would rise above the image or the right edge would pass it, the
            // current size is kept, and the top then shifts by zero.
            if (top - (finalHeight - height0) < minY || left + finalWidth > maxX)
            {
                finalHeight = adornedElement.Height;
                finalWidth = adornedElement.Width;
            }
            
            adornedElement.Height = finalHeight;
            adornedElement.Width = finalWidth;
            Canvas.SetTop(adornedElement, top - (finalHeight - height0));
        }

        /// <summary>
        /// Top-left drag: the bottom-right corner stays fixed, so left and top each shift by the
        /// growth of their side.
        /// </summary>
        void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(adornedElement);


            double ratio =
                    adornedElement.Width > adornedElement.Height
                            ? adornedElement.Width / adornedElement.Height
                            : adornedElement.Height / adornedElement.Width;


            double width0 = adornedElement.Width;

            double width = adornedElement.Width - args.HorizontalChange;
            double newwidth = Math.Max(width, hitThumb.DesiredSize.Width);

            double left = Canvas.GetLeft(adornedElement);



            double height0 = adornedElement.Height;

            double height = (adornedElement.Height - args.VerticalChange);
            double newheight = Math.Max(height, hitThumb.DesiredSize.Height);




            double top = Canvas.GetTop(adornedElement);

            double finalWidth = newwidth;
            double finalHeight = newwidth / ratio;
            if (adornedElement.Height > adornedElement.Width)
            {
                finalWidth = newheight / ratio;
                finalHeight = newheight;
            }
            // A step that would move left past minX or top above minY is dropped, keeping the old
            // size.
            if (left - (finalWidth - width0) < minX || top - (finalHeight - height0) < minY)
            {
                finalWidth = adornedElement.Width;
                finalHeight = adornedElement.Height;
            }
            // Square reduction comes after the bounds check, and left and top below shift by the
            // final growth, so the bottom-right corner still stays put.
            if (SquareSelection && finalHeight != finalWidth) finalHeight = finalWidth = Math.Min(finalHeight, finalWidth);

            adornedElement.Height = finalHeight;
            adornedElement.Width = finalWidth;
            Canvas.SetTop(adornedElement, top - (finalHeight - height0));
            Canvas.SetLeft(adornedElement, left - (finalWidth - width0));

        }

        /// <summary>
        /// Bottom-left drag: top and the right edge stay fixed, so only left shifts, by the width
        /// gained.
        /// </summary>
        void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(adornedElement);


            double top = Canvas.GetTop(adornedElement);

            
            double ratio =
                    adornedElement.Width > adornedElement.Height
                            ? adornedElement.Width / adornedElement.Height
                            : adornedElement.Height / adornedElement.Width;



            double height = args.VerticalChange + adornedElement.Height;
            double newheight = Math.Max(height, hitThumb.DesiredSize.Height);






            double width0 = adornedElement.Width;

            double width = adornedElement.Width - args.HorizontalChange;
            double newwidth = Math.Max(width, hitThumb.DesiredSize.Width);

            double left = Canvas.GetLeft(adornedElement);

            double finalWidth = newwidth;
            double finalHeight = newwidth / ratio;
            if (adornedElement.Height > adornedElement.Width)
            {
                finalWidth = newheight / ratio;
                finalHeight = newheight;
            }
            // Rejects a step past the image bottom or left edge; with top 150, maxY 220 and a new
            // height 80, 230 exceeds 220 and the size stays as it was.
            if (finalHeight + top > maxY || left - (finalWidth - width0) < minX)
            {
                finalHeight = adornedElement.Height;
                finalWidth = adornedElement.Width;
            }
            if (SquareSelection && finalHeight != finalWidth) finalHeight = finalWidth = Math.Min(finalHeight, finalWidth);
           
            adornedElement.Width = finalWidth;
            adornedElement.Height = finalHeight;
            Canvas.SetLeft(adornedElement, left - (finalWidth - width0));
        }

        /// <summary>
        /// Gives each thumb a box the size of the adorner's own DesiredSize, offset by half of it
        /// so corner boxes center on the element's corners.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;

            double adornerWidth = this.DesiredSize.Width;
            double adornerHeight = this.DesiredSize.Height;

            

            topLeft.Arrange(new Rect(-adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
            topRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
            bottomLeft.Arrange(new Rect(-adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));
            bottomRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));

            midLeft.Arrange(new Rect(-adornerWidth / 2, 0, adornerWidth, adornerHeight));
            // Unlike the other edge thumbs, this box's top sits at desiredHeight minus the box
            // height rather than at 0 or centered on an edge.
            midRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, desiredHeight - adornerHeight, adornerWidth, adornerHeight));
            midTop.Arrange(new Rect(0, -adornerHeight / 2, adornerWidth, adornerHeight));
            midBottom.Arrange(new Rect(0, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));

            return finalSize;
        }

        // Build a Border Cornr and Add it to Visual Child
        void BuildAdornerCorner(ref Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
        {
            if (cornerThumb != null) return;

            cornerThumb = new Thumb();
            cornerThumb.Cursor = customizedCursor;
            // Corner thumbs are 10 by 10, and RecalculateBorder uses bottomLeft's width and height
            // as the smallest selection size.
            cornerThumb.Height = cornerThumb.Width = 10;
            cornerThumb.Opacity = 0.8;
            visualChildren.Add(cornerThumb);
        }

        void BuildAdornerCornerVert(ref Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
        {
            try
            {
                if (cornerThumb != null) return;

                cornerThumb = new Thumb();
                cornerThumb.Cursor = customizedCursor;
                // Only Width is set, so the left and right edge thumbs are 2 wide and take their
                // height from layout; the top and bottom ones set only Height the same way.
                cornerThumb.Width = 2;
                cornerThumb.Opacity = 0.4;
                visualChildren.Add(cornerThumb);
            }
            catch (Exception) { }
        }

        void BuildAdornerCornerHorz(ref Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
        {
            try
            {
                if (cornerThumb != null) return;

                cornerThumb = new Thumb();
                cornerThumb.Cursor = customizedCursor;
                cornerThumb.Height = 2;
                visualChildren.Add(cornerThumb);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Runs first in each handler, before Width or Height is read.
        /// </summary>
        void EnforceSize(FrameworkElement adornedElement)
        {
            // Equals is used because NaN == NaN is false while double.NaN.Equals(double.NaN) is
            // true; an automatic size is NaN and is replaced by the measured desired size.
            if (adornedElement.Width.Equals(Double.NaN))
                adornedElement.Width = adornedElement.DesiredSize.Width;
            if (adornedElement.Height.Equals(Double.NaN))
                adornedElement.Height = adornedElement.DesiredSize.Height;

            // Updated only when the parent is a FrameworkElement; the values are the image's
            // bottom and right edge positions from RecalculateBorder, not lengths.
            if (adornedElement.Parent is FrameworkElement)
            {
                adornedElement.MaxHeight = ImageCrop._ImgBottom;
                adornedElement.MaxWidth = ImageCrop._ImgRight;
            }
        }

        void midTop_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        void midTop_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        void midBottom_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        void midBottom_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
          
        }

        void midLeft_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        void midLeft_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        void midRight_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        void midRight_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Together with GetVisualChild this exposes visualChildren, so the thumbs take part in
        /// layout, rendering and hit-testing.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }
    }
}
