using System;

namespace Common.Models
{
    /// <summary>
    /// A part of a video, from Start for the length End.
    /// </summary>
    public class TimeRange
    {
        public TimeRange(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        public TimeSpan Start { get; }

        public TimeSpan End { get; }
    }
}
