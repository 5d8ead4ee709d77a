/*
 * Installs the Animal Pack purchase flow, gated by GoldPackFromFoxFeature resolved from the
 * service container. When the feature applies, it sends a sales-pipeline event that the purchase
 * form is shown. It then builds a PayPal and a card payment and hands Pack.Install a lambda that
 * assembles AnimalPackViewModelsFactory around a gold-pack payment-activation view model.
 * AnimalPackPriceLoader, also here, reports its fixed price through the events it inherits.
 */
using System;

using Common;
using Common.Features;
using Common.Statistics;
using Common.Tools;

using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;

using GAnalytics;

using VideoConverter.Features;
using VideoConverter.Tools;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views;

namespace VideoConverter.Tools
{
    public class AnimalPack : GoldPack
    {
        private const string FoxGoldPackName = "goldpacksale85";
        private const string PayPalButtonFoxGoldPack = "<PAYPAL_BUTTON_ID_FOX_GOLD_PACK>";

        /// <summary>
        /// Static and hidden with new, so the call site's named type picks AnimalPack.Install or
        /// GoldPack.Install.
        /// </summary>
        public new static void Install(Func<string, string> differentOriginEventActionStringBuilder, object owner = null)
        {
            var foxGoldPackFeature = ServiceContainer.Resolve<GoldPackFromFoxFeature>();

            // When the feature is off, nothing is sent or shown, and the method returns silently.
            if (!foxGoldPackFeature.IsApplicable())
                return;

            var analyticsCollector = SalesPipelineCollectors.GetForGoldPackSalesPipeline();

            analyticsCollector.Send(
                new GoldPackSalesPipelineEventHit("sale_gold", "show_gold_purchase_form_85%"));

            var goldpack2PackPayPal = new PayPalPayment(PayPalButtonFoxGoldPack, ApplicationSettings.Instance.Culture);
            var goldpack2PackFastSpring = new FastSpringPayment(FoxGoldPackName, ApplicationSettings.Instance.Culture);

            // Nothing inside is built until the Func is called with a setNextViewModel action. The
            // literal 2 sits in the minimal-donation position, the same figure
            // AnimalPackPriceLoader reports as the price.
            Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> factory = (setNextViewModel) =>
                new AnimalPackViewModelsFactory(
                    new PaymentActivationViewModelGoldPack(
                        new AnimalPackPriceLoader(),
                        new DefaultProcessStarter(),
                        2,
                        SalesPipelineCollectors.GetForGoldPackSalesPipeline(),
                        new NotifyGoldPackDialogShower(),
                        new PackPaymentChecker(
                            Options.Instance.GoldPackLicenseChecker,
                            new MailCheker(new BlackListEmailChecker(), FoxGoldPackName))),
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

    /// <summary>
    /// Changes only the price; raising the events is inherited from GoldPackOnExitPriceLoader.
    /// </summary>
    class AnimalPackPriceLoader : GoldPackOnExitPriceLoader
    {
        public override void LoadPriceAsync()
        {
            try
            {
                // The price is fixed at 2, and PriceLoaded is raised synchronously before
                // LoadPriceAsync returns.
                OnPriceLoaded(2);
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }
    }
}
