namespace Analytics.Events.Common.FileInfoStatisticsReceivedEvents
{
    public class ReceivedWithFailEvent : IEvent
    {
        public ReceivedWithFailEvent(string additionalInfo)
        {
            AdditionalInfo = additionalInfo;
        }

        public string AdditionalInfo { get; }
    }
}
