namespace Analytics.Events.FVC.SplitTests.SlowSpeedAttentionPopupEvents
{
    public class ShowDuringConversionEvent : IEvent
    {
    }
}
