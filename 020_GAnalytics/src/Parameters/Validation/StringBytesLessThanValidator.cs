/*
 * Passes strings whose character count is at most the limit, inclusive.
 */
namespace GAnalytics.Parameters.Validation
{
	public class StringBytesLessThanValidator : ParameterValidator<string>
	{
		public StringBytesLessThanValidator(int sizeLimit)
			: base(s => s.Length <= sizeLimit)
		{ }
	}
}
