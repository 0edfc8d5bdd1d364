/*
 * Report criteria dialog. The public fields start out empty. button1 copies the user name, card
 * name and selected date range into them and closes the window. button2 clears them and closes.
 * The caller reads the fields once the window has closed.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for userreptcriteria.xaml
    /// </summary>
    public partial class UserReptCriteria : Window
    {
        public string username = "";
        public string cardname = "";
        public string fromdate = "";
        public string todate = "";
        public UserReptCriteria()
        {
            InitializeComponent();
            this.DataContext = new ProjectViewModel();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            username = comboBox1.Text;
            cardname = comboBox3.Text;
            // Dates are formatted as a two-digit day, two-digit month and four-digit year
            // separated by slashes. A picker with no date selected gives an empty string.
            fromdate = StartDate.SelectedDate.HasValue ? StartDate.SelectedDate.Value.ToString("dd/MM/yyyy") : "";
            todate = EndDate.SelectedDate.HasValue ? EndDate.SelectedDate.Value.ToString("dd/MM/yyyy") : "";
            Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            username = "";
            fromdate = "";
            todate = "";
            Close();
        }
    }
}
