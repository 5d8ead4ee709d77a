/*
 * Forwards each parameter to the wrapped collector only if the callback returns true at that
 * moment. The callback runs on every Send, so permission can change while the program runs.
 */
using System;
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
	public class CondititonAnalyticsSender : IGAnalyticsCollector
	{
		private readonly IGAnalyticsCollector _collector;
		private readonly Func<bool> _shouldSendStatistics;

		public CondititonAnalyticsSender(IGAnalyticsCollector collector, Func<bool> shouldSendStatistics)
		{
			_collector = collector;
			_shouldSendStatistics = shouldSendStatistics;
		}
		public void Send(IParameter parameter)
		{
			if (_shouldSendStatistics())
				_collector.Send(parameter);
		}
	}
}
