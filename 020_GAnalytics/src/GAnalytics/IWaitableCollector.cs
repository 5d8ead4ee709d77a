/*
 * Flushes a collector's pending work when called.
 */
namespace GAnalytics.GAnalytics
{
    public interface IWaitableCollector
    {
        void WaitWorkCompleted();
    }
}
