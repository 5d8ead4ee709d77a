namespace Analytics.Events.FVC.SplitTests.PlayerAfterConversionEvents
{
    public class CloseEvent : IEvent
    {
    }
}
