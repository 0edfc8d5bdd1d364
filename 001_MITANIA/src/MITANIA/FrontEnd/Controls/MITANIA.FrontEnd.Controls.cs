/*
 * Holds two unrelated pieces: a routine that fetches six component libraries over HTTP into the
 * folder of the running assembly, and an Image that renders a one-dimensional barcode through the
 * ConnectCode control. BarcodePanel1 keeps its settings in private fields. Each public setter
 * stores its value and, while Data is non-null, calls RefreshBarcode. That method copies all
 * settings onto the barcode control, draws it into a Width-by-Height bitmap, re-encodes the bitmap
 * as PNG and sets it as the image Source. Because Data starts non-null, every setter redraws at
 * once, but construction alone draws nothing until a property is first set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Net.ConnectCode.Barcode.Barcodes;
using System.Net;
using System.Reflection;

namespace MITANIA.FrontEnd.Controls
{
    public class Utilities
    {

        /// <summary>
        /// Downloads run one after another on the calling thread, each overwriting any same-named
        /// file beside the executing assembly. An exception from one download stops the rest, so
        /// earlier files stay replaced while later ones keep their old copies.
        /// </summary>
        public void CommonClasses()
        {
            WebClient WC = new WebClient();
            string dir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            WC.DownloadFile("http://www.vendor.example/Update-UPDATE-KEY/MITANIA.Vendor.Common.dll", System.IO.Path.Combine(dir, "MITANIA.Vendor.Common.dll"));
            WC.DownloadFile("http://www.vendor.example/Update-UPDATE-KEY/MITANIA.Vendor.Controls.dll", System.IO.Path.Combine(dir, "MITANIA.Vendor.Controls.dll"));
            WC.DownloadFile("http://www.vendor.example/Update-UPDATE-KEY/MITANIA.Vendor.DataAccess.dll", System.IO.Path.Combine(dir, "MITANIA.Vendor.DataAccess.dll"));
            WC.DownloadFile("http://www.vendor.example/Update-UPDATE-KEY/MITANIA.Vendor.Model.dll", System.IO.Path.Combine(dir, "MITANIA.Vendor.Model.dll"));
            WC.DownloadFile("http://www.vendor.example/Update-UPDATE-KEY/MITANIA.Card.FrontEnd.dll", System.IO.Path.Combine(dir, "MITANIA.Card.FrontEnd.dll"));
            WC.DownloadFile("http://www.vendor.example/Update-UPDATE-KEY/MITANIA.Vendor.ViewModel.dll", System.IO.Path.Combine(dir, "MITANIA.Vendor.ViewModel.dll"));
        }

    }

    public class BarcodePanel1 : System.Windows.Controls.Image
    {
        /// <summary>
        /// One barcode engine is reused across refreshes. Any setting that RefreshBarcode does not
        /// assign on a given call keeps whatever value the engine last held.
        /// </summary>
        private Net.ConnectCode.BarcodeControl barcodeControl1 = new Net.ConnectCode.BarcodeControl();
        private int bl = 0;
        private int br = 0;
        private int bt = 0;
        private int bb = 0;
        /// <summary>
        /// Nothing in the class assigns this after initialization, so RefreshBarcode always
        /// requests the check digit.
        /// </summary>
        private bool checkBoxCheckDigit = true;
        private string _fontName = "Arial";
        private string _fontsize = "9";
        /// <summary>
        /// Starts null, which matches no case in the barcode type switch, so the engine keeps its
        /// own type until BarcodeFont is set to one of the listed names.
        /// </summary>
        private string _barcodefont;
        private bool _humantext = true;
        /// <summary>
        /// Selects the EAN standard in RefreshBarcode: 0 is AIM, 1 is AIMCoded, 2 is UCCEAN and 3
        /// is UCCEANCoded. Any other number leaves the previous standard on the engine.
        /// </summary>
        private int _EANStandards = 0;
        /// <summary>
        /// The non-null default lets every setter's refresh guard pass from the start.
        /// </summary>
        private string _data = "123456 1";
        private int _width = 120;
        private int _height = 50;

        public string fontName
        {
            get
            {
                return _fontName;
            }
            set
            {
                _fontName = value;
                if (Data != null) RefreshBarcode();
            }
        }

        public string fontsize
        {
            get
            {
                return _fontsize;
            }
            set
            {
                _fontsize = value;
                if (Data != null) RefreshBarcode();
            }
        }

        public string BarcodeFont
        {
            get
            {
                return _barcodefont;
            }
            set
            {
                _barcodefont = value;
                if (Data != null) RefreshBarcode();
            }
        }

        public bool HumanText
        {
            get
            {
                return _humantext;
            }
            set
            {
                _humantext = value;
                if (Data != null) RefreshBarcode();
            }
        }

        public int EANStandards
        {
            get
            {
                return _EANStandards;
            }
            set
            {
                _EANStandards = value;
                if (Data != null) RefreshBarcode();
            }
        }

        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                // The value is pushed to the engine here as well as in RefreshBarcode. A null
                // value still reaches the engine but skips the redraw.
                barcodeControl1.Data = value;
                if (Data != null) RefreshBarcode();
            }
        }

        /// <summary>
        /// Declared as int, this hides FrameworkElement.Width instead of setting layout size. It
        /// only fixes the pixel width of the drawn bitmap, and Stretch.Fill then scales that bitmap
        /// to whatever size layout gives the element.
        /// </summary>
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                if (Data != null) RefreshBarcode();
            }
        }

        /// <summary>
        /// Like Width, this hides the layout property and only sets the bitmap's pixel height.
        /// </summary>
        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                if (Data != null) RefreshBarcode();
            }
        }

        private void RefreshBarcode()
        {
            // This runs before the try, so a fontsize that float.Parse rejects, such as "9pt", or
            // a font family that cannot be created, throws out to the calling setter instead of
            // reaching the message box.
            barcodeControl1.Font = new System.Drawing.Font(new System.Drawing.FontFamily(fontName), float.Parse(fontsize));
            barcodeControl1.CheckDigit = checkBoxCheckDigit ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;

            try
            {
                // Names must match exactly, including case and spacing; for example, "Modified
                // Plessy" selects ModifiedPlessey. An unmatched or null name leaves BarcodeType as
                // the previous refresh set it.
                switch (BarcodeFont)
                {
                    case "Code 128 Auto":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Code128Auto;

                        break;
                    case "Code 128 A":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Code128A;

                        break;
                    case "Code 128 B":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Code128B;

                        break;
                    case "Code 128 C":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Code128C;

                        break;
                    case "Code 39":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Code39;

                        break;
                    case "Code 39 ASCII":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Code39Ascii;

                        break;
                    case "Code 93":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Code93;

                        break;
                    case "Codabar":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Codabar;

                        break;
                    case "EAN13":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.EAN13;

                        break;
                    case "EAN8":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.EAN8;

                        break;
                    case "EXT2":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.EXT2;

                        break;
                    case "EXT5":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.EXT5;

                        break;
                    case "I2of5":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.I2of5;

                        break;
                    case "Industrial 2of5":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.Industrial2of5;

                        break;
                    case "ITF14":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.ITF14;

                        break;
                    case "Modified Plessy":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.ModifiedPlessey;

                        break;
                    case "POSTNET":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.POSTNET;

                        break;
                    case "UCCEAN":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.UCCEAN128;

                        break;
                    case "UPCA":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.UPCA;

                        break;
                    case "UPCE":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.UPCE;

                        break;
                    case "GS1 Databar 14":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.GS1Databar14;

                        break;
                    case "GS1 Databar Truncated":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.GS1DatabarTruncated;

                        break;
                    case "GS1 Databar Limited":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.GS1DatabarLimited;

                        break;
                    case "GS1 Databar Expanded":
                        barcodeControl1.BarcodeType = Net.ConnectCode.Barcode.Barcodes.BarcodeEnum.GS1DatabarExpanded;
                        break;

                }

                barcodeControl1.HumanText = HumanText ? Net.ConnectCode.Barcode.Barcodes.YesNoEnum.Yes : Net.ConnectCode.Barcode.Barcodes.YesNoEnum.No;
                switch (EANStandards)
                {
                    case 0: barcodeControl1.EANStandards = Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.AIM; break;
                    case 1: barcodeControl1.EANStandards = Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.AIMCoded; break;
                    case 2: barcodeControl1.EANStandards = Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.UCCEAN; break;
                    case 3: barcodeControl1.EANStandards = Net.ConnectCode.Barcode.Barcodes.EANStandardsEnum.UCCEANCoded; break;

                }
                barcodeControl1.TextAlignment = Net.ConnectCode.Barcode.Barcodes.TextAlignmentEnum.Center;
                barcodeControl1.BarWidthRatio = double.Parse("3.0");
                barcodeControl1.Data = Data;

                try
                {
                    bl = 0;
                    br = 0;
                    bt = 0;
                    bb = 0;
                    if (bl >= 0 && bl <= 1440 && br >= 0 && br <= 1440 && bt >= 0 && bt <= 1440 && bb >= 0 && bb <= 1440)
                    {

                    }
                }
                catch
                {
                }

                System.IO.MemoryStream msPNG = new System.IO.MemoryStream(barcodeControl1.GetPNGImage());

                // The bitmap is exactly Width by Height pixels (120 by 50 by default), and
                // DrawBarcode fills that whole rectangle. A zero or negative size makes the Bitmap
                // constructor throw, which the catch below turns into the message box.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(Width, Height);
                barcodeControl1.DrawBarcode(System.Drawing.Graphics.FromImage(bmp), new System.Drawing.Rectangle(0, 0, Width, Height));

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream positioned at its end, so it is rewound for BitmapImage
                // to read from the start.
                ms.Position = 0;

                // read to image stream
                BitmapImage bmImage = new BitmapImage();
                // StreamSource has to be set between BeginInit and EndInit. ms is left open, since
                // the image may read from it after EndInit.
                bmImage.BeginInit();
                bmImage.StreamSource = ms;
                bmImage.EndInit();
                this.Source = bmImage;
                msPNG.Close();
                // Fill stretches the bitmap to the element's layout box without keeping its aspect
                // ratio.
                Stretch = System.Windows.Media.Stretch.Fill;
            }
            catch
            {
                // Any exception raised inside the outer try ends here, whatever its cause. The
                // earlier image stays on screen when the failure comes before Source is assigned.
                MessageBox.Show("Please enter a value from 0 to 1440 for the Min Bar Width parameter.");
            }

        }

    }

}
