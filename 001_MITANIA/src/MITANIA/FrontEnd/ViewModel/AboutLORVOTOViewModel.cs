/*
 * Backs the about panel: its CloseForm command removes the UIElement passed as the command
 * parameter from the grdMain grid's children, and skips this when grdMain is null.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace MITANIA.FrontEnd.ViewModel
{

    public class AboutLORVOTOViewModel
    {
        public Grid grdMain = new Grid();

        public AboutLORVOTOViewModel()
        {
        }      

        #region Close Command
        public ICommand CloseForm
        {
            get => new RelayCommand(param => onCloseForm(param));
        }
        private void onCloseForm(object param)
        {
            grdMain?.Children.Remove((System.Windows.UIElement)param);
        }
        #endregion
    }
}
