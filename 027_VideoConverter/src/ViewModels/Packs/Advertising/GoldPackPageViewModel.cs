/*
 * Runs the gold pack advertising page. It decides whether the page may appear, counts each display
 * in the persisted options, and on install starts a purchase wizard; on learn-more it opens the
 * product site with a tracking id. One OnceSendParameter is registered with the delayed collector
 * in the constructor. Show and UnShow switch whether it will be sent, and Install freezes it.
 * License updates call the base advertising update, so a new activation can hide the page. Show
 * adds one to the shown counter and UnShow subtracts one, so a Show followed by an UnShow leaves
 * the counter where it was.
 */
using System;
using Common.Commands;
using Common.Statistics;
using Common.Tools;
using Common.Tools.Alternative;
using Common.Tools.License;
using Common.Tools.Monetization;
using Common.Tools.Web;
using ConverterCommon.Tools.WorkingProject;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;
using Common;
using Monetization.Wizards;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using System.Collections.Generic;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public class GoldPackPageViewModel : PackPageViewModelBase
    {
        private readonly ILicenseManager _goldPackLicenseManager;
        /// <summary>
        /// Upper bound for GoldPackAlreadyShownTimes: once the counter reaches this value,
        /// NeedToShow returns false.
        /// </summary>
        private readonly int _maxShowTime;
        private readonly OnceSendParameter _showParameter;
        private readonly IGoldPackSellingWizardFactory _goldPackSellingWizardFactory;
        private readonly IAnalyticsCollectorProvider _analyticsCollectorProvider;
        private readonly IOptions _options;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IWebPaymentAnalyticsSender _intermediateAnalyticsSender;
        private readonly ApplicationSettings _applicationSettings;
        private readonly bool _isBusiness;
        /// <summary>
        /// Set by the first Show, so the installation-screen analytics event goes out at most once
        /// per instance, while the shown counter still moves on every Show.
        /// </summary>
        private bool _hasBeenSent;

        public GoldPackPageViewModel(IDelayedGAnalyticsCollector<OnceSendParameter> delayedCollector, int maxShowTime, IGoldPackSellingWizardFactory goldPackSellingWizardFactory, ILicenseManager goldPackLicenseManager, IAnalyticsCollectorProvider analyticsCollectorProvider, IOptions options, IEnvironmentProvider environmentProvider, IWebPaymentAnalyticsSender intermediateAnalyticsSender, ApplicationSettings applicationSettings, bool isBusiness)
            : base(new List<string> { MiroVia.MsgFastVideoConversion }, MiroVia.MsgTextMoreCoolFeatures)
        {
            _goldPackLicenseManager = goldPackLicenseManager;
            // Any license change re-runs the base update, so NeedToShow is checked again against
            // the new license state.
            _goldPackLicenseManager.LicenseUpdated += (s, a) => OnUpdateAdvertising();
            _maxShowTime = maxShowTime;
            _goldPackSellingWizardFactory = goldPackSellingWizardFactory;
            _showParameter = new OnceSendParameter(new EventHit("Sales Pipeline", "Gold Pack Advertising Show"));
            _analyticsCollectorProvider = analyticsCollectorProvider;
            _options = options;
            _environmentProvider = environmentProvider;
            _intermediateAnalyticsSender = intermediateAnalyticsSender;
            _applicationSettings = applicationSettings;        
            _isBusiness = isBusiness;
            // The parameter is registered here, but Show and UnShow decide later whether it is
            // actually sent.
            delayedCollector.Add(_showParameter);
        }

        public override bool NeedToShow()
        {
            // The license is validated again on every call rather than cached.
            var isActivated = _goldPackLicenseManager.EnsureLicenseIsValid();

            // With maxShowTime 3, a shown count of 2 lets the page appear and a count of 3 hides
            // it. Business installs and activated licenses never see the page, whatever the count.
            return !_isBusiness && !isActivated && _options.GoldPackAlreadyShownTimes < _maxShowTime;
        }

        public override void UnShow()
        {
            _showParameter.ShouldSend = false;

            // Undoes the increment made by Show, so a display that was withdrawn does not use up
            // one of the allowed shows.
            _options.GoldPackAlreadyShownTimes -= 1;
        }

        public override void Show()
        {
            _showParameter.ShouldSend = true;

            _options.GoldPackAlreadyShownTimes += 1;

            if (!_hasBeenSent)
            {
                _hasBeenSent = true;
                _analyticsCollectorProvider.GetInstance().Send(ApplicationEvents.GoldPackAdvertisingOnInstallationScreen);
            }
        }

        protected override void Install()
        {
            // The advertising statistics message carries the current shown count with the
            // "GoldPack" label.
            new StatisticsCollectorBuilder(_applicationSettings.UserID)
              .WithStatisticsSender(CommonStatisticsSenders.Instance.GetAdvertising(_environmentProvider, _applicationSettings))
              .SetAdvertisingFields("GoldPack", _options.GoldPackAlreadyShownTimes)
              .GetCollector()
              .SendMessage();
            _analyticsCollectorProvider.GetInstance().Send(ApplicationEvents.GoldPackAdvertisingOnInstallationScreenImplementation);

            // The parameter is frozen once the install action has been chosen, after the
            // statistics and analytics have been sent.
            _showParameter.Freeze();

            // Uses the advertising form source, which separates this purchase path from the
            // conversion-banner one.
            IGoldPackSellingWizard wizard = _goldPackSellingWizardFactory.CreateInstance(GoldPackPurchaseFormSource.GoldPackAdvertising);
            wizard.Start();
            wizard.Completed += () =>
                                    {
                                        Mediator.Instance.NotifyColleagues(ViewModelMessage.ShowGoldPackPage, null);
                                    };
        }

        protected override void LearnMore()
        {
            // A new id is made on each click. The same id goes both to the payment analytics
            // sender and into the site URL.
            var guid = Guid.NewGuid();
            _intermediateAnalyticsSender.Send(guid);
            var builder = new UriBuilder(new Uri(MiroVia.GoldPackSiteUrl));
            // The id is wrapped in an anonymous object and serialized as base64-encoded JSON.
            // Assigning Query replaces any query on the site URL, leaving "target" as its only
            // parameter.
            var data = ObjectToBase64EncodedJsonSerializator.Serialize(new { WebPaymentId = guid.ToString() });
            builder.Query = HelperUri.CreateQuery("target", data);
            var opener = new UrlOpener();
            opener.OpenUrl(builder.Uri);
        }
    }
}
