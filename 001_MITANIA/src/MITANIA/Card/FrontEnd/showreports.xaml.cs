/*
 * Shows reports over a ProjectViewModel data context; double-clicking lstCards and pressing OK
 * both run its LstReportsMouseDoubleClick.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for ShowReports.xaml
    /// </summary>
    public partial class ShowReports : UserControl
    {
        
        public ShowReports()
        {

            InitializeComponent();
            ProjectViewModel projmodel = new ProjectViewModel();
            this.DataContext = projmodel;
            lstCards.MouseDoubleClick += new MouseButtonEventHandler(projmodel.LstReportsMouseDoubleClick);
        }



        /// <summary>
        /// Calls the same handler with lstCards as sender and null event args, so the handler gets
        /// null args on this path.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            ((ProjectViewModel)this.DataContext).LstReportsMouseDoubleClick(lstCards, null);
        }
        

    }


}
