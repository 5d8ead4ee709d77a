using System.Collections.Generic;

namespace SplitTesting.Tests
{
    public class FVCImprovedOffersWS608SplitTest : ISplitTest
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

        public string Identifier { get; } = "FVCImprovedOffersWS608";
        public string StorageKey { get; } = "fvcImprovedOffersWS608";
        public string PaymentParametersIdentifier { get; } = "FVCImprovedOffersWS608";

        public IEnumerable<SplitTestGroup> TestGroups { get; } = new[]
        {
            Groups.Enabled,
            Groups.Disabled
        };
    }
}
