/*
 * Drives the super-sale advertising page. The page is offered only to users who pass the business
 * feature check, are under the show cap, and lack the super-sale license, and who already hold
 * either the gold-pack or the remove-branding license. Show and UnShow toggle a delayed event
 * record registered at construction and adjust SuperSaleAlreadyShownTimes in the options. Install
 * sends a statistics message and an analytics event, then installs the pack. Learn-more is hidden
 * and does nothing. Updates from the remove-branding and super-sale checkers call
 * OnUpdateAdvertising, while the gold-pack checker is only queried.
 */
using Common.Features;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using System;
using System.Collections.Generic;

namespace VideoConverter.ViewModels.Packs.Advertising
{
  public partial class SuperSalePageViewModel : PackPageViewModelBase
  {
    public SuperSalePageViewModel(IDelayedGAnalyticsCollectorWithMapping delayedCollector, IPackFactory superSalePackFactory, int maxShowTime, ILicenseChecker goldPackLicenseChecker, ILicenseChecker superSalePackLicenseChecker, ILicenseChecker removeBrandingLicenseChecker, IBusinessFeature feature, IOptions options, IAnalyticsCollector analyticsCollector)
      : base(new List<string>()
      {
        MiroVia.SuperSaleBannerText
      }, MiroVia.SuperSaleBannerDescription)
    {
      this._superSalePackFactory = superSalePackFactory;
      this._maxShowTime = maxShowTime;
      this._goldPackLicenseChecker = goldPackLicenseChecker;
      this._superSalePackLicenseChecker = superSalePackLicenseChecker;
      this._removeBrandingLicenseChecker = removeBrandingLicenseChecker;
      this._feature = feature;
      this._options = options;
      this._analyticsCollector = analyticsCollector;
      // Hidden to match the empty LearnMore override.
      this.LearnMoreVisible = false;
      this._eventRecord = new DelayedApplicationEventRecord(ApplicationEvents.AdvertisingShowSuperSalePage, false);
      // The record starts with sending off; Show and UnShow later flip NeedToSend on this same
      // instance.
      delayedCollector.Add(this._eventRecord);
      this._removeBrandingLicenseChecker.LicenseUpdated += (s, a) => this.OnUpdateAdvertising();
      // Only these two checkers are subscribed, so a change in the gold-pack license alone does
      // not raise OnUpdateAdvertising here.
      this._superSalePackLicenseChecker.LicenseUpdated += (s, a) => this.OnUpdateAdvertising();
    }

    public override bool NeedToShow()
    {
      // The checks short-circuit left to right, so the license checkers are not queried once the
      // feature or cap test fails. For example, with the feature applicable, count 1 against a cap
      // of 2, no super-sale license and a valid gold-pack license, the result is true. Without the
      // gold-pack or remove-branding license it is false.
      if (this._feature.IsApplicable() && this._options.SuperSaleAlreadyShownTimes < this._maxShowTime && !this._superSalePackLicenseChecker.EnsureLicenseIsValid())
        return this._goldPackLicenseChecker.EnsureLicenseIsValid() || this._removeBrandingLicenseChecker.EnsureLicenseIsValid();
      else
        return false;
    }

    public override void UnShow()
    {
      this._eventRecord.NeedToSend = false;
      // Reverses Show: the send flag is cleared and the showing is uncounted.
      --this._options.SuperSaleAlreadyShownTimes;
    }

    public override void Show()
    {
      this._eventRecord.NeedToSend = true;
      ++this._options.SuperSaleAlreadyShownTimes;
    }

    protected override void Install()
    {
      // The statistics message carries the show count at the time of the click.
      new StatisticsCollectorBuilder().WithStatisticsSender(StatisticsSenders.Instance.Advertising).SetAdvertisingFields("SuperSalePack", this._options.SuperSaleAlreadyShownTimes).GetCollector().SendMessage();
      this._analyticsCollector.Send(ApplicationEvents.AdvertisingClickedInstallSuperSalePackOnConversion);
      // A new pack is built and installed with a null owner and a "; From ads" suffix.
      this._superSalePackFactory.CreatePack().Install(s => s + "; From ads", null);
    }

    protected override void LearnMore()
    {
    }

    private void OnGoldPackLicenseUpdated(object s, EventArgs a)
    {
      this.OnUpdateAdvertising();
    }

    private void OnSuperSalePackLicenseUpdated(object s, EventArgs a)
    {
      this.OnUpdateAdvertising();
    }
  }
}
