// Stand-in for the ConnectCode .NET barcode library: the BarcodeControl that BarcodePanel and the
// card printing set up and draw. The bars come from ZXing.Net; kinds ZXing cannot write (POSTNET,
// GS1 DataBar, EXT2/EXT5, Industrial/Standard 2 of 5) are drawn as Code 128 of the same data.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Net.ConnectCode.Barcode.Barcodes;
using ZXing;

namespace Net.ConnectCode
{
    public class BarcodeControl
    {
        /// <summary>The human-readable text of the barcode drawn last.</summary>
        public static string humantext = "";
        /// <summary>The height of that text in pixels.</summary>
        public static int txtheight = 0;

        public string Data { get; set; }
        public BarcodeEnum BarcodeType { get; set; } = BarcodeEnum.Code128Auto;
        /// <summary>
        /// This stub stores CheckDigit, ExtendedStyle, EANStandards and BarWidthRatio but never
        /// reads them when drawing, so they do not change the bars. In the library they do shape
        /// the barcode.
        /// </summary>
        public YesNoEnum CheckDigit { get; set; } = YesNoEnum.Yes;
        public YesNoEnum HumanText { get; set; } = YesNoEnum.Yes;
        public YesNoEnum ExtendedStyle { get; set; } = YesNoEnum.No;
        public EANStandardsEnum EANStandards { get; set; } = EANStandardsEnum.None;
        public TextAlignmentEnum TextAlignment { get; set; } = TextAlignmentEnum.Center;
        public TextLocationEnum TextLocation { get; set; } = TextLocationEnum.Bottom;
        public Font Font { get; set; } = new Font("Arial", 9);
        public string FontName { get { return Font.FontFamily.Name; } set { Font = new Font(value, Font.Size); } }
        public double BarWidthRatio { get; set; } = 3.0;

        /// <summary>Draws the bars, and the text when HumanText is Yes, into the rectangle.</summary>
        public void DrawBarcode(Graphics g, Rectangle rect)
        {
            humantext = Data ?? "";
            txtheight = HumanText == YesNoEnum.Yes ? (int)g.MeasureString(humantext, Font).Height : 0;
            int barTop = TextLocation == TextLocationEnum.Top ? rect.Top + txtheight : rect.Top;
            int barHeight = rect.Height - txtheight;
            bool[] bars = Encode();
            if (bars.Length > 0 && barHeight > 0)
            {
                float module = (float)rect.Width / bars.Length;
                for (int i = 0; i < bars.Length; i++)
                    if (bars[i])
                        g.FillRectangle(Brushes.Black, rect.Left + i * module, barTop, module, barHeight);
            }
            if (HumanText == YesNoEnum.Yes)
            {
                StringFormat format = new StringFormat();
                format.Alignment = TextAlignment == TextAlignmentEnum.Near ? StringAlignment.Near :
                                   TextAlignment == TextAlignmentEnum.Far ? StringAlignment.Far : StringAlignment.Center;
                int textTop = TextLocation == TextLocationEnum.Top ? rect.Top : rect.Bottom - txtheight;
                g.DrawString(humantext, Font, Brushes.Black, new RectangleF(rect.Left, textTop, rect.Width, txtheight), format);
            }
        }

        /// <summary>Draws text on a filled strip at x, y, as the extended EAN/UPC style puts it under the bars.</summary>
        public void DrawExtendedTextBarcode(Graphics g, string text, Font font, Brush back, Brush fore, int height, int x, int y)
        {
            SizeF size = g.MeasureString(text, font);
            g.FillRectangle(back, x, y, size.Width, height);
            g.DrawString(text, font, fore, x, y);
        }

        public byte[] GetPNGImage()
        {
            using (Bitmap bmp = new Bitmap(300, 100))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    DrawBarcode(g, new Rectangle(0, 0, bmp.Width, bmp.Height));
                }
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>One entry per module, true for a bar; empty when the data does not fit the kind.</summary>
        private bool[] Encode()
        {
            if (string.IsNullOrEmpty(Data))
                return new bool[0];
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            hints[EncodeHintType.MARGIN] = 0;
            BarcodeFormat format = BarcodeFormat.CODE_128;
            switch (BarcodeType)
            {
                case BarcodeEnum.Code39:
                case BarcodeEnum.Code39Ascii: format = BarcodeFormat.CODE_39; break;
                case BarcodeEnum.Code93: format = BarcodeFormat.CODE_93; break;
                case BarcodeEnum.Codabar: format = BarcodeFormat.CODABAR; break;
                case BarcodeEnum.EAN13:
                case BarcodeEnum.EANJAN13: format = BarcodeFormat.EAN_13; break;
                case BarcodeEnum.EAN8:
                case BarcodeEnum.EANJAN8: format = BarcodeFormat.EAN_8; break;
                case BarcodeEnum.UPCA: format = BarcodeFormat.UPC_A; break;
                case BarcodeEnum.UPCE: format = BarcodeFormat.UPC_E; break;
                case BarcodeEnum.I2of5:
                case BarcodeEnum.INTERLEAVED25:
                case BarcodeEnum.ITF14: format = BarcodeFormat.ITF; break;
                case BarcodeEnum.ModifiedPlessey: format = BarcodeFormat.MSI; break;
                case BarcodeEnum.UCCEAN128: hints[EncodeHintType.GS1_FORMAT] = true; break;
            }
            try
            {
                ZXing.Common.BitMatrix matrix = new MultiFormatWriter().encode(Data, format, 0, 1, hints);
                bool[] bars = new bool[matrix.Width];
                for (int i = 0; i < bars.Length; i++)
                    bars[i] = matrix[i, 0];
                return bars;
            }
            catch (System.Exception)
            {
                return new bool[0];
            }
        }
    }
}
