using SplitTesting;

namespace Analytics.Events.FVC.SplitTests.HideScrollBarOnFirstLaunch
{
    public class FirstStartEvent : IEvent
    {
        public FirstStartEvent(SplitTestGroup group)
        {
            Group = group;
        }

        public SplitTestGroup Group { get; }
    }
}
