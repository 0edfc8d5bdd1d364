using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using Image = System.Windows.Controls.Image;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The data entry screen's state that the other slices share: the form and its canvases, the
    /// selected card template, record navigation, and the print and smart-card working fields.
    /// </summary>
    public partial class DataEntryViewModel : ViewModelBase
    {
        #region Form

        /// <summary>
        /// The data entry screen shown last. Static, so code without the view model instance
        /// (DataEntryView, the record list) reaches the same form.
        /// </summary>
        public static DataEntry DataEntryForm;

        private Grid grdDataEntry;
        private object dataentrygrid;
        private Canvas FrontCanvas;
        private Canvas BackCanvas;
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// The quick search's view model: it works on the data entry screen shown.
        /// </summary>
        public DataEntryViewModel()
        {
            DataEntryModel = new DEntry();
            if (DataEntryForm != null)
                SetForm(DataEntryForm);
        }

        public DataEntryViewModel(DataEntry form)
            : this()
        {
            DataEntryForm = form;
            SetForm(form);
            // The menus build a second view model on the screen shown to save its record before
            // leaving: it goes on with the card and record of the one already there.
            DataEntryViewModel shown = form.DataContext as DataEntryViewModel;
            if (shown != null)
            {
                CardId = shown.CardId;
                RecordId = shown.RecordId;
            }
            CardTemplates = DataEntryModel.DataEntryCardTemplates(ProjectViewModel.projectID.ToString());
            checkprivileges();
            // Saving, deleting and importing start the timer; its tick reloads the record list on
            // the UI thread once the change is written.
            dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            dispatcherTimer.Tick += (s, e) =>
            {
                dispatcherTimer.Stop();
                OnViewData();
            };
        }

        private void SetForm(DataEntry form)
        {
            grdDataEntry = form.grdDataEntryAcc;
            FrontCanvas = form.canFrontAcc;
            BackCanvas = form.canBackACC;
        }

        /// <summary>The project's card templates listed in lstCard.</summary>
        public ICollectionView CardTemplates { get; private set; }

        private DataRowView _selectedView;
        private DataRowView CurSelectedView;

        /// <summary>The card template picked in lstCard (CardId, CardName).</summary>
        public DataRowView SelectedView
        {
            get { return _selectedView; }
            set
            {
                _selectedView = value;
                OnPropertyChanged("SelectedView");
            }
        }

        /// <summary>
        /// Opens the template picker; the template picked there is shown as with lstCard and View.
        /// </summary>
        public void onOpenCardTemplate(Grid grd)
        {
            OpenTemplatesDataEntry picker = new OpenTemplatesDataEntry();
            picker.DataContext = this;
            GlobalServices.ModalService.NavigateTo(picker, new BackNavigationEventHandler((returnValue) =>
            {
                if (returnValue)
                    onShowControl(grdDataEntry);
            }));
        }

        /// <summary>The live link set up for the card shown, or null when it has none.</summary>
        private DataRow CheckLiveLink()
        {
            using (DataTable dt = DataEntryModel.LiveLink(CardId.ToString()))
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        #endregion

        #region Bound state

        private string _showSaveGrid = "Hidden";
        public string ShowSaveGrid
        {
            get { return _showSaveGrid; }
            set { _showSaveGrid = value; OnPropertyChanged("ShowSaveGrid"); }
        }

        private Visibility _printed = Visibility.Hidden;
        /// <summary>Shows the printed mark over the card when the record has been printed.</summary>
        public Visibility Printed
        {
            get { return _printed; }
            set { _printed = value; OnPropertyChanged("Printed"); }
        }

        private Visibility _smartCardVisible = Visibility.Collapsed;
        public Visibility SmartCardVisible
        {
            get { return _smartCardVisible; }
            set { _smartCardVisible = value; OnPropertyChanged("SmartCardVisible"); }
        }

        private bool _useLiveLink;
        public bool UseLiveLink
        {
            get { return _useLiveLink; }
            set
            {
                bool changed = _useLiveLink != value;
                _useLiveLink = value;
                OnPropertyChanged("UseLiveLink");
                if (changed)
                    onUseLiveLink();
            }
        }

        private bool _canEnableUseLiveLink;
        public bool canEnableUseLiveLink
        {
            get { return _canEnableUseLiveLink; }
            set { _canEnableUseLiveLink = value; OnPropertyChanged("canEnableUseLiveLink"); }
        }

        private string _quickSearchData = string.Empty;
        /// <summary>The text typed in the quick search box.</summary>
        public string QuickSearchData
        {
            get { return _quickSearchData; }
            set { _quickSearchData = value; OnPropertyChanged("QuickSearchData"); }
        }

        /// <summary>The text fields of the card shown, offered by the quick search.</summary>
        public ICollectionView QuickSearchFields
        {
            get { return DataEntryModel.GetCardFields(dataentrycardId, true, true); }
        }

        public ICommand QuickSearchRecords
        {
            get { return new RelayCommand(param => onQuickSearchRecords(param)); }
        }

        private string _barvalue;
        /// <summary>The barcode text joined from the fields its Data property names.</summary>
        public string Barvalue
        {
            get { return _barvalue; }
            set { _barvalue = value; OnPropertyChanged("Barvalue"); }
        }

        #endregion

        #region Records

        private bool isMsgShow;
        private bool saveChangesFlag;
        private int tmprecordId;
        private int moverecord = -1;
        private string imgcolumns = "";
        private DataTable dtSrc;
        private DataTable dtLink;

        public ICommand FirstRecord
        {
            get { return new RelayCommand(param => onFirstRecord(param)); }
        }

        public ICommand PreviousRecord
        {
            get { return new RelayCommand(param => onMoveRecord(param, RecordCount > 1 ? RecordCount - 1 : 1)); }
        }

        public ICommand NextRecord
        {
            get { return new RelayCommand(param => onMoveRecord(param, RecordCount < DEntry.totalrecords ? RecordCount + 1 : (int)DEntry.totalrecords)); }
        }

        public ICommand LastRecord
        {
            get { return new RelayCommand(param => onMoveRecord(param, 0)); }
        }

        private void onFirstRecord(object param)
        {
            onMoveRecord(param, 1);
        }

        /// <summary>
        /// Shows the record at the given 1-based position of the current search; 0 is the last.
        /// </summary>
        private void onMoveRecord(object param, int position)
        {
            DataRow dr = DataEntryModel.LoadCardRecords(CardId, searchCriteria, LiveLinkRow, DEntry.SearchType, position);
            RecordCount = position == 0 ? (int)DEntry.totalrecords : Math.Min(position, (int)DEntry.totalrecords);
            LoadControls(dr, param ?? grdDataEntry, "all");
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                CardDesignViewModel.saveFlag = 1;
                // The input box's Tag is its preview on the card.
                ((TextBox)((FrameworkElement)sender).Tag).Text = ((TextBox)sender).Text;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>A field left: a photo set to follow this field loads from its refer path.</summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                    SetReferalPath((TextBox)sender);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>A preview on the card changed: the barcodes built from it follow.</summary>
        private void t_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tx = (TextBox)sender;
                if (valuefielsId != null && valuefielsId != string.Empty)
                {
                    foreach (string sample in valuefielsId.Split('\n'))
                    {
                        if (tx.Name.Contains(sample))
                            GetBarcodeString(tx.Name, tx.Text);
                    }
                    SetBarcodeFldData();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Writes Barvalue to every barcode on both sides of the card.</summary>
        private void SetBarcodeFldData()
        {
            foreach (var item in FrontCanvas.Children.Cast<UIElement>().Union(BackCanvas.Children.Cast<UIElement>()))
            {
                if (item.GetType() == typeof(BarcodePanel))
                    ((BarcodePanel)item).Data = Barvalue;
            }
        }

        #endregion

        #region Print

        private DataSet dsDEntry;
        private string docprinter = "";
        private int pd_pages;
        private int mag_printed;
        private string magposition = "";
        private int canvaswidth, canvasheight;
        private DataTable dtSmartCardCntrls;

        private bool _printFront = true;
        private bool _printBack = true;
        private string _PrintType = "Both";
        private bool _showPrint;
        private bool _PrintAll;
        private bool _recordFromTextEnable = true;
        private bool _recordToTextEnable = true;
        private string _recordFromTextbox;
        private string _recordToTextbox;
        private object _CurrentPrinterSettings;
        private bool _IsBatchPrint;

        // The drawing state of Print_PrintPage for the element being drawn.
        private float ctrX, ctrY, ctrWidth, ctrHeight;
        private RectangleF drawRect;
        private Rectangle backgroundRect;
        private RotateTransform rt;
        private System.Drawing.Drawing2D.Matrix matrix;
        private Font drawFont;
        private System.Drawing.Color colBack, colFront;
        private SolidBrush sbBack, sbFore;
        private StringFormat sFormat;
        private BitmapEncoder be;
        private Image imgdest = new Image();

        private static System.Drawing.FontStyle GetFontStyle(FontWeight weight)
        {
            return weight == FontWeights.Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
        }

        private static StringAlignment GetStringAlignment(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center:
                    return StringAlignment.Center;
                case TextAlignment.Right:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }

        private static StringAlignment GetStringAlignmentV(VerticalAlignment alignment)
        {
            switch (alignment)
            {
                case VerticalAlignment.Center:
                    return StringAlignment.Center;
                case VerticalAlignment.Bottom:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }

        private static void DrawRoundRect(Graphics g, System.Drawing.Pen p, float x, float y, float width, float height, float radius)
        {
            using (GraphicsPath gp = new GraphicsPath())
            {
                float d = Math.Min(radius * 2, Math.Min(width, height));
                gp.AddArc(x, y, d, d, 180, 90);
                gp.AddArc(x + width - d, y, d, d, 270, 90);
                gp.AddArc(x + width - d, y + height - d, d, d, 0, 90);
                gp.AddArc(x, y + height - d, d, d, 90, 90);
                gp.CloseFigure();
                g.DrawPath(p, gp);
            }
        }

        #endregion

        #region Smart card (PC/SC)

        private byte[] sendBuffer = new byte[255];
        private byte[] receiveBuffer = new byte[255];
        private int sendbufferlen, receivebufferlen;
        private byte bcla, bins, bp1, bp2, len;
        private int blockno;
        private int discarded;

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint dwScope, int pvReserved1, int pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll", CharSet = CharSet.Unicode, EntryPoint = "SCardConnectW")]
        private static extern int SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr hCard, ref HiDWinscard.SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, int cbSendLength, ref HiDWinscard.SCARD_IO_REQUEST pioRecvPci, byte[] pbRecvBuffer, ref int pcbRecvLength);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr hContext);

        #endregion
    }
}
