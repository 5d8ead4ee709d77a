/*
 * States of the mega pack sale flow. Besides the offer, key entry and success stages, it has a
 * survey after the offer, a discount offer with its own payment URL and key entry states, and a
 * web offer.
 */
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.Packs.Mega
{
    public enum MegaPackEverywhereSellingState
    {
        // Initial state
        Initial,

        // Offer
        Offer,

        // EnterKey stage
        EnterKey,

        EnterReceivedKey,

        // Web Offer
        OpenPayPalUrl,

        OpenFastSpringUrl,

        EnterKeyTyping,

        WaitingForKey,

        EnterKeyFromWebOffer,

        /// <summary>
        /// Marked with an attribute that names StayOpenThreePriceOfferV2SplitTest, which is why the
        /// SplitTesting namespaces are imported.
        /// </summary>
        [ShouldBeRemovedWithExperiment(typeof(StayOpenThreePriceOfferV2SplitTest))]
        ThreeButtonOfferExperiment_OfferStillOpened,

        // Survey After Offer
        SurveyAfterOffer,

        SurveyOkClicked,

        SurveyCloseClicked,

        // Survey Discount Offer
        DiscountOffer,

        OpenPayPalUrlFromDiscount,

        OpenFastSpringUrlFromDiscount,

        EnterKeyFromDiscount,

        EnterKeyTypingFromDiscount,

        WaitingForKeyFromDiscount,

        WebOffer,

        // Success dialog
        SuccessDialog,

        EnterKeyAccept,
        EnterKeyInstalled,

        Completed
    }
}
