/*
 * Renders the card designer's WPF canvases onto a System.Drawing print page, one card side per
 * PrintPage call. The shared pd_pages field picks the side, and PrintType together with
 * HasMorePages turns a front-and-back job into two calls. Each visible canvas child is matched by
 * its exact type and redrawn by its own branch. That branch loads position, size and rotation into
 * shared fields, sets a rotation matrix about the control's centre, and draws text, a logo, a
 * barcode, a photo or a shape. After the elements, a side may fill magnetic-stripe track templates
 * from PropertyDataTable and DEntry and send them to the printer. Unregistered copies also get a
 * Demo mark.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MITANIA.FrontEnd.Common;
using DalnoTia.Utilities;
using Net.ConnectCode;
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.Model;
using WpfCap;
using Application = System.Windows.Application;
using Border = System.Windows.Controls.Border;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using Color = System.Drawing.Color;
using ColorConverter = System.Drawing.ColorConverter;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Pen = System.Drawing.Pen;
using Point = System.Drawing.Point;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        #region "Print Document"

        /// <summary>
        /// Handles one PrintPage event and draws one side of the card. pd_pages picks the side: 0
        /// is the front and 1 is the back. When PrintType is "Both", the front sets HasMorePages so
        /// the spooler calls this handler again for the back. Unless the copy is registered, every
        /// page also gets a "Demo" mark at the end.
        /// </summary>
        private void Print_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // br is declared outside the try so the watermark code after the catch can reach it.
            // It is assigned only once, to the shared black system brush, just before the Demo
            // text is drawn.
            Brush br;
            // This outer try wraps both sides and their magnetic encoding. HasMorePages keeps
            // whatever was set before an exception. A front page that fails after asking for the
            // back still gets a second call, and that call draws the back because pd_pages is
            // already 1.
            try
            {
                // Both offsets are cleared on every page so a previous page's centring never
                // carries over. leftmargin is added to every X and topmargin to every Y.
                leftmargin = 0.0;
                topmargin = 0.0;
                // The drawing area starts at the canvas size in canvas units. The branches below
                // may replace one side with the printable area, and that replacement is what
                // produces a centring offset.
                var imgwidth = (float) FrontCanvas.Width;
                // These two sizes are used only for the front background rectangle and for the
                // centring margins. The back side never reads them. It sizes its background from
                // the front canvas's actual laid-out size instead.
                var imghieght = (float) FrontCanvas.Height;
                // If anything in the size or margin logic throws, the empty catch leaves both
                // margins at zero and the side still prints, placed at the page origin. A null
                // PrinterName in the ToLower calls is one such case.
                try
                {
                    // PrintableArea is measured in hundredths of an inch, the unit a print
                    // Graphics uses by default. Every test below compares it directly with canvas
                    // sizes in WPF units, so one unit of each is treated as the same length.
                    var area = e.PageSettings.PrintableArea;
                    // Only the Width < Height (portrait) branch can set imghieght to the
                    // printable-area height. Every other path leaves both sizes equal to one
                    // canvas side.
                    if (FrontCanvas.Width < (float) FrontCanvas.Height)
                    {
                        // The repeated Width < Height test is always true inside the outer
                        // portrait test. For a portrait canvas, only this inner block sets the two
                        // sizes.
                        if (FrontCanvas.Width < FrontCanvas.Height)
                        {
                            area = e.PageSettings.PrintableArea;
                            // Example: canvas height 325 and printable height 345 give imghieght
                            // 345. The centring check further down then yields topmargin
                            // (345 - 325) / 2 = 10.
                            if (area.Height > (float) FrontCanvas.Height)
                            {
                                area = e.PageSettings.PrintableArea;
                                // imghieght takes the printable height only when that height is
                                // strictly larger than the canvas height. Equal sizes fall to the
                                // else branch, which keeps the canvas height, so no vertical
                                // offset appears.
                                imghieght = area.Height;
                            }
                            else
                            {
                                // When the printable height does not exceed the canvas height,
                                // imghieght equals the canvas height. The centring check further
                                // down then adds no vertical offset, and the elements start at
                                // their canvas Y values.
                                imghieght = (float) FrontCanvas.Height;
                            }

                            area = e.PageSettings.PrintableArea;
                            // Both outcomes of this width test set imgwidth to the canvas width. A
                            // portrait canvas therefore never gets a horizontal offset, however
                            // wide the printable area is.
                            if (area.Width > (float) FrontCanvas.Width)
                            {
                                area = e.PageSettings.PrintableArea;
                                imgwidth = (float) FrontCanvas.Width;
                            }
                            else
                            {
                                imgwidth = (float) FrontCanvas.Width;
                            }
                        }
                        else
                        {
                            area = e.PageSettings.PrintableArea;
                            if (area.Width > (float) FrontCanvas.Height)
                            {
                                area = e.PageSettings.PrintableArea;
                                imghieght = (float) FrontCanvas.Width;
                            }
                            else
                            {
                                imghieght = (float) FrontCanvas.Height;
                            }

                            area = e.PageSettings.PrintableArea;
                            if (area.Height > (float) FrontCanvas.Width)
                            {
                                area = e.PageSettings.PrintableArea;
                                imgwidth = (float) FrontCanvas.Width;
                            }
                            else
                            {
                                imgwidth = (float) FrontCanvas.Width;
                            }
                        }
                    }
                    else
                    {
                        // This branch is reached only when Width >= Height, so the inner test is
                        // false here and its else branch runs.
                        if (FrontCanvas.Width < FrontCanvas.Height)
                        {
                            area = e.PageSettings.PrintableArea;
                            if (area.Width > (float) FrontCanvas.Height)
                            {
                                area = e.PageSettings.PrintableArea;
                                imghieght = (float) FrontCanvas.Width;
                            }
                            else
                            {
                                imghieght = (float) FrontCanvas.Height;
                            }

                            area = e.PageSettings.PrintableArea;
                            if (area.Height > (float) FrontCanvas.Width)
                            {
                                area = e.PageSettings.PrintableArea;
                                imgwidth = (float) FrontCanvas.Height;
                            }
                            else
                            {
                                imgwidth = (float) FrontCanvas.Width;
                            }
                        }
                        else
                        {
                            // Both results in this branch equal the canvas size, so a landscape
                            // canvas gets no centring offset.
                            area = e.PageSettings.PrintableArea;
                            if (area.Height > (float) FrontCanvas.Height)
                            {
                                area = e.PageSettings.PrintableArea;
                                imghieght = (float) FrontCanvas.Height;
                            }
                            else
                            {
                                imghieght = (float) FrontCanvas.Height;
                            }

                            area = e.PageSettings.PrintableArea;
                            if (area.Width > (float) FrontCanvas.Width)
                            {
                                area = e.PageSettings.PrintableArea;
                                imgwidth = (float) FrontCanvas.Width;
                            }
                            else
                            {
                                imgwidth = (float) FrontCanvas.Width;
                            }
                        }
                    }

                    // Printer names starting with "pcid" or "xps" skip centring and print at the
                    // canvas origin. PrinterName is read here before it is reset to docprinter
                    // below, so this test uses the value left by the caller or by the previous
                    // page.
                    if ((!PrinterName.ToLower().StartsWith("pcid")) && (!PrinterName.ToLower().StartsWith("xps")))
                    {
                        // Example: imgwidth 360 on a 340-wide canvas gives leftmargin 10. The
                        // offset is half of the spare space, so the layout sits centred on the
                        // printable area.
                        if (imgwidth > (float) FrontCanvas.Width)
                        {
                            leftmargin = (imgwidth - (float) FrontCanvas.Width) / 2;
                        }

                        if (imghieght > (float) FrontCanvas.Height)
                        {
                            // topmargin moves every element on this side down, but it is not
                            // applied to the front background rectangle, which always starts at
                            // the page origin. Example: a topmargin of 10 shifts each control 10
                            // units lower while the background stays at (0, 0) and grows by the
                            // same 10 through imghieght.
                            topmargin = (imghieght - (float) FrontCanvas.Height) / 2;
                        }
                    }
                }
                catch
                {
                }

                // PrinterName is reset after the centring test. A change to docprinter only
                // affects the test from the next page on.
                PrinterName = docprinter;
                // Back-only jobs jump straight to page 1, so the front is never drawn for them.
                if (PrintType.Equals("Back"))
                {
                    // pd_pages is a shared field, so a Back job leaves it at 1 once this line
                    // runs. This handler never sets it back to 0, and any later call therefore
                    // draws the back unless the value is changed before that call.
                    pd_pages = 1;
                }

                // A pd_pages value other than 0 or 1 skips both sides. Nothing is drawn except the
                // possible Demo mark, and HasMorePages keeps its default of false, so the job ends
                // after this page.
                if (pd_pages == 0)
                {
                    #region "Page 0"

                    // color is set to white for each front page and is replaced only by a solid
                    // canvas background. It is later passed to the logo and photo helpers, so with
                    // an image background those helpers receive white.
                    color = Color.White;
                    // The extra pixel on each side keeps the background reaching the edge after
                    // the float-to-int truncation.
                    backgroundRect = new Rectangle(0, 0, (int) imgwidth + 1, (int) imghieght + 1);
                    // The type is compared exactly, so only ImageBrush and SolidColorBrush
                    // backgrounds are drawn. Any other brush type leaves the area under the
                    // elements unpainted. A null Background throws here, and the outer catch ends
                    // the side with a message.
                    if (FrontCanvas.Background.GetType() == typeof (ImageBrush))
                    {
                        // The WPF image is re-encoded as GIF into memory so System.Drawing can
                        // load it as a Bitmap. GIF encoding limits the background to a 256-colour
                        // palette.
                        using (var stream = new MemoryStream())
                        {
                            // A new encoder is created for each picture because a WPF
                            // BitmapEncoder can be saved only once. The be field keeps whichever
                            // encoder was used last on the page, and nothing reads it across
                            // elements.
                            be = new GifBitmapEncoder();
                            // The as cast gives null for an ImageSource that is not a
                            // BitmapSource, such as a DrawingImage. BitmapFrame.Create then
                            // throws, and the outer catch ends the side.
                            be.Frames.Add(BitmapFrame.Create(((ImageBrush) FrontCanvas.Background).ImageSource as BitmapSource));
                            // Save writes the whole single-frame GIF into the memory stream. The
                            // GDI+ Bitmap below decodes it back from that stream.
                            be.Save(stream);

                            // The Bitmap is disposed before the stream because its using block is
                            // nested inside the stream's block. GDI+ keeps reading a stream-backed
                            // image for its whole lifetime, so the stream must stay open that
                            // long.
                            using (var imgsource = new Bitmap(stream))
                            {
                                // DrawImage into a Rectangle scales the picture to that box. The
                                // background is therefore stretched to imgwidth plus one by
                                // imghieght plus one, without keeping its aspect ratio.
                                e.Graphics.DrawImage(imgsource, backgroundRect);
                            }
                        }
                    }
                    else if (FrontCanvas.Background.GetType() == typeof (SolidColorBrush))
                    {
                        // SolidColorBrush.ToString gives the colour as "#AARRGGBB", which FromHtml
                        // reads with its alpha channel. The brush's Opacity is not part of that
                        // text, so a brush faded through Opacity prints at full strength.
                        color = ColorTranslator.FromHtml(FrontCanvas.Background.ToString());
                        // A solid background of exactly this ARGB value is left unpainted. Every
                        // other solid colour is filled across backgroundRect.
                        if (!(color.ToString().Equals("Color [A=255, R=196, G=189, B=151]")))
                            e.Graphics.FillRegion(new SolidBrush(color), new Region(backgroundRect));
                    }

                    // Children are drawn in collection order, so later elements print over earlier
                    // ones, as on screen. Hidden elements are skipped.
                    var pageChildren = FrontCanvas.Children.Cast<FrameworkElement>()
                        .Where(x => x.Visibility == Visibility.Visible);
                    // The children are cast to FrameworkElement while they are enumerated, outside
                    // the per-element try. A child that is not a FrameworkElement therefore throws
                    // from the loop itself and ends the whole side through the outer catch. Each
                    // branch below compares the exact runtime type, so a subclass of a listed type
                    // matches no branch and is not printed.
                    foreach (FrameworkElement element in pageChildren)
                    {
                        // Each element has its own try, so a failure in one control drops only
                        // that control and the rest of the card still prints.
                        try
                        {
                            // backgroundRect is set for every element but not used by the branches below.
                            // The background fill above has already used it.
                            backgroundRect = new Rectangle(0, 0, (int) element.ActualWidth, (int) element.ActualHeight);
                            // dest is local to one element. Each branch that needs it assigns it
                            // before use, so no box from an earlier element can leak into this
                            // one.
                            Rectangle dest;
                            // The branches form one else-if chain of exact type tests, so at most
                            // one of them runs for an element. An element of any unlisted type
                            // passes through silently and only the transform reset below runs.
                            if (element.GetType() == typeof (DesignControl))
                            {
                                // Anti-aliased text hinting stays set on the Graphics for all
                                // later elements on this page, not just this control.
                                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                                // Layout positions come from Canvas.Left/Top, so every element
                                // must have both set. Canvas.GetLeft returns NaN when Left is
                                // unset, and the casts and rectangles below then carry NaN.
                                ctrX = (float) Canvas.GetLeft(element);
                                // ctrX, ctrY, ctrWidth and ctrHeight are fields shared by every
                                // branch. Each branch sets them for its own element before
                                // drawing, so after the loop they hold the box of the last element
                                // that reached this point.
                                ctrY = (float) Canvas.GetTop(element);
                                // The margins are added after the canvas position is read, so ctrX
                                // and ctrY are page coordinates. Every branch adds the margins in
                                // the same way, which keeps all elements on a side shifted
                                // together.
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                // DesignControl uses Width and Height, not ActualWidth and
                                // ActualHeight, so it prints at its set size. A control whose size
                                // comes only from layout has NaN here, and every rectangle built
                                // from it carries NaN.
                                ctrWidth = (float) element.Width;
                                ctrHeight = (float) element.Height;
                                // drawRect is a shared field that the text path later insets and
                                // grows. It is rebuilt here from the plain control box so no
                                // change made for an earlier text control remains.
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                try
                                {
                                    // If the render transform is not a RotateTransform, rt keeps
                                    // the previous element's rotation. This control is then drawn
                                    // with that angle.
                                    rt = (RotateTransform) element.RenderTransform;
                                }
                                catch (Exception ex)
                                {
                                }

                                // Background is read through a Control cast. A null Background
                                // throws here, the per-element catch drops the control, and none
                                // of it prints.
                                if (((Control) element).Background.GetType() == typeof (ImageBrush))
                                {
                                    // Failures in the logo path are swallowed by this empty catch
                                    // and by the one nested inside it. A missing or unreadable
                                    // logo leaves a gap on the card and shows no message.
                                    try
                                    {
                                        // Backgrounds with a .jpg, .png, .gif or .tif path go to
                                        // DrawLogoJpg. The extension test is case-insensitive. Any
                                        // other value is rendered by snapshotting the control
                                        // itself.
                                        if ((((DesignControl) element).BackgroundImage.ToString().ToLower().EndsWith(
                                            ".jpg"))
                                            || (((DesignControl) element).BackgroundImage.ToString().ToLower()
                                                .EndsWith(
                                                    ".png")) ||
                                            (((DesignControl) element).BackgroundImage.ToString().ToLower().EndsWith(
                                                ".gif"))
                                            || (((DesignControl) element).BackgroundImage.ToString().ToLower().EndsWith(
                                                ".tif")))
                                        {
                                            // DrawLogoJpg gets the print Graphics, the
                                            // margin-adjusted box, the current rotation and the
                                            // page colour. This branch sets no transform and draws
                                            // nothing else for the control. The reset after the
                                            // control still runs afterwards.
                                            ImagePrint.DrawLogoJpg((DesignControl) element, e.Graphics, ctrX, ctrY,
                                                ctrWidth,
                                                ctrHeight, rt, color);
                                        }
                                        else
                                        {
                                            // This inner try covers the whole snapshot path. A
                                            // failure in loading, resizing, encoding or cropping
                                            // drops only this control and lets the rest of the
                                            // card print.
                                            try
                                            {
                                                // es must outlive the Bitmap decoded from it, which
                                                // is why the Bitmap's using block sits inside this
                                                // one. A GDI+ image built from a stream keeps
                                                // reading that stream until the image is disposed.
                                                using (var es = new MemoryStream())
                                                {
                                                    be = new GifBitmapEncoder();
                                                    var image = new BitmapImage();
                                                    image.CacheOption = BitmapCacheOption.OnLoad;
                                                    // A background that is an existing file path is
                                                    // loaded fully into memory (OnLoad) and frozen, so
                                                    // the file is not held open while printing.
                                                    if (File.Exists(((DesignControl) element).BackgroundImage))
                                                    {
                                                        // UriSource can only be set between BeginInit and
                                                        // EndInit. The cache option set before BeginInit is
                                                        // set again inside, with the same value.
                                                        image.BeginInit();
                                                        image.CacheOption = BitmapCacheOption.OnLoad;
                                                        // new Uri on a rooted path gives a file URI. A
                                                        // relative path that File.Exists accepts makes the
                                                        // Uri constructor throw, and the control is then
                                                        // dropped by the catch.
                                                        image.UriSource =
                                                            new Uri(((DesignControl) element).BackgroundImage);
                                                        image.EndInit();
                                                        image.Freeze();
                                                        // imgdest is a shared Image field. Setting its
                                                        // Source here is what the last stretch branch
                                                        // further down reads to get the picture's own width
                                                        // and height.
                                                        imgdest.Source = image;
                                                        // The on-screen control is resized to the image's
                                                        // pixel size before the snapshot. This changes the
                                                        // live layout as well as the printout.
                                                        element.Height = image.PixelHeight;
                                                        element.Width = image.PixelWidth;
                                                        // The GIF frame comes from the snapshot that
                                                        // ControlToImage returns for the resized control,
                                                        // cast to BitmapSource. A null snapshot makes
                                                        // BitmapFrame.Create throw, and the control is
                                                        // dropped.
                                                        be.Frames.Add(
                                                            BitmapFrame.Create(
                                                                ControlToImage.GetImageOfControl(element) as
                                                                    BitmapSource));
                                                    }
                                                    else
                                                    {
                                                        // When the background is not a file, the logo is
                                                        // looked up by the last '_' segment of the control
                                                        // name.
                                                        image = ImagePrint.SelectLogoImg(
                                                            element.Name.Split('_')[element.Name.Split('_').Length - 1]);
                                                        // If no logo is found, no frame is added. Saving an
                                                        // encoder with no frames fails, and the catch at the
                                                        // end of this block then drops the element.
                                                        if (image != null)
                                                        {
                                                            // As in the file branch, the control is resized to
                                                            // the logo's pixel size before its snapshot is
                                                            // taken. This also changes the control's size on
                                                            // screen.
                                                            element.Height = image.PixelHeight;
                                                            element.Width = image.PixelWidth;
                                                            be.Frames.Add(BitmapFrame.Create(
                                                                ControlToImage.GetImageOfControl(element) as
                                                                    BitmapSource));
                                                        }
                                                    }

                                                    be.Save(es);
                                                    // img is the decoded GIF snapshot. Its pixel size,
                                                    // not the control's layout size, sets the source
                                                    // rectangles the stretch modes below cut from.
                                                    using (var img = new Bitmap(es))
                                                    {
                                                        using (var zoomimg = new Bitmap(img.Width, img.Height))
                                                        {
                                                            // dest truncates each float to a whole unit.
                                                            // Example: ctrX 10.7, ctrY 4.2 and a size of 51.9 by
                                                            // 20.5 give dest (10, 4, 51, 20).
                                                            dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth,
                                                                (int) ctrHeight);
                                                            // Rotation is about the control's centre, cut to
                                                            // whole pixels. Example: ctrX 10.7 and ctrWidth 51
                                                            // give a pivot X of (int)(36.2) = 36.
                                                            matrix = new System.Drawing.Drawing2D.Matrix();
                                                            matrix.RotateAt((float) rt.Angle,
                                                                new PointF((int) (ctrX + (ctrWidth/2)),
                                                                    (int) (ctrY + (ctrHeight/2))));
                                                            // The new matrix replaces whatever transform the
                                                            // Graphics held. It stays in force for the stretch
                                                            // drawing below and is cleared by the reset after
                                                            // the control.
                                                            e.Graphics.Transform = matrix;
                                                            // The snapshot is copied into a fresh bitmap of the
                                                            // same size, so the crops below work on a plain GDI+
                                                            // bitmap.
                                                            using (var graph = Graphics.FromImage(zoomimg))
                                                            {
                                                                graph.DrawImage(img, new Point(0, 0));
                                                            }

                                                            // The third '_' segment of the control name selects
                                                            // the stretch mode. A name with fewer than three
                                                            // segments throws, and the element is skipped.
                                                            var stretchMode = element.Name.Split('_')[2];
                                                            // "None" crops the centre of the image at 1:1.
                                                            // Example: a 200x100 image with a 80x40 dest takes
                                                            // source (60, 30, 80, 40).
                                                            if (stretchMode.Equals("None"))
                                                                e.Graphics.DrawImage(zoomimg, dest,
                                                                    new Rectangle(zoomimg.Width/2 - dest.Width/2,
                                                                        zoomimg.Height/2 - dest.Height/2, dest.Width,
                                                                        dest.Height), GraphicsUnit.Pixel);
                                                            else if (stretchMode.Equals("Fill"))
                                                            {
                                                                // "Fill" scales the whole image into dest and
                                                                // ignores aspect ratio.
                                                                var dest1 = new Rectangle((int) ctrX, (int) ctrY,
                                                                    (int) ctrWidth, (int) ctrHeight);
                                                                var source1 = new Rectangle(0, 0, zoomimg.Width,
                                                                    zoomimg.Height);
                                                                // Fill maps every source pixel into the control box.
                                                                // Example: a 200x100 snapshot drawn into a 50x50 box
                                                                // is scaled to a quarter of its width and half of
                                                                // its height.
                                                                e.Graphics.DrawImage(zoomimg, dest1, source1,
                                                                    GraphicsUnit.Pixel);
                                                            }
                                                            else if (stretchMode.Equals("UniformToFill"))
                                                            {
                                                                // For a wide dest, the width is matched and rows are
                                                                // cut from the middle. All the percentages are
                                                                // integer arithmetic.
                                                                if (dest.Width > dest.Height)
                                                                {
                                                                    // Example: dest 300x100 and image 200x150 give
                                                                    // percentin 150, newwidth 225 and cutwidth 150.
                                                                    // Since 100 < 225, cutper1 is 44 and cutwidth is 66,
                                                                    // so source rows 42..108 are used.
                                                                    var percentin = dest.Width*100/zoomimg.Width;
                                                                    var newwidth = zoomimg.Height*percentin/100;
                                                                    var cutwidth = zoomimg.Height;
                                                                    // When the scaled height fits inside dest, the whole
                                                                    // image height is used and the picture is stretched
                                                                    // vertically to fill dest. Example: dest 300x100 and
                                                                    // image 300x50 give percentin 100 and newwidth 50,
                                                                    // so all 50 rows are drawn into 100.
                                                                    if (dest.Height < newwidth)
                                                                    {
                                                                        // cutper1 is the whole-number percentage of the
                                                                        // scaled height that fits in dest, and cutwidth
                                                                        // turns it back into source rows. Both steps round
                                                                        // down, so the band can be a few rows narrower than
                                                                        // exact scaling would give.
                                                                        var cutper1 = dest.Height*100/newwidth;
                                                                        cutwidth = zoomimg.Height*cutper1/100;
                                                                    }

                                                                    // The cut band is centred vertically. It starts at
                                                                    // half the image height minus half the band and
                                                                    // spans the full image width.
                                                                    e.Graphics.DrawImage(zoomimg, dest,
                                                                        new Rectangle(0,
                                                                            zoomimg.Height/2 - cutwidth/2,
                                                                            zoomimg.Width, cutwidth), GraphicsUnit.Pixel);
                                                                }
                                                                else if (dest.Width < dest.Height)
                                                                {
                                                                    // For a tall dest, the height is matched and columns
                                                                    // are cut from the middle. This is the mirror of the
                                                                    // wide case.
                                                                    var percentin = dest.Height*100/zoomimg.Height;
                                                                    // Example: dest 100x300 and image 150x200 give
                                                                    // percentin 150, newwidth 225 and cutwidth 150.
                                                                    // Since 100 < 225, cutper1 is 44 and cutwidth is 66,
                                                                    // so source columns 42..108 are used.
                                                                    var newwidth = zoomimg.Width*percentin/100;
                                                                    var cutwidth = zoomimg.Width;
                                                                    if (dest.Width < newwidth)
                                                                    {
                                                                        var cutper1 = dest.Width*100/newwidth;
                                                                        cutwidth = zoomimg.Width*cutper1/100;
                                                                    }

                                                                    // The cut band is centred horizontally and keeps the
                                                                    // full image height, so the picture fills dest top
                                                                    // to bottom.
                                                                    e.Graphics.DrawImage(zoomimg, dest,
                                                                        new Rectangle(
                                                                            zoomimg.Width/2 - cutwidth/2, 0,
                                                                            cutwidth, zoomimg.Height),
                                                                        GraphicsUnit.Pixel);
                                                                }
                                                                else
                                                                {
                                                                    // A square dest gets the whole image, stretched to
                                                                    // fit.
                                                                    e.Graphics.DrawImage(zoomimg, dest,
                                                                        new Rectangle(0, 0, zoomimg.Width,
                                                                            zoomimg.Height),
                                                                        GraphicsUnit.Pixel);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Any other mode keeps the aspect ratio by height
                                                                // and centres horizontally. Example: a 200x150
                                                                // source in dest 300x100 gives newwidth
                                                                // 200*(100*100/150)/100 = 133.3. X then moves right
                                                                // by (300 - 133.3)/2, truncated to 83.
                                                                imgdest.Source = image;
                                                                // image here is the BitmapImage set above. When it
                                                                // is null, reading Source.Height throws and the
                                                                // element is skipped.
                                                                var oriheight = imgdest.Source.Height;
                                                                // oriheight is a double, so this division is
                                                                // floating point, and only the cast of the picture
                                                                // width truncates. Example: a picture 120.6 wide and
                                                                // 60 high in a 40-high dest gives 120 * (4000 / 60)
                                                                // / 100 = 80.
                                                                var newwidth = ((int) imgdest.Source.Width*
                                                                                (dest.Height*100/oriheight)/100);
                                                                // stx keeps the original dest width. The next line
                                                                // overwrites dest.Width, and the centring shift
                                                                // still needs the old value.
                                                                var stx = dest.Width;
                                                                dest.Width = (int) newwidth;
                                                                // dest.Left equals dest.X at this point, so X moves
                                                                // right by half the spare width. A picture wider
                                                                // than dest gives a negative shift, and the drawing
                                                                // then extends past both sides of the control.
                                                                dest.X = dest.Left + (int) ((stx - newwidth)/2);
                                                                // The whole copied snapshot is drawn into the
                                                                // adjusted dest. Its height fills dest, and its
                                                                // width becomes newwidth.
                                                                e.Graphics.DrawImage(zoomimg, dest, 0, 0, zoomimg.Width,
                                                                    zoomimg.Height, GraphicsUnit.Pixel);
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
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                else
                                {
                                    // Brush ToString gives "#AARRGGBB", which
                                    // ColorTranslator.FromHtml reads with alpha.
                                    colBack = ColorTranslator.FromHtml(((Control) element).Background.ToString());
                                    // The foreground colour is read from the brush text in the
                                    // same "#AARRGGBB" form. It becomes sbFore, the brush that
                                    // DrawString uses for the text below.
                                    colFront = ColorTranslator.FromHtml(((Control) element).Foreground.ToString());
                                    // sbBack fills the text box before any text is drawn. Its
                                    // alpha is kept, so a transparent control background such as
                                    // "#00FFFFFF" paints nothing and leaves the page colour
                                    // showing.
                                    sbBack = new SolidBrush(colBack);
                                    sbFore = new SolidBrush(colFront);
                                    // For Arial Black the WPF weight is ignored and Regular is
                                    // used. Size is in pixels to match WPF device-independent
                                    // units. Charset 1 is the default charset.
                                    drawFont = !(((Control) element).FontFamily.ToString().Contains("Arial Black"))
                                        ? new Font(((Control) element).FontFamily.ToString(),
                                            (float) ((Control) element).FontSize,
                                            GetFontStyle(((Control) element).FontWeight), GraphicsUnit.Pixel, 1)
                                        : new Font(((Control) element).FontFamily.ToString(),
                                            (float) ((Control) element).FontSize,
                                            FontStyle.Regular, GraphicsUnit.Pixel, 1);
                                    // WPF italic is a separate property, so it is applied after
                                    // the decoration lookup.
                                    var font_italic = false;
                                    if (((Control) element).FontStyle.ToString().Equals("Italic")) font_italic = true;
                                    // sFormat ends up as the shared GenericDefault instance. The
                                    // alignment settings below are written onto that shared
                                    // object.
                                    sFormat = StringFormat.GenericDefault;
                                    try
                                    {
                                        // The text-decoration setting is looked up by the second
                                        // '_' segment of the control name. If the lookup fails,
                                        // the font keeps only its weight.
                                        var decoration = DEntry.SelectPropertyValue("TextDecorations",
                                            element.Name.Split('_')[1]);
                                        // Decorations are matched by exact text. A stored value
                                        // that combines Underline and Strikethrough, or that
                                        // differs in case, adds neither style.
                                        if (decoration.Equals("Underline"))
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Underline);
                                        // drawFont.Bold is true only when the weight has already
                                        // given a bold style. OR-ing Bold in again leaves the
                                        // style as it was and only builds an equal new Font.
                                        if (drawFont.Bold)
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Bold);
                                        if (decoration.Equals("Strikethrough"))
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Strikeout);
                                        // Italic is added last, after the decorations and the
                                        // weight. The final style can hold any mix of Bold,
                                        // Italic, Underline and Strikeout.
                                        if (font_italic)
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Italic);
                                    }
                                    catch
                                    {
                                    }

                                    // The border thickness is compared as the text "0". Any other
                                    // value, fractional ones included, shrinks the text area by
                                    // the Left thickness on all four sides. Example: thickness 2
                                    // on an 100x30 box gives (x+2, y+2, 96x26).
                                    if (!((Control) element).BorderThickness.Left.ToString().Equals("0"))
                                    {
                                        drawRect.X = drawRect.X + (float) ((Control) element).BorderThickness.Left;
                                        drawRect.Y = drawRect.Y + (float) ((Control) element).BorderThickness.Left;
                                        drawRect.Width = drawRect.Width -
                                                         (float) (((Control) element).BorderThickness.Left*2);
                                        drawRect.Height = drawRect.Height -
                                                          (float) (((Control) element).BorderThickness.Left*2);
                                    }

                                    // This cast requires every DesignControl that reaches here to
                                    // be a TextBox. Any other kind throws and that element is
                                    // skipped.
                                    sFormat.Alignment = GetStringAlignment(((TextBox) element).TextAlignment);
                                    // GetStringAlignmentV turns the WPF vertical content alignment
                                    // into the StringFormat line alignment. This places the text
                                    // vertically within drawRect, while the horizontal alignment
                                    // above places it across.
                                    sFormat.LineAlignment =
                                        GetStringAlignmentV(((Control) element).VerticalContentAlignment);
                                    // The previous element's rotation is cleared before this
                                    // control's rotation about its own centre is applied.
                                    e.Graphics.ResetTransform();
                                    // A fresh matrix is built for each control, so RotateAt always
                                    // starts from the identity and never stacks on an earlier
                                    // control's rotation.
                                    matrix = new System.Drawing.Drawing2D.Matrix();
                                    // The pivot uses ctrX, ctrY, ctrWidth and ctrHeight, the
                                    // un-inset control box. The border inset applied to drawRect
                                    // therefore does not move the rotation centre.
                                    matrix.RotateAt((float) rt.Angle,
                                        new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                    e.Graphics.Transform = matrix;
                                    // The background is filled before the rectangle is grown
                                    // below, so a wider measured text can print past the coloured
                                    // box.
                                    e.Graphics.FillRectangle(sbBack, drawRect);
                                    // Single-line text grows the rectangle to the measured size
                                    // plus 2px so DrawString neither wraps nor clips it.
                                    // Measurement uses a 1x1 bitmap, not the printer Graphics.
                                    if (((TextBox) element).LineCount == 1)
                                    {
                                        using (var g = Graphics.FromImage(new Bitmap(1, 1)))
                                        {
                                            // MeasureString without a layout width measures the
                                            // text as one unwrapped run. Example: a measured width
                                            // of 120.4 in a 100-wide box sets drawRect.Width to
                                            // 122.4.
                                            var dwidth = g.MeasureString(((TextBox) element).Text,
                                                drawFont);
                                            var width = Convert.ToDouble(dwidth.Width);
                                            var height = Convert.ToDouble(dwidth.Height);
                                            if (width > drawRect.Width)
                                                drawRect.Width = ((float) width) + 2;
                                            // Height grows only for single-line text. A box taller
                                            // than the text keeps its height, so the vertical
                                            // alignment still has room to act.
                                            if (height > drawRect.Height)
                                                drawRect.Height = ((float) height) + 2;
                                        }
                                    }
                                    else
                                    {
                                        // For several lines, the widest line sets the width.
                                        // Height is left as laid out.
                                        for (var i = 0; i < ((TextBox) element).LineCount; i++)
                                        {
                                            // Each line is measured on its own, and GetLineText
                                            // includes the line's trailing line break. The widest
                                            // measurement sets the width.
                                            using (var g = Graphics.FromImage(new Bitmap(1, 1)))
                                            {
                                                var dwidth = g.MeasureString(((TextBox) element).GetLineText(i),
                                                    drawFont);
                                                var width = Convert.ToDouble(dwidth.Width);
                                                // Only widening is applied. A narrower line leaves
                                                // the width set by an earlier, wider line.
                                                if (width > drawRect.Width)
                                                    drawRect.Width = ((float) width) + 2;
                                            }
                                        }
                                    }

                                    // DrawString lays out the full Text, not line by line, inside
                                    // drawRect using the shared sFormat. It wraps at drawRect's
                                    // final width and clips at its final height.
                                    e.Graphics.DrawString(((TextBox) element).Text, drawFont, sbFore,
                                        drawRect, sFormat);
                                    try
                                    {
                                        // The border is tested again with the same text rule, so a
                                        // control whose thickness prints as "0" skips both the
                                        // inset above and the outline here.
                                        if (!((Control) element).BorderThickness.Left.ToString().Equals("0"))
                                        {
                                            // A null BorderBrush throws here, and the catch skips
                                            // only the outline while the text already drawn stays.
                                            var clr = ColorTranslator.FromHtml(((Control) element).BorderBrush.ToString());
                                            // Convert.ToInt64 of a fractional thickness such as
                                            // "1.5" throws. The catch then skips only the border
                                            // and keeps the text already drawn.
                                            var penWidth = Convert.ToInt64(((Control) element).BorderThickness.Left.ToString());
                                            // The Left thickness is used for all four sides of the
                                            // outline, whatever the other three sides are set to.
                                            var pen = new Pen(clr, penWidth);
                                            // Inset alignment keeps the border stroke inside the
                                            // control's bounds.
                                            pen.Alignment = PenAlignment.Inset;
                                            // The border uses the original, un-inset box at ctrX,
                                            // ctrY, not the grown text rectangle.
                                            dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                            // The outline is drawn while the control's rotation is
                                            // still set, so it turns with the text and its
                                            // background.
                                            e.Graphics.DrawRectangle(pen, dest);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // This reset runs for both the logo path and the text path. The
                                // common reset after the type tests repeats it for every element.
                                e.Graphics.ResetTransform();
                            }
                            else if (element.GetType() == typeof (TwoDBarcodePanel))
                            {
                                // Two-dimensional barcodes are taken as a PNG from the library
                                // control and stretched into ActualWidth by ActualHeight.
                                using (var stream = new MemoryStream())
                                {
                                    ((TwoDBarcodePanel) element).txBarcodeControl1.SaveImage(stream,
                                        System.Drawing.Imaging.ImageFormat.Png);
                                    // The position is read only after SaveImage. A failing save
                                    // leaves ctrX and the other shared box fields with the
                                    // previous element's values, and this element is dropped.
                                    ctrX = (float) Canvas.GetLeft(element);
                                    ctrY = (float) Canvas.GetTop(element);
                                    ctrX += (float) leftmargin;
                                    ctrY += (float) topmargin;
                                    // The 2D barcode uses ActualWidth and ActualHeight, so it
                                    // prints at its laid-out size rather than at any set Width and
                                    // Height.
                                    ctrWidth = (float) element.ActualWidth;
                                    ctrHeight = (float) element.ActualHeight;
                                    drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                    // Here, unlike DesignControl, a non-RotateTransform throws and
                                    // the element is dropped rather than reusing the previous
                                    // angle.
                                    rt = (RotateTransform) element.RenderTransform;
                                    // The pivot is the centre of the laid-out box, truncated to
                                    // whole units. Example: ctrX 20, ActualWidth 45 gives a pivot
                                    // X of (int)42.5 = 42.
                                    matrix = new System.Drawing.Drawing2D.Matrix();
                                    matrix.RotateAt((float) rt.Angle,
                                        new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                    e.Graphics.Transform = matrix;
                                    using (var img = new Bitmap(stream))
                                    {
                                        // The PNG is stretched to drawRect without keeping its
                                        // aspect ratio. The rotation set above stays until the
                                        // reset after the type tests.
                                        e.Graphics.DrawImage(img, drawRect);
                                    }
                                }
                            }
                            else if (element.GetType() == typeof (StackPanel))
                            {
                                // This is a new default Border used only for its colour and
                                // thickness. Its Left thickness is 0, so the pen width below is 0
                                // * 2.
                                var activeBorder = new Border();
                                activeBorder.BorderBrush = System.Windows.Media.Brushes.White;
                                // The StackPanel's first child must be a BarcodePanel. Its
                                // settings come from the attached CtrPCollection and are found by
                                // ActualPropertyName.
                                var bcp = (BarcodePanel) ((Panel) element).Children[0];
                                // GetDefaultView returns a view over the attached CtrPCollection
                                // value, and its SourceCollection is searched by
                                // ActualPropertyName for each barcode setting. If the attached
                                // value is null, the view is null and the first lookup throws,
                                // after the outline has already been drawn.
                                var rControlInstances = CollectionViewSource.GetDefaultView(
                                    element.GetValue(DragDropViewModel.CtrPCollection));
                                // The StackPanel's position comes from its own Canvas.Left and
                                // Canvas.Top plus the margins. Its size comes from the inner panel
                                // two lines below.
                                ctrX = (float) Canvas.GetLeft(element);
                                ctrY = (float) Canvas.GetTop(element);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                // The size is taken from the inner BarcodePanel, not from the
                                // StackPanel. Other children of the StackPanel add nothing to the
                                // printed box.
                                ctrWidth = (float) bcp.ActualWidth;
                                ctrHeight = (float) bcp.ActualHeight;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                // The image is read into tmpbitmp, but the barcode below is
                                // generated from bcp.Data instead.
                                var tmpbitmp = (BitmapImage) ((ImageBrush) bcp.Background).ImageSource;
                                dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                var dest1 = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                var pen =
                                    new Pen(ColorTranslator.FromHtml(activeBorder.BorderBrush.ToString()),
                                        Convert.ToInt64(activeBorder.BorderThickness.Left.ToString())*2);
                                // The outline is drawn before the rotation is set, so it is always
                                // axis-aligned.
                                e.Graphics.DrawRectangle(pen, dest1);
                                // A StackPanel whose render transform is not a RotateTransform
                                // throws here. The outline is already on the page by then, so only
                                // the outline prints.
                                rt = (RotateTransform) element.RenderTransform;
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                colBack = ColorTranslator.FromHtml("#FFFFFF");
                                sbBack = new SolidBrush(colBack);
                                // A new BarcodeControl is made each time this element prints, so
                                // no setting carries over from another barcode. Only Data comes
                                // from the on-screen panel, and every other setting comes from the
                                // collection lookups.
                                var barCodeControl1 = new BarcodeControl();
                                barCodeControl1.Data = bcp.Data;
                                // ExtendedStyle starts as Yes, and the drawing block below sets it
                                // to No before anything is drawn.
                                barCodeControl1.ExtendedStyle = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes;
                                // Each lookup casts the found ControlViewModel to its concrete
                                // item type. An entry of another type throws and drops the
                                // element, while a missing entry keeps the library default.
                                var crlinstsnce =
                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("CheckDigit"));
                                // Only the exact text "Yes" turns the check digit on. Any other
                                // stored value, including "yes", sets it to No.
                                if (crlinstsnce != null)
                                    barCodeControl1.CheckDigit = (((ComboItem) crlinstsnce).ComboValue.Equals("Yes")
                                        ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                        : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No);
                                crlinstsnce =
                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("BarCodeFontFamily"));
                                // FontName is set straight from the stored combo text. A missing
                                // entry keeps the library's own default.
                                if (crlinstsnce != null) barCodeControl1.FontName = ((ComboItem) crlinstsnce).ComboValue;
                                crlinstsnce =
                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("CheckDigit"));
                                if (crlinstsnce != null)
                                    barCodeControl1.CheckDigit = (((ComboItem) crlinstsnce).ComboValue.Equals("Yes")
                                        ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                        : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No);
                                {
                                    // The barcode is rendered at three times the control size and
                                    // then scaled down into it, which keeps the bars sharp.
                                    // Example: 100x40 renders at 300x120.
                                    using (var cb1 = new Bitmap((int) ctrWidth*3, (int) ctrHeight*3))
                                    {
                                        // The EAN setting is read inside the bitmap's using block
                                        // but before any drawing, so it applies to the DrawBarcode
                                        // call below.
                                        crlinstsnce =
                                            rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                .FirstOrDefault(m => m.ActualPropertyName.Equals("EAN"));
                                        // An unknown EAN value leaves the library default in
                                        // place.
                                        if (crlinstsnce != null)
                                        {
                                            // EAN values are matched by exact text. A value that
                                            // matches none of the four, including a different
                                            // case, keeps the library default.
                                            if (((ComboItem) crlinstsnce).ComboValue.Equals("ISBN13"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISBN13;
                                            else if (((ComboItem) crlinstsnce).ComboValue.Equals("None"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.None;
                                            else if (((ComboItem) crlinstsnce).ComboValue.Equals("ISBN"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISBN;
                                            else if (((ComboItem) crlinstsnce).ComboValue.Equals("ISSN"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISSN;
                                        }

                                        // The Graphics on cb1 is disposed before cb1 is drawn onto
                                        // the page, so all barcode drawing into the bitmap is
                                        // finished first.
                                        using (var gg = Graphics.FromImage(cb1))
                                        {
                                            barCodeControl1.ExtendedStyle = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;
                                            // For a rotated barcode the library draws the
                                            // human-readable text, so it turns with the bars. For
                                            // an unrotated barcode the text is drawn by hand
                                            // further down.
                                            if (((int) rt.Angle != 0))
                                            {
                                                barCodeControl1.HumanText = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes;
                                                // A font is applied only when both the FontFamily
                                                // and FontSize entries exist. Otherwise the library
                                                // keeps its default font for the text it draws.
                                                var ffinstance =
                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("FontFamily"));
                                                if (ffinstance != null)
                                                {
                                                    var fontfamily = ((DrawFontItem) ffinstance).FontValue;
                                                    var fsinstance =
                                                        rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                            .FirstOrDefault(
                                                                m => m.ActualPropertyName.Equals("FontSize"));
                                                    if (fsinstance != null)
                                                    {
                                                        // int.Parse throws on a non-numeric FontSize text,
                                                        // and the element is dropped.
                                                        var font_size = int.Parse(((UpDownItem) fsinstance).TextValue);
                                                        // This Font uses the stored size in points, the Font
                                                        // constructor's default unit, with no reduction. The
                                                        // hand-drawn text further down subtracts 33 from the
                                                        // same value.
                                                        barCodeControl1.Font = new Font(fontfamily, font_size);
                                                    }
                                                }

                                                // The Location and Alignment entries must exist. A
                                                // missing entry gives a null cast, and the element
                                                // is dropped.
                                                barCodeControl1.TextLocation =
                                                    ((((ComboItem)
                                                        rControlInstances.SourceCollection
                                                        .Cast<ControlViewModel>()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("Location")))
                                                        .ComboValue == "Bottom"))
                                                        ? Net.ConnectCode.Barcode.Barcodes.TextLocationEnum.Bottom
                                                        : Net.ConnectCode.Barcode.Barcodes.TextLocationEnum.Top;
                                                var crlInstance =
                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>
                                                        ()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("Alignment"));
                                                // Alignment values other than Left, Center and Right
                                                // keep the library default.
                                                if (((ComboItem) crlInstance).ComboValue == "Left")
                                                    barCodeControl1.TextAlignment =
                                                        Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum.Near;
                                                else if (((ComboItem) crlInstance).ComboValue == "Center")
                                                    barCodeControl1.TextAlignment =
                                                        Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum.Center;
                                                else if (((ComboItem) crlInstance).ComboValue == "Right")
                                                    barCodeControl1.TextAlignment =
                                                        Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum.Far;
                                            }
                                            else
                                                barCodeControl1.HumanText = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;

                                            // The barcode fills the whole 3x area, so any text the
                                            // library draws also sits inside the bitmap and is
                                            // scaled down with the bars. Example: an 80x25 control
                                            // draws into (0, 0, 240, 75).
                                            barCodeControl1.DrawBarcode(gg,
                                                new Rectangle(0, 0, (int) ctrWidth*3, (int) ctrHeight*3));
                                        }

                                        // HumanText is set after DrawBarcode, so it does not
                                        // change the bitmap already drawn into cb1.
                                        crlinstsnce =
                                            rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                .FirstOrDefault(m => m.ActualPropertyName.Equals("HumanText"));
                                        if (crlinstsnce != null)
                                            barCodeControl1.HumanText =
                                                (((ComboItem) crlinstsnce).ComboValue.Equals("Yes")
                                                    ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                                    : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No);

                                        // The 3x bitmap is drawn into the rotated control
                                        // rectangle. The rotation matrix set before the barcode
                                        // control was created is still in effect.
                                        e.Graphics.DrawImage(cb1, ctrX, ctrY, ctrWidth, ctrHeight);
                                    }

                                    // HumanText is looked up again after the bitmap is on the
                                    // page. This second lookup decides whether text is drawn by
                                    // hand over the barcode.
                                    crlinstsnce =
                                        rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                            .FirstOrDefault(m => m.ActualPropertyName.Equals("HumanText"));
                                    // A missing HumanText entry skips the hand-drawn text
                                    // entirely. Only what the library drew into the bitmap
                                    // remains.
                                    if (((crlinstsnce) != null))
                                    {
                                        // Hand-drawn text applies only to unrotated barcodes with
                                        // HumanText "Yes".
                                        if ((((int) rt.Angle == 0) &&
                                             (((ComboItem) crlinstsnce).ComboValue.Equals("Yes"))))
                                        {
                                            var ffinstance =
                                                rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                    .FirstOrDefault(m => m.ActualPropertyName.Equals("FontFamily"));
                                            if (ffinstance != null)
                                            {
                                                var fontfamily = ((DrawFontItem) ffinstance).FontValue;
                                                var fsinstance =
                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("FontSize"));
                                                if (fsinstance != null)
                                                {
                                                    // The stored size is reduced by 33. Example: 45
                                                    // gives 12. A result of 0 or less makes the Font
                                                    // constructor throw, and the text is not drawn.
                                                    var font_size = int.Parse(((UpDownItem) fsinstance).TextValue)-33;
                                                    using (
                                                        var gg = Graphics.FromImage(new Bitmap(1, 1)))
                                                    {
                                                        // The text size is measured on a 1x1 bitmap
                                                        // Graphics, not the printer Graphics.
                                                        var size = gg.MeasureString(BarcodeControl.humantext,
                                                            new Font(fontfamily, font_size));
                                                        // Location is looked up again here. A missing
                                                        // Location entry throws, and the element is dropped
                                                        // after its barcode image has already been drawn.
                                                        if (((ComboItem)rControlInstances.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Location"))).ComboValue == "Bottom")
                                                        {
                                                            // ExtendedStyle is set to No right before the test
                                                            // below, which checks for Yes.
                                                            barCodeControl1.ExtendedStyle =
                                                                Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;
                                                            if (barCodeControl1.ExtendedStyle ==
                                                                Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                                                &&
                                                                ((barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .INTERLEAVED25) ||
                                                                 (barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .STANDARD25) ||
                                                                 (barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .EANJAN13) ||
                                                                 (barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .EANJAN8)))
                                                            {
                                                                barCodeControl1.TextAlignment =
                                                                    Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum
                                                                        .Near;
                                                                using (var cb1 =
                                                                    new Bitmap(
                                                                        canvaswidth, canvasheight))
                                                                {
                                                                    using (var gg1 = Graphics.FromImage(cb1))
                                                                    {
                                                                        barCodeControl1.DrawBarcode(gg1, dest);

                                                                    }
                                                                }

                                                                barCodeControl1.DrawExtendedTextBarcode(
                                                                    e.Graphics,
                                                                    BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.White,
                                                                    System.Drawing.Brushes.Black,
                                                                    BarcodeControl.txtheight, (int) ctrX,
                                                                    (int) ctrY);
                                                            }
                                                            else
                                                            {
                                                                // Bottom text is drawn over a white strip across the
                                                                // bottom of the barcode area, which covers the lower
                                                                // bars. Example: ctrHeight 60 and text height 15 put
                                                                // the strip at ctrY + 45.
                                                                var crlInstance =
                                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>().
                                                                        FirstOrDefault(
                                                                            m => m.ActualPropertyName.Equals("Alignment"));
                                                                // An Alignment value other than Left, Center or
                                                                // Right draws neither strip nor text, so the barcode
                                                                // keeps its full height of bars.
                                                                if (((ComboItem) crlInstance).ComboValue == "Left")
                                                                {
                                                                    e.Graphics.FillRectangle(
                                                                        System.Drawing.Brushes.White, ctrX,
                                                                        ctrY + (ctrHeight - size.Height),
                                                                        ctrWidth, size.Height);
                                                                    // DrawString at a point does not wrap, so text wider
                                                                    // than the control runs past its right edge.
                                                                    e.Graphics.DrawString(BarcodeControl.humantext,
                                                                        new Font(fontfamily, font_size),
                                                                        System.Drawing.Brushes.Black,
                                                                        new PointF(ctrX,
                                                                            ctrY + (ctrHeight - size.Height)));
                                                                }
                                                                else if (((ComboItem)
                                                                          crlInstance).ComboValue == "Center")
                                                                {
                                                                    // The centred strip is moved left by 1px and down by
                                                                    // 1px relative to the Left and Right cases.
                                                                    e.Graphics.FillRectangle(
                                                                        System.Drawing.Brushes.White,
                                                                        ctrX - 1,
                                                                        ctrY +
                                                                        (ctrHeight - (size.Height - 1)), ctrWidth,
                                                                        size.Height);
                                                                    // Centred X example: width 200 and text width 80 put
                                                                    // the text at ctrX + 60.
                                                                    e.Graphics.DrawString(BarcodeControl.humantext,
                                                                        new Font(fontfamily, font_size),
                                                                        System.Drawing.Brushes.Black,
                                                                        new PointF(
                                                                            (ctrX +
                                                                             (float)
                                                                                 ((ctrWidth/2) - (size.Width/2))),
                                                                            ctrY + (ctrHeight - size.Height)));
                                                                }
                                                                else if (((ComboItem)
                                                                          crlInstance).ComboValue == "Right")
                                                                {
                                                                    e.Graphics.FillRectangle(
                                                                        System.Drawing.Brushes.White, ctrX,
                                                                        ctrY + (ctrHeight - size.Height),
                                                                        ctrWidth, size.Height);
                                                                    // Right-aligned text ends at the right edge of the
                                                                    // control. A text wider than the control starts left
                                                                    // of ctrX.
                                                                    e.Graphics.DrawString(BarcodeControl.humantext,
                                                                        new Font(fontfamily, font_size),
                                                                        System.Drawing.Brushes.Black,
                                                                        new PointF(
                                                                            ctrX + (ctrWidth - size.Width),
                                                                            ctrY + (ctrHeight - size.Height)));
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // For any Location other than "Bottom", the text and
                                                            // its white strip go at the top of the barcode area.
                                                            var crlInstance =
                                                                rControlInstances.SourceCollection.Cast<ControlViewModel>().
                                                                    FirstOrDefault(
                                                                        m => m.ActualPropertyName.Equals("Alignment"));
                                                            // Top text is drawn from ctrY downwards, so its
                                                            // white strip hides the top size.Height units of the
                                                            // bars. Example: a text height of 14 covers ctrY to
                                                            // ctrY + 14.
                                                            if (((ComboItem) crlInstance).ComboValue == "Left")
                                                            {
                                                                e.Graphics.FillRectangle(System.Drawing.Brushes.White,
                                                                    ctrX, ctrY,
                                                                    ctrWidth, size.Height);
                                                                e.Graphics.DrawString(BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.Black,
                                                                    new PointF(ctrX, ctrY));
                                                            }
                                                            else if (((ComboItem) crlInstance).ComboValue == "Center")
                                                            {
                                                                e.Graphics.FillRectangle(System.Drawing.Brushes.White,
                                                                    ctrX, ctrY,
                                                                    ctrWidth, size.Height);
                                                                // Centred X example: ctrX 50, width 160 and text
                                                                // width 100 put the text at 50 + 80 - 50 = 80.
                                                                e.Graphics.DrawString(BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.Black,
                                                                    new PointF(
                                                                        ctrX +
                                                                        (float) ((ctrWidth/2) - (size.Width/2)), ctrY));
                                                            }
                                                            else if (((ComboItem) crlInstance).ComboValue == "Right")
                                                            {
                                                                // This strip is an integer Rectangle, so its
                                                                // position and height are truncated to whole units.
                                                                // The other two alignments use float strips.
                                                                e.Graphics.FillRectangle(System.Drawing.Brushes.White,
                                                                    new Rectangle((int) ctrX, (int) ctrY,
                                                                        (int) ctrWidth, (int) size.Height));
                                                                e.Graphics.DrawString(BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.Black,
                                                                    new PointF(ctrX + (ctrWidth - size.Width), ctrY));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The rotation is cleared so it does not leak into the next
                                // element.
                                e.Graphics.ResetTransform();
                            }
                            else if (element.GetType() == typeof (BarcodePanel))
                            {
                                // A BarcodePanel placed directly on the canvas is printed as a
                                // snapshot of the control itself. One inside a StackPanel is
                                // redrawn by the barcode library instead.
                                var tmpele = (BarcodePanel) element;
                                ctrX = (float) Canvas.GetLeft(tmpele);
                                ctrY = (float) Canvas.GetTop(tmpele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                // The snapshot path uses ActualWidth and ActualHeight, so the
                                // printed box matches the laid-out size.
                                ctrWidth = (float) tmpele.ActualWidth;
                                ctrHeight = (float) tmpele.ActualHeight;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                // The BarcodePanel branch saves a snapshot of the panel through the
                                // encoder.
                                using (var newStream = new MemoryStream())
                                {
                                    be = new GifBitmapEncoder();
                                    be.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(tmpele) as BitmapSource));
                                    // The GIF round trip limits the snapshot to a 256-colour
                                    // palette, the same as the page background.
                                    be.Save(newStream);

                                    using (var ret = new Bitmap(newStream))
                                    {
                                        // No rotation is set in this branch, and the transform was
                                        // reset after the previous element. This snapshot
                                        // therefore always prints upright, stretched into
                                        // drawRect.
                                        e.Graphics.DrawImage(ret, drawRect);
                                    }
                                }
                            }
                            else if (element.GetType() == typeof (Border))
                            {
                                // Border elements are printed from their Image child. A child that
                                // is not an Image, or an Image with no Source, makes the casts
                                // below throw, and the element is dropped.
                                var tmpele = (Border) element;
                                ctrX = (float) Canvas.GetLeft(tmpele);
                                ctrY = (float) Canvas.GetTop(tmpele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) tmpele.ActualWidth;
                                ctrHeight = (float) tmpele.ActualHeight;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                // A Border without a RotateTransform throws here and is dropped.
                                // rt then keeps the previous element's value.
                                rt = (RotateTransform) element.RenderTransform;
                                colBack = ColorTranslator.FromHtml(tmpele.BorderBrush.ToString());
                                colFront = ColorTranslator.FromHtml(tmpele.BorderBrush.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                // The previous transform is cleared before this photo's rotation
                                // matrix is built and set.
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                // This matrix, together with rt, dest and drawRect, is passed on
                                // to the crop helpers below.
                                e.Graphics.Transform = matrix;
                                dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                // The photo is copied into the shared imgdest so adjustments and
                                // the snapshot below do not touch the on-screen Image.
                                imgdest.Source = ((Image) ((Border) element).Child).Source;
                                // Without a live link, the stored adjustments for this card,
                                // record and image are loaded. The image is identified by the
                                // number after the last '_' in the child's name.
                                if (LiveLinkRow == null)
                                {
                                    // The image number is the text after the last '_' in the
                                    // child's name, and a name with no '_' uses the whole name. A
                                    // non-numeric RecordId or image number throws, and the photo
                                    // is dropped.
                                    var imgdr = ImageProcess.SelectCroppedImage((int) CardID, Int32.Parse(RecordId),
                                        Int32.Parse(
                                            ((FrameworkElement) ((Border) element).Child).Name
                                                .Substring(((FrameworkElement) ((Border) element).Child).Name
                                                    .LastIndexOf('_') + 1)));
                                    if (imgdr != null)
                                    {
                                        // Double.Parse uses the current culture, so stored values
                                        // must match its decimal separator.
                                        bVal = Double.Parse(imgdr["Brightness"].ToString());
                                        cVal = Double.Parse(imgdr["Contrast"].ToString());
                                        Transp_Val = Double.Parse(imgdr["Transparency"].ToString());
                                        ChromaVal = Double.Parse(imgdr["ChromaKey"].ToString());
                                        SVal = Double.Parse(imgdr["Saturation"].ToString());
                                        SharpVal = Double.Parse(imgdr["Sharpness"].ToString());
                                    }

                                    // ApplyImageEffect runs only after the adjustment fields above are
                                    // set. When no row is found, the fields keep the previous
                                    // photo's values.
                                    ApplyImageEffect(imgdest);
                                }

                                // A PNG encoder is used here, unlike the GIF encoders elsewhere,
                                // so the adjusted photo keeps full colour and its alpha channel.
                                var encoder = new PngBitmapEncoder();
                                // imgdest is given the source size so the snapshot below is taken
                                // at the image's own size.
                                imgdest.Width = ((Image) ((Border) element).Child).Source.Width;
                                // Both sides of imgdest are set from the source's own size, so no
                                // stretching happens before the snapshot.
                                imgdest.Height = ((Image) ((Border) element).Child).Source.Height;
                                encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(imgdest) as BitmapSource));
                                using (var ms = new MemoryStream())
                                {
                                    // imageId is taken from the child name the same way as for the
                                    // stored adjustments. Here it is kept as text for the source
                                    // lookup.
                                    var imageId = ((FrameworkElement) ((Border) element).Child).Name.Substring(
                                        ((FrameworkElement) ((Border) element).Child).Name.LastIndexOf('_') + 1);

                                    // ms is filled with the PNG before any branch runs, so every
                                    // crop helper call below receives the encoded, adjusted photo.
                                    encoder.Save(ms);
                                    // Live-linked photos skip the database lookup and are printed
                                    // with record "0".
                                    if (LiveLinkRow == null)
                                    {
                                        // This lookup parses RecordIDSt, not RecordId, and passes
                                        // CardID as text. The returned DataSet is disposed once
                                        // the crop call returns.
                                        using (
                                            var imageSources = ImageProcess.SelectImageSources(imageId, int.Parse(RecordIDSt),
                                                CardID.ToString()))
                                        {
                                            // A stored type ending in jpg, png or gif uses the JPG
                                            // crop path. Any other type uses the PNG path.
                                            if (imageSources.Tables[0].Rows.Count > 0)
                                            {
                                                // Only the first row's ImageType decides the path,
                                                // and only the end of that text is tested. Example:
                                                // "photo.JPG" takes the JPG path, while "jpeg" does
                                                // not end in "jpg" and takes the PNG path.
                                                if (imageSources.Tables[0].Rows[0]["ImageType"].ToString().ToLower().EndsWith(
                                                    "jpg") ||
                                                    imageSources.Tables[0].Rows[0]["ImageType"].ToString().ToLower().EndsWith(
                                                        "png") ||
                                                    imageSources.Tables[0].Rows[0]["ImageType"].ToString().ToLower().EndsWith
                                                        (
                                                            "gif"))
                                                    CropImageSave.PrintJpgImageCropped((Border) element, rt, dest,
                                                        element, e.Graphics, (int) CardId, RecordId, ctrX, ctrY,
                                                        ctrWidth,
                                                        ctrHeight, drawRect, matrix, color, ms);
                                                else
                                                    CropImageSave.PrintPngImageCropped((Border) element, rt, dest,
                                                        element, e.Graphics, (int) CardId, RecordId, ctrX, ctrY,
                                                        ctrWidth,
                                                        ctrHeight, drawRect, matrix, color, ms);
                                            }
                                            else if (
                                                ((FrameworkElement) ((Border) element).Child).ToolTip.ToString() ==
                                                "SIGNATURE")
                                                CropImageSave.PrintPngImageCropped((Border) element, rt, dest, element,
                                                    e.Graphics, (int) CardId,
                                                    RecordId, ctrX, ctrY, ctrWidth, ctrHeight, drawRect, matrix, color,
                                                    ms);
                                            else
                                                CropImageSave.PrintPngImageCropped((Border) element, rt, dest, element,
                                                    e.Graphics, (int) CardId,
                                                    RecordId, ctrX, ctrY, ctrWidth, ctrHeight, drawRect, matrix, color,
                                                    ms);
                                        }
                                    }
                                    else
                                        CropImageSave.PrintPngImageCropped((Border) element, rt, dest, element,
                                            e.Graphics, (int) CardId,
                                            "0",
                                            ctrX, ctrY, ctrWidth, ctrHeight, drawRect, matrix, color, ms);
                                    // Frames are cleared so the encoder holds no image after the
                                    // stream is disposed.
                                    encoder.Frames.Clear();
                                }
                            }
                            else if (element.GetType() == typeof (Image))
                            {
                                try
                                {
                                    // The rotation cast comes first, so an Image without a
                                    // RotateTransform is dropped by the catch below before
                                    // anything is drawn.
                                    rt = (RotateTransform) element.RenderTransform;
                                    // A BitmapImage source is encoded from the element's own
                                    // Source, as are other source types.
                                    if (((Image) element).Source.GetType() == typeof (BitmapImage))
                                    {
                                        using (var newStream = new MemoryStream())
                                        {
                                            // Re-encoding as GIF limits the picture to a
                                            // 256-colour palette with one-bit transparency.
                                            be = new GifBitmapEncoder();
                                            be.Frames.Add(
                                                BitmapFrame.Create(((Image) element).Source as BitmapSource));
                                            be.Save(newStream);

                                            using (var imgsource = new Bitmap(newStream))
                                            {
                                                ctrX = (float) Canvas.GetLeft(element);
                                                ctrY = (float) Canvas.GetTop(element);
                                                ctrX += (float) leftmargin;
                                                ctrY += (float) topmargin;
                                                // Images use ActualWidth and ActualHeight, so they
                                                // print at their laid-out size.
                                                ctrWidth = (float) element.ActualWidth;
                                                ctrHeight = (float) element.ActualHeight;
                                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                                // The reset clears any transform left on the
                                                // Graphics before this picture's own rotation matrix
                                                // is set.
                                                e.Graphics.ResetTransform();
                                                matrix = new System.Drawing.Drawing2D.Matrix();
                                                matrix.RotateAt((float) rt.Angle,
                                                    new PointF((int) (ctrX + (ctrWidth/2)),
                                                        (int) (ctrY + (ctrHeight/2))));
                                                e.Graphics.Transform = matrix;
                                                // The picture is stretched into drawRect, ignoring
                                                // its aspect ratio. The Image's Stretch setting is
                                                // not read.
                                                e.Graphics.DrawImage(imgsource, drawRect);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        using (var newStream = new MemoryStream())
                                        {
                                            be = new GifBitmapEncoder();
                                            be.Frames.Add(BitmapFrame.Create(((Image) element).Source as BitmapSource));
                                            be.Save(newStream);

                                            using (var imgsource = new Bitmap(newStream))
                                            {
                                                ctrX = (float) Canvas.GetLeft(element);
                                                ctrY = (float) Canvas.GetTop(element);
                                                ctrX += (float) leftmargin;
                                                ctrY += (float) topmargin;
                                                ctrWidth = (float) element.ActualWidth;
                                                ctrHeight = (float) element.ActualHeight;
                                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                                e.Graphics.ResetTransform();
                                                matrix = new System.Drawing.Drawing2D.Matrix();
                                                matrix.RotateAt((float) rt.Angle,
                                                    new PointF((int) (ctrX + (ctrWidth/2)),
                                                        (int) (ctrY + (ctrHeight/2))));
                                                e.Graphics.Transform = matrix;
                                                // This branch draws the same way as the BitmapImage
                                                // branch above. A source that is not a BitmapSource
                                                // throws at BitmapFrame.Create and is ignored.
                                                e.Graphics.DrawImage(imgsource, drawRect);
                                            }
                                        }
                                    }
                                }
                                catch
                                {//ignore exception, no images can be drawn anyway
                                }
                            }
                            else if (element.GetType() == typeof (EllipseControl))
                            {
                                // Ellipses use their set Width and Height, not their laid-out
                                // size. A shape with no set size gives NaN here.
                                var ellipseele = (EllipseControl) element;
                                ctrX = (float) Canvas.GetLeft(ellipseele);
                                ctrY = (float) Canvas.GetTop(ellipseele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) ellipseele.Width;
                                ctrHeight = (float) ellipseele.Height;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                // An ellipse without a RotateTransform throws here and is dropped
                                // by the per-element catch.
                                rt = (RotateTransform) element.RenderTransform;
                                // Fill and stroke come from the control's own brushes, read as
                                // "#AARRGGBB".
                                colBack = ColorTranslator.FromHtml(ellipseele.ElipseBackground.Color.ToString());
                                colFront = ColorTranslator.FromHtml(ellipseele.Foreground.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                // The transform is reset before the ellipse's own rotation about
                                // its centre is applied.
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                // Inset alignment keeps the stroke inside the fill, so the outline
                                // does not grow the shape.
                                e.Graphics.FillEllipse(sbBack, drawRect);
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                // StrokeThickness becomes the pen width in page units. A thickness
                                // of 0 still draws, because GDI+ renders a zero-width pen as its
                                // thinnest line.
                                e.Graphics.DrawEllipse(
                                    new Pen(ColorTranslator.FromHtml(ellipseele.EllipseStroke.Color.ToString()),
                                        (float) ellipseele.StrokeThickness)
                                    {
                                        Alignment = PenAlignment.Inset
                                    }, drawRect);
                            }
                            else if (element.GetType() == typeof(RectangleControl))
                            {
                                // Rectangles also use their set Width and Height rather than their
                                // laid-out size.
                                var rectctrele = (RectangleControl) element;
                                ctrX = (float) Canvas.GetLeft(rectctrele);
                                ctrY = (float) Canvas.GetTop(rectctrele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) rectctrele.Width;
                                ctrHeight = (float) rectctrele.Height;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                // A rectangle without a RotateTransform throws here and is
                                // dropped.
                                rt = (RotateTransform) element.RenderTransform;
                                colBack = ColorTranslator.FromHtml(rectctrele.RectBackground.Color.ToString());
                                colFront = ColorTranslator.FromHtml(rectctrele.Foreground.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                // The fill uses the float drawRect, while the outline below uses
                                // an integer copy. A fractional position can therefore leave the
                                // outline up to one unit off the fill.
                                e.Graphics.FillRectangle(sbBack, drawRect);
                                var ctrDrawRect = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                // The outline pen takes the stroke colour from the control's
                                // stroke brush and uses StrokeThickness as its width.
                                var rectPen =
                                    new Pen(
                                        new SolidBrush(ColorTranslator.FromHtml(rectctrele.RectangleStroke.Color.ToString())),
                                        (float) rectctrele.StrokeThickness)
                                    {
                                        // Inset alignment keeps the stroke inside ctrDrawRect, as
                                        // with the ellipse.
                                        Alignment = PenAlignment.Inset
                                    };
                                // Corners are rounded only when RadiusX is at least 1, and the
                                // radius used is RadiusY. Below 1 a plain rectangle is drawn.
                                if (rectctrele.RadiusX >= 1.0)
                                    DrawRoundRect(e.Graphics, rectPen, ctrDrawRect.X, ctrDrawRect.Y,
                                        ctrDrawRect.Width,
                                        ctrDrawRect.Height, (float) rectctrele.RadiusY);
                                else
                                    e.Graphics.DrawRectangle(rectPen, ctrDrawRect);
                            }
                            else if (element.GetType() == typeof (LineControl))
                            {
                                // A line is printed as a horizontal bar across the control's full
                                // width. Any slope comes only from the control's rotation.
                                var linectrele = (LineControl) element;
                                ctrX = (float) Canvas.GetLeft(linectrele);
                                ctrY = (float) Canvas.GetTop(linectrele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) linectrele.Width;
                                ctrHeight = (float) linectrele.Height;
                                // A line is printed as a filled bar 5px below the top and 11px
                                // shorter than the control. Example: height 12 gives a 1px bar at
                                // ctrY + 5. A control shorter than 11px gives a negative height,
                                // and nothing is filled.
                                drawRect = new RectangleF(ctrX, ctrY + 5, ctrWidth, ctrHeight - 11);
                                // A line without a RotateTransform throws here and is dropped.
                                rt = (RotateTransform) element.RenderTransform;
                                // The stroke colour becomes the fill colour because the line is
                                // drawn as a filled rectangle.
                                colBack = ColorTranslator.FromHtml(linectrele.LineStroke.Color.ToString());
                                colFront = ColorTranslator.FromHtml(linectrele.Foreground.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                // No pen stroke is drawn. The bar's thickness comes only from the
                                // control height minus 11.
                                e.Graphics.FillRectangle(sbBack, drawRect);
                            }

                            // The transform is reset after every element, whichever branch ran.
                            e.Graphics.ResetTransform();
                        }
                        catch
                        {
                            //diable exception as there is request to call uncalled control.
                        }
                    }

                    // HasMorePages is set before magnetic encoding. The back page still follows
                    // even if encoding fails below.
                    if (PrintType.Equals("Both"))
                    {
                        // Setting pd_pages to 1 is what makes the next call draw the back. This
                        // handler never sets it back to 0.
                        pd_pages = 1;
                        // HasMorePages asks the print system for another PrintPage call once this
                        // one returns.
                        e.HasMorePages = true;
                    }


                    // The front encodes the stripe unless magposition is exactly lowercase
                    // "front". The back uses a case-insensitive test against "back".
                    if ((mag_printed == 0) && ((magposition != "front")))
                    {
                        // Only COMException is named here, and it is rethrown. Every encoding
                        // failure, COM or not, leaves through the outer catch after this side's
                        // elements are already drawn.
                        try
                        {
                            // Only the first design row of type MAGNETIC STRIPE is used. With
                            // none, nothing is encoded.
                            var drespre = dsDEntry.Tables[0].Rows.Cast<DataRow>()
                                .FirstOrDefault(x => x["TypeName"].ToString() == "MAGNETIC STRIPE");
                            if (drespre != null)
                            {
                                // PropertyDesignId is a shared field and stays set to this
                                // stripe's design id after the page.
                                PropertyDesignId = Convert.ToDecimal(drespre["DesignId"]);
                                // This loop only reads the Track1 rows and changes nothing.
                                foreach (
                                    var r in
                                        PropertyDataTable.AsEnumerable()
                                            .Where(
                                                s =>
                                                    Convert.ToDecimal(s["DesignId"]) == PropertyDesignId &&
                                                    s["ActualPropertyName"].ToString() == "Track1").ToList())
                                {
                                    // r[1] is read by column position, not by name, so it depends
                                    // on the table's column order.
                                    var t1date = r[1].ToString().Replace(@"<", "").Replace(@">", "");
                                    var t1arr = t1date.Split('\n');
                                    foreach (var vl in t1arr)
                                    {
                                        var value = vl;
                                        if (value != "")
                                            PropertyDataTable.AsEnumerable()
                                                .FirstOrDefault(s => s["PropertyValue"].ToString() == value.Trim());
                                    }
                                }

                                // The tracks, DeviceName and sentinels are taken from the first
                                // matching rows in PropertyDataTable, with no design-id filter.
                                var track1 =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "Track1");
                                // A missing Track2 or Track3 row leaves the variable null. Reading
                                // its PropertyValue below then throws and ends the side through
                                // the outer catch.
                                var track2 =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "Track2");
                                var track3 =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "Track3");

                                // A missing DeviceName row gives a null index, which throws. The
                                // outer catch shows the message and the page ends.
                                var devicename =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "DeviceName")[
                                            "PropertyValue"].ToString();

                                // Newlines are removed and the text is upper-cased, so
                                // placeholders are matched ignoring case.
                                var T1 = track1["PropertyValue"].ToString().Replace("\n", "").ToUpper();
                                // The templates are upper-cased before substitution, so values
                                // inserted later by SelectFldValue keep their own case.
                                var T2 = track2["PropertyValue"].ToString().Replace("\n", "").ToUpper();
                                var T3 = track3["PropertyValue"].ToString().Replace("\n", "").ToUpper();

                                // Each scan starts at index 0. The loop ends once no '<' remains
                                // at or after the current position.
                                var T1start = 0;
                                // Each <FIELD> is replaced by that field's value for this card and
                                // record. Example: "<NAME>123" with NAME = "SMITH" becomes
                                // "SMITH123". Replace swaps every copy of the same placeholder at
                                // once.
                                while (T1.IndexOf('<', T1start) > -1)
                                {
                                    try
                                    {
                                        // After a successful replace, the index stays on the same
                                        // position, which now holds the first character of the
                                        // inserted value. The scan resumes there.
                                        T1start = T1.IndexOf('<', T1start);
                                        // T1end searches from the '<' just found, so a placeholder
                                        // always closes at the first '>' after its opening.
                                        var T1end = T1.IndexOf('>', T1start);
                                        // A '<' without a later '>' makes IndexOf return -1 and
                                        // Substring throw. The catch steps past that '<'.
                                        var fldname = T1.Substring(T1start, T1end - T1start + 1);
                                        // The placeholder is matched against PropertyValue, not
                                        // ActualPropertyName. The first row whose value equals the
                                        // bare field name, ignoring case, supplies the design id.
                                        var t1dt =
                                            PropertyDataTable.AsEnumerable()
                                                .FirstOrDefault(
                                                    f =>
                                                        f["PropertyValue"].ToString().ToLower() ==
                                                        fldname.ToLower().Replace("<", "").Replace(">", ""));
                                        // No matching row gives null, and indexing it throws. The
                                        // catch then steps past this placeholder and leaves it in
                                        // the track text.
                                        var tdesignId = int.Parse(t1dt["DesignId"].ToString());
                                        // A null field value makes Replace remove the placeholder.
                                        // Example: "<CITY>X" with a null value for that field
                                        // becomes "X".
                                        var tfldd = DEntry.SelectFldValue((int) CardID, int.Parse(RecordId), tdesignId);
                                        // The scan restarts at the same index. A replacement value
                                        // that itself contains '<' is scanned again.
                                        T1 = T1.Replace(fldname, tfldd);
                                    }
                                    catch
                                    {
                                        // Stepping one character on failure lets an unknown
                                        // placeholder stay in the text without looping forever.
                                        T1start++;
                                    }
                                }

                                // Track 2 is filled by the same scan-and-replace rules as track 1,
                                // with its own start index.
                                var T2start = 0;
                                while (T2.IndexOf('<', T2start) > -1)
                                {
                                    try
                                    {
                                        T2start = T2.IndexOf('<', T2start);
                                        var T2end = T2.IndexOf('>', T2start);
                                        var fldname = T2.Substring(T2start, T2end - T2start + 1);
                                        var tdesignId =
                                            int.Parse(
                                                PropertyDataTable.AsEnumerable()
                                                    .FirstOrDefault(
                                                        f =>
                                                            f["PropertyValue"].ToString().ToLower() ==
                                                            fldname.ToLower().Replace("<", "").Replace(">", ""))[
                                                                "DesignId"]
                                                    .ToString());
                                        // The field value is looked up with the same card and
                                        // record as track 1, so all three tracks describe one
                                        // record.
                                        var tfldd = DEntry.SelectFldValue((int) CardID, int.Parse(RecordId), tdesignId);
                                        T2 = T2.Replace(fldname, tfldd);
                                    }
                                    catch
                                    {
                                        T2start++;
                                    }
                                }

                                // Track 3 follows the same rules, with its own start index.
                                var T3start = 0;
                                while (T3.IndexOf('<', T3start) > -1)
                                {
                                    try
                                    {
                                        T3start = T3.IndexOf('<', T3start);
                                        var T3end = T3.IndexOf('>', T3start);
                                        var fldname = T3.Substring(T3start, T3end - T3start + 1);
                                        var tdesignId =
                                            int.Parse(
                                                PropertyDataTable.AsEnumerable()
                                                    .FirstOrDefault(
                                                        f =>
                                                            f["PropertyValue"].ToString().ToLower() ==
                                                            fldname.ToLower().Replace("<", "").Replace(">", ""))[
                                                                "DesignId"]
                                                    .ToString());
                                        var tfldd = DEntry.SelectFldValue((int) CardID, int.Parse(RecordId),
                                            tdesignId);
                                        T3 = T3.Replace(fldname, tfldd);
                                    }
                                    catch
                                    {
                                        T3start++;
                                    }
                                }

                                // The device is matched by substring of DeviceName,
                                // case-insensitively. "custom" alone needs an exact match.
                                if (devicename.ToLower().Contains("polaroid"))
                                {
                                    // Printing to XPS draws the Polaroid track strings as visible
                                    // red text instead of sending an encoding command.
                                    if (docprinter.ToLower().StartsWith("xps"))
                                    {
                                        // The three strings start at x 10, 70 and 120 on one line.
                                        // Track text longer than 60 or 50 units overlaps the next
                                        // string.
                                        e.Graphics.DrawString("~1%" + T1.ToUpper() + "?",
                                            new Font("Arial", 12), Brushes.Red, new PointF(10, (100)));
                                        e.Graphics.DrawString("~2%" + T2.ToUpper() + "?",
                                            new Font("Arial", 12), Brushes.Red, new PointF(70, (100)));
                                        e.Graphics.DrawString("~3%" + T3.ToUpper() + "?",
                                            new Font("Arial", 12), Brushes.Red, new PointF(120, (100)));
                                    }
                                    else
                                        Magnetic.MagneticReader.PolaroidEncoding(
                                            int.Parse(e.Graphics.GetHdc().ToString()), T1, T2, T3);
                                }
                                else if (devicename.ToLower().Contains("fargo"))
                                {
                                    // An empty string is drawn before the track line.
                                    e.Graphics.DrawString("",
                                        new Font("Arial", 10), Brushes.Black, new PointF(0, 0));
                                    // Fargo format, all tracks on one line at the page origin.
                                    // Example: T1 "ABC", T2 "123", T3 "9" gives "~1%ABC? ~2;123?
                                    // ~3;9?".
                                    e.Graphics.DrawString("~1%" + T1 + "? " + "~2;" + T2 + "? ~3;" + T3 + "?",
                                        new Font("Arial", 12), Brushes.Black, new PointF(0, 0));
                                }
                                else if (devicename.ToLower().Contains("zebra"))
                                {
                                    // Zebra gets three separate strings with ~1, ~2 and ~3
                                    // prefixes at the same point (170, 170). Only track 1 is
                                    // upper-cased again.
                                    e.Graphics.DrawString("~1" + T1.ToUpper(), new Font("Arial", 12),
                                        Brushes.Black, new System.Drawing.Point(170, 170));
                                    // Tracks two and three are not upper-cased again here, but
                                    // their template text already is from the track read.
                                    e.Graphics.DrawString("~2" + T2, new Font("Arial", 12), Brushes.Black,
                                        new System.Drawing.Point(170, 170));
                                    e.Graphics.DrawString("~3" + T3, new Font("Arial", 12), Brushes.Black,
                                        new System.Drawing.Point(170, 170));
                                }
                                else if (devicename.ToLower().Equals("custom"))
                                {
                                    // Custom devices wrap each track in its own start and end
                                    // sentinels. A missing sentinel row throws, and the error is
                                    // shown by the outer catch.
                                    var t1st = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track1StartSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    // Sentinels are read by ActualPropertyName with no design
                                    // filter and inserted as they are. An empty sentinel adds
                                    // nothing, while the single spaces between tracks remain.
                                    var t1end = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track1EndSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t2st = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track2StartSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t2end = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track2EndSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t3st = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track3StartSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t3end = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track3EndSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    // The whole custom line is one DrawString at (170, 170) with
                                    // no layout box, so it does not wrap.
                                    e.Graphics.DrawString(t1st + T1 + t1end + " " + t2st + T2 + t2end + " " + t3st + T3 + t3end,
                                        new Font("Arial", 12), Brushes.Black, new System.Drawing.Point(170, 170));
                                }
                            }
                        }
                        catch (COMException exp)
                        {
                            // COM failures from encoding are rethrown, so they reach the outer
                            // catch and its message box.
                            throw;
                        }
                    }

                    #endregion
                }
                else if (pd_pages == 1) //backside of card
                {
                    #region "Page 1"

                    // color is reset so that a solid front colour does not reach the back's logo
                    // and photo helpers when the back has an image or other background.
                    color = Color.White;
                    // The back background uses the front canvas's ActualWidth and ActualHeight
                    // plus 3px. No centring offset is applied to it.
                    backgroundRect = new Rectangle(0, 0, (int) FrontCanvas.ActualWidth + 3, (int) FrontCanvas.ActualHeight + 3);
                    // The back background follows the same exact-type rules as the front. A null
                    // Background throws and ends the side.
                    if (BackCanvas.Background.GetType() == typeof (ImageBrush))
                    {
                        using (var stream = new MemoryStream())
                        {
                            be = new GifBitmapEncoder();
                            be.Frames.Add(BitmapFrame.Create(((ImageBrush) BackCanvas.Background).ImageSource as BitmapSource));
                            be.Save(stream);

                            using (var imgsource = new Bitmap(stream))
                            {
                                e.Graphics.DrawImage(imgsource, backgroundRect);
                            }
                        }
                    }
                    else if (BackCanvas.Background.GetType() == typeof (SolidColorBrush))
                    {
                        // The back colour is parsed from the brush text, and this color value is
                        // passed on to the back's logo and photo helpers.
                        color = ColorTranslator.FromHtml(BackCanvas.Background.ToString());
                        // Unlike the front, the back fills every solid colour, including the one
                        // the front skips.
                        e.Graphics.FillRegion(new SolidBrush(color), new Region(backgroundRect));
                    }
                    // The back canvas is drawn with the same per-element rules as the front. Only
                    // the differences are noted below.
                    var pageChildren = BackCanvas.Children.Cast<FrameworkElement>()
                        .Where(x => x.Visibility == Visibility.Visible);
                    // The back has no TwoDBarcodePanel branch. A 2D barcode placed on the back
                    // matches no type test and is not printed.
                    foreach (FrameworkElement element in pageChildren)
                    {
                        try
                        {
                            backgroundRect = new Rectangle(0, 0, (int) element.ActualWidth, (int) element.ActualHeight);
                            Rectangle dest;
                            if (element.GetType() == typeof (DesignControl))
                            {
                                // The anti-alias hint stays on the Graphics for the rest of the
                                // back side.
                                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                                ctrX = (float) Canvas.GetLeft(element);
                                ctrY = (float) Canvas.GetTop(element);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                // As on the front, the set Width and Height give the text and logo
                                // box.
                                ctrWidth = (float) element.Width;
                                ctrHeight = (float) element.Height;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                try
                                {
                                    // A failed cast leaves rt with the last rotation set on this
                                    // page, or from the front when the job printed both sides,
                                    // because rt is a shared field.
                                    rt = (RotateTransform) element.RenderTransform;
                                }
                                catch (Exception ex)
                                {
                                }

                                if (((Control) element).Background.GetType() == typeof (ImageBrush))
                                {
                                    try
                                    {
                                        if ((((DesignControl) element).BackgroundImage.ToString().ToLower().EndsWith(
                                            ".jpg"))
                                            || (((DesignControl) element).BackgroundImage.ToString().ToLower()
                                                .EndsWith(
                                                    ".png")) ||
                                            (((DesignControl) element).BackgroundImage.ToString().ToLower().EndsWith(
                                                ".gif"))
                                            || (((DesignControl) element).BackgroundImage.ToString().ToLower().EndsWith(
                                                ".tif")))
                                        {
                                            ImagePrint.DrawLogoJpg((DesignControl) element, e.Graphics, ctrX, ctrY,
                                                ctrWidth,
                                                ctrHeight, rt, color);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                using (var es = new MemoryStream())
                                                {
                                                    be = new GifBitmapEncoder();
                                                    var image = new BitmapImage();
                                                    image.CacheOption = BitmapCacheOption.OnLoad;
                                                    // The logo snapshot follows the front's path. A file
                                                    // path is loaded and frozen, and any other value
                                                    // picks the logo by the last '_' segment of the
                                                    // name.
                                                    if (File.Exists(((DesignControl) element).BackgroundImage))
                                                    {
                                                        image.BeginInit();
                                                        image.CacheOption = BitmapCacheOption.OnLoad;
                                                        image.UriSource =
                                                            new Uri(((DesignControl) element).BackgroundImage);
                                                        image.EndInit();
                                                        image.Freeze();
                                                        imgdest.Source = image;
                                                        // Resizing the control changes its on-screen layout
                                                        // as well as the printout.
                                                        element.Height = image.PixelHeight;
                                                        element.Width = image.PixelWidth;
                                                        be.Frames.Add(
                                                            BitmapFrame.Create(
                                                                ControlToImage.GetImageOfControl(element) as
                                                                    BitmapSource));
                                                    }
                                                    else
                                                    {
                                                        image = ImagePrint.SelectLogoImg(
                                                            element.Name.Split('_')[element.Name.Split('_').Length - 1]);
                                                        // Here a missing logo gives a null image, which
                                                        // throws and skips the element.
                                                        element.Height = image.PixelHeight;
                                                        element.Width = image.PixelWidth;
                                                        be.Frames.Add(
                                                            BitmapFrame.Create(ControlToImage.GetImageOfControl(
                                                                element) as BitmapSource));
                                                    }

                                                    // Save writes the single GIF frame into es. With no
                                                    // frame it throws, and the control is dropped.
                                                    be.Save(es);
                                                    using (var img = new Bitmap(es))
                                                    {
                                                        using (var zoomimg = new Bitmap(img.Width, img.Height))
                                                        {
                                                            dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth,
                                                                (int) ctrHeight);
                                                            matrix = new System.Drawing.Drawing2D.Matrix();
                                                            matrix.RotateAt((float) rt.Angle,
                                                                new PointF((int) (ctrX + (ctrWidth/2)),
                                                                    (int) (ctrY + (ctrHeight/2))));
                                                            e.Graphics.Transform = matrix;
                                                            using (var graph = Graphics.FromImage(zoomimg))
                                                            {
                                                                graph.DrawImage(img, new Point(0, 0));
                                                            }

                                                            // The stretch mode again comes from the third '_'
                                                            // segment. A name with fewer segments throws and
                                                            // drops the control.
                                                            var stretchMode = element.Name.Split('_')[2];
                                                            // None example: a 120x90 snapshot in a 60x30 dest
                                                            // takes source (30, 30, 60, 30), the centre at 1:1.
                                                            if (stretchMode.Equals("None"))
                                                                e.Graphics.DrawImage(zoomimg, dest,
                                                                    new Rectangle(zoomimg.Width/2 - dest.Width/2,
                                                                        zoomimg.Height/2 - dest.Height/2, dest.Width,
                                                                        dest.Height), GraphicsUnit.Pixel);
                                                            else if (stretchMode.Equals("Fill"))
                                                            {
                                                                var dest1 = new Rectangle((int) ctrX, (int) ctrY,
                                                                    (int) ctrWidth, (int) ctrHeight);
                                                                var source1 = new Rectangle(0, 0, zoomimg.Width,
                                                                    zoomimg.Height);
                                                                e.Graphics.DrawImage(zoomimg, dest1, source1,
                                                                    GraphicsUnit.Pixel);
                                                            }
                                                            else if (stretchMode.Equals("UniformToFill"))
                                                            {
                                                                if (dest.Width > dest.Height)
                                                                {
                                                                    // Example: dest 200x50 and image 100x100 give
                                                                    // percentin 200, newwidth 200 and cutwidth 100.
                                                                    // Since 50 < 200, cutper1 is 25 and cutwidth is 25,
                                                                    // so rows 38..63 are used.
                                                                    var percentin = dest.Width*100/zoomimg.Width;
                                                                    var newwidth = zoomimg.Height*percentin/100;
                                                                    var cutwidth = zoomimg.Height;
                                                                    if (dest.Height < newwidth)
                                                                    {
                                                                        var cutper1 = dest.Height*100/newwidth;
                                                                        cutwidth = zoomimg.Height*cutper1/100;
                                                                    }

                                                                    e.Graphics.DrawImage(zoomimg, dest,
                                                                        new Rectangle(0,
                                                                            zoomimg.Height/2 - cutwidth/2,
                                                                            zoomimg.Width, cutwidth), GraphicsUnit.Pixel);
                                                                }
                                                                else if (dest.Width < dest.Height)
                                                                {
                                                                    // Tall example: dest 50x200 and image 100x100 give
                                                                    // percentin 200, newwidth 200 and cutwidth 100.
                                                                    // Since 50 < 200, cutwidth becomes 25, and columns
                                                                    // 38..63 are used.
                                                                    var percentin = dest.Height*100/zoomimg.Height;
                                                                    var newwidth = zoomimg.Width*percentin/100;
                                                                    var cutwidth = zoomimg.Width;
                                                                    if (dest.Width < newwidth)
                                                                    {
                                                                        var cutper1 = dest.Width*100/newwidth;
                                                                        cutwidth = zoomimg.Width*cutper1/100;
                                                                    }

                                                                    e.Graphics.DrawImage(zoomimg, dest,
                                                                        new Rectangle(
                                                                            zoomimg.Width/2 - cutwidth/2, 0,
                                                                            cutwidth, zoomimg.Height),
                                                                        GraphicsUnit.Pixel);
                                                                }
                                                                else
                                                                {
                                                                    // A square dest again gets the whole image stretched
                                                                    // to fit.
                                                                    e.Graphics.DrawImage(zoomimg, dest,
                                                                        new Rectangle(0, 0, zoomimg.Width,
                                                                            zoomimg.Height),
                                                                        GraphicsUnit.Pixel);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                imgdest.Source = image;
                                                                var oriheight = imgdest.Source.Height;
                                                                // Example: a 100x50 picture in an 80x40 dest gives
                                                                // 100 * (4000 / 50) / 100 = 80. The width is
                                                                // unchanged, and X does not move.
                                                                var newwidth = ((int) imgdest.Source.Width*
                                                                                (dest.Height*100/oriheight)/100);
                                                                var stx = dest.Width;
                                                                dest.Width = (int) newwidth;
                                                                dest.X = dest.Left + (int) ((stx - newwidth)/2);
                                                                e.Graphics.DrawImage(zoomimg, dest, 0, 0, zoomimg.Width,
                                                                    zoomimg.Height, GraphicsUnit.Pixel);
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
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                else
                                {
                                    // Text controls on the back are drawn the same way as on the
                                    // front. Brushes come from the brush text, the font from
                                    // family, size and weight, and then the decorations are added.
                                    colBack = ColorTranslator.FromHtml(((Control) element).Background.ToString());
                                    colFront = ColorTranslator.FromHtml(((Control) element).Foreground.ToString());
                                    sbBack = new SolidBrush(colBack);
                                    sbFore = new SolidBrush(colFront);
                                    drawFont = !(((Control) element).FontFamily.ToString().Contains("Arial Black"))
                                        ? new Font(((Control) element).FontFamily.ToString(),
                                            (float) ((Control) element).FontSize,
                                            GetFontStyle(((Control) element).FontWeight), GraphicsUnit.Pixel, 1)
                                        : new Font(((Control) element).FontFamily.ToString(),
                                            (float) ((Control) element).FontSize,
                                            FontStyle.Regular, GraphicsUnit.Pixel, 1);
                                    var font_italic = false;
                                    if (((Control) element).FontStyle.ToString().Equals("Italic")) font_italic = true;
                                    // sFormat is again the shared GenericDefault instance.
                                    // Alignments set on the front stay on it until they are
                                    // overwritten below.
                                    sFormat = StringFormat.GenericDefault;
                                    try
                                    {
                                        var decoration = DEntry.SelectPropertyValue("TextDecorations",
                                            element.Name.Split('_')[1]);
                                        if (decoration.Equals("Underline"))
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Underline);
                                        if (drawFont.Bold)
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Bold);
                                        if (decoration.Equals("Strikethrough"))
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Strikeout);
                                        if (font_italic)
                                            drawFont = new Font(drawFont, drawFont.Style | FontStyle.Italic);
                                    }
                                    catch
                                    {
                                    }

                                    // Example: a Left thickness of 3 on a 120x40 box gives a text
                                    // area of (x+3, y+3, 114x34).
                                    if (!((Control) element).BorderThickness.Left.ToString().Equals("0"))
                                    {
                                        drawRect.X = drawRect.X + (float) ((Control) element).BorderThickness.Left;
                                        drawRect.Y = drawRect.Y + (float) ((Control) element).BorderThickness.Left;
                                        drawRect.Width = drawRect.Width -
                                                         (float) (((Control) element).BorderThickness.Left*2);
                                        drawRect.Height = drawRect.Height -
                                                          (float) (((Control) element).BorderThickness.Left*2);
                                    }

                                    // The TextBox cast applies here as well. A DesignControl of
                                    // another kind throws and is dropped.
                                    sFormat.Alignment = GetStringAlignment(((TextBox) element).TextAlignment);
                                    sFormat.LineAlignment =
                                        GetStringAlignmentV(((Control) element).VerticalContentAlignment);
                                    e.Graphics.ResetTransform();
                                    matrix = new System.Drawing.Drawing2D.Matrix();
                                    matrix.RotateAt((float) rt.Angle,
                                        new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                    e.Graphics.Transform = matrix;
                                    e.Graphics.FillRectangle(sbBack, drawRect);
                                    // Single-line text grows to its measured size plus 2, as on
                                    // the front.
                                    if (((TextBox) element).LineCount == 1)
                                    {
                                        using (var g = Graphics.FromImage(new Bitmap(1, 1)))
                                        {
                                            var dwidth = g.MeasureString(((TextBox) element).Text,
                                                drawFont);
                                            var width = Convert.ToDouble(dwidth.Width);
                                            var height = Convert.ToDouble(dwidth.Height);
                                            if (width > drawRect.Width)
                                                drawRect.Width = ((float) width) + 2;
                                            if (height > drawRect.Height)
                                                drawRect.Height = ((float) height) + 2;
                                        }
                                    }
                                    else
                                    {
                                        // Multi-line text widens to the widest measured line plus
                                        // 2. Its height is left as laid out.
                                        for (var i = 0; i < ((TextBox) element).LineCount; i++)
                                        {
                                            using (var g = Graphics.FromImage(new Bitmap(1, 1)))
                                            {
                                                var dwidth = g.MeasureString(((TextBox) element).GetLineText(i),
                                                    drawFont);
                                                var width = Convert.ToDouble(dwidth.Width);
                                                if (width > drawRect.Width)
                                                    drawRect.Width = ((float) width) + 2;
                                            }
                                        }
                                    }

                                    // The text is drawn into the grown rectangle, with the back's
                                    // rotation still set.
                                    e.Graphics.DrawString(((TextBox) element).Text, drawFont, sbFore,
                                        drawRect, sFormat);
                                    try
                                    {
                                        if (!((Control) element).BorderThickness.Left.ToString().Equals("0"))
                                        {
                                            var clr =
                                                ColorTranslator.FromHtml(((Control) element).BorderBrush.ToString());
                                            // A whole-number thickness such as 3 gives a 3-unit
                                            // pen drawn inside the original box. A fractional
                                            // value throws, and only the outline is skipped.
                                            var penWidth =
                                                Convert.ToInt64(((Control) element).BorderThickness.Left.ToString());
                                            var pen = new Pen(clr, penWidth);
                                            pen.Alignment = PenAlignment.Inset;
                                            dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                            e.Graphics.DrawRectangle(pen, dest);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                e.Graphics.ResetTransform();
                            }
                            else if (element.GetType() == typeof (StackPanel))
                            {
                                // The back's barcode branch uses the same default Border for its
                                // outline colour and width as the front.
                                var activeBorder = new Border();
                                activeBorder.BorderBrush = System.Windows.Media.Brushes.White;
                                // The first child must be a BarcodePanel. Any other child fails
                                // the cast, and the element is dropped.
                                var bcp = (BarcodePanel) ((Panel) element).Children[0];
                                var rControlInstances = CollectionViewSource.GetDefaultView(
                                    element.GetValue(DragDropViewModel.CtrPCollection));
                                ctrX = (float) Canvas.GetLeft(element);
                                ctrY = (float) Canvas.GetTop(element);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) bcp.ActualWidth;
                                ctrHeight = (float) bcp.ActualHeight;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                var tmpbitmp = (BitmapImage) ((ImageBrush) bcp.Background).ImageSource;
                                dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                var dest1 = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                var pen =
                                    new Pen(ColorTranslator.FromHtml(activeBorder.BorderBrush.ToString()),
                                        Convert.ToInt64(activeBorder.BorderThickness.Left.ToString())*2);
                                // The outline is drawn before the rotation is set, so on the back
                                // it also stays axis-aligned.
                                e.Graphics.DrawRectangle(pen, dest1);
                                rt = (RotateTransform) element.RenderTransform;
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                colBack = ColorTranslator.FromHtml("#FFFFFF");
                                sbBack = new SolidBrush(colBack);
                                // A fresh barcode control is built here too. Only Data comes from
                                // the on-screen panel.
                                var barCodeControl1 = new BarcodeControl();
                                barCodeControl1.Data = bcp.Data;
                                barCodeControl1.ExtendedStyle = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes;
                                var crlinstsnce =
                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("CheckDigit"));
                                if (crlinstsnce != null)
                                    barCodeControl1.CheckDigit = (((ComboItem) crlinstsnce).ComboValue.Equals("Yes")
                                        ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                        : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No);
                                crlinstsnce =
                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("BarCodeFontFamily"));
                                if (crlinstsnce != null) barCodeControl1.FontName = ((ComboItem) crlinstsnce).ComboValue;
                                crlinstsnce =
                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("CheckDigit"));
                                if (crlinstsnce != null)
                                    barCodeControl1.CheckDigit = (((ComboItem) crlinstsnce).ComboValue.Equals("Yes")
                                        ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                        : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No);
                                {
                                    // Example: a 150x50 barcode renders into a 450x150 bitmap
                                    // before it is scaled back into the box.
                                    using (var cb1 = new Bitmap((int) ctrWidth*3, (int) ctrHeight*3))
                                    {
                                        crlinstsnce =
                                            rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                .FirstOrDefault(m => m.ActualPropertyName.Equals("EAN"));
                                        if (crlinstsnce != null)
                                        {
                                            if (((ComboItem) crlinstsnce).ComboValue.Equals("ISBN13"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISBN13;
                                            else if (((ComboItem) crlinstsnce).ComboValue.Equals("None"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.None;
                                            else if (((ComboItem) crlinstsnce).ComboValue.Equals("ISBN"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISBN;
                                            else if (((ComboItem) crlinstsnce).ComboValue.Equals("ISSN"))
                                                barCodeControl1.EANStandards =
                                                    Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.ISSN;
                                        }

                                        using (var gg = Graphics.FromImage(cb1))
                                        {
                                            barCodeControl1.ExtendedStyle = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;
                                            if (((int) rt.Angle != 0))
                                            {
                                                barCodeControl1.HumanText = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes;
                                                var ffinstance =
                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("FontFamily"));
                                                if (ffinstance != null)
                                                {
                                                    var fontfamily = ((DrawFontItem) ffinstance).FontValue;
                                                    var fsinstance =
                                                        rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                            .FirstOrDefault(
                                                                m => m.ActualPropertyName.Equals("FontSize"));
                                                    if (fsinstance != null)
                                                    {
                                                        // int.Parse throws on a non-numeric FontSize, and
                                                        // the element is dropped with only its outline
                                                        // printed.
                                                        var font_size = int.Parse(((UpDownItem) fsinstance).TextValue);
                                                        barCodeControl1.Font = new Font(fontfamily, font_size);
                                                    }
                                                }

                                                barCodeControl1.TextLocation =
                                                    ((((ComboItem)
                                                        rControlInstances.SourceCollection
                                                        .Cast<ControlViewModel>()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("Location")))
                                                        .ComboValue == "Bottom"))
                                                        ? Net.ConnectCode.Barcode.Barcodes.TextLocationEnum.Bottom
                                                        : Net.ConnectCode.Barcode.Barcodes.TextLocationEnum.Top;
                                                var crlInstance =
                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>
                                                        ()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("Alignment"));
                                                if (((ComboItem) crlInstance).ComboValue == "Left")
                                                    barCodeControl1.TextAlignment =
                                                        Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum.Near;
                                                else if (((ComboItem) crlInstance).ComboValue == "Center")
                                                    barCodeControl1.TextAlignment =
                                                        Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum.Center;
                                                else if (((ComboItem) crlInstance).ComboValue == "Right")
                                                    barCodeControl1.TextAlignment =
                                                        Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum.Far;
                                            }
                                            else
                                                barCodeControl1.HumanText = Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;

                                            // DrawBarcode fills the whole 3x bitmap, including any
                                            // text the library draws for a rotated barcode.
                                            barCodeControl1.DrawBarcode(gg,
                                                new Rectangle(0, 0, (int) ctrWidth*3, (int) ctrHeight*3));
                                        }

                                        crlinstsnce =
                                            rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                .FirstOrDefault(m => m.ActualPropertyName.Equals("HumanText"));
                                        if (crlinstsnce != null)
                                            barCodeControl1.HumanText =
                                                (((ComboItem) crlinstsnce).ComboValue.Equals("Yes")
                                                    ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                                    : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No);

                                        // The 3x bitmap is drawn into the control box with the
                                        // rotation still set.
                                        e.Graphics.DrawImage(cb1, ctrX, ctrY, ctrWidth, ctrHeight);
                                    }

                                    crlinstsnce =
                                        rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                            .FirstOrDefault(m => m.ActualPropertyName.Equals("HumanText"));
                                    // Hand-drawn barcode text is limited to unrotated barcodes, as
                                    // on the front.
                                    if (((crlinstsnce) != null) && ((int) rt.Angle == 0))
                                    {
                                        if (((ComboItem) crlinstsnce).ComboValue.Equals("Yes"))
                                        {
                                            var ffinstance =
                                                rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                    .FirstOrDefault(m => m.ActualPropertyName.Equals("FontFamily"));
                                            if (ffinstance != null)
                                            {
                                                var fontfamily = ((DrawFontItem) ffinstance).FontValue;
                                                var fsinstance =
                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>()
                                                        .FirstOrDefault(m => m.ActualPropertyName.Equals("FontSize"));
                                                if (fsinstance != null)
                                                {
                                                    // Example: a stored size of 40 gives a 7-point font.
                                                    // A stored size of 33 or less gives a size the Font
                                                    // constructor rejects, and the text is not drawn.
                                                    var font_size = int.Parse(((UpDownItem) fsinstance).TextValue)-33;
                                                    using (
                                                        var gg = Graphics.FromImage(new Bitmap(1, 1)))
                                                    {
                                                        var size = gg.MeasureString(BarcodeControl.humantext,
                                                            new Font(fontfamily, font_size));
                                                        // A missing Location entry throws here, after the
                                                        // barcode image is already on the page.
                                                        if (((ComboItem)rControlInstances.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Equals("Location"))).ComboValue == "Bottom")
                                                        {
                                                            barCodeControl1.ExtendedStyle =
                                                                Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;
                                                            if (barCodeControl1.ExtendedStyle ==
                                                                Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes
                                                                &&
                                                                ((barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .INTERLEAVED25) ||
                                                                 (barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .STANDARD25) ||
                                                                 (barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .EANJAN13) ||
                                                                 (barCodeControl1.BarcodeType ==
                                                                  Net.ConnectCode.Barcode.Barcodes.BarcodeEnum
                                                                      .EANJAN8)))
                                                            {
                                                                barCodeControl1.TextAlignment =
                                                                    Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum
                                                                        .Near;
                                                                using (var cb1 =
                                                                    new Bitmap(
                                                                        canvaswidth, canvasheight))
                                                                {
                                                                    using (var gg1 = Graphics.FromImage(cb1))
                                                                    {
                                                                        barCodeControl1.DrawBarcode(gg1, dest);

                                                                    }
                                                                }

                                                                barCodeControl1.DrawExtendedTextBarcode(
                                                                    e.Graphics,
                                                                    BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.White,
                                                                    System.Drawing.Brushes.Black,
                                                                    BarcodeControl.txtheight, (int) ctrX,
                                                                    (int) ctrY);
                                                            }
                                                            else
                                                            {
                                                                var crlInstance =
                                                                        rControlInstances.SourceCollection.Cast<ControlViewModel>().
                                                                        FirstOrDefault(
                                                                            m => m.ActualPropertyName.Equals(
                                                                                "Alignment"));
                                                                // Left text starts at ctrX, and its white strip
                                                                // covers the full control width along the bottom.
                                                                if (((ComboItem) crlInstance).ComboValue == "Left")
                                                                {
                                                                    e.Graphics.FillRectangle(
                                                                        System.Drawing.Brushes.White, ctrX,
                                                                        ctrY + (ctrHeight - size.Height),
                                                                        ctrWidth, size.Height);
                                                                    e.Graphics.DrawString(BarcodeControl.humantext,
                                                                        new Font(fontfamily, font_size),
                                                                        System.Drawing.Brushes.Black,
                                                                        new PointF(ctrX,
                                                                            ctrY + (ctrHeight - size.Height)));
                                                                }
                                                                else if (((ComboItem)
                                                                          crlInstance).ComboValue == "Center")
                                                                {
                                                                    // The back's centred strip is not moved by 1px,
                                                                    // unlike the front.
                                                                    e.Graphics.FillRectangle(
                                                                        System.Drawing.Brushes.White,
                                                                        ctrX,
                                                                        ctrY +
                                                                        (ctrHeight - size.Height), ctrWidth,
                                                                        size.Height);
                                                                    e.Graphics.DrawString(BarcodeControl.humantext,
                                                                        new Font(fontfamily, font_size),
                                                                        System.Drawing.Brushes.Black,
                                                                        new PointF(
                                                                            (ctrX +
                                                                             (float)
                                                                                 ((ctrWidth/2) - (size.Width/2))),
                                                                            ctrY + (ctrHeight - size.Height)));
                                                                }
                                                                else if (((ComboItem)
                                                                          crlInstance).ComboValue == "Right")
                                                                {
                                                                    // Right text ends at the control's right edge. Its
                                                                    // strip covers the full width along the bottom.
                                                                    e.Graphics.FillRectangle(
                                                                        System.Drawing.Brushes.White, ctrX,
                                                                        ctrY + (ctrHeight - size.Height),
                                                                        ctrWidth, size.Height);
                                                                    e.Graphics.DrawString(BarcodeControl.humantext,
                                                                        new Font(fontfamily, font_size),
                                                                        System.Drawing.Brushes.Black,
                                                                        new PointF(
                                                                            ctrX + (ctrWidth - size.Width),
                                                                            ctrY + (ctrHeight - size.Height)));
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            var crlInstance =
                                                                    rControlInstances.SourceCollection.Cast<ControlViewModel>().
                                                                    FirstOrDefault(
                                                                        m =>
                                                                            m.ActualPropertyName.Equals("Alignment"));
                                                            // Top-left text starts at the control's top-left
                                                            // corner, over a white strip as tall as the text.
                                                            if (((ComboItem) crlInstance).ComboValue == "Left")
                                                            {
                                                                e.Graphics.FillRectangle(System.Drawing.Brushes.White,
                                                                    ctrX, ctrY,
                                                                    ctrWidth, size.Height);
                                                                e.Graphics.DrawString(BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.Black,
                                                                    new PointF(ctrX, ctrY));
                                                            }
                                                            else if (((ComboItem) crlInstance).ComboValue == "Center")
                                                            {
                                                                e.Graphics.FillRectangle(System.Drawing.Brushes.White,
                                                                    ctrX, ctrY,
                                                                    ctrWidth, size.Height);
                                                                e.Graphics.DrawString(BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.Black,
                                                                    new PointF(
                                                                        ctrX +
                                                                        (float) ((ctrWidth/2) - (size.Width/2)), ctrY));
                                                            }
                                                            else if (((ComboItem) crlInstance).ComboValue == "Right")
                                                            {
                                                                // On the back, the Right top strip is a float
                                                                // rectangle, while the front uses an integer one.
                                                                e.Graphics.FillRectangle(System.Drawing.Brushes.White,
                                                                    ctrX, ctrY,
                                                                    ctrWidth, size.Height);
                                                                e.Graphics.DrawString(BarcodeControl.humantext,
                                                                    new Font(fontfamily, font_size),
                                                                    System.Drawing.Brushes.Black,
                                                                    new PointF(ctrX + (ctrWidth - size.Width), ctrY));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The rotation is cleared so it does not reach the next element.
                                e.Graphics.ResetTransform();
                            }
                            else if (element.GetType() == typeof (BarcodePanel))
                            {
                                // A BarcodePanel placed directly on the back is printed as an
                                // unrotated snapshot, as on the front.
                                var tmpele = (BarcodePanel) element;
                                ctrX = (float) Canvas.GetLeft(tmpele);
                                ctrY = (float) Canvas.GetTop(tmpele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) tmpele.ActualWidth;
                                ctrHeight = (float) tmpele.ActualHeight;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                using (var newStream = new MemoryStream())
                                {
                                    be = new GifBitmapEncoder();
                                    be.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(tmpele) as BitmapSource));
                                    be.Save(newStream);

                                    using (var ret = new Bitmap(newStream))
                                    {
                                        e.Graphics.DrawImage(ret, drawRect);
                                    }
                                }
                            }
                            else if (element.GetType() == typeof (Border))
                            {
                                // Photos on the back follow the front's steps: stored adjustments,
                                // the image effect, a PNG snapshot, then a crop helper.
                                var tmpele = (Border) element;
                                ctrX = (float) Canvas.GetLeft(tmpele);
                                ctrY = (float) Canvas.GetTop(tmpele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) tmpele.ActualWidth;
                                ctrHeight = (float) tmpele.ActualHeight;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                rt = (RotateTransform) element.RenderTransform;
                                colBack = ColorTranslator.FromHtml(tmpele.BorderBrush.ToString());
                                colFront = ColorTranslator.FromHtml(tmpele.BorderBrush.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                dest = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                imgdest.Source = ((Image) ((Border) element).Child).Source;
                                if (LiveLinkRow == null)
                                {
                                    // The stored adjustments are looked up by CardID, RecordId and
                                    // the image number taken from the child's name.
                                    var imgdr = ImageProcess.SelectCroppedImage((int) CardID, Int32.Parse(RecordId),
                                        Int32.Parse(
                                            ((FrameworkElement) ((Border) element).Child).Name
                                                .Substring(((FrameworkElement) ((Border) element).Child).Name
                                                    .LastIndexOf('_') + 1)));
                                    if (imgdr != null)
                                    {
                                        bVal = Double.Parse(imgdr["Brightness"].ToString());
                                        cVal = Double.Parse(imgdr["Contrast"].ToString());
                                        Transp_Val = Double.Parse(imgdr["Transparency"].ToString());
                                        ChromaVal = Double.Parse(imgdr["ChromaKey"].ToString());
                                        SVal = Double.Parse(imgdr["Saturation"].ToString());
                                        SharpVal = Double.Parse(imgdr["Sharpness"].ToString());
                                    }

                                    ApplyImageEffect(imgdest);
                                }

                                // The PNG encoder keeps the adjusted photo's full colour and alpha
                                // channel for the crop helper.
                                var encoder = new PngBitmapEncoder();
                                imgdest.Width = ((Image) ((Border) element).Child).Source.Width;
                                imgdest.Height = ((Image) ((Border) element).Child).Source.Height;
                                encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(imgdest) as BitmapSource));
                                using (var ms = new MemoryStream())
                                {
                                    var imageId =
                                        ((FrameworkElement) ((Border) element).Child).Name.Substring(
                                            ((FrameworkElement) ((Border) element).Child).Name.LastIndexOf('_') + 1);

                                    encoder.Save(ms);
                                    if (LiveLinkRow == null)
                                    {
                                        using (
                                            var imageSources = ImageProcess.SelectImageSources(imageId, int.Parse(RecordIDSt),
                                                CardId.ToString()))
                                        {
                                            if (imageSources.Tables[0].Rows.Count > 0)
                                            {
                                                // The ending of the first row's ImageType chooses
                                                // the JPG or PNG crop path, as on the front.
                                                if (imageSources.Tables[0].Rows[0]["ImageType"].ToString().ToLower().EndsWith(
                                                    "jpg") ||
                                                    imageSources.Tables[0].Rows[0]["ImageType"].ToString().ToLower().EndsWith(
                                                        "png") ||
                                                    imageSources.Tables[0].Rows[0]["ImageType"].ToString().ToLower().EndsWith
                                                        (
                                                            "gif"))
                                                    CropImageSave.PrintJpgImageCropped((Border) element, rt, dest,
                                                        element, e.Graphics,
                                                        (int) CardId, RecordId, ctrX, ctrY, ctrWidth, ctrHeight,
                                                        drawRect, matrix,
                                                        color, ms);
                                                else
                                                    CropImageSave.PrintPngImageCropped((Border) element, rt, dest,
                                                        element, e.Graphics, (int) CardId,
                                                        RecordId, ctrX, ctrY, ctrWidth, ctrHeight, drawRect, matrix,
                                                        color, ms);
                                            }
                                            else if (
                                                ((FrameworkElement) ((Border) element).Child).ToolTip.ToString() ==
                                                "SIGNATURE")
                                                CropImageSave.PrintPngImageCropped((Border) element, rt, dest, element,
                                                    e.Graphics, (int) CardId,
                                                    RecordId, ctrX, ctrY, ctrWidth, ctrHeight, drawRect, matrix, color,
                                                    ms);
                                            else
                                                CropImageSave.PrintPngImageCropped((Border) element, rt, dest,
                                                    element, e.Graphics, (int) CardId,
                                                    RecordId, ctrX, ctrY, ctrWidth, ctrHeight, drawRect, matrix, color,
                                                    ms);
                                        }
                                    }
                                    else
                                        CropImageSave.PrintPngImageCropped((Border) element, rt, dest, element,
                                            e.Graphics, (int) CardId,
                                            "0",
                                            ctrX, ctrY, ctrWidth, ctrHeight, drawRect, matrix, color, ms);
                                    // Frames are cleared once the crop helper has used the stream.
                                    encoder.Frames.Clear();
                                }
                            }
                            else if (element.GetType() == typeof (Image))
                            {
                                try
                                {
                                    rt = (RotateTransform) element.RenderTransform;
                                    // As on the front, a BitmapImage source is encoded from the
                                    // element's own Source.
                                    if (((Image) element).Source.GetType() == typeof (BitmapImage))
                                    {
                                        using (var newStream = new MemoryStream())
                                        {
                                            // The back's pictures are re-encoded as GIF too, so
                                            // the same palette limit applies.
                                            be = new GifBitmapEncoder();
                                            be.Frames.Add(
                                                BitmapFrame.Create(((Image) element).Source as BitmapSource));
                                            be.Save(newStream);

                                            using (var imgsource = new Bitmap(newStream))
                                            {
                                                ctrX = (float) Canvas.GetLeft(element);
                                                ctrY = (float) Canvas.GetTop(element);
                                                ctrX += (float) leftmargin;
                                                ctrY += (float) topmargin;
                                                ctrWidth = (float) element.ActualWidth;
                                                ctrHeight = (float) element.ActualHeight;
                                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                                e.Graphics.ResetTransform();
                                                matrix = new System.Drawing.Drawing2D.Matrix();
                                                matrix.RotateAt((float) rt.Angle,
                                                    new PointF((int) (ctrX + (ctrWidth/2)),
                                                        (int) (ctrY + (ctrHeight/2))));
                                                e.Graphics.Transform = matrix;
                                                e.Graphics.DrawImage(imgsource, drawRect);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        using (var newStream = new MemoryStream())
                                        {
                                            be = new GifBitmapEncoder();
                                            be.Frames.Add(BitmapFrame.Create(((Image) element).Source as BitmapSource));
                                            be.Save(newStream);

                                            using (var imgsource = new Bitmap(newStream))
                                            {
                                                ctrX = (float) Canvas.GetLeft(element);
                                                ctrY = (float) Canvas.GetTop(element);
                                                ctrX += (float) leftmargin;
                                                ctrY += (float) topmargin;
                                                ctrWidth = (float) element.ActualWidth;
                                                ctrHeight = (float) element.ActualHeight;
                                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                                e.Graphics.ResetTransform();
                                                matrix = new System.Drawing.Drawing2D.Matrix();
                                                matrix.RotateAt((float) rt.Angle,
                                                    new PointF((int) (ctrX + (ctrWidth/2)),
                                                        (int) (ctrY + (ctrHeight/2))));
                                                e.Graphics.Transform = matrix;
                                                e.Graphics.DrawImage(imgsource, drawRect);
                                            }
                                        }
                                    }
                                }
                                catch
                                {//ignore exception, no images can be drawn anyway
                                }
                            }
                            else if (element.GetType() == typeof (EllipseControl))
                            {
                                // Ellipses on the back use the same set size, fill, rotation and
                                // inset stroke as on the front.
                                var ellipseele = (EllipseControl) element;
                                ctrX = (float) Canvas.GetLeft(ellipseele);
                                ctrY = (float) Canvas.GetTop(ellipseele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) ellipseele.Width;
                                ctrHeight = (float) ellipseele.Height;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                rt = (RotateTransform) element.RenderTransform;
                                colBack = ColorTranslator.FromHtml(ellipseele.ElipseBackground.Color.ToString());
                                colFront = ColorTranslator.FromHtml(ellipseele.Foreground.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                e.Graphics.FillEllipse(sbBack, drawRect);
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                e.Graphics.DrawEllipse(
                                    new Pen(ColorTranslator.FromHtml(ellipseele.EllipseStroke.Color.ToString()),
                                        (float) ellipseele.StrokeThickness)
                                    {
                                        Alignment = PenAlignment.Inset
                                    }, drawRect);
                            }
                            else if (element.GetType() == typeof(RectangleControl))
                            {
                                // Rectangles on the back are filled and outlined as on the front.
                                // Only the test that chooses rounded corners differs.
                                var rectctrele = (RectangleControl) element;
                                ctrX = (float) Canvas.GetLeft(rectctrele);
                                ctrY = (float) Canvas.GetTop(rectctrele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) rectctrele.Width;
                                ctrHeight = (float) rectctrele.Height;
                                drawRect = new RectangleF(ctrX, ctrY, ctrWidth, ctrHeight);
                                rt = (RotateTransform) element.RenderTransform;
                                colBack = ColorTranslator.FromHtml(rectctrele.RectBackground.Color.ToString());
                                colFront = ColorTranslator.FromHtml(rectctrele.Foreground.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                e.Graphics.FillRectangle(sbBack, drawRect);
                                var ctrDrawRect = new Rectangle((int) ctrX, (int) ctrY, (int) ctrWidth, (int) ctrHeight);
                                var rectPen =
                                    new Pen(
                                        new SolidBrush(ColorTranslator.FromHtml(rectctrele.RectangleStroke.Color.ToString())),
                                        (float) rectctrele.StrokeThickness)
                                    {
                                        Alignment = PenAlignment.Inset
                                    };
                                // The back tests RadiusY, where the front tests RadiusX. Both use
                                // RadiusY as the radius.
                                if (rectctrele.RadiusY >= 1.0)
                                    DrawRoundRect(e.Graphics, rectPen, ctrDrawRect.X, ctrDrawRect.Y,
                                        ctrDrawRect.Width,
                                        ctrDrawRect.Height, (float) rectctrele.RadiusY);
                                else
                                    e.Graphics.DrawRectangle(rectPen, ctrDrawRect);
                            }
                            else if (element.GetType() == typeof (LineControl))
                            {
                                var linectrele = (LineControl) element;
                                ctrX = (float) Canvas.GetLeft(linectrele);
                                ctrY = (float) Canvas.GetTop(linectrele);
                                ctrX += (float) leftmargin;
                                ctrY += (float) topmargin;
                                ctrWidth = (float) linectrele.Width;
                                ctrHeight = (float) linectrele.Height;
                                // The back uses the same bar offsets as the front. A 20-high line
                                // gives a 9-high bar starting 5 units below ctrY.
                                drawRect = new RectangleF(ctrX, ctrY + 5, ctrWidth, ctrHeight - 11);
                                rt = (RotateTransform) element.RenderTransform;
                                colBack = ColorTranslator.FromHtml(linectrele.LineStroke.Color.ToString());
                                colFront = ColorTranslator.FromHtml(linectrele.Foreground.ToString());
                                sbBack = new SolidBrush(colBack);
                                sbFore = new SolidBrush(colFront);
                                e.Graphics.ResetTransform();
                                matrix = new System.Drawing.Drawing2D.Matrix();
                                matrix.RotateAt((float) rt.Angle,
                                    new PointF((int) (ctrX + (ctrWidth/2)), (int) (ctrY + (ctrHeight/2))));
                                e.Graphics.Transform = matrix;
                                e.Graphics.FillRectangle(sbBack, drawRect);
                            }

                            // The shared reset after each element also runs on the back.
                            e.Graphics.ResetTransform();
                        }
                        catch
                        {
                            //diable exception as there is request to call uncalled control.
                        }
                    }

                    // The back is always the last page of the job.
                    e.HasMorePages = false;
                    // The back encodes the stripe unless the position is "back", compared
                    // case-insensitively. With mag_printed still 0, a Both job whose position is
                    // neither "front" nor "back" encodes on both pages.
                    if ((mag_printed == 0) && (!magposition.ToLower().Equals("back")))
                    {
                        // The back's encoding block matches the front's, with the same COM rethrow
                        // and the same outer handling.
                        try
                        {
                            var drespre = dsDEntry.Tables[0].Rows.Cast<DataRow>()
                                .FirstOrDefault(x => x["TypeName"].ToString() == "MAGNETIC STRIPE");
                            if (drespre != null)
                            {
                                PropertyDesignId = Convert.ToDecimal(drespre["DesignId"]);
                                foreach (
                                    var r in
                                        PropertyDataTable.AsEnumerable()
                                            .Where(
                                                s =>
                                                    Convert.ToDecimal(s["DesignId"]) == PropertyDesignId &&
                                                    s["ActualPropertyName"].ToString() == "Track1").ToList())
                                {
                                    // The loop body only splits the text and keeps nothing.
                                    var t1date = r[1].ToString().Replace(@"<", "").Replace(@">", "");
                                    var t1arr = t1date.Split('\n');
                                }

                                var track1 =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "Track1");
                                var track2 =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "Track2");
                                var track3 =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "Track3");

                                // A missing DeviceName row makes this indexer throw, which ends
                                // the back through the outer catch.
                                var devicename =
                                    PropertyDataTable.AsEnumerable()
                                        .FirstOrDefault(s => s["ActualPropertyName"].ToString() == "DeviceName")[
                                            "PropertyValue"].ToString();

                                // The templates are upper-cased before substitution, as on the
                                // front.
                                var T1 = track1["PropertyValue"].ToString().Replace("\n", "").ToUpper();
                                var T2 = track2["PropertyValue"].ToString().Replace("\n", "").ToUpper();
                                var T3 = track3["PropertyValue"].ToString().Replace("\n", "").ToUpper();

                                var T1start = 0;
                                while (T1.IndexOf('<', T1start) > -1)
                                {
                                    try
                                    {
                                        // After a successful replace, the scan resumes at the same
                                        // index.
                                        T1start = T1.IndexOf('<', T1start);
                                        var T1end = T1.IndexOf('>', T1start);
                                        var fldname = T1.Substring(T1start, T1end - T1start + 1);
                                        var t1dt =
                                            PropertyDataTable.AsEnumerable()
                                                .FirstOrDefault(
                                                    f =>
                                                        f["PropertyValue"].ToString().ToLower() ==
                                                        fldname.ToLower().Replace("<", "").Replace(">", ""));
                                        // A placeholder with no matching PropertyValue row throws
                                        // here, and the catch steps past it.
                                        var tdesignId = int.Parse(t1dt["DesignId"].ToString());
                                        var tfldd = DEntry.SelectFldValue((int) CardID, int.Parse(RecordId), tdesignId);
                                        // Replace swaps every copy of the placeholder in the track
                                        // at once.
                                        T1 = T1.Replace(fldname, tfldd);
                                    }
                                    catch
                                    {
                                        T1start++;
                                    }
                                }

                                var T2start = 0;
                                while (T2.IndexOf('<', T2start) > -1)
                                {
                                    try
                                    {
                                        T2start = T2.IndexOf('<', T2start);
                                        var T2end = T2.IndexOf('>', T2start);
                                        var fldname = T2.Substring(T2start, T2end - T2start + 1);
                                        var tdesignId =
                                            int.Parse(
                                                PropertyDataTable.AsEnumerable()
                                                    .FirstOrDefault(
                                                        f =>
                                                            f["PropertyValue"].ToString().ToLower() ==
                                                            fldname.ToLower().Replace("<", "").Replace(">", ""))[
                                                                "DesignId"]
                                                    .ToString());
                                        var tfldd = DEntry.SelectFldValue((int) CardID, int.Parse(RecordId), tdesignId);
                                        T2 = T2.Replace(fldname, tfldd);
                                    }
                                    catch
                                    {
                                        T2start++;
                                    }
                                }

                                var T3start = 0;
                                while (T3.IndexOf('<', T3start) > -1)
                                {
                                    try
                                    {
                                        T3start = T3.IndexOf('<', T3start);
                                        var T3end = T3.IndexOf('>', T3start);
                                        var fldname = T3.Substring(T3start, T3end - T3start + 1);
                                        var tdesignId =
                                            int.Parse(
                                                PropertyDataTable.AsEnumerable()
                                                    .FirstOrDefault(
                                                        f =>
                                                            f["PropertyValue"].ToString().ToLower() ==
                                                            fldname.ToLower().Replace("<", "").Replace(">", ""))[
                                                                "DesignId"]
                                                    .ToString());
                                        var tfldd = DEntry.SelectFldValue((int) CardID, int.Parse(RecordId),
                                            tdesignId);
                                        T3 = T3.Replace(fldname, tfldd);
                                    }
                                    catch
                                    {
                                        T3start++;
                                    }
                                }

                                // Device names are tested in a fixed order by substring. A name
                                // containing more than one keyword uses the first branch that
                                // matches.
                                if (devicename.ToLower().Contains("polaroid"))
                                {
                                    // docprinter is the same name that PrinterName was reset to at
                                    // the start of this side.
                                    if (docprinter.ToLower().StartsWith("xps"))
                                    {
                                        e.Graphics.DrawString("~1%" + T1.ToUpper() + "?",
                                            new Font("Arial", 12), Brushes.Red, new PointF(10, (100)));
                                        e.Graphics.DrawString("~2%" + T2.ToUpper() + "?",
                                            new Font("Arial", 12), Brushes.Red, new PointF(70, (100)));
                                        e.Graphics.DrawString("~3%" + T3.ToUpper() + "?",
                                            new Font("Arial", 12), Brushes.Red, new PointF(120, (100)));
                                    }
                                    else
                                        Magnetic.MagneticReader.PolaroidEncoding(
                                            int.Parse(e.Graphics.GetHdc().ToString()), T1, T2, T3);
                                }
                                else if (devicename.ToLower().Contains("fargo"))
                                {
                                    e.Graphics.DrawString("",
                                        new Font("Arial", 10), Brushes.Black, new PointF(0, 0));
                                    // Example: T1 "X1", T2 "22" and an empty T3 give "~1%X1?
                                    // ~2;22? ~3;?".
                                    e.Graphics.DrawString("~1%" + T1 + "? " + "~2;" + T2 + "? ~3;" + T3 + "?",
                                        new Font("Arial", 12), Brushes.Black, new PointF(0, 0));
                                }
                                else if (devicename.ToLower().Contains("zebra"))
                                {
                                    // All three strings are drawn at (170, 170), with only track 1
                                    // upper-cased again.
                                    e.Graphics.DrawString("~1" + T1.ToUpper(), new Font("Arial", 12),
                                        Brushes.Black, new System.Drawing.Point(170, 170));
                                    e.Graphics.DrawString("~2" + T2, new Font("Arial", 12), Brushes.Black,
                                        new System.Drawing.Point(170, 170));
                                    e.Graphics.DrawString("~3" + T3, new Font("Arial", 12), Brushes.Black,
                                        new System.Drawing.Point(170, 170));
                                }
                                else if (devicename.ToLower().Equals("custom"))
                                {
                                    var t1st = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track1StartSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t1end = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track1EndSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t2st = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track2StartSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t2end = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track2EndSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t3st = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track3StartSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    var t3end = PropertyDataTable.AsEnumerable().Where(s => s["ActualPropertyName"].ToString() == "Track3EndSentinal").FirstOrDefault()["PropertyValue"].ToString();
                                    // The custom line joins each track with its own sentinels and
                                    // single spaces, drawn at one point.
                                    e.Graphics.DrawString(t1st + T1 + t1end + " " + t2st + T2 + t2end + " " + t3st + T3 + t3end,
                                        new Font("Arial", 12), Brushes.Black, new System.Drawing.Point(170, 170));
                                }
                            }
                        }
                        catch (COMException exp)
                        {
                            // throw with no operand rethrows the caught exception and keeps its
                            // original stack trace.
                            throw;
                        }
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any error stops drawing for this page and is shown to the user. The Demo mark
                // below is still drawn.
                MessageBox.Show(ex.Message);
            }
            
            // Registered copies return here with no watermark.
            if (UtilityFunctions.CheckRegisteredOrNot()) return;

            // br is the shared black system brush. It belongs to the Brushes class and is not
            // disposed here.
            br = Brushes.Black;
            // The Demo mark starts at the centre of the front canvas's actual size, with no margin
            // offset. It prints on every page, the back included.
            e.Graphics.DrawString("Demo",
                new Font("Arial", 10), br, (int) FrontCanvas.ActualWidth/2,
                (int) FrontCanvas.ActualHeight/2);
        }

        #endregion
    }
}
