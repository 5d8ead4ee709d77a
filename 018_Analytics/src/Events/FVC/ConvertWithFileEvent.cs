namespace Analytics.Events.FVC
{
    public class ConvertWithFileEvent : IEvent
    {
        public ConvertWithFileEvent(string mediaDescription)
        {
            MediaDescription = mediaDescription;
        }

        public string MediaDescription { get; }
    }
}
