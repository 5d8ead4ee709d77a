using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Campaing
{
	public class CampaingId : AParameter<string>
	{
		/// <summary>
		/// Sent under the key "cc", the same key as CampaingContent; the value is limited to 100
		/// characters.
		/// </summary>
		public CampaingId(string id) : base("cc", id, new StringBytesLessThanValidator(100))
		{ }
	}
}
