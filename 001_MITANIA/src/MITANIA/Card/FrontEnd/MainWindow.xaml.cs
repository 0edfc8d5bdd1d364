/*
 * Runs the application's modal navigation over modalGrid. NavigateTo disables what is shown, adds
 * a user control on top and pushes its back callback. GoBackward removes dialogs above the first
 * two children, re-enables what lies below and invokes the popped callbacks with the dialog
 * result. The constructor stores the window in current, which GlobalServices.ModalService hands to
 * dialogs. Loading switches to software rendering, starts dbVersions.CheckVersions on a new
 * thread, sets up the default project and starts a timer that opens card design. The close handler
 * may offer to save the card template, then shuts the application down.
 */
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using System.Threading;
namespace MITANIA.Card.FrontEnd
{
    public partial class MainWindow : Window, IModalService
    {
        /// <summary>
        /// Holds the most recently constructed MainWindow; GlobalServices.ModalService casts it, so
        /// it is null until the constructor runs.
        /// </summary>
        public static Window current;
        /// <summary>
        /// Used as a one-shot delay: started in Window_Loaded with its default interval and stopped
        /// on its first tick.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        public MainWindow()
        {
            InitializeComponent();
            current = this;
            this.DataContext = new MainWindowViewModel();
            
        }
        
        /// <summary>
        /// Moves the element that first received the key by one unit of its Canvas position per
        /// arrow key. An unset Left or Top reads as NaN and is treated as 0, so Right on an unset
        /// element sets Left to 1. Other keys write the position back unchanged.
        /// </summary>
        private void KeyDownHandler(object sender, KeyEventArgs e)
        {
            UIElement source = e.OriginalSource as UIElement;

            if (source != null)
            {

                double left = Canvas.GetLeft(source);
                if (Double.IsNaN(left))
                    left = 0;

                double top = Canvas.GetTop(source);
                if (Double.IsNaN(top))
                    top = 0;

                switch (e.Key)
                {

                    case Key.Left: left -= 1; break;
                    case Key.Up: top -= 1; break;
                    case Key.Right: left += 1; break;
                    case Key.Down: top += 1; break;
                }

                Canvas.SetLeft(source, left);
                Canvas.SetTop(source, top);
            }

            e.Handled = true;
        }

        private Stack<BackNavigationEventHandler> _backFunctions = new Stack<BackNavigationEventHandler>();
        /// <summary>
        /// Every existing child is disabled except those whose exact type is the toolkit
        /// DatePicker; an error from one child is ignored so the rest still get disabled.
        /// </summary>
        void IModalService.NavigateTo(UserControl uc, BackNavigationEventHandler backFromDialog)
        {
            //disable the current content first
            foreach (UIElement item in modalGrid.Children)
            {
                try
                {
                    if (item.GetType() != typeof(Microsoft.Windows.Controls.DatePicker))
                        item.IsEnabled = false;
                }
                catch (Exception)
                {
                }
            }
            //add the navigation content
            this.modalGrid.Children.Add(uc);
            _backFunctions.Push(backFromDialog);
        }
        void IModalService.GoBackward(bool dialogReturnValue)
        {

            // When finishFlag is set, every child from index 2 up is closed. With 4 children,
            // index 3 and then index 2 are removed, two callbacks run with the same
            // dialogReturnValue, and 2 children remain.
            if (Privilege2viewmodel.finishFlag == true)
            {
                for (int i = modalGrid.Children.Count - 1; i >= 2; i--)
                {
                    modalGrid.Children.RemoveAt(i);
                    // Re-enables the new top after each removal; grdMain, under the toolbar, is
                    // enabled again below.
                    modalGrid.Children[modalGrid.Children.Count - 1].IsEnabled = true;
                    if (_backFunctions.Count > 0)
                    {
                        var function = _backFunctions.Pop();
                        if (function != null)
                            function(dialogReturnValue);
                    }
                }
            }
            // With no dialog open (an admin form shown in the admin grid also goes back, as the
            // live link does after saving) grdMain and the toolbar stay.
            else if (modalGrid.Children.Count > 2)
            {
                //remove the content
                this.modalGrid.Children.RemoveAt(this.modalGrid.Children.Count - 1);
                //enabled the previous content
                this.modalGrid.Children[this.modalGrid.Children.Count - 1].IsEnabled = true;
                if (_backFunctions.Count > 0)
                {
                    var function = _backFunctions.Pop();
                    if (function != null)
                        function(dialogReturnValue);
                }
            }

            // NavigateTo disabled grdMain and the toolbar alike; with no dialog left both are enabled.
            if (modalGrid.Children.Count == 2)
                modalGrid.Children[0].IsEnabled = true;

            // Cleared on every call, so the next GoBackward closes only one dialog unless the flag
            // is set again.
            Privilege2viewmodel.finishFlag = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (PresentationSource.FromVisual(this) as HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            new Thread(new ThreadStart(dbVersions.CheckVersions)).Start();

            // The screens work in the default template's project; the first start makes the
            // Default Project with its Default card.
            DefaultModule.CreateDefaultProject();
            // Comes after CreateDefaultProject so the default template lookup has a card to
            // resolve on first start.
            ProjectViewModel.projectID = Cards.SelectProjectIdByCardID(Cards.GetDefaultTemplateID());

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();

            
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();

            if ((((MainWindowViewModel)this.DataContext).ShowCardDesign).CanExecute(this.grdMain))
            {
                (((MainWindowViewModel)this.DataContext).ShowCardDesign).Execute(this.grdMain);
            }

        }

        /// <summary>
        /// The save prompt appears only when saveFlag is 1 and card design is active. A non-empty
        /// privileges table with no row whose Rid is AllowToEditCard forces saveFlag to 0, while an
        /// empty table leaves it as is. Shutdown follows whichever answer is given.
        /// </summary>
        private void Window_Closed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DataTable dtPriviliges = MITANIA.FrontEnd.Model.Cards.getprivileges();
            if (dtPriviliges.Rows.Count > 0)
            {
                int priv = 0;
                var editCardRows = dtPriviliges.Select("Rid=" + (int)Roles.AllowToEditCard);
                if (editCardRows.Length != 0) { priv = 1; }
                if (priv == 0) { CardDesignViewModel.saveFlag = 0; }
            }
            if (CardDesignViewModel.saveFlag == 1 && CardDesignViewModel.IsCardDesign)
            {
                if (MessageBox.Show("Do you want to save changes?", "LORVOTO", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    MenuViewModel.onSaveCardTemplate(null);
                }
            }
            try
            {
                Application.Current.Shutdown();
            }
            catch { }
        }
        public void UpdateReleaseDate(string releasedt)
        {
            // Sets ReleaseDate on every row of dllInfo. Null becomes an empty string and each
            // single quote is doubled to stay inside the SQL literal, so 1'2 is sent as '1''2'.
            ConnectionHelper.ExecuteNonQuery("update dllInfo SET ReleaseDate='" + (releasedt ?? string.Empty).Replace("'", "''") + "'");
        }
    }

    public class GlobalServices
    {
        public static IModalService ModalService
        {
            // Casting null to the interface yields null, so callers get null before any MainWindow
            // exists.
            get { return (IModalService)MainWindow.current; }
        }

    }
}
