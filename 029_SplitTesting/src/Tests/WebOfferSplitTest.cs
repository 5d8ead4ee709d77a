using System.Collections.Generic;

namespace SplitTesting.Tests
{
    public class WebOfferSplitTest : ISplitTest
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

        public string Identifier { get; } = "WebOffer";
        public string StorageKey { get; } = "webOffer";
        public string PaymentParametersIdentifier { get; } = "WebOffer";

        public IEnumerable<SplitTestGroup> TestGroups { get; } = new[]
        {
            Groups.Enabled,
            Groups.Disabled
        };
    }
}
