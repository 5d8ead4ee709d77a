/*
 * Event carrying one success flag, fixed at construction and read-only.
 */
namespace Analytics.Events.ProductUpdater
{
    public class SiteIdMappedEvent : IEvent
    {
        public SiteIdMappedEvent(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
