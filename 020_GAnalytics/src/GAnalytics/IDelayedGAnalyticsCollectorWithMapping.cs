/*
 * Queues event records and sends the flagged ones when SendAll is called.
 */
using GAnalytics.Common;




namespace GAnalytics.GAnalytics
{
    public interface IDelayedGAnalyticsCollectorWithMapping
    {
        void Add(IDelayedApplicationEventRecord record);
        void SendAll();
    }
}
