/*
 * Declares the view model contract for a screen that offers several purchase options. It extends
 * the shared payment contract with the list of offers, a settable selected offer type, pack
 * feature data and a sale image path.
 */
using System.Collections.Generic;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Services.TextProviders.PackFeatures;


namespace Monetization.ViewModels
{
    public enum OfferPricesViewType
    {
        TwoPrices,
        ThreePrices,
        FourPrices,
    }


    public interface IOfferViewModel : IOfferViewModelBase
    {
        IEnumerable<IOffer> Offers { get; }
        OfferType SelectedOfferType { get; set; }
        bool IsPackFeaturesVisible { get; }
        List<PackFeature> PackFeatures { get; }
        string MegaSaleImagePath { get; }
    }
}
