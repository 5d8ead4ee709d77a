namespace Analytics.Events.FVC
{
    public class ClickConvertToButtonEvent : IEvent
    {
        public ClickConvertToButtonEvent(string format, string from)
        {
            Format = format;
            From = from;
        }

        public string Format { get; }
        public string From { get; }
    }
}
