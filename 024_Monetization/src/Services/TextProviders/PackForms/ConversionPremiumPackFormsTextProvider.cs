/*
 * Fills the shared pack form texts for the conversion premium pack. The offer description defaults
 * come unchanged from the base class.
 */
namespace Monetization.Services.TextProviders.PackForms
{
    using Monetization.Resources;

    public class ConversionPremiumPackFormsTextProvider : PackFormsTextProviderBase
    {
        public ConversionPremiumPackFormsTextProvider()
        {
            PurchaseHeader = Monetization.FVDInstallDravotoVideoDownloaderPremiumPack;
            PurchaseBodyTopText = Monetization.FVDConvertToMp3AndAvi;
            PurchaseBodyDescriptionText = Monetization.ChooseSubscriptionPlanTextFirstRow;
            PurchaseBodyAdditionalDescriptionText = Monetization.ChooseSubscriptionPlanTextSecondRow;
            PayPalButtonText = Monetization.PayPalButtonText;
            // Unlike the remove branding form, this form uses the card-specific caption for the
            // card button.
            PayWithCardButtonText = Monetization.PayWithCardButtonText;
            ExtraFeaturesTitle = Monetization.FVDPremiumPackSuperFeaturesTitleShort;
        }
    }
}
