/*
 * Adapts two delegates to WPF's ICommand so buttons or menus can bind to view-model methods:
 * Execute passes the command parameter to the action, and CanExecute passes it to the optional
 * predicate. Callers must call RaiseCanExecuteChanged whenever the predicate's answer may change,
 * because nothing else raises the event.
 */
namespace ModLauncherWPF
{
    using System;
    using System.Windows.Input;

    public class DelegateCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (_canExecute == null)
            {
                // With no predicate supplied, the command is enabled for every parameter.
                return true;
            }

            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // Skips raising the event when no control has subscribed.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
