/*
 * Code-behind for the object list control. It exposes the list view and its cancel, delete and
 * select buttons through accessor properties. It sets no data context, so it binds against the
 * context inherited from its parent. When loaded, it tries to force software-only rendering for
 * its window.
 */
using MITANIA.FrontEnd.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for showallobjects.xaml
    /// </summary>
    public partial class ShowAllObjects : System.Windows.Controls.UserControl
    {
        public ListView lstvw_ObjectsACC { get { return lstvw_Objects; } }
        public Button btnCancelAcc { get { return btnCancel; } }
        public Button btn_DeleteAcc { get { return btn_Delete; } }
        public Button btn_SelectAcc { get { return btn_Select; } }
        public bool contentLoaded { get { return _contentLoaded; } }

        public ShowAllObjects()
        {
            InitializeComponent();
        }        

        private void ShowControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure here is swallowed, including a null source when the control is not
                // yet hosted in a window.
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch
            {
            }
        }        
    }
}
