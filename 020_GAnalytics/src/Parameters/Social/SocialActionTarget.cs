/*
 * Social target field "st"; values longer than 2048 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Social
{
	public class SocialActionTarget : AParameter<string>
	{
		public SocialActionTarget(string target) : base("st", target, new StringBytesLessThanValidator(2048))
		{ }
	}
}
