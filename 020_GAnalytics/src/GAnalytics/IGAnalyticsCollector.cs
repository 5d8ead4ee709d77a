/*
 * Single-method contract that lets senders, filters and queues wrap one another as decorators.
 */
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
	public interface IGAnalyticsCollector
	{
		void Send(IParameter parameter);
	}
}
