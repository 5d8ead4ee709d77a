/*
 * Tries to receive a key for a Guid id and raises KeyReceived or KeyReceiveFailed; it can be
 * stopped at once or after a delay.
 */
using System;

namespace Monetization.Services.KeyAutoActivation
{
    public interface IAutoActivationService
    {
        bool IsRunning { get; }

        string Key { get; }
        event Action<string> KeyReceived;

        event Action KeyReceiveFailed;
        void StartTryingToReceiveKey(Guid paramId);
        void StopTryingToReceiveKey();

        void StopTryingToReceiveKeyAfter(TimeSpan time);
    }
}
