/*
 * Buffers once-send parameters and forwards them to an inner collector only when flushed, either
 * by SendAll or by the shared waiter at shutdown. The non-generic subclass registers itself with
 * that waiter when it is constructed.
 */
using System.Collections.Generic;

using GAnalytics.Parameters;
using GAnalytics.Parameters.Custom;


namespace GAnalytics.GAnalytics
{
	public class DelayedGAnalyticsCollector<T> : IDelayedGAnalyticsCollector<T>, IWaitableCollector where T : IOnceSendParameter<T>
	{
		private readonly IGAnalyticsCollector _collector;
		private readonly IList<IOnceSendParameter<T>> _parameters = new List<IOnceSendParameter<T>>();

		protected DelayedGAnalyticsCollector(IGAnalyticsCollector collector)
		{
			_collector = collector;
		}

		public void Add(IOnceSendParameter<T> parameter)
		{
			_parameters.Add(parameter);
		}

		public void SendAll()
		{
			foreach (var parameter in _parameters)
			{
				// For OnceSendParameter, Value wraps null unless ShouldSend was called, so only
				// marked items carry a parameter to Do.
				parameter.Value.Do(s => _collector.Send(s));
			}
			// Clearing after the loop means a second SendAll sends nothing until new items are
			// added.
			_parameters.Clear();
		}

		public void WaitWorkCompleted() {
			SendAll();
		}
	}

	public class DelayedGAnalyticsCollector : DelayedGAnalyticsCollector<OnceSendParameter>
	{
		public DelayedGAnalyticsCollector(IGAnalyticsCollector collector) : base(collector)
		{
			GAnalyticsWaiter.Instance.AddCollector(this);
		}
	}
}
