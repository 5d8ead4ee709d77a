namespace Analytics.Events.FVC
{
    public class RemoveBrandingOutputConvertClickedEvent : IEvent
    {
    }
}
