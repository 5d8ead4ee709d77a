/*
 * Campaign medium field "cm"; values longer than 50 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Campaing
{
	public class CampaingMedium : AParameter<string>
	{
		public CampaingMedium(string medium)
			: base("cm", medium, new StringBytesLessThanValidator(50))
		{}
	}
}
