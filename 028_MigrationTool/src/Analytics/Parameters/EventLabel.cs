/*
 * Event label parameter under key "el"; its ASCII byte count must stay below 500.
 */
using MigrationTool.Analytics.Validators;

namespace MigrationTool.Analytics.Parameters
{
    public class EventLabel : AParameter<string>
    {
        public EventLabel(string label)
            : base("el", label, new StringBytesLessThanValidator(500))
        {
        }
    }
}
