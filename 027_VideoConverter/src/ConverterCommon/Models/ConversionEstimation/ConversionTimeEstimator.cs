using System;

namespace ConverterCommon.Models.ConversionEstimation
{
    /// <summary>
    /// Estimates the time a conversion still needs from the time it has run (pauses left out) and
    /// its progress in percent.
    /// </summary>
    public class ConversionTimeEstimator : IConversionTimeEstimator
    {
        private TimeSpan _pausedTime;
        private DateTime? _pausedAt;

        public void StartEstimation()
        {
            _pausedTime = TimeSpan.Zero;
            _pausedAt = null;
        }

        public void PauseEstimation()
        {
            if (_pausedAt == null)
                _pausedAt = DateTime.Now;
        }

        public void ResumeEstimation()
        {
            if (_pausedAt == null)
                return;
            _pausedTime += DateTime.Now - _pausedAt.Value;
            _pausedAt = null;
        }

        /// <summary>
        /// Zero until there is progress: 25 % done after 1 minute of work leaves 3 minutes; at most what a TimeSpan holds.
        /// </summary>
        public TimeSpan GetEstimation(DateTime startTime, double progress)
        {
            if (progress <= 0)
                return TimeSpan.Zero;
            DateTime now = _pausedAt ?? DateTime.Now;
            TimeSpan worked = now - startTime - _pausedTime;
            if (worked <= TimeSpan.Zero)
                return TimeSpan.Zero;
            double remaining = worked.TotalSeconds * (100 - Math.Min(progress, 100)) / progress;
            return remaining < TimeSpan.MaxValue.TotalSeconds - 1 ? TimeSpan.FromSeconds(remaining) : TimeSpan.MaxValue;
        }
    }
}
