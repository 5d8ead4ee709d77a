namespace Analytics.Events.FVC.SplitTests.SlowSpeedAttentionPopupEvents
{
    public class SpeedNotificationPopupSpeedUpClickedEvent : IEvent
    {
        public SpeedNotificationPopupSpeedUpClickedEvent(bool duringConversion)
        {
            DuringConversion = duringConversion;
        }

        public bool DuringConversion { get; }
    }
}
