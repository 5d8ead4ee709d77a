namespace Analytics.Events.FVC.SplitTests.SlowSpeedAttentionPopupEvents
{
    public class BeforeConversionContinueSlowlyClickedEvent : IEvent
    {
    }
}
