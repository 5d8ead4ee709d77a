/*
 * Protocol version field "v"; the parameterless form renders "v=1".
 */
namespace GAnalytics.Parameters.Common
{
	public class ProtocolVersion : AParameter<int>
	{
		public ProtocolVersion() : this(1)
		{}

		public ProtocolVersion(int value)
			: base("v", value)
		{}
	}
}
