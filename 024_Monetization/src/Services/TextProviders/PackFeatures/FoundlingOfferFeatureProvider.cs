/*
 * Builds the list of feature lines, each with text and a highlight flag, that is shown for an
 * offer, based on the offer's payment type. Provide sorts the offer type into one of three groups
 * (trial, auto-rebilling subscription, one-time payment), and each group has its own private
 * builder. Each builder checks the SingleTrackWorkflowConfigToggle on every call and returns a
 * seven-item list when it is enabled, or an eight-item list with
 * FoundlingMegaPackFeatureNewDesign8 inserted when it is not. Every call allocates a fresh list,
 * so callers may reorder or change it without affecting later results.
 */
using System;
using System.Collections.Generic;

using Monetization.Payments;
using Toggling;

namespace Monetization.Services.TextProviders.PackFeatures
{
    /// <summary>
    /// Works statelessly: nothing is cached between calls, so toggle and resource lookups happen on
    /// every Provide call.
    /// </summary>
    public class FoundlingOfferFeatureProvider : IOfferFeatureProvider
    {
        /// <summary>
        /// Chooses the builder from offerType alone; the returned list is never null for a known
        /// type.
        /// </summary>
        public List<PackFeature> Provide(OfferType offerType, OfferwallTunnel offerwallTunnel)
        {
            switch (offerType)
            {
                // Both trial variants share one list, so the retrying-payment setting does not
                // change what is displayed.
                case OfferType.TrialWithoutRetryingPayment:
                case OfferType.TrialWithRetryingPayment:
                    return ProvideTrialFeatures(offerwallTunnel);
                // Whether the introduction price matches makes no difference here; both
                // subscription variants get the same fully highlighted list.
                case OfferType.AutoRebillingSubscriptionIntroductionPriceNotMatching:
                case OfferType.AutoRebillingSubscriptionIntroductionPriceMatching:
                    return ProvideSubscriptionFeatures(offerwallTunnel);
                // Limited-availability and plain one-time payments are treated the same and get
                // the lifetime list.
                case OfferType.LimitedAvailabilityOneTimePayment:
                case OfferType.OneTimePayment:
                    return ProvideLifetimeFeatures(offerwallTunnel);
                // Any other OfferType value, including one added to the enum later, ends up here,
                // so a new offer type must get its own case or Provide will throw.
                default:
                    // The exception carries the parameter name "offerType" and the value that
                    // failed.
                    throw new ArgumentOutOfRangeException("offerType", offerType, null);
            }
        }

        /// <summary>
        /// Only the first three entries (Design7, Design1, Design2) are highlighted; the rest leave
        /// IsHighlighted unset, unlike the subscription and lifetime lists, where every entry is
        /// highlighted.
        /// </summary>
        private List<PackFeature> ProvideTrialFeatures(OfferwallTunnel offerwallTunnel)
        {
            // With the toggle on, the trial list has seven items in the order 7, 1, 2, 3, 4, 5, 6.
            if (Configuration.IsEnabled<SingleTrackWorkflowConfigToggle>())
            {
                return new List<PackFeature>
                       {
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign7, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign1, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign2, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign3 },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign4 },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign5 },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign6 }
                       };                
            }

            // With the toggle off, the list has eight items in the order 7, 1, 2, 3, 8, 4, 5, 6,
            // with Design8 placed after Design3. Highlighting stays on the first three only.
            return new List<PackFeature>
                   {
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign7, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign1, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign2, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign3 },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign8 },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign4 },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign5 },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign6 }
                   };
        }

        /// <summary>
        /// Produces the same text order as the trial lists, but with every entry highlighted.
        /// </summary>
        private List<PackFeature> ProvideSubscriptionFeatures(OfferwallTunnel offerwallTunnel)
        {
            // Toggle on gives seven entries (7, 1, 2, 3, 4, 5, 6), all highlighted.
            if (Configuration.IsEnabled<SingleTrackWorkflowConfigToggle>())
            {
                return new List<PackFeature>
                       {
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign7, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign1, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign2, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign3, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign4, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign5, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign6, IsHighlighted = true }
                       };            }

            // Toggle off adds Design8 after Design3, giving eight entries, all highlighted.
            return new List<PackFeature>
                   {
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign7, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign1, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign2, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign3, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign8, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign4, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign5, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign6, IsHighlighted = true }
                   };
        }

        /// <summary>
        /// Builds lists equal to those from ProvideSubscriptionFeatures, but from its own literals,
        /// so an edit here changes only one-time-payment offers.
        /// </summary>
        private List<PackFeature> ProvideLifetimeFeatures(OfferwallTunnel offerwallTunnel)
        {
            // Toggle on gives seven highlighted entries in the order 7, 1, 2, 3, 4, 5, 6.
            if (Configuration.IsEnabled<SingleTrackWorkflowConfigToggle>())
            {
                return new List<PackFeature>
                       {
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign7, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign1, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign2, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign3, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign4, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign5, IsHighlighted = true },
                           new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign6, IsHighlighted = true }
                       };
            }

            // Toggle off gives eight highlighted entries, with Design8 after Design3.
            return new List<PackFeature>
                   {
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign7, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign1, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign2, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign3, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign8, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign4, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign5, IsHighlighted = true },
                       new PackFeature { FeatureText = Resources.Monetization.FoundlingMegaPackFeatureNewDesign6, IsHighlighted = true }
                   };
        }
    }
}
