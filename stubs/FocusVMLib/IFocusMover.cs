// Stand-in for the FocusVMLib library: a view model raises MoveFocus with the name of the
// property whose control should take the keyboard focus.
using System;

namespace FocusVMLib
{
    public interface IFocusMover
    {
        event EventHandler<MoveFocusEventArgs> MoveFocus;
    }

    public class MoveFocusEventArgs : EventArgs
    {
        public MoveFocusEventArgs(string focusedProperty)
        {
            FocusedProperty = focusedProperty;
        }

        public string FocusedProperty { get; private set; }
    }
}
