/*
 * Contract for checking a raw value; it is contravariant, so one validator can serve derived
 * types.
 */
namespace GAnalytics.Parameters.Validation
{
	public interface IParameterValidator<in T>
	{
		bool IsValid(T parameter);
	}
}
