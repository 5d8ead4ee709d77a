/*
 * Document location field "dl"; values longer than 2048 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.ContentInformation
{
	public class DocumentLocation : AParameter<string>
	{
		public DocumentLocation(string location)
			: base("dl", location, new StringBytesLessThanValidator(2048))
		{}
	}
}
