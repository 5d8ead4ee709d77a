/*
 * Content description field "cd"; values longer than 2048 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.ContentInformation
{
	public class ContentDescription : AParameter<string>
	{
		public ContentDescription(string description)
			: base("cd", description, new StringBytesLessThanValidator(2048))
		{ }
	}
}
