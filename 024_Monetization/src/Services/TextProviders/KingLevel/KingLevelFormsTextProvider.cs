/*
 * Supplies the texts of the king level purchase form: a purchase header, a pack header, a
 * three-part subheader, four feature lines and two payment button captions.
 */
using System.Collections.Generic;

namespace Monetization.Services.TextProviders.KingLevel
{
    using Monetization.Resources;

    public class KingLevelFormsTextProvider : IKingLevelFormTextProvider
    {
        /// <summary>
        /// Every value is read from resources once, under the UI culture of the constructing
        /// thread. None changes afterwards, except through the mutable feature list.
        /// </summary>
        public KingLevelFormsTextProvider()
        {
            PurchaseHeader = Monetization.FVDInstallDravotoVideoDownloaderPremiumPack;
            KingPackHeader = Monetization.KingPackHeader;
            KingPackSubheaderPart1 = Monetization.FvdKingPackSubheaderPart1;
            KingPackSubheaderPart2 = Monetization.FvdKingPackSubheaderPart2;
            KingPackSubheaderPart3 = Monetization.FvdKingPackSubheaderPart3;
            KingPackFeatures = new List<string>()
            {
                Monetization.FvdKingPackFeature1,
                Monetization.FvdKingPackFeature2,
                Monetization.FvdKingPackFeature3,
                Monetization.FvdKingPackFeature4
            };
            PayPalButtonText = Monetization.PayPalButtonText;
            // The card button uses the generic buy caption rather than a card-specific one.
            PayWithCardButtonText = Monetization.BuyButtonText;
        }

        public string PurchaseHeader { get; }
        public string KingPackHeader { get; }
        public string KingPackSubheaderPart1 { get; }
        public string KingPackSubheaderPart2 { get; }
        public string KingPackSubheaderPart3 { get; }
        public List<string> KingPackFeatures { get; }
        public string PayPalButtonText { get; }
        public string PayWithCardButtonText { get; }
    }
}
