namespace Analytics.Events.FVC
{
    public class ShowFileInFolderClickEvent : IEvent
    {
        public ShowFileInFolderClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
