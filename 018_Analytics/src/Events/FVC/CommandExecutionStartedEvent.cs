namespace Analytics.Events.FVC
{
    public class CommandExecutionStartedEvent : IEvent
    {
        public CommandExecutionStartedEvent(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; }
    }
}
