/*
 * Document host field "dh"; values longer than 100 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.ContentInformation
{
	public class DocumentHost : AParameter<string>
	{
		public DocumentHost(string hostName)
			: base("dh", hostName, new StringBytesLessThanValidator(100))
		{}
	}
}
