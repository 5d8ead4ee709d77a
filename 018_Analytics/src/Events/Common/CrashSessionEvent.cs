namespace Analytics.Events.Common
{
    public class CrashSessionEvent : IEvent
    {
        public CrashSessionEvent(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
