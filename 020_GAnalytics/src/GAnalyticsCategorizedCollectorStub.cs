/*
 * No-op categorized collector: both methods accept their arguments and return without sending
 * anything.
 */
using GAnalytics.GAnalytics;
using GAnalytics.Parameters.Events;


namespace GAnalytics
{
    public class GAnalyticsCategorizedCollectorStub : IGAnalyticsCategorizedCollector
    {
        public void SendEventHit(string eventName)
        {
        }

        public void SendEventHitWithLabel(string eventName, string label)
        {
        }
    }
}
