/*
 * Fills the text slots inherited from PackFormsTextProviderBase with infinite-pack purchase-form
 * strings at construction, using the generic subscription-plan rows and the pay-with-card button
 * label.
 */
namespace Monetization.Services.TextProviders.PackForms
{
	public class InfinitePackFormsTextProvider : PackFormsTextProviderBase
	{
		public InfinitePackFormsTextProvider()
		{
			PurchaseHeader = Resources.Monetization.FACInfinitePackPurchaseHeader;
			PurchaseBodyTopText = Resources.Monetization.FACInfinitePackPurchaseBodyTop;
			PurchaseBodyDescriptionText = Resources.Monetization.ChooseSubscriptionPlanTextFirstRow;
			PurchaseBodyAdditionalDescriptionText = Resources.Monetization.ChooseSubscriptionPlanTextSecondRow;
			PayPalButtonText = Resources.Monetization.PayPalButtonText;
			PayWithCardButtonText = Resources.Monetization.PayWithCardButtonText;
            // This provider is the only one of the three form providers shown here that gives no
            // extra-features title resource.
            ExtraFeaturesTitle = string.Empty;
		}
	}
}
