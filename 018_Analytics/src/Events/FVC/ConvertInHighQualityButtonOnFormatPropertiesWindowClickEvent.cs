/*
 * Event carrying one format string, set in the constructor and read-only afterward.
 */
namespace Analytics.Events.FVC
{
    public class ConvertInHighQualityButtonOnFormatPropertiesWindowClickEvent : IEvent
    {
        public ConvertInHighQualityButtonOnFormatPropertiesWindowClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
