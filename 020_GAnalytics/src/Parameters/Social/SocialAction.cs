/*
 * Social action field "sa"; values longer than 50 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Social
{
	public class SocialAction : AParameter<string>
	{
		public SocialAction(string action) : base("sa", action, new StringBytesLessThanValidator(50))
		{}
	}
}
