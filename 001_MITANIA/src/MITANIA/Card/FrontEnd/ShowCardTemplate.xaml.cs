/*
 * Code-behind for a card template list that only loads its XAML and exposes the template list
 * view, the cancel button and the load flag through read-only properties. It sets no DataContext
 * of its own, so its bindings use whatever DataContext it inherits.
 */
using System.Windows;
using System.Windows.Controls;
using ViewModel = MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for ShowCardTemplate.xaml
    /// </summary>
    public partial class ShowCardTemplate : UserControl
    {
        public ListView lstvw_TemplateSummaryAcc
        {
            get { return lstvw_TemplateSummary; }
        }
        public Button btnCancelAcc
        {
            get { return btnCancel; }
        }
        /// <summary>
        /// True once InitializeComponent has loaded the XAML.
        /// </summary>
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        public ShowCardTemplate()
        {
            InitializeComponent();
       }
    }
}
