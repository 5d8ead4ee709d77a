/*
 * Validator for any type whose IsValid accepts every value, including null.
 */
namespace GAnalytics.Parameters.Validation
{
    public class AlwaysPassValidator<T> : IParameterValidator<T>
    {
        public bool IsValid(T parameter) => true;
    }
}
