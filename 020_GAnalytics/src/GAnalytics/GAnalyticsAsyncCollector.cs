/*
 * Moves sending off the caller's thread by turning each parameter into a queued job that calls the
 * inner collector. The constructor registers with the shared waiter, which later blocks on
 * WaitAndJoin until all queued jobs have finished.
 */
using System;
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
	public class GAnalyticsAsyncCollector : AnalyticsCollectorBase, IWaitableCollector
	{
		private readonly IGAnalyticsCollector _collector;
		private readonly IWorkingQueue _queue;

		/// <summary>
		/// Without a permission callback, statistics are treated as always allowed.
		/// </summary>
		public GAnalyticsAsyncCollector(IGAnalyticsCollector collector, IWorkingQueue queue)
			: this(collector, queue, () => true)
		{
		}

		public GAnalyticsAsyncCollector(IGAnalyticsCollector collector, IWorkingQueue queue, Func<bool> statisticsAllowedFunc)
			: base(statisticsAllowedFunc)
		{
			GAnalyticsWaiter.Instance.AddCollector(this);
			this._collector = collector;
			_queue = queue;
		}

		protected override void SendInternal(IParameter parameter)
		{
			_queue.Enqueue(()=>_collector.Send(parameter));
		}

		public void WaitWorkCompleted() {
			_queue.WaitAndJoin();
		}
	}
}
