using System;

namespace Common.Commands
{
    /// <summary>
    /// Names the command whose execution has started.
    /// </summary>
    public class CommandExecutionStartedEventArgs : EventArgs
    {
        public CommandExecutionStartedEventArgs(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; private set; }
    }
}
