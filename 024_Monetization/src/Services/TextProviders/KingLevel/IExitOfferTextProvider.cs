/*
 * Texts for the exit offer: purchase and offer headers, a three-part subheader, a feature list, a
 * footer header and the two payment button labels.
 */
using System.Collections.Generic;

namespace Monetization.Services.TextProviders.KingLevel
{
    public interface IExitOfferTextProvider
    {
        string PurchaseHeader { get; }
        string OfferHeader { get; }

        string OfferSubheaderPart1 { get; }
        string OfferSubheaderPart2 { get; }
        string OfferSubheaderPart3 { get; }

        List<string> OfferFeatures { get; }

        string OfferFooterHeader { get; }

        string PayPalButtonText { get; }
        string PayWithCardButtonText { get; }
    }
}
