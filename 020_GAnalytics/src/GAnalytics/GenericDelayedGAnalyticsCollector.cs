/*
 * Delayed collector that registers itself with the shared GAnalyticsWaiter as it is constructed.
 */
using GAnalytics.Parameters;


namespace GAnalytics.GAnalytics
{
    public class GenericDelayedGAnalyticsCollector<T> : DelayedGAnalyticsCollector<T>
        where T : IOnceSendParameter<T>
    {
        public GenericDelayedGAnalyticsCollector(AnalyticsCollectorBase collector)
            : base(collector)
        {
            // Runs after the base constructor, so the waiter receives an already initialized
            // collector.
            GAnalyticsWaiter.Instance.AddCollector(this);
        }
    }
}
