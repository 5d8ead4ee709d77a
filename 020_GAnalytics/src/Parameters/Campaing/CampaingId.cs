using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Campaing
{
	public class CampaingId : AParameter<string>
	{
		/// <summary>
		/// Sent under the key "ci"; the value is limited to 100
		/// characters.
		/// </summary>
		public CampaingId(string id) : base("ci", id, new StringBytesLessThanValidator(100))
		{ }
	}
}
