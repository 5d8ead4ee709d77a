/*
 * Creates the container and page view models for the pack sale flow: enter key, offer, discount
 * offer, waiting key and the survey after an offer.
 */
using Monetization.ViewModels;

namespace Monetization.Services
{
    public interface IPackViewModelsFactory
    {
        IPackStateViewModel CreatePackContainerViewModel();

        IEnterKeyViewModel CreateEnterKeyViewModel();

        IOfferViewModel CreateOfferViewModel();

        IDiscountOfferViewModel CreateDiscountOfferViewModel();

        IWaitingKeyViewModel CreateWaitingKeyViewModel();

        ISurveyAfterOfferViewModel CreateSurveyAfterOfferViewModel();
    }
}
