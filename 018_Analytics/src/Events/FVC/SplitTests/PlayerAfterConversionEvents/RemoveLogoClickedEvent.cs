namespace Analytics.Events.FVC.SplitTests.PlayerAfterConversionEvents
{
    public class RemoveLogoClickedEvent : IEvent
    {
    }
}
