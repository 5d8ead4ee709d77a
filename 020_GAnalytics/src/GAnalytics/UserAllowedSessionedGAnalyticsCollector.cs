/*
 * Session collector that drops every hit when the installed flag is false. Because base.Send is
 * then never reached, no session starts and shutdown sends no end marker.
 */
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
	public class UserAllowedSessionedGAnalyticsCollector : SessionedGAnalyticsCollector 
	{
		private readonly bool _isStatisticsInstalled;
		protected UserAllowedSessionedGAnalyticsCollector(bool isStatisticsInstalled, IGAnalyticsCollector collector, string appName, string appVersion)
			: base(collector, appName, appVersion)
		{
			_isStatisticsInstalled = isStatisticsInstalled;
		}


		public static UserAllowedSessionedGAnalyticsCollector Create(
			bool isStatisticsInstalled,
			string trackingId, 
			string clientId,
			string appName,
			string appVersion
			)

		{
			// Builds a new working queue on each call, wrapped around an HTTP collector, in the
			// same way as the base Create.
			return new UserAllowedSessionedGAnalyticsCollector(isStatisticsInstalled, new GAnalyticsAsyncCollector(new GAnalyticsCollector(trackingId, clientId), new WorkingQueue()), appName, appVersion);
		}
	

		public override void Send(IParameter parameter)
		{
			if (!_isStatisticsInstalled) 
				return;

			base.Send(parameter);
		}
	}
}
