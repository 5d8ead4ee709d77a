namespace Analytics.Events.FVC
{
    public class DonateClickedEvent : IEvent
    {
    }
}
