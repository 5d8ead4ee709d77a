/*
 * Supplies an AnalyticsCollectorBase when a caller asks for one.
 */
namespace GAnalytics.Common
{
    public interface IAnalyticsCollectorProvider
    {
        AnalyticsCollectorBase GetInstance();
    }
}
