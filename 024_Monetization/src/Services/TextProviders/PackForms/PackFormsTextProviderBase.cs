/*
 * Base class for pack purchase form texts, serving both the form text interface and the payment
 * button interface. Subclasses assign the core texts through the protected setters in their
 * constructors. The offer description texts start from resource defaults and may be overridden.
 */
namespace Monetization.Services.TextProviders.PackForms
{
    using Monetization.Resources;

    public abstract class PackFormsTextProviderBase : IPackFormsTextProvider, IPaymentsButtonTextProvider
    {
        /// <summary>
        /// Properties without an initializer stay null unless the subclass constructor sets them.
        /// </summary>
        public string PayPalButtonText { get; protected set; }
        public string PayWithCardButtonText { get; protected set; }
        public string PurchaseHeader { get; protected set; }
        public string PurchaseBodyTopText { get; protected set; }

        public string PurchaseBodyDescriptionText { get; protected set; }

        public string PurchaseBodyAdditionalDescriptionText { get; protected set; }

        public string ExtraFeaturesTitle { get; protected set; }

        /// <summary>
        /// Initializers read the resources for each new instance and run before the derived
        /// constructor body, so a subclass assignment always wins over these defaults.
        /// </summary>
        public string AdditionalDescriptionTextForSubscriptionOffer { get; protected set; } = Monetization.AdditionalDescriptionTextForSubscriptionOffer;

        public string AdditionalDescriptionTextForUnlimitedOffer { get; protected set; } = Monetization.AdditionalDescriptionTextForUnlimitedOffer;

        public string DescriptionTextForMonthSubscriptionOffer { get; protected set; } = Monetization.DescriptionTextForMonthSubscriptionOffer;

        public string DescriptionTextForWeekSubscriptionOffer { get; protected set; } = Monetization.DescriptionTextForWeekSubscriptionOffer;

        public string DescriptionTextForOneYearOffer { get; protected set; } = Monetization.MegaPackOfferSubtitleOneYear;

        public string DescriptionTextForUnlimitedOffer { get; protected set; } = Monetization.DescriptionTextForUnlimitedOffer;

        /// <summary>
        /// The lifetime offer subtitle is also held as a red part and a black part.
        /// </summary>
        public string DescriptionTextForUnlimitedOfferRedPart { get; protected set; } = Monetization.MegaPackOfferSubtitleLifetimeRedWS608;

        public string DescriptionTextForUnlimitedOfferBlackPart { get; protected set; } = Monetization.MegaPackOfferSubtitleLifetimeBlackWS608;
    }
}
