/*
 * Code-behind for the production control. It exposes its canvas and button through accessor
 * properties and sets no data context of its own, so its bindings use the data context inherited
 * from its parent. When loaded, it tries to switch rendering to software-only and ignores
 * failures.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for production.xaml
    /// </summary>
    public partial class Production : System.Windows.Controls.UserControl
    {
        public Canvas canProductionAcc { get { return canProduction; } }
        public Button button1Acc { get { return button1; } }
        public bool contentLoaded { get { return _contentLoaded; } }

        public Production()
        {
            InitializeComponent();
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
