/*
 * Document title field "dt"; values longer than 1500 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.ContentInformation
{
	public class DocumentTitle : AParameter<string>
	{
		public DocumentTitle(string title)
			: base("dt", title, new StringBytesLessThanValidator(1500))
		{}
	}
}
