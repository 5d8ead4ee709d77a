/*
 * Event carrying one format string, set in the constructor and read-only afterward.
 */
namespace Analytics.Events.FVC
{
    public class ConversionWindowCloseWithConversionInterruptionClickEvent : IEvent
    {
        public ConversionWindowCloseWithConversionInterruptionClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
