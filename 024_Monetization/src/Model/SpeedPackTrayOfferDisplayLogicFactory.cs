/*
 * Builds tray offer display logic instances that share one time interval, progress increment and
 * time provider; each instance gets its own new PeriodicScheduler, so no two instances share a
 * timer.
 */
using System;
using Common.Interfaces;

namespace Monetization.Model
{
    public interface ISpeedPackTrayOfferDisplayLogicFactory
    {
        ISpeedPackTrayOfferDisplayLogic CreateInstance();
    }

    public class SpeedPackTrayOfferDisplayLogicFactory : ISpeedPackTrayOfferDisplayLogicFactory
    {
        private readonly TimeSpan _checkpointTimeInterval;
        private readonly double _checkpointProgressIncrement;
        private readonly ICurrentTimeProvider _currentTimeProvider;

        public ISpeedPackTrayOfferDisplayLogic CreateInstance()
        {
            return new SpeedPackTrayOfferDisplayLogic(_checkpointTimeInterval, _checkpointProgressIncrement,
                _currentTimeProvider, new PeriodicScheduler());
        }

        /// <summary>
        /// Negative intervals are rejected and zero is accepted. This check admits an increment of
        /// 1, but the display logic constructor requires it below 1, so with 1 CreateInstance
        /// throws ArgumentOutOfRangeException. A null time provider is likewise rejected only
        /// there, as ArgumentNullException.
        /// </summary>
        public SpeedPackTrayOfferDisplayLogicFactory(TimeSpan checkpointTimeInterval, double checkpointProgressIncrement, ICurrentTimeProvider currentTimeProvider)
        {
            if (checkpointTimeInterval.Ticks < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(checkpointTimeInterval));
            }

            if (checkpointProgressIncrement <= 0 || checkpointProgressIncrement > 1)
            {
                throw new ArgumentOutOfRangeException(nameof(checkpointProgressIncrement));
            }

            _checkpointTimeInterval = checkpointTimeInterval;
            _checkpointProgressIncrement = checkpointProgressIncrement;
            _currentTimeProvider = currentTimeProvider;
        }
    }
}
