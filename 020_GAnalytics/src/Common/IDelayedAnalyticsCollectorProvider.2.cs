/*
 * Supplies a delayed collector typed by a parameter that implements IOnceSendParameter of itself.
 */
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;

namespace GAnalytics.Common
{
    public interface IDelayedAnalyticsCollectorProvider<in T> where T : IOnceSendParameter<T>
    {
        IDelayedGAnalyticsCollector<T> GetInstance();
    }
}
