/*
 * Adapts a predicate delegate into a validator and serves as the base of the single-rule
 * validators.
 */
using System;


namespace GAnalytics.Parameters.Validation
{
	public class ParameterValidator<T> : IParameterValidator<T>
	{
		private readonly Func<T, bool> _isValid;

		public ParameterValidator(Func<T, bool> isValid)
		{
			_isValid = isValid;
		}

		public bool IsValid(T parameter)
		{
			return _isValid(parameter);
		}
	}
}
