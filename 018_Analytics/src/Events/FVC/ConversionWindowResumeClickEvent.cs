/*
 * Event carrying one format string, set in the constructor and read-only afterward.
 */
namespace Analytics.Events.FVC
{
    public class ConversionWindowResumeClickEvent : IEvent
    {
        #region Constructors

        public ConversionWindowResumeClickEvent(string format)
        {
            Format = format;
        }

        #endregion

        public string Format { get; }
    }
}
