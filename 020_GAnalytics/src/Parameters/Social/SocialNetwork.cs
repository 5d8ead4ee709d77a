/*
 * Social network field "sn"; values longer than 50 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.Social
{
	public class SocialNetwork : AParameter<string>
	{
		public SocialNetwork(string networkName) : base("sn", networkName, new StringBytesLessThanValidator(50))
		{}
	}
}
