/*
 * Installs the King Level pack purchase flow. It builds PayPal and card payments for goldpack2 and
 * passes Pack.Install a lambda that assembles KingLevelViewModelsFactory around an on-exit
 * payment-activation view model priced by GoldPackOnExitPriceLoader. Unlike AnimalPack.Install, no
 * feature check gates it.
 */
using System;

using Common;
using Common.Tools;

using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;

using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views;

namespace VideoConverter.Tools
{
    class KingLevelPack : GoldPack
    {
        /// <summary>
        /// Serves both as the card payment identifier and as the pack name handed to the mail
        /// checker.
        /// </summary>
        public const string goldPack2Name = "goldpack2";
        public const string PayPalButtonGoldPAck2 = "<PAYPAL_BUTTON_ID_GOLD_PACK_2>";
        /// <summary>
        /// Because of new, _minimalDonateInDollars inside this class means this zero, and the
        /// lambda passes it as the minimal donation.
        /// </summary>
        private static new int _minimalDonateInDollars = 0;
        private new static Uri _defaultPriceUri = null;

        /// <summary>
        /// Static and hidden with new, so KingLevelPack.Install and GoldPack.Install stay separate
        /// entry points, chosen by the type named at the call.
        /// </summary>
        public new static void Install(Func<string, string> differentOriginEventActionStringBuilder, object owner = null)
        {
            var goldpack2PackPayPal = new PayPalPayment(PayPalButtonGoldPAck2, ApplicationSettings.Instance.Culture);
            var goldpack2PackFastSpring = new FastSpringPayment(goldPack2Name, ApplicationSettings.Instance.Culture);

            // Deferred: the view models are created only when the Func is invoked with the
            // next-view-model action.
            Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> factory = (setNextViewModel) =>
                new KingLevelViewModelsFactory(
                    new PaymentActivationViewModelOnExitKingLevel(
                        new GoldPackOnExitPriceLoader(),
                        new DefaultProcessStarter(),
                        minimalDonateInDollars: _minimalDonateInDollars,
                        collector: SalesPipelineCollectors.GetForGoldPackSalesPipeline(),
                        notifyDialogShower: new NotifyGoldPackDialogShower(),
                        packPaymentChecker: new PackPaymentChecker(
                            Options.Instance.GoldPackLicenseChecker,
                            new MailCheker(new BlackListEmailChecker(), goldPack2Name))),
                    setNextViewModel,
                    SalesPipelineCollectors.GetForGoldPackSalesPipeline(),
                    differentOriginEventActionStringBuilder,
                    new DefaultProcessStarter(),
                    PacksBansGAnalyticsCollector.Get(),
                    goldpack2PackPayPal,
                    goldpack2PackFastSpring);

            Pack.Install(GoldPack.LearnMore, factory, owner);
        }
    }
}
