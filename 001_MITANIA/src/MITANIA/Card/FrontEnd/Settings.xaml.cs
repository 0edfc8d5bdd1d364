/*
 * Code-behind for the data entry settings control (class DataentrySettings). It exposes its field
 * combo box, labels, path text box and buttons through read-only properties. It hands itself to a
 * new DataEntrySettingViewModel, which becomes the DataContext. When loaded, it switches the
 * hosting window to software rendering.
 */
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class DataentrySettings : UserControl
    {
        #region Accessors

        public ComboBox cmb_fieldAcc
        {
            get { return cmb_field; }
        }
        public Label lbl_fieldidAcc
        {
            get { return lbl_fieldid; }
        }
        public Label lbl_PathAcc
        {
            get { return lbl_Path; }
        }
        public Button btn_applyAcc
        {
            get { return btn_apply; }
        }
        public Button btn_browseAcc
        {
            get { return btn_browse; }
        }
        public TextBox textBox1Acc
        {
            get { return textBox1; }
        }
        public Button btn_cancelAcc
        {
            get { return btn_cancel; }
        }
        /// <summary>
        /// Exposes the generated _contentLoaded flag set by InitializeComponent.
        /// </summary>
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        #endregion

        #region Constructors

        public DataentrySettings()
        {
            InitializeComponent();
            // The view model is given this control only after InitializeComponent has run, so the
            // named elements behind the accessors already exist when it is constructed.
            this.DataContext = new DataEntrySettingViewModel(this);
        }

        #endregion

        #region Events

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no presentation source, or a non-Hwnd one, source is null. The exception
                // thrown on the next line is swallowed.
                var source = PresentationSource.FromVisual(this) as HwndSource;
                // Software rendering then applies to every visual in the hosting window.
                source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch 
            {
            }
        }

        #endregion
    }
}
