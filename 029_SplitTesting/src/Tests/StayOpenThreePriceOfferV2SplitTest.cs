using System.Collections.Generic;

namespace SplitTesting.Tests
{
    public class StayOpenThreePriceOfferV2SplitTest : ISplitTest
    {
        public class Groups
        {
            public static SplitTestGroup Enabled = new SplitTestGroup("Enabled");
            public static SplitTestGroup Disabled = new SplitTestGroup("Disabled");
        }

        public SplitTestGroup CurrentGroup { get; private set; }

        public void Init(SplitTestGroup currentGroup)
        {
            CurrentGroup = currentGroup;
        }

        public string Identifier { get; } = "StayOpenThreePriceOfferV2";
        public string StorageKey { get; } = "stayOpenThreePriceOfferV2";
        public string PaymentParametersIdentifier { get; } = "StayOpenThreePriceOfferV2";

        public IEnumerable<SplitTestGroup> TestGroups { get; } = new[]
        {
            Groups.Enabled,
            Groups.Disabled
        };
    }
}
