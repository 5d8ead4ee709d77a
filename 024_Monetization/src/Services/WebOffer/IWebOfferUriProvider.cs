/*
 * Builds a Uri from a data string for the web offer.
 */
using System;

namespace Monetization.Services.WebOffer
{
    public interface IWebOfferUriProvider
    {
        Uri ProvideUri(string data);
    }
}
