/*
 * Privilege-step control that exposes its radio buttons, navigation buttons and user list through
 * read-only Acc properties. Privilege1viewmodel receives the control itself and drives the screen
 * through these properties. The two-argument constructor stores uid and type before creating the
 * view model, so both are already set when the view model gets the control. The parameterless
 * constructor sets no DataContext. On load the window switches to software rendering.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for Privilge1.xaml
    /// </summary>
    public partial class Privilge1 : UserControl
    {
        public int uid;
       public string type = "";

        public RadioButton rbtnadminAcc
        {
            get
            {
                return rbtnadmin;
            }
        }

        public RadioButton rbtncustamizeAcc
        {
            get
            {
                return rbtncustamize;
            }
        }

        public RadioButton rbtncpyuserAcc
        {
            get
            {
                return rbtncpyuser;
            }
        }

        public Button btn_nextAcc
        {
            get {
                return btn_next;
            }
        }

        public Button btn_cancelAcc
        {
            get
            {
                return btn_cancel;
            }
        }

        public Button btn_finishAcc
        {
            get
            {
                return btn_finish;
            }
        }

        public ComboBox cmb_userlistAcc
        {
            get
            {
                return cmb_userlist;
            }
        }

        /// <summary>
        /// Reports the generated _contentLoaded flag, which InitializeComponent sets once the XAML
        /// has been loaded.
        /// </summary>
        public new bool contentLoaded
        {
            get
            {
                return _contentLoaded;
            }
        }

        public Privilge1()
        {
            InitializeComponent();
        }
        
        public Privilge1(int userId, String tpe)
        {
            InitializeComponent();
            uid = userId;
            type = tpe;
            this.DataContext = new Privilege1viewmodel(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast fails, or FromVisual yields null, when the control is not hosted in an
            // HwndSource window. The empty catch lets loading continue without software rendering.
            try
            {
                ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch { }
        }

    }
}
