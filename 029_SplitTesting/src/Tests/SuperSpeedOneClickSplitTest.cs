using System.Collections.Generic;

namespace SplitTesting.Tests
{
    public class SuperSpeedOneClickSplitTest : ISplitTest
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

        public string Identifier { get; } = "SuperSpeedOneClick";
        public string StorageKey { get; } = "superSpeedOneClick";
        public string PaymentParametersIdentifier { get; } = "SuperSpeedOneClick";

        public IEnumerable<SplitTestGroup> TestGroups { get; } = new[]
        {
            Groups.Enabled,
            Groups.Disabled
        };
    }
}
