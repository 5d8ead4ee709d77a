namespace Analytics.Events
{
    public class CommonActivationWindowClosedEvent : IEvent
    {
        public CommonActivationWindowClosedEvent(string applicationShortName)
        {
            ApplicationShortName = applicationShortName;
        }

        public string ApplicationShortName { get; }
    }
}
