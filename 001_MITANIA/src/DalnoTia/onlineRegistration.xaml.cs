/*
 * Window that, when built, reads the stored product key (key 6) and uses the ModTimepaq helpers to
 * derive and display the CD key and the registration key. Both boxes are filled once in the
 * constructor and are not recomputed afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;

namespace DalnoTia
{
    /// <summary>
    /// Interaction logic for onlineRegistration.xaml
    /// </summary>
    public partial class onlineRegistration : Window
    {
        enum ClientDetails
        {
            name = 1,
            CompanyName = 2,
            StateName = 3,
            CountryName = 4,
            Address = 5,
            productkey = 6,
            CDKey = 7,
            RegKey = 8,
            ProductKeyValid = 9,
        }

        public onlineRegistration()
        {
            InitializeComponent();
            this.DataContext = new MITANIA.FrontEnd.ViewModel.RegisterFunctions();
            string pKey = RegisterFunctions.GetClientValue((int)ClientDetails.productkey);
            txtCDKey.Text=ObviRel.ModTimepaq.returnCDKey(pKey);
            // The registration key is built from the CD key just written to txtCDKey and from the
            // version parsed from the same product key, so this line must follow the previous one.
            txtRegistration.Text = ObviRel.ModTimepaq.ReturnRegKey(txtCDKey.Text, ObviRel.ModTimepaq.ReturnProductKey_Version(pKey));
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
