/*
 * Drives the mega pack sale dialog: an offer or web offer, a discount offer, payment through one
 * of two payment systems, key entry and key auto-activation after purchase. The wizard fires
 * triggers into `_stateMachine`, and the state machine calls back through the events subscribed in
 * the constructor, whose handlers show UI, send analytics and start payments. User actions arrive
 * through the explicit interface methods, which only translate clicks into triggers.
 * `_paymentInfo`, `_keyValidationResult` and `_isDiscountOffer` are shared state written by some
 * handlers and read by later ones, so their setters must run before their readers. `Start` must be
 * called to enter the first state.
 */
using System;
using System.Linq;
using Analytics;
using Common.Experiments.Tools;
using Common.Features;
using Common.Interfaces;
using Common.Models;
using Common.Tools;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Packs.Mega;
using Monetization.Payments;
using Monetization.ResultHandlers;
using Monetization.Services;
using Monetization.Services.AnalyticsSenders;
using Monetization.Services.KeyAutoActivation;
using Monetization.Services.ReactivateKey;
using Monetization.Services.WebOffer;
using SplitTesting;
using SplitTesting.Tests;
using Toolbox.UriTools;

namespace Monetization.Wizards.Mega
{
    public class MegaPackEverywhereSellingWizard:IMegaPackSellingWizard, IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IPackSellingWizardSpy, ISurveyHandler
    {
        private readonly IPack _megaPack;
        /// <summary>
        /// One id per wizard instance, sent with the form-show and per-plan click events so they
        /// can be joined across one dialog session.
        /// </summary>
        private readonly Guid _wizardSessionId = Guid.NewGuid();
        private readonly ILicenseChecker _licenseChecker;
        private readonly IMegaPackEverywhereStateMachine _stateMachine;
        private readonly IPackSaleUiService _packSaleUiService;
        private readonly IWebOfferService _webOfferService;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly IAnalytics _analytics;
        private readonly IPaymentSystem _payPalPaymentSystem;
        private readonly IPaymentSystem _fastSpringPaymentSystem;
        private readonly IPaymentSystem _paddlePaymentSystem;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IBusinessFeature _giraffeDisplayCondition;
        private readonly IOfferAnalyticsSender _offerAnalyticsSender;
        private readonly IExtendablePaymentParametersBuilder _paymentParametersBuilder;
        /// <summary>
        /// Analytics form of `_source`, computed once in the constructor and reused by every event
        /// below.
        /// </summary>
        private readonly string _purchaseFormSource;
        private readonly IDiscountOfferAnalyticsSender _discountOfferAnalyticsSender;
        private readonly IAutoActivationService _autoActivationService;
        private readonly Common.ApplicationSettings _applicationSettings;
        private readonly IPaymentSessionIdProvider _paymentSessionIdProvider;
        /// <summary>
        /// Written by each payment-opening handler; read as the fallback session id when a purchase
        /// notification carries no usable id.
        /// </summary>
        private PaymentInfo _paymentInfo;
        /// <summary>
        /// Result of the last key check made while typing; read again when the key window is
        /// closed.
        /// </summary>
        private KeyValidationResult _keyValidationResult;
        private readonly MegaPackPurchaseFormSource _source;
        private readonly IOfferwallTunnelMap _offerwallTunnelMap;
        /// <summary>
        /// Set by whichever offer was shown last and used to pick the "Giraffe Mega Pack" or "Mega
        /// Pack" name in click analytics.
        /// </summary>
        private bool _isDiscountOffer = false;

        /// <summary>
        /// A direct cast, so reading this throws InvalidCastException when the injected UI service
        /// does not implement the spy interface.
        /// </summary>
        public IPackSaleUiServiceSpy PackSaleUiService => (IPackSaleUiServiceSpy)_packSaleUiService;

