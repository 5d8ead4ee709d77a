namespace Analytics.Events.FVC.SplitTests.SlowSpeedAttentionPopupEvents
{
    public class DuringConversionContinueSlowlyClickedEvent : IEvent
    {
    }
}
