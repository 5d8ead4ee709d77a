/*
 * Exposes the super sale container view model as an ISuperSalePackStateViewModel.
 */
using Monetization.ViewModels;

namespace Monetization.Services.SuperSale
{
    public interface ISuperSalePackUiServiceSpy
    {
        ISuperSalePackStateViewModel ContainerViewModel { get; }
    }
}
