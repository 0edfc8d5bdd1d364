/*
 * Quick search panel that exposes its search box, search and cancel buttons and label through
 * read-only properties. It binds a DataEntryViewModel at construction and moves keyboard focus
 * into the search box once its grid has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for QuickSearch.xaml
    /// </summary>
    public partial class QuickSearch : UserControl
    {
        public TextBox txtSearchACC
        {
            get
            {
                return txtSearch;
            }
        }

        public Button btnSearch1Acc
        {
            get
            {
                return btnSearch1;
            }
        }

        public Label label1Acc
        {
            get
            {
                return label1;
            }
        }

        public Button cancelbtnAcc
        {
            get
            {
                return cancelbtn;
            }
        }

        /// <summary>
        /// Exposes the generated _contentLoaded flag, true after InitializeComponent has loaded the
        /// XAML.
        /// </summary>
        public new bool contentLoaded
        {
            get
            {
                return _contentLoaded;
            }
        }

        public QuickSearch()
        {
            InitializeComponent();
            this.DataContext = new MITANIA.FrontEnd.ViewModel.DataEntryViewModel();
        }

        private void grdQuickSearch_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is requested on Loaded because the box must be in a live visual tree before it
            // can take keyboard focus.
            txtSearch.Focus();
        }
    }
}
