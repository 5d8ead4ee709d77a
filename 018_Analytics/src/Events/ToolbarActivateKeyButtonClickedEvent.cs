namespace Analytics.Events
{
    public class ToolbarActivateKeyButtonClickedEvent : IEvent
    {
        public ToolbarActivateKeyButtonClickedEvent(string applicationShortName)
        {
            ApplicationShortName = applicationShortName;
        }

        public string ApplicationShortName { get; }
    }
}
