/*
 * Defines the contract each split test class meets: three identifier strings, the set of possible
 * groups, and the group that the service assigns through Init.
 */
using System.Collections.Generic;

namespace SplitTesting
{
    public interface IDefaultDistribution
    {
        /// <summary>
        /// Per-group weights that the service uses when the remote distribution gives no usable
        /// weights.
        /// </summary>
        Dictionary<SplitTestGroup, int> DefaultDistribution { get; }
    }

    public interface ISplitTest
    {
        void Init(SplitTestGroup currentGroup);
        string Identifier { get; }
        string StorageKey { get; }
        string PaymentParametersIdentifier { get; }

        SplitTestGroup CurrentGroup { get; }
        IEnumerable<SplitTestGroup> TestGroups { get; }
    }
}
