/*
 * Supplies a delayed collector that queues application event records for later sending.
 */
using GAnalytics.GAnalytics;

namespace GAnalytics.Common
{
    public interface IDelayedAnalyticsCollectorProvider
    {
        IDelayedGAnalyticsCollectorWithMapping GetInstance();
    }
}