        public MegaPackEverywhereSellingWizard(IPack megaPack, ILicenseChecker licenseChecker,
            IMegaPackEverywhereStateMachine stateMachine, IPackSaleUiService packSaleUiService,
            IWebOfferService webOfferService, IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IAnalytics analytics, IPaymentSystem payPalPaymentSystem, IPaymentSystem fastSpringPaymentSystem, IPaymentSystem paddlePaymentSystem,
            IReactivateKeyService reactivateKeyService, IBusinessFeature giraffeDisplayCondition,
            IOfferAnalyticsSender offerAnalyticsSender, IExtendablePaymentParametersBuilder paymentParametersBuilder,
            MegaPackPurchaseFormSource purchaseFormSource, IDiscountOfferAnalyticsSender discountOfferAnalyticsSender,
            IAutoActivationService autoActivationService,
            Common.ApplicationSettings applicationSettings,
            IPaymentSessionIdProvider paymentSessionIdProvider,
            INotifier succeededPurchaseObserver,
            IOfferwallTunnelMap offerwallTunnelMap)
        {
            _megaPack = megaPack;
            _licenseChecker = licenseChecker;
            _stateMachine = stateMachine;
            _packSaleUiService = packSaleUiService;
            _webOfferService = webOfferService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _analytics = analytics;
            _payPalPaymentSystem = payPalPaymentSystem;
            _fastSpringPaymentSystem = fastSpringPaymentSystem;
            _paddlePaymentSystem = paddlePaymentSystem;
            _offerwallTunnelMap = offerwallTunnelMap;

            // The wizard passes itself for all three arguments, so whatever these view models
            // report comes back to this object's handlers.
            _packSaleUiService.InitializeViewModels(this, 
                this, this);
            // Each state machine event maps to one handler below; the transitions themselves live
            // in the state machine, which decides which of these handlers run and in what order.
            _stateMachine.OfferShow += ShowOffer;
            _stateMachine.WebOfferShow += WebOfferShow;
            _stateMachine.DiscountOfferShow += ShowDiscountOffer;
            _stateMachine.EnterKeyShow += KeyEnter;
            _stateMachine.EnterReceivedKeyShow += EnterReceivedKey;
            _stateMachine.WaitingForKeyShow += WaitingForKey;
            _stateMachine.UrlPayPalOpening += UrlPayPalOpening;
            _stateMachine.UrlFastspringOpening += UrlFastspringOpeningForTrial;
            _stateMachine.EnterKeyTyping += KeyEnterTyping;
            _stateMachine.EnterKeyAccept += KeyEnterAccept;
            _stateMachine.SuccessDialog += ShowSuccessDialog;
            _stateMachine.EnterKeyInstalled += EnterKeyInstalled;
            _stateMachine.EnterKeyTypingClose += EnterKeyTypingClose;
            // Relayed through a lambda so the wizard's own `Completed` is read when the state
            // machine completes, and subscribers added after construction are still reached.
            _stateMachine.Completed += () => Completed?.Invoke();

            _reactivateKeyService = reactivateKeyService;
            _giraffeDisplayCondition = giraffeDisplayCondition;
            _offerAnalyticsSender = offerAnalyticsSender;
            _paymentParametersBuilder = paymentParametersBuilder;
            _source = purchaseFormSource;
            _purchaseFormSource = purchaseFormSource.ToAnalyticsString();
            _discountOfferAnalyticsSender = discountOfferAnalyticsSender;
            _autoActivationService = autoActivationService;
            _applicationSettings = applicationSettings;
            _paymentSessionIdProvider = paymentSessionIdProvider;

            // The observer is optional; without it nothing in this class starts key
            // auto-activation.
            if (succeededPurchaseObserver != null)
                succeededPurchaseObserver.Notify += PurchaseServerNotificatorOnPurchaseCompleted;
        }

        /// <summary>
        /// Runs when a purchase is reported: it starts polling for the bought key and moves the
        /// state machine to the auto-activation window.
        /// </summary>
        private void PurchaseServerNotificatorOnPurchaseCompleted(object paymentSessionObject)
        {
            try
            {
                // Subscribed before polling starts so an early result is not missed; these
                // subscriptions stay until `KeyEnter` or `EnterReceivedKey` removes them.
                _autoActivationService.KeyReceived += OnAutoActivationServiceOnKeyReceived;
                _autoActivationService.KeyReceiveFailed += OnAutoActivationServiceOnKeyReceiveFailed;

                // A non-empty string argument is parsed as the session id; anything else falls
                // back to the session of the last payment opened in this wizard.
                var paymentSessionId = paymentSessionObject is string sessionIdString && !string.IsNullOrEmpty(sessionIdString)
                    ? Guid.Parse(sessionIdString)
                    : _paymentInfo.PaymentSessionId;
        
                _autoActivationService.StartTryingToReceiveKey(paymentSessionId);
                // Polling is capped at 20 seconds, after which the service can report failure
                // through `KeyReceiveFailed`.
                _autoActivationService.StopTryingToReceiveKeyAfter(TimeSpan.FromSeconds(20));
        
                _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.KeyAutoActivationShow);
            }
            catch (Exception)
            {
                // Any exception, such as a session string that is not a GUID, leaves no handlers
                // attached and fires no trigger; the exception is swallowed.
                _autoActivationService.KeyReceived -= OnAutoActivationServiceOnKeyReceived;
                _autoActivationService.KeyReceiveFailed -= OnAutoActivationServiceOnKeyReceiveFailed;
            }
        }

