using System;
using Common.Commands;

namespace VideoConverter.Commands
{
    /// <summary>
    /// The converter's name for Common's command; its executions are announced through its own static
    /// CommandExecutionStarted, which TrackerApplication hooks beside Common's.
    /// </summary>
    public class DelegateCommand : Common.Commands.DelegateCommand
    {
        public new static event EventHandler<CommandExecutionStartedEventArgs> CommandExecutionStarted;

        public DelegateCommand(Action execute)
            : base(execute)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
        }

        protected override void AnnounceExecution(string commandName)
        {
            CommandExecutionStarted?.Invoke(this, new CommandExecutionStartedEventArgs(commandName));
        }
    }
}
