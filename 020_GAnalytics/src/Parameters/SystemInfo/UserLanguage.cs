/*
 * User language field "ul"; values longer than 20 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.SystemInfo
{
	public class UserLanguage :AParameter<string>
	{
		public UserLanguage(string language)
			: base("ul", language, new StringBytesLessThanValidator(20))
		{}
	}
}
