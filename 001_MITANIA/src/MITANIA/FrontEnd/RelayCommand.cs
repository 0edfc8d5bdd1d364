/*
 * Wraps delegates as a WPF ICommand so view models can bind buttons to methods without writing a
 * command class each time; the execute delegate is required.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;


namespace MITANIA.FrontEnd
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute) : this(execute, null) { }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate the command is always enabled.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        /// <summary>
        /// Handlers go to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own
        /// input and focus changes; nothing here raises the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter) => _execute(parameter);
    }
}
