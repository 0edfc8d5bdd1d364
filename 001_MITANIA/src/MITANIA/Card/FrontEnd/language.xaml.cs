/*
 * Code-behind for the language control. It passes itself to a new LanguageViewModel, which becomes
 * its data context. When loaded, it tries to force software-only rendering and ignores any
 * failure.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for language.xaml
    /// </summary>
    public partial class language : System.Windows.Controls.UserControl
    {
        public language()
        {
            InitializeComponent();
            // The view model receives the control instance itself, not just the data it binds to.
            this.DataContext = new LanguageViewModel(this);
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch
            {
            }
        }
        
       
    }
}
