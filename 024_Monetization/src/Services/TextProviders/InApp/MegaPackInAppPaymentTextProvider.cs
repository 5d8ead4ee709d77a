/*
 * Chooses the in-app payment title for a pack offer. The parameterless constructor uses the
 * general pack header. The offer constructor computes the title once through GetTitleByProduct,
 * which checks a split-test special case first and then sorts products into trial, monthly, exit,
 * discount and lifetime headers. Title does not change after construction.
 */
using Monetization.Payments;
using Monetization.Resources;

namespace Monetization.Services.TextProviders.InApp
{
    public class MegaPackInAppPaymentTextProvider : IInAppPaymentTextProvider
    {
        public MegaPackInAppPaymentTextProvider()
        {
            Title = Resources.Monetization.FVCMegaPackPurchaseHeader;
        }

        /// <summary>
        /// offer must not be null: its Product is read on every path, either in the special-case
        /// check or in the switch.
        /// </summary>
        public MegaPackInAppPaymentTextProvider(IOffer offer)
        {
            Title = GetTitleByProduct(offer);
        }

        private static string GetTitleByProduct(IOffer offer)
        {
            // The split test is read only when the GTR build toggle is on, and the product is
            // compared last; all three conditions must hold.
            if (Toggling.Configuration.IsEnabled<Toggling.GTR_BuildConfigToggle>()
                && (bool) SplitTesting.SplitTestExtensions.AddedAndRolledWith(
                    SplitTesting.SplitTests.Get<SplitTesting.Tests.UnlimInsteadOfTrialSplitTest>(),
                    SplitTesting.Tests.UnlimInsteadOfTrialSplitTest.Groups.Enabled)
                && offer.Product == Products.PrimaryCrossgradeOffer2)
            {
                // The title is a fixed pack label followed by the NoSubscriptionsOneYearPrice
                // resource text, joined by string.Format.
                return string.Format("Dravoto Mega Pack / {0}", Resources.Monetization.NoSubscriptionsOneYearPrice);
            }

            // Example: ExitOfferMonthly returns MegaPackExitOfferPurchaseHeader, and
            // SecondaryCrossgradeOfferCheapPrice returns MegaPackLifetimePurchaseHeader.
            switch (offer.Product)
            {
                case Products.SecondaryCrossgradeOffer1:
                case Products.SecondaryCrossgradeOffer2:
                case Products.CrossSaleOfferWithExistingSubscriptionOneWeekTrial:
                case Products.PrimaryCrossgradeOfferOneWeekTrial:
                case Products.SecondaryCrossgradeOfferOneWeekTrial:
                case Products.SecondaryCrossgradeOfferOneWeekTrialNoLifetime:
                    return Resources.Monetization.MegaPackOneweekTrialPurchaseHeader;

                case Products.PrimaryCrossgradeMonthlyOffer:
                case Products.SecondaryCrossgradeMonthlyOffer:
                case Products.CrossSaleOfferMonthlyOverSuperSale:
                case Products.CrossSaleOfferMonthlyOverMegaPackoneWeekTrial:
                case Products.CrossSaleOfferMonthlyOverMegaPackoneWeekTrialSubscriber:
                    return Resources.Monetization.MegaPackMonthlySubscriptionPurchaseHeader;

                case Products.ExitDiscountOffer:
                case Products.ExitOfferMonthly:
                case Products.ExitOfferMonthlySubscriber:
                case Products.ExitOfferMonthlySubscription:
                    return Resources.Monetization.MegaPackExitOfferPurchaseHeader;

                case Products.PrimaryCrossgradeDiscountOffer:
                case Products.Megapack_CLS2:
                case Products.PrimaryCrossgradeOfferMonthlySubscriptionDiscount:
                case Products.PrimaryCrossgradeOfferOneWeekTrialMonthlySubscriptionDiscount:
                    return Resources.Monetization.MegaPackDiscountPurchaseHeader;

                case Products.PrimaryCrossgradeOffer1:
                case Products.SecondaryCrossgradeOfferMedianPrice:
                case Products.SecondaryCrossgradeOfferCheapPrice:
                    return Resources.Monetization.MegaPackLifetimePurchaseHeader;

                // Unlisted products get the same header as the parameterless constructor. This
                // includes PrimaryCrossgradeOffer2 when the special case does not hold, because
                // the switch has no case for it.
                default:
                    return Resources.Monetization.FVCMegaPackPurchaseHeader;
            }
        }

        public string Title { get; }
    }
}
