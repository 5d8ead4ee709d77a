namespace Analytics.Events.FVC.SplitTests.SlowSpeedAttentionPopupEvents
{
    public class ShowBeforeConversionEvent : IEvent
    {
    }
}
