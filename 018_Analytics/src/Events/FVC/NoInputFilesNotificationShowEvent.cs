namespace Analytics.Events.FVC
{
    public class NoInputFilesNotificationShowEvent : IEvent
    {
        public NoInputFilesNotificationShowEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
