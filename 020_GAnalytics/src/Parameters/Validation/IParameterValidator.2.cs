/*
 * Contravariant check, so a validator of a base type also serves derived types.
 */
namespace GAnalytics.Parameters.Validation
{
    public interface IParameterValidator<in T>
    {
        bool IsValid(T parameter);
    }
}
