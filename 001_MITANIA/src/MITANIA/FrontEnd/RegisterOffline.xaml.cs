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
    /// Interaction logic for RegisterOffline.xaml
    /// </summary>
    public partial class RegisterOffline : Window
    {
        public RegisterOffline()
        {
            InitializeComponent();
            // A fresh view model per window, so no registration state is shared between open
            // windows.
            this.DataContext = new RegisterOfflineViewModel();
        }

        public RegisterOffline objRegOfflineAcc //Control to access in the data template.
        {
            get { return this.objRegOffline; }
        }

        public TextBlock textBlock3Acc //Control to access in the data template.
        {
            get { return this.textBlock3; }
        }

        public TextBlock textBlock4Acc //Control to access in the data template.
        {
            get { return this.textBlock4; }
        }

        public Label label1Acc //Control to access in the data template.
        {
            get { return this.label1; }
        }

        /// <summary>
        /// Despite the name this is a TextBox, not a button.
        /// </summary>
        public TextBox ikButtonAcc //Control to access in the data template.
        {
            get { return this.ikButton; }
        }

        public Label label2Acc //Control to access in the data template.
        {
            get { return this.label2; }
        }

        /// <summary>
        /// Also a TextBox, as declared in XAML.
        /// </summary>
        public TextBox akButtonAcc //Control to access in the data template.
        {
            get { return this.akButton; }
        }

        public Button button1Acc //Control to access in the data template.
        {
            get { return this.button1; }
        }

        public Button button2Acc //Control to access in the data template.
        {
            get { return this.button2; }
        }

        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        private void objRegOffline_Loaded(object sender, RoutedEventArgs e)
        {
            // Software-only rendering is set on this window's own HwndSource; failures are
            // ignored, leaving the default render mode.
            try
            {
                (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }

    }
}
