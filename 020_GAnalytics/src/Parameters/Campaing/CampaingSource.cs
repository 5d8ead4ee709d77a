/*
 * Campaign source field "cs"; values longer than 100 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Campaing
{
	public class CampaingSource : AParameter<string>
	{
		public CampaingSource(string source)
			: base("cs", source, new StringBytesLessThanValidator(100))
		{}
	}
}
