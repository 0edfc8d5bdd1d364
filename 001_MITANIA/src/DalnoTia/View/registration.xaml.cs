/*
 * Window that, when loaded, turns the machine serial into an encrypted system key, shows it and
 * stores it in the shared RegisterFunctions data context. For online registration it then sends
 * the product key and system key to the licence server and shows the returned activation code. The
 * data context must already be a RegisterFunctions before loading, because the Loaded handler
 * casts it and hands this window back through its register property.
 */
using System;
using System.Collections.Generic;
using KeyGenerator;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MITANIA.FrontEnd.ViewModel;
using System.Net;

namespace DalnoTia.View
{
    /// <summary>
    /// Interaction logic for registration.xaml
    /// </summary>
    public partial class Registration : Window
    {
        public bool IsButtonClick = false;
        public bool success = false;

        public Registration()
        {
            InitializeComponent();
        }

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txt_activation1_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void objRegister_Loaded(object sender, RoutedEventArgs e)
        {
            MITANIA.FrontEnd.ViewModel.RegisterFunctions funs = (MITANIA.FrontEnd.ViewModel.RegisterFunctions)this.DataContext;
            funs.register = this;
            SecurityManager  sm = new SecurityManager();
             // Formatting with "00000000" pads the serial to at least eight digits, so 1234
             // becomes 00001234.
             long sysSerial = sm.GetSerial();
            AES aes = new AES(System.Text.Encoding.UTF8);

            System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();

            string s = "SECRETKEY";

            // The ASCII bytes fill the start of the 32-byte key and the IV from position 6 onward;
            // CopyTo throws if the text is longer than 32 or 10 bytes respectively.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(s);
            byte[] key = new byte[32];
            data.CopyTo(key, 0);

            byte[] iv = new byte[16];
            data.CopyTo(iv, 6);

            // The encrypted text is both displayed and stored as SysKey, so the online request and
            // RegisterFunctions use the same value.
            txt_System.Text = aes.Encrypt(sysSerial.ToString("00000000"), key, iv);
            funs.SysKey = txt_System.Text;
            if (funs.RegistrationType == "Online")
            {
                this.Title = "Register Online";
                WebClient cl = new WebClient();
                 // The server comes from the LicenceServer setting, with a local default. Spaces
                 // are stripped from the product key. DownloadString blocks the UI thread and
                 // throws WebException on network failure.
                 String result = cl.DownloadString(MITANIA.FrontEnd.DataAccess.ConnectionHelper.Setting("LicenceServer", "http://localhost:8095") + "/service.aspx?ctype=actgenerate&slno=" + funs.ProdKey.Replace(" ", "") + "&syskey=" + txt_System.Text);
                 // Only these three exact responses are treated as errors; any other text, even an
                 // empty one, is taken as the activation code.
                 if (result == "Invalid Product SL Number" || result == "SL Key Activated" || result == "Invalid System Key")
                 {
                     MessageBox.Show(result);
                     txt_activation1.Text = "";
                 }
                 else
                 {
                     txt_activation1.Text = result;
                 }
                
                this.Title = "Register Online";
                btn_register.Content = "Register Online";
            }
            else
            {
                this.Title = "Register Offline";
                btn_register.Content = "Register Offline";
            }
        }
        
    }

    
}
