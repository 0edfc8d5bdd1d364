/*
 * Code-behind for the admin view: read-only accessors return its named XAML elements, the
 * constructor attaches a new AdminViewModel as data context, and on load the hosting window is
 * switched to software-only rendering.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for AdminView.xaml
    /// </summary>
    public partial class AdminView : UserControl
    {
        public Label label1Acc
        {
            get { return this.label1; }
        }

        public GridSplitter gridSplitter1Acc
        {
            get { return this.gridSplitter1; }
        }

        public Expander expander1Acc
        {
            get { return this.expander1; }
        }

        public Expander expander5Acc
        {
            get { return this.expander5; }
        }

        public DockPanel dckCardAcc
        {
            get { return this.dckCard; }
        }

        public Grid grdAdminAcc
        {
            get { return this.grdAdmin; }
        }

        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        public AdminView()
        {
           InitializeComponent();
            this.DataContext = new AdminViewModel();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // FromVisual returns null when the control is not in a presented tree. The cast or
            // property access then throws, and the empty catch leaves rendering as it was.
            try
            {(PresentationSource.FromVisual(this) as HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch { }
        }
    }
}
