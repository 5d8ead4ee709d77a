/*
 * Contract for collectors that buffer once-send parameters through Add and forward them on
 * SendAll.
 */
using GAnalytics.Parameters;
using GAnalytics.Parameters.Custom;

namespace GAnalytics.GAnalytics
{
	public interface IDelayedGAnalyticsCollector<T> where T: IOnceSendParameter<T>
	{
		void Add(IOnceSendParameter<T> ip);

		void SendAll();
	}
}
