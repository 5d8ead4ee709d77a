/*
 * Builds and starts the exit-time install flow for the pack. Install creates a PayPal payment and
 * a FastSpring payment for the current culture. It wraps the construction of the on-exit
 * view-model factory in a delegate, then passes that delegate, LearnMore and owner to the
 * inherited Install overload.
 */
using System;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.Packs.Install;
using Common;
using Common.Tools;

namespace VideoConverter.Tools
{
    public class ExtraPack : GoldPack
    {
        /// <summary>
        /// Identifier given to the PayPalPayment created in Install.
        /// </summary>
        private const string PayPal = "PAYPAL_BUTTON_ID";
        /// <summary>
        /// Used twice: as the FastSpringPayment identifier and as the value passed to MailCheker
        /// inside the payment checker.
        /// </summary>
        private const string FastSpring = "goldpack3";

        public static void Install(Func<string, string> differentOriginEventActionStringBuilder, object owner = null)
        {
            var goldpack3PackPayPal = new PayPalPayment(PayPal, ApplicationSettings.Instance.Culture);
            var goldpack3PackFastSpring = new FastSpringPayment(FastSpring, ApplicationSettings.Instance.Culture);

            // Nothing is built until the delegate is invoked with setNextViewModel. Each call
            // creates a new activation view model, and so sends another show event, plus a new
            // factory with its own DefaultProcessStarter and sales-pipeline collector.
            Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> factory = setNextViewModel =>
                new GoldPackInstallOnExitViewModelsFactory(
                    new ViewModels.GoldPackActivationViewModels.PaymentActivationViewModelOnExitFeatures(
                        new GoldPackOnExitPriceLoader(), 
                        new DefaultProcessStarter(), 2, 
                        SalesPipelineCollectors.GetForGoldPackSalesPipeline(),
                        new NotifyGoldPackDialogShower(), 
                        new PackPaymentChecker(Options.Instance.GoldPackLicenseChecker, new MailCheker(new BlackListEmailChecker(), FastSpring)))
                    , setNextViewModel, SalesPipelineCollectors.GetForGoldPackSalesPipeline(), differentOriginEventActionStringBuilder, 
                    new DefaultProcessStarter(), PacksBansGAnalyticsCollector.Get(), goldpack3PackPayPal, goldpack3PackFastSpring);

            Install(LearnMore, factory, owner);
        }
    }
}
