/*
 * Code-behind for a list for opening templates during data entry. The row currently selected in
 * the DataEntryViewModel is captured on load. The OK button is disabled whenever that same row
 * object is chosen again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for OpenTemplatesDataEntry.xaml
    /// </summary>
    public partial class OpenTemplatesDataEntry : UserControl
    {
        /// <summary>
        /// Null until the control loads, so earlier selections always enable OK.
        /// </summary>
        DataRowView drView = null;

        #region Constructors

        public OpenTemplatesDataEntry()
        {
            InitializeComponent();
        }

        #endregion


        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must be a DataEntryViewModel, or this cast throws.
            drView = ((DataEntryViewModel)this.DataContext).SelectedView;
        }
        private void lstvw_TemplateSummary_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void lstvw_TemplateSummary_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // == compares references, so an equal but distinct DataRowView still enables OK.
            if ((DataRowView)lstvw_TemplateSummary.SelectedItem == drView)
                btnOK.IsEnabled = false;
            else
                btnOK.IsEnabled = true;
        }

        #endregion
    }
}
