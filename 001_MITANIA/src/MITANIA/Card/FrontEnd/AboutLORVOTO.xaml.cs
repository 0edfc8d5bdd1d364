/*
 * Code-behind for an about panel. It binds an AboutLORVOTOViewModel and fills two labels from a
 * comma-separated version string. Its button removes the control from the grid held in grdMain,
 * and its hyperlink starts the default mail handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.Model;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for AboutLORVOTO.xaml
    /// </summary>
    public partial class AboutLORVOTO : UserControl
    {
        /// <summary>
        /// Starts as a new empty Grid. The browse click only detaches this control if a caller has
        /// put its real host grid here.
        /// </summary>
        public Grid grdMain = new Grid();

        public AboutLORVOTO()
        {
            InitializeComponent();
            this.DataContext = new MITANIA.FrontEnd.ViewModel.AboutLORVOTOViewModel();
            string version = LanguageModel.SelectVersion();
            // A non-empty value must contain a comma: "1.2,Build 7" puts "1.2" in label21 and
            // "Build 7" in label5. An empty value blanks both labels.
            if (version != "")
            {
                label21.Content = version.Split(',')[0];
                label5.Content = version.Split(',')[1];
            }
            else
            {
                label21.Content = "";
                label5.Content = "";
            }

        }
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            grdMain.Children.Remove(this);
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start("mailto:support@vendor.example");
        }
    }
}
