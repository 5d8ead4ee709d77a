using Analytics.Common;

namespace Analytics.Events.FVC
{
    public class DvdAddedFailedEvent : IEvent
    {
        public DvdAddedFailedEvent(Way source)
        {
            Source = source;
        }

        public Way Source { get; }
    }
}
