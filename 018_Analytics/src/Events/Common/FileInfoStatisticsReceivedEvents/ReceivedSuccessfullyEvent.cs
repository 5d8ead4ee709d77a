namespace Analytics.Events.Common.FileInfoStatisticsReceivedEvents
{
    public class ReceivedSuccessfullyEvent : IEvent
    {
    }
}
