/*
 * Event carrying the SplitTestGroup passed at construction, exposed read-only.
 */
using SplitTesting;

namespace Analytics.Events.FVD
{
    public class FvdFirstOpenEvent : IEvent
    {
        public FvdFirstOpenEvent(SplitTestGroup group)
        {
            Group = group;
        }

        public SplitTestGroup Group { get; }
    }
}
