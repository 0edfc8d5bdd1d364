/*
 * Shows a two-dimensional barcode as the background of a StackPanel. A Windows Forms TX barcode
 * control is configured, saved as PNG into memory and loaded into an ImageBrush. Each setter
 * stores its value and calls Refresh2DBarcode, except DataField when given null. Refresh2DBarcode
 * re-applies size and colors and rebuilds the brush, and the constructor runs it once with the 120
 * by 120 defaults.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using TXTextControl.Barcode;
using System.Windows.Media;

namespace MITANIA.FrontEnd.Controls
{
    public class TwoDBarcodePanel : StackPanel
    {
        private System.Windows.Controls.TextBlock textBlock;

        private string _DataField;
        private int _height = 120;
        private int _width = 120;
        public TXBarcodeControl txBarcodeControl1 = new TXBarcodeControl();
        /// <summary>
        /// This value reaches the control only through the BarcodeType setter; until that setter
        /// runs, the control uses its own type.
        /// </summary>
        private BarcodeType _BarcodeType = BarcodeType.QRCode;
        private string fontcolor = "#000000";
        private string backcolor = "#FFFFFF";
        public TwoDBarcodePanel()
        {
            Refresh2DBarcode();
            this.Focusable = false;
        }

        public string DataField
        {
            get
            {
                return _DataField;
            }
            set
            {
                _DataField = value;
                // Text is applied only when the control accepts it for the current barcode type.
                // Rejected text leaves the previous text in place, yet the panel still redraws.
                if (DataField != null)
                {
                    try
                    {
                        txBarcodeControl1.UpperTextLength = DataField.Length;
                    }
                    catch
                    {
                    }
                    string err;
                    if (TXBarcodeControl.IsTextValid(txBarcodeControl1.BarcodeType, DataField, out err))
                        this.txBarcodeControl1.Text = DataField;
                }
                if (DataField != null) Refresh2DBarcode();
            }
        }

        public int TwoDHeight
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                this.Height = value;
                Refresh2DBarcode();
            }
        }

        public int TwoDWidth
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                this.Width = value;
                Refresh2DBarcode();
            }
        }

        public BarcodeType BarcodeType
        {
            get
            {
                return _BarcodeType;
            }
            set
            {
                _BarcodeType = value;
                this.txBarcodeControl1.BarcodeType = value;
                Refresh2DBarcode();
            }
        }

        public string FontColor
        {
            get { return fontcolor; }
            set { fontcolor = value; Refresh2DBarcode(); }
        }
        public string BackColor
        {
            get { return backcolor; }
            set { backcolor = value; Refresh2DBarcode(); }
        }

        private void Refresh2DBarcode()
        {
            this.Height = this.TwoDHeight;
            this.Width = this.TwoDWidth;
            this.txBarcodeControl1.Margin = new System.Windows.Forms.Padding(0);
            // ColorTranslator.FromHtml accepts forms such as "#000000" or a named color. A string
            // it cannot parse throws, and nothing here catches it.
            this.txBarcodeControl1.BackColor = System.Drawing.ColorTranslator.FromHtml(this.BackColor);
            this.txBarcodeControl1.ForeColor = System.Drawing.ColorTranslator.FromHtml(this.FontColor);
            // A width or height of zero makes the Bitmap constructor throw an ArgumentException,
            // so TwoDWidth and TwoDHeight must stay positive.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this.TwoDWidth, this.TwoDHeight))
            {
                this.txBarcodeControl1.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, this.TwoDWidth, this.TwoDHeight));
                using (MemoryStream ms = new MemoryStream())
                {
                    txBarcodeControl1.SaveImage(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Position = 0;
                    System.Drawing.Bitmap img = new System.Drawing.Bitmap(ms);

                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad makes the image read the whole stream at EndInit. That is required
                    // because the using block disposes ms right afterwards.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    // Building the Bitmap above read the stream forward, so it is rewound again
                    // before the image loads.
                    ms.Position = 0;
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();

                    ImageBrush brush = new ImageBrush(bitmapImage);
                    // Fill scales the PNG to the panel's size, which Refresh2DBarcode has just set
                    // to TwoDWidth by TwoDHeight.
                    brush.Stretch = Stretch.Fill;
                    this.Background = brush;

                }
            }
        }
    }
}
