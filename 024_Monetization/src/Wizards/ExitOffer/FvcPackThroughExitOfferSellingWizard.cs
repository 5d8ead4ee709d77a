/*
 * Runs an exit-offer flow in which the user either buys a pack or enters a key for it. A state
 * machine decides each step: this class reacts to the machine's state events by showing UI,
 * starting a payment or activating a key. User actions arrive through the handler methods, are
 * usually logged to analytics, and are turned into state-machine triggers. Opening a payment
 * stores a PaymentInfo with a fresh session id. A later purchase notification uses that id to poll
 * for an automatically issued key for up to 20 seconds. Start begins the flow and does nothing if
 * the pack is already installed.
 */
using System;
using Analytics;
using Analytics.Events.FVC;
using Common.Experiments.Tools;
using Common.Interfaces;
using Common.Tools;
using Common.Tools.License;
using SplitTesting;
using SplitTesting.Tests;
using Monetization.Packs;
using Monetization.Packs.ExitOffer;
using Monetization.Payments;
using Monetization.ResultHandlers;
using Monetization.Services.KeyAutoActivation;
using Monetization.Services.KingLevel;
using Monetization.Services.ReactivateKey;
using Common.Models;


namespace Monetization.Wizards.ExitOffer
{
    /// <summary>
    /// The UI service receives this same instance twice during construction, so clicks in its view
    /// models come back into the Handle methods below.
    /// </summary>
    public class FvcPackThroughExitOfferSellingWizard : IPackThroughExitOfferSellingWizard,
        IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IPackThroughExitOfferSellingWizardSpy
    {
        private readonly IPack _sellingPack;
        private readonly IAnalytics _analytics;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IExitOfferSaleStateMachine _stateMachine;
        private readonly IExitOfferSaleUiService _packSaleUiService;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly IPaymentSystem _payPalPaymentSystem;
        private readonly IPaymentSystem _fastSpringPaymentSystem;
        private readonly IPaymentSystem _paddlePaymentSystem;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IExitOfferEventsFactory _exitOfferEventsFactory;
        private readonly IExtendablePaymentParametersBuilder _paymentParametersBuilder;
        private readonly IAutoActivationService _autoActivationService;
        private readonly IOfferwallTunnelMap _offerwallTunnelMap;
        /// <summary>
        /// Null until a payment button path runs; the purchase-notification handler reads its
        /// session id, so auto-activation depends on a payment having been opened first in this
        /// wizard.
        /// </summary>
        private PaymentInfo _paymentInfo;
        /// <summary>
        /// Holds the result for the most recently typed key; it stays null until the first
        /// EnterKeyTyping event.
        /// </summary>
        private KeyValidationResult _keyValidationResult;
        /// <summary>
        /// A single fixed source value that is reused in payment records, click analytics and the
        /// extra payment parameters.
        /// </summary>
        private readonly MegaPackPurchaseFormSource _megaPackPurchaseFormSource = MegaPackPurchaseFormSource.BannerOffer;
        public event Action Completed;
        public event Action OfferDeclined;
        public event Action OfferAccepted;
        
        public FvcPackThroughExitOfferSellingWizard(IPack sellingPack, IAnalytics analytics, ILicenseChecker licenseChecker, IExitOfferSaleStateMachine stateMachine,
            IExitOfferSaleUiService packSaleUiService, IKeyActivationStatisticsSender keyActivationStatisticsSender, IPaymentSystem payPalPaymentSystem,
            IPaymentSystem fastSpringPaymentSystem, IPaymentSystem paddlePaymentSystem, IReactivateKeyService reactivateKeyService,
            IExitOfferEventsFactory exitOfferEventsFactory, IExtendablePaymentParametersBuilder paymentParametersBuilder, 
            IAutoActivationService autoActivationService, INotifier succeededPurchaseObserver, IOfferwallTunnelMap offerwallTunnelMap)
        {
            _sellingPack = sellingPack;
            _analytics = analytics;
            _licenseChecker = licenseChecker;
            _stateMachine = stateMachine;
            _packSaleUiService = packSaleUiService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _payPalPaymentSystem = payPalPaymentSystem;
            _fastSpringPaymentSystem = fastSpringPaymentSystem;
            _paddlePaymentSystem = paddlePaymentSystem;
            
            // This call comes before the state-machine subscriptions, so the view models can
            // already route clicks back to this instance.
            _packSaleUiService.InitializeViewModels(this, this);

            // Each state the machine enters raises one of these events, and the matching handler
            // performs that state's side effects; Completed and OfferDeclined are simply forwarded
            // to this wizard's own events.
            _stateMachine.OfferShow += ShowOffer;
            _stateMachine.EnterKeyShow += KeyEnter;
            _stateMachine.UrlPayPalOpening += UrlPayPalOpening;
            _stateMachine.UrlFastspringOpening += UrlOpening;
            _stateMachine.EnterReceivedKeyShow += EnterReceivedKey;
            _stateMachine.WaitingForKeyShow += WaitingForKey;
            _stateMachine.EnterKeyTyping += KeyEnterTyping;
            _stateMachine.EnterKeyAccept += KeyEnterAccept;
            _stateMachine.SuccessDialog += ShowSuccessDialog;
            _stateMachine.EnterKeyInstalled += EnterKeyInstalled;
            _stateMachine.Completed += () => Completed?.Invoke();
            _stateMachine.OfferDeclined += () => OfferDeclined?.Invoke();
            _stateMachine.EnterKeyTypingClose += EnterKeyTypingClose;

            _reactivateKeyService = reactivateKeyService;
            _exitOfferEventsFactory = exitOfferEventsFactory;
            _paymentParametersBuilder = paymentParametersBuilder;
            _autoActivationService = autoActivationService;

            _offerwallTunnelMap = offerwallTunnelMap;

            // The notifier is optional; without it, no purchase notification ever starts key
            // auto-activation.
            if (succeededPurchaseObserver != null)
            {
                succeededPurchaseObserver.Notify += PurchaseServerNotificatorOnPurchaseCompleted;
            }
        }

        /// <summary>
        /// The argument is ignored because the session id comes from _paymentInfo. The method
        /// subscribes to key results, starts polling, caps polling at 20 seconds and then moves the
        /// machine to the auto-activation state. If any step throws, for example because
        /// _paymentInfo is still null, both subscriptions are removed, the exception is swallowed
        /// and no trigger is fired.
        /// </summary>
        private void PurchaseServerNotificatorOnPurchaseCompleted(object paymentSessionIdObject)
        {
            try
            {
                _autoActivationService.KeyReceived += OnAutoActivationServiceOnKeyReceived;
                _autoActivationService.KeyReceiveFailed += OnAutoActivationServiceOnKeyReceiveFailed;
                _autoActivationService.StartTryingToReceiveKey(_paymentInfo.PaymentSessionId);
                _autoActivationService.StopTryingToReceiveKeyAfter(TimeSpan.FromSeconds(20));
                _stateMachine.Fire(ExitOfferStateMachineTrigger.KeyAutoActivationShow);
            }
            catch (Exception)
            {
                _autoActivationService.KeyReceived -= OnAutoActivationServiceOnKeyReceived;
                _autoActivationService.KeyReceiveFailed -= OnAutoActivationServiceOnKeyReceiveFailed;
            }
        }

        public ExitOfferSellingState State => _stateMachine.CurrentState;
        
        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException if the injected service does
        /// not also implement the spy interface.
        /// </summary>
        public IExitOfferSaleUiServiceSpy PackSaleUiService => (IExitOfferSaleUiServiceSpy)_packSaleUiService;
        
        public void HandleClose()
        {
            // The close is logged before the trigger fires, so the analytics event comes ahead of
            // any side effects from the state change.
            _analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelClosedEvent());
            _stateMachine.Fire(ExitOfferStateMachineTrigger.CloseClicked);
        }

