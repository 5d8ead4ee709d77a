/*
 * Watches in-app loads, fed by InAppPaymentModel's DocumentLoaded and LoadCompleted, and reports a
 * successful payment by flag and by event.
 */
using System;

namespace Monetization.Services.InApp
{
    public interface IInAppSuccessfulPaymentDetector
    {
        bool SuccessfulPaymentDetected { get; }

        void HandleLinkLoaded(Uri loadedPageUri);
        void HandleInAppLoaded();
        event Action SuccessfulPaymentDetectedEvent;
    }
}
