/*
 * Wraps a collector so that its hits form one session. The first Send carries a session-start
 * marker plus the app name and version as custom dimensions 1 and 2, and the waiter's shutdown
 * call sends the end marker. Create builds the usual chain: an HTTP collector behind an async
 * queue behind this class.
 */
using GAnalytics.Extensions;
using GAnalytics.Parameters;
using GAnalytics.Parameters.AppTracking;
using GAnalytics.Parameters.Common;
using GAnalytics.Parameters.Custom;


namespace GAnalytics.GAnalytics
{
	public class SessionedGAnalyticsCollector : IGAnalyticsCollector
	{
		private readonly IGAnalyticsCollector _gAnalyticsCollector;
		private readonly string _appName;
		private readonly string _appVersion;
		/// <summary>
		/// Set by the first Send; WaitWorkCompleted sends the end marker only when this is true, so
		/// an unused collector reports no session.
		/// </summary>
		private bool _sessionStarted;

		protected SessionedGAnalyticsCollector(IGAnalyticsCollector collector, string appName, string appVersion)
		{
			GAnalyticsWaiter.Instance.AddCollector(this);
			this._gAnalyticsCollector = collector;
			_appName = appName;
			_appVersion = appVersion;
		}

		public static IGAnalyticsCollector Create(
			string trackingId,
			string clientId,
			string appName,
			string appVersion,
			IWorkingQueue workingQueue
			) {
				return new SessionedGAnalyticsCollector(new GAnalyticsAsyncCollector(new GAnalyticsCollector(trackingId, clientId), workingQueue), appName, appVersion);
		}

		public static IGAnalyticsCollector Create(
			string trackingId, 
			string clientId,
			string appName, 
			string appVersion
		)
		{
			return Create(trackingId, clientId, appName, appVersion, new WorkingQueue());
		}

		public virtual void Send(IParameter parameter)
		{
			if (!_sessionStarted)
			{
				// With appName "App", the first hit "t=event&ec=a&ea=b" goes out as
				// "t=event&ec=a&ea=b&sc=start&cd1=App&cd2=...".
				parameter = parameter
					.Add(SessionControl.Start)
					.Add(new CustomDimension<string>(1, _appName))
					.Add(new CustomDimension<string>(2, _appVersion));
				_sessionStarted = true;
				
			}

			_gAnalyticsCollector.Send(parameter);
		}

		public  void WaitWorkCompleted() {
			if (_sessionStarted)
			{
				_gAnalyticsCollector.Send(SessionControl.End);
			}
		}
	}
}
