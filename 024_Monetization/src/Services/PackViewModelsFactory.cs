/*
 * Creates each page the pack sale UI needs from the injected text, design, feature and offer
 * sources. Every call builds a fresh instance, and values such as the offerwall tunnel are read at
 * call time. The discount page is delegated to an optional sub-factory, and the referral flag,
 * false unless passed, only reaches the enter-key page.
 */
using System.Collections.Generic;
using Analytics;
using JetBrains.Annotations;
using Monetization.Payments;
using Monetization.Services.DesignProviders;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Monetization.ViewModels;

namespace Monetization.Services
{
    public class PackViewModelsFactory : IPackViewModelsFactory
    {
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        private readonly IPackFormsTextProvider _packFormsTextProvider;
        private readonly IOfferDesignProvider _offerDesignProvider;
        private readonly IDiscountOfferViewModelFactory _discountOfferViewModelFactory;
        private readonly IEnumerable<IOffer> _offers;
        private readonly IAnalytics _analytics;
        private readonly IOfferFeatureProvider _offerFeatureProvider;
        private readonly IOfferwallTunnelMap _offerwallTunnelMap;
        private readonly bool _isReferralSystemEnabled;

        public PackViewModelsFactory([NotNull]IKeyValidationTextProvider keyValidationTextProvider,
                                     [NotNull]IPackFormsTextProvider packTrialFormsTextProvider,
                                     [NotNull]IOfferDesignProvider offerDesignProvider,
                                     IDiscountOfferViewModelFactory discountOfferViewModelFactory,
                                     IEnumerable<IOffer> offers,
                                     IAnalytics analytics,
                                     [NotNull]IOfferFeatureProvider offerFeatureProvider,
                                     IOfferwallTunnelMap offerwallTunnelMap,
                                     bool isReferralSystemEnabled = false)
        {
            _keyValidationTextProvider = keyValidationTextProvider;
            _packFormsTextProvider = packTrialFormsTextProvider;
            _offerDesignProvider = offerDesignProvider;
            _discountOfferViewModelFactory = discountOfferViewModelFactory;
            _offers = offers;
            _analytics = analytics;
            _isReferralSystemEnabled = isReferralSystemEnabled;
            _offerFeatureProvider = offerFeatureProvider;
            _offerwallTunnelMap = offerwallTunnelMap;
        }

        public IPackStateViewModel CreatePackContainerViewModel()
        {
            // Only the container receives the offer design provider; the offer page shares the
            // same form text provider.
            return new PackStateViewModel(_packFormsTextProvider, _offerDesignProvider);
        }

        public IEnterKeyViewModel CreateEnterKeyViewModel()
        {
            return new EnterKeyViewModel(_keyValidationTextProvider, _isReferralSystemEnabled);
        }

        public IOfferViewModel CreateOfferViewModel()
        {
            // Unlike the exit-offer factories, the offer page gets the whole offer sequence;
            // _offerwallTunnelMap has no NotNull annotation, yet it is dereferenced here, so it
            // must be non-null when this runs.
            return new OfferViewModel(_offers, _packFormsTextProvider, _offerFeatureProvider, _offerwallTunnelMap.Tunnel);
        }

        public IDiscountOfferViewModel CreateDiscountOfferViewModel()
        {
            // Returns null when no discount factory was passed in; PackSaleUiService attaches
            // events to the result directly, so that case needs a non-null factory.
            return _discountOfferViewModelFactory?.CreateDiscountOfferViewModel();
        }

        public IWaitingKeyViewModel CreateWaitingKeyViewModel()
        {
            return new WaitingKeyViewModel(new WaitingKeyTextProvider());
        }

        public ISurveyAfterOfferViewModel CreateSurveyAfterOfferViewModel()
        {
            // The injected analytics instance is handed to each survey page together with a newly
            // created SurveyAfterOfferTextProvider.
            return new SurveyAfterOfferViewModel(_analytics, new SurveyAfterOfferTextProvider());
        }
    }
}
