namespace Analytics.Events.FVC
{
    public class RemoveBrandingButtonOnFormatPropertiesWindowClickEvent : IEvent
    {
        public RemoveBrandingButtonOnFormatPropertiesWindowClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