        public void HandleAlreadyHaveKey()
        {
            // The click is logged only when this split test was added; the trigger below fires in
            // either case.
            if (SplitTests.WasAdded<StayOpenThreePriceOfferV2SplitTest>())
            {
                _analytics.HandleEvent(new ClickAlreadyHaveKeyButtonEvent("Exit Offer Mega Pack",
                    _megaPackPurchaseFormSource.ToAnalyticsString(), _offerwallTunnelMap.Tunnel.ToAnalyticString()));
            }
            
            _stateMachine.Fire(ExitOfferStateMachineTrigger.OfferAlreadyHaveKeyClicked);
        }

        public void HandlePayWithPayPal(IOffer offer)
        {
            _stateMachine.Fire(ExitOfferStateMachineTrigger.OfferPayPalButtonClicked, offer);
        }

        public void HandlePayWithCard(IOffer offer)
        {
            _stateMachine.Fire(ExitOfferStateMachineTrigger.OfferFastSpringButtonClicked, offer);
        }

        public void HandleKeyChanged(string key)
        {
            _stateMachine.Fire(ExitOfferStateMachineTrigger.EnterKeyTyping, key);
        }

        public void HandleEnteredKeyAccept(string key)
        {
            // The same accept button is reported as a success-window click when the key came from
            // auto-activation, and otherwise as a typed-key submit.
            if (_stateMachine.HasKeyBeenActivatedAutomatically())
            {
                _analytics.HandleEvent(new KeyActivationSuccessWindowClickEvent());
            }
            else
            {
                _analytics.HandleEvent(new InsertKeyWindowWithKeyEvent(key));
            }
            _stateMachine.Fire(ExitOfferStateMachineTrigger.EnterKeyAccept, key);
        }

