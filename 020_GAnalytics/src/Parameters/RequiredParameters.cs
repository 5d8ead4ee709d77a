/*
 * Fields that every request carries, always in the order version, tracking id, client id, e.g.
 * "v=1&tid=UA-1&cid=abc".
 */
using GAnalytics.Parameters.Common;

namespace GAnalytics.Parameters
{
	public class RequiredParameters : IParameter
	{
		private readonly IParameter _parameters;

		/// <summary>
		/// Private so that callers pass plain strings, which the public constructors validate
		/// through TrackingId.
		/// </summary>
		private RequiredParameters(ProtocolVersion v, TrackingId tid, ClientId cid)
		{
			_parameters = new ParameterSet(v, tid, cid);
		}

		public RequiredParameters(string trackingId, string clientId)
			: this(new ProtocolVersion(), new TrackingId(trackingId), new ClientId(clientId))
		{}

		public RequiredParameters(int protocolVersion, string trackingId, string clientId)
			: this(new ProtocolVersion(protocolVersion), new TrackingId(trackingId), new ClientId(clientId))
		{}

		public string GetEscapedString()
		{
			return _parameters.GetEscapedString();
		}
	}
}
