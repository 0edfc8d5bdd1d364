/*
 * A WPF progress view that, once loaded, starts an import chosen by DBString on a new thread and
 * exposes status text and a progress value bound to a bar and label. Background work leaves values
 * in lblvalue and pvalue, and ChangeLabelValue and ChangePValue copy them into the controls. Two
 * helpers turn an image into Base64 text in FValue, one from a file path in fName and one from the
 * stream in msFname.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DalnoTia.View.Admin
{
    /// <summary>
    /// ImportProgress.xaml 的互動邏輯
    /// </summary>
    public partial class ImportProgress : System.Windows.Controls.UserControl
    {
        public string ImportStatusStr
        {
            get
            {
                return _ImportStatusStr;
            }
            set
            {
                _ImportStatusStr = value;
            }
        }
        string _ImportStatusStr = "aaaaa";
        public string teststr
        {
            get { return _teststr; }
            set { _teststr = value; }
        }
        public string DBString = "sql";

        string _teststr;
        /// <summary>
        /// Reading never yields less than 1: a stored 0 or 0.4 reads back as 1, while 2.5 reads as
        /// 2.5.
        /// </summary>
        public double ProgressStts
        {
            get
            {
                if (_ProgressStts < 1)
                    return 1;
                return _ProgressStts;
            }
            set
            {
                _ProgressStts = value;
                // Setting also moves the bar, so the setter must run on the thread that owns
                // progressBar1.
                progressBar1.Value = value;
            }
        }
        double _ProgressStts;
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        public ImportProgress()
        {
            InitializeComponent();
        }
        string lblvalue = "";
        double pvalue = 0;
        private Microsoft.Office.Interop.Excel.Application oXL = null;
        private void ImportProgress_Loaded(object sender, RoutedEventArgs e)
        {
            // Matching is exact and case-sensitive, and any other value starts no import, so
            // DBString must be set before the control loads.
            if (DBString == "sql")
                new Thread(onImportFromSql).Start();
            else if (DBString == "access")
                new Thread(onImportFromAccess).Start();
            else if (DBString == "excel")
            {
                new Thread(onImportFromExcel).Start();
            }
            else if (DBString == "ActString")
                new Thread(onImportFromActDir).Start();
        }
        /// <summary>
        /// The SQL Server import is ExcelControls' own and writes to this view's controls, so it
        /// runs on the UI thread.
        /// </summary>
        private void onImportFromSql()
        {
            // Invoke waits for the import to finish, so the new thread stays blocked until the UI
            // thread completes it.
            Application.Current.Dispatcher.Invoke(new Action(() => { MITANIA.FrontEnd.ViewModel.DataEntryViewModel.ec.onImportFromSql(); }));
        }
        /// <summary>
        /// The label and the bar belong to the UI thread, so background code needs to reach these
        /// two methods through the dispatcher.
        /// </summary>
        public void ChangeLabelValue()
        {
            label2.Content = lblvalue;
        }
        public void ChangePValue()
        {
            progressBar1.Value = pvalue;
        }
        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
        System.Drawing.Imaging.ImageFormat extension = System.Drawing.Imaging.ImageFormat.Jpeg;
        string fName = "";
        /// <summary>
        /// Holds the Base64 text of the last image converted by either helper below.
        /// </summary>
        StringBuilder FValue = new StringBuilder();
        MemoryStream msFname = null;
        private void GetFValueFromMS()
        {
            img = new System.Windows.Controls.Image();
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole stream during EndInit, so the bitmap still works after the
            // using block disposes msFname.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            // Disposing here leaves msFname closed, so a new stream must be assigned before this
            // method runs again.
            using (msFname)
            {
                bitmap.StreamSource = msFname;
                bitmap.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                bitmap.Freeze();
                img.Width = bitmap.Width;
                img.Height = bitmap.Height;
                img.Source = bitmap;
                FValue = new System.Text.StringBuilder();
                // Stream input is always encoded as PNG, whatever its source format was.
                extension = System.Drawing.Imaging.ImageFormat.Png;
                FValue.Append(MITANIA.FrontEnd.ViewModel.DataEntryViewModel.ImageToBase64(img, extension));
            }
        }
        private void GetFValue()
        {
            // If anything fails, FValue is left empty rather than keeping the previous photo's text.
            try
            {
                img = new System.Windows.Controls.Image();
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // The Uri constructor throws on a relative path, which lands in the catch below.
                bitmap.UriSource = new Uri(fName);
                bitmap.EndInit();
                bitmap.Freeze();
                img.Width = bitmap.Width;
                img.Height = bitmap.Height;
                img.Source = bitmap;
                FValue = new System.Text.StringBuilder();
                // Checks run in order on the whole lowercased path: "c:\bmp\a.png" has no "jpg"
                // but has "png", giving Png; "scan.tiff" matches "tif"; "photo.webp" matches
                // nothing and falls back to Jpeg.
                extension = fName.ToLower().Contains("jpg") ?
                   ImageFormat.Jpeg : (fName.ToLower().Contains("png") ? ImageFormat.Png :
                   (fName.ToLower().Contains("gif") ? ImageFormat.Gif :
                   (fName.ToLower().Contains("bmp") ? ImageFormat.Bmp :
                   (fName.ToLower().Contains("tif") ? ImageFormat.Tiff : ImageFormat.Jpeg))));
                FValue.Append(MITANIA.FrontEnd.ViewModel.DataEntryViewModel.ImageToBase64(img, extension));
            }
            catch
            {
                FValue = new System.Text.StringBuilder();
            }
        }
    }
}
