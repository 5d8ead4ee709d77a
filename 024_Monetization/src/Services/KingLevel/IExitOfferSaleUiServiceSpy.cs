/*
 * Exposes the exit offer container view model as an IExitOfferStateViewModel.
 */
using Monetization.ViewModels;

namespace Monetization.Services.KingLevel
{
    public interface IExitOfferSaleUiServiceSpy
    {
        IExitOfferStateViewModel ContainerViewModel { get; }
    }
}
