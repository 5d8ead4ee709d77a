/*
 * Event carrying one format string, fixed at construction and read-only.
 */
namespace Analytics.Events.FVC
{
    public class FvcDownloadingErrorEvent : IEvent
    {
        #region Constructors

        public FvcDownloadingErrorEvent(string format)
        {
            Format = format;
        }

        #endregion

        public string Format { get; }
    }
}
