/*
 * Pairs a property name with a default value, set by the constructor and writable afterwards.
 */
namespace MITANIA.FrontEnd.ViewModel
{
    public class DefaultPropValueSet
    {
        public string PropName { get; set; }

        public object PropValue { get; set; }

        public DefaultPropValueSet(string name, object value)
        {
            PropName = name;
            PropValue = value;
        }
    }
}
