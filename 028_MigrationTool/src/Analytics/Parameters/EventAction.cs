/*
 * Event action parameter under key "ea"; its ASCII byte count must stay below 500.
 */
using MigrationTool.Analytics.Validators;

namespace MigrationTool.Analytics.Parameters
{
    public class EventAction : AParameter<string>
    {
        public EventAction(string action)
            : base("ea", action, new StringBytesLessThanValidator(500))
        {
        }
    }
}
