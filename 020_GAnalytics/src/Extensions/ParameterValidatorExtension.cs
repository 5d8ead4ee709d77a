/*
 * Lets validators be chained fluently: a.And(b) passes a value only when both a and b accept it.
 */
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Extensions
{
	public static class ParameterValidatorExtension
	{
		public static IParameterValidator<T> And<T>(this IParameterValidator<T> current, IParameterValidator<T> next)
		{
			return new ParameterValidatorAggegator<T>(current, next);
		}
	}
}
