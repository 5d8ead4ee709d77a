/*
 * Sends an event hit by name, optionally with a label, under the implementer's category.
 */
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace GAnalytics.GAnalytics
{
    public interface IGAnalyticsCategorizedCollector
    {
        void SendEventHit(string eventName);
        void SendEventHitWithLabel(string eventName, string label);
    }
}
