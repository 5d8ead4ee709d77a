/*
 * Sends an event, optionally with arguments passed to its parameter factory.
 */
namespace GAnalytics.Common
{
    public interface IAnalyticsCollector
    {
        void Send(ApplicationEvents ev);
        void Send(ApplicationEvents ev, params object [] parameters);
    }
}