        public void HandleGetKeyLink()
        {
            if (SplitTests.WasAdded<StayOpenThreePriceOfferV2SplitTest>())
            {
                _analytics.HandleEvent(new ClickBuyTheKeyEvent("Exit Offer Mega Pack",
                    _megaPackPurchaseFormSource.ToAnalyticsString(), _offerwallTunnelMap.Tunnel.ToAnalyticString()));
            }
            
            _stateMachine.Fire(ExitOfferStateMachineTrigger.EnterKeyGetKey);
        }

        public void HandleReactivateKeyLink(string key)
        {
            // This path goes around the state machine: on successful reactivation it activates the
            // pack directly, sends statistics if a sender was given and closes the key window. On
            // failure nothing happens.
            if (_reactivateKeyService.TryReactivateKey(key))
            {
                _sellingPack.Activate(key);
                _keyActivationStatisticsSender?.SendKeyActivation(key);
                _packSaleUiService.CloseEnterKey();
            }
        }

        public void HandleGetFreeKeyLink(string key)
        {
            throw new NotSupportedException();
        }

        public void Start()
        {
            //Starting only if pack is not installed.
            if (!_sellingPack.IsInstalled)
            {
                _analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelOpenedEvent());
                _stateMachine.Fire(ExitOfferStateMachineTrigger.OfferShow);
            }
        }

        private void ShowOffer(object sender, EventArgs e)
        {
            // Extra payment parameters are set every time the offer is shown, before any payment
            // button can be pressed, so both payment paths carry them.
            SetAdditionalParameterToPaymentAnalyticsData();
            _packSaleUiService.ShowOffer();
        }
        
        private void KeyEnter(object sender, EventArgs e)
        {
            // Detaching here means a late auto-activation result can no longer fire triggers once
            // the user is in manual key entry.
            _autoActivationService.KeyReceived -= OnAutoActivationServiceOnKeyReceived;
            _autoActivationService.KeyReceiveFailed -= OnAutoActivationServiceOnKeyReceiveFailed;
            _analytics.HandleEvent(new ShowInsertKeyWindowEvent());
            _packSaleUiService.ShowEnterKey();
        }
        
        private void UrlPayPalOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs) // Pay with PayPal button clicked
        {
            OfferAccepted?.Invoke();
            // Each click creates a new session id, so a second payment attempt replaces
            // _paymentInfo, and any later auto-activation polls the newest session.
            _paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer, _megaPackPurchaseFormSource)
            {
                Tunnel = _offerwallTunnelMap.Tunnel
            };
            _payPalPaymentSystem.Pay(_paymentInfo);
            _analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelPayPalUnlimitedClickEvent());
            
            // Any tunnel other than Control is reported as OfferWall.
            string offerwallTunnel = _offerwallTunnelMap.Tunnel == OfferwallTunnel.Control
                ? OfferwallTunnel.Control.ToAnalyticString()
                : OfferwallTunnel.OfferWall.ToAnalyticString();
            
            _analytics.HandleEvent(new ClickPaymentButtonEvent("Exit Offer Mega Pack", "PP", offerAcceptedEventArgs.Offer.Type.ToString(),
                _paymentInfo.PaymentSessionId, _megaPackPurchaseFormSource.ToAnalyticsString(), offerwallTunnel));
            // This trigger fires last, after the payment and analytics calls, so _paymentInfo is
            // already set when the next state runs.
            _stateMachine.Fire(ExitOfferStateMachineTrigger.UrlOpened);
        }
        
        private void UrlOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            OfferAccepted?.Invoke();
            // Mirrors the PayPal path, but here the click event is logged before the payment
            // starts rather than after it.
            _paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer, _megaPackPurchaseFormSource)
            {
                Tunnel = _offerwallTunnelMap.Tunnel
            };
            
            string eventName = "Exit Offer Mega Pack";
            string offerwallTunnel = _offerwallTunnelMap.Tunnel == OfferwallTunnel.Control
                ? OfferwallTunnel.Control.ToAnalyticString()
                : OfferwallTunnel.OfferWall.ToAnalyticString();
            
            _analytics.HandleEvent(new ClickPaymentButtonEvent(eventName, "FS", offerAcceptedEventArgs.Offer.Type.ToString(), _paymentInfo.PaymentSessionId,
                _megaPackPurchaseFormSource.ToAnalyticsString(), offerwallTunnel));

            UrlFastspringOpeningInternal(_paymentInfo);

            _stateMachine.Fire(ExitOfferStateMachineTrigger.UrlOpened);
        }

        private void UrlFastspringOpeningInternal(PaymentInfo paymentInfo)
        {
            // Pays with the stored _paymentInfo that UrlOpening has just set, then logs the click.
            _fastSpringPaymentSystem.Pay(_paymentInfo);
            _analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelFastSpringUnlimitedClickEvent());
        }

        private bool IsUnlimitedProduct()
        {
            return _paymentInfo.Offer.Product == Products.TwoYearsUnlimited
                || _paymentInfo.Offer.Product == Products.TwoYearsUnlimitedDiscounted
                || _paymentInfo.Offer.Product == Products.TwoYearsUnlimitedMega
                || _paymentInfo.Offer.Product == Products.TwoYearsUnlimitedMostPopular
                || _paymentInfo.Offer.Product == Products.LifetimeDiscounted;
        }
        
        private void OnInAppSuccessfulPaymentDetectorOnSuccessfulPaymentDetectedEvent()
        {
            _analytics.HandleEvent(new KeyActivationProcessStartedEvent());
            _autoActivationService.StartTryingToReceiveKey(_paymentInfo.PaymentSessionId);
        }
        
        private void EnterReceivedKey(object sender, EventArgs e)
        {
            // Listeners are detached first so that a further result cannot fire triggers again;
            // the key shown is read back from the service.
            _autoActivationService.KeyReceived -= OnAutoActivationServiceOnKeyReceived;
            _autoActivationService.KeyReceiveFailed -= OnAutoActivationServiceOnKeyReceiveFailed;
            _analytics.HandleEvent(new KeyActivationSuccessWindowShowEvent(_autoActivationService.Key));
            _packSaleUiService.ShowReceivedKey(_autoActivationService.Key);
        }
        
        private void WaitingForKey(object sender, EventArgs e)
        {
            _analytics.HandleEvent(new KeyActivationLoadingWindowShowEvent());
            _packSaleUiService.ShowWaitingKey();
        }

        private void OnAutoActivationServiceOnKeyReceiveFailed()
        {
            _stateMachine.Fire(ExitOfferStateMachineTrigger.KeyRetrievalFailed);
        }

        /// <summary>
        /// The key is not forwarded; EnterReceivedKey reads it from the auto-activation service
        /// instead.
        /// </summary>
        private void OnAutoActivationServiceOnKeyReceived(string key)
        {
            _stateMachine.Fire(ExitOfferStateMachineTrigger.KeyRetrievedSuccessfully);
        }
        
        private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
        {
            // Validation runs on every keystroke. The stored result is also used by
            // EnterKeyTypingClose, and the reactivation service and UI receive the same result.
            _keyValidationResult = _licenseChecker.CheckKey(e.Key, true);

            _reactivateKeyService.HandleKeyValidationResult(_keyValidationResult);

            _packSaleUiService.ApplyKeyValidationResult(_keyValidationResult);
        }
        
        private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
        {
            // Activation and statistics come before the success-dialog trigger, so the dialog
            // follows activation; the key window is closed only after the trigger.
            _sellingPack.Activate(e.Key);
            _keyActivationStatisticsSender?.SendKeyActivation(e.Key);
            _stateMachine.Fire(ExitOfferStateMachineTrigger.SuccessDialogShow);
            _packSaleUiService.CloseEnterKey();
        }

        private void ShowSuccessDialog(object sender, EventArgs e)
        {
            _packSaleUiService.ShowSuccessDialog();
        }

        private void EnterKeyInstalled(object sender, KeyChangedEventArgs e)
        {
            _packSaleUiService.ShowEnterKeyInstalled(e.Key);
        }

        private void SetAdditionalParameterToPaymentAnalyticsData()
        {
            // Keys are fixed names; the values are the form source and the current tunnel, read at
            // the moment the offer is shown.
            _paymentParametersBuilder.SetAdditionalParameter("fvc_mega_pack_from",
                _megaPackPurchaseFormSource.ToAnalyticsString());
            _paymentParametersBuilder.SetAdditionalParameter("features",
                _offerwallTunnelMap.Tunnel.ToAnalyticString());
        }

        private void EnterKeyTypingClose(object sender, EventArgs e)
        {
            // A close with a key is logged only when the last typed key could be accepted.
            if (_keyValidationResult.CanAcceptKey)
            {
                _analytics.HandleEvent(new InsertKeyWindowWithKeyClosedEvent());
            }
        }
    }
}
