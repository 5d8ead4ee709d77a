using GAnalytics.Parameters;
using GAnalytics.Extensions;


using System;
using System.Text;
using GAnalytics.Parameters.Common;

namespace GAnalytics.GAnalytics
{
	public class GAnalyticsCollector : IGAnalyticsCollector
	{
		private readonly IWebClient _sender;
		private readonly RequiredParameters _requiredParams;

		private GAnalyticsCollector(RequiredParameters requiredParams, IWebClient sender)
		{
			this._requiredParams = requiredParams;
			this._sender = sender;
		}

		/// <summary>
		/// Posts to the fixed collect endpoint over plain http.
		/// </summary>
		public GAnalyticsCollector(string trackingId, string clientId)
			: this(new RequiredParameters(trackingId, clientId), new PostRequest(new Uri(@"http://www.google-analytics.com/collect")))
		{ }

		public void Send(IParameter parameters)
		{
			// The required v, tid and cid always come first, followed by the hit fields.
			var statistics = _requiredParams.Add(parameters).GetEscapedString();
			var gaTrackingCommand = Encoding.UTF8.GetBytes(statistics);
			_sender.Post(gaTrackingCommand);
		}
	}
}
