using System;
using System.Windows.Input;

namespace Common.Commands
{
    /// <summary>
    /// Command over an action and an optional can-execute function. Every execution is announced
    /// through the static CommandExecutionStarted event under the action's method name.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        private EventHandler _canExecuteChanged;

        public static event EventHandler<CommandExecutionStartedEventArgs> CommandExecutionStarted;

        /// <summary>
        /// Handlers also go to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own
        /// input events; RaiseCanExecuteChanged tells them at once.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;

            AnnounceExecution(_execute.Method.Name);
            _execute();
        }

        protected virtual void AnnounceExecution(string commandName)
        {
            OnCommandExecutionStarted(this, commandName);
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = _canExecuteChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal static void OnCommandExecutionStarted(object command, string commandName)
        {
            var handler = CommandExecutionStarted;
            if (handler != null) handler(command, new CommandExecutionStartedEventArgs(commandName));
        }
    }
}
