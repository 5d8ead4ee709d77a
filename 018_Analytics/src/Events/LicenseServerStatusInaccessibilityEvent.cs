namespace Analytics.Events
{
    public class LicenseServerStatusInaccessibilityEvent : IEvent
    {
    }
}
