using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Common.Tools.Web;
using GAnalytics;
using GAnalytics.Common;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  /// <summary>
  /// Subtitles pack key screen of the two-price offer (the newer base): as the Gold Pack's, and an accepted key is also
  /// reported to the pack's collector.
  /// </summary>
  public class PaymentActivationViewModelSubtitlesPack : PaymentActivationViewModelGoldPack
  {
    public PaymentActivationViewModelSubtitlesPack(double price, IUrlOpener urlOpener, int minimalDonateInDollars,
      AnalyticsCollectorBase collector, ICommonNotifyDialogShower notifyDialogShower, IPackPaymentChecker packPaymentChecker,
      IKeyActivationStatisticsSender keyActivationStatisticsSender, ILicenseKeySetter licenseKeySetter,
      IEnvironmentProvider environmentProvider)
      : base(price, urlOpener, minimalDonateInDollars, collector, notifyDialogShower, packPaymentChecker, keyActivationStatisticsSender,
        licenseKeySetter, environmentProvider)
    {
    }

    protected override void SendAnalytics()
    {
      _collector.Send(ApplicationEvents.FVC_SubtitlesPackActivatedKey);
      base.SendAnalytics();
    }
  }
}
