/*
 * Small contact dialog. When CustomMessageBox.i equals 1, the text changes to a trial-expired
 * message. The link handlers open the support mail address or the vendor web address through the
 * shell, which uses the default mail client or browser.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DalnoTia
{
    /// <summary>
    /// Interaction logic for msgBox.xaml
    /// </summary>
    public partial class msgBox : Window
    {
        public msgBox()
        {
            InitializeComponent();
            if (CustomMessageBox.i == 1)
            {
                textBlock1.Text = "Your trial version has expired. To Purchase Please ";
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

          private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {            
           System.Diagnostics.Process.Start("mailto:support@vendor.example");
        }

        /// <summary>
        /// RequestBringIntoView fires when the text block is scrolled or focused into view, not
        /// only on a click, so the website can open without the link being pressed.
        /// </summary>
        private void TextBlock_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            System.Diagnostics.Process.Start("www.vendor.example");
        }

        private void Hyperlink2_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start("www.vendor.example");
        }
    }
}
