/*
 * Binds the payment screen to the Gold Pack licence. Keys are checked by the Gold Pack licence
 * checker in Options. A valid key is saved to the registry and activated, and analytics hits go
 * through the injected collector. The injected string builder shapes each event action before it
 * is sent.
 */
namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  using System;
  using Common;
  using Common.Statistics;
  using Common.Tools;
  using ConverterCommon.Models;
  using ConverterCommon.Statistics;
  using ConverterCommon.Tools;

  public class PaymentActivationViewModelGoldPack : PaymentActivationViewModel
  {
    /// <summary>
    /// Protected so that subclasses can send their own hits through the same collector.
    /// </summary>
    protected readonly GAnalytics.GAnalytics.IGAnalyticsCollector _collector;
    private readonly Func<string, string> _differentOriginEventActionStringBuilder;

    public PaymentActivationViewModelGoldPack(Tools.IPackPriceLoader priceLoader,
                                              IWebPayment webPayment,
                                              IProcessStarter processStarter,
                                              int minimalDonateInDollars,
                                              GAnalytics.GAnalytics.IGAnalyticsCollector collector,
                                              Func<string, string> differentOriginEventActionStringBuilder)
      : base(priceLoader, webPayment, processStarter, minimalDonateInDollars)
    {
      _collector = collector;
      _differentOriginEventActionStringBuilder = differentOriginEventActionStringBuilder;
    }

    protected override void InstallKey()
    {
      // The key is stored and written to the registry before the checker is told to update. The
      // activation statistics then carry the key and the final price, and the confirmation dialog
      // comes last.
      Options.Instance.LicenseKey = Key;
      Options.Instance.WriteToRegistry();
      Options.Instance.GoldPackLicenseChecker.UpdateLicense(true);
      new FvcStatisticsCollectorBuilder()
        .WithStatisticsSender(StatisticsSenders.Instance.GoldPack)
        .SetGoldPackActivationThroughDonate(Key, GetFinalPrice())
        .GetCollector().SendMessage();
      DravotoDialog.Show(MiroVia.MsgGoldPackActivatedTitle,
                                   MiroVia.MsgGoldPackActivatedText, DravotoDialogIcon.Info);
    }

    protected override KeyValidationResult IsKeyPassValidation(string key)
    {
      return Options.Instance.GoldPackLicenseChecker.CheckKey(key, true);
    }

    protected override void SendKeyValidStatistics()
    {
      _collector.Send(new GoldPackSalesPipelineEventHit(_differentOriginEventActionStringBuilder("Key just passed validation")));
    }
  }
}
