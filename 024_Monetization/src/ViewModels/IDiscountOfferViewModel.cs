/*
 * Discount offer view model exposing the offer, its texts and a countdown time span, on top of
 * IOfferViewModelBase.
 */
using System;
using Monetization.Payments;
using Common.ViewModels;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public interface IDiscountOfferViewModel : IOfferViewModelBase
    {
        IOffer Offer { get; }

        IDiscountOfferTextProvider TextProvider { get; }

        TimeSpan CountdownTime { get; }
    }
}
