/*
 * Creates the exit offer container plus its enter-key, single-offer and waiting-key pages,
 * matching the page properties of IExitOfferStateViewModel.
 */
using Monetization.ViewModels;

namespace Monetization.Services.KingLevel
{
    public interface IExitOfferSaleViewModelsFactory
    {
        IExitOfferStateViewModel CreatePackContainerViewModel();

        IEnterKeyViewModel CreateEnterKeyViewModel();

        ISingleOfferViewModel CreateOfferViewModel();

        IWaitingKeyViewModel CreateWaitingKeyViewModel();
    }
}
