/*
 * Creates the three view models the super-sale pack UI services use: the container, the enter-key
 * form and the offer. The text providers, offer, currency provider, pack set model, culture and
 * referral flag given at construction are passed on unchanged. Each Create call returns a new
 * instance that shares these collaborators, so callers must wire events on every instance they
 * create.
 */
using System.Globalization;
using Monetization.Model.FVC;
using Monetization.Payments;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackForms;
using Monetization.ViewModels;

namespace Monetization.Services.SuperSale
{
    public class SuperSalePackViewModelsFactory: ISuperSalePackViewModelsFactory
    {
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        private readonly IPackFormsTextProvider _packFormsTextProvider;
        private readonly bool _isReferralSystemEnabled;
        private readonly IOffer _offer;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly SuperSalePacksSetModel _superSalePackSetModel;
        private readonly CultureInfo _cultureInfo;

        public SuperSalePackViewModelsFactory(IKeyValidationTextProvider keyValidationTextProvider,
            IPackFormsTextProvider packFormsTextProvider, IOffer offer, IOfferCurrencyProvider offerCurrencyProvider,
            SuperSalePacksSetModel superSalePackSetModel, CultureInfo cultureInfo, bool isReferralSystemEnabled)
        {
            _keyValidationTextProvider = keyValidationTextProvider;
            _packFormsTextProvider = packFormsTextProvider;
            _offer = offer;
            _offerCurrencyProvider = offerCurrencyProvider;
            _superSalePackSetModel = superSalePackSetModel;
            _cultureInfo = cultureInfo;
            _isReferralSystemEnabled = isReferralSystemEnabled;
        }

        public ISuperSalePackStateViewModel CreatePackContainerViewModel()
        {
            // The container receives only the pack forms text provider. Its children are assigned
            // later by the UI services.
            return new SuperSalePackStateViewModel(_packFormsTextProvider);
        }

        public IEnterKeyViewModel CreateEnterKeyViewModel()
        {
            // Passes the referral flag from construction, and the last argument is always false.
            // Each call gives a new instance with no subscriptions.
            return new EnterKeyViewModel(_keyValidationTextProvider, _isReferralSystemEnabled, false);
        }

        public ISingleOfferViewModel CreateOfferViewModel()
        {
            // Every offer view model is built from the same offer, currency provider, pack set
            // model and culture.
            return new SuperSaleOfferViewModel(_offer, _offerCurrencyProvider, _packFormsTextProvider,
                _superSalePackSetModel, _cultureInfo);
        }
    }
}
