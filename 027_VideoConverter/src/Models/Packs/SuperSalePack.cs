/*
 * Super sale offer that sells the set of packs described by a SuperSalePacksSetModel at the
 * default super sale price, payable by PayPal or card. Install goes through the base class's
 * function-based path. The builder returned by CreateInstallViewModelsFactory wraps one activation
 * view model, created up front, in a SuperSalePackInstallViewModelsFactory. Unlike the gold packs,
 * this class takes a ready analytics collector instead of a provider, so every factory it builds
 * shares the same collector.
 */
using System;
using System.Globalization;
using Common.Models;
using Common.Models.Packs;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.Tools.LicenseValidation;
using Common.Tools.Web;
using Common.ViewModels;
using GAnalytics;
using Monetization.Model.FVC;
using Monetization.Payments;
using Monetization.Services.ReactivateKey;
using VideoConverter.Tools;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.ViewModels.SuperSaleActivationViewModels;
using VideoConverter.Views;
using ValidatorsFactory = Common.Tools.LicenseValidation.ValidatorsFactory;

namespace VideoConverter.Models.Packs
{
    public class SuperSalePack : BasePack
    {
        private readonly SuperSalePacksSetModel _superSalePacksSetModel;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly IPaymentFactory _paymentFactory;
        private readonly IPaymentCheckerFactory _paymentCheckerFactory;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly AnalyticsCollectorBase _analyticsCollector;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;
        private readonly CultureInfo _cultureInfo;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        /// <summary>
        /// Passed to the activation view model as the donation floor in dollars; it has the same
        /// value as GoldPack's constant but is defined separately.
        /// </summary>
        private const int MinimalDonateInDollars = 2;
        private readonly IReactivateKeyService _reactivateKeyService;

        public SuperSalePack(
            SuperSalePacksSetModel superSalePacksSetModel,
            IOfferCurrencyProvider offerCurrencyProvider, 
            IPaymentFactory paymentFactory, 
            IPaymentCheckerFactory paymentCheckerFactory,
            ILicenseKeySetter licenseKeySetter,
            AnalyticsCollectorBase analyticsCollector,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            CultureInfo cultureInfo,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPackOfferViewFactory packOfferViewFactory,
        IReactivateKeyService reactivateKeyService)
            : base(packOfferViewFactory)
        {
            _superSalePacksSetModel = superSalePacksSetModel;
            _offerCurrencyProvider = offerCurrencyProvider;
            _paymentFactory = paymentFactory;
            _paymentCheckerFactory = paymentCheckerFactory;
            _licenseKeySetter = licenseKeySetter;
            _analyticsCollector = analyticsCollector;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _cultureInfo = cultureInfo;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _reactivateKeyService = reactivateKeyService;
        }

        /// <summary>
        /// Returns the same site address as the gold pack.
        /// </summary>
        public override Uri PackSiteUri
        {
            get { return new Uri(MiroVia.GoldPackSiteUrl); }
        }

        public override void Install(string eventSource, object owner = null)
        {
            var viewModelsFactoryCreator = CreateInstallViewModelsFactory(eventSource);

            InstallInternal(viewModelsFactoryCreator, owner);
        }

        protected override Func<Action<ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            // Both payment objects come from one factory and are created once per Install.
            var defaultWebPayment = _paymentFactory.GetPayPalPayment();
            var cardWebPayment = _paymentFactory.GetCardWebPayment();

            // Created outside the returned function, so repeated calls of that function wrap the
            // same view model instance, its payment checker included; it gets only the super sale
            // notify dialog shower rather than a combined one.
            var paymentActivationViewModelGoldPack = new PaymentActivationViewModelSuperSalePack(
                DefaultPackPrices.SuperSale,
                new UrlOpener(), MinimalDonateInDollars,
                null,
                new NotifySuperSalePackDialogShower(),
                _paymentCheckerFactory.CreateInstance(), _keyActivationStatisticsSender, _licenseKeySetter);

            // x is the callback that switches to the next view model, passed to the factory
            // unchanged.
            return
                x =>
                    new SuperSalePackInstallViewModelsFactory(_superSalePacksSetModel, _offerCurrencyProvider, paymentActivationViewModelGoldPack,
                        x, _analyticsCollector, new DefaultProcessStarter(), _bannedKeysAnalyticsCollector, defaultWebPayment,
                        cardWebPayment,
                        _cultureInfo, MiroVia.WndSuperSaleCaption, _reactivateKeyService);
        }
    }
}
