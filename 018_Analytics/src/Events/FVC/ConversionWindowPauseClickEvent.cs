/*
 * Event carrying one format string, fixed at construction and read-only.
 */
namespace Analytics.Events.FVC
{
    public class ConversionWindowPauseClickEvent : IEvent
    {
        public ConversionWindowPauseClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
