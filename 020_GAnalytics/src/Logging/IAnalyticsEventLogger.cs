/*
 * Records a parameter sent by a collector, given the sender.
 */
using GAnalytics.Parameters;

namespace GAnalytics.Logging
{
    public interface IAnalyticsEventLogger
    {
        void Log(object sender, IParameter parameter);
    }
}
