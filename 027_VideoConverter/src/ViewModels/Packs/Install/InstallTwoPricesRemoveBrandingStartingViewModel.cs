/*
 * Two-price purchase form for removing branding. It relabels both options and returns one-year or
 * unlimited payments for PayPal or card, chosen by the inherited option flags. It sends show-form
 * and finish events through its own IAnalyticsCollector, not the one the base keeps. Each finish
 * event names the chosen option and carries its price.
 */
using GAnalytics;
using GAnalytics.Common;
using Common.ViewModels;
using Common.Tools;
using System;

using Monetization.Payments;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallTwoPricesRemoveBrandingStartingViewModel : InstallTwoPricesPackStartingViewModelBase, IShowPurchaseFormStatisticsSender
    {
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly IWebPayment _oneYearPayPalWebPayment;
        private readonly IWebPayment _oneYearCardWebPayment;
        /// <summary>
        /// A separate collector from the AnalyticsCollectorBase given to the base; every event in
        /// this class goes here.
        /// </summary>
        private readonly IAnalyticsCollector _analyticCollector;

        public InstallTwoPricesRemoveBrandingStartingViewModel(
            IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector,
            IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment,
            IWebPayment oneYearPayPalWebPayment,
            IWebPayment oneYearCardWebPayment,
            IAnalyticsCollector analyticCollector)
                : base(viewModelFactory, changeViewModel, analyticsCollector, packPricesProvider, offerCurrencyProvider,
                629, 505)
        {
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _oneYearPayPalWebPayment = oneYearPayPalWebPayment;
            _oneYearCardWebPayment = oneYearCardWebPayment;
            _analyticCollector = analyticCollector;

            // Starts on unlimited, which also puts the unlimited price into the activation view
            // model.
            SecondOptionChecked = true;
        }

        /// <summary>
        /// Replaces the base's gold pack labels with remove-branding labels.
        /// </summary>
        public override string OnePriceTitle
        {
            get { return MiroVia.LblRemoveBrandingOneYear; }
        }

        public override string UnlimitedPriceTitle
        {
            get { return MiroVia.LblRemoveBrandingUnlimited; }
        }

        public void SendShowPurchaseFormStatistics()
        {
            _analyticCollector.Send(ApplicationEvents.REMOVE_BRANDING_SHOW_THE_FORM);
        }

        protected override IWebPayment GetPayPalPayment()
        {
            if (SecondOptionChecked == false)
            {
                return _oneYearPayPalWebPayment;
            }
            else
            {
                return _unlimitedPayPalWebPayment;
            }
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            if (SecondOptionChecked == false)
            {
                return _oneYearCardWebPayment;
            }
            else
            {
                return _unlimitedCardWebPayment;
            }
        }

        protected override void SendActivateByCardStatistics()
        {
            // Unlimited when the second option is checked and one-year otherwise, matching the
            // payment that the card hook returns.
            var appEvent = SecondOptionChecked ?
                    ApplicationEvents.REMOVE_BRANDING_BUY_PACK_FINISH_BY_CARD_UNLIMITED :
                    ApplicationEvents.REMOVE_BRANDING_BUY_PACK_FINISH_BY_CARD_ONE_YEAR;

            _analyticCollector.Send(appEvent, GetPriceForAnalytics());
        }

        protected override void SendActivateStatistics()
        {
            var appEvent = SecondOptionChecked ?
                ApplicationEvents.REMOVE_BRANDING_BUY_PACK_FINISH_UNLIMITED :
                ApplicationEvents.REMOVE_BRANDING_BUY_PACK_FINISH_ONE_YEAR;

            // Same choice as the card hook, under the PayPal event names, with the same price
            // value.
            _analyticCollector.Send(appEvent, GetPriceForAnalytics());
        }

        /// <summary>
        /// Reads the raw double prices from the provider, not the formatted strings. For example,
        /// with one-year at 19.95 and unlimited at 39.95, a checked second option sends 39.95.
        /// </summary>
        private double GetPriceForAnalytics()
        {
            return SecondOptionChecked == false ?
                _packPricesProvider.GetOneYearPrice() :
                _packPricesProvider.GetUnlimitedPrice();
        }
    }
}
