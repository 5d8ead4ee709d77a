/*
 * Event carrying one count, fixed at construction and read-only afterward.
 */
namespace Analytics.Events.FVD
{
    public class MaxDownloadsCountAtSameTimeEvent : IEvent
    {
        public MaxDownloadsCountAtSameTimeEvent(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }
}
