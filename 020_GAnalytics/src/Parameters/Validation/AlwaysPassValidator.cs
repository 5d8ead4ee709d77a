/*
 * Validator that accepts every value; AParameter uses it when no validator is given.
 */
namespace GAnalytics.Parameters.Validation
{
	public class AlwaysPassValidator<T> : ParameterValidator<T>
	{
		public AlwaysPassValidator() : base(parameter => true)
		{}

	}
}
