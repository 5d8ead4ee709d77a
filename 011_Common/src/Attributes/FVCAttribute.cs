using System;

namespace Common.Attributes
{
    /// <summary>
    /// Marks a class that belongs to the video converter (FVC) only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FVCAttribute : Attribute
    {
    }
}
