/*
 * Fills the shared pack form texts for the remove branding pack, using the full-length purchase
 * header and keeping the base class offer description defaults.
 */
namespace Monetization.Services.TextProviders.PackForms
{
    using Monetization.Resources;

    public class FvdRemoveBrandingPackFormsTextProvider : PackFormsTextProviderBase
    {
        public FvdRemoveBrandingPackFormsTextProvider()
        {
            PurchaseHeader = Monetization.FVDInstallDravotoVideoDownloaderPremiumPackFull;
            PurchaseBodyTopText = Monetization.FVDRemoveBranding;
            PurchaseBodyDescriptionText = Monetization.ChooseSubscriptionPlanTextFirstRow;
            PurchaseBodyAdditionalDescriptionText = Monetization.ChooseSubscriptionPlanTextSecondRow;
            PayPalButtonText = Monetization.PayPalButtonText;
            // The card button shows the generic buy caption.
            PayWithCardButtonText = Monetization.BuyButtonText;
            ExtraFeaturesTitle = Monetization.FVDPremiumPackSuperFeaturesTitleShort;
        }
    }
}
