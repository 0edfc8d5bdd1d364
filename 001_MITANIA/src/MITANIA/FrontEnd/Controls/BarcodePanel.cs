/*
 * Draws a linear barcode as the panel's own background image. Every property setter stores its
 * value and calls RefreshBarcode. RefreshBarcode copies all settings into one ConnectCode
 * BarcodeControl, paints it onto a white bitmap of width by height pixels, and turns that PNG into
 * a stretched ImageBrush. Nothing is drawn until Data is set and both sizes are positive, and a
 * setting the library rejects leaves the previous image in place.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Net.ConnectCode.Barcode.Barcodes;

namespace MITANIA.FrontEnd.Controls
{
    /// <summary>
    /// The linear barcode placed on a card: a panel whose background is the barcode image, redrawn
    /// whenever a setting changes. The design and data entry screens host it in a StackPanel.
    /// </summary>
    public class BarcodePanel : StackPanel
    {
        /// <summary>
        /// One control is reused for every redraw, and RefreshBarcode rewrites each of its settings
        /// before drawing, so nothing carries over from an earlier call.
        /// </summary>
        private Net.ConnectCode.BarcodeControl barcodeControl1 = new Net.ConnectCode.BarcodeControl();
        private string _fontName = "Arial";
        private string _fontsize = "9";
        private string _barcodefont = "Code 128 Auto";
        private bool _humantext = true;
        private bool _checkdigit = true;
        /// <summary>
        /// Passed on as the numeric value of EANStandardsEnum by a plain cast.
        /// </summary>
        private int _EANStandards = 0;
        private string _alignment = "Center";
        private string _location = "Bottom";
        private string _data;
        private int _width = 120;
        private int _height = 50;

        public string fontName { get { return _fontName; } set { _fontName = value; RefreshBarcode(); } }
        public string fontsize { get { return _fontsize; } set { _fontsize = value; RefreshBarcode(); } }
        public string BarcodeFont { get { return _barcodefont; } set { _barcodefont = value; RefreshBarcode(); } }
        public bool HumanText { get { return _humantext; } set { _humantext = value; RefreshBarcode(); } }
        public bool CheckDigit { get { return _checkdigit; } set { _checkdigit = value; RefreshBarcode(); } }
        public int EANStandards { get { return _EANStandards; } set { _EANStandards = value; RefreshBarcode(); } }
        public string alignment { get { return _alignment; } set { _alignment = value; RefreshBarcode(); } }
        public string location { get { return _location; } set { _location = value; RefreshBarcode(); } }
        public string Data { get { return _data; } set { _data = value; RefreshBarcode(); } }
        public int width { get { return _width; } set { _width = value; RefreshBarcode(); } }
        public int height { get { return _height; } set { _height = value; RefreshBarcode(); } }

        private void RefreshBarcode()
        {
            // Setting properties one by one calls this many times. Until Data exists and both
            // sizes are positive it returns at once, so the panel keeps its old size and image.
            if (Data == null || width <= 0 || height <= 0)
                return;
            this.Width = width;
            this.Height = height;
            try
            {
                // fontsize is parsed with the current culture's number format; text that is not a
                // number throws, and the catch below drops the whole redraw.
                barcodeControl1.Font = new System.Drawing.Font(new System.Drawing.FontFamily(fontName), float.Parse(fontsize));
                barcodeControl1.CheckDigit = CheckDigit ? YesNoEnum.Yes : YesNoEnum.No;
                barcodeControl1.HumanText = HumanText ? YesNoEnum.Yes : YesNoEnum.No;
                barcodeControl1.EANStandards = (EANStandardsEnum)EANStandards;
                // Only "Left" and "Right" are recognised, so any other alignment text centres the
                // text; likewise any location other than "Top" puts it below.
                barcodeControl1.TextAlignment = alignment == "Left" ? TextAlignmentEnum.Near : alignment == "Right" ? TextAlignmentEnum.Far : TextAlignmentEnum.Center;
                barcodeControl1.TextLocation = location == "Top" ? TextLocationEnum.Top : TextLocationEnum.Bottom;
                // The font names are the enum names written with spaces, e.g. "Code 128 Auto".
                BarcodeEnum type;
                // Two names do not match an enum member once spaces are dropped, so they are
                // checked first. Other names parse case-insensitively without spaces, so "code 128
                // auto" gives Code128Auto, and unknown names fall back to Code128Auto.
                if (BarcodeFont == "Modified Plessy") type = BarcodeEnum.ModifiedPlessey;
                else if (BarcodeFont == "UCCEAN") type = BarcodeEnum.UCCEAN128;
                else if (!Enum.TryParse((BarcodeFont ?? "").Replace(" ", ""), true, out type)) type = BarcodeEnum.Code128Auto;
                barcodeControl1.BarcodeType = type;
                barcodeControl1.Data = Data;

                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height))
                {
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                    {
                        g.Clear(System.Drawing.Color.White);
                        barcodeControl1.DrawBarcode(g, new System.Drawing.Rectangle(0, 0, width, height));
                    }
                    MemoryStream ms = new MemoryStream();
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Position = 0;
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad makes the BitmapImage read the whole PNG at EndInit, so the image no
                    // longer depends on the stream afterwards.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();
                    ImageBrush brush = new ImageBrush(bitmapImage);
                    // Fill scales the bitmap to whatever size layout gives the panel.
                    brush.Stretch = Stretch.Fill;
                    this.Background = brush;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
