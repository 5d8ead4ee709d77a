/*
 * Sends a single parameter immediately through Send, with no delayed batching.
 */
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
    public interface IGAnalyticsCollector
    {
        void Send(IParameter parameter);
    }
}
