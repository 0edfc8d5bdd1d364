/*
 * Code-behind for a text property grid that exposes only the generated XAML load flag and, once
 * loaded, switches its hosting window to software rendering.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for TextPropertyGrid.xaml
    /// </summary>
    public partial class TextPropertyGrid : UserControl
    {
        #region Accessors

        /// <summary>
        /// Returns the flag that InitializeComponent sets so the XAML is loaded only once.
        /// </summary>
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        #endregion

        #region Constructors

        public TextPropertyGrid()
        {
            InitializeComponent();
        }

        #endregion


        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the control has no Hwnd presentation source, source is null and the next line
                // throws. The empty catch then leaves rendering unchanged.
                var source = PresentationSource.FromVisual(this) as HwndSource;
                // Applies to the whole hosting window, so other controls in it are also drawn in
                // software.
                source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch { }
        }
        #endregion
    }
}
