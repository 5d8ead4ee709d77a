/*
 * Starts the gold pack purchase dialog and opens its information page. Install creates a web
 * payment for the pack's button ID and the geo-IP country code. It then hands Pack.Install a
 * factory that builds the payment activation view model and the install view model factory, with
 * LearnMore as the action on failure.
 */
using System;
using Common.Services;
using Common.Tools;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using VideoConverter;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;

namespace VideoConverter.Tools
{
    public class GoldPack : Pack
    {
        /// <summary>
        /// The default price address, button ID and minimum donation of 2 dollars are protected and
        /// are reused by RemoveBrandingPack.
        /// </summary>
        protected static readonly Uri _defaultPriceUri = new Uri("http://www.packs.example/files/gold/default_goldpack_price");
        protected const string _learnMoreUrl = "http://www.packs.example/packs/gold/";
        protected const string _goldPackPayPalButton = "PAYPAL_BUTTON_ID";
        protected const int _minimalDonateInDollars = 2;

        /// <summary>
        /// MiroVia.PremiumLearnMoreUrl is preferred. The constant is used when that URL is blank.
        /// </summary>
        public static void LearnMore()
        {
            Pack.LearnMore(MiroVia.PremiumLearnMoreUrl, _learnMoreUrl);
        }

        public static void Install(Func<string, string> differentOriginEventActionStringBuilder, object owner = null)
        {
            var factory = new GoldPackWebPaymentFactory(_goldPackPayPalButton, GeoIpCountryGetter.Get2LetterCode());
            // The web payment is created once per Install call and captured by the lambda, so
            // every factory the lambda builds shares it. Price loaders, process starters and the
            // view models are created anew on each invocation.
            IWebPayment webPayment = factory.GetWebPayment();
            Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> create =
                setNextViewModel =>
                {
                    var activationViewModel = new PaymentActivationViewModelGoldPack(new PackPriceLoader(_defaultPriceUri),
                        webPayment, new DefaultProcessStarter(),
                        _minimalDonateInDollars, SalesPipelineCollectors.GetForGoldPackSalesPipeline(), differentOriginEventActionStringBuilder);
                    var installViewModelFactory = new GoldPackInstallViewModelsFactory(activationViewModel, setNextViewModel, 
                        SalesPipelineCollectors.GetForGoldPackSalesPipeline(), differentOriginEventActionStringBuilder, new DefaultProcessStarter(), PacksBansGAnalyticsCollector.Get());
                    return installViewModelFactory;
                };

            Pack.Install(LearnMore, create, owner);
        }
    }
}
