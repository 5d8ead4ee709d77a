/*
 * Tracks one in-app payment window from opening to its end and reports each outcome to analytics.
 * StartOpeningInApp starts a loading timer and records the open time. If the timer fires first,
 * InterruptOpeningInApp runs with reason "Timeout": it stops the timer, raises
 * OpeningInAppInterrupted and dispatches the close action. InterruptOpeningInApp, InAppClosed and
 * CloseInApp each check and set the shared _finalized flag under a lock, so only the first of them
 * does its work. LoadCompleted stops the timer, reports load success with the elapsed time and
 * sets _loaded, which InAppClosed later reports.
 */
using System;
using System.Timers;
using Analytics;
using Analytics.Events.FVC;
using static Analytics.Events.FVC.SplitTests.FvcInApp;
using Common.Interfaces;
using Common.Services;
using Monetization.Payments;
using Monetization.Services;
using Monetization.Services.InApp;

namespace Monetization.Model
{
    public class InAppPaymentModel
    {
        /// <summary>
        /// Static, so every InAppPaymentModel instance serializes its finalize check on this one
        /// object.
        /// </summary>
        private static readonly object _lock = new object();

        private readonly IThreadDispatcher _applicationDispatcher;
        /// <summary>
        /// When its Elapsed fires, the handler added in StartOpeningInApp turns it into a Timeout
        /// interruption.
        /// </summary>
        private readonly ITimerWrapper _predeterminedLoadingTimer;

        private readonly IInAppSuccessfulPaymentDetector _successfulPaymentDetector;
        private readonly IInAppContinueInBrowserDetector _continueInBrowserDetector;
        private readonly IAnalytics _analytics;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly PackType _packType;
        private readonly OfferType _offerType;
        private readonly Products _product;
        private readonly Guid _paymentInfoPaymentSessionId;
        private readonly Action _closeInApp;
        private DateTime _inAppOpenTimestamp;
        /// <summary>
        /// Set once by whichever of InterruptOpeningInApp, InAppClosed or CloseInApp runs first;
        /// nothing in this class clears it.
        /// </summary>
        private bool _finalized;
        /// <summary>
        /// Becomes true only at the end of LoadCompleted; InAppClosed sends its negation as the
        /// first CloseEvent argument.
        /// </summary>
        private bool _loaded;
        private string _paymentSystemTwoLetters;
        private string _purchaseFormSource;

        public event EventHandler OpeningInAppInterrupted;

        public string TargetLink { get; set; }

        public InAppPaymentModel(IThreadDispatcher applicationDispatcher,
            ITimerWrapper predeterminedLoadingTimer,
            IInAppSuccessfulPaymentDetector successfulPaymentDetector,
            IInAppContinueInBrowserDetector continueInBrowserDetector,
            IAnalytics analytics,
            IDateTimeProvider dateTimeProvider,
            string link,
            PackType packType,
            OfferType offerType,
            Products product,
            Guid paymentInfoPaymentSessionId,
            Action closeInApp)
        {
            _applicationDispatcher = applicationDispatcher;
            _predeterminedLoadingTimer = predeterminedLoadingTimer;

            _successfulPaymentDetector = successfulPaymentDetector;
            _continueInBrowserDetector = continueInBrowserDetector;

            _analytics = analytics;
            _dateTimeProvider = dateTimeProvider;
            _packType = packType;
            _offerType = offerType;
            _product = product;
            _paymentInfoPaymentSessionId = paymentInfoPaymentSessionId;
            _closeInApp = closeInApp;

            TargetLink = link;
        }

        /// <summary>
        /// Must run before the other methods: it stores the payment system and form source that
        /// InAppClosed reports, and it sets the timestamp that all loading times are measured from.
        /// </summary>
        public void StartOpeningInApp(string paymentSystemTwoLetters, string purchaseFormSource)
        {
            _paymentSystemTwoLetters = paymentSystemTwoLetters;
            _purchaseFormSource = purchaseFormSource;

            _loaded = false;
            // When the timer fires, the handler reads the current _paymentSystemTwoLetters field
            // but uses the purchaseFormSource captured from this call.
            _predeterminedLoadingTimer.Elapsed += (s, e) =>
                InterruptOpeningInApp("Timeout", _paymentSystemTwoLetters, purchaseFormSource);

            _predeterminedLoadingTimer.Start();

            _inAppOpenTimestamp = _dateTimeProvider.Now;
        }

