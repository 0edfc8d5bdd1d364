/*
 * Empty view model holding only a parameterless constructor, with no state or commands.
 */
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd;

namespace MITANIA.FrontEnd.ViewModel
{
    public class ToolBarViewModel
    {
        #region constructor
        public ToolBarViewModel()
        {
        }
        #endregion
    }
}
