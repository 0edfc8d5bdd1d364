/*
 * Code-behind for a template list in which the OK button is disabled while the chosen row is the
 * one the card design view model already has selected. On load it reads that row from the
 * DataContext. Each selection change then compares the list's selection against that row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data;
using ViewModel = MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for DeleteTemplates.xaml
    /// </summary>
    public partial class DeleteTemplates : UserControl
    {
        /// <summary>
        /// Holds the row taken from SelectedView on load. While it is still null, selecting any row
        /// enables OK.
        /// </summary>
        DataRowView  drView = null;
        #region Constructors

        public DeleteTemplates()
        {
            InitializeComponent();
            
        }

        #endregion


        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must be a CardDesignViewModel, or this cast throws when the control
            // loads.
            drView = ((MITANIA.FrontEnd.ViewModel.CardDesignViewModel)this.DataContext).SelectedView;
          
        }
        private void lstvw_TemplateSummary_Selected(object sender, RoutedEventArgs e)
        {

        }
        private void lstvw_TemplateSummary_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // == compares references here, so OK is disabled only for the exact object captured on
            // load. When both the selection and drView are null, they count as equal.
            if ((DataRowView)lstvw_TemplateSummary.SelectedItem == drView)
                btnOK.IsEnabled = false;
            else
                btnOK.IsEnabled = true;
        }

        #endregion
    }
}
