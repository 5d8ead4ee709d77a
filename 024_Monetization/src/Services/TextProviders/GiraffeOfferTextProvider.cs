/*
 * Builds the texts of a timed discount offer for one pack, choosing between two wordings by a
 * split-test flag that is read once in the constructor.
 */
using SplitTesting;
using System.Globalization;

namespace Monetization.Services.TextProviders
{
    public class GiraffeOfferTextProvider : IDiscountOfferTextProvider
    {
        public string PackName { get; }

        public string PackOffer { get; }

        public string OfferText { get; }

        public string TimerText { get; }

        public GiraffeOfferTextProvider(string title, int discount, decimal discountPrice, string currencySign)
        {
            PackName = title;
            // With the test on, the WS608 wording is used and the discount value is not used at
            // all.
            PackOffer = SplitTesting.Tests.ImprovedOffers.IsEnabled
                ? Resources.Monetization.DiscountForThisPackWS608
                : string.Format(Resources.Monetization.DiscountForThisPack, discount);

            OfferText = string.Format(SplitTesting.Tests.ImprovedOffers.IsEnabled ? Resources.Monetization.OnlyTodayWS608 : Resources.Monetization.OnlyToday,
                discountPrice.ToString(CultureInfo.InvariantCulture), currencySign);

            TimerText = Resources.Monetization.ThisOfferWillExpire;
        }
    }
}
