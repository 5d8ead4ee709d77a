/*
 * Texts for the king level form: purchase header, payment button labels, pack header, a three-part
 * subheader and a feature list, close in shape to IExitOfferTextProvider.
 */
using System.Collections.Generic;

namespace Monetization.Services.TextProviders.KingLevel
{
    public interface IKingLevelFormTextProvider
    {
        string PurchaseHeader { get; }

        string PayPalButtonText { get; }
        string PayWithCardButtonText { get; }

        string KingPackHeader { get; }
        string KingPackSubheaderPart1 { get; }
        string KingPackSubheaderPart2 { get; }
        string KingPackSubheaderPart3 { get; }

        List<string> KingPackFeatures { get; }
    }
}
