/*
 * Exposes the pack sale container view model as an IPackStateViewModel.
 */
using Monetization.ViewModels;

namespace Monetization.Services
{
    public interface IPackSaleUiServiceSpy
    {
        IPackStateViewModel ContainerViewModel { get; }
    }
}
