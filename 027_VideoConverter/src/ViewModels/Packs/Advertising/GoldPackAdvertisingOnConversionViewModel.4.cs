/*
 * Builds the gold pack banner shown during a conversion. ImagePath picks a localized banner image
 * from the culture in the options. The constructor gives the base view model the show counter,
 * advertising provider, delayed analytics collector and license checker. It also passes two
 * factories that build analytics events under one category, and an install action that creates a
 * gold pack and installs it for the given owner. The options are stored after the base constructor
 * runs, and ImagePath reads them.
 */
using Common.Advertising;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    /// <summary>
    /// View model for GoldPackAdvertisingOnConversion.xaml
    /// </summary>
    public partial class GoldPackAdvertisingOnConversionViewModel : SomePackAdvertisingOnConversionViewModel
    {
        public string ImagePath
        {
            get
            {
                // Chooses the banner from the culture's two-letter language code. Portuguese maps
                // to the BR image, and any language not listed here falls back to the English
                // banner.
                switch (_options.CultureInfo.TwoLetterISOLanguageName)
                {
                    case "en":
                        return @"/Resources/GoldPackBannerEN.png";
                    case "it":
                        return @"/Resources/GoldPackBannerIT.png";
                    case "es":
                        return @"/Resources/GoldPackBannerES.png";
                    case "pt":
                        return @"/Resources/GoldPackBannerBR.png";
                    case "fr":
                        return @"/Resources/GoldPackBannerFR.png";
                    case "ja":
                        return @"/Resources/GoldPackBannerJP.png";
                    case "ru":
                        return @"/Resources/GoldPackBannerRU.png";
                    case "de":
                        return @"/Resources/GoldPackBannerDE.png";
                    default:
                        return @"/Resources/GoldPackBannerEN.png";
                }
            }
        }

        /// <summary>
        /// The install action creates a new pack on each call. It appends "; From conversion" to
        /// the string it receives, which marks the conversion banner as the install source.
        /// </summary>
        public GoldPackAdvertisingOnConversionViewModel(IAdvertisingShowCounter advertisingShowCounter,
            IAdvertisingProvider advertisingProvider,
            IDelayedGAnalyticsCollector<OnceSendParameter> collector, IPackFactory goldPackFactory, object owner, IOptions options, ILicenseChecker goldPackLicenseChecker, bool isBusiness)
            : base(
                advertisingShowCounter,
                advertisingProvider,
                collector,
                goldPackLicenseChecker,
                (s) => new EventHit("GoldPack AdvertisingOnConversion", s),
                (s1, s2) => new EventHit("GoldPack AdvertisingOnConversion", s1, s2),
                isBusiness,
                () => goldPackFactory.CreatePack().Install((s) => s + "; From conversion", owner)
                )
        {
            _options = options;
        }
    }
}
