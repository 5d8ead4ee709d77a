/*
 * Installs the MP3-unblocking pack purchase flow in one of two layouts. When
 * TwoPricesForPackUnblockMP3Feature applies, it offers a one-year and a forever option, each with
 * PayPal and card payments. Otherwise it offers a single option with one PayPal and one card
 * payment. Both branches build a lambda making a view-model factory around a payment-activation
 * view model priced by UnblockMp3PackPriceLoader, and Pack.Install receives the chosen lambda.
 */
using System;

using Common;
using Common.Features;
using Common.Statistics;
using Common.Tools;

using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;

using VideoConverter.Features;
using VideoConverter.Tools;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views;

namespace VideoConverter.Tools
{
    class UnblockMP3Pack : GoldPack
    {
        /// <summary>
        /// Declared new to hide the like-named GoldPack member; only the single-option branch reads
        /// it.
        /// </summary>
        protected new const string _unblockMp3PackPayPalButton = "<PAYPAL_BUTTON_ID_UNBLOCK_MP3>";

        // minimal donate in dollars.
        protected new const int _minimalDonateInDollars = 1;

        // Pack name
        new public const string packName = "videotomp3unlimited";

        // New-user button: one year time limited pack.
        private const string PayPalNewUserUnblockMP3OneYear = "<PAYPAL_BUTTON_ID_UNBLOCK_MP3_ONE_YEAR>";
        /// <summary>
        /// Card identifier for the one-year option, paired with PayPalNewUserUnblockMP3OneYear in
        /// the two-price branch.
        /// </summary>
        private const string CardNewUserUnblockMP3OneyearId = "videotomp31year";

        // New-user button: forever pack.
        private const string PayPalNewUserUnblockMP3Unlimited = "<PAYPAL_BUTTON_ID_UNBLOCK_MP3_UNLIMITED>";
        /// <summary>
        /// Card identifier for the forever option, passed as the unlimited card payment in the
        /// two-price branch.
        /// </summary>
        private const string CardNewUserUnblockMP3Unlimited = "videotomp3forever";

        /// <summary>
        /// Static with new, so it runs only when called through this type, as
        /// UnblockMP3PackInstaller does; owner goes straight to Pack.Install.
        /// </summary>
        public new static void Install(Func<string, string> differentOriginEventActionStringBuilder, object owner = null)
        {
            // Assigned in exactly one branch below. The single-option branch takes PayPal from
            // GetDefaultWebPayment and uses this class's packName as the card identifier.
            Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> factory;
            // Resolved and checked on every call, so the layout follows the feature's state at
            // install time.
            var isApplicableTwoPricesFeature = ServiceContainer.Resolve<TwoPricesForPackUnblockMP3Feature>();
            if (isApplicableTwoPricesFeature.IsApplicable())
            {
                // Four payments, one for each option and method, all in the current application
                // culture.
                var oneYearPayPalWebPayment =
                    new PayPalPayment(
                        PayPalNewUserUnblockMP3OneYear,
                        ApplicationSettings.Instance.Culture);
                var oneYearCardWebPayment =
                    new FastSpringPayment(
                        CardNewUserUnblockMP3OneyearId,
                        ApplicationSettings.Instance.Culture);
                var unlimitedPayPalWebPayment =
                    new PayPalPayment(
                        PayPalNewUserUnblockMP3Unlimited,
                        ApplicationSettings.Instance.Culture);
                var unlimitedCardWebPayment =
                    new FastSpringPayment(
                        CardNewUserUnblockMP3Unlimited,
                        ApplicationSettings.Instance.Culture);
                // The unlimited pair is passed before the one-year pair, each PayPal then card.
                // _minimalDonateInDollars here resolves to this class's const 1.
                factory =
                    setNextViewModel =>
                    new TwoPricesPackUnblockMP3ViewModelsFactory(
                        new PaymentActivationViewModelTwoPricesPackUnblockMP3(
                            new UnblockMp3PackPriceLoader(),
                            new DefaultProcessStarter(),
                            minimalDonateInDollars: _minimalDonateInDollars,
                            collector: SalesPipelineCollectors.GetForUnBlockMP3SalesPipeline(),
                            notifyDialogShower: new NotifyGoldPackDialogShower(),
                            packPaymentChecker: new PackPaymentChecker(
                                Options.Instance.GoldPackLicenseChecker,
                                new MailCheker(new BlackListEmailChecker(), GoldPack.packName))),
                        setNextViewModel,
                        SalesPipelineCollectors.GetForUnBlockMP3SalesPipeline(),
                        differentOriginEventActionStringBuilder,
                        new DefaultProcessStarter(),
                        PacksBansGAnalyticsCollector.Get(),
                        unlimitedPayPalWebPayment,
                        unlimitedCardWebPayment,
                        oneYearPayPalWebPayment,
                        oneYearCardWebPayment);
            }
            else
                factory =
                    setNextViewModel =>
                    new UnblockMP3ViewModelFactory(
                        new PaymentActivationViewModelUnblockMP3(
                            new UnblockMp3PackPriceLoader(),
                            new DefaultProcessStarter(),
                            minimalDonateInDollars: _minimalDonateInDollars,
                            collector: SalesPipelineCollectors.GetForUnBlockMP3SalesPipeline(),
                            notifyDialogShower: new NotifyGoldPackDialogShower(),
                            packPaymentChecker: new PackPaymentChecker(
                                Options.Instance.GoldPackLicenseChecker,
                                new MailCheker(new BlackListEmailChecker(), GoldPack.packName))),
                        setNextViewModel,
                        SalesPipelineCollectors.GetForUnBlockMP3SalesPipeline(),
                        differentOriginEventActionStringBuilder,
                        new DefaultProcessStarter(),
                        PacksBansGAnalyticsCollector.Get(),
                        payPalWebPayment: GetDefaultWebPayment(_unblockMp3PackPayPalButton),
                        cardWebPayment: new FastSpringPayment(packName));
            // Both branches end here, with the same GoldPack.LearnMore the other pack installers
            // pass.
            Pack.Install(GoldPack.LearnMore, factory, owner);
        }
    }
}
