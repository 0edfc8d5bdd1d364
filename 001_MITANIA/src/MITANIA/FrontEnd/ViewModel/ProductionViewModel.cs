/*
 * Exposes an ExitCommand that only shows a message box, and an empty CheckThemeSettings hook.
 */
using System.Windows.Input;

namespace MITANIA.FrontEnd.ViewModel
{
    public class ProductionViewModel
    {
        public ICommand ExitCommand
        {
            get
            {
                return new RelayCommand(
                    param => onExitCommand()
                    );
            }
        }

        private void onExitCommand()
        {
            System.Windows.MessageBox.Show("Button Clicked");
        }

        internal static void CheckThemeSettings()
        {
        }
    }
}
