/*
 * Client id field "cid"; any value is accepted, and a null value is omitted.
 */
namespace GAnalytics.Parameters.Common
{
	public class ClientId : AParameter<string> {
		public ClientId(string value) : base("cid", value)
		{ }
	}
}
