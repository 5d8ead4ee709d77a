namespace Analytics.Events.FVC
{
    public class OpenWithFileEvent : IEvent
    {
        public OpenWithFileEvent(string mediaDescription)
        {
            MediaDescription = mediaDescription;
        }

        public string MediaDescription { get; }
    }
}
