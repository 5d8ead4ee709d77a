/*
 * Creates the super sale container and its enter-key and single-offer pages; there is no
 * waiting-key page.
 */
using Monetization.ViewModels;

namespace Monetization.Services.SuperSale
{
    public interface ISuperSalePackViewModelsFactory
    {
        ISuperSalePackStateViewModel CreatePackContainerViewModel();

        IEnterKeyViewModel CreateEnterKeyViewModel();

        ISingleOfferViewModel CreateOfferViewModel();
    }
}
