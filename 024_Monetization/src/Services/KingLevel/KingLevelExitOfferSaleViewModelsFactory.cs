/*
 * Implements the same exit-offer factory contract as ExitOfferViewModelsFactory, but takes an
 * IKingLevelFormTextProvider and builds the offer page as a KingLevelOfferViewModel. The container
 * header, enter-key page and waiting-key page are built the same way. Each call returns a new
 * instance.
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
    public class KingLevelExitOfferSaleViewModelsFactory : IExitOfferSaleViewModelsFactory
    {
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        private readonly IKingLevelFormTextProvider _packFormsTextProvider;
        private readonly IEnumerable<IOffer> _offers;
        private readonly bool _isReferralSystemEnabled;

        public KingLevelExitOfferSaleViewModelsFactory(
            [NotNull] IKeyValidationTextProvider keyValidationTextProvider,
            [NotNull] IKingLevelFormTextProvider packFormsTextProvider,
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
            // PurchaseHeader is read when the container is created, not when it is shown.
            return new ExitOfferStateViewModel(_packFormsTextProvider.PurchaseHeader);
        }

        public IEnterKeyViewModel CreateEnterKeyViewModel()
        {
            return new EnterKeyViewModel(_keyValidationTextProvider, _isReferralSystemEnabled);
        }

        public ISingleOfferViewModel CreateOfferViewModel()
        {
            // Uses only the first offer and throws InvalidOperationException on an empty sequence;
            // whether ExitOfferSaleUiService then attaches its close-button handler depends on
            // this type being an ExitOfferViewModel.
            return new KingLevelOfferViewModel(_offers.First(), _packFormsTextProvider);
        }

        public IWaitingKeyViewModel CreateWaitingKeyViewModel()
        {
            return new WaitingKeyViewModel(new WaitingKeyTextProvider());
        }
    }
}
