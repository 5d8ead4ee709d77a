using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Common.Tools.Web;
using ConverterCommon.Statistics;
using GAnalytics;
using GAnalytics.Common;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  /// <summary>
  /// Subtitles pack key screen of the two-price offer (the newer base): an accepted key is reported to the pack's
  /// collector and the statistics, and the dialog for the key is shown.
  /// </summary>
  public class PaymentActivationViewModelSubtitlesPack : PaymentActivationViewModel
  {
    private readonly AnalyticsCollectorBase _collector;
    private readonly ICommonNotifyDialogShower _notifyDialogShower;
    private readonly IEnvironmentProvider _environmentProvider;

    public PaymentActivationViewModelSubtitlesPack(double price, IUrlOpener urlOpener, int minimalDonateInDollars,
      AnalyticsCollectorBase collector, ICommonNotifyDialogShower notifyDialogShower, IPackPaymentChecker packPaymentChecker,
      IKeyActivationStatisticsSender keyActivationStatisticsSender, ILicenseKeySetter licenseKeySetter,
      IEnvironmentProvider environmentProvider)
      : base(price, urlOpener, minimalDonateInDollars, packPaymentChecker, keyActivationStatisticsSender, licenseKeySetter)
    {
      _collector = collector;
      _notifyDialogShower = notifyDialogShower;
      _environmentProvider = environmentProvider;
    }

    protected override void SendAnalytics()
    {
      _collector.Send(ApplicationEvents.FVC_SubtitlesPackActivatedKey);
      new FvcStatisticsCollectorBuilder()
        .WithStatisticsSender(new StatisticsSenders(_environmentProvider).GoldPack)
        .SetGoldPackActivationThroughDonate(Key, GetFinalPrice())
        .GetCollector()
        .SendMessage();
    }

    protected override void ShowSuccessDialog()
    {
      _notifyDialogShower.Show(Key);
    }
  }
}
