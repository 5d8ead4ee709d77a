/*
 * Campaign content field "cc"; values longer than 500 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Campaing
{
	public class CampaingContent : AParameter<string>
	{
		public CampaingContent(string content) : base("cc", content, new StringBytesLessThanValidator(500) )
		{}
	}
}
