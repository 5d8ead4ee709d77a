using System;
using System.Windows.Input;
using Common.Commands;

namespace VideoConverter.Commands
{
    /// <summary>
    /// The converter's own command over an action and an optional can-execute function; each execution is announced
    /// through its static CommandExecutionStarted under the action's method name.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public static event EventHandler<CommandExecutionStartedEventArgs> CommandExecutionStarted;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;

            CommandExecutionStarted?.Invoke(this, new CommandExecutionStartedEventArgs(_execute.Method.Name));
            _execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
