/*
 * Draws an image control held in a WPF Border onto a GDI+ Graphics when a card is printed: first
 * an optional border frame, then the picture rotated about its centre and fitted by the Image's
 * Stretch mode. The JPG and PNG entry points follow the same path. They read the Border's
 * thickness and rotation, take pixels from the caller's stream ms, and look the image up by record
 * and card to decide whether to use the signature placeholder. Then they hand off to DrawUniform
 * or DrawUniformToFill. The static isSigPng carries that placeholder decision from the lookup to
 * the drawing step.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;
using Border = System.Windows.Controls.Border;
using FrameworkElement = System.Windows.FrameworkElement;
using ImageLayout = System.Windows.Forms.ImageLayout;
using ImageSource = System.Windows.Media.ImageSource;
using RotateTransform = System.Windows.Media.RotateTransform;
using Stretch = System.Windows.Media.Stretch;
using WpfImage = System.Windows.Controls.Image;

namespace MITANIA.FrontEnd.ViewModel
{
    public class CropImageSave
    {
        /// <summary>
        /// Reset to false at the start of each print call and set when a SIGNATURE image has no
        /// stored rows. Being static, it is shared by every call.
        /// </summary>
        private static bool isSigPng;

        /// <summary>
        /// rt, drawRect and matrix are overwritten before they are read, and because they are
        /// passed by value the caller never sees the new values. For a BitmapImage source the
        /// picture is decoded from ms.
        /// </summary>
        public static void PrintJpgImageCropped(Border br, RotateTransform rt, Rectangle drawRect1, FrameworkElement fe, Graphics g, int CardId, string RecordId, float ctrX, float ctrY, float ctrWidth, float ctrHeight, RectangleF drawRect, Matrix matrix, Color backcolor, MemoryStream ms)
        {
            isSigPng = false;
            // Only the Left thickness is read, and it stands for all four sides. The inset pen
            // keeps the stroke inside the control rectangle, so a thickness of 2 paints the outer
            // 2 units of the box.
            if (!br.BorderThickness.Left.ToString().Equals("0"))
            {
                Color borderColor = ColorTranslator.FromHtml(br.BorderBrush.ToString());
                double borderWidth = Convert.ToInt64(br.BorderThickness.Left.ToString());
                g.DrawRectangle(new Pen(borderColor, (float)borderWidth) { Alignment = PenAlignment.Inset }, ctrX, ctrY, ctrWidth, ctrHeight);
            }
            // An exception in this block, such as a non-numeric RecordIDSt or an unexpected child
            // type, ends the call silently with at most the border drawn.
            try
            {
                rt = (RotateTransform)br.RenderTransform;
                WpfImage image = (WpfImage)br.Child;
                if (image.Source.GetType() == typeof(BitmapImage))
                {
                    ctrWidth = (float)image.Width;
                    ctrHeight = (float)image.Height;
                    if (!br.BorderThickness.Left.ToString().Equals("0"))
                    {
                        // The picture starts inside the frame: ctrX 10 with a border of 2 gives
                        // 12. The size is still taken unchanged from image.Width and image.Height.
                        ctrX = (float)(ctrX + br.BorderThickness.Left);
                        ctrY = (float)(ctrY + br.BorderThickness.Left);
                    }
                    drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                    // The rotation must be set before any DrawImage below, and it stays on g after
                    // this method returns.
                    matrix = RotateGraphics(g, rt, ctrX, ctrY, ctrWidth, ctrHeight);

                    // The id is the text after the last underscore of the element name, so img_42
                    // gives 42. A name without an underscore is used whole.
                    string imageId = image.Name.Substring(image.Name.LastIndexOf('_') + 1);
                    using (DataSet imagePaths = ImageProcess.SelectImageSources(imageId, int.Parse(DataEntryViewModel.RecordIDSt), CardId.ToString()))
                    {
                        // An empty lookup for an image whose tooltip is SIGNATURE means no picture
                        // was stored, so the placeholder is used. GetRealBitmap repeats this test
                        // to swap the bitmap itself.
                        if (imagePaths != null && imagePaths.Tables[0].Rows.Count <= 0 && image.ToolTip.ToString() == "SIGNATURE")
                            isSigPng = true;
                        using (Bitmap sourceBitmap = GetRealBitmap(ms, imagePaths, image))
                        using (Bitmap canvas = new Bitmap(sourceBitmap.Width, sourceBitmap.Height))
                        {
                            using (Graphics canvasGraphics = Graphics.FromImage(canvas))
                            {
                                // Filling with backcolor first makes transparent pixels take the
                                // card background, because the canvas is then drawn opaque onto g.
                                canvasGraphics.Clear(backcolor);
                                canvasGraphics.DrawImage(sourceBitmap, new Point(0, 0));
                            }

                            // Stretch decides how the canvas maps to drawRect. Fill scales the
                            // whole bitmap, None copies a control-sized block from the top-left at
                            // 1:1, and Uniform keeps the aspect ratio inside the box. The
                            // remaining mode crops the bitmap to cover the box.
                            if (image.Stretch == Stretch.Fill)
                            {
                                g.DrawImage(canvas, drawRect, new RectangleF(0f, 0f, canvas.Width, canvas.Height), GraphicsUnit.Pixel);
                            }
                            else if (image.Stretch == Stretch.None)
                            {
                                // For a 400×300 bitmap in a 100×50 control, only the top-left
                                // 100×50 pixels appear, unscaled.
                                g.DrawImage(canvas, drawRect, new RectangleF(0f, 0f, (int)ctrWidth, (int)ctrHeight), GraphicsUnit.Pixel);
                            }
                            else if (image.Stretch == Stretch.Uniform)
                            {
                                if (isSigPng)
                                {
                                    // The placeholder ignores the canvas and is stretched over the
                                    // whole target box.
                                    using (Bitmap signature = Resource1.signature)
                                    {
                                        g.DrawImage(signature, drawRect, new RectangleF(0f, 0f, signature.Width, signature.Height), GraphicsUnit.Pixel);
                                    }
                                }
                                else
                                {
                                    DrawUniform(g, canvas, drawRect);
                                }
                            }
                            else if (isSigPng)
                            {
                                using (Bitmap signature = Resource1.signature)
                                {
                                    g.DrawImage(signature, drawRect, new RectangleF(0f, 0f, signature.Width, signature.Height), GraphicsUnit.Pixel);
                                }
                            }
                            else
                            {
                                DrawUniformToFill(g, canvas, drawRect, image.Source);
                            }
                        }
                    }
                }
                else
                {
                    // A source that is not a BitmapImage is re-encoded as a GIF frame into ms and
                    // decoded back through GDI+.
                    GifBitmapEncoder encoder = new GifBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image.Source));
                    encoder.Save(ms);
                    Bitmap bitmap = new Bitmap(ms);
                    ctrX += (float)br.BorderThickness.Left;
                    ctrY += (float)br.BorderThickness.Left;
                    // The box is 5 units smaller than the rendered size, so an image laid out at
                    // 105×55 is drawn into 100×50. It is shifted by the border thickness even when
                    // that thickness is 0.
                    ctrWidth = (float)image.ActualWidth - 5f;
                    ctrHeight = (float)image.ActualHeight - 5f;
                    drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                    matrix = RotateGraphics(g, rt, ctrX, ctrY, ctrWidth, ctrHeight);
                    g.DrawImage(bitmap, drawRect);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Decodes ms. When the lookup returned no rows for a SIGNATURE image, it returns the
        /// embedded signature resource instead and sets isSigPng.
        /// </summary>
        private static Bitmap GetRealBitmap(MemoryStream ms, DataSet dsPaths, WpfImage img)
        {
            Bitmap bitmap = new Bitmap(ms);
            if (dsPaths != null && dsPaths.Tables[0].Rows.Count <= 0 && img.ToolTip.ToString() == "SIGNATURE")
            {
                bitmap = Resource1.signature;
                isSigPng = true;
            }
            return bitmap;
        }

        /// <summary>
        /// Same flow as PrintJpgImageCropped, with three differences: the border pen is twice the
        /// thickness, the canvas is not cleared so transparency survives, and the record id decides
        /// whether a lookup happens at all.
        /// </summary>
        public static void PrintPngImageCropped(Border br, RotateTransform rt, Rectangle drawRect1, FrameworkElement fe, Graphics g, int CardId, string RecordId, float ctrX, float ctrY, float ctrWidth, float ctrHeight, RectangleF drawRect, Matrix matrix, Color bgcolor, MemoryStream ms)
        {
            isSigPng = false;
            if (!br.BorderThickness.Left.ToString().Equals("0"))
            {
                Color borderColor = ColorTranslator.FromHtml(br.BorderBrush.ToString());
                // A thickness of 2 gives a 4-unit inset pen.
                double borderWidth = Convert.ToInt64(br.BorderThickness.Left.ToString()) * 2L;
                g.DrawRectangle(new Pen(borderColor, (float)borderWidth) { Alignment = PenAlignment.Inset }, ctrX, ctrY, ctrWidth, ctrHeight);
            }
            try
            {
                WpfImage image = (WpfImage)br.Child;
                rt = (RotateTransform)br.RenderTransform;
                if (image.Source.GetType() == typeof(BitmapImage))
                {
                    BitmapImage source = (BitmapImage)image.Source;
                    Bitmap bitmap = new Bitmap(ms);
                    ctrWidth = (float)image.Width;
                    ctrHeight = (float)image.Height;
                    if (!br.BorderThickness.Left.ToString().Equals("0"))
                    {
                        ctrX += (float)br.BorderThickness.Left;
                        ctrY += (float)br.BorderThickness.Left;
                    }
                    drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                    matrix = RotateGraphics(g, rt, ctrX, ctrY, ctrWidth, ctrHeight);

                    string imageId = image.Name.Substring(image.Name.LastIndexOf('_') + 1);
                    // A RecordIDSt of "L" skips the lookup and keeps the picture from ms. An empty
                    // id queries with -100 and also keeps it. Any other id is parsed as an
                    // integer, and a non-numeric one ends the call through the catch.
                    if (!DataEntryViewModel.RecordIDSt.Equals("L"))
                    {
                        if (DataEntryViewModel.RecordIDSt.Equals(""))
                        {
                            ImageProcess.SelectImageSources(imageId, -100, CardId.ToString());
                        }
                        else
                        {
                            DataSet imagePaths = ImageProcess.SelectImageSources(imageId, int.Parse(DataEntryViewModel.RecordIDSt), CardId.ToString());
                            if (imagePaths != null)
                            {
                                // Stored rows keep the image from ms, and no rows with a SIGNATURE
                                // tooltip switch to the placeholder. No rows without that tooltip
                                // leave the first bitmap in place.
                                if (imagePaths.Tables[0].Rows.Count > 0)
                                {
                                    bitmap = new Bitmap(ms);
                                }
                                else if (image.ToolTip.ToString() == "SIGNATURE")
                                {
                                    bitmap = Resource1.signature;
                                    isSigPng = true;
                                }
                            }
                        }
                    }

                    // There is no background fill here, so transparent PNG pixels stay transparent
                    // when drawn onto g.
                    Bitmap canvas = new Bitmap(bitmap.Width, bitmap.Height);
                    using (Graphics canvasGraphics = Graphics.FromImage(canvas))
                    {
                        canvasGraphics.DrawImage(bitmap, new Point(0, 0));
                    }

                    if (image.Stretch == Stretch.Fill)
                    {
                        g.DrawImage(canvas, drawRect, new RectangleF(0f, 0f, canvas.Width, canvas.Height), GraphicsUnit.Pixel);
                    }
                    else if (image.Stretch == Stretch.None)
                    {
                        g.DrawImage(canvas, drawRect, new RectangleF(0f, 0f, (int)ctrWidth, (int)ctrHeight), GraphicsUnit.Pixel);
                    }
                    else if (image.Stretch == Stretch.Uniform)
                    {
                        if (isSigPng)
                        {
                            // In Uniform mode the placeholder is read from signature.png in the
                            // running assembly's folder: the path is cut after its last backslash
                            // and the file name appended. The other modes use the embedded
                            // resource.
                            string location = Assembly.GetExecutingAssembly().Location;
                            FileStream signatureStream = new FileStream(location.Remove(location.LastIndexOf('\\') + 1) + "signature.png", FileMode.Open);
                            Bitmap signature = new Bitmap(signatureStream);
                            g.DrawImage(signature, drawRect, new RectangleF(0f, 0f, signature.Width, signature.Height), GraphicsUnit.Pixel);
                            signatureStream.Close();
                        }
                        else
                        {
                            DrawUniform(g, canvas, drawRect);
                        }
                    }
                    else if (isSigPng)
                    {
                        Bitmap signature = Resource1.signature;
                        g.DrawImage(signature, drawRect, new RectangleF(0f, 0f, signature.Width, signature.Height), GraphicsUnit.Pixel);
                    }
                    else
                    {
                        DrawUniformToFill(g, canvas, drawRect, source);
                    }
                }
                else
                {
                    // Any other source is expected to be a CroppedBitmap. A different type makes
                    // the cast throw, and the catch ends the call.
                    CroppedBitmap cropped = (CroppedBitmap)image.Source;
                    GifBitmapEncoder encoder = new GifBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(cropped));
                    encoder.Save(ms);
                    Bitmap bitmap = new Bitmap(ms);
                    ctrX = (float)(ctrX + br.BorderThickness.Left);
                    ctrY = (float)(ctrY + br.BorderThickness.Left);
                    ctrWidth = (float)image.ActualWidth - 5f;
                    ctrHeight = (float)image.ActualHeight - 5f;
                    drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                    matrix = RotateGraphics(g, rt, ctrX, ctrY, ctrWidth, ctrHeight);
                    g.DrawImage(bitmap, drawRect);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces g's transform with a rotation of rt.Angle degrees about the box centre,
        /// truncated to whole units. For x 10, y 20, width 100 and height 50, the rotation is about
        /// (60, 45). The transform is left on g for the caller's later drawing.
        /// </summary>
        private static Matrix RotateGraphics(Graphics g, RotateTransform rt, float x, float y, float width, float height)
        {
            g.ResetTransform();
            Matrix matrix = new Matrix();
            matrix.RotateAt((float)rt.Angle, new Point((int)(x + width / 2d), (int)(y + height / 2d)));
            g.Transform = matrix;
            return matrix;
        }

        /// <summary>
        /// The Zoom rectangle gives an aspect-correct size but centres it relative to 0 rather than
        /// the box origin, so X and Y are recomputed here. For drawRect (10, 10, 200, 100) and a
        /// 400×400 bitmap the size is 100×100. Y stays 10 because the heights match, and X becomes
        /// 10 + (100 - 50) = 60.
        /// </summary>
        private static void DrawUniform(Graphics g, Bitmap bitmap, RectangleF drawRect)
        {
            Rectangle target = CalculateBackgroundImageRectangle(new Rectangle((int)drawRect.X, (int)drawRect.Y, (int)drawRect.Width, (int)drawRect.Height), bitmap, ImageLayout.Zoom);
            target.Y = drawRect.Height <= target.Height ? (int)drawRect.Y : (int)drawRect.Y + (int)(drawRect.Height / 2d - target.Height / 2);
            target.X = drawRect.Width <= target.Width ? (int)drawRect.X : (int)drawRect.X + (int)(drawRect.Width / 2d - target.Width / 2);
            g.DrawImage(bitmap, target);
        }

        /// <summary>
        /// Scales by the larger of the width and height ratios so the bitmap covers the box. It
        /// then works out which side fits exactly and crops the other side from the top-left. The
        /// exact-fit tests compare floats with ==, so sizes that differ only by rounding reach the
        /// last branch.
        /// </summary>
        private static void DrawUniformToFill(Graphics g, Bitmap bitmap, RectangleF drawRect, ImageSource source)
        {
            float targetWidth = (int)drawRect.Width;
            float targetHeight = (int)drawRect.Height;
            double scale = Math.Max((double)targetWidth / bitmap.Width, (double)targetHeight / bitmap.Height);
            float scaledHeight = bitmap.Height * (float)scale;
            float scaledWidth = bitmap.Width * (float)scale;

            // Portrait bitmaps test the height match first; landscape and square ones test the
            // width match first.
            if (bitmap.Height > bitmap.Width)
            {
                if (drawRect.Height == scaledHeight)
                {
                    // The crop width is the box width times the WPF source height over the box
                    // height. It therefore uses the ImageSource size rather than the bitmap's
                    // pixel size.
                    float ratio = (float)source.Height / targetHeight;
                    g.DrawImage(bitmap, drawRect, new RectangleF(0f, 0f, (int)((double)drawRect.Width * ratio), bitmap.Height), GraphicsUnit.Pixel);
                }
                else if (drawRect.Width == scaledWidth)
                {
                    float ratio = (float)source.Width / targetWidth;
                    g.DrawImage(bitmap, drawRect, new RectangleF(0, 0, bitmap.Width, (int)((double)drawRect.Height * ratio)), GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(bitmap, drawRect, new RectangleF(0f, 0f, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
                }
            }
            else
            {
                // For a 200×200 bitmap in a 100×50 box, the scale is max(0.5, 0.25) = 0.5 and the
                // width matches. A source Width of 200 then gives ratio 2 and a crop of 200×100
                // from the top.
                if (drawRect.Width == scaledWidth)
                {
                    float ratio = (float)source.Width / targetWidth;
                    g.DrawImage(bitmap, drawRect, new RectangleF(0, 0, bitmap.Width, (int)((double)drawRect.Height * ratio)), GraphicsUnit.Pixel);
                }
                else if (drawRect.Height == scaledHeight)
                {
                    float ratio = (float)source.Height / targetHeight;
                    g.DrawImage(bitmap, drawRect, new RectangleF(0f, 0f, (int)((double)drawRect.Width * ratio), bitmap.Height), GraphicsUnit.Pixel);
                }
                else
                {
                    // Here the source rectangle is the part of the bitmap, from the top-left, that
                    // covers the target at this scale.
                    g.DrawImage(bitmap, drawRect, new RectangleF(0f, 0f, (float)(targetWidth / scale), (float)(targetHeight / scale)), GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>
        /// Places an image inside bounds for a given layout mode. A null image or Tile returns
        /// bounds unchanged. None keeps the bounds origin with the image size, and Stretch returns
        /// bounds.
        /// </summary>
        internal static Rectangle CalculateBackgroundImageRectangle(Rectangle bounds, Image backgroundImage, ImageLayout imageLayout)
        {
            Rectangle result = bounds;
            if (backgroundImage != null)
            {
                switch (imageLayout)
                {
                    case ImageLayout.None:
                        result.Size = backgroundImage.Size;
                        break;
                    case ImageLayout.Tile:
                        break;
                    // Centre offsets are measured from 0, not from bounds.X or bounds.Y. They are
                    // applied only on an axis where bounds is larger than the image.
                    case ImageLayout.Center:
                        result.Size = backgroundImage.Size;
                        Size boundsSize = bounds.Size;
                        if (boundsSize.Width > result.Width)
                            result.X = (boundsSize.Width - result.Width) / 2;
                        if (boundsSize.Height > result.Height)
                            result.Y = (boundsSize.Height - result.Height) / 2;
                        break;
                    case ImageLayout.Stretch:
                        result.Size = bounds.Size;
                        break;
                    // The smaller ratio sets the scale, and the other side is rounded to nearest.
                    // Bounds of 200×100 with a 400×400 image give ratios 0.5 and 0.25, so height
                    // is 100, width is (int)(100 + 0.5) = 100, and X = (200 - 100) / 2 = 50. A
                    // negative bounds origin keeps its own X or Y.
                    case ImageLayout.Zoom:
                        Size imageSize = backgroundImage.Size;
                        float widthRatio = (float)bounds.Width / imageSize.Width;
                        float heightRatio = (float)bounds.Height / imageSize.Height;
                        if (widthRatio >= heightRatio)
                        {
                            result.Height = bounds.Height;
                            result.Width = (int)(imageSize.Width * (double)heightRatio + 0.5);
                            if (bounds.X >= 0)
                                result.X = (bounds.Width - result.Width) / 2;
                        }
                        else
                        {
                            result.Width = bounds.Width;
                            result.Height = (int)(imageSize.Height * (double)widthRatio + 0.5);
                            if (bounds.Y >= 0)
                                result.Y = (bounds.Height - result.Height) / 2;
                        }
                        break;
                }
            }
            return result;
        }
    }
}
