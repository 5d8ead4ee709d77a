/*
 * Fills the inherited form-text slots at construction with premium-pack strings: a header, top
 * text and short super-features title specific to this pack, plus the shared plan rows and button
 * labels.
 */
namespace Monetization.Services.TextProviders.PackForms
{
	public class PremiumPackFormsTextProvider : PackFormsTextProviderBase
	{
		public PremiumPackFormsTextProvider()
		{
		    PurchaseHeader = Resources.Monetization.FVDInstallDravotoVideoDownloaderPremiumPackFull;
		    PurchaseBodyTopText = Resources.Monetization.FVDUpgradeToKingLevel;
		    PurchaseBodyDescriptionText = Resources.Monetization.ChooseSubscriptionPlanTextFirstRow;
		    PurchaseBodyAdditionalDescriptionText = Resources.Monetization.ChooseSubscriptionPlanTextSecondRow;
		    PayPalButtonText = Resources.Monetization.PayPalButtonText;
		    PayWithCardButtonText = Resources.Monetization.BuyButtonText;
            // Uses the short form of the super-features title resource.
            ExtraFeaturesTitle = Resources.Monetization.FVDPremiumPackSuperFeaturesTitleShort;
		}
	}
}
