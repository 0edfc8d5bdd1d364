/*
 * Declares an empty public model class with no fields, properties or methods.
 */
namespace MITANIA.FrontEnd.Model
{
    public class ControlProperty1
    {
    }
}
