/*
 * Builds a leading request part of v=1, tid and cid, in that order. A non-null tracking id that
 * does not start with "UA-" throws here.
 */
namespace MigrationTool.Analytics.Parameters
{
    public class RequiredParameters : IParameter
    {
        private readonly IParameter _parameters;

        public RequiredParameters(string trackingId, string clientId)
        {
            _parameters = new ParameterSet(new ProtocolVersion(), new TrackingId(trackingId), new ClientId(clientId));
        }

        public string GetEscapedString()
        {
            return _parameters.GetEscapedString();
        }
    }
}
