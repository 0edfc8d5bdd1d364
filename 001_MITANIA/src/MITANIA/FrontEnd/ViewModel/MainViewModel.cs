/*
 * Declares a plain view model class with no state or behaviour.
 */
namespace MITANIA.FrontEnd.ViewModel
{
    public class MainViewModel
    {
        public MainViewModel()
        {
        }
    }
}
