/*
 * Checks whether a value is acceptable for a request parameter.
 */
namespace MigrationTool.Analytics.Validators
{
    public interface IParameterValidator<in T>
    {
        bool IsValid(T parameter);
    }
}
