/*
 * Chooses the feature lines shown with an offer, given the offer type and the tunnel the offer
 * wall was opened from. Provide first picks a base list. Trial, subscription and lifetime types
 * each map to a per-tunnel list written out in a private method, while the offer wall type takes
 * its list from the injected text providers factory. Two build toggles and the multiple-files
 * survey result then edit that list: the feature 14 line can be dropped, and a highlighted feature
 * 0 line can be put first. Unknown offer types or tunnels throw ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Services;
using Monetization.Payments;
using Monetization.Resources;
using Toggling;

namespace Monetization.Services.TextProviders.PackFeatures
{
    public class OfferFeatureProvider : IOfferFeatureProvider
    {
        /// <summary>
        /// Consulted only for the multiple-files survey check in Provide.
        /// </summary>
        private readonly IFileCountSurveyDetector _fileCountSurveyDetector;
        /// <summary>
        /// Used only for OfferType.Offerwall. For that type the tunnel does not pick the list; it
        /// only matters for the Assistant check near the end of Provide.
        /// </summary>
        private readonly MegaPackEverywhereTextProvidersFactory _offerwallTextProvidersFactory;

        /// <summary>
        /// The detector is not checked for null. It is used only in Provide, and only when the
        /// Foundling toggle is off, so a null detector fails there rather than here. The offer
        /// wall's lists come from the text providers factory, which picks them by its own tunnel map.
        /// </summary>
        public OfferFeatureProvider(IFileCountSurveyDetector fileCountSurveyDetector, MegaPackEverywhereTextProvidersFactory offerwallTextProvidersFactory)
        {
            _fileCountSurveyDetector = fileCountSurveyDetector;
            _offerwallTextProvidersFactory = offerwallTextProvidersFactory;
        }

        /// <summary>
        /// Returns the base list for the offer type, then applies the download and multiple-files
        /// edits in that order. Example: Trial via InAppUpgrade, download enabled, multiple files
        /// detected, Foundling off. The base list has 8 lines (2, 1, 9, 10, 14, 7, 8, 4). Inserting
        /// 0 gives 9 lines, and removing 14 leaves 8, with 0 first.
        /// </summary>
        public List<PackFeature> Provide(OfferType offerType, OfferwallTunnel offerwallTunnel)
        {
            List<PackFeature> features;
            switch (offerType)
            {
                // Trial and SmartTrial share the trial lists, where only the leading lines are
                // highlighted.
                case OfferType.Trial:
                case OfferType.SmartTrial:
                    features = ProvideTrialFeatures(offerwallTunnel);
                    break;
                // Subscription and FlashSubscription share the subscription lists, where every
                // line is highlighted.
                case OfferType.Subscription:
                case OfferType.FlashSubscription:
                    features = ProvideSubscriptionFeatures(offerwallTunnel);
                    break;
                // Lifetime and FlashLifetime share the lifetime lists, which match the
                // subscription lists line for line.
                case OfferType.Lifetime:
                case OfferType.FlashLifetime:
                    features = ProvideLifetimeFeatures(offerwallTunnel);
                    break;
                // The list comes from the factory's pack features provider, not from the tunnel
                // switches below. The edits that follow still apply to it.
                case OfferType.Offerwall:
                    features = _offerwallTextProvidersFactory.CreatePackFeaturesTextProvider().PackFeatures;
                    break;
                // Covers any OfferType value not listed above, including values added to the enum
                // later.
                default:
                    throw new ArgumentOutOfRangeException(nameof(offerType), offerType, null);
            }

            // When the download toggle is off, every line whose text equals the feature 14
            // resource is removed, wherever it sits. Where plus ToList builds a new list, so later
            // edits do not touch the list the switch produced.
            if (!Configuration.IsEnabled<DownloadEnabledBuildConfigToggle>())
            {
                // For the Assistant tunnel, this removes the line that heads its lists, so the
                // next line moves to the top.
                features = features.Where(f => f.FeatureText != Resources.Monetization.FVCMegaPackFeatureNewDesign14).ToList();
            }

            // The conditions are checked left to right. The tunnel test comes after the detector
            // call, so the detector is still asked when the tunnel is Assistant. Assistant offers
            // never get the feature 0 line or this removal of 14.
            if (!Configuration.IsEnabled<FoundlingBuildConfigToggle>() && _fileCountSurveyDetector.IsMultipleFilesSurveyDetect()
                && offerwallTunnel != OfferwallTunnel.Assistant)
            {
                // Insert changes the list object held here. For the offer wall type with the
                // download toggle on, that is the very list PackFeatures returned, because no
                // earlier Where has copied it.
                features.Insert(0, new PackFeature { FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign0, IsHighlighted = true });
                // Feature 14 is dropped here even when the download toggle is on. Outside the
                // Assistant tunnel, multiple-files users never see it.
                features = features.Where(f => f.FeatureText != Resources.Monetization.FVCMegaPackFeatureNewDesign14).ToList();
            }

            // The result can be a new list or the base list itself, depending on which filters
            // ran.
            return features;
        }

        /// <summary>
        /// Builds a new list on each call, so callers can change the result without affecting later
        /// calls. Only the leading lines are highlighted, and the rest are shown plain.
        /// </summary>
        private List<PackFeature> ProvideTrialFeatures(OfferwallTunnel offerwallTunnel)
        {
            switch (offerwallTunnel)
            {
                // Eight lines; 2 and 1 are highlighted. The same texts in the same order appear in
                // the subscription and lifetime lists for this tunnel.
                case OfferwallTunnel.InAppUpgrade:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign14},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4}
                    };
                // Seven lines, with neither 14 nor 7. The first four are highlighted, including
                // 15, which appears only in UpsellPerpetual lists.
                case OfferwallTunnel.UpsellPerpetual:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign15, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8}
                    };
                // Eight lines, led by 14. The first three are highlighted. Provide keeps 14 here
                // unless the download toggle is off, since the multiple-files edit skips this
                // tunnel.
                case OfferwallTunnel.Assistant:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign14, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4}
                    };
                // Eight lines, led by 12 in place of 14. The first three are highlighted. Lists
                // for this tunnel never contain 14, so the 14 filters in Provide leave them
                // unchanged.
                case OfferwallTunnel.BrowserDownload:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign12, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4}
                    };
                // Any tunnel not listed throws, even though the trial offer types reach this
                // switch through Provide.
                default:
                    throw new ArgumentOutOfRangeException(nameof(offerwallTunnel), offerwallTunnel, null);
            }
        }

        /// <summary>
        /// For each tunnel, the texts and order match the trial list, but every line is
        /// highlighted. A new list is built on each call.
        /// </summary>
        private List<PackFeature> ProvideSubscriptionFeatures(OfferwallTunnel offerwallTunnel)
        {
            switch (offerwallTunnel)
            {
                // Eight lines in the same order as the trial InAppUpgrade list, all highlighted.
                case OfferwallTunnel.InAppUpgrade:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign14, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true}
                    };
                // Seven lines without 14 or 7, all highlighted.
                case OfferwallTunnel.UpsellPerpetual:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign15, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true}
                    };
                // Eight lines led by 14, all highlighted. Provide drops 14 only when the download
                // toggle is off.
                case OfferwallTunnel.Assistant:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign14, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true}
                    };
                // Eight lines led by 12, all highlighted; no 14 line here.
                case OfferwallTunnel.BrowserDownload:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign12, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true}
                    };
                // Unlisted tunnels throw, as in the trial switch.
                default:
                    throw new ArgumentOutOfRangeException(nameof(offerwallTunnel), offerwallTunnel, null);
            }
        }

        /// <summary>
        /// Each tunnel's list here is identical to the subscription list for that tunnel, but it is
        /// written out separately, so editing one list does not change the other. A new list is
        /// built on each call.
        /// </summary>
        private List<PackFeature> ProvideLifetimeFeatures(OfferwallTunnel offerwallTunnel)
        {
            switch (offerwallTunnel)
            {
                case OfferwallTunnel.InAppUpgrade:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign14, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true}
                    };
                case OfferwallTunnel.UpsellPerpetual:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign15, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true}
                    };
                case OfferwallTunnel.Assistant:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign14, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true}
                    };
                case OfferwallTunnel.BrowserDownload:
                    return new List<PackFeature>
                    {
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign12, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign2, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign1, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign9, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign10, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign7, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign8, IsHighlighted = true},
                        new PackFeature {FeatureText = Resources.Monetization.FVCMegaPackFeatureNewDesign4, IsHighlighted = true}
                    };
                // Unlisted tunnels throw, as in the other two switches.
                default:
                    throw new ArgumentOutOfRangeException(nameof(offerwallTunnel), offerwallTunnel, null);
            }
        }
    }
}
