namespace Analytics.Events.FVC
{
    public class WebPackPopupShowEvent : IEvent
    {
    }
}
