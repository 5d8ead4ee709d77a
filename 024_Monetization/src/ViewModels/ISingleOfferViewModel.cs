/*
 * Payment view model contract for a screen that shows a single offer.
 */
using Monetization.Payments;

namespace Monetization.ViewModels
{
    public interface ISingleOfferViewModel : IOfferViewModelBase
    {
        IOffer Offer { get; }
    }
}
