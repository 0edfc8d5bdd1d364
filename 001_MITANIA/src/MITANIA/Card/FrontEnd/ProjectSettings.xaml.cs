/*
 * Code-behind for a project settings control that creates a ProjectViewModel as its DataContext
 * and forwards double-clicks on the project list to that view model. Read-only properties expose
 * the named XAML elements. When loaded, it switches the hosting window to software rendering.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using ViewModel = MITANIA.FrontEnd.ViewModel;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for ProjectSettings.xaml
    /// </summary>
    public partial class ProjectSettings : UserControl
    {
        #region Accessors

        public Button okButtonAcc
        {
            get { return okButton; }
        }
        public Button cancelButtonAcc
        {
            get { return cancelButton; }
        }
        public RadioButton prjNewCheckboxAcc
        {
            get { return prjNewCheckbox; }
        }
        public RadioButton rdoPrjExistAcc
        {
            get { return rdoPrjExist; }
        }
        public ListBox lstProjectsAcc
        {
            get { return lstProjects; }
        }
        public TextBox prjNameTextboxAcc
        {
            get { return prjNameTextbox; }
        }
        /// <summary>
        /// Exposes the generated flag that InitializeComponent sets once the XAML is loaded.
        /// </summary>
        public bool contentLoaded
        {
            get { return _contentLoaded; }
        }

        #endregion

        #region Constructors

        public ProjectSettings()
        {
            InitializeComponent();
            // A single instance serves both as DataContext and as the double-click handler's
            // target, so bindings and the handler see the same view model.
            var viewModel = new ViewModel.ProjectViewModel();
            this.DataContext = viewModel;
            // lstProjects exists only after InitializeComponent, so this subscription must come
            // after it.
            lstProjects.MouseDoubleClick += new MouseButtonEventHandler(viewModel.LstMouseDoubleClick);
        }

        #endregion

        #region Events

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing or non-Hwnd presentation source makes the next line throw. The empty
                // catch then leaves rendering unchanged.
                var source = PresentationSource.FromVisual(this) as HwndSource;
                // Affects the whole hosting window, not only this control.
                source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            catch 
            {
            }
        }

        #endregion
    }
}
