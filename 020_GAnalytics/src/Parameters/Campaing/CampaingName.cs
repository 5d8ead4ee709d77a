/*
 * Campaign name field "cn"; values longer than 100 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Campaing
{
	public class CampaingName : AParameter<string>
	{
		public CampaingName(string name)
			: base("cn", name, new StringBytesLessThanValidator(100))
		{}
	}
}
