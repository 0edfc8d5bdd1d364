/*
 * Looks up a photo for a text box's value and shows it in a named Image control inside
 * wrapPanelImage, decodes base64 or byte data into frozen WPF images, copies stored property
 * values onto TEXT controls, and centres a picture on a coloured GDI+ canvas. SetReferalPath needs
 * DataEntryModel assigned before it runs. The field settings row it reads gives both the control
 * name and the folder to search. The static helpers share no state with the instance members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Windows.Shapes;
using System.Windows.Documents;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd;
using System.Drawing.Drawing2D;


namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        private System.Drawing.Color color;
        DEntry DataEntryModel;
        /// <summary>
        /// Gets one "Ctr_" name per SetReferalPath call that finds a settings row, so repeated
        /// calls for the same field add the same name again.
        /// </summary>
        private List<string> lstCtrName = new List<string>();

        public void SetReferalPath(TextBox t)
        {
            // The field key is the text after the last underscore of the text box name, so
            // "txt_12" gives "12". A name with no underscore makes LastIndexOf return -1, and the
            // whole name is used.
            using (DataTable DT = DataEntryModel.GetFieldSettings(t.Name.Substring(t.Name.LastIndexOf('_') + 1)))
            {
                if (DT.Rows.Count > 0)
                {
                    DataRow Dr = DT.Rows[0];
                    string CtrName = "Ctr_" + Dr["PhotoId"].ToString();
                    // The name is recorded before the wrapPanelImage check, so it is kept even
                    // when no panel is attached.
                    lstCtrName.Add(CtrName);
                    if (wrapPanelImage != null)
                    {
                        string photoPath = Dr["Path"].ToString();
                        DirectoryInfo dir = new DirectoryInfo(photoPath);
                        FileInfo[] files = dir.GetFiles();
                        // These lowercased names are used only in the File.Exists checks. The URIs
                        // below are built from the text box value with its original casing.
                        string photo = (t.Text + ".jpg").ToLower();
                        string photo1 = (t.Text + ".bmp").ToLower();
                        string photo2 = (t.Text + ".gif").ToLower();
                        string photo3 = (t.Text + ".png").ToLower();

                        (LogicalTreeHelper.FindLogicalNode(wrapPanelImage, CtrName) as System.Windows.Controls.Image).Source = new ImageBrush(CreateSourceAndRelease(Resource1.noimg.GetHbitmap())).ImageSource;

                        // The placeholder is assigned first, so a value with no matching file
                        // clears any earlier photo. Extensions are tried as jpg, bmp, gif, then
                        // png, and the first one that exists wins.
                        if (File.Exists(photoPath + "//" + photo))
                        {
                            (LogicalTreeHelper.FindLogicalNode(wrapPanelImage, CtrName) as System.Windows.Controls.Image).Source = new BitmapImage(new Uri(photoPath + "//" + t.Text + ".jpg"));
                        }
                        else if (File.Exists(photoPath + "//" + photo1))
                        {
                            (LogicalTreeHelper.FindLogicalNode(wrapPanelImage, CtrName) as System.Windows.Controls.Image).Source = new BitmapImage(new Uri(photoPath + "//" + t.Text + ".bmp"));
                        }
                        else if (File.Exists(photoPath + "//" + photo2))
                        {
                            (LogicalTreeHelper.FindLogicalNode(wrapPanelImage, CtrName) as System.Windows.Controls.Image).Source = new BitmapImage(new Uri(photoPath + "//" + t.Text + ".gif"));
                        }
                        else if (File.Exists(photoPath + "//" + photo3))
                        {
                            (LogicalTreeHelper.FindLogicalNode(wrapPanelImage, CtrName) as System.Windows.Controls.Image).Source = new BitmapImage(new Uri(photoPath + "//" + t.Text + ".png"));
                        }
                        (LogicalTreeHelper.FindLogicalNode(wrapPanelImage, CtrName) as FrameworkElement).DataContext = (LogicalTreeHelper.FindLogicalNode(wrapPanelImage, CtrName) as System.Windows.Controls.Image).Source;
                    }
                }
            }
        }

        /// <summary>
        /// With OnLoad caching, EndInit reads every pixel, which lets the using block dispose the
        /// stream straight away. Freeze makes the bitmap read-only, so it can be shared across
        /// threads.
        /// </summary>
        private static BitmapImage GetBitmapImage(byte[] buffer)
        {
            using (MemoryStream ms = new MemoryStream(buffer, false))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        public static BitmapImage Base64ToImage(string base64String)
        {
            BitmapImage image;
            try
            {
                // An empty string returns null at once. A null string, invalid base64 or
                // undecodable image data throws inside the try, which also ends in null.
                if (base64String == "")
                    return null;
                byte[] imageBytes = Convert.FromBase64String(base64String);
                MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

                // Convert byte[] to Image
                image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
            }
            catch (Exception)
            {
                return null;
            }
            return image;
        }

        /// <summary>
        /// Decodes the bytes strictly as PNG and uses only the first frame, wrapping it in a new
        /// Image control. Data in any other format fails in the decoder and returns null.
        /// </summary>
        public System.Windows.Controls.Image Base64ToImage(string base64String, bool a)
        {
            System.Windows.Controls.Image image;
            try
            {
                if (base64String == "")
                    return null;
                byte[] imageBytes = Convert.FromBase64String(base64String);
                MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

                // Convert byte[] to Image
                image = new System.Windows.Controls.Image();
                image.BeginInit();
                PngBitmapDecoder decoder = new PngBitmapDecoder(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                image.Source = decoder.Frames[0];
                image.EndInit();
            }
            catch (Exception)
            {
                return null;
            }
            return image;
        }

        public WrapPanel wrapPanelImage { get; set; }
        /// <summary>
        /// Only rows whose TypeName is "TEXT" are handled. For each stored property of the design,
        /// the first control view model with a matching PropertyName is cast to TextItem and given
        /// the stored value.
        /// </summary>
        public static void SetDefaultProp(object elm, int designid, DataRow row)
        {
            DataSet ds = DEntry.SelectPropertyValuesByDesignId(designid);
            if (row["TypeName"].ToString().Equals("TEXT"))
            {
                ICollectionView ctrPCol = CollectionViewSource.GetDefaultView(((DependencyObject)elm).GetValue(DragDropViewModel.CtrPCollection));

                foreach (DataRow drow in ds.Tables[0].Rows)
                {
                    ((TextItem)(ctrPCol.SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.PropertyName.Equals(drow["PropertyName"].ToString()))).TextValue = drow["PropertyValue"].ToString();
                }
            }
        }

        /// <summary>
        /// The canvas is never smaller than the image. Any dimension the image exceeds grows to the
        /// image's size, and a smaller image is centred. For example, a 200x100 image with width
        /// 300 and height 50 gives targetX 50, height 100 and targetY 0.
        /// </summary>
        public static System.Drawing.Bitmap GetBackBitMap(string filename, double width, double height, string color)
        {
            using (Bitmap img = new Bitmap(filename))
            {
                int targetX = 0, targetY = 0;
                if (img.Width > width)
                    width = img.Width;
                else
                    targetX = (int)((width / 2) - (img.Width / 2));

                if (img.Height > height)
                    height = img.Height;
                else
                    targetY = (int)((height / 2) - (img.Height / 2));


                // Both sizes are truncated and then grown by one pixel, so the 300x100 example
                // yields a 301x101 bitmap. The caller owns the returned bitmap, while the source
                // image is disposed here.
                var dist = new System.Drawing.Bitmap((int)(width) + 1, (int)(height) + 1);
                using (Graphics g = Graphics.FromImage(dist))
                {
                    // The colour string is parsed by ColorTranslator.FromHtml, for example
                    // "#FFFFFF". The background is filled first, and the image is drawn over it at
                    // its own size without scaling.
                    g.Clear(System.Drawing.ColorTranslator.FromHtml(color));
                    g.DrawImage(img, new System.Drawing.Rectangle(targetX, targetY, img.Width, img.Height), new System.Drawing.Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                }
                return dist;
            }
        }
    }
}
