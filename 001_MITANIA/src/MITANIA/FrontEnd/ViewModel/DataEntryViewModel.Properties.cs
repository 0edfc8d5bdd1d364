/*
 * Serves a data-entry screen for cards: bindable card size, caption, background and
 * toolbar-visibility properties, plus a static click handler for photo and signature images. The
 * handler opens a crop dialog, applies the returned rotation and image effects to the clicked
 * image, and then inserts or updates the stored image through ImageProcess. Much state is static
 * (effect values, RecordIDSt, CardIDSt, photoid), so the static handler and ApplyImageEffect share
 * it with every instance. The instance setters for RecordId and CardId copy their values into
 * those statics, and ApplyImageEffect reads effect values only from statics. Small helper types
 * follow: a Binary-to-bytes converter, a condition record, a file-dialog view model, a modal close
 * command and registration commands with an installation-key generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Data;
using System.Windows.Documents;
using System.IO;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.Model.Admin;
using MITANIA.FrontEnd.DataAccess;
using System.Collections;
using CropImage = MITANIA.Card.FrontEnd.CropImage;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        #region Public Var

        /// <summary>
        /// When this is non-null, btn_Click returns at once, so no crop dialog opens.
        /// </summary>
        public static DataRow LiveLinkRow;

        /// <summary>
        /// Static brightness, contrast and hue read by ApplyImageEffect. The crop callback in
        /// btn_Click overwrites bVal and cVal from the dialog before each apply.
        /// </summary>
        public static double  bVal;
        public static double cVal;
        public static double hVal;

        /// <summary>
        /// Read by ApplyImageEffect; btn_Click's callback sets both from the crop dialog.
        /// </summary>
        public static double  SharpVal;
        public static double  ChromaVal;

        private string _recordId;
        /// <summary>
        /// Mirrors CardId on each set; static, so the last instance assigned wins.
        /// </summary>
        public static long dataentrycardId;

        #endregion

        #region Events
        /// <summary>
        /// Handles a click on an image inside a ContentControl. It configures and opens the crop
        /// dialog, and on confirmation it applies the result to the image and writes the image
        /// record. The photo branch has no inner try, so a failure there is caught by the outer
        /// catch and no dialog opens.
        /// </summary>
        private static void btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
           
                if (LiveLinkRow != null)
                    return;

                // Throws InvalidCastException unless the sender is a ContentControl whose Content
                // is an Image.
                ContentControl c = (ContentControl)sender;
                Image img = (Image)(c.Content);

                // Takes the text after the last underscore: "Photo_3" gives "3". A name with no
                // underscore gives LastIndexOf −1, so the start is 0 and the whole name is used.
                photoid = img.Name.Substring(img.Name.LastIndexOf('_') + 1);
                MITANIA.Card.FrontEnd.CropImage CImage = new MITANIA.Card.FrontEnd.CropImage();

                ((CropViewModel)CImage.DataContext).livelink = LiveLinkRow;

                // Offscreen copy of the result. It is rendered to PNG later and is never added to
                // the clicked image's container.
                Image ImgSrc = new Image();

                // A tooltip of exactly "PHOTO" selects photo mode (TypeImg 0). Any other tooltip
                // text selects signature mode (TypeImg 1).
                if (img.ToolTip.ToString() == "PHOTO")
                {
                        CImage.TypeImg = 0;

                        // img.Tag must be a DependencyObject that carries the CtrPCollection
                        // attached value. The first ControlViewModel in its default view whose
                        // ActualPropertyName is "Source" gives the photo source setting.
                        ControlViewModel cvm = (from m in CollectionViewSource.GetDefaultView(((DependencyObject)(img.Tag)).GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>
                                                where m.ActualPropertyName.Equals("Source")
                                                select m).FirstOrDefault();

                        if (cvm != null)
                        {
                            // Maps the four source names to selindex 0–3. Any other value, or a
                            // missing item, leaves selindex as CropImage set it.
                            if (((ComboItem)cvm).ComboValue == "Photo From File")
                                CImage.selindex = 0;
                            else if (((ComboItem)cvm).ComboValue == "TWAIN")
                                CImage.selindex = 1;

                            else if (((ComboItem)cvm).ComboValue == "Refer Path")
                                CImage.selindex = 2;

                            else if (((ComboItem)cvm).ComboValue == "Web Cameras")
                                CImage.selindex = 3;

                        }
                }
                else
                {
                    CImage.TypeImg = 1;
                    // An exception anywhere in the signature lookups is swallowed and skips the
                    // remaining lookups, but the dialog still opens.
                    try
                    {
                        ICollectionView cv = CollectionViewSource.GetDefaultView(((DependencyObject)(img.Tag)).GetValue(DragDropViewModel.CtrPCollection));
                        ControlViewModel cvm = (from m in cv.SourceCollection as IEnumerable<ControlViewModel>
                                                where m.ActualPropertyName.Equals("LineColor")
                                                select m).FirstOrDefault();
                        if (cvm != null)
                        {
                            // The colours are stored as strings in SignatureCapture's static
                            // fields, so they apply to the next capture opened anywhere.
                            DalnoTia.View.Admin.SignatureCapture.pencolor = ((ColorItem)cvm).ItemColor.ToString();
                        }

                        cvm = (from m in cv.SourceCollection as IEnumerable<ControlViewModel>
                               where m.ActualPropertyName.Equals("BackgroundColor")
                               select m).FirstOrDefault();
                        if (cvm != null)
                        {
                            DalnoTia.View.Admin.SignatureCapture.backcolor = ((ColorItem)cvm).ItemColor.ToString();
                        }
                        cvm = (from m in cv.SourceCollection as IEnumerable<ControlViewModel>
                               where m.ActualPropertyName.Equals("Pen Thickness")
                               select m).FirstOrDefault();
                        if (cvm != null)
                        {
                            // int.Parse throws on non-integer text. The catch below then skips the
                            // "Signature Source" lookup that follows.
                            DalnoTia.View.Admin.SignatureCapture.penwidth = int.Parse(((UpDownItem)cvm).TextValue.ToString());
                        }

                        cvm = (from m in cv.SourceCollection as IEnumerable<ControlViewModel>
                               where m.ActualPropertyName.Equals("Signature Source")
                               select m).FirstOrDefault();

                        if (cvm != null)
                        {
                            // Only these two exact upper-case values change selindex (0 for file,
                            // 1 for the capture pad).
                            if (((ComboItem)cvm).ComboValue == "SIGNATURE FROM FILE")
                                CImage.selindex = 0;
                            else if (((ComboItem)cvm).ComboValue == "SIGNATURE CAPTURE PAD")
                                CImage.selindex = 1;
                        }

                    }
                    catch { }
                }
                // Passes the clicked image's displayed size to the accurate crop control before
                // the dialog is shown.
                CImage.imageCrop1Acc.ImgHeight = img.Height;
                CImage.imageCrop1Acc.ImgWidth = img.Width;
                // The delegate runs when the modal dialog navigates back, with returnValue telling
                // whether the user confirmed.
                Card.FrontEnd.GlobalServices.ModalService.NavigateTo(CImage, new FrontEnd.Model.BackNavigationEventHandler(delegate(bool returnValue)
                   {
                       // Cancelling, or confirming without an accurate crop image, leaves img
                       // unchanged and writes nothing.
                       if (!returnValue || CImage.imgCroppedAcc.Source == null)
                           return;

                        // The angle comes from the static CropViewModel.rotateAngle; the same
                        // transform object is shared by img and ImgSrc.
                        RotateTransform rotate = new RotateTransform(CropViewModel.rotateAngle);

                        // A (0.5, 0.5) origin makes the rotation pivot on each image's centre, so
                        // the displayed and rendered copies turn the same way.
                        img.RenderTransformOrigin = new Point(0.5, 0.5);
                       ImgSrc.RenderTransformOrigin = new Point(0.5, 0.5);

                       // The size is truncated to whole units, so a source width of 240.7 becomes
                       // 240.
                       ImgSrc.Height = (int)CImage.imgCropped.Source.Height;
                       ImgSrc.Width = (int)CImage.imgCropped.Source.Width;

                       img.RenderTransform = rotate;
                       ImgSrc.RenderTransform = rotate;

                            // These statics have to be assigned before ApplyImageEffect, because
                            // ApplyImageEffect reads the static fields and not the dialog's values.
                            // hVal is not assigned here, so it keeps whatever value it already
                            // had.
                            bVal = CImage.bVal.Value;
                            
                            cVal = CImage.cVal.Value;
                            Transp_Val = CImage.Transp_Val.Value;
                            ChromaVal = CImage.Chroma_Val.Value;

                            SVal = CImage.SVal.Value;
                            SharpVal = CImage.SharpVal.Value;

                            ApplyImageEffect(img);
                            ApplyImageEffect(ImgSrc);

                        // img shows the accurate crop, while ImgSrc shows imgCropped. Both
                        // DataContexts are then set to img.Source.
                        img.Source = CImage.imgCroppedAcc.Source;
                        ImgSrc.Source = CImage.imgCropped.Source;
                        img.DataContext = img.Source;
                        ImgSrc.DataContext = img.Source;

                        // ImgSrc is rendered by ControlToImage.GetImageOfControl, encoded as one
                        // PNG frame into ms, and loaded into a System.Drawing.Bitmap for the
                        // duration of the block.
                        using (MemoryStream ms = new MemoryStream())
                        {
                            PngBitmapEncoder encoder = new PngBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(ControlToImage.GetImageOfControl(ImgSrc) as BitmapSource));
                            encoder.Save(ms);   // ms contains the PNG raw data
                            using (new System.Drawing.Bitmap(ms))
                            {
                                System.Drawing.Imaging.ImageFormat m_frmt = System.Drawing.Imaging.ImageFormat.Jpeg;

                                // The format comes from the last '.'-separated piece of the source
                                // text, lowercased. For example, "C:\pics\face.PNG" gives "png",
                                // so Png is chosen, and "scan.tiff" matches "tif", giving Tiff.
                                // "jpeg" contains none of the names, so it falls through to the
                                // Jpeg default.
                                if (CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1].ToLower().Contains("jpg"))
                                    m_frmt = System.Drawing.Imaging.ImageFormat.Jpeg;
                                else if (CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1].ToLower().Contains("png"))
                                    m_frmt = System.Drawing.Imaging.ImageFormat.Png;
                                else if (CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1].ToLower().Contains("gif"))
                                    m_frmt = System.Drawing.Imaging.ImageFormat.Gif;
                                else if (CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1].ToLower().Contains("bmp"))
                                    m_frmt = System.Drawing.Imaging.ImageFormat.Bmp;
                                else if (CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1].ToLower().Contains("tif"))
                                    m_frmt = System.Drawing.Imaging.ImageFormat.Tiff;
                                else
                                    m_frmt = System.Drawing.Imaging.ImageFormat.Jpeg;

                                ms.Close();

                                bool chkRecordResult = false;
                                // A null record id becomes "0" so int.Parse has a number.
                                // Non-numeric text would make int.Parse throw.
                                if (RecordIDSt == null)
                                    RecordIDSt = "0";
                                // An existing row for this photo id, record id and CardID (a
                                // non-null result with rows in its first table) selects update;
                                // otherwise the image is inserted.
                                if (ImageProcess.SelectImageSources(photoid, int.Parse(RecordIDSt), CardID.ToString()) != null && ImageProcess.SelectImageSources(photoid, int.Parse(RecordIDSt), CardID.ToString()).Tables[0].Rows.Count > 0)
                                {
                                    chkRecordResult = true;
                                }
                                if (chkRecordResult)
                                {
                                    // Reads the static CropImage.ImgTop into a local, which is
                                    // passed as the top offset in the update.
                                    double ImgTopOld = CropImage.ImgTop;

                                    // With the "Default" connection, the stored value is the
                                    // source file's local path, or "" when the BitmapImage has no
                                    // UriSource. The cast throws if the source is not a
                                    // BitmapImage.
                                    if(ConnectionHelper.ActiveConnection== "Default")
                                    ImageProcess.UpdateImagePath(((BitmapImage)CImage.imageCrop1.Source).UriSource != null ? ((BitmapImage)CImage.imageCrop1.Source).UriSource.LocalPath : "", photoid, (int)CardIDSt, int.Parse(RecordIDSt),
                                        CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1],
                                       CImage.bVal.Value, CImage.cVal.Value, CImage.SValAcc.Value, CImage.SharpValAcc.Value, CImage.Chroma_Val.Value, CImage.Transp_Val.Value, CImage.imageCrop1Acc.CropRectangle.X, CImage.imageCrop1Acc.CropRectangle.Y, CropImage.ImgHeight, CropImage.ImgWidth, CropImage.ImgLeft, ImgTopOld, CImage.imageCrop1Acc.CropRectangle.Height, CImage.imageCrop1Acc.CropRectangle.Width);
                                    else
                                    {
                                        // Other connections store the accurate crop itself, as
                                        // base64 encoded in the format chosen above. The extension
                                        // argument is the unlowercased last '.' piece of the
                                        // source text.
                                        string imageBase64 = ImageToBase64(new Image() { Width = CImage.imageCrop1Acc.Source.Width, Height = CImage.imageCrop1Acc.Source.Height, Source = CImage.imageCrop1Acc.Source }, m_frmt);
                                    ImageProcess.UpdateImagePath(imageBase64, photoid, (int)CardIDSt, int.Parse(RecordIDSt),
                                        CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1],                                                         
                                     CImage.bVal.Value, CImage.cVal.Value, CImage.SValAcc.Value, CImage.SharpValAcc.Value, CImage.Chroma_Val.Value, CImage.Transp_Val.Value, CImage.imageCrop1Acc.CropRectangle.X, CImage.imageCrop1Acc.CropRectangle.Y, CropImage.ImgHeight, CropImage.ImgWidth, CropImage.ImgLeft, ImgTopOld, CImage.imageCrop1Acc.CropRectangle.Height, CImage.imageCrop1Acc.CropRectangle.Width);
                                    }
                                }
                                else
                                {
                                    double ImgTopOld = CropImage.ImgTop;
                                    string sourcePath = "";
                                    // Same path rule as the update branch: a BitmapImage with no
                                    // UriSource yields an empty path.
                                    if (((BitmapImage)CImage.imageCrop1.Source).UriSource != null)
                                        sourcePath = ((BitmapImage)CImage.imageCrop1.Source).UriSource.LocalPath;
                                    // The saved values include SValAcc and SharpValAcc, whereas
                                    // the effect applied to the images used SVal and SharpVal.
                                    if (ConnectionHelper.ActiveConnection == "Default")
                                        ImageProcess.InsertImagePath(sourcePath, photoid, (int)CardIDSt, int.Parse(RecordIDSt),
                                            CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1],
                                            CImage.bVal.Value, CImage.cVal.Value, CImage.SValAcc.Value, CImage.SharpValAcc.Value, CImage.Chroma_Val.Value, CImage.Transp_Val.Value, CImage.imageCrop1Acc.CropRectangle.X, CImage.imageCrop1Acc.CropRectangle.Y, CropImage.ImgHeight, CropImage.ImgWidth, CropImage.ImgLeft, ImgTopOld, CImage.imageCrop1Acc.CropRectangle.Height, CImage.imageCrop1Acc.CropRectangle.Width);
                                    else
                                    {
                                        string imageBase64 = ImageToBase64(new Image() { Source = CImage.imageCrop1Acc.Source, Width = CImage.imageCrop1Acc.Source.Width, Height = CImage.imageCrop1Acc.Source.Height }, m_frmt);
                                        ImageProcess.InsertImagePath(imageBase64, photoid, (int)CardIDSt, int.Parse(RecordIDSt),
                                               CImage.imageCrop1.Source.ToString().Split(new char[] { '.' })[CImage.imageCrop1.Source.ToString().Split(new char[] { '.' }).Length - 1],
                                                 CImage.bVal.Value, CImage.cVal.Value, CImage.SValAcc.Value, CImage.SharpValAcc.Value, CImage.Chroma_Val.Value, CImage.Transp_Val.Value, CImage.imageCrop1Acc.CropRectangle.X, CImage.imageCrop1Acc.CropRectangle.Y, CropImage.ImgHeight, CropImage.ImgWidth, CropImage.ImgLeft, ImgTopOld, CImage.imageCrop1Acc.CropRectangle.Height, CImage.imageCrop1Acc.CropRectangle.Width);
                                    }
                                }

                                // Set after either an insert or an update.
                                CardDesignViewModel.saveFlag = 1;
                            }
                        }
                   }));
            }
            catch (Exception Err)
            {}

        }
        #endregion

        #region public Property

        /// <summary>
        /// The setter copies the value into the static RecordIDSt, which the static btn_Click reads
        /// because it has no instance.
        /// </summary>
        public string RecordId
        {
            get { return _recordId; }
            set
            {
                _recordId = value;
                RecordIDSt = value;
                OnPropertyChanged("RecordId");
            }
        }

        public static string getcardid = "";
        public static string photoid = "";
        public static string barcodeFiled = "";

        public static string searchCriteria = "";

        public static long CardID = 0;

        private long _cardId;
        public long CardId
        {
            get { return _cardId; }
            // One assignment updates the backing field and four static copies (CardIDSt,
            // dataentrycardId, getcardid as text, and CardID), then raises the change.
            set
            {
                _cardId = value;
                CardIDSt = value;
                dataentrycardId = _cardId;
                DataEntryViewModel.getcardid = _cardId.ToString();
                CardID = value;
                OnPropertyChanged("CardId");
            }
        }

        private double _cardHeightBorder;
        public double CardHeightBorder
        {
            get { return _cardHeightBorder; }
            set
            {
                _cardHeightBorder = value;
                OnPropertyChanged("CardHeightBorder");
            }
        }

        private double _cardWidthBorder;
        public double CardWidthBorder
        {
            get { return _cardWidthBorder; }
            set
            {
                _cardWidthBorder = value;
                OnPropertyChanged("CardWidthBorder");
            }
        }

        private double _cardHeight;
        public double CardHeight
        {
            get { return _cardHeight; }
            set
            {
                _cardHeight = value;
                OnPropertyChanged("CardHeight");
            }
        }

        private double _cardWidth;
        public double CardWidth
        {
            get { return _cardWidth; }
            set
            {
                _cardWidth = value;
                OnPropertyChanged("CardWidth");
            }
        }

        private string _cardCaption;
        public string CardCaption
        {
            get { return _cardCaption; }
            set
            {
                _cardCaption = value;
                OnPropertyChanged("CardCaption");
            }
        }

        private Brush _frontCardBackImage;
        public Brush FrontCardBackImage
        {
            get { return _frontCardBackImage; }
            set
            {
                _frontCardBackImage = value;
                OnPropertyChanged("FrontCardBackImage");
            }
        }

        private Brush _backCardBackImage;
        public Brush BackCardBackImage
        {
            get { return _backCardBackImage; }
            set
            {
                _backCardBackImage = value;
                OnPropertyChanged("BackCardBackImage");
            }
        }


        private bool _showPrevious;
        public bool ShowPrevious
        {
            get
            { return _showPrevious; }
            set
            {
                _showPrevious = value;
                OnPropertyChanged("ShowPrevious");
            }
        }

        private bool _showNext;
        public bool ShowNext
        {
            get
            {
                return _showNext;
            }
            set
            {
                _showNext = value;
                OnPropertyChanged("ShowNext");
            }
        }

        /// <summary>
        /// These fields are public. Writing them directly skips OnPropertyChanged, so bound
        /// controls keep showing the old value.
        /// </summary>
        public bool _ExportView;
        public bool _NewView;
        public bool _SaveView;
        public bool _EditVisible;
        public bool _DeleteView;
        public bool _DeleteAllView;
        public bool _AdvancedSearchVisible;
        public bool _PrintVisible;
        public bool _ImportView;

        public bool NewView
        {
            get
            {
                return _NewView;
            }
            set
            {
                _NewView = value;
                OnPropertyChanged("NewView");
            }
        }
        public bool SaveView
        {
            get
            {
                return _SaveView;
            }
            set
            {
                _SaveView = value;
                OnPropertyChanged("SaveView");
            }
        }
        public bool EditVisible
        {
            get
            {
                return _EditVisible;
            }
            set
            {
                _EditVisible = value;
                OnPropertyChanged("EditVisible");
            }
        }
        public bool DeleteView
        {
            get
            {
                return _DeleteView;
            }
            set
            {
                _DeleteView = value;
                OnPropertyChanged("DeleteView");
            }
        }
        public bool DeleteAllView
        {
            get
            {
                return _DeleteAllView;
            }
            set
            {
                _DeleteAllView = value;
                OnPropertyChanged("DeleteAllView");
            }
        }
        public bool AdvancedSearchVisible
        {
            get
            {
                return _AdvancedSearchVisible;
            }
            set
            {
                _AdvancedSearchVisible = value;
                OnPropertyChanged("AdvancedSearchVisible");
            }
        }
        public bool PrintVisible
        {
            get
            {
                return _PrintVisible;
            }
            set
            {
                _PrintVisible = value;
                OnPropertyChanged("PrintVisible");
            }
        }
        public bool ImportView
        {
            get
            {
                return _ImportView;
            }
            set
            {
                _ImportView = value;
                OnPropertyChanged("ImportView");
            }
        }
        public bool ExportView
        {
            get
            {
                return _ExportView;
            }
            set
            {
                _ExportView = value;
                OnPropertyChanged("ExportView");
            }
        }
        /// <summary>
        /// Turns on toolbar flags from the rows returned by DEntry.getprivileges(). It only ever
        /// sets flags to true, so flags already true stay on. Rid values outside 5–10 are ignored,
        /// and EditVisible is not touched here.
        /// </summary>
        private void checkprivileges()
        {
            DataTable dt = DEntry.getprivileges();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow rs in dt.Rows)
                {
                    // Each row's Rid is converted separately per comparison; a DBNull Rid makes
                    // Convert.ToInt32 throw.
                    if (Convert.ToInt32(rs["Rid"]) == 5)
                    {
                        this.NewView = true;
                        this.SaveView = true;
                    }
                    else if (Convert.ToInt32(rs["Rid"]) == 6)
                    {
                        this.DeleteView = true;
                        this.DeleteAllView = true;
                    }
                    else if (Convert.ToInt32(rs["Rid"]) == 7)
                    {
                        this.AdvancedSearchVisible = true;
                    }
                    else if (Convert.ToInt32(rs["Rid"]) == 8)
                    {
                        this.PrintVisible = true;
                    }
                    else if (Convert.ToInt32(rs["Rid"]) == 9)
                    {
                        this.ImportView = true;
                    }
                    else if (Convert.ToInt32(rs["Rid"]) == 10)
                    {
                        this.ExportView = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Static, so one list of conditions is shared by every DataEntryViewModel.
        /// </summary>
        private static List<ConditionApply> CApply = new List<ConditionApply>(); 

        private static bool dirExistsCheckOnce = false;
    
        /// <summary>
        /// Replaces the image's Effect with values taken from the static fields. RenderTransform
        /// is not touched.
        /// </summary>
        public static void ApplyImageEffect(Image img)
        {
               // A new effect object is built on each call, so later changes to the statics affect
               // only images passed in afterwards.
               img.Effect = new FrontEnd.Controls.BrightContrastEffect
                    {
                        Brightness = DataEntryViewModel.bVal,
                        Contrast = DataEntryViewModel.cVal,
                        Sharpness = DataEntryViewModel.SharpVal,
                        Hue = DataEntryViewModel.hVal,
                        Saturation = DataEntryViewModel.SVal,
                        Transparency = DataEntryViewModel.Transp_Val,
                        Chroma = DataEntryViewModel.ChromaVal
                    };
                 
        }

        /// <summary>
        /// Starting saturation for ApplyImageEffect until a crop callback assigns SVal.
        /// </summary>
        public static double SVal = 0.7;

        /// <summary>
        /// Starting transparency for ApplyImageEffect until a crop callback assigns Transp_Val.
        /// </summary>
        public static double Transp_Val = 1;

        public static int RecordCount = 0;
        public static string valuefielsId = "";
        public static string valuefielsNames = "";

        private static bool savefailed = false;
        /// <summary>
        /// A string-typed dependency property registered with FrameworkElement as owner, so
        /// GetValue and SetValue can use it on any FrameworkElement. Being static readonly, it is
        /// registered once per type load.
        /// </summary>
        public static readonly DependencyProperty UniqueNameProperty = DependencyProperty.Register("UniqueNameProperty", typeof(string), typeof(FrameworkElement));

        public static string ExcelFilePath = "";
        public static string TableName = "";

        public static List<searchcriteria> lstSearch = new List<searchcriteria>();

        public static ExcelControls ec = null;

        public static int PrintFormatCancel = 0;

        public static int ShowCount = 0;
        public static string PrinterName = "";

        public static double leftmargin = 0.0;
        public static double topmargin = 0.0;

        /// <summary>
        /// Fixed at ten slots; an index above 9 throws IndexOutOfRangeException.
        /// </summary>
        static string[] barcodevalues = new string[10];

        public static int i = 0;

        public static int start = 0;

        public static int nbchrsbf = 0;
        public static int nbchrsaf = 0;

        /// <summary>
        /// Defaults to "0" so btn_Click can parse it before any RecordId is assigned.
        /// </summary>
        public static string RecordIDSt = "0";

        /// <summary>
        /// Cast to int when passed to ImageProcess, so values above int.MaxValue would not survive
        /// the cast.
        /// </summary>
        public static long CardIDSt = 0;
    }

    public class ImageDataConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Unboxes a System.Data.Linq.Binary into its byte array. A null value passes the cast and
        /// then fails on ToArray, and any other type throws InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte[] bytes = ((System.Data.Linq.Binary)value).ToArray();
            return bytes;

        }

        /// <summary>
        /// One-way only; binding back to the source throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    #region OtherClasses


    /// <summary>
    /// Plain holder of four strings describing a condition; nothing here validates them.
    /// </summary>
    public class ConditionApply
    {
        #region Property
        public string ApplyField
        { get; set; }
        public string Condition
        { get; set; }
        public string Field
        { get; set; }
        public string Value
        { get; set; }
        #endregion
    }

    public class OpenFileDialogViewModel : ViewModelBase
    {
        #region Propeties
        private string _selectedPath;
        public string SelectedPath
        {
            get { return _selectedPath; }
            set
            {
                _selectedPath = value;
                OnPropertyChanged("SelectedPath");
            }
        }
        #endregion
        private string _defaultPath;


        public ICommand ExecuteOpenFileDialog
        {
            // Each read of the property creates a new RelayCommand with no can-execute condition.
            get { return new RelayCommand(param => onExecuteOpenFileDialog()); }

        }

        void onExecuteOpenFileDialog()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.InitialDirectory = this._defaultPath;

            // The dialog result is not checked. On cancel, FileName stays empty, so SelectedPath
            // becomes an empty string and still raises a change.
            openFileDialog.ShowDialog();
            this.SelectedPath = openFileDialog.FileName;
        }
    }

    public class SearchCriteriaViewModel
    {

        public ICommand CloseCommand
        {
            get
            {
                // The command parameter is passed through, but onCloseCommad does not use it.
                return new RelayCommand(param => this.onCloseCommad(param));
            }

        }

        void onCloseCommad(object param)
        {
            // Closes the current modal view, passing true to whatever callback NavigateTo
            // registered.
            Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
        }

    }

    public class RegisterViewModel
    {

        public ICommand RegisterOffline
        {
            get
            {
                return new RelayCommand(param => this.onRegisterOffline(param));
            }
        }
        /// <summary>
        /// param must be a Register window; it is closed and the offline activation opens.
        /// </summary>
        public void onRegisterOffline(object param)
        {
          
            // A parameter that is not a Register throws InvalidCastException before any window
            // opens.
            Register Rform = (Register)param;

            // The offline window is shown first and the Register window closed afterwards.
            new RegisterOffline().Show();
            Rform.Close();
        }

        public ICommand RegisterLatter
        {
            get
            {
                return new RelayCommand(param => this.onRegisterLatter(param));
            }
        }
        /// <summary>
        /// The parameter must be a Window; it is closed with no other action.
        /// </summary>
        void onRegisterLatter(object param)
        {
            ((Window)param).Close();


        }

        /// <summary>
        /// Builds four dash-separated random four-digit groups, each different from the others,
        /// such as "4821-7390-1056-2288".
        /// </summary>
        public static string CreateInstallationKey()
        {
            Random rnd = new Random();
            // Random.Next's upper bound is exclusive, so each group lies in 1000–9998 and always
            // has four digits.
            string INIndex1 = rnd.Next(1000, 9999).ToString();

            string InstallationKey = INIndex1 + "-";

            string INIndex2 = rnd.Next(1000, 9999).ToString();

            // Draws again until the second group differs from the first.
            while (INIndex1 == INIndex2)
                INIndex2 = rnd.Next(1000, 9999).ToString();

            InstallationKey = InstallationKey + INIndex2 + "-";

            string INIndex3 = rnd.Next(1000, 9999).ToString();

            // Any four-character window that crosses a dash contains the dash, so Contains matches
            // only when the new group equals an earlier one. For example, with "4821-7390-",
            // drawing 7390 again repeats the draw.
            while (InstallationKey.Contains(INIndex3))
                INIndex3 = rnd.Next(1000, 9999).ToString();

            InstallationKey = InstallationKey + INIndex3 + "-";
                       
            string INIndex4 = rnd.Next(1000, 9999).ToString();
            while (InstallationKey.Contains(INIndex4))
                INIndex4 = rnd.Next(1000, 9999).ToString();

            // The last group is appended with no trailing dash, giving 19 characters in all.
            InstallationKey = InstallationKey + INIndex4;
                       
            return InstallationKey;

        }
      

    }

    #endregion
}
