/*
 * Advertises the Gold Pack on a pack page. It is shown only to non-business users without a valid
 * Gold Pack licence, and at most twice, counted in Options. Show and UnShow move that counter and
 * the ShouldSend flag of a show hit registered with the delayed collector. Install reports the
 * click, freezes that hit and starts the Gold Pack install.
 */
namespace VideoConverter.ViewModels.Packs.Advertising
{
  using System.Collections.Generic;
  using Common.Statistics;
  using ConverterCommon.Models;
  using ConverterCommon.Statistics;
  using GAnalytics.Parameters;

  public class GoldPackPageViewModel : PackPageViewModelBase
  {
    /// <summary>
    /// NeedToShow allows counts 0 and 1, so after two Show calls without an UnShow the page stops
    /// qualifying.
    /// </summary>
    private const int _maxShowTime = 2;
    private readonly GAnalytics.GAnalytics.IGAnalyticsCollector _gAnalyticsCollector;
    private readonly OnceSendParameter _showParameter;

    public GoldPackPageViewModel(GAnalytics.GAnalytics.IDelayedGAnalyticsCollector<OnceSendParameter> delayedCollector,
      GAnalytics.GAnalytics.IGAnalyticsCollector gAnalyticsCollector)
      : base(new List<string>
	             {
               MiroVia.MsgFastVideoConversion
	             })
    {
      _showParameter = new OnceSendParameter(new GoldPackSalesPipelineEventHit("Gold Pack Advertising Show"));
      _gAnalyticsCollector = gAnalyticsCollector;
      delayedCollector.Add(_showParameter);
    }

    public override bool NeedToShow()
    {
      var isValid = Options.Instance.GoldPackLicenseChecker.IsLicenseValid();
      return ConverterCommon.BusinessChecker.IsNotBusiness && !isValid && Options.Instance.GoldPackAlreadyShownTimes < _maxShowTime;
    }

    public override void UnShow()
    {
      _showParameter.ShouldSend = false;
      // Undoes Show, so a page that was shown and then withdrawn does not use up one of the two
      // shows.
      Options.Instance.GoldPackAlreadyShownTimes--;
    }

    public override void Show()
    {
      _showParameter.ShouldSend = true;
      Options.Instance.GoldPackAlreadyShownTimes++;
    }

    protected override void Install()
    {
      new StatisticsCollectorBuilder()
        .WithStatisticsSender(ConverterCommon.Statistics.StatisticsSenders.Instance.Advertising)
        .SetAdvertisingFields("GoldPack", Options.Instance.GoldPackAlreadyShownTimes)
        .GetCollector().SendMessage();

      _gAnalyticsCollector.Send(
          new GoldPackSalesPipelineEventHit("Just clicked install button on " + Options.Instance.GoldPackAlreadyShownTimes + " shown time"));
      _showParameter.Freeze();
      // The lambda appends "; From ads" to whatever string the install passes through it.
      VideoConverter.Tools.GoldPack.Install(r => r + "; From ads", null);
      OnUpdateAdvertising();
    }

    protected override void LearnMore()
    {
      VideoConverter.Tools.GoldPack.LearnMore();
    }
  }
}
