/*
 * Runs at most one background wait for a license key at a time and reports the outcome through
 * events. StartTryingToReceiveKey claims the running flag under a lock, then starts a task that
 * asks the license key receiver for a key tied to the given id. The task stores the reply in Key
 * and raises KeyReceived for a non-empty key, or KeyReceiveFailed for an empty key, a cancellation
 * or any other exception. StopTryingToReceiveKey clears the flag and cancels the token, and
 * StopTryingToReceiveKeyAfter does the same after a delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Monetization.Services.KeyAutoActivation
{
    public class AutoActivationService : IAutoActivationService
    {
        private readonly ILicenseKeyReceiver _licenseKeyReceiver;
        private bool _isRunning;
        private CancellationTokenSource _cancellationTokenSource;
        private Task _backgroundTask;
        /// <summary>
        /// Guards _isRunning. The IsRunning accessors take this lock again inside locked blocks,
        /// which works because C# locks are reentrant on the same thread.
        /// </summary>
        private readonly object _lock = new object();

        public AutoActivationService(ILicenseKeyReceiver licenseKeyReceiver)
        {
            _licenseKeyReceiver = licenseKeyReceiver;
        }

        public bool IsRunning
        {
            get { lock (_lock) return _isRunning; }
            private set { lock (_lock) _isRunning = value; }
        }

        public string Key { get; private set; }

        public event Action<string> KeyReceived;
        public event Action KeyReceiveFailed;

        public void StartTryingToReceiveKey(Guid paramId)
        {
            lock (_lock)
            {
                // The check and the set happen under one lock, so two concurrent calls cannot both
                // start a receive. A call made while a receive is running returns without doing
                // anything.
                if (IsRunning)
                    return;
                IsRunning = true;
            }

            // A fresh token source is made for each start, so a stop cancels only the current
            // wait.
            _cancellationTokenSource = new CancellationTokenSource();
            _backgroundTask = Task.Factory.StartNew(async () =>
            {
                try
                {
                    Key = await _licenseKeyReceiver.WaitForLicenseKeyAsync(paramId.ToString(),
                        _cancellationTokenSource.Token);
                    if (!string.IsNullOrEmpty(Key))
                        OnKeyReceived(Key);
                    else
                        OnKeyReceiveFailed();
                }
                catch (OperationCanceledException)
                {
                    OnKeyReceiveFailed();
                }
                catch (Exception)
                {
                    OnKeyReceiveFailed();
                }

                // Clears the flag after the receive ends so a later start can run again. If a stop
                // already cleared it, nothing changes.
                lock (_lock)
                    if (IsRunning)
                        IsRunning = false;
            }, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void StopTryingToReceiveKey()
        {
            lock (_lock)
            {
                // A stop when nothing is running returns at once, so a second stop does nothing.
                if (!IsRunning)
                    return;
                IsRunning = false;
            }
            bool result = false;
            try
            {
                _cancellationTokenSource.Cancel();
                var timeout = TimeSpan.FromSeconds(3.0);
                // Waits at most three seconds for the background task after cancelling.
                result = _backgroundTask.Wait(timeout);
            }
            finally
            {
            }
        }

        public void StopTryingToReceiveKeyAfter(TimeSpan time)
        {
            Task.Factory.StartNew(() =>
            {
                // Blocks a pool thread for the whole delay. For example, TimeSpan.FromSeconds(30)
                // calls StopTryingToReceiveKey thirty seconds after this call.
                Thread.Sleep(time);
                StopTryingToReceiveKey();
            });
        }

        ~AutoActivationService()
        {
            // Disposes the token source only if a start ever created one.
            _cancellationTokenSource?.Dispose();
        }

        private void OnKeyReceived(string obj)
        {
            KeyReceived?.Invoke(obj);
        }

        private void OnKeyReceiveFailed()
        {
            KeyReceiveFailed?.Invoke();
        }
    }
}
