/*
 * Document path field "dp"; values longer than 2048 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.ContentInformation
{
	public class DocumentPath : AParameter<string>
	{
		public DocumentPath(string path)
			: base("dp", path, new StringBytesLessThanValidator(2048))
		{
		}
	}
}
