/*
 * Detects a completed checkout from loaded page addresses and raises
 * SuccessfulPaymentDetectedEvent once per in-app session. The flag latches after the first match,
 * and only HandleInAppLoaded clears it.
 */
using System;

namespace Monetization.Services.InApp
{
    public class InAppSuccessfulPaymentDetector : IInAppSuccessfulPaymentDetector
    {
        private bool _successfulPaymentDetected;

        /// <summary>
        /// This is an explicit interface implementation, so the flag can be read only through
        /// IInAppSuccessfulPaymentDetector.
        /// </summary>
        bool IInAppSuccessfulPaymentDetector.SuccessfulPaymentDetected => _successfulPaymentDetected;

        public event Action SuccessfulPaymentDetectedEvent;

        public void HandleLinkLoaded(Uri loadedPageUri)
        {
            // Both checks are case-insensitive substring matches: the host must contain
            // "fastspring" and the path "/complete". A second matching load before a reset raises
            // nothing.
            if(loadedPageUri.Host.ToLowerInvariant().Contains("fastspring") 
               && loadedPageUri.AbsolutePath.ToLowerInvariant().Contains("/complete")
               && !_successfulPaymentDetected)
            {
                OnSuccessfulPaymentDetectedEvent();
                _successfulPaymentDetected = true;
            }
        }

        public void HandleInAppLoaded()
        {
            _successfulPaymentDetected = false;
        }

        protected void OnSuccessfulPaymentDetectedEvent()
        {
            SuccessfulPaymentDetectedEvent?.Invoke();
        }
    }
}
