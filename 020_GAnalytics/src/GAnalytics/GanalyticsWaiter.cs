/*
 * Process-wide registry that lets the application flush all analytics before it exits. Collectors
 * add themselves from their constructors, and WaitWorkCompleted drains them in a fixed order.
 * Entries are never removed, so every registered collector stays referenced for the lifetime of
 * the singleton.
 */
using System.Collections.Generic;

namespace GAnalytics.GAnalytics
{
	public class GAnalyticsWaiter
	{
		private readonly static GAnalyticsWaiter _instance = new GAnalyticsWaiter();

		public static GAnalyticsWaiter Instance
		{
			get { return _instance; }
		}

		private readonly List<GAnalyticsAsyncCollector> _asyncCollectorList = new List<GAnalyticsAsyncCollector>();
		private readonly List<SessionedGAnalyticsCollector> _sessionedCollectorList = new List<SessionedGAnalyticsCollector>();
		private readonly List<DelayedGAnalyticsCollector> _delayedCollectorList = new List<DelayedGAnalyticsCollector>();
		/// <summary>
		/// Overload resolution picks the most specific AddCollector, so delayed, sessioned and
		/// async collectors land in their own lists instead of this one.
		/// </summary>
		private readonly List<IWaitableCollector> _waitableCollectorList = new List<IWaitableCollector>();
		
		public void AddCollector(DelayedGAnalyticsCollector collector) {
			_delayedCollectorList.Add(collector);
		}

		public void AddCollector(IWaitableCollector collector) {
			_waitableCollectorList.Add(collector);
		}

		public void AddCollector(SessionedGAnalyticsCollector collector)
		{
			_sessionedCollectorList.Add(collector);
		}

		public void AddCollector(GAnalyticsAsyncCollector collector) {
			_asyncCollectorList.Add(collector);

		}

		/// <summary>
		/// The order matters. Delayed buffers are flushed first and sessions then send their end
		/// marker, and both may feed async queues. Only after that are those queues waited on, so
		/// nothing sent during shutdown is left behind.
		/// </summary>
		public void WaitWorkCompleted()
		{
			foreach (var delayedGAnalyticsCollector in _delayedCollectorList)
			{
				delayedGAnalyticsCollector.WaitWorkCompleted();
			}

			foreach (var waitableCollector in _waitableCollectorList)
			{
				waitableCollector.WaitWorkCompleted();
			}

			foreach (var gAnalyticsAsyncCollector in _sessionedCollectorList) {
				gAnalyticsAsyncCollector.WaitWorkCompleted();
			}

			foreach (var gAnalyticsAsyncCollector in _asyncCollectorList)
			{
				gAnalyticsAsyncCollector.WaitWorkCompleted();
			}
		}

	}
}
