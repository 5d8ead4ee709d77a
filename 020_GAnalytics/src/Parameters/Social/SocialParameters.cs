/*
 * Social fields in a fixed order of network, action and target, e.g. "sn=net&sa=like&st=page".
 */
namespace GAnalytics.Parameters.Social
{
	public class SocialParameters : ParameterSet
	{
		public SocialParameters(string networkName, string action, string target)
			: base(new SocialNetwork(networkName), new SocialAction(action), new SocialActionTarget(target))
		{}

		public SocialParameters(SocialNetwork network, SocialAction action, SocialActionTarget target)
			: base(network, action, target)
		{}
	}
}
