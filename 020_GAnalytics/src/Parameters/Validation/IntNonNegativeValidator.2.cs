/*
 * Accepts integers of zero or more: 0 passes, -1 fails.
 */
namespace GAnalytics.Parameters.Validation
{
    public class IntNonNegativeValidator : ParameterValidator<int>
    {
        public IntNonNegativeValidator() : base(value => value >= 0)
        {
        }
    }
}
