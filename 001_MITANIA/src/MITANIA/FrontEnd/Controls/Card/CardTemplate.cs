/*
 * A WPF Canvas that stands for one card design and paints its own Background by drawing a picture
 * onto a solid colour fill. The card's string, collection and id values live in dependency
 * properties. The fill colour and the source file path are plain fields. Both image setters centre
 * the picture on a colour-filled bitmap that is at least as large as ActiveControl.CurrentControl,
 * encode it as PNG in memory and give it to a WPF ImageBrush. BackgroundImage uses the
 * BackgroundColor current at that moment, and BackgroundColor redraws only from SelectedPath, so
 * the order in which these are set changes the result.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.FrontEnd.Controls.Card
{
    public class CardTemplate : Canvas
    {
        #region Dependancy Properties

        private static readonly DependencyProperty CrdOrientation =
                DependencyProperty.Register("CardOrientation", typeof(string), typeof(CardTemplate));

        /// <summary>
        /// Registered under the name "ControlProperties", while the wrapper below is called
        /// CardProperties; that wrapper reads and writes this same property.
        /// </summary>
        private static readonly DependencyProperty CtrPCollection =
          DependencyProperty.Register("ControlProperties", typeof(ICollectionView), typeof(CardTemplate));

        private static readonly DependencyProperty PrtSides =
           DependencyProperty.Register("PrintSides", typeof(string), typeof(CardTemplate));

        private static readonly DependencyProperty BackImage =
           DependencyProperty.Register("BackgroundImage", typeof(string), typeof(CardTemplate));

        private static readonly DependencyProperty cardID = 
            DependencyProperty.Register("CardID", typeof(long), typeof(CardTemplate));

        private static readonly DependencyProperty PSettings =
            DependencyProperty.Register("PrinterSettings", typeof(string), typeof(CardTemplate));

        #endregion

        /// <summary>
        /// An HTML colour string parsed by ColorTranslator.FromHtml. It is held in a field rather
        /// than a dependency property and is white until set.
        /// </summary>
        private string _BackgroundColor = "#FFFFFF";
        /// <summary>
        /// Source picture path, read only by the BackgroundColor setter; while it is empty or names
        /// a missing file, a colour change does not repaint.
        /// </summary>
        private string _SelectedPath = "";

        public CardTemplate()
        {
            this.Visibility = System.Windows.Visibility.Visible;
        }

        #region Properties

        public string CardOrientation
        {
            get { return (string)this.GetValue(CrdOrientation); }
            set { this.SetValue(CrdOrientation, value); }
        }

        public ICollectionView CardProperties
        {
            get { return (ICollectionView)this.GetValue(CtrPCollection); }
            set { this.SetValue(CtrPCollection, value); }
        }

        public string BackgroundColor
        {
            get { return _BackgroundColor; }
            set
            {
                _BackgroundColor = value;
                // The colour is stored first, so a later BackgroundImage assignment uses it even
                // when no repaint happens here.
                if (SelectedPath != "" && File.Exists(SelectedPath))
                {
                    Bitmap image = new Bitmap(SelectedPath);
                    double BorderWidth = ActiveControl.CurrentControl.Width;
                    double BorderHeight = ActiveControl.CurrentControl.Height;
                    int xx = 0;
                    int yy = 0;
                    // The backdrop grows to fit a picture larger than the control, otherwise the
                    // picture is centred; e.g. a 300×200 control and a 100×50 picture give xx =
                    // 150 − 50 = 100 and yy = 100 − 25 = 75.
                    if (image.Width > BorderWidth)
                        BorderWidth = image.Width;
                    else
                        xx = (int)((BorderWidth / 2) - (image.Width / 2));
                    if (image.Height > BorderHeight)
                        BorderHeight = image.Height;
                    else
                        yy = (int)((BorderHeight / 2) - (image.Height / 2));
                    // Sizes are truncated to int and one pixel is added in each direction, so a
                    // 300×200 control yields a 301×201 bitmap.
                    Bitmap backdrop = new Bitmap((int)(BorderWidth) + 1, (int)(BorderHeight) + 1);
                    using (Graphics g = Graphics.FromImage(backdrop))
                    {
                        // The fill is done before the picture is drawn, so any area the picture
                        // does not cover shows BackgroundColor.
                        g.Clear(System.Drawing.ColorTranslator.FromHtml(BackgroundColor));
                        g.DrawImage(image, new Rectangle(xx, yy, image.Width, image.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                    }
                    image.Dispose();
                    // The composite is a System.Drawing bitmap, while ImageBrush needs a WPF image
                    // source, so the PNG bytes are handed over through a MemoryStream.
                    MemoryStream memoryStream = new MemoryStream();
                    backdrop.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    backdrop.Dispose();
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.EndInit();
                    this.Background = new ImageBrush(bitmapImage);
                }
            }
        }

        public string PrintSides
        {
            get { return (string)this.GetValue(PrtSides); }
            set { this.SetValue(PrtSides, value); }
        }

        public string BackgroundImage
        {
            get { return (string)this.GetValue(BackImage); }
            set
            {
                // The value is stored even when it is null or empty; in that case the current
                // Background is left unchanged.
                this.SetValue(BackImage, value);


                if (value != null && value != "")
                {
                    // new Uri(value) needs an absolute path or URI, and a relative string throws
                    // UriFormatException before any drawing. This plain brush is replaced by the
                    // composite at the end.
                    this.Background = new ImageBrush(new BitmapImage(new Uri(value)));
                    System.Drawing.Color clr = System.Drawing.ColorTranslator.FromHtml(BackgroundColor);
                    // The file is re-encoded as PNG in memory so that System.Drawing can load it
                    // as a Bitmap from the frame WPF decoded.
                    PngBitmapEncoder png = new PngBitmapEncoder();
                    png.Frames.Add(BitmapFrame.Create(new Uri(value)));
                    MemoryStream mem = new MemoryStream();
                    png.Save(mem);

                    Bitmap image = new Bitmap(mem);
                    double BorderWidth = ActiveControl.CurrentControl.Width;
                    double BorderHeight = ActiveControl.CurrentControl.Height;
                    int xx = 0;
                    int yy = 0;
                    if (image.Width > BorderWidth)
                        BorderWidth = image.Width;
                    else
                        xx = (int)((BorderWidth / 2) - (image.Width / 2));
                    if (image.Height > BorderHeight)
                        BorderHeight = image.Height;
                    else
                        yy = (int)((BorderHeight / 2) - (image.Height / 2));
                    // Here no extra pixel is added, so a 300×200 control gives a 300×200 backdrop.
                    Bitmap backdrop = new Bitmap((int)(BorderWidth), (int)(BorderHeight));
                    using (Graphics g = Graphics.FromImage(backdrop))
                    {
                        g.Clear(clr);
                        g.DrawImage(image, new Rectangle(xx, yy, image.Width, image.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                    }
                    MemoryStream memoryStream = new MemoryStream();
                    backdrop.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.EndInit();
                    this.Background = new ImageBrush(bitmapImage);
                }
            }
        }

        public long CardID
        {
            get { return (long)(this.GetValue(cardID)); }
            set { this.SetValue(cardID, value); }
        }

        public string PrinterSettings
        {
            // Convert.ToString turns an unset (null) value into an empty string rather than null.
            get { return Convert.ToString(this.GetValue(PSettings)); }
            set { this.SetValue(PSettings, value); }
        }

        public string SelectedPath
        {
            get { return _SelectedPath; }
            set { _SelectedPath = value; }
        }



        #endregion
    }
}
