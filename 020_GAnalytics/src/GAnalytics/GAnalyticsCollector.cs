/*
 * Turns a parameter into the body of a collection request and posts it to the fixed collection
 * endpoint. The protocol version, tracking id and client id are put in front, the whole is
 * rendered as an escaped query string, and the result is encoded as UTF-8 before posting.
 */
using GAnalytics.Parameters;
using GAnalytics.Extensions;


using System;
using System.Collections.Generic;
using System.Text;
using GAnalytics.Common;
using GAnalytics.Parameters.Common;

namespace GAnalytics.GAnalytics
{
	public class GAnalyticsCollector : AnalyticsCollectorBase
	{
		private readonly IWebClient _sender;
		private readonly RequiredParameters _requiredParams;

		private GAnalyticsCollector(RequiredParameters requiredParams, IWebClient sender, Func<bool> statisticsAllowedFunc,
			IDictionary<ApplicationEvents, Func<IParameter>> mapping, IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams)
			: base(statisticsAllowedFunc, mapping, mappingWithParams)
		{
			this._requiredParams = requiredParams;
			this._sender = sender;
		}

		/// <summary>
		/// Uses an always-true permission callback and no event mappings.
		/// </summary>
		public GAnalyticsCollector(string trackingId, string clientId)
			: this(trackingId, clientId, () => true, null, null)
		{ }

		/// <summary>
		/// A tracking id that does not start with "UA-" throws here, while RequiredParameters is
		/// built.
		/// </summary>
		public GAnalyticsCollector(string trackingId, string clientId, Func<bool> statisticsAllowedFunc,
			IDictionary<ApplicationEvents, Func<IParameter>> mapping, IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams)
			: this(new RequiredParameters(trackingId, clientId), new PostRequest(new Uri(@"http://www.google-analytics.com/collect")),
				statisticsAllowedFunc, mapping, mappingWithParams)
		{ }

		protected override void SendInternal(IParameter parameters)
		{
			// For tracking id "UA-1", client id "c" and EventHit("cat", "act"), this yields
			// "v=1&tid=UA-1&cid=c&t=event&ec=cat&ea=act".
			var statistics = _requiredParams.Add(parameters).GetEscapedString();
			var gaTrackingCommand = Encoding.UTF8.GetBytes(statistics);
			_sender.Post(gaTrackingCommand);
		}
	}
}
