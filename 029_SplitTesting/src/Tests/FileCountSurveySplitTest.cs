/*
 * Enabled/Disabled split test whose remote lookup name FileCountSurveyFVCD differs from the base
 * of its storage key, fileCountSurveyFoundling.
 */
using System.Collections.Generic;

namespace SplitTesting.Tests
{
    public class FileCountSurveySplitTest : ISplitTest
    {
        /// <summary>
        /// The service reads these public static fields by reflection, so each field name must
        /// match the group's name.
        /// </summary>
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

        /// <summary>
        /// Used to find this test's entry among the remote distributions; it must pass the
        /// allowed-character check.
        /// </summary>
        public string Identifier { get; } = "FileCountSurveyFVCD";
        public string StorageKey { get; } = "fileCountSurveyFoundling";
        public string PaymentParametersIdentifier { get; } = "FileCountSurveyFVCD";

        /// <summary>
        /// Lists every declared group, as Initialize requires.
        /// </summary>
        public IEnumerable<SplitTestGroup> TestGroups { get; } = new[]
        {
            Groups.Enabled,
            Groups.Disabled
        };
    }
}
