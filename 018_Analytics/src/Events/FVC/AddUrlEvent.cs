using Analytics.Common;

namespace Analytics.Events.FVC
{
    public class AddUrlEvent : IEvent
    {
        public AddUrlEvent(Way way)
        {
            Way = way;
        }

        public Way Way { get; }
    }
}
