/*
 * Draws a logo or picture element of a design onto a System.Drawing Graphics surface, rotated
 * about the element's centre and fitted into the element's rectangle. Each Draw method takes the
 * picture from the file named by dc.BackgroundImage when that file exists. Otherwise it uses
 * base64 text that SelectLogoImg reads from Design_Property with the numeric id in the last '_'
 * part of dc.Name, and Base64ToImage decodes it. The picture is captured through
 * ControlToImage.GetImageOfControl, encoded to PNG or GIF in memory and reloaded as a GDI+ image.
 * It is then placed by a stretch mode, and CalculateBackgroundImageRectangle supplies the Zoom-fit
 * rectangle. The static effect values are shared by every caller and are read by ApplyImageEffect.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Data;
using MITANIA.FrontEnd;
using MITANIA.FrontEnd.Controls;
using FocusVMLib;
using System.Windows.Media;
using MITANIA.FrontEnd.DataAccess;
using System.Drawing.Text;
using System.Drawing.Printing;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Static helpers only; the class keeps no per-call state apart from the shared effect values
    /// below.
    /// </summary>
    public class ImagePrint
    {
        /// <summary>
        /// Process-wide effect settings. SVal starts at 0.7 and Transp_Val at 1, and the rest start
        /// at 0. A change here affects every later ApplyImageEffect call.
        /// </summary>
        public static double SVal = 0.7;
        public static double Transp_Val = 1;
        public static double bVal;
        public static double cVal;
        public static double hVal;
        public static double SharpVal;
        public static double ChromaVal;
        /// <summary>
        /// Draws into g at (ctrX, ctrY, ctrWidth, ctrHeight), rotated by rt.Angle degrees about the
        /// element centre. The stretch mode comes from dc.Name. Any exception is caught: dc's size
        /// is restored and the method returns without rethrowing.
        /// </summary>
        public static void DrawLogoJpg(DesignControl dc, System.Drawing.Graphics g, float ctrX, float ctrY, float ctrWidth, float ctrHeight, RotateTransform rt, System.Drawing.Color bgcolor)
        {
            // These sizes are captured before the try, because both the success path and the catch
            // block must restore dc after it is temporarily resized.
            var savedHeight = dc.Height;
            var savedWidth = dc.Width;
            try
            {
                // The WPF capture is written as PNG to a memory stream so that a GDI+ Bitmap can
                // be built from it.
                var encoder = new PngBitmapEncoder();
                if (File.Exists(dc.BackgroundImage))
                {
                    BitmapImage bitmapLogo = new BitmapImage();
                    bitmapLogo.BeginInit();
                    // OnLoad decodes the whole file during EndInit, so the file is not held open,
                    // and Freeze makes the bitmap read-only.
                    bitmapLogo.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapLogo.UriSource = new Uri(dc.BackgroundImage);
                    bitmapLogo.EndInit();
                    bitmapLogo.Freeze();
                    // dc is resized to the image's pixel size so that GetImageOfControl captures
                    // the control at the image's natural resolution; savedWidth/savedHeight
                    // are put back further down.
                    dc.Height = bitmapLogo.PixelHeight;
                    dc.Width = bitmapLogo.PixelWidth;
                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(dc) as BitmapSource));
                }
                else
                {

                    // The stored image only supplies a pixel size here, and the captured pixels
                    // come from dc itself. For example, the name "x_y_Fill_42" gives the id "42".
                    // If Base64ToImage returned null, reading PixelHeight throws and the catch
                    // block restores dc.
                    BitmapImage bitmapLogo = SelectLogoImg(dc.Name.Split('_')[dc.Name.Split('_').Length - 1]);
                    dc.Height = bitmapLogo.PixelHeight;
                    dc.Width = bitmapLogo.PixelWidth;
                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(dc) as BitmapSource));
                }

                using (var ms = new MemoryStream())
                {
                    // The GDI+ Bitmap reads from ms, and GDI+ needs that stream open for the
                    // bitmap's lifetime, so every use stays inside this using block.
                    encoder.Save(ms);
                    using (Bitmap bitmap = new Bitmap(ms))
                    {
                        // b is a same-size copy of the decoded capture, and every later draw uses
                        // b.
                        using (Bitmap b = new Bitmap(bitmap.Width, bitmap.Height))
                        {
                            // The capture is finished at this point, so dc gets its designer size
                            // back before anything is drawn to g.
                            dc.Width = savedWidth;
                            dc.Height = savedHeight;

                            using (System.Drawing.Graphics gr = Graphics.FromImage(b))
                            {
                                gr.DrawImage(bitmap, new System.Drawing.Point(0, 0));
                            }


                            // The float position and size are truncated to int for the destination
                            // rectangle.
                            Rectangle myRectangle = new Rectangle((int)ctrX, (int)ctrY, (int)(ctrWidth), (int)(ctrHeight));
                            // ResetTransform followed by assignment replaces any earlier transform
                            // on g instead of composing with it. g keeps this rotation after the
                            // method returns. The centre point is truncated to whole units.
                            g.ResetTransform();
                            System.Drawing.Drawing2D.Matrix mx = new System.Drawing.Drawing2D.Matrix();
                            mx.RotateAt((float)rt.Angle, new PointF((int)(ctrX + (ctrWidth / 2)), (int)(ctrY + ((ctrHeight / 2)))));
                            g.Transform = mx;

                            // The stretch mode is the third '_' part of the name. A name with
                            // fewer parts throws IndexOutOfRangeException, which ends in the catch
                            // block.
                            string stretchMode = dc.Name.Split('_')[2];
                            if (stretchMode.Equals("None"))
                            {
                                // "None" copies a centred window the size of the element from b at
                                // 1:1. For example, b at 100x80 with an element of 60x40 gives the
                                // source rectangle (20, 20, 60, 40).
                                g.DrawImage(b, myRectangle, new Rectangle((b.Width / 2) - (myRectangle.Width / 2), (b.Height / 2) - (myRectangle.Height / 2), myRectangle.Width, myRectangle.Height), GraphicsUnit.Pixel);
                            }
                            else if (stretchMode.Equals("Fill"))
                            {
                                // "Fill" stretches the whole image to the element and ignores the
                                // aspect ratio.
                                g.DrawImage(b, myRectangle, 0, 0, b.Width, b.Height, GraphicsUnit.Pixel);
                            }
                            else if (stretchMode.Equals("UniformToFill"))
                            {
                                // "UniformToFill" scales by the larger of the two ratios so the
                                // image covers the element, then crops the overflowing axis about
                                // its centre. For example, b at 100x200 in a 50x50 element gives
                                // scale 0.5, scaledWidth 50 and scaledHeight 100. Only the width
                                // matches, so per = 2 and the source is (0, 50, 100, 100). If
                                // neither scaled side equals the element exactly in float, the
                                // whole image is stretched.
                                if (b.Height > b.Width)
                                {
                                    float width = myRectangle.Width;
                                    float height = myRectangle.Height;
                                    double scale = Math.Max(width / b.Width, height / b.Height);
                                    float scaledHeight = b.Height * (float)scale;
                                    float scaledWidth = b.Width * (float)scale;

                                    // When the height matches, per is the number of source pixels
                                    // per destination pixel. The source strip is myRectangle.Width
                                    // * per wide and centred horizontally, and b.Width / 2 uses
                                    // integer division.
                                    if (myRectangle.Height == scaledHeight)
                                    {
                                        float hvalue = myRectangle.Height;
                                        float per = b.Height / hvalue;

                                        int rightXvalue = (int)(b.Width / 2 - (myRectangle.Width * per) / 2);
                                        g.DrawImage(b, myRectangle, new RectangleF(rightXvalue, 0, (int)(myRectangle.Width * per), b.Height), GraphicsUnit.Pixel);
                                    }
                                    else if (myRectangle.Width == scaledWidth)
                                    {
                                        float wvalue = myRectangle.Width;
                                        float per = b.Width / wvalue;

                                        Rectangle sourceRec = new Rectangle(0, (int)(b.Height / 2 - (myRectangle.Height * per) / 2), b.Width, (int)(myRectangle.Height * per));
                                        g.DrawImage(b, myRectangle, sourceRec, GraphicsUnit.Pixel);
                                    }
                                    else
                                        g.DrawImage(b, myRectangle, new RectangleF(0, 0, b.Width, b.Height), GraphicsUnit.Pixel);
                                }
                                else
                                {
                                    // Landscape and square images land here, and the width match
                                    // is tested before the height match.
                                    float width = myRectangle.Width;
                                    float height = myRectangle.Height;
                                    double scale = Math.Max(width / b.Width, height / b.Height);
                                    float scaledHeight = b.Height * (float)scale;
                                    float scaledWidth = b.Width * (float)scale;

                                    if (myRectangle.Width == scaledWidth)
                                    {
                                        float wvalue = myRectangle.Width;
                                        float per = b.Width / wvalue;

                                        Rectangle sourceRec = new Rectangle(0, (int)(b.Height / 2 - (myRectangle.Height * per) / 2), b.Width, (int)(myRectangle.Height * per));
                                        g.DrawImage(b, myRectangle, sourceRec, GraphicsUnit.Pixel);
                                    }
                                    else if (myRectangle.Height == scaledHeight)
                                    {
                                        float hvalue = myRectangle.Height;
                                        float per = b.Height / hvalue;

                                        // Example: b at 200x100 in a 50x50 element gives scale
                                        // 0.5, scaledWidth 100 and scaledHeight 50. The height
                                        // matches, so per = 2, rightXvalue = 100 - 50 = 50, and
                                        // the source is (50, 0, 100, 100).
                                        int rightXvalue = (int)(b.Width / 2 - (myRectangle.Width * per) / 2);
                                        g.DrawImage(b, myRectangle, new RectangleF(rightXvalue, 0, (int)(myRectangle.Width * per), b.Height), GraphicsUnit.Pixel);
                                    }
                                    else
                                        g.DrawImage(b, myRectangle, new RectangleF(0, 0, b.Width, b.Height), GraphicsUnit.Pixel);
                                }


                            }
                            else
                            {
                                // Any other mode name uses a Zoom fit.
                                // CalculateBackgroundImageRectangle centres relative to 0 instead
                                // of the bounds' origin, so X and Y are recomputed from
                                // myRectangle.
                                Rectangle dr = CalculateBackgroundImageRectangle(myRectangle, b, System.Windows.Forms.ImageLayout.Zoom);
                                // Example: element (10, 20, 200, 100) and image 400x400 give a
                                // zoomed size of 100x100. The height fills, so Y = 20, and X = 10
                                // + (100 - 50) = 60.
                                dr.Y = myRectangle.Height <= dr.Height ? myRectangle.Y : myRectangle.Y + (myRectangle.Height / 2 - dr.Height / 2);
                                // When the zoomed width fills the element, the left edge uses
                                // (int)ctrX, the same as myRectangle.X.
                                dr.X = myRectangle.Width <= dr.Width ? (int)ctrX : myRectangle.X + (myRectangle.Width / 2 - dr.Width / 2);
                                // b is scaled into dr with no separate source rectangle, so the
                                // whole image is drawn.
                                g.DrawImage(b, dr);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // dc's size is restored here as well, because the exception may come after dc was
                // resized.
                dc.Width = savedWidth;
                dc.Height = savedHeight;
            }
        }


        /// <summary>
        /// Runs the same capture-and-place pipeline as DrawLogoJpg, with three differences. When
        /// the file exists, a new Image control showing the file is captured instead of dc,
        /// although dc is still resized. b is filled with bgcolor before the copy. The stretch mode
        /// is always Fill.
        /// </summary>
        public static void DrawLogoJpgBarcode(DesignControl dc, System.Drawing.Graphics g, float ctrX, float ctrY, float ctrWidth, float ctrHeight, RotateTransform rt, System.Drawing.Color bgcolor)
        {
            var savedHeight = dc.Height;
            var savedWidth = dc.Width;
            try
            {
                var encoder = new PngBitmapEncoder();
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                if (File.Exists(dc.BackgroundImage))
                {
                    BitmapImage bitmapLogo = new BitmapImage();
                    bitmapLogo.BeginInit();
                    bitmapLogo.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapLogo.UriSource = new Uri(dc.BackgroundImage);
                    bitmapLogo.EndInit();
                    bitmapLogo.Freeze();
                    image.Source = bitmapLogo;
                    dc.Height = bitmapLogo.PixelHeight;
                    dc.Width = bitmapLogo.PixelWidth;
                    // The Image control is given the file's pixel size so that the captured
                    // control matches the picture's dimensions.
                    image.Height = bitmapLogo.PixelHeight;
                    image.Width = bitmapLogo.PixelWidth;
                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(image) as BitmapSource));

                }
                else
                {

                    BitmapImage bitmapLogo = SelectLogoImg(dc.Name.Split('_')[dc.Name.Split('_').Length - 1]);
                    dc.Height = bitmapLogo.PixelHeight;
                    dc.Width = bitmapLogo.PixelWidth;
                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(dc) as BitmapSource));
                }

                using (var ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    using (Bitmap bitmap = new Bitmap(ms))
                    {
                        using (Bitmap b = new Bitmap(bitmap.Width, bitmap.Height))
                        {

                            dc.Width = savedWidth;
                            dc.Height = savedHeight;

                            using (System.Drawing.Graphics gr = Graphics.FromImage(b))
                            {
                                // Clearing b to bgcolor first means transparent areas of the
                                // captured PNG come out in bgcolor when g draws b.
                                gr.Clear(bgcolor);
                                gr.DrawImage(bitmap, new System.Drawing.Point(0, 0));
                            }

                            Rectangle myRectangle = new Rectangle((int)ctrX, (int)ctrY, (int)(ctrWidth), (int)(ctrHeight));
                            g.ResetTransform();
                            System.Drawing.Drawing2D.Matrix mx = new System.Drawing.Drawing2D.Matrix();
                            mx.RotateAt((float)rt.Angle, new PointF((int)(ctrX + (ctrWidth / 2)), (int)(ctrY + ((ctrHeight / 2)))));
                            g.Transform = mx;

                            // The mode is fixed here instead of being read from dc.Name.
                            string stretchMode = "Fill";
                            if (stretchMode.Equals("None"))
                            {
                                g.DrawImage(b, myRectangle, new Rectangle((b.Width / 2) - (myRectangle.Width / 2), (b.Height / 2) - (myRectangle.Height / 2), myRectangle.Width, myRectangle.Height), GraphicsUnit.Pixel);
                            }
                            else if (stretchMode.Equals("Fill"))
                            {
                                g.DrawImage(b, myRectangle, 0, 0, b.Width, b.Height, GraphicsUnit.Pixel);
                            }
                            else if (stretchMode.Equals("UniformToFill"))
                            {
                                if (b.Height > b.Width)
                                {
                                    float width = myRectangle.Width;
                                    float height = myRectangle.Height;
                                    double scale = Math.Max(width / b.Width, height / b.Height);
                                    float scaledHeight = b.Height * (float)scale;
                                    float scaledWidth = b.Width * (float)scale;

                                    if (myRectangle.Height == scaledHeight)
                                    {
                                        float hvalue = myRectangle.Height;
                                        float per = b.Height / hvalue;

                                        int rightXvalue = (int)(b.Width / 2 - (myRectangle.Width * per) / 2);
                                        g.DrawImage(b, myRectangle, new RectangleF(rightXvalue, 0, (int)(myRectangle.Width * per), b.Height), GraphicsUnit.Pixel);
                                    }
                                    else if (myRectangle.Width == scaledWidth)
                                    {
                                        float wvalue = myRectangle.Width;
                                        float per = b.Width / wvalue;

                                        Rectangle sourceRec = new Rectangle(0, (int)(b.Height / 2 - (myRectangle.Height * per) / 2), b.Width, (int)(myRectangle.Height * per));
                                        g.DrawImage(b, myRectangle, sourceRec, GraphicsUnit.Pixel);
                                    }
                                    else
                                        g.DrawImage(b, myRectangle, new RectangleF(0, 0, b.Width, b.Height), GraphicsUnit.Pixel);
                                }
                                else
                                {
                                    float width = myRectangle.Width;
                                    float height = myRectangle.Height;
                                    double scale = Math.Max(width / b.Width, height / b.Height);
                                    float scaledHeight = b.Height * (float)scale;
                                    float scaledWidth = b.Width * (float)scale;

                                    if (myRectangle.Width == scaledWidth)
                                    {
                                        float wvalue = myRectangle.Width;
                                        float per = b.Width / wvalue;

                                        Rectangle sourceRec = new Rectangle(0, (int)(b.Height / 2 - (myRectangle.Height * per) / 2), b.Width, (int)(myRectangle.Height * per));
                                        g.DrawImage(b, myRectangle, sourceRec, GraphicsUnit.Pixel);
                                    }
                                    else if (myRectangle.Height == scaledHeight)
                                    {
                                        float hvalue = myRectangle.Height;
                                        float per = b.Height / hvalue;

                                        int rightXvalue = (int)(b.Width / 2 - (myRectangle.Width * per) / 2);
                                        g.DrawImage(b, myRectangle, new RectangleF(rightXvalue, 0, (int)(myRectangle.Width * per), b.Height), GraphicsUnit.Pixel);
                                    }
                                    else
                                        g.DrawImage(b, myRectangle, new RectangleF(0, 0, b.Width, b.Height), GraphicsUnit.Pixel);
                                }

                            }
                            else
                            {
                                Rectangle dr = CalculateBackgroundImageRectangle(myRectangle, b, System.Windows.Forms.ImageLayout.Zoom);
                                dr.Y = myRectangle.Height <= dr.Height ? myRectangle.Y : myRectangle.Y + (myRectangle.Height / 2 - dr.Height / 2);
                                dr.X = myRectangle.Width <= dr.Width ? myRectangle.X : myRectangle.X + (myRectangle.Width / 2 - dr.Width / 2);
                                g.DrawImage(b, dr);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                dc.Width = savedWidth;
                dc.Height = savedHeight;
            }
        }

        /// <summary>
        /// JPEG-encodes the PictureBox's BackgroundImage into a new byte array. A PictureBox with
        /// no BackgroundImage throws NullReferenceException.
        /// </summary>
        private static byte[] convertPicBoxImageToByte(System.Windows.Forms.PictureBox pbImage)
        {
            using (var stream = new MemoryStream())
            {
                pbImage.BackgroundImage.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
        /// <summary>
        /// Each call assigns a new BrightContrastEffect built from the current static values, so
        /// later changes to those values do not reach an image already processed.
        /// </summary>
        private static void ApplyImageEffect(System.Windows.Controls.Image img)
        {
            img.Effect = new BrightContrastEffect { Brightness = bVal, Contrast = cVal, Sharpness = SharpVal, Hue = hVal, Saturation = SVal, Transparency = Transp_Val, Chroma = ChromaVal };
        }
        /// <summary>
        /// Returns where an image of backgroundImage's size goes within bounds for the given
        /// ImageLayout. A null image returns bounds unchanged, and so does Tile. Centre and Zoom
        /// place the result relative to 0, not to bounds.X and bounds.Y.
        /// </summary>
        internal static Rectangle CalculateBackgroundImageRectangle(Rectangle bounds, Image backgroundImage, System.Windows.Forms.ImageLayout imageLayout)
        {
            Rectangle result = bounds;
            if (backgroundImage != null)
            {
                switch (imageLayout)
                {
                    case System.Windows.Forms.ImageLayout.None:
                        result.Size = backgroundImage.Size;
                        break;

                    case System.Windows.Forms.ImageLayout.Tile:
                        break;

                    // In Center, an image larger than bounds on an axis keeps bounds' coordinate
                    // on that axis, and a smaller one is offset by half the difference.
                    case System.Windows.Forms.ImageLayout.Center:
                        result.Size = backgroundImage.Size;
                        Size size = bounds.Size;
                        if (size.Width > result.Width)
                        {
                            result.X = (size.Width - result.Width) / 2;
                        }
                        if (size.Height > result.Height)
                        {
                            result.Y = (size.Height - result.Height) / 2;
                        }
                        break;

                    case System.Windows.Forms.ImageLayout.Stretch:
                        result.Size = bounds.Size;
                        break;

                    case System.Windows.Forms.ImageLayout.Zoom:
                        Size imageSize = backgroundImage.Size;
                        // Zoom uses the smaller ratio, so the image fits inside. For example,
                        // bounds 200x100 with a 400x400 image give widthRatio 0.5 and heightRatio
                        // 0.25, so the result is 100x100 with X = 50.
                        float widthRatio = bounds.Width / ((float)imageSize.Width);
                        float heightRatio = bounds.Height / ((float)imageSize.Height);
                        // Equal ratios take this branch: the height fills bounds and the width is
                        // rounded to nearest by adding 0.5 before truncation. X is changed only
                        // when bounds.X is not negative.
                        if (widthRatio >= heightRatio)
                        {
                            result.Height = bounds.Height;
                            result.Width = (int)(((imageSize.Width * heightRatio) + 0.5));
                            if (bounds.X >= 0)
                            {
                                result.X = (bounds.Width - result.Width) / 2;
                            }
                            break;
                        }
                        // In the width-filling case, bounds 200x100 with a 400x100 image give
                        // widthRatio 0.5 and heightRatio 1. The result is 200 by (int)(100 * 0.5 +
                        // 0.5) = 50, with Y = (100 - 50) / 2 = 25.
                        result.Width = bounds.Width;
                        result.Height = (int)(((imageSize.Height * widthRatio) + 0.5));
                        if (bounds.Y >= 0)
                        {
                            result.Y = (bounds.Height - result.Height) / 2;
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the stored base64 picture for a numeric id. A non-numeric lgid returns a new
        /// BitmapImage that was never initialised. A numeric id with no matching rows returns that
        /// same empty object.
        /// </summary>
        public static BitmapImage SelectLogoImg(string lgid)
        {
            BitmapImage bitmap = new BitmapImage();
            long designId;
            if (!long.TryParse(lgid, out designId))
                return bitmap;
            // The id is a parsed long, so only digits and a possible sign reach the query text.
            // The DataTable is disposed when the block ends.
            using (System.Data.DataTable dtS = ConnectionHelper.ExecuteDataTable("select extras from Design_Property where DesignId=" + designId + " and TypeDetId=124"))
            {
                // Only the first row's extras column is used. Base64ToImage may return null, and
                // that null is passed straight back to the caller.
                if (dtS.Rows.Count > 0)
                    bitmap = Base64ToImage(dtS.Rows[0][0].ToString());
            }
            return bitmap;
        }


        /// <summary>
        /// Decodes base64 text into a frozen BitmapImage. It returns null for an empty string, and
        /// also for null, invalid base64 or undecodable bytes, because those throw and are caught.
        /// </summary>
        public static BitmapImage Base64ToImage(string base64String)
        {
            BitmapImage image = null;
            try
            {
                if (base64String == "")
                    return null;
                byte[] buffer = Convert.FromBase64String(base64String);
                using (MemoryStream stream = new System.IO.MemoryStream(buffer, 0, buffer.Length))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad makes EndInit decode every pixel while the stream is open. Without
                    // it, the image would refer to a MemoryStream that is disposed when the using
                    // block ends.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                }
            }
            catch (Exception)
            {
                image = null;
            }
            return image;
        }


        /// <summary>
        /// GIF variant. As in the other variants, the database id is the last '_' part of the
        /// name.
        /// </summary>
        internal static void DrawLogoGif(DesignControl dc, System.Drawing.Graphics g, float ctrX, float ctrY, float ctrWidth, float ctrHeight, RotateTransform rt)
        {
            // Unlike the PNG variants, this leaves dc's size alone and captures a fresh Image
            // control. Any exception is caught and silently ends drawing.
            try
            {
                // The capture is saved as GIF, so the reloaded image has GIF's palette-based
                // colours.
                var encoder = new GifBitmapEncoder();
                BitmapImage bitmap = new BitmapImage();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                if (File.Exists(dc.BackgroundImage))
                {
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(dc.BackgroundImage);
                    bitmap.EndInit();
                    bitmap.Freeze();

                    System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                    img.Source = bitmap;
                    // Source.Height and Source.Width are in WPF device-independent units, not
                    // pixels, so the control's size differs from PixelHeight and PixelWidth when
                    // the file's DPI is not 96.
                    img.Height = img.Source.Height;
                    img.Width = img.Source.Width;
                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(img) as BitmapSource));
                }
                else
                {
                    // The same last-part id rule as the other variants. If SelectLogoImg yields
                    // null, the capture and encoding that follow fail and end in the catch block.
                    bitmap = SelectLogoImg(dc.Name.Split('_')[dc.Name.Split('_').Length - 1]);
                    System.Windows.Controls.Image img2 = new System.Windows.Controls.Image();
                    img2.Source = bitmap;
                    encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(img2) as BitmapSource));
                }

                using (var ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                    {
                        {
                            Rectangle myRectangle = new Rectangle((int)ctrX, (int)ctrY, (int)(ctrWidth), (int)(ctrHeight));
                            using (System.Drawing.Drawing2D.Matrix mx = new System.Drawing.Drawing2D.Matrix())
                            {
                                mx.RotateAt((float)rt.Angle, new PointF((int)(ctrX + (ctrWidth / 2)), (int)(ctrY + ((ctrHeight / 2)))));
                                // Assigning g.Transform replaces the current transform with this
                                // rotation, and g keeps it after the method returns.
                                g.Transform = mx;
                            }

                            // As in DrawLogoJpg, the stretch mode is the third '_' part of
                            // dc.Name.
                            string stretchMode = dc.Name.Split('_')[2];
                            if (stretchMode.Equals("None"))
                            {
                                g.DrawImage(img, myRectangle, new Rectangle((img.Width / 2) - (myRectangle.Width / 2), (img.Height / 2) - (myRectangle.Height / 2), myRectangle.Width, myRectangle.Height), GraphicsUnit.Pixel);
                            }
                            else if (stretchMode.Equals("Fill"))
                            {
                                // This rectangle equals myRectangle, so Fill stretches the whole
                                // image to the element.
                                Rectangle destinationRectangle = new Rectangle((int)ctrX, (int)ctrY, (int)ctrWidth, (int)ctrHeight);
                                Rectangle sourceRectangle = new Rectangle(0, 0, img.Width, img.Height);
                                g.DrawImage(img, destinationRectangle, sourceRectangle, GraphicsUnit.Pixel);
                            }
                            else if (stretchMode.Equals("UniformToFill"))
                            {
                                // This UniformToFill uses integer percentages chosen by the
                                // element's shape, and a square element gets the whole image
                                // stretched. Example: element 200x100 with image 400x400 gives
                                // Xper = 50 and NewHeight = 200. Since 100 < 200, ValToHeightPer =
                                // 50 and the source is (0, 100, 400, 200). A zero image width
                                // divides by zero and lands in the catch block.
                                if (myRectangle.Width > myRectangle.Height)
                                {
                                    int Xper = (myRectangle.Width * 100) / img.Width;
                                    int NewHeight = (img.Height * Xper) / 100;
                                    int newHeightRangle = img.Height;
                                    if (myRectangle.Height < NewHeight)
                                    {
                                        int ValToHeightPer = (myRectangle.Height * 100) / NewHeight;
                                        newHeightRangle = (img.Height * ValToHeightPer) / 100;
                                    }

                                    g.DrawImage(img, myRectangle, new Rectangle(0, (img.Height / 2) - (newHeightRangle / 2), img.Width, newHeightRangle), GraphicsUnit.Pixel);
                                }
                                else if (myRectangle.Width < myRectangle.Height)
                                {
                                    // A portrait element works the same way on the other axis: it
                                    // scales to the element height and, when the scaled width
                                    // overflows, crops a centred strip of the image's width.
                                    int Yper = (myRectangle.Height * 100) / img.Height;
                                    int NewWidth = (img.Width * Yper) / 100;
                                    int newWidthRangle = img.Width;
                                    if (myRectangle.Width < NewWidth)
                                    {
                                        int ValToWidthPer = (myRectangle.Width * 100) / NewWidth;
                                        newWidthRangle = (img.Width * ValToWidthPer) / 100;
                                    }
                                    g.DrawImage(img, myRectangle, new Rectangle((img.Width / 2) - (newWidthRangle / 2), 0, newWidthRangle, img.Height), GraphicsUnit.Pixel);
                                }
                                else
                                    g.DrawImage(img, myRectangle, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                            }
                            else
                            {

                                // Any other mode fits the element height and scales the width by
                                // the same percentage, centred horizontally, using the bitmap's
                                // device-independent size. Example: element (0, 0, 300, 100) with
                                // a 200x100 bitmap gives Yper1 = 100 and NewWidth = 200, so X = 0
                                // + (300 - 200) / 2 = 50.
                                image.Source = bitmap;
                                double Yper = image.Source.Height;
                                double Yper1 = (myRectangle.Height * 100) / Yper;
                                double NewWidth = (int)image.Source.Width * Yper1 / 100;
                                int csWidth = myRectangle.Width;
                                myRectangle.Width = (int)NewWidth;
                                myRectangle.X = myRectangle.Left + (int)((csWidth - NewWidth) / 2);
                                g.DrawImage(img, myRectangle, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
