/*
 * Window that edits the client's registration details, stored through RegisterFunctions under
 * numeric keys. On load, LoadControls fills the text boxes from GetClientValue, and each box's
 * TextChanged handler writes edits back with SaveClValues under the same number. The isloadfrm
 * flag is raised around the fill so that loading does not trigger those saves. Closing the window
 * shuts the application down unless the shared IsButtonClick flag is set.
 */
using MITANIA.FrontEnd.ViewModel;
using Microsoft.SqlServer.Server;
using System;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DalnoTia
{
    /// <summary>
    /// Interaction logic for RegisterOnline.xaml
    /// </summary>
    public partial class RegisterOnline : Window
    {
        public static bool IsRegistered = false;
        /// <summary>
        /// True only while LoadControls runs, so the TextChanged handlers skip saving; without it
        /// every loaded value would be written straight back.
        /// </summary>
        bool isloadfrm = false;

        /// <summary>
        /// Static, so one value is shared by every instance; when true, closing this window leaves
        /// the application running.
        /// </summary>
        public static bool IsButtonClick = false;
        /// <summary>
        /// Numeric keys for client values; the TextChanged handlers pass the same numbers as
        /// literals, for example 1 for name and 11 for email.
        /// </summary>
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
            phone = 10,
            email = 11,
        }

        public RegisterOnline()
        {
            try
            {
                InitializeComponent();
                this.DataContext = new MITANIA.FrontEnd.ViewModel.RegisterFunctions();
                string path = AppDomain.CurrentDomain.BaseDirectory + "/techimg1.jpg";

                // The image is optional: it is shown only if the file sits in the application's
                // base directory, otherwise image1 keeps its XAML source.
                if (File.Exists(path))
                    image1.Source = new BitmapImage(new Uri(path));
            }
            catch (Exception ee)
            {
                // Any failure during construction, including in InitializeComponent, is only
                // reported in a message box and the window object is still created.
                MessageBox.Show(ee.Message);
            }
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isloadfrm)
                return;
            // Saves under key 1 (ClientDetails.name) on every keystroke, not only when editing
            // ends.
            RegisterFunctions.SaveClValues(1, txtName.Text);
        }

        private void txtCompanyName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isloadfrm)
                return;
            RegisterFunctions.SaveClValues(2, txtCompanyName.Text);
        }

        private void txtState_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isloadfrm)
                return;
            RegisterFunctions.SaveClValues(3, txtState.Text);
        }

        private void txtCountry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isloadfrm)
                return;
            RegisterFunctions.SaveClValues(4, txtCountry.Text);
        }

        private void txtAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void txtProductKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isloadfrm)
                return;
            RegisterFunctions.SaveClValues(6, txtProductKey.Text);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (isloadfrm)
                return;
            RegisterFunctions.SaveClValues(6, txtName.Text);
        }

        void objRegister_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag must be set before LoadControls and cleared after it, because setting Text
            // raises TextChanged synchronously.
            isloadfrm = true;
            LoadControls();
            isloadfrm = false;
        }

        /// <summary>
        /// Fills seven of the boxes; the address is not loaded.
        /// </summary>
        private void LoadControls()
        {
            txtCompanyName.Text = RegisterFunctions.GetClientValue((int)ClientDetails.CompanyName);
            txtCountry.Text = RegisterFunctions.GetClientValue((int)ClientDetails.CountryName);
            txtName.Text = RegisterFunctions.GetClientValue((int)ClientDetails.name);
            txtState.Text = RegisterFunctions.GetClientValue((int)ClientDetails.StateName);
            txtProductKey.Text = RegisterFunctions.GetClientValue((int)ClientDetails.productkey);
            txtEmail.Text = RegisterFunctions.GetClientValue((int)ClientDetails.email);
            txtPhone.Text = RegisterFunctions.GetClientValue((int)ClientDetails.phone);
            // The product key box is enabled only when the stored validity value is exactly "NO";
            // otherwise it keeps its XAML state. GetClientValue must not return null here, because
            // Equals is called on its result.
            if (RegisterFunctions.GetClientValue((int)ClientDetails.ProductKeyValid).Equals("NO"))
                txtProductKey.IsEnabled = true;
        }

        private void Window_Closed(object sender, CancelEventArgs e)
        {
            // Lets the close handler tell a close that continues the program from one that should
            // end it.
            if (IsButtonClick)
                return;
            Application.Current.Shutdown();
        }

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isloadfrm)
                return;
            RegisterFunctions.SaveClValues(10, txtPhone.Text);
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isloadfrm)
                return;
            RegisterFunctions.SaveClValues(11, txtEmail.Text);
        }

        private void btn_cancel_Click_1(object sender, RoutedEventArgs e)
        {
            // Closing still runs the close handler, so this shuts the application down unless
            // IsButtonClick is set.
            this.Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Opens the contact dialog modally and blocks this window until it closes.
            new msgBox().ShowDialog();
        }
    }
}
