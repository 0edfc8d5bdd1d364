/*
 * Declares a view model that adds nothing to ViewModelBase's property-change and focus-move
 * notifications.
 */
using System.IO.Ports;

namespace MITANIA.FrontEnd.ViewModel
{
    public class SmartCardMemoryMappingViewModel : ViewModelBase
    {
        #region Constructor

        public SmartCardMemoryMappingViewModel()
        {
        }

        #endregion
    }
}
