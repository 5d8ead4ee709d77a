/*
 * Marker attribute usable on any target; its Type argument is accepted and not stored.
 */
using System;

namespace SplitTesting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ShouldBeRenamedWithFeatureAttribute : Attribute
    {
        public ShouldBeRenamedWithFeatureAttribute(Type t)
        {
        }
    }
}
