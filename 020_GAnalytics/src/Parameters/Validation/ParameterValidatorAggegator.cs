/*
 * Combines validators so that a value passes only if all of them accept it; an empty list accepts
 * everything.
 */
using System.Collections.Generic;
using System.Linq;

namespace GAnalytics.Parameters.Validation
{
	public class ParameterValidatorAggegator<T> : IParameterValidator<T>
	{
		private readonly IList<IParameterValidator<T>> _validators;

		public ParameterValidatorAggegator(IList<IParameterValidator<T>> validators)
		{
			_validators = validators;
		}

		public ParameterValidatorAggegator(IParameterValidator<T> v1)
			: this(new List<IParameterValidator<T>>{v1})
		{}

		public ParameterValidatorAggegator(IParameterValidator<T> v1, IParameterValidator<T> v2)
			: this(new List<IParameterValidator<T>>{v1, v2})
		{}

		public ParameterValidatorAggegator(IParameterValidator<T> v1, IParameterValidator<T> v2, IParameterValidator<T> v3)
			: this(new List<IParameterValidator<T>>{v1, v2, v3})
		{}

		public bool IsValid(T parameter)
		{
			// Once one validator fails, && skips the remaining ones; for example, "1.2" for
			// AppVersion passes the length check but fails the version check.
			return _validators.Aggregate(true, (isValid, validator) => isValid && validator.IsValid(parameter));
		}
	}
}
