namespace Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents
{
    public class ShowConversionCompleteNotificationEvent : IEvent
    {
    }
}
