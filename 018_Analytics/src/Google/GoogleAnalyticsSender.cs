/*
 * Translates application analytics events into Google Analytics event hits and posts them over
 * HTTP, without waiting for the reply. Send matches each incoming event by its type to a tracking
 * ID, category, action and optional label. Every hit goes out twice: once under the main client
 * ID, and once as a seamless copy under a second client ID. Seamless copies wait in a queue until
 * that second ID is known. Some events are sent only once per wizard session, and others are held
 * until shutdown. HandleApplicationShutdown sends the held events and waits, with a bounded
 * timeout, for the requests still in flight, which are tracked in a list guarded by one lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Analytics.Events;
using Analytics.Events.FAC;
using Analytics.Events.FVC;
using Analytics.Events.FVC.SplitTests;
using Analytics.Events.FVC.SplitTests.EmailCollectingSoft;
using Analytics.Events.FVC.SplitTests.HideScrollBarOnFirstLaunch;
using Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents;
using Analytics.Events.FVC.SplitTests.TopRightCornerLogoEvents;
using Analytics.Events.FVD;
using Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup;
using Analytics.Events.FVD.PremiumPack;
using Analytics.Events.KingLevel;
using Analytics.Events.ProductUpdater;
using Analytics.Google.DSL;
using Common;
using Toggling;

namespace Analytics.Google
{
    /// <summary>
    /// The class is both an event sink that returns whether it handled an event and a shutdown hook
    /// that sends held events and waits for outstanding HTTP requests.
    /// </summary>
    public class GoogleAnalyticsSender : IAnalyticsSender, IApplicationShutdownHandler
    {
        #region Constants
        /// <summary>
        /// Default collect endpoint, used by the two constructors that take no apiUrl.
        /// </summary>
        private const string GoogleAnalyticsApiUrl = "https://www.google-analytics.com/collect";
        /// <summary>
        /// Tracking IDs pick which analytics property receives a hit. Send chooses one of these for
        /// each event type, and the exit-offer path chooses one per application.
        /// </summary>
        private const string GoldPackSalesPipelineTrackingId = "<GOLD_PACK_SALES_PIPELINE_TRACKING_ID>";
        private const string SubtitlesPackTrackingId = "<SUBTITLES_PACK_TRACKING_ID>";
        private const string FvcExperimentsTrackingId = "<FVC_EXPERIMENTS_TRACKING_ID>";
        private const string FvcPackBannedKeysTrackingId = "<FVC_PACK_BANNED_KEYS_TRACKING_ID>";
        private const string FvdPremiumPackTrackingId = "<FVD_PREMIUM_PACK_TRACKING_ID>";
        private const string FvdExperimentsTrackingId = "<FVD_EXPERIMENTS_TRACKING_ID>";
        private const string FvdStatTrackingId = "<FVD_STAT_TRACKING_ID>";
        private const string ProductUpdaterTrackingId = "<PRODUCT_UPDATER_TRACKING_ID>";
        private const string FacExperimentsTrackingId = "<FAC_EXPERIMENTS_TRACKING_ID>";
        private const string TestBucketTrackingId = "<TEST_BUCKET_TRACKING_ID>";

        /// <summary>
        /// Categories (and a few fixed actions) written into the hit's category field. Several
        /// product events share a category and differ only by action or label.
        /// </summary>
        private const string Donate = "Donate";
        private const string NPS = "NPS";
        private const string CommonActivationWindow = "Common Activation Window";
        private const string MegaPack = "Mega Pack";
        private const string SpeedPack = "Speed Pack";
        private const string WebPack = "Web Pack";
        private const string SubtitlesPack = "Subtitles Pack";
        private const string LicenseServerStatusInaccessibility = "License Server Status Inaccessibility";
        private const string SalesPipeline = "Sales Pipeline";
        private const string CustomWatermark = "Custom Watermark";
        private const string ReactivateKey = "ReactivationKey";
        private const string ParsingErrors = "ParsingErrors";
        private const string Download = "Download";
        private const string PremiumConversion = "Premium Conversion";
        private const string RemoveBranding = "Remove Branding";
        private const string RemoveBrandingPopup = "Popup Remove Branding";
        private const string ToMp3 = "to MP3";
        private const string SuperSale = "Super Sale";
        private const string ToMp3Giraffe = "To MP3";
        private const string PushOffer = "Push offer";
        private const string DDL = "DDL";
        private const string PacksBans = "FVC PacksBans";
        private const string Launch = "Launch";
        private const string InfinitePack = "Infinite Pack";
        private const string LaunchFreeVersion = "Launch_free";
        private const string DownloadFreeVersion = "Download_free";
        private const string FvdOnlineServiceAndSoft = "FVD online service and soft";
        private const string FvdAdvancedCrossSell = "AdvancedCrossSell";
        private const string FvcPayabilityRate = "Payability Rate";
        private const string ExperimentService = "Experiment Service";
        private const string FvdSubscription = "FVD_subscription";
        private const string FvdRemoveBrandingPopup = "FVD Remove Branding Popup";
        private const string TopRightCornerLogo = "Top Right Corner Logo";
        private const string HideScrollbarOnFirstLaunch = "Hide Scroll Bar On First Launch";
        private const string EmailCollectingSoftWithCloseButton = "EmailCollectingSoftWithCloseButton";
        private const string MegaPackEverywhere = "MegaPackEverywhere";
        private const string Wizard123 = "Wizard123";
        private const string RemoveLogoAndSpeedUp = "RemoveLogoAndSpeedUp";
        private const string MegapackForWeek = "MegapackForWeek";
        private const string OpenFilesInPlayer = "OpenFilesInPlayer";
        private const string ExternalYouTubeParsing = "ExternalYouTubeParsingV3";

        /// <summary>
        /// Session control attached to a hit. SendEventInternal turns None into no value and the
        /// others into their lower-cased names, "start" or "end".
        /// </summary>
        private enum SessionControl
        {
            None,
            Start,
            End
        }

        /// <summary>
        /// Immutable description of one hit, except for SessionControl. It is built in Send's
        /// helpers and consumed by SendEventInternal.
        /// </summary>
        private class GoogleAnalyticsEventInfo
        {
            public string TrackingId { get; }
            public string Category { get; }
            public string Action { get; }
            public string Label { get; }
            /// <summary>
            /// Get-only but mutable: it starts as an empty list and is filled through a collection
            /// initializer, as in SendApplicationLaunchEvent.
            /// </summary>
            public IList<string> CustomDimensions { get; }
            /// <summary>
            /// Settable so that an object initializer can mark a hit as a session start after
            /// construction.
            /// </summary>
            public SessionControl SessionControl { get; set; }

            public GoogleAnalyticsEventInfo(
                string trackingId,
                string category,
                string action,
                string label = null)
            {
                TrackingId = trackingId;
                Category = category;
                Action = action;
                Label = label;
                CustomDimensions = new List<string>();
                SessionControl = SessionControl.None;
            }

            /// <summary>
            /// Builds the seamless copy of a hit under another tracking ID. Only category, action
            /// and label are carried over, so the copy has no custom dimensions and
            /// SessionControl.None.
            /// </summary>
            public static GoogleAnalyticsEventInfo FromProto(
                GoogleAnalyticsEventInfo proto,
                string trackingId)
            {
                return new GoogleAnalyticsEventInfo(
                    trackingId,
                    proto.Category,
                    proto.Action,
                    proto.Label);
            }
        }

        #endregion

        /// <summary>
        /// Shared client used for every POST. Ownership and disposal stay with the caller.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Client ID written into every primary hit. Seamless copies use SeamlessClientId instead.
        /// </summary>
        private readonly string _clientId;
        private readonly string _apiUrl;
        private string _seamlessClientId;

        /// <summary>
        /// Tasks of the POSTs still in flight. They are added before their completion continuation
        /// is attached, and removed by it. Every access goes through _locker.
        /// </summary>
        private readonly List<System.Threading.Tasks.Task> _runningRequests = new List<System.Threading.Tasks.Task>();
        /// <summary>
        /// Keys of events already sent through SendGoogleAnalyticsEventOnce. The set only grows for
        /// the lifetime of the sender.
        /// </summary>
        private readonly HashSet<string> _eventHashes = new HashSet<string>();
        private readonly object _locker = new object();
        /// <summary>
        /// Events held by Send until HandleApplicationShutdown calls SendDelayedEvents.
        /// </summary>
        private readonly IList<IDelayedEvent> _delayedEvents = new List<IDelayedEvent>();
        /// <summary>
        /// Seamless copies made while no seamless client ID is set. They are drained one at a time
        /// once the ID arrives.
        /// </summary>
        private readonly ConcurrentQueue<GoogleAnalyticsEventInfo> _seamlessEventsQueue = new ConcurrentQueue<GoogleAnalyticsEventInfo>();

        private string InAppAllPacksEnhanced = "InApp All Packs Enhanced v2";

        /// <summary>
        /// Uses the default endpoint with no seamless client ID, so seamless copies queue until
        /// SeamlessClientId is assigned.
        /// </summary>
        public GoogleAnalyticsSender(HttpClient httpClient, string clientId)
            : this(httpClient, clientId, null, GoogleAnalyticsApiUrl)
        {
        }

        /// <summary>
        /// Uses the default endpoint. A non-empty seamlessClientId lets seamless copies go out at
        /// once.
        /// </summary>
        public GoogleAnalyticsSender(HttpClient httpClient, string clientId, string seamlessClientId)
            : this(httpClient, clientId, seamlessClientId, GoogleAnalyticsApiUrl)
        {
        }

        /// <summary>
        /// Assigns through the SeamlessClientId property rather than the field so that its
        /// null/empty rule applies. At this point the queue is still empty, so the drain sends
        /// nothing.
        /// </summary>
        public GoogleAnalyticsSender(HttpClient httpClient, string clientId, string seamlessClientId, string apiUrl)
        {
            _httpClient = httpClient;
            _clientId = clientId;
            _apiUrl = apiUrl;
            SeamlessClientId = seamlessClientId;
        }

        /// <summary>
        /// Client ID for the seamless copies. Setting it to a non-empty value releases any queued
        /// copies.
        /// </summary>
        public string SeamlessClientId
        {
            get { return _seamlessClientId; }
            set
            {
                // A null or empty value is ignored: the previous ID stays and nothing is drained,
                // so the ID can never be cleared once set.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                _seamlessClientId = value;
                // Starts a chain that sends queued copies one after another. Setting a non-empty
                // ID again restarts the chain if copies have queued since.
                SendSeamlessEventsQueue();
            }
        }


        /// <summary>
        /// Shutdown sequence: wait for hits already in flight, send the held events, then wait for
        /// those new requests as well.
        /// </summary>
        public void HandleApplicationShutdown()
        {
            try
            {
                // The lock keeps the list snapshots and the delayed-event pass from interleaving
                // with other additions. Completion continuations that remove tasks block on this
                // lock until it is released.
                lock (_locker)
                {
                    // ToArray snapshots the list, and the wait gives up after 10 seconds, so
                    // shutdown is delayed by at most about 20 seconds across both waits.
                    System.Threading.Tasks.Task.WaitAll(_runningRequests.ToArray(), TimeSpan.FromSeconds(10));
                    // Held events are sent only here, so held events of a sender that never gets
                    // this call are never reported.
                    SendDelayedEvents();
                    // Second snapshot, this time including the requests just started by
                    // SendDelayedEvents.
                    System.Threading.Tasks.Task.WaitAll(_runningRequests.ToArray(), TimeSpan.FromSeconds(10));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Of the held events, only those reporting NeedToSend produce a hit. Among those, only
        /// MegaPackAdvertisingShow maps to one, a "show_banner" in the Mega Pack category; other
        /// held types are dropped silently.
        /// </summary>
        private void SendDelayedEvents()
        {
            // Where is lazy, so NeedToSend is read during the loop, at shutdown time, not when the
            // event was registered.
            var unsentEvents = _delayedEvents.Where(e => e.NeedToSend);
            foreach (var e in unsentEvents)
            {
                if (e is MegaPackAdvertisingShow)
                {
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, MegaPack, "show_banner");
                }
            }
        }

        /// <summary>
        /// Holds the event without sending anything. Send still reports it as handled.
        /// </summary>
        private void RegisterForSend(IDelayedEvent @event)
        {
            _delayedEvents.Add(@event);
        }

        /// <summary>
        /// Routes one event to its hit by pattern matching on its runtime type. Returns true when a
        /// case matched, even if that case sent nothing, and false for types it does not know. The
        /// elapsed argument is not used here.
        /// </summary>
        public bool Send(IEvent @event, long elapsed)
        {
            switch (@event)
            {
                // Cases are tried in order, so any event implementing IDelayedEvent is held here,
                // even if a later case would match its concrete type.
                case IDelayedEvent e:
                    RegisterForSend(e);
                    break;
                case ShareWithFriendsBannerShownEvent e:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, NPS, "show_share_banner");
                    break;
                case ShareWithFriendsSocialButtonClickEvent e:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, NPS, "click_share", e.SocialNetwork);
                    break;
                case LicenseKeyActivatedInCommonActivationWindowEvent e:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CommonActivationWindow, "activation", e.ApplicationShortName);
                    break;
                case CommonActivationWindowClosedEvent e:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CommonActivationWindow, "close_window", e.ApplicationShortName);
                    break;
                case ToolbarActivateKeyButtonClickedEvent e:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CommonActivationWindow, "show_window", e.ApplicationShortName);
                    break;

                case GiraffeGoldPackShowFormEvent e:
                    // The Once variant drops a repeat of the same event type within the same
                    // wizard session. For example, a second form-shown event with the same session
                    // ID sends nothing.
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, SalesPipeline, "sale_gold", "show_gold_purchase_form_85%");
                    break;

                case GiraffeSpeedPackShowFormEvent _:
                    // Unlike the Giraffe gold and web pack forms, this form is not de-duplicated,
                    // so it is reported each time it is shown.
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SpeedPack, "sale_speed_pack", "show_speed_pack_purchase_form_45%");
                    break;

                case GiraffeSpeedPackSaleEvent e:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SpeedPack, "sale_speed_pack", e.CodePaymentSystem);
                    break;

                case WebPackShowOfferEvent e:
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, WebPack, "show_purchase_form");
                    break;

                case GiraffeWebPackShowFormEvent e:
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, WebPack, "sale_web_pack", "show_web_pack_purchase_form");
                    break;

                case WebPackPayPalClickEvent e:
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, WebPack, "pay_selected", "paypal");
                    break;

                case WebPackFastspringClickEvent e:
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, WebPack, "pay_selected", "card");
                    break;

                case SuperSalePackShowOfferEvent e:
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, SuperSale, "show_purchase_form");
                    break;
                case SuperSalePaymentButtonClickEvent e:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SuperSale, "pay_selected", e.PaymentSystem);
                    break;

                case GiraffeWebPackPayPalClickEvent e:
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, WebPack, "sale_web_pack", "paypal");
                    break;

                case GiraffeWebPackFastspringClickEvent e:
                    SendGoogleAnalyticsEventOnce(GetEventKey(e), GoldPackSalesPipelineTrackingId, WebPack, "sale_web_pack", "card");
                    break;

                case LicenseServerStatusInaccessibilityEvent _:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, LicenseServerStatusInaccessibility, "host_server_changed_v2");
                    break;


                case CustomWatermarkShowBannerEvent _:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CustomWatermark, "show_banner");
                    break;

                case ReactivateKeyShowEvent _:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, ReactivateKey, "show_button");
                    break;

                case ReactivateKeySuccessEvent _:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, ReactivateKey, "show_success");
                    break;

                case ReactivateKeyFailedEvent _:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, ReactivateKey, "show_fail");
                    break;

                case YoutubeParsingSucceedEvent _:
                    SendGoogleAnalyticsEvent(FvdPremiumPackTrackingId, ParsingErrors, "YoutubeParsingSucceed");
                    break;
                // Namespace-qualified so that the case binds to the FVD event type, whose ErrorUrl
                // becomes the label.
                case Events.FVD.YoutubeParsingFailedEvent e:
                    SendGoogleAnalyticsEvent(FvdPremiumPackTrackingId, ParsingErrors, "YoutubeParsingFailed", e.ErrorUrl);
                    break;

                case MaxDownloadsCountAtSameTimeEvent e:
                    // The count becomes the label, and the category depends on a feature toggle
                    // (see SendMaxDownloadsCountEvent).
                    SendMaxDownloadsCountEvent(e.Count);
                    break;

                case CustomProductUpdaterEvent e:
                    // Category and action come straight from the event, with no label, under the
                    // updater tracking ID.
                    SendGoogleAnalyticsEvent(
                        ProductUpdaterTrackingId,
                        e.Category,
                        e.Action);
                    break;
                case ClickOnPushOfferEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        PushOffer,
                        "click_offer");
                    break;
                case CloseByCrossPushOfferEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        PushOffer,
                        "close_offer");
                    break;
                case DefaultCardPaymentLinkGeneratedEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        DDL,
                        "default_link",
                        "card");
                    break;
                case DefaultPaypalPaymentLinkGeneratedEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        DDL,
                        "default_link",
                        "paypal");
                    break;
                case DefaultPaddlePaymentLinkGeneratedEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        DDL,
                        "default_link",
                        "paddle");
                    break;
                case PaymentUrlRequestErrorEvent e:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        DDL,
                        "payment_url_request_error",
                        e.Error);
                    break;
                case GetFreeKeyButtonPressedEvent e:
                    SendGoogleAnalyticsEvent(
                        FvcPackBannedKeysTrackingId,
                        PacksBans,
                        "Get Free Key Button Pressed",
                        e.Key);
                    break;
                case FvdApplicationLaunchEvent e:
                    // Launch is the one hit that carries custom dimensions and marks a session
                    // start, so it bypasses SendGoogleAnalyticsEvent.
                    SendApplicationLaunchEvent(e);
                    break;

                case InfinitePackFastSpringOneYearClickEvent _:
                    SendGoogleAnalyticsEvent(
                        FacExperimentsTrackingId,
                        InfinitePack,
                        "pay_selected_one_year",
                        "FS");
                    break;
                case InfinitePackFastSpringUnlimitedClickEvent _:
                    SendGoogleAnalyticsEvent(
                        FacExperimentsTrackingId,
                        InfinitePack,
                        "pay_selected_unlimited",
                        "FS");
                    break;
                case InfinitePackPayPalOneYearClickEvent e:
                    // The action comes from the event itself, while the PayPal label "PP" is
                    // fixed.
                    SendGoogleAnalyticsEvent(
                        FacExperimentsTrackingId,
                        InfinitePack,
                        e.Action,
                        "PP");
                    break;
                case InfinitePackPayPalUnlimitedClickEvent e:
                    SendGoogleAnalyticsEvent(
                        FacExperimentsTrackingId,
                        InfinitePack,
                        e.Action,
                        "PP");
                    break;
                case InfinitePackShowBarrierEvent _:
                    SendGoogleAnalyticsEvent(
                        FacExperimentsTrackingId,
                        InfinitePack,
                        "show_banner");
                    break;
                case InfinitePackPurchaseFormShowEvent e:
                    // De-duplicated per wizard session, unlike the other Infinite Pack hits above.
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        FacExperimentsTrackingId,
                        InfinitePack,
                        "show_purchase_form");
                    break;

                case MegaPackPayPalOneYearClickEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "pay_selected_one_year",
                        "paypal");
                    break;
                case MegaPackPayPalUnlimitedClickEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "pay_selected_unlimited",
                        "paypal");
                    break;
                case MegaPackFastSpringOneYearClickEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "pay_selected_one_year",
                        "card");
                    break;
                case MegaPackFastSpringUnlimitedClickEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "pay_selected_unlimited",
                        "card");
                    break;
                case MegaPackPaddleOneYearClickEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "pay_selected_one_year",
                        "paddle");
                    break;
                case MegaPackPaddleUnlimitedClickEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "pay_selected_unlimited",
                        "paddle");
                    break;
                case MegaPackShowWizardEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "show_purchase_form");
                    break;
                case MegaPackShowWizardFromMenuEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "show_purchase_form",
                        "help");
                    break;
                case MegaPackShowWizardFromAdsEvent e:
                    SendGoogleAnalyticsEventOnce(
                        GetEventKey(e),
                        GoldPackSalesPipelineTrackingId,
                        MegaPack,
                        "show_purchase_form",
                        "main_window");
                    break;

                case FreeFvdForWebDownloaderApplicationLaunchEvent _:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, FvdOnlineServiceAndSoft, "soft_launch");
                    break;
                case FreeFvdForWebDownloaderApplicationCloseEvent _:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, FvdOnlineServiceAndSoft, "soft_close");
                    break;
                case FreeFvdForWebDownloaderDownloadCompleteEvent _:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, FvdOnlineServiceAndSoft, "video_download");
                    break;
                case PasteUrlEvent _:
                    // Sent only when the toggle is on, but the event still counts as handled
                    // either way.
                    if (Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>())
                    {
                        SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, FvdOnlineServiceAndSoft, "video_export");
                    }
                    break;

                case ExitOfferOpened e:
                    // Both the category and the tracking ID depend on the application. An
                    // application other than Fac or Fvd throws NotSupportedException out of Send,
                    // first from GetExitOfferGaCategory, which runs as the argument is evaluated.
                    SendGoogleAnalyticsEventForExitOffer(e.Application, GetExitOfferGaCategory(e.Application), "exit_popup_show");
                    break;
                case ExitOfferFastSpringUnlimitedClickEvent e:
                    SendGoogleAnalyticsEventForExitOffer(e.Application, GetExitOfferGaCategory(e.Application), "exit_popup_clicked_card");
                    break;
                case ExitOfferPaddleUnlimitedClickEvent e:
                    SendGoogleAnalyticsEventForExitOffer(e.Application, GetExitOfferGaCategory(e.Application), "exit_popup_clicked_paddle");
                    break;
                case ExitOfferPayPalUnlimitedClickEvent e:
                    SendGoogleAnalyticsEventForExitOffer(e.Application, GetExitOfferGaCategory(e.Application), "exit_popup_clicked_paypal");
                    break;
                case ExitOfferClosed e:
                    SendGoogleAnalyticsEventForExitOffer(e.Application, GetExitOfferGaCategory(e.Application), "exit_popup_closed");
                    break;
                case ShowPremiumConversionPurchaseFormEvent e:
                    SendGoogleAnalyticsEvent(FvdPremiumPackTrackingId, PremiumConversion, "show_purchase_form", e.PremiumFormat);
                    break;
                case FvdClickPayOnPaymentButtonEvent e:
                    // Label is built from three event fields. Pack "gold", system "paypal" and
                    // type "year" would give "fvd_pay_selected_gold_paypal_year".
                    SendGoogleAnalyticsEvent(
                        FvdPremiumPackTrackingId,
                        FvdSubscription,
                        "click",
                        $"fvd_pay_selected_{e.PackName}_{e.PaySystem}_{e.PaymentType}");
                    break;
                case FvdShowOfferEvent _:
                    SendGoogleAnalyticsEvent(
                        FvdPremiumPackTrackingId,
                        FvdSubscription,
                        "show_purchase_form",
                        "3_prices");
                    break;
                case FvdShowRemoveBrandingOfferEvent _:
                    SendGoogleAnalyticsEvent(
                        FvdPremiumPackTrackingId,
                        FvdSubscription,
                        "show_purchase_form",
                        "3_prices_remove_branding");
                    break;
                case FvdShowDiscountOfferEvent e:
                    SendGoogleAnalyticsEvent(
                        FvdPremiumPackTrackingId,
                        FvdSubscription,
                        "show_giraffe",
                        $"{e.PackName}_{e.Price}");
                    break;
                case FvdClickDiscountPayOnPaymentButtonEvent e:
                    SendGoogleAnalyticsEvent(
                        FvdPremiumPackTrackingId,
                        FvdSubscription,
                        $"sale_{e.PackName}",
                        $"fvd_pay_selected_{e.PackName}_{e.PaySystem}");
                    break;
                case PayabilityRateDeterminationEvent e:
                    // The action is the lower-cased status name, and the label is whole seconds,
                    // truncated. A status Success after 12.9 s gives action
                    // "determination_success" and label "12".
                    SendGoogleAnalyticsEvent(
                        FvcExperimentsTrackingId,
                        FvcPayabilityRate,
                        $"determination_{e.Status.ToString().ToLowerInvariant()}",
                        ((int)e.Elapsed.TotalSeconds).ToString());
                    break;

                case RemoteExperimentDeterminationEvent e:
                    // TimeSpan.Seconds is only the seconds component (0–59), so 75 seconds elapsed
                    // gives the label "15", not "75".
                    SendGoogleAnalyticsEvent(
                        FvdExperimentsTrackingId,
                        ExperimentService,
                        e.DeterminationStatus,
                        e.TimerElapsed.Seconds.ToString());
                    break;
                case ShowRemoveBrandingPopupEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        RemoveBrandingPopup,
                        "popup_show_ver2");
                    break;
                case CloseRemoveBrandingPopupEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        RemoveBrandingPopup,
                        "popup_ver2_closed");
                    break;
                case ClickRemoveBrandingOnRemoveBrandingPopupEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        RemoveBrandingPopup,
                        "popup_ver2_clicked_remove_branding");
                    break;
                case ClickContinueOnRemoveBrandingPopupEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        RemoveBrandingPopup,
                        "popup_ver2_clicked_continue");
                    break;
                case UnblockMp3PopupShowEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        ToMp3,
                        "show_mp3_popup");
                    break;
                case UnblockMp3PopupGetGoldPackClickEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        ToMp3,
                        "clicked_get_gold_mp3_popup");
                    break;
                case UnblockMp3PopupCloseEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        ToMp3,
                        "closed_mp3_popup");
                    break;
                case WebPackPopupShowEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        WebPack,
                        "show_banner");
                    break;
                case RemoveBrandingOutputConvertClickedEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        RemoveBranding,
                        "clicked_output_convert");
                    break;
                case RemoveBrandingOutputFormShownEvent _:
                    SendGoogleAnalyticsEvent(
                        GoldPackSalesPipelineTrackingId,
                        RemoveBranding,
                        "show_output_form");
                    break;
                case DonateClickedEvent _:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, Donate, "donate_clicked");
                    break;
                case FvdRemoveBrandingAttentionPopupShowEvent _:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, FvdRemoveBrandingPopup, "show_notification_popup");
                    break;
                case FvdRemoveBrandingAttentionPopupDownloadWithoutLogoClickEvent _:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, FvdRemoveBrandingPopup, "click_download_without_logo");
                    break;
                case FvdRemoveBrandingAttentionPopupContinueWithLogoClickEvent _:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, FvdRemoveBrandingPopup, "click_download_with_logo");
                    break;
                case FvdRemoveBrandingAttentionPopupPaySelectedEvent e:
                    SendGoogleAnalyticsEvent(
                        FvdExperimentsTrackingId,
                        FvdRemoveBrandingPopup,
                        "pay_selected_notification_popup",
                        $"{e.PaymentInformation}_{e.PaymentSystem}");
                    break;
                // Three FirstStartEvent types exist in the imported split-test namespaces. Each is
                // fully qualified so that each test reports under its own category, with the
                // assigned group name as label.
                case global::Analytics.Events.FVC.SplitTests.TopRightCornerLogoEvents.FirstStartEvent e:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, TopRightCornerLogo, "first_open_fvc", e.Group.GroupName);
                    break;
                case global::Analytics.Events.FVC.SplitTests.HideScrollBarOnFirstLaunch.FirstStartEvent e:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, HideScrollbarOnFirstLaunch, "first_open_fvc", e.Group.GroupName);
                    break;
                case PushNotificationShow e:
                    // Label joins notification ID and variant, so ID 7 with variant "b" gives
                    // "7_b".
                    SendGoogleAnalyticsEvent(ProductUpdaterTrackingId, "Push Notification", "show", $"{e.Id}_{e.Variant}");
                    break;
                case PushNotificationClick e:
                    SendGoogleAnalyticsEvent(ProductUpdaterTrackingId, "Push Notification", "click", $"{e.Id}_{e.Variant}");
                    break;
                case PushNotificationClose e:
                    SendGoogleAnalyticsEvent(ProductUpdaterTrackingId, "Push Notification", "close", $"{e.Id}_{e.Variant}");
                    break;

                case ShowPopup _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, EmailCollectingSoftWithCloseButton, "show_emailpopup");
                    break;

                case GoogleLogin e:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, EmailCollectingSoftWithCloseButton,
                        "Google_login", e.EmailCollected ? "with_email" : "without_email");
                    break;

                case FacebookLogin e:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, EmailCollectingSoftWithCloseButton,
                        "Facebook_login", e.EmailCollected ? "with_email" : "without_email");
                    break;

                case EmailError _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, EmailCollectingSoftWithCloseButton,
                        "email_login_error");
                    break;

                case EmailLogin _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, EmailCollectingSoftWithCloseButton,
                        "email_login");
                    break;

                case CancelPopup _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, EmailCollectingSoftWithCloseButton,
                        "click_i_dont_want_to_convert");
                    break;

                case ClosePopup _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, EmailCollectingSoftWithCloseButton,
                        "close_emailpopup");
                    break;
                case SiteIdMappedEvent e:
                    // Success or failure is encoded in the action, and no label is sent.
                    var siteMapEvent = e.Success ? "site_id_map_success" : "site_id_map_fail";
                    SendGoogleAnalyticsEvent(
                        FvcExperimentsTrackingId,
                        "Seamless Analytics",
                        siteMapEvent);
                    break;
                case global::Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents.FirstStartEvent e:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, OpenFilesInPlayer, "first_open_fvc", e.Group.GroupName);
                    break;
                case ShowConversionCompleteNotificationEvent _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, OpenFilesInPlayer, "show_conversion_complete_notification");
                    break;
                case ShowEditor _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, OpenFilesInPlayer, "show_editor");
                    break;
                case ClickRemoveLogo _:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, OpenFilesInPlayer, "click_remove_logo");
                    break;
                case PaySelectedFromEditor e:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, OpenFilesInPlayer, "pay_selected_from_editor", $"{e.PaymentInformation}_{e.PaymentSystem}");
                    break;

                default:
                    // Unknown event types are neither sent nor held. The false return tells the
                    // caller that this sender ignored them.
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Both supported applications share one category. The tracking ID is what separates them,
        /// in SendGoogleAnalyticsEventForExitOffer.
        /// </summary>
        private string GetExitOfferGaCategory(Events.KingLevel.App app)
        {
            switch (app)
            {
                case Events.KingLevel.App.Fac:
                case Events.KingLevel.App.Fvd:
                    return "Exit Popup";
                default:
                    // Any other application value is rejected rather than sent under a guessed
                    // category.
                    throw new NotSupportedException($"Unknown application {app}");
            }
        }

        /// <summary>
        /// Chooses the tracking ID by application: Fac goes to the sales pipeline property and Fvd
        /// to the premium pack property. The category is supplied by the caller.
        /// </summary>
        private void SendGoogleAnalyticsEventForExitOffer(Events.KingLevel.App app, string category, string action, string label = null)
        {
            string trackingId;
            switch (app)
            {
                case Events.KingLevel.App.Fac:
                    trackingId = GoldPackSalesPipelineTrackingId;
                    break;
                case Events.KingLevel.App.Fvd:
                    trackingId = FvdPremiumPackTrackingId;
                    break;
                default:
                    throw new NotSupportedException($"Unknown application {app}");
            }

            SendGoogleAnalyticsEvent(trackingId, category, action, label);
        }

        private void SendMaxDownloadsCountEvent(int count)
        {
            // The toggle is read at send time, so flipping it changes the category of later hits.
            // A count of 3 sends the label "3".
            string category = Configuration.IsEnabled<FreeFvdConfigToggle>()
                ? DownloadFreeVersion
                : Download;
            SendGoogleAnalyticsEvent(FvdStatTrackingId, category, "download", count.ToString());
        }

        private void SendApplicationLaunchEvent(FvdApplicationLaunchEvent fvdApplicationLaunchEvent)
        {
            // Same toggle rule as downloads: the free build reports under its own launch category.
            string category = Configuration.IsEnabled<FreeFvdConfigToggle>() ? LaunchFreeVersion : Launch;

            // The collection initializer adds to the existing CustomDimensions list in order,
            // short app name first and then version, so their positions fix which dimension index
            // each fills.
            var eventInfo = new GoogleAnalyticsEventInfo(FvdStatTrackingId, category, "Start")
            {
                CustomDimensions =
                {
                    fvdApplicationLaunchEvent.ShortAppName,
                    fvdApplicationLaunchEvent.AppVersion
                },
                SessionControl = SessionControl.Start
            };
            SendEvent(eventInfo);
        }

        private string GetCategoryForCustomWatermarkTaggedEvent(CustomWatermarkTaggedEvent @event)
        {
            if (@event.IsCustomWatermark)
            {
                return CustomWatermark;
            }
            return SalesPipeline;
        }

        /// <summary>
        /// The key is the event's full type name followed by its session ID with no separator. For
        /// a type T and session "42" it is T's full name ending in "42", so different event types
        /// in one session get different keys.
        /// </summary>
        private string GetEventKey(IWizardSessionId @event)
        {
            return @event.GetType().FullName + @event.WizardSessionId;
        }

        /// <summary>
        /// Sends the hit only if the key has not been seen, and then records the key. A later event
        /// with the same key is dropped, including after a failed POST, because the check looks
        /// only at the set.
        /// </summary>
        private void SendGoogleAnalyticsEventOnce(string eventKey, string trackingId, string category, string action, string label = null)
        {
            if (_eventHashes.Contains(eventKey))
            {
                return;
            }

            SendGoogleAnalyticsEvent(trackingId, category, action, label);
            // The key is recorded after the send has been started, not after it succeeds.
            _eventHashes.Add(eventKey);
        }

        /// <summary>
        /// Sends a primary hit under the main client ID. It returns as soon as the POST is started,
        /// and the result of the request is not examined.
        /// </summary>
        private void SendEventInternal(GoogleAnalyticsEventInfo analyticsEventInfo)
        {
            // Start becomes "start" and End becomes "end". None gives null.
            string sessionControl = analyticsEventInfo.SessionControl != SessionControl.None ? analyticsEventInfo.SessionControl.ToString().ToLower() : null;
            var content = Build.HttpContentForGoogleAnalytics
                .WithTrackingId(analyticsEventInfo.TrackingId)
                .WithClientId(_clientId)
                .WithCategory(analyticsEventInfo.Category)
                .WithAction(analyticsEventInfo.Action)
                .WithLabel(analyticsEventInfo.Label)
                .WithCustomDimensions(analyticsEventInfo.CustomDimensions)
                .WithSessionControl(sessionControl);

            // The builder's result is cast explicitly to FormUrlEncodedContent, so the request
            // body is form-urlencoded.
            var runningRequestTask = _httpClient.PostAsync(_apiUrl, (FormUrlEncodedContent)content);
            // Registered before the continuation is attached, so that even an instantly completed
            // task is removed only after it was added.
            AddRunningRequest(runningRequestTask);
            // ContinueWith runs whether the task succeeds, faults or is cancelled, so each request
            // leaves the running list exactly once.
            runningRequestTask.ContinueWith(task =>
            {
                var exception = task.IsFaulted;
                RemoveRunningRequest(runningRequestTask);
            });
        }

        /// <summary>
        /// Seamless variant: it takes the client ID explicitly and runs an optional continuation
        /// after the POST finishes, whatever its outcome. The queue drain uses this to chain sends.
        /// </summary>
        private void SendEventInternal(GoogleAnalyticsEventInfo analyticsEventInfo, string clientId, Action continuation = null)
        {
            string sessionControl = analyticsEventInfo.SessionControl != SessionControl.None ? analyticsEventInfo.SessionControl.ToString().ToLower() : null;
            var content = Build.HttpContentForGoogleAnalytics
                .WithTrackingId(analyticsEventInfo.TrackingId)
                .WithClientId(clientId)
                .WithCategory(analyticsEventInfo.Category)
                .WithAction(analyticsEventInfo.Action)
                .WithLabel(analyticsEventInfo.Label)
                .WithCustomDimensions(analyticsEventInfo.CustomDimensions)
                .WithSessionControl(sessionControl);

            var runningRequestTask = _httpClient.PostAsync(_apiUrl, (FormUrlEncodedContent)content);
            AddRunningRequest(runningRequestTask);
            // This continuation and the removal below are independent, so their relative order is
            // not fixed.
            runningRequestTask.ContinueWith(_ => continuation?.Invoke());
            runningRequestTask.ContinueWith(task =>
            {
                var exception = task.IsFaulted;
                RemoveRunningRequest(runningRequestTask);
            });
        }

        /// <summary>
        /// Every hit goes out under the main client ID, and a seamless copy is either sent or
        /// queued.
        /// </summary>
        private void SendEvent(GoogleAnalyticsEventInfo eventInfo)
        {
            SendEventInternal(eventInfo);
            // The seamless copy is built from the hit, so custom dimensions and session control on
            // the primary hit are not repeated there.
            SendSeamlessEvent(eventInfo);
        }

        private void SendSeamlessEvent(GoogleAnalyticsEventInfo eventInfo)
        {
            // The copy keeps category, action and label but goes to the single seamless tracking
            // ID, whatever property the primary hit used.
            var seamlessEvent = GoogleAnalyticsEventInfo.FromProto(eventInfo, "<SEAMLESS_TRACKING_ID>");
            // With no seamless client ID yet, copies wait in FIFO order until the property setter
            // drains them.
            if (string.IsNullOrEmpty(SeamlessClientId))
            {
                _seamlessEventsQueue.Enqueue(seamlessEvent);
                return;
            }

            // When the ID is already known, the copy goes out at once, without waiting for the
            // queue. Copies still in the queue may therefore arrive after newer ones.
            SendEventInternal(seamlessEvent, SeamlessClientId);
        }

        /// <summary>
        /// Sends one queued copy and, once its POST completes, calls itself again, so copies go out
        /// strictly one at a time until TryDequeue finds the queue empty.
        /// </summary>
        private void SendSeamlessEventsQueue()
        {
            // The concurrent queue lets this run alongside enqueues from Send without a lock. An
            // empty queue simply ends the chain.
            if (_seamlessEventsQueue.TryDequeue(out var seamlessEvent))
            {
                // The client ID is read at each step, so a later assignment through the setter
                // applies to the copies not yet sent.
                SendEventInternal(seamlessEvent, SeamlessClientId, SendSeamlessEventsQueue);
            }
        }

        /// <summary>
        /// Plain hit with no custom dimensions and no session control, sent on both the primary and
        /// the seamless path.
        /// </summary>
        private void SendGoogleAnalyticsEvent(string trackingId, string category, string action, string label = null)
        {
            SendEvent(new GoogleAnalyticsEventInfo(trackingId, category, action, label));
        }

        /// <summary>
        /// Taking the lock here means a request cannot be added while HandleApplicationShutdown is
        /// snapshotting or sending held events.
        /// </summary>
        private void AddRunningRequest(System.Threading.Tasks.Task task)
        {
            lock (_locker)
            {
                _runningRequests.Add(task);
            }
        }

        /// <summary>
        /// Called from the completion continuation, under the same lock as the shutdown snapshot.
        /// </summary>
        private void RemoveRunningRequest(System.Threading.Tasks.Task result)
        {
            lock (_locker)
            {
                // Contains guards the removal, so a task that is no longer in the list is simply
                // ignored.
                if (_runningRequests.Contains(result))
                {
                    _runningRequests.Remove(result);
                }
            }
        }
    }
}
