/*
 * Opens an in-app payment window for an offer and wires it to a payment model, analytics and a
 * browser fallback. Each OpenInApp call builds a fresh InAppPaymentModel with its own 12-second
 * loading timer and the shared detectors, then builds a view model around it and navigates to it.
 * One overload builds the shopping-cart window with an offer description and the fixed "FS"
 * payment system tag. The other builds the plain window for a given two-letter payment system.
 * Both hand CloseInApp to the model as its close callback, and that callback closes whichever view
 * model was opened last.
 */
using System;
using Analytics;
using Common.Interfaces;
using Common.Services;
using Common.Tools.Web;
using Monetization.ViewModels;
using System.Timers;
using Common.Annotations;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Services.InApp;
using Monetization.Services.TextProviders.AdditionalItems;
using Monetization.Services.TextProviders.Checkout;
using Monetization.Services.TextProviders.InApp;
using Analytics.Events.FVC.SplitTests;
using Timer = System.Timers.Timer;

namespace Monetization.Services
{
    public class InAppOpener : IInAppOpener
    {
        /// <summary>
        /// The first three constructors set only some of these fields and leave the rest null. The
        /// shopping-cart OpenInApp calls both the checkout and the additional-item factories, so it
        /// needs the nine-argument constructor.
        /// </summary>
        private readonly INavigator _navigator;
        private readonly IThreadDispatcher _dispatcher;
        private readonly IUrlOpener _urlOpener;
        private readonly IAnalytics _analytics;
        private readonly IInAppSuccessfulPaymentDetector _successfulPaymentDetector;
        private readonly IInAppContinueInBrowserDetector _continueInBrowserDetector;
        private readonly IInAppPaymentTextProviderFactory _inAppPaymentTextProviderFactory;
        private readonly ICheckoutTextProviderFactory _checkoutTextProviderFactory;
        private readonly IAdditionalItemTextProviderFactory _additionalItemTextProviderFactory;

        /// <summary>
        /// Holds the view model most recently navigated to. CloseInApp reads it at call time, so a
        /// later OpenInApp call redirects the close callbacks of earlier models to the newer
        /// window.
        /// </summary>
        private IInAppPaymentViewModel _inAppPaymentViewModel;

        /// <summary>
        /// System.Timers.Timer.Interval is in milliseconds, so each model's loading timer gets
        /// 12000 ms, which is 12 seconds.
        /// </summary>
        private readonly double InAppLoadingTimeout = 12000;
        public InAppOpener(
            INavigator navigator,
            IThreadDispatcher dispatcher,
            IUrlOpener urlOpener,
            IAnalytics analytics,
            IInAppPaymentTextProviderFactory inAppPaymentTextProviderFactory)
        {
            _navigator = navigator;
            _dispatcher = dispatcher;
            _urlOpener = urlOpener;
            _analytics = analytics;
            _inAppPaymentTextProviderFactory = inAppPaymentTextProviderFactory;
        }

        public InAppOpener(
            INavigator navigator,
            IThreadDispatcher dispatcher,
            IUrlOpener urlOpener,
            IAnalytics analytics,
            IInAppSuccessfulPaymentDetector successfulPaymentDetector,
            IInAppContinueInBrowserDetector continueInBrowserDetector,
            IInAppPaymentTextProviderFactory inAppPaymentTextProviderFactory)
            : this(navigator, dispatcher, urlOpener, analytics, inAppPaymentTextProviderFactory)
        {
            _successfulPaymentDetector = successfulPaymentDetector;
            _continueInBrowserDetector = continueInBrowserDetector;
        }
        public InAppOpener(
            INavigator navigator,
            IThreadDispatcher dispatcher,
            IUrlOpener urlOpener,
            IAnalytics analytics,
            IInAppSuccessfulPaymentDetector successfulPaymentDetector,
            IInAppContinueInBrowserDetector continueInBrowserDetector,
            IInAppPaymentTextProviderFactory inAppPaymentTextProviderFactory,
            ICheckoutTextProviderFactory checkoutTextProviderFactory,
            IAdditionalItemTextProviderFactory additionalItemTextProviderFactory)
        : this(navigator, dispatcher, urlOpener, analytics, successfulPaymentDetector, continueInBrowserDetector,
            inAppPaymentTextProviderFactory)
        {
            _checkoutTextProviderFactory = checkoutTextProviderFactory;
            _additionalItemTextProviderFactory = additionalItemTextProviderFactory;
        }

