using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Common.Tools.Web;
using ConverterCommon.Statistics;
using GAnalytics;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  /// <summary>
  /// Gold Pack key screen of the two-price offer (the newer base): an accepted key is reported as a donation to the
  /// statistics and the dialog for the key is shown.
  /// </summary>
  public class PaymentActivationViewModelGoldPack : PaymentActivationViewModel
  {
    protected readonly AnalyticsCollectorBase _collector;
    private readonly ICommonNotifyDialogShower _notifyDialogShower;
    private readonly IEnvironmentProvider _environmentProvider;

    public PaymentActivationViewModelGoldPack(double price, IUrlOpener urlOpener, int minimalDonateInDollars,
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
