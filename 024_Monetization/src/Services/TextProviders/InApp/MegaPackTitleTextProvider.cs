/*
 * Chooses the heading of the mega pack in-app purchase window. The parameterless constructor
 * always uses the general purchase heading. The offer-based constructor maps the offer's product
 * through a switch to one of five header groups: one-week trial, monthly subscription, exit offer,
 * discount and lifetime.
 */
using Monetization.Payments;

namespace Monetization.Services.TextProviders.InApp
{
	public class MegaPackTitleTextProvider : IInAppPaymentTextProvider
	{
		public string Title { get; }

		public MegaPackTitleTextProvider()
		{
			Title = Monetization.Resources.Monetization.FVCMegaPackPurchaseHeader;
		}

		/// <summary>
		/// The offer must not be null, since its Product is read at once.
		/// </summary>
		public MegaPackTitleTextProvider(IOffer offer)
		{
			Title = GetTitleByProduct(offer);
		}

		private static string GetTitleByProduct(IOffer offer)
		{
			switch (offer.Product)
			{
				// Products that share a header are stacked as fall-through cases, so moving a
				// product to another group changes only its title.
				case Products.MegaPack_Eddy_Trial:
				case Products.MegaPack_WS587_Trial:
				case Products.MegaPack_WS587_FM6_Trial:
				case Products.MegaPack_WS587_FM6_Trial_None:
				case Products.MegaPack_FM8_WS587_Trial_Discount:
				case Products.MegaPack_FM8_WS587_Trial_Discount_to_Exit:
				case Products.MegaPack_WS608_for_FM8_Unlim_Trial:
					return Monetization.Resources.Monetization.MegaPackOneweekTrialPurchaseHeader;
				case Products.MegaPack_One_Month_Subscription:
				case Products.MegaPack_WS587_FM7_Monthly:
				case Products.MegaPack_WS587_FM7_Monthly_Exit:
				case Products.MegaPack_WS587_FM8_Monthly_Subscription:
				case Products.MegaPack_WS587_FM7_Monthly_Subscription_EU_Version:
					return Monetization.Resources.Monetization.MegaPackMonthlySubscriptionPurchaseHeader;
				case Products.MegaPack_Exit:
				case Products.MegaPack_WS587_FM6_Exit_Discount:
				case Products.MegaPack_WS590_Exit:
				case Products.MegaPack_WS590_One_Year_for_exit:
					return Monetization.Resources.Monetization.MegaPackExitOfferPurchaseHeader;
				case Products.MegaPack_WS590_Discount:
				case Products.MegaPack_Discount:
				case Products.MegaPack_WS587_All_Extra_After_Discount:
				case Products.MegaPack_WS587_All_Extra_Discount:
					return Monetization.Resources.Monetization.MegaPackDiscountPurchaseHeader;
				case Products.MegaPack_Eu_VAT_Lifetime:
				case Products.MegaPack_WS587_All_Extra:
				case Products.MegaPack_WS587_All_Extra_Exit:

					return Monetization.Resources.Monetization.MegaPackLifetimePurchaseHeader;
				// Every product not listed above gets the general heading that the parameterless
				// constructor uses, so a product needs its own case to get a specific title.
				default:
					return Monetization.Resources.Monetization.FVCMegaPackPurchaseHeader;
			}
		}
	}
}