        /// <summary>
        /// The test-and-set under the lock lets only the first finalizing call proceed; the rest of
        /// the work runs outside the lock.
        /// </summary>
        public void InterruptOpeningInApp(string interruptReason, string paymentSystemTwoLetters, string purchaseFormSource)
        {
            lock (_lock)
            {
                if (_finalized) return;
                _finalized = true;
            }

            // Measured before the timer is stopped. For example, an interruption 5.25 s after
            // opening gives 5250 in the failure event.
            var loadingTime = _dateTimeProvider.Now.Subtract(_inAppOpenTimestamp);
            _predeterminedLoadingTimer.Stop();

            OpeningInAppInterrupted?.Invoke(this, EventArgs.Empty);
            // Runs the caller's close action through the dispatcher at Background priority, after
            // the OpeningInAppInterrupted subscribers.
            _applicationDispatcher.Invoke(ThreadDispatcherPriority.Background, _closeInApp);

            _analytics.HandleEvent(
                new FailureLoadingEvent(_packType.ToAnalyticsString()));
            _analytics.HandleEvent(new FailureInAppLoadingEvent(_product.ToUserBehaviorAnalyticsString(_packType),
                   _offerType.ToUserBehaviorAnalyticsString(), purchaseFormSource,
                   _paymentInfoPaymentSessionId, paymentSystemTwoLetters,
                   (long) loadingTime.TotalMilliseconds, interruptReason));
        }

        /// <summary>
        /// Finalizes and sends CloseEvent. Unlike CloseInApp, it does not dispatch the close
        /// action.
        /// </summary>
        public void InAppClosed()
        {
            lock (_lock)
            {
                if (_finalized) return;
                _finalized = true;
            }

            _predeterminedLoadingTimer.Stop();

            _analytics.HandleEvent(new CloseEvent(!_loaded, (long)GetLoadingTime().TotalMilliseconds,
                _product.ToUserBehaviorAnalyticsString(_packType),
                _offerType.ToUserBehaviorAnalyticsString(), _paymentSystemTwoLetters,
                _paymentInfoPaymentSessionId.ToString(), _purchaseFormSource));
        }

        /// <summary>
        /// Finalizes and closes through the dispatcher without sending any analytics event.
        /// </summary>
        public void CloseInApp()
        {
            lock (_lock)
            {
                if (_finalized) return;
                _finalized = true;
            }

            _predeterminedLoadingTimer.Stop();
            _applicationDispatcher.Invoke(ThreadDispatcherPriority.Background, _closeInApp);
        }

        private TimeSpan GetLoadingTime()
        {
            return _dateTimeProvider.Now.Subtract(_inAppOpenTimestamp);
        }

        /// <summary>
        /// Only checks _finalized and never sets it, so a later close or interrupt still reports.
        /// After any finalizing call it returns early.
        /// </summary>
        public void LoadCompleted(string paymentSystemTwoLetters, string purchaseFormSource)
        {
            lock (_lock)
            {
                if (_finalized) return;
            }

            _successfulPaymentDetector?.HandleInAppLoaded();

            _predeterminedLoadingTimer.Stop();
            // One measurement feeds both events. For example, 2.7 s becomes 2 in
            // SuccessLoadingEvent (int cast truncates the seconds) and 2700 in
            // SuccessInAppLoadingEvent.
            TimeSpan loadingTime = GetLoadingTime();

            _analytics.HandleEvent(new SuccessLoadingEvent(_packType.ToAnalyticsString(), (int)loadingTime.TotalSeconds));
            _analytics.HandleEvent(new SuccessInAppLoadingEvent(_product.ToUserBehaviorAnalyticsString(_packType),
                   _offerType.ToUserBehaviorAnalyticsString(), purchaseFormSource,
                   _paymentInfoPaymentSessionId, paymentSystemTwoLetters,
                   (long)loadingTime.TotalMilliseconds));

            _loaded = true;
        }

        public void SelectPaymentSystem(string paymentSystem)
        {
        }

        public void PaymentSystemChoose(string paymentSystem)
        {
        }

        /// <summary>
        /// Forwards each loaded page address to the payment detector; the null-conditional call
        /// skips this when no detector was supplied.
        /// </summary>
        public void DocumentLoaded(Uri uri)
        {
            _successfulPaymentDetector?.HandleLinkLoaded(uri);
        }

        /// <summary>
        /// Reports the error without touching _finalized or the timer.
        /// </summary>
        public void HandleError(string errorMessage)
        {
            _analytics.HandleEvent(new CatchErrorEvent(_packType.ToAnalyticsString(), errorMessage));
        }
    }
}
