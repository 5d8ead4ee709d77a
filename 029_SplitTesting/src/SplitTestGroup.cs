/*
 * Named split test group whose equality is reference identity, so two groups match only when they
 * are the same instance, never merely because their names match.
 */
using System.Collections.Generic;

namespace SplitTesting
{
    public sealed class SplitTestGroup
    {
        /// <summary>
        /// Builds a new instance on every access, so SplitTestGroup.None == SplitTestGroup.None is
        /// false.
        /// </summary>
        public static SplitTestGroup None => new SplitTestGroup("None");

        public SplitTestGroup(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }

        public override string ToString() => GroupName;

        public static bool operator ==(SplitTestGroup obj1, SplitTestGroup obj2)
        {
            return ReferenceEquals(obj1, obj2);
        }

        public static bool operator !=(SplitTestGroup obj1, SplitTestGroup obj2)
        {
            return !(obj1 == obj2);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            // Hashes by name while equality is by reference; equal references always share a name,
            // so the hash stays consistent with Equals.
            return -528381089 + EqualityComparer<string>.Default.GetHashCode(GroupName);
        }
    }
}
