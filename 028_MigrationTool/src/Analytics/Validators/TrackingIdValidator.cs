/*
 * Accepts tracking ids starting with "UA-", compared case-sensitively.
 */
namespace MigrationTool.Analytics.Validators
{
    public class TrackingIdValidator : ParameterValidator<string>
    {
        public TrackingIdValidator() : base(id => id.StartsWith("UA-"))
        {
        }
    }
}
