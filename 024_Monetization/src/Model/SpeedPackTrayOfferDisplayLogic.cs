/*
 * Decides when a tray offer should be shown or hidden, from whether the application is active, a
 * conversion progress between 0 and 1, and checkpoints measured since the user last closed the
 * offer. Every public call and every scheduled tick take the same lock and run one state
 * evaluation, which raises ShouldShow or ShouldHide while that lock is held. The offer is shown
 * only while the application is inactive, hidden when it becomes active, and hidden for good once
 * progress reaches 1. Closing with the cross records a checkpoint and starts a three-second
 * periodic re-evaluation, which stops as soon as the offer is shown.
 */
using System;
using Common.Interfaces;

namespace Monetization.Model
{
    public interface ISpeedPackTrayOfferDisplayLogic
    {
        void ApplicationActivated();

        void ApplicationDeactivated();

        void UserClickedCross();

        void SetConversionProgress(double? value);

        event Action ShouldShow;

        event Action ShouldHide;
    }

    public class SpeedPackTrayOfferDisplayLogic : ISpeedPackTrayOfferDisplayLogic
    {
        private readonly TimeSpan _checkpointTimeInterval;
        private readonly double _checkpointProgressIncrement;
        private readonly IPeriodicScheduler _periodicScheduler;
        private readonly ICurrentTimeProvider _currentTimeProvider;

        private bool _applicationActive;
        private double _lastCloseConversionProgress;
        private bool _popupDisplayed;
        /// <summary>
        /// MinValue makes the time checkpoint count as reached before the first close, because the
        /// elapsed span is then very large, so the first deactivation can show the offer at once.
        /// </summary>
        private DateTime _lastCloseTime = DateTime.MinValue;

        private readonly TimeSpan _stateUpdateInterval = TimeSpan.FromSeconds(3);

        private double? _conversionProgress;
        /// <summary>
        /// Set once progress reaches 1 and never cleared, so every later Show returns without
        /// showing.
        /// </summary>
        private bool _conversionCompleted;
        private readonly object _locker = new object();
        public event Action ShouldShow;
        public event Action ShouldHide;

        public SpeedPackTrayOfferDisplayLogic(TimeSpan checkpointTimeInterval, double checkpointProgressIncrement,
            ICurrentTimeProvider currentTimeProvider, IPeriodicScheduler periodicScheduler)
        {
            if(checkpointProgressIncrement <= 0 || checkpointProgressIncrement >= 1) throw new ArgumentOutOfRangeException(nameof(checkpointProgressIncrement));
            _currentTimeProvider = currentTimeProvider ?? throw new ArgumentNullException(nameof(currentTimeProvider));
            _periodicScheduler = periodicScheduler ?? throw new ArgumentNullException(nameof(periodicScheduler));
            // Starting as active means nothing is shown until ApplicationDeactivated is called.
            _applicationActive = true;

            _checkpointTimeInterval = checkpointTimeInterval;
            _checkpointProgressIncrement = checkpointProgressIncrement;
        }

        public void ApplicationActivated()
        {
            lock (_locker)
            {
                _applicationActive = true;
                StateUpdated();
            }
        }

        public void ApplicationDeactivated()
        {
            lock (_locker)
            {
                _applicationActive = false;
                StateUpdated();
            }
        }

        public void UserClickedCross()
        {
            lock (_locker)
            {
                // Hide throws InvalidOperationException when the popup is not displayed, so this
                // must only follow a show; the checkpoint is recorded only after a successful
                // hide.
                Hide();
                NewCheckpoint();
            }
        }

        public void SetConversionProgress(double? value)
        {
            lock (_locker)
            {
                // Null is allowed and means no known progress: it never counts as completed and
                // makes the progress checkpoint false.
                if (value.HasValue && (value < 0 || value > 1)) throw new ArgumentOutOfRangeException(nameof(value));
                _conversionProgress = value;
                StateUpdated();
            }
        }

        /// <summary>
        /// Also runs from the scheduler's timer thread, which takes _locker first, so it cannot
        /// overlap a locked call.
        /// </summary>
        private void StateUpdated()
        {
            // Completion comes first, then hiding on activation, then showing on deactivation;
            // when inactive with the popup shown, or active with it hidden, nothing changes.
            if (_conversionProgress >= 1)
            {
                HideForever();
            }
            else if (_applicationActive && _popupDisplayed)
            {
                Hide();
            }
            else if (!_applicationActive && !_popupDisplayed && CheckpointAchieved())
            {
                Show();
            }
        }

        private void NewCheckpoint()
        {
            // A null progress is stored as 0, so later progress is measured from zero.
            _lastCloseConversionProgress = _conversionProgress ?? 0;
            _lastCloseTime = _currentTimeProvider.GetCurrentDateTime();
            // With PeriodicScheduler, a Start while its timer is running is ignored, so repeated
            // closes keep a single three-second tick.
            StartPreiodicalChecks();
        }

        private void StopPreiodicalChecks()
        {
            _periodicScheduler.Stop();
        }

        private void StartPreiodicalChecks()
        {
            _periodicScheduler.Start(_stateUpdateInterval, () =>
            {
                lock (_locker)
                {
                    StateUpdated();
                }
            });
        }

        private bool CheckpointAchieved()
        {
            return CheckpointByTime() || CheckpointByProgress();
        }

        private bool CheckpointByProgress()
        {
            // Lifted arithmetic: null progress gives null, and null compared with the increment is
            // false. Example: closed at 0.2 with increment 0.25; progress 0.5 gives 0.3, a
            // checkpoint, while 0.4 gives 0.2, which is not.
            var diffrenceBetweenLastCloseAndCurrentProgress = _conversionProgress - _lastCloseConversionProgress;

            return diffrenceBetweenLastCloseAndCurrentProgress > _checkpointProgressIncrement;
        }

        private bool CheckpointByTime()
        {
            // Example: with an interval of 30 minutes and a close at 10:00, the difference at
            // 10:31 is 31 minutes, so the checkpoint is reached.
            return _currentTimeProvider.GetCurrentDateTime() - _lastCloseTime > _checkpointTimeInterval;
        }

        private void Show()
        {
            if (_popupDisplayed)
            {
                throw new InvalidOperationException("Popup already displayed");
            }

            if (_conversionCompleted)
            {
                return;
            }

            _popupDisplayed = true;
            ShouldShow?.Invoke();
            // Checks stop once the offer is shown and restart only on the next cross click.
            StopPreiodicalChecks();
        }

        private void Hide()
        {
            if (!_popupDisplayed)
            {
                throw new InvalidOperationException("Popup already hidden");
            }
            
            _popupDisplayed = false;
            ShouldHide?.Invoke();
        }

        private void HideForever()
        {
            // Stopping first means no later tick re-evaluates, and the flag keeps Show from
            // raising ShouldShow afterwards.
            StopPreiodicalChecks();
            _conversionCompleted = true;
            if (_popupDisplayed)
            {
                Hide();
            }
        }
    }
}
