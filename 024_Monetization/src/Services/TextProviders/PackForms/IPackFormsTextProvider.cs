/*
 * Texts for the pack purchase forms, on top of the payment button labels from
 * IPaymentsButtonTextProvider. It supplies a header, body texts, additional descriptions for
 * subscription and unlimited offers, descriptions for each period, and an extra features title.
 */
namespace Monetization.Services.TextProviders.PackForms
{
    public interface IPackFormsTextProvider : IPaymentsButtonTextProvider
    {
        string PurchaseHeader { get; }

        string PurchaseBodyTopText { get; }
        string PurchaseBodyDescriptionText { get; }
        string PurchaseBodyAdditionalDescriptionText { get; }

        string AdditionalDescriptionTextForSubscriptionOffer { get; }
        string AdditionalDescriptionTextForUnlimitedOffer { get; }

        // WeeklyPeriod, MonthlyPeriod, OneYearPeriod
        string DescriptionTextForMonthSubscriptionOffer { get; }
        string DescriptionTextForWeekSubscriptionOffer { get; }
        string DescriptionTextForOneYearOffer { get; }
        string DescriptionTextForUnlimitedOffer { get; }

        /// <summary>
        /// The unlimited offer description is also split into a red part and a black part.
        /// </summary>
        string DescriptionTextForUnlimitedOfferRedPart { get; }
        string DescriptionTextForUnlimitedOfferBlackPart { get; }

        string ExtraFeaturesTitle { get; }
    }
}
