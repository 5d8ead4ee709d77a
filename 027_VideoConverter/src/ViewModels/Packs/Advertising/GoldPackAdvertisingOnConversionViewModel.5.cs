/*
 * Supplies the gold-pack version of the on-conversion advertising view model. It picks a localized
 * banner image from the culture in the options. It also hands the base class what it needs: two
 * event-hit factories that share one category string, and an install action that builds a pack
 * from the factory and installs it for the given owner. The options object is kept only for the
 * banner lookup.
 */
using Common.Advertising;
using Common.Features;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using GAnalytics;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoConverter.ViewModels.Packs.Advertising
{
  public partial class GoldPackAdvertisingOnConversionViewModel : SomePackAdvertisingOnConversionViewModel
  {
    public string ImagePath
    {
      get
      {
        // The language is matched by its two-letter ISO code. "pt" maps to the BR banner and "ja"
        // to the JP one, and any other language falls back to the English banner.
        switch (this._options.CultureInfo.TwoLetterISOLanguageName)
        {
          case "en":
            return "/Resources/GoldPackBannerEN.png";
          case "it":
            return "/Resources/GoldPackBannerIT.png";
          case "es":
            return "/Resources/GoldPackBannerES.png";
          case "pt":
            return "/Resources/GoldPackBannerBR.png";
          case "fr":
            return "/Resources/GoldPackBannerFR.png";
          case "ja":
            return "/Resources/GoldPackBannerJP.png";
          case "ru":
            return "/Resources/GoldPackBannerRU.png";
          case "de":
            return "/Resources/GoldPackBannerDE.png";
          default:
            return "/Resources/GoldPackBannerEN.png";
        }
      }
    }

    /// <summary>
    /// The install action passes the owner through and appends "; From conversion" to whatever
    /// string Install gives its callback. The base class supplies the action and label strings for
    /// the event hits.
    /// </summary>
    public GoldPackAdvertisingOnConversionViewModel(IAdvertisingShowCounter advertisingShowCounter, IAdvertisingProvider advertisingProvider, IDelayedGAnalyticsCollector<OnceSendParameter> collector, IPackFactory goldPackFactory, object owner, IOptions options, ILicenseChecker goldPackLicenseChecker, bool isBusiness)
      : base(advertisingShowCounter, advertisingProvider, collector, goldPackLicenseChecker, s => new EventHit("GoldPack AdvertisingOnConversion", s), (s1, s2) => new EventHit("GoldPack AdvertisingOnConversion", s1, s2), isBusiness, () => goldPackFactory.CreatePack().Install(s => s + "; From conversion", owner))
    {
      // ImagePath reads this field, and it stays null until this line runs.
      this._options = options;
    }
  }
}
