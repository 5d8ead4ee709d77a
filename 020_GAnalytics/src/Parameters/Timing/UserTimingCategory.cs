/*
 * User timing category field "utc"; values longer than 150 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.Timing
{
	public class UserTimingCategory : AParameter<string>
	{
		public UserTimingCategory(string value)
			: base("utc", value, new StringBytesLessThanValidator(150))
		{ }
	}
}
