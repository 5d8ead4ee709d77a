namespace Analytics.Events.FVC
{
    public class FormatPropertiesWindowClosedEvent : IEvent
    {
        public FormatPropertiesWindowClosedEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
