/*
 * Fills the shared pack form texts for the mega pack trial form. The header and the top text are
 * chosen by a split-test flag that is read once per construction.
 */
using SplitTesting;

namespace Monetization.Services.TextProviders.PackForms
{
    public class MegaPackEverywhereTrialFormsTextProvider : PackFormsTextProviderBase
    {
        public MegaPackEverywhereTrialFormsTextProvider()
        {
            PurchaseHeader = SplitTesting.Tests.ImprovedOffers.IsEnabled
                ? Resources.Monetization.MegaPackBuyTitleWS608
                : Resources.Monetization.MegaPackBuyTitle;
            // PurchaseBodyAdditionalDescriptionText is not set here, so it stays null on this
            // form.
            PurchaseBodyDescriptionText = Resources.Monetization.MegaPackLifetimePurchaseHeader;
            // These three assignments replace the base class defaults, which property initializers
            // set before this constructor body ran.
            DescriptionTextForMonthSubscriptionOffer = Resources.Monetization.MegaPackOfferSubtitleSubscription;
            DescriptionTextForUnlimitedOffer = Resources.Monetization.MegaPackOfferSubtitleLifetime;
            DescriptionTextForWeekSubscriptionOffer = Resources.Monetization.MegaPackOfferSubtitleTrial;
            PayPalButtonText = Resources.Monetization.PayPalButtonText;
            PayWithCardButtonText = Resources.Monetization.BuyButtonText;
            ExtraFeaturesTitle = Resources.Monetization.FVCMegaPackExtraFeaturesTitle;
            PurchaseBodyTopText = SplitTesting.Tests.ImprovedOffers.IsEnabled
                ? Resources.Monetization.FVCChooseOptionToGetMegaPack
                : Resources.Monetization.FVCUpgradeToKingLevel;
        }
    }
}
