/*
 * Enabled/Disabled split test matched remotely as UnlockURLonMain and saved under unlockURLonMain.
 */
using System.Collections.Generic;

namespace SplitTesting.Tests
{
    public class UnlockURLonMainSplitTest : ISplitTest
    {
        /// <summary>
        /// Registration throws if a field name differs from its group's GroupName.
        /// </summary>
        public class Groups
        {
            public static SplitTestGroup Enabled = new SplitTestGroup("Enabled");
            public static SplitTestGroup Disabled = new SplitTestGroup("Disabled");
        }

        /// <summary>
        /// Null until the service calls Init.
        /// </summary>
        public SplitTestGroup CurrentGroup { get; private set; }

        public void Init(SplitTestGroup currentGroup)
        {
            CurrentGroup = currentGroup;
        }

        public string Identifier { get; } = "UnlockURLonMain";

        public string StorageKey { get; } = "unlockURLonMain";
        public string PaymentParametersIdentifier { get; } = "UnlockURLonMain";

        /// <summary>
        /// Must hold the same Groups instances, or Initialize throws.
        /// </summary>
        public IEnumerable<SplitTestGroup> TestGroups { get; } = new[]
        {
            Groups.Enabled,
            Groups.Disabled
        };
    }
}
