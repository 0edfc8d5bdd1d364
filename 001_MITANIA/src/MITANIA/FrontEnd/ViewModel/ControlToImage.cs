using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Pictures of controls for saving and printing, and the compression of image bytes kept in the
    /// database.
    /// </summary>
    public class ControlToImage
    {
        /// <summary>
        /// Renders the control at its own size (96 dpi). A control that has never been laid out,
        /// such as an Image made in code, is laid out at its Width and Height first.
        /// </summary>
        public static ImageSource GetImageOfControl(FrameworkElement control)
        {
            if (control.ActualWidth == 0 || control.ActualHeight == 0)
            {
                control.Measure(new Size(control.Width, control.Height));
                control.Arrange(new Rect(control.DesiredSize));
            }
            int width = (int)Math.Ceiling(control.ActualWidth);
            int height = (int)Math.Ceiling(control.ActualHeight);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
                dc.DrawRectangle(new VisualBrush(control), null, new Rect(0, 0, width, height));
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(width, 1), Math.Max(height, 1), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        public static byte[] Compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                    zip.Write(data, 0, data.Length);
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
