/*
 * Starts the remove-branding purchase dialog by the same flow as GoldPack.Install, using the
 * remove-branding activation view model, view model factory and analytics collector.
 */
using System;
using Common.Tools;
using ConverterCommon.Tools;
using VideoConverter;
using VideoConverter.Tools;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;

namespace VideoConverter.Tools
{
    public class RemoveBrandingPack : GoldPack
    {
        /// <summary>
        /// Declared with new, so this hides GoldPack.Install rather than overriding it; which
        /// method runs depends on the class named at the call site.
        /// </summary>
        public static new void Install(Func<string, string> differentOriginEventActionStringBuilder, object owner = null)
        {
            var factory = new GoldPackWebPaymentFactory(_goldPackPayPalButton, Common.Services.GeoIpCountryGetter.Get2LetterCode());
            IWebPayment webPayment = factory.GetWebPayment();
            Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> create =
                setNextViewModel =>
                {
                    // The price is still loaded from the gold pack default address, and the button
                    // ID, minimum donation and failure action LearnMore all come from GoldPack.
                    var activationViewModel = new PaymentActivationViewModelRemoveBranding(new PackPriceLoader(_defaultPriceUri), 
                        webPayment, new DefaultProcessStarter(),
                        _minimalDonateInDollars, SalesPipelineCollectors.GetForRemoveBrandingSalesPipeline(), differentOriginEventActionStringBuilder);
                    var installViewModelFactory = new RemoveBrandingViewModelsFactory(activationViewModel, setNextViewModel, 
                        SalesPipelineCollectors.GetForRemoveBrandingSalesPipeline(), differentOriginEventActionStringBuilder, new DefaultProcessStarter(), ConverterCommon.Statistics.PacksBansGAnalyticsCollector.Get());
                    return installViewModelFactory;
                };

            Pack.Install(LearnMore, create, owner);
        }
    }
}
