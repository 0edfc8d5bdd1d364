/*
 * Code-behind for an admin user control that shows the value from RegisterFunctions.SelectVersions
 * in a label and passes itself to a new AdminFormViewModel, which becomes its data context.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using MITANIA.FrontEnd.ViewModel;

namespace View.Admin
{
    /// <summary>
    /// Lógica de interacción para AdminForm.xaml
    /// </summary>
    public partial class AdminForm : System.Windows.Controls.UserControl
    {
        public AdminForm()
        {
            // Must run first, because it creates label21 from the XAML.
            InitializeComponent();
            label21.Content = RegisterFunctions.SelectVersions();
            this.DataContext = new AdminFormViewModel(this);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starting a mailto URI opens the system's default mail handler.
            Process.Start("mailto:support@vendor.example");
        }


        private void listView1_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void listView1_SourceUpdated(object sender, DataTransferEventArgs e)
        {

        }

    }
}
