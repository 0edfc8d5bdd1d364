/*
 * Code-behind for the login window. It shows an optional logo from the application folder, binds a
 * new LoginViewModel as the data context and closes when that view model raises RequestClose. The
 * token constructor first stores the token in Properties.EncryptionToken and loads a different
 * logo file, and it has no try/catch around its steps. Closing the window shuts down the whole
 * application unless LoginViewModel.IsButtonClick is true.
 */
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        public TextBox txt_unameAcc { get { return txt_uname; } }
        public Button btn_loginAcc { get { return btn_login; } }
        public Button btn_cancelACC { get { return btn_cancel; } }
        public PasswordBox passwdAcc { get { return passwd; } }
        public Label lbl_warningAcc { get { return lbl_warning; } }

        public Login()
        {
            try
            {
                InitializeComponent();
                // The image is assigned only if the file exists, so a missing logo leaves the
                // image empty instead of throwing. Any other startup error is shown in a message
                // box.
                string path = AppDomain.CurrentDomain.BaseDirectory + "/techimg1.jpg";
                if (File.Exists(path))
                    LogoImage.Source = new BitmapImage(new Uri(path));
                LoginViewModel model = new LoginViewModel();
                model.RequestClose += (a, b) => { this.Close(); };
                this.DataContext = model;
            }

            catch(Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }       
        public Login(string token)
        {
            // The token is stored before InitializeComponent and before the view model is created,
            // so it is already set when they run.
            Properties.EncryptionToken = token;
            InitializeComponent();
            string path = AppDomain.CurrentDomain.BaseDirectory + "/default.png";
            if (File.Exists(path))
                LogoImage.Source = new BitmapImage(new Uri(path));
            LoginViewModel model = new LoginViewModel();
            model.RequestClose += (a, b) => { this.Close(); };
            this.DataContext = model;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        private void Window_Closed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When the static IsButtonClick flag is true, the window closes and the application
            // keeps running; otherwise Shutdown ends the application.
            if (LoginViewModel.IsButtonClick) return;
            System.Windows.Application.Current.Shutdown();
        }
        

        
    }
}
