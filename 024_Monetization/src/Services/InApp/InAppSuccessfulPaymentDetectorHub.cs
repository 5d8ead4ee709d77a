/*
 * Combines several successful-payment detectors behind one interface. Each page load and in-app
 * load is passed to every detector in list order. Any detector's event is re-raised as the hub's
 * own, and the hub reports a payment as detected when at least one detector does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Monetization.Services.InApp
{
    public class InAppSuccessfulPaymentDetectorHub : IInAppSuccessfulPaymentDetector
    {
        private readonly List<IInAppSuccessfulPaymentDetector> _detectors;

        public InAppSuccessfulPaymentDetectorHub(List<IInAppSuccessfulPaymentDetector> detectors)
        {
            _detectors = detectors;

            // Subscriptions are made once here, so only detectors in the list at construction have
            // their events forwarded.
            foreach (var detector in _detectors)
            {
                detector.SuccessfulPaymentDetectedEvent += () => SuccessfulPaymentDetectedEvent?.Invoke();
            }
        }

        /// <summary>
        /// An empty list yields false.
        /// </summary>
        public bool SuccessfulPaymentDetected => _detectors.Any(d => d.SuccessfulPaymentDetected);

        /// <summary>
        /// With two detectors that both match one page, the hub's event is raised twice.
        /// </summary>
        public void HandleLinkLoaded(Uri loadedPageUri)
        {
            foreach (var detector in _detectors)
            {
                detector.HandleLinkLoaded(loadedPageUri);
            }
        }

        public void HandleInAppLoaded()
        {
            foreach (var detector in _detectors)
            {
                detector.HandleInAppLoaded();
            }
        }

        public event Action SuccessfulPaymentDetectedEvent;
    }
}
