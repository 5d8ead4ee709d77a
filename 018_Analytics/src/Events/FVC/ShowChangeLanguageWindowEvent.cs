namespace Analytics.Events.FVC
{
    public class ShowChangeLanguageWindowEvent : IEvent
    {
    }
}
