namespace Analytics.Events.Common
{
    public class CloseApplicationEvent : IEvent
    {
    }
}
