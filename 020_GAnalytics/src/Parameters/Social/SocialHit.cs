/*
 * Social hit rendered as "t=social" followed by the network, action and target fields.
 */
namespace GAnalytics.Parameters.Social
{
	public class SocialHit : Hit<SocialParameters>
	{
		public SocialHit(string networkName, string action, string target)
			: this(new SocialParameters(networkName, action, target))
		{}

		public SocialHit(SocialParameters hitParameters)
			: base(HitType.Type.social, hitParameters)
		{ }
	}
}
