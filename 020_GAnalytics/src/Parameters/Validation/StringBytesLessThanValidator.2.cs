/*
 * Declares a string validator with no logic beyond its ParameterValidator base.
 */
namespace GAnalytics.Parameters.Validation
{
    public class StringBytesLessThanValidator : ParameterValidator<string>
    {
    }
}
