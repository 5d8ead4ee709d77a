/*
 * Validator built from a predicate. Subclasses pass their rule to the base constructor, and
 * IsValid only calls that rule.
 */
using System;

namespace MigrationTool.Analytics.Validators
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
