/*
 * Collects once-send parameters through Add and sends the gathered set with SendAll.
 */
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
    public interface IDelayedGAnalyticsCollector<in T> where T : IOnceSendParameter<T>
    {
        void Add(IOnceSendParameter<T> parameter);
        void SendAll();
    }
}
