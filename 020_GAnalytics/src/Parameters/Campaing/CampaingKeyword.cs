/*
 * Campaign keyword field "ck"; values longer than 500 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Campaing
{
	public class CampaingKeyword : AParameter<string>
	{
		public CampaingKeyword(string keyword) : base("ck", keyword, new StringBytesLessThanValidator(500))
		{}
	}
}
