/*
 * Fills the inherited form-text slots at construction with mega-pack strings for the new design,
 * including a formatted plan description, the generic buy label and an extra-features title.
 */
namespace Monetization.Services.TextProviders.PackForms
{
	public class MegaPackEverywhereNewDesignFormsTextProvider : PackFormsTextProviderBase
	{
		public MegaPackEverywhereNewDesignFormsTextProvider()
		{
		    PurchaseHeader = Resources.Monetization.FVCMegaPackPurchaseHeader;
		    PurchaseBodyTopText = Resources.Monetization.FVCUpgradeToKingLevel;
		    // string.Format puts 80 into placeholder {0} of the resource. If the translation has
		    // no {0}, the number does not appear, and a higher placeholder such as {1} would throw
		    // FormatException when the provider is built.
		    PurchaseBodyDescriptionText = string.Format(Resources.Monetization.FsAdvancedSubscriptionChoosePlanTextFirstRow, 80);
		    PurchaseBodyAdditionalDescriptionText = Resources.Monetization.ChooseSubscriptionPlanTextSecondRow;
		    PayPalButtonText = Resources.Monetization.PayPalButtonText;
		    PayWithCardButtonText = Resources.Monetization.BuyButtonText;
            ExtraFeaturesTitle = Resources.Monetization.FVCMegaPackNewDesignExtraFeaturesTitle;
		}
	}
}
