/*
 * Builds the pages for the exit-offer flow that ExitOfferSaleUiService consumes: a container
 * titled with the text provider's PurchaseHeader, an enter-key page, an ExitOfferViewModel and a
 * waiting-key page. Each Create call returns a new instance, so the service can ask for a second
 * enter-key page later.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Monetization.Payments;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.KingLevel;
using Monetization.ViewModels;

namespace Monetization.Services.KingLevel
{
    public class ExitOfferViewModelsFactory : IExitOfferSaleViewModelsFactory
    {
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        private readonly IExitOfferTextProvider _packFormsTextProvider;
        private readonly IEnumerable<IOffer> _offers;
        private readonly bool _isReferralSystemEnabled;

        public ExitOfferViewModelsFactory(
            [NotNull] IKeyValidationTextProvider keyValidationTextProvider,
            [NotNull] IExitOfferTextProvider packFormsTextProvider,
            [NotNull] IEnumerable<IOffer> offers,
            bool isReferralSystemEnabled)
        {
            _keyValidationTextProvider = keyValidationTextProvider;
            _packFormsTextProvider = packFormsTextProvider;
            _offers = offers;
            _isReferralSystemEnabled = isReferralSystemEnabled;
        }

        public IExitOfferStateViewModel CreatePackContainerViewModel()
        {
            return new ExitOfferStateViewModel(_packFormsTextProvider.PurchaseHeader);
        }

        public IEnterKeyViewModel CreateEnterKeyViewModel()
        {
            return new EnterKeyViewModel(_keyValidationTextProvider, _isReferralSystemEnabled);
        }

        public ISingleOfferViewModel CreateOfferViewModel()
        {
            // Only the first offer is used; First() throws InvalidOperationException when the
            // sequence is empty, and a lazily built sequence is enumerated again on each call.
            return new ExitOfferViewModel(_offers.First(), _packFormsTextProvider);
        }

        public IWaitingKeyViewModel CreateWaitingKeyViewModel()
        {
            // A new WaitingKeyTextProvider is created for each page rather than injected.
            return new WaitingKeyViewModel(new WaitingKeyTextProvider());
        }
    }
}
