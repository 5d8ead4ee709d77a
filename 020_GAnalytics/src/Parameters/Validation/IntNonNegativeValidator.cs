/*
 * Accepts zero and positive integers, so 0 passes and -1 fails.
 */
namespace GAnalytics.Parameters.Validation
{
	public class IntNonNegativeValidator : ParameterValidator<int>
	{
		public IntNonNegativeValidator() : base(value => value >= 0)
		{ }
	}
}
