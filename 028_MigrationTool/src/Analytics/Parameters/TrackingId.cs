/*
 * Tracking id parameter under key "tid"; the value must start with "UA-".
 */
using MigrationTool.Analytics.Validators;

namespace MigrationTool.Analytics.Parameters
{
    public class TrackingId : AParameter<string>
    {
        public TrackingId(string value) : base("tid", value, new TrackingIdValidator())
        {
        }
    }
}
