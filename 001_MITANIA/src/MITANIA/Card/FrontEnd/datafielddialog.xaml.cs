/*
 * Code-behind for the data field dialog shown through the modal service. Its OK and Cancel buttons
 * close the topmost modal control via GoBackward, passing true or false to the callback pushed
 * when it was opened. Accessors expose the two field lists, the buttons and the static text box.
 */
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for datafielddialog.xaml
    /// </summary>
    public partial class DataFieldDialog : UserControl
    {
        public ListBox wpFieldsAcc
        {
            get { return this.wpFields; }
        }

        public ListBox wpFields1Acc
        {
            get { return this.wpFields1; }
        }

        public Button okButtonAcc
        {
            get { return this.okButton; }
        }

        public Button cancelButtonAcc
        {
            get { return this.cancelButton; }
        }

        public TextBox StaticTextAcc
        {
            get { return this.StaticText; }
        }

        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        public DataFieldDialog()
        {
            InitializeComponent();
            this.DataContext = new DataFieldDialogViewModel();

        }

        /// <summary>
        /// Closes the top dialog and passes true to its callback.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            GlobalServices.ModalService.GoBackward(true);
        }

        /// <summary>
        /// Passes false, so the opener's callback can tell cancel from OK.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            GlobalServices.ModalService.GoBackward(false);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Software rendering is best-effort: any failure, such as there being no presentation
            // source yet, is swallowed.
            try
            {(PresentationSource.FromVisual(this) as HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch { }
        }
    }
}
