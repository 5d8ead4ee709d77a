/*
 * Accepts every value; used by parameters built without a validator.
 */
namespace MigrationTool.Analytics.Validators
{
    public class AlwaysPassValidator<T> : IParameterValidator<T>
    {
        public bool IsValid(T parameter)
        {
            return true;
        }
    }
}
