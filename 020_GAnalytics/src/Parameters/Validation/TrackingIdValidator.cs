/*
 * Passes ids that begin with "UA-", such as "UA-1-1".
 */
namespace GAnalytics.Parameters.Validation
{
	public class TrackingIdValidator : ParameterValidator<string>
	{
		public TrackingIdValidator() : base(id => id.StartsWith("UA-"))
		{}
	}
}
