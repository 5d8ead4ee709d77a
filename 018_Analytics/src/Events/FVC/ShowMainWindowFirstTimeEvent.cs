namespace Analytics.Events.FVC
{
    public class ShowMainWindowFirstTimeEvent : IEvent
    {
    }
}
