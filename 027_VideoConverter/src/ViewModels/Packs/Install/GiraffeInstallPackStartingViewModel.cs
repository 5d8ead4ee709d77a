/*
 * Drives the purchase form for a single discounted pack offer. The constructor builds the shown
 * name, offer line and price text from a resource provider, a two-price provider and a currency
 * provider. It then lowers the window height to 339, after the base has set 629 by 505. The PayPal
 * and card payment overrides hand the base class its stored payments. Each payment choice, and the
 * window-load command, reports through the pack analytics sender.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Analytics;
using Common.ViewModels;
using Common.Commands;
using Common.Tools;
using GAnalytics;
using GAnalytics.Common;
using VideoConverter.Models.Analytics;
using VideoConverter.Services;

using Monetization.Payments;

namespace VideoConverter.ViewModels.Packs.Install
{
    internal class GiraffeInstallPackStartingViewModel : InstallPackStartingViewModel
    {
        private readonly IWebPayment _payPalWebPayment;
        private readonly IWebPayment _cardWebPayment;

        private readonly IPackAnalyticsSender _packAnalyticsSender;

        public GiraffeInstallPackStartingViewModel(
            IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            PackTwoPricesProvider packPricesProvider,
            IGiraffePackResourcesProvider resourceProvider,
            IWebPayment payPalWebPayment,
            IWebPayment cardWebPayment,
            IPackAnalyticsSender packAnalyticsSender,
            AnalyticsCollectorBase analyticsCollector,
            IOfferCurrencyProvider currencyProvider)
                : base(viewModelFactory, changeViewModel, analyticsCollector, 
                629, 505)
        {
            // Only the currency provider is checked here; the other dependencies are used below
            // without a check.
            if (currencyProvider == null)
            {
                throw new ArgumentNullException("currencyProvider");
            }

            _payPalWebPayment = payPalWebPayment;
            _cardWebPayment = cardWebPayment;
            
            _packAnalyticsSender = packAnalyticsSender;

            PackTitle = string.Empty;

            WindowHeight = 339;

            // Each execution sends the show-purchase-form event through the pack analytics sender.
            WindowLoadedCommand = new DelegateCommand(()=>_packAnalyticsSender.SendShowPurchaseForm());

            PackName = resourceProvider.GetResourceForGiraffePackDescription();
            // The offer resource is a format string whose first slot receives the discount from
            // the prices provider.
            PackOffer = string.Format(resourceProvider.GetResourceForGiraffePackOffer(), packPricesProvider.GetDiscount());
            // The discount price uses the invariant culture, so 9.5 always renders as "9.5" with a
            // dot. The currency sign fills the format's second slot.
            OfferText = string.Format(resourceProvider.GetResourceForGiraffePackOfferTextFormat(), packPricesProvider.GetDiscountPrice().ToString(CultureInfo.InvariantCulture), currencyProvider.GetCurrency().ToCurrencySign());
        }

        public ICommand WindowLoadedCommand { get; private set; }

        public string PackName { get; }

        public string PackOffer { get; }

        public string OfferText { get; }

        /// <summary>
        /// The PayPal hook returns the PayPal payment, and the card hook below returns the card
        /// payment.
        /// </summary>
        protected override IWebPayment GetPayPalPayment()
        {
            return _payPalWebPayment;
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            return _cardWebPayment;
        }

        protected override void SendActivateStatistics()
        {
            _packAnalyticsSender.SendPayPalChoice();
        }

        protected override void SendActivateByCardStatistics()
        {
            _packAnalyticsSender.SendCardChoice();
        }
    }
}
