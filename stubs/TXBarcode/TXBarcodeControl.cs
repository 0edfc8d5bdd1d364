// Stand-in for the TX Text Control barcode control: the 2D barcode control TwoDBarcodePanel draws
// from. The symbol (QR Code, PDF417, DataMatrix) is encoded by ZXing.Net.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ZXing;
using ZXing.Common;

namespace TXTextControl.Barcode
{
    public enum BarcodeType { QRCode, Pdf417, DataMatrix }

    public class TXBarcodeControl : Control
    {
        public BarcodeType BarcodeType { get; set; } = BarcodeType.QRCode;
        public int UpperTextLength { get; set; }

        /// <summary>True when the text can be encoded in the given kind; else err says why.</summary>
        public static bool IsTextValid(BarcodeType type, string text, out string err)
        {
            err = "";
            try
            {
                Encode(type, text, 100, 100);
                return true;
            }
            catch (System.Exception ex)
            {
                err = ex.Message;
                return false;
            }
        }

        /// <summary>Writes the symbol in the control's colours, at its size (200 x 200 while it has none).</summary>
        public void SaveImage(Stream stream, ImageFormat format)
        {
            int width = Width > 0 ? Width : 200;
            int height = Height > 0 ? Height : 200;
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    Draw(g, new Rectangle(0, 0, width, height));
                bmp.Save(stream, format);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics, ClientRectangle);
        }

        private void Draw(Graphics g, Rectangle rect)
        {
            g.FillRectangle(new SolidBrush(BackColor), rect);
            if (string.IsNullOrEmpty(Text))
                return;
            BitMatrix matrix;
            try
            {
                matrix = Encode(BarcodeType, Text, rect.Width, rect.Height);
            }
            catch (System.Exception)
            {
                return;
            }
            float cellW = (float)rect.Width / matrix.Width;
            float cellH = (float)rect.Height / matrix.Height;
            using (SolidBrush fore = new SolidBrush(ForeColor))
                for (int y = 0; y < matrix.Height; y++)
                    for (int x = 0; x < matrix.Width; x++)
                        if (matrix[x, y])
                            g.FillRectangle(fore, rect.Left + x * cellW, rect.Top + y * cellH, cellW, cellH);
        }

        private static BitMatrix Encode(BarcodeType type, string text, int width, int height)
        {
            BarcodeFormat format = type == BarcodeType.Pdf417 ? BarcodeFormat.PDF_417 :
                                   type == BarcodeType.DataMatrix ? BarcodeFormat.DATA_MATRIX : BarcodeFormat.QR_CODE;
            System.Collections.Generic.Dictionary<EncodeHintType, object> hints = new System.Collections.Generic.Dictionary<EncodeHintType, object>();
            hints[EncodeHintType.MARGIN] = 0;
            return new MultiFormatWriter().encode(text, format, width, height, hints);
        }
    }
}
