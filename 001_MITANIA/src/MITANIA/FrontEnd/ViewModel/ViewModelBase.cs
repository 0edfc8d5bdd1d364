using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using FocusVMLib;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    ///     Base class for all ViewModel classes.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable, IFocusMover
    {
        /// <summary>
        ///     Returns the user-friendly name of this object.
        ///     Child classes can set this property to a new value,
        ///     or override it to determine the value on-demand.
        /// </summary>
        public virtual string DisplayName { get; protected set; }


        /// <summary>
        ///     Warns the developer if this object does not have
        ///     a public property with the specified name. This
        ///     method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                // Runs only in DEBUG builds because the whole method is conditional; in release
                // builds callers skip it completely.
                string msg = "Invalid property name: " + propertyName;

                // Defaults to false because the setter is private, so only an override can make
                // this throw.
                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
                // Reached only when the property is missing and no exception was thrown.
                Debug.Fail(msg);
            }
        }

        /// <summary>
        ///     Returns whether an exception is thrown, or if a Debug.Fail() is used
        ///     when an invalid property name is passed to the VerifyPropertyName method.
        ///     The default value is false, but subclasses used by unit tests might
        ///     override this property's getter to return true.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raised when a property on this object has a new value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            VerifyPropertyName(propertyName);

            // Copies the delegate first so that a handler removed on another thread cannot null it
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion

        #region IDisposable Members
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        ///
        public void Dispose()
        {
            // Calls OnDispose only; the finalizer is not suppressed, so it still runs later.
            OnDispose();
        }

        /// <summary>
        ///     Child classes can override this method to perform
        ///     clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }


        ~ViewModelBase()
        {
        }
        #endregion // IDisposable Members

        #region IFocusMover

        public event EventHandler<MoveFocusEventArgs> MoveFocus;

        public void onMoveFocus(string focusedProperty)
        {
            // Copies the handler for the same reason as in OnPropertyChanged; with no subscriber,
            // nothing happens.
            EventHandler<MoveFocusEventArgs> handler = MoveFocus;
            if (handler != null)
            {
                var e = new MoveFocusEventArgs(focusedProperty);
                handler(this, e);
            }
        }

        #endregion IFocusMover
    }
}
