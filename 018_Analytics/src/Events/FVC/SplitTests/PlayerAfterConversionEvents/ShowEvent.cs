namespace Analytics.Events.FVC.SplitTests.PlayerAfterConversionEvents
{
    public class ShowEvent : IEvent
    {
    }
}
