/*
 * Drives a gold-pack advertising page. It decides whether the page should be shown, counts each
 * showing in the options, reports show and install clicks to analytics, and installs the pack or
 * opens its learn-more page through the factory. The show event is a OnceSendParameter registered
 * with the delayed collector at construction. Show and UnShow toggle its ShouldSend flag, and
 * Install freezes it. A separate "show_banner" hit goes out at most once per instance. Every
 * license update calls OnUpdateAdvertising, so the base can re-evaluate NeedToShow.
 */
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
using System;
using System.Collections.Generic;

namespace VideoConverter.ViewModels.Packs.Advertising
{
  public partial class GoldPackPageViewModel : PackPageViewModelBase
  {
    public GoldPackPageViewModel(IDelayedGAnalyticsCollector<OnceSendParameter> delayedCollector, int maxShowTime, IPackFactory golPackFactory, ILicenseChecker goldPackLicenseChecker, IAnalyticsCollectorProvider analyticsCollectorProvider, IOptions options, bool isBusiness)
      : base(new List<string>()
      {
        MiroVia.MsgFastVideoConversion
      }, MiroVia.MsgTextMoreCoolFeatures)
    {
      this._goldPackLicenseChecker = goldPackLicenseChecker;
      // The handler is a lambda, so it stays subscribed for the checker's lifetime, and each
      // LicenseUpdated refreshes the advertising state.
      this._goldPackLicenseChecker.LicenseUpdated += (s, a) => this.OnUpdateAdvertising();
      this._maxShowTime = maxShowTime;
      this._golPackFactory = golPackFactory;
      this._showParameter = new OnceSendParameter(new EventHit("Sales Pipeline", "Gold Pack Advertising Show"));
      this._analyticsCollectorProvider = analyticsCollectorProvider;
      this._options = options;
      this._isBusiness = isBusiness;
      // The collector holds this same instance, so later changes made by Show, UnShow and Install
      // affect what it holds.
      delayedCollector.Add(this._showParameter);
    }

    public override bool NeedToShow()
    {
      bool isLicenseValid = this._goldPackLicenseChecker.EnsureLicenseIsValid();
      // All three conditions must hold: not business, no valid license, and fewer showings than
      // the cap. For example, with maxShowTime 3, two earlier showings give true and three give
      // false. The license is checked even for business users.
      return !this._isBusiness && (!isLicenseValid && this._options.GoldPackAlreadyShownTimes < this._maxShowTime);
    }

    public override void UnShow()
    {
      this._showParameter.ShouldSend = false;
      // Reverses Show, so a Show followed by UnShow leaves the counter and send flag as they were.
      --this._options.GoldPackAlreadyShownTimes;
    }

    public override void Show()
    {
      this._showParameter.ShouldSend = true;
      ++this._options.GoldPackAlreadyShownTimes;
      // The counter rises on every Show, but the immediate "show_banner" hit is sent only on the
      // first Show of this instance.
      if (this._hasBeenSent)
        return;
      this._hasBeenSent = true;
      this._analyticsCollectorProvider.GetInstance().Send(new EventHit("Sales Pipeline", "show_banner"));
    }

    protected override void Install()
    {
      // The statistics message carries the show count at the moment of the click.
      new StatisticsCollectorBuilder().WithStatisticsSender(StatisticsSenders.Instance.Advertising).SetAdvertisingFields("GoldPack", this._options.GoldPackAlreadyShownTimes).GetCollector().SendMessage();
      this._analyticsCollectorProvider.GetInstance().Send(new EventHit("Sales Pipeline", "clicked_install"));
      this._showParameter.Freeze();
      // The pack is installed with a null owner and a "; From ads" suffix, after both click hits
      // are sent and the show parameter is frozen.
      this._golPackFactory.CreatePack().Install(s => s + "; From ads", null);
    }

    protected override void LearnMore()
    {
      // Like Install, this builds a new pack from the factory on each call.
      this._golPackFactory.CreatePack().LearnMore();
    }

    private void OnGoldPackLicenseUpdated(object s, EventArgs a)
    {
      this.OnUpdateAdvertising();
    }
  }
}
