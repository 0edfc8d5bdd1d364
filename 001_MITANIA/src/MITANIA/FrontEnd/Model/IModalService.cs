using System.Windows.Controls;

namespace MITANIA.FrontEnd.Model
{
    /// <summary>Called with the dialog's result when a dialog shown through IModalService goes back.</summary>
    public delegate void BackNavigationEventHandler(bool dialogReturnValue);

    /// <summary>Shows dialogs stacked over the main window (MainWindow implements it; GlobalServices.ModalService serves it).</summary>
    public interface IModalService
    {
        void NavigateTo(UserControl uc, BackNavigationEventHandler backFromDialog);

        void GoBackward(bool dialogReturnValue);
    }
}