        public MegaPackEverywhereSellingState State => _stateMachine.CurrentState;
        public event Action Completed;

        private void EnterKeyInstalled(object sender, KeyChangedEventArgs e)
        {
            _packSaleUiService.ShowEnterKeyInstalled(e.Key);
        }

        private void ShowSuccessDialog(object sender, EventArgs e)
        {
            _packSaleUiService.ShowSuccessDialog();
        }

        /// <summary>
        /// Activates the typed key and reports it, then moves to the success dialog before closing
        /// the key window.
        /// </summary>
        private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
        {
            _megaPack.Activate(e.Key);
            _keyActivationStatisticsSender?.SendKeyActivation(e.Key);
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.SuccessDialogShow);
            _packSaleUiService.CloseEnterKey();
        }

        private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
        {
            // Cleared first; the check is run inside a context where key entry is disabled, and
            // its result is then given to the reactivation service before the UI shows it.
            _keyValidationResult = null;
            _packSaleUiService.ExecuteInDisabledKeyEnterContext(() =>
            {
                _keyValidationResult = _licenseChecker.CheckKey(e.Key, true);
            });
            _reactivateKeyService.HandleKeyValidationResult(_keyValidationResult);
            _packSaleUiService.ApplyKeyValidationResult(_keyValidationResult);
        }

        /// <summary>
        /// Each click makes a fresh random payment session id, so two clicks produce two unrelated
        /// sessions; the tunnel is copied from the map at this moment.
        /// </summary>
        private void UrlPayPalOpening(OfferAcceptedEventArgs offerAcceptedEventArgs, bool fromDiscount)
        {
            // PayPal path: the analytics events carry the same session id as the payment, then the
            // state machine is told the URL was opened.
            _paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer, _source) {Tunnel = _offerwallTunnelMap.Tunnel};
            SendAnalyticsOnPaypalButtonClicked(offerAcceptedEventArgs, fromDiscount, _paymentInfo.PaymentSessionId);
            _payPalPaymentSystem.Pay(_paymentInfo);
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.UrlOpened);
        }

        private void UrlFastspringOpeningForTrial(OfferAcceptedEventArgs offerAcceptedEventArgs, bool fromDiscount)
        {
            // With a session id provider the id comes from it; without one a random GUID is used,
            // as in the PayPal path.
            _paymentInfo = _paymentSessionIdProvider == null
                ? new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer, _source)
                : new PaymentInfo(_paymentSessionIdProvider, offerAcceptedEventArgs.Offer, _source);
            _paymentInfo.Tunnel = _offerwallTunnelMap.Tunnel;

            // Only in the Disabled group of the web offer split test is "offer_type" touched:
            // removed when coming from the discount offer state, otherwise set to "desktop"; in
            // every other case the builder keeps whatever it held.
            if (SplitTests.Get<WebOfferSplitTest>().AddedAndRolledWith(SplitTesting.Tests.WebOfferSplitTest.Groups.Disabled))
            {
                if (_stateMachine.CurrentState == MegaPackEverywhereSellingState.OpenFastSpringUrlFromDiscount)
                    _paymentParametersBuilder.RemoveAdditionalParameter("offer_type");
                else
                    _paymentParametersBuilder.SetAdditionalParameter("offer_type", "desktop");
            }
            
            SendAnalyticsOnFastspringButtonClicked(offerAcceptedEventArgs, fromDiscount, _paymentInfo.PaymentSessionId);
            _fastSpringPaymentSystem.Pay(_paymentInfo);
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.UrlOpened);
        }

        /// <summary>
        /// Manual key entry: auto-activation handlers are detached first so a late key from polling
        /// no longer fires triggers once the user is typing a key.
        /// </summary>
        private void KeyEnter(object sender, EventArgs e)
        {
            _autoActivationService.KeyReceived -= OnAutoActivationServiceOnKeyReceived;
            _autoActivationService.KeyReceiveFailed -= OnAutoActivationServiceOnKeyReceiveFailed;
            
            _analytics.HandleEvent(new Analytics.Events.FVC.ShowInsertKeyWindowEvent());
            _packSaleUiService.ShowEnterKey();
        }

        /// <summary>
        /// Shown after `KeyRetrievedSuccessfully`; the key is read back from the service, and
        /// handlers are detached so a later failure report cannot fire another trigger.
        /// </summary>
        private void EnterReceivedKey(object sender, EventArgs e)
        {
            _autoActivationService.KeyReceived -= OnAutoActivationServiceOnKeyReceived;
            _autoActivationService.KeyReceiveFailed -= OnAutoActivationServiceOnKeyReceiveFailed;

            _analytics.HandleEvent(new Analytics.Events.FVC.KeyActivationSuccessWindowShowEvent(_autoActivationService.Key));
            _packSaleUiService.ShowReceivedKey(_autoActivationService.Key);
        }
        
        private void WaitingForKey(object sender, EventArgs e)
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.KeyActivationLoadingWindowShowEvent());
            _packSaleUiService.ShowWaitingKey();
        }

        private void OnAutoActivationServiceOnKeyReceiveFailed()
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.KeyRetrievalFailed);
        }

        private void OnAutoActivationServiceOnKeyReceived(string key)
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.KeyRetrievedSuccessfully);
        }

        private void ShowOffer(object sender, EventArgs e)
        {
            // Reset because a discount offer shown earlier may have set it; payment parameters are
            // set before the offer appears so any payment started from it carries them.
            _isDiscountOffer = false;
            SetAdditionalParameterToPaymentAnalyticsData();
            SendShowOfferEvent(PackType.Mega.ToString());
            _packSaleUiService.ShowOffer();
        }
        
        private void WebOfferShow(object sender, EventArgs e)
        {
            _isDiscountOffer = false;
            SetAdditionalParameterToPaymentAnalyticsData();
            _webOfferService.ShowOffer();
        }

        /// <summary>
        /// Records in application settings that the survey was shown, so the flag persists beyond
        /// this wizard.
        /// </summary>
        private void SurveyShownHandler()
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.ShowSurveyAfterOfferEvent());
            _packSaleUiService.ShowSurveyAfterOffer();
            _applicationSettings.IsSurveyAlreadyShown = true;
        }

        private void CloseSurveyClickedHandler()
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.CloseSurveyButtonClickedEvent());
            // Closing the survey hands control back to the state machine instead of ending the
            // wizard directly.
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.ContinueSurveyHandling);
        }

        private void ShowDiscountOffer(object sender, EventArgs e)
        {
            // When the discount offer does not apply, the call behaves exactly like a close click,
            // firing `CloseClicked`.
            if (_giraffeDisplayCondition.IsApplicable())
            {
                _isDiscountOffer = true;
                SendShowDiscountOfferEvent(PackType.Mega.ToString());
                _packSaleUiService.ShowDiscountOffer();
            }
            else
                HandleClose();
        }

        private void EnterKeyTypingClose(object sender, EventArgs e)
        {
            // Only a key that passed validation produces the "closed with key" event.
            if (_keyValidationResult.CanAcceptKey)
            {
                _analytics.HandleEvent(new Analytics.Events.FVC.InsertKeyWindowWithKeyClosedEvent());
            }
        }

        public void HandleClose()
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.CloseClicked);
        }

        /// <summary>
        /// Entry point. An installed pack goes straight to the installed-key window with its
        /// current key; otherwise the web offer is chosen when its split test is in the Enabled
        /// group and the source qualifies, and the regular offer in every other case.
        /// </summary>
        public void Start()
        {
            if (_megaPack.IsInstalled)
            {
                _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.EnterKeyInstalledShow, _megaPack.GetLicense().Key);
                return;
            }

            if (SplitTests.Get<WebOfferSplitTest>().AddedAndRolledWith(SplitTesting.Tests.WebOfferSplitTest.Groups.Enabled)
                && IsSuitableSourceForWebOffer(_source))
            {
                _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.WebOfferShow);
                return;
            }

            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.OfferShow);
        }

        /// <summary>
        /// Membership test against a fixed set of ten source values; any other value, including
        /// ones not defined by the enum, leads to the regular offer.
        /// </summary>
        private bool IsSuitableSourceForWebOffer(MegaPackPurchaseFormSource source)
        {
            return new[]
            {
                (MegaPackPurchaseFormSource)1,
                (MegaPackPurchaseFormSource)0,
                (MegaPackPurchaseFormSource)6,
                (MegaPackPurchaseFormSource)2,
                (MegaPackPurchaseFormSource)15,
                (MegaPackPurchaseFormSource)10,
                (MegaPackPurchaseFormSource)4,
                (MegaPackPurchaseFormSource)19,
                (MegaPackPurchaseFormSource)13,
                (MegaPackPurchaseFormSource)20
            }.Contains(source);
        }

        /// <summary>
        /// The click event is sent only when the StayOpenThreePriceOfferV2 split test was added;
        /// the trigger is fired either way.
        /// </summary>
        void IOfferResultHandler.HandleAlreadyHaveKey()
        {
            if (SplitTests.WasAdded<StayOpenThreePriceOfferV2SplitTest>())
            {
                var wizardName = _isDiscountOffer ? "Giraffe Mega Pack" : "Mega Pack";
                _analytics.HandleEvent(new Analytics.Events.FVC.ClickAlreadyHaveKeyButtonEvent(wizardName, _purchaseFormSource, _offerwallTunnelMap.Tunnel.ToAnalyticString()));
            }
            
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.OfferAlreadyHaveKeyClicked);
        }

        void IOfferResultHandler.HandlePayWithPayPal(IOffer offer)
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.OfferPayPalButtonClicked, offer);
        }

        /// <summary>
        /// Card payment and the price-based purchase below fire the same trigger, so both take the
        /// FastSpring path.
        /// </summary>
        void IOfferResultHandler.HandlePayWithCard(IOffer offer)
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked, offer);
        }

        void IMegaPackSellingWizard.HandlePayFromPrice(IOffer offer)
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked, offer);
        }

        void ICloseHandler.HandleClose()
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.CloseClicked);
        }

        void ISurveyHandler.HandleOk()
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.SurveyOkClicked);
        }

        void IEnterKeyResultHandler.HandleKeyChanged(string key)
        {
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping, key);
        }

        /// <summary>
        /// The analytics event differs for a key that arrived by auto-activation and one typed by
        /// hand, and it is sent before the trigger so it precedes the success dialog.
        /// </summary>
        void IEnterKeyResultHandler.HandleEnteredKeyAccept(string key)
        {
            if (_stateMachine.HasKeyBeenActivatedAutomatically())
                _analytics.HandleEvent(new Analytics.Events.FVC.KeyActivationSuccessWindowClickEvent());
            else
                _analytics.HandleEvent(new Analytics.Events.FVC.InsertKeyWindowWithKeyEvent(key));
            
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.EnterKeyAccept, key);
        }

        /// <summary>
        /// Same split-test gating and name choice as the already-have-key handler.
        /// </summary>
        void IEnterKeyResultHandler.HandleGetKeyLink()
        {
            if (SplitTests.WasAdded<StayOpenThreePriceOfferV2SplitTest>())
            {
                var wizardName = _isDiscountOffer ? "Giraffe Mega Pack" : "Mega Pack";
                _analytics.HandleEvent(new Analytics.Events.FVC.ClickBuyTheKeyEvent(wizardName, _purchaseFormSource, _offerwallTunnelMap.Tunnel.ToAnalyticString()));
            }
            
            _stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.EnterKeyGetKey);
        }

        /// <summary>
        /// On a successful reactivation the key is activated and the window closed without firing
        /// any trigger, so unlike `KeyEnterAccept` no success dialog is shown.
        /// </summary>
        public void HandleReactivateKeyLink(string key)
        {
            if (_reactivateKeyService.TryReactivateKey(key))
            {
                _megaPack.Activate(key);
                _keyActivationStatisticsSender?.SendKeyActivation(key);
                _packSaleUiService.CloseEnterKey();
            }
        }

        public void HandleGetFreeKeyLink(string key)
        {
            throw new NotSupportedException();
        }

        private void SendShowOfferEvent(string packName)
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.ShowPackOfferEvent("Mega Pack", false, _purchaseFormSource, _offerwallTunnelMap.Tunnel.ToAnalyticString()));
        }

        /// <summary>
        /// Sends three events: the shared show event under the discount name, a form event tied to
        /// `_wizardSessionId`, and one through the discount sender with no extra data.
        /// </summary>
        private void SendShowDiscountOfferEvent(string packName)
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.ShowPackOfferEvent("Giraffe Mega Pack",
                false, _purchaseFormSource, _offerwallTunnelMap.Tunnel.ToAnalyticString()));
            _analytics.HandleEvent(new Analytics.Events.FVC.GiraffeGoldPackShowFormEvent(_wizardSessionId));
            _discountOfferAnalyticsSender.SendShowDiscountOfferEvent(packName, null);
        }
        
        /// <summary>
        /// Only Yearly and LifeTime offers get a per-plan event; other types get just the generic
        /// click and pay-selected events, where the type is sent as `ToString()`.
        /// </summary>
        private void SendAnalyticsOnPaypalButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs, bool fromDiscount, Guid paymentSessionId)
        {
            switch (offerAcceptedEventArgs.Offer.Type)
            {
                case OfferType.Yearly:
                    _analytics.HandleEvent(new Analytics.Events.FVC.MegaPackPayPalOneYearClickEvent(_wizardSessionId));
                    break;
                case OfferType.LifeTime:
                    _analytics.HandleEvent(new Analytics.Events.FVC.MegaPackPayPalUnlimitedClickEvent(_wizardSessionId));
                    break;
            }

            // `fromDiscount` comes from the state machine, so the name reflects where the click
            // came from rather than `_isDiscountOffer`.
            var wizardName = fromDiscount ? "Giraffe Mega Pack" : "Mega Pack";
            
            _analytics.HandleEvent(new Analytics.Events.FVC.ClickPaymentButtonEvent(wizardName, "PP",
                offerAcceptedEventArgs.Offer.Type.ToString(), paymentSessionId, _purchaseFormSource, _offerwallTunnelMap.Tunnel.ToAnalyticString()));
            _offerAnalyticsSender.SendPaySelectedEvent(offerAcceptedEventArgs.Offer, "paypal", _purchaseFormSource);
        }

        /// <summary>
        /// Mirrors the PayPal method, except the generic click event sends the offer type through
        /// `ToUserBehaviorAnalyticsString()` rather than `ToString()`.
        /// </summary>
        private void SendAnalyticsOnFastspringButtonClicked(OfferAcceptedEventArgs offerAcceptedEventArgs, bool fromDiscount, Guid paymentSessionId)
        {
            switch (offerAcceptedEventArgs.Offer.Type)
            {
                case OfferType.Yearly:
                    _analytics.HandleEvent(new Analytics.Events.FVC.MegaPackFastSpringOneYearClickEvent(_wizardSessionId));
                    break;
                case OfferType.LifeTime:
                    _analytics.HandleEvent(new Analytics.Events.FVC.MegaPackFastSpringUnlimitedClickEvent(_wizardSessionId));
                    break;
            }

            var wizardName = fromDiscount ? "Giraffe Mega Pack" : "Mega Pack";
            
            _analytics.HandleEvent(new Analytics.Events.FVC.ClickPaymentButtonEvent(wizardName, "FS",
                offerAcceptedEventArgs.Offer.Type.ToUserBehaviorAnalyticsString(), paymentSessionId, _purchaseFormSource, _offerwallTunnelMap.Tunnel.ToAnalyticString()));
            _offerAnalyticsSender.SendPaySelectedEvent(offerAcceptedEventArgs.Offer, "fastspring", _purchaseFormSource);
        }

        /// <summary>
        /// Stores the form source and tunnel on the shared payment parameter builder; both offer
        /// handlers call it, so a payment started afterwards carries these values.
        /// </summary>
        private void SetAdditionalParameterToPaymentAnalyticsData()
        {
            _paymentParametersBuilder.SetAdditionalParameter("fvc_mega_pack_from", _purchaseFormSource);
            _paymentParametersBuilder.SetAdditionalParameter("features", _offerwallTunnelMap.Tunnel.ToAnalyticString());
        }
    }
}
