namespace Analytics.Events.FVC
{
    public class FormatPropertiesWindowShownEvent : IEvent
    {
        public FormatPropertiesWindowShownEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
