/*
 * Shows a small dialog with a text box and two buttons. Each button closes it through the shared
 * GlobalServices.ModalService with a different boolean, and the window is forced to software
 * rendering when the dialog loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for ListDialog.xaml
    /// </summary>
    public partial class ListDialog : UserControl
    {
        /// <summary>
        /// Returns listBox1, which is a TextBox despite its name.
        /// </summary>
        public TextBox listBox1Acc
        {
            get { return listBox1; }
        }
        public Label label1Acc
        {
            get { return label1; }
        }
        public Button button1Acc
        {
            get { return button1; }
        }
        public Button button2Acc
        {
            get { return button2; }
        }
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        public ListDialog()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Passes true to GoBackward while button2_Click passes false, so the caller can tell
            // which button closed the dialog.
            GlobalServices.ModalService.GoBackward(true);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            GlobalServices.ModalService.GoBackward(false);
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Wrapped in try because FromVisual gives null before the control is attached to
                // an HWND-backed window.
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(this);
                hwndSource.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch (Exception ex)
            { }
        }
    }
}
