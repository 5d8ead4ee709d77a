/*
 * Applies the payment flow to the Subtitles Pack. Keys are checked and installed through the
 * Subtitles Pack checker and registry option, while the activation statistics go through the Gold
 * Pack sender. It uses the base constructor that supplies a DefaultProcessStarter, and it sends no
 * hit when a key validates.
 */
namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  using Common;
  using Common.Statistics;
  using ConverterCommon.Models;
  using ConverterCommon.Statistics;
  using ConverterCommon.Tools;
  using Tools;

  public class PaymentActivationViewModelSubtitlesPack : PaymentActivationViewModel
  {
    public PaymentActivationViewModelSubtitlesPack(IPackPriceLoader priceLoader, IWebPayment webPayment,
                                                   int minimalDonateInDollars)
      : base(priceLoader, webPayment, minimalDonateInDollars)
    {
    }

    /// <summary>
    /// Follows the same order as the Gold Pack install: store the key, write the registry, update
    /// the licence, send statistics, then show the dialog.
    /// </summary>
    protected override void InstallKey()
    {
      Options.Instance.SubtitlesPackLicenseKey = Key;
      Options.Instance.WriteToRegistry();
      Options.Instance.SubtitlesPackLicenseChecker.UpdateLicense(true);
      new FvcStatisticsCollectorBuilder().WithStatisticsSender(StatisticsSenders.Instance
        .GoldPack).SetGoldPackActivationThroughDonate(Key, GetFinalPrice()).GetCollector().SendMessage();
      DravotoDialog.Show(MiroVia.MsgSubtitlesPackActivatedTitle,
                                   MiroVia.MsgSubtitlesPackActivatedText, DravotoDialogIcon.Info);
    }

    protected override KeyValidationResult IsKeyPassValidation(string key)
    {
      return Options.Instance.SubtitlesPackLicenseChecker.CheckKey(key, true);
    }

    protected override void SendKeyValidStatistics()
    {
    }
  }
}
