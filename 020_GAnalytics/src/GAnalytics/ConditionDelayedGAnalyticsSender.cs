/*
 * Gates a delayed collector with a callback that is checked when each parameter is added. Items
 * added while it returns false are dropped for good, while SendAll always flushes whatever the
 * inner collector already holds.
 */
using System;
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
	public class ConditionDelayedGAnalyticsSender<T> : IDelayedGAnalyticsCollector<T>
		where T : IOnceSendParameter<T>
	{
		private readonly IDelayedGAnalyticsCollector<T> _collector;
		private readonly Func<bool> _shouldSendStatistics;

		public ConditionDelayedGAnalyticsSender(IDelayedGAnalyticsCollector<T> collector, Func<bool> shouldSendStatistics)
		{
			_collector = collector;
			_shouldSendStatistics = shouldSendStatistics;
		}

		public void Add(IOnceSendParameter<T> parameter)
		{
			if (_shouldSendStatistics())
			{
				_collector.Add(parameter);
			}
		}

		public void SendAll()
		{
			_collector.SendAll();
		}
	}
}
