/*
 * Reuses the Gold Pack purchase flow for removing branding and changes only the analytics. It
 * sends a form-shown hit on construction, and an activated-key hit in place of the Gold Pack
 * pipeline hit.
 */
namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  using System;
  using Common.Statistics;
  using Common.Tools;
  using ConverterCommon.Tools;
  using Tools;

  public class PaymentActivationViewModelRemoveBranding : PaymentActivationViewModelGoldPack
  {
    public PaymentActivationViewModelRemoveBranding(IPackPriceLoader priceLoader,
                                                    IWebPayment webPayment,
                                                    IProcessStarter processStarter,
                                                    int minimalDonateInDollars,
                                                    GAnalytics.GAnalytics.IGAnalyticsCollector collector,
                                                    Func<string, string> differentOriginEventActionStringBuilder)
      : base(priceLoader, webPayment, processStarter, minimalDonateInDollars, collector, differentOriginEventActionStringBuilder)
    {
      // Sent once per construction, after the base constructor has already started loading the
      // price.
      _collector.Send(new RemoveBrandingEventHit("show_purchase_form"));
    }

    protected override void SendKeyValidStatistics()
    {
      _collector.Send(new RemoveBrandingEventHit("activated_key"));
    }
  }
}
