namespace Analytics.Events.FVC
{
    public class PlayConvertedFileClickEvent : IEvent
    {
        public PlayConvertedFileClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
