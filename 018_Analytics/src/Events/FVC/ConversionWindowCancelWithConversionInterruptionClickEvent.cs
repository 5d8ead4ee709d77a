/*
 * Event carrying one format string, set in the constructor and read-only afterward.
 */
namespace Analytics.Events.FVC
{
    public class ConversionWindowCancelWithConversionInterruptionClickEvent : IEvent
    {
        public ConversionWindowCancelWithConversionInterruptionClickEvent(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }
}
