/*
 * Code-behind for the registration window: the parameterless constructor loads the XAML and binds
 * a new RegisterViewModel as DataContext, and any failure there is shown in a message box. The Acc
 * properties hand out the named elements, and the Loaded handler switches the window to software
 * rendering.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using DalnoTia.Utilities;
using MITANIA.FrontEnd.ViewModel;
using System.ServiceModel.Security;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Threading;



namespace MITANIA.FrontEnd
{
    /// <summary>
    /// Interaction logic for register.xaml
    /// </summary>
    public partial class Register : Window
    {
        private MITANIA.FrontEnd.ViewModel.RegisterViewModel r = new MITANIA.FrontEnd.ViewModel.RegisterViewModel();

        public Register()
        {
            try
            {
                // If InitializeComponent throws, the DataContext assignment is skipped, the
                // message is shown and the window is still created.
                InitializeComponent();
                this.DataContext = new MITANIA.FrontEnd.ViewModel.RegisterViewModel();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public Register(int i)
        {

        }

        public Register objRegisterAcc //Control to access in the data template.
        {
            get { return this.objRegister; }
        }

        public TextBlock textBlock3Acc //Control to access in the data template.
        {
            get { return this.textBlock3; }
        }

        public TextBlock textBlock4Acc //Control to access in the data template.
        {
            get { return this.textBlock4; }
        }

        public Button rOfflineButtonAcc //Control to access in the data template.
        {
            get { return this.rOfflineButton; }
        }

        public Button rLatterButtonAcc //Control to access in the data template.
        {
            get { return this.rLatterButton; }
        }

        /// <summary>
        /// Reports whether InitializeComponent has already loaded the XAML for this instance.
        /// </summary>
        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        private void objRegister_Loaded(object sender, RoutedEventArgs e)
        {
            // FromVisual returns this window's HwndSource; SoftwareOnly turns off hardware
            // rendering for this window alone, and a null source ends up in the message box.
            try
            {
                (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void rOfflineButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
