/*
 * Forwards parameters only if statistics were allowed when the object was built; unlike the
 * callback-based sender, this flag never changes afterwards.
 */
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
	public class UserAllowedAnalyticsSender : IGAnalyticsCollector
	{
		private readonly IGAnalyticsCollector _collector;
		private readonly bool _isStatisticsAllowed;

		public UserAllowedAnalyticsSender(IGAnalyticsCollector collector, bool isStatisticsAllowed)
		{
			_collector = collector;
			_isStatisticsAllowed = isStatisticsAllowed;
		}

		public void Send(IParameter parameter)
		{

			if(_isStatisticsAllowed)
				_collector.Send(parameter);
		}
	}
}
