/*
 * An event hit writes "t=event" first, then the category and action, and a label when one is
 * given.
 */
namespace MigrationTool.Analytics.Parameters
{
    public class EventHit : Hit<EventParameters>
    {
        public EventHit(string category, string action)
            : base(new EventParameters(category, action))
        {
        }

        public EventHit(string category, string action, string label)
            : base(new EventParameters(category, action, label))
        {
        }
    }
}
