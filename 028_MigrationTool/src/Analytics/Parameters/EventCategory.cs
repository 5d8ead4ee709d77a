/*
 * Event category parameter under key "ec"; its ASCII byte count must stay below 150.
 */
using MigrationTool.Analytics.Validators;

namespace MigrationTool.Analytics.Parameters
{
    public class EventCategory : AParameter<string>
    {
        public EventCategory(string category)
            : base("ec", category, new StringBytesLessThanValidator(150))
        {
        }
    }
}