        /// <summary>
        /// The isCompleted flag is read only once, right after NavigateTo returns. It is true only
        /// if the popup's order-completed command ran before that point.
        /// </summary>
        public void OpenInApp(string primaryPaymentLink, string standByPaymentLink, IPaymentInfo paymentInfo, out bool isCompleted)
        {
            var timerWrapper = new TimerWrapper(new Timer{Interval = InAppLoadingTimeout});

            var inAppPaymentModel = new InAppPaymentModel(
                _dispatcher,
                timerWrapper,
                _successfulPaymentDetector,
                _continueInBrowserDetector,
                _analytics,
                new DateTimeProvider(),
                primaryPaymentLink,
                paymentInfo.Offer.Pack,
                paymentInfo.Offer.Type,
                paymentInfo.Offer.Product,
                paymentInfo.PaymentSessionId,
                CloseInApp);

            // If opening the in-app window is interrupted, the checkout opens in the external
            // browser. The stand-by link is used when it is non-null, otherwise the primary link.
            // An analytics event records the switch.
            inAppPaymentModel.OpeningInAppInterrupted += (s, e) =>
            {
                _urlOpener.OpenUrl(new Uri(standByPaymentLink ?? primaryPaymentLink));
                _analytics.HandleEvent(new FvcInApp.OpenCheckoutInBrowserEvent(true, "default"));
            };

            // The product string is built from both the product and the pack, unlike the other
            // overload, which reports only the pack.
            _analytics.HandleEvent(new FvcInApp.StartLoadingEvent(
                paymentInfo.Offer.Product.ToUserBehaviorAnalyticsString(paymentInfo.Offer.Pack),
                "FS",
                paymentInfo.Offer.Type.ToUserBehaviorAnalyticsString(),
                paymentInfo.Source?.ToAnalyticsString()));

            // Uses the offer-based factory overload, so a MegaPack offer reaches its text
            // provider. Any pack the factory does not map throws NotSupportedException here,
            // before any window is built.
            var textProvider = _inAppPaymentTextProviderFactory.GetTextProvider(paymentInfo.Offer);
            var offerDescriptionViewModel =
                new ShoppingCartOfferDescriptionViewModel(
                    paymentInfo,
                    _checkoutTextProviderFactory.GetTextProvider(paymentInfo.Offer),
                    _additionalItemTextProviderFactory);
            var fastspringInAppShoppingCartViewModel = new FastspringInAppShoppingCartViewModel(
                textProvider,
                inAppPaymentModel,
                offerDescriptionViewModel,
                paymentInfo.Source?.ToAnalyticsString());
           
            // The view model is stored before navigation so that CloseInApp can find it as soon as
            // the model invokes the callback.
            _inAppPaymentViewModel = fastspringInAppShoppingCartViewModel;

            _navigator.NavigateTo(_inAppPaymentViewModel);
            isCompleted = fastspringInAppShoppingCartViewModel.FastspringOrderCompleted;
        }

        public void OpenInApp(string primaryPaymentLink, IPaymentInfo paymentInfo, string paymentSystemTwoLetters)
        {
            var timerWrapper = new TimerWrapper(new Timer { Interval = InAppLoadingTimeout });

            var inAppPaymentModel = new InAppPaymentModel(
                _dispatcher,
                timerWrapper,
                _successfulPaymentDetector,
                _continueInBrowserDetector,
                _analytics,
                new DateTimeProvider(),
                primaryPaymentLink,
                paymentInfo.Offer.Pack,
                paymentInfo.Offer.Type,
                paymentInfo.Offer.Product,
                paymentInfo.PaymentSessionId,
                CloseInApp);

            // Here the browser fallback always uses the primary link and sends no analytics event.
            inAppPaymentModel.OpeningInAppInterrupted += (s, e) =>
            {
                _urlOpener.OpenUrl(new Uri(primaryPaymentLink));
            };

            _analytics.HandleEvent(new FvcInApp.StartLoadingEvent(
                paymentInfo.Offer.Pack.ToAnalyticsString(),
                paymentSystemTwoLetters,
                paymentInfo.Offer.Type.ToUserBehaviorAnalyticsString(),
                paymentInfo.Source?.ToAnalyticsString()));

            var textProvider = _inAppPaymentTextProviderFactory.GetTextProvider(paymentInfo.Offer.Pack);
            _inAppPaymentViewModel = new InAppPaymentViewModel(textProvider, inAppPaymentModel, paymentSystemTwoLetters, paymentInfo.Source?.ToAnalyticsString());

            _navigator.NavigateTo(_inAppPaymentViewModel);
        }

        /// <summary>
        /// Callback passed to every InAppPaymentModel. The null check covers a call made before any
        /// view model has been stored.
        /// </summary>
        private void CloseInApp()
        {
            if (_inAppPaymentViewModel != null)
            {
                _navigator.CloseByInstance(_inAppPaymentViewModel);
            }
        }
    }
}
