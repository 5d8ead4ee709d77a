/*
 * Creates the form and feature text providers for the MegaPack-everywhere variant. The forms
 * provider is always the trial one. The features provider depends first on a build toggle and then
 * on the current offerwall tunnel.
 */
using Common.Services;
using Monetization.Payments;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Toggling;

namespace Monetization.Services.TextProviders
{
    public class MegaPackEverywhereTextProvidersFactory : IPackTextProvidersFactory
    {
        private readonly IOfferwallTunnelMap _offerwallTunnelMap;
        private readonly IDetector _multipleFilesSurveyResultDetector;

        public MegaPackEverywhereTextProvidersFactory(
            IOfferwallTunnelMap offerwallTunnelMap,
            IDetector multipleFilesSurveyResultDetector)
        {
            _offerwallTunnelMap = offerwallTunnelMap;
            _multipleFilesSurveyResultDetector = multipleFilesSurveyResultDetector;
        }

        public IPackFormsTextProvider CreatePackFormsTextProvider()
        {
            return new MegaPackEverywhereTrialFormsTextProvider();
        }

        /// <summary>
        /// The toggle is checked on each call and takes precedence over the tunnel. The Foundling
        /// provider is the only one built without the survey-result detector.
        /// </summary>
        public IPackFeaturesTextProvider CreatePackFeaturesTextProvider()
        {
            if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
            {
                return new MegaPackEverywhereFoundlingFeaturesTextProvider();
            }

            // The tunnel is read at call time. Dvd, Mp3 and Url get their own providers, and any
            // other value falls back to the trial features provider.
            switch (_offerwallTunnelMap.Tunnel)
            {
                case OfferwallTunnel.Dvd:
                    return new MegaPackEverywhereDvdOfferFeaturesTextProvider(_multipleFilesSurveyResultDetector);
                case OfferwallTunnel.Mp3:
                    return new MegaPackEverywhereMp3OfferFeaturesTextProvider(_multipleFilesSurveyResultDetector);
                case OfferwallTunnel.Url:
                    return new MegaPackEverywhereUrlOfferFeaturesTextProvider(_multipleFilesSurveyResultDetector);

                default:
                    return new MegaPackEverywhereTrialFeaturesTextProvider(_multipleFilesSurveyResultDetector);
            }
        }
    }
}
