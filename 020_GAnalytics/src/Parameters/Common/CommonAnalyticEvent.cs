/*
 * Immutable category, event name and label triple; the setters are private and only the
 * constructor assigns them.
 */
namespace GAnalytics.Parameters.Common
{
    public class CommonAnalyticEvent
    {
        public CommonAnalyticEvent(string category, string eventName, string label)
        {
            Category = category;
            EventName = eventName;
            Label = label;
        }

        public string Category { get; private set; }
        public string EventName { get; private set; }
        public string Label { get; private set; }
    }
}
