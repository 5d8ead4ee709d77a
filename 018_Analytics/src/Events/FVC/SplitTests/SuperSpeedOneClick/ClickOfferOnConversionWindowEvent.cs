using SplitTesting;

namespace Analytics.Events.FVC.SplitTests.SuperSpeedOneClick
{
    public class ClickOfferOnConversionWindowEvent : IEvent
    {
        public ClickOfferOnConversionWindowEvent(SplitTestGroup group)
        {
            Group = group;
        }

        public SplitTestGroup Group { get; }
    }
}
