/*
 * Declares Wrapper, a class with only an empty constructor.
 */
namespace MITANIA.FrontEnd.ViewModel
{
    public class Wrapper
    {
        public Wrapper()
        {
        }
    }
}
