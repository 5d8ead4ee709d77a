/*
 * A do-nothing collector: Send(ApplicationEvents) is overridden to return at once, and the
 * statistics check is fixed to false so Send(IParameter) skips sending.
 */
using GAnalytics.Common;
using GAnalytics.Parameters;

namespace GAnalytics
{
    public class AnalyticsCollectorStub : AnalyticsCollectorBase
    {
        public AnalyticsCollectorStub() : base(() => false)
        {
        }

        protected override void SendInternal(IParameter parameter)
        {
        }

        public override void Send(ApplicationEvents ev)
        {
        }
    }
}
