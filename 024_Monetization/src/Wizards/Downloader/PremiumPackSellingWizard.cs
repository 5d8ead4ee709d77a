/*
 * Runs one premium pack sale as a loop between user actions and a state machine. Handler interface
 * methods called from the UI service's view models turn clicks and typed keys into triggers. The
 * state machine answers with events, which are handled here by showing views through the UI
 * service, validating and activating keys, starting PayPal or FastSpring payments, and sending
 * analytics. Start picks the entry state from whether the pack is installed. Payment parameters
 * added during the flow, for the barrier origin and the attention popup, are removed when the
 * state machine completes.
 */
namespace Monetization.Wizards.Downloader
{
    using Common.Features;
    using Common.DravotoDialogs;
    using Common.Models;
    using Common.Services;
    using Common.Tools;
    using Common.Tools.License;
    using Analytics;
    using Analytics.Events;
    using Analytics.Events.FVC;
    using Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup;
    using Analytics.Events.FVD.PremiumPack;
    using Packs;
    using Packs.Downloader;
    using Model;
    using Payments;
    using Resources;
    using Services;
    using ResultHandlers;
    using Services.ReactivateKey;
    using Services.TextProviders;
    using Services.TextProviders.PackFeatures;
    using Services.TextProviders.PackForms;
    using ViewModels;
    using System;
    using System.Globalization;
    using Toggling;
    using Toolbox.UriTools;
    /// <summary>
    /// Implements the handler interfaces itself, so the view models created by the UI service call
    /// back into this object. Most callbacks only fire a trigger, and the real work happens in the
    /// state machine event handlers below.
    /// </summary>
    public class PremiumPackSellingWizard : IPremiumPackSellingWizard, IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IBarrierHandler, IGiftHandler, IPackSellingWizardSpy, ISurveyHandler
    {
        /// <summary>
        /// Payment parameter key that is set to from_barrier when the barrier is shown, and removed
        /// on completion.
        /// </summary>
        private const string FvdPremiumPackSalesPipelineString = "fvd_premium_pack_sales_pipeline";
        /// <summary>
        /// Payment parameter key that is set to notification_popup when a RemoveBranding offer
        /// comes from the attention popup, and removed on completion.
        /// </summary>
        private const string FvdRemoveBrandingAttentionPopupSalesPipeline = "fvd_RB_from";


        private readonly IPack _premiumPack;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IPremiumPackStateMachine _stateMachine;
        private readonly IPackSaleUiService _packSaleUiService;

        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        /// <summary>
        /// The two payment systems are picked by which URL-opening event the state machine raises,
        /// not by the offer itself.
        /// </summary>
        private readonly IPaymentSystem _payPalPaymentSystem;
        private readonly IPaymentSystem _fastSpringPaymentSystem;
        private readonly IReactivateKeyService _reactivateKeyService;
        /// <summary>
        /// Checked each time the discount offer is due. When it does not apply, the flow closes
        /// instead of showing the discount.
        /// </summary>
        private readonly IBusinessFeature _giraffeDisplayCondition;
        /// <summary>
        /// Makes the gift a one-time popup: ShowGift returns early once the gift is obtained, and
        /// showing the gift obtains it.
        /// </summary>
        private readonly IGift _unlimitedDownloadsGift;
        private readonly IAnalytics _analytics;
        private readonly IPaymentParametersBuilder _paymentParametersBuilder;
        private readonly PackType _packType;
        /// <summary>
        /// Decides whether the extra attention-popup analytics events and payment parameter are
        /// added on top of the regular ones.
        /// </summary>
        private readonly FvdPremiumPackPurchaseFormSource _purchaseFormSource;

        /// <summary>
        /// Kept so that CloseBarrier and CloseGift receive the same view model instance that was
        /// shown.
        /// </summary>
        private IBarrierViewModel _barrierViewModel;
        private IGiftViewModel _giftViewModel;

        public PremiumPackSellingWizard(
            IPack premiumPack,
            ILicenseChecker licenseChecker,
            IPremiumPackStateMachine stateMachine,
            IPackSaleUiService packSaleUiService,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            IPaymentSystem payPalPaymentSystem,
            IPaymentSystem fastSpringPaymentSystem,
            IReactivateKeyService reactivateKeyService,
            IBusinessFeature giraffeDisplayCondition,
            IGift unlimitedDownloadsGift,
            IAnalytics analytics,
            IPaymentParametersBuilder paymentParametersBuilder,
            PackType packType,
            FvdPremiumPackPurchaseFormSource purchaseFormSource)
        {
            _premiumPack = premiumPack;
            _licenseChecker = licenseChecker;
            _stateMachine = stateMachine;
            _packSaleUiService = packSaleUiService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _payPalPaymentSystem = payPalPaymentSystem;
            _fastSpringPaymentSystem = fastSpringPaymentSystem;

            // Passes this wizard as each of the three handlers the UI service takes, so actions in
            // the view models it creates come back here.
            _packSaleUiService.InitializeViewModels(this, this, this);

            // Each state machine event maps to one private handler. Any event raised before these
            // subscriptions are made reaches no handler here.
            _stateMachine.OfferShow += ShowOffer;
            _stateMachine.BarrierShow += ShowBarrier;
            _stateMachine.GiftShow += ShowGift;
            _stateMachine.DiscountOfferShow += ShowDiscountOffer;
            _stateMachine.EnterKeyShow += KeyEnter;

            _stateMachine.UrlPayPalOpening += UrlPayPalOpening;
            _stateMachine.UrlFastspringOpening += UrlFastspringOpening;

            _stateMachine.EnterKeyTyping += KeyEnterTyping;
            _stateMachine.EnterKeyAccept += KeyEnterAccept;
            _stateMachine.SuccessDialog += ShowSuccessDialog;
            _stateMachine.EnterKeyInstalled += EnterKeyInstalled;
            // Raises the public Completed first, then clears both sales-pipeline parameters, so
            // payments in a later flow do not carry this flow's origin.
            _stateMachine.Completed += () =>
            {
                Completed?.Invoke();
                _paymentParametersBuilder.RemoveAdditionalParameter(
                    FvdPremiumPackSalesPipelineString);
                _paymentParametersBuilder.RemoveAdditionalParameter(
                    FvdRemoveBrandingAttentionPopupSalesPipeline);
            };
            _reactivateKeyService = reactivateKeyService;
            _giraffeDisplayCondition = giraffeDisplayCondition;
            _unlimitedDownloadsGift = unlimitedDownloadsGift;
            _analytics = analytics;
            _paymentParametersBuilder = paymentParametersBuilder;
            _packType = packType;
            _purchaseFormSource = purchaseFormSource;
        }

        /// <summary>
        /// Read straight from the state machine on each call; the wizard keeps no state of its own.
        /// </summary>
        public PremiumPackSellingState State
        {
            get { return _stateMachine.CurrentState; }
        }

        public event Action Completed;

        /// <summary>
        /// An installed pack skips the offer and goes straight to its installed-key view, carrying
        /// the current license key. Any other pack starts at the offer.
        /// </summary>
        public void Start()
        {
            if (_premiumPack.IsInstalled)
            {
                _stateMachine.Fire(PremiumPackStateMachineTrigger.EnterKeyInstalledShow, _premiumPack.GetLicense().Key);
            }
            else
            {
                _stateMachine.Fire(PremiumPackStateMachineTrigger.OfferShow);
            }
        }

        /// <summary>
        /// Alternative entry that opens at the barrier. Accepting the barrier later fires
        /// OfferShow, which joins the normal offer flow.
        /// </summary>
        public void StartWithBarrier()
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.BarrierShow);
        }

        /// <summary>
        /// Also used by ShowDiscountOffer to end the flow when the discount condition does not
        /// apply.
        /// </summary>
        public void HandleClose()
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.CloseClicked);
        }

        /// <summary>
        /// The survey's OK button is treated exactly like closing the window.
        /// </summary>
        void ISurveyHandler.HandleOk()
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.CloseClicked);
        }

        /// <summary>
        /// A cast, not a conversion. It throws InvalidCastException if the UI service does not also
        /// implement IPackSaleUiServiceSpy, and ShowDiscountOffer depends on it.
        /// </summary>
        public IPackSaleUiServiceSpy PackSaleUiService => (IPackSaleUiServiceSpy)_packSaleUiService;

        private void EnterKeyInstalled(object sender, KeyChangedEventArgs e)
        {
            _packSaleUiService.ShowEnterKeyInstalled(e.Key);
        }

        private void ShowSuccessDialog(object sender, EventArgs e)
        {
            _packSaleUiService.ShowSuccessDialog();
        }

        /// <summary>
        /// Activates the key, sends statistics only when a sender was supplied, and fires
        /// SuccessDialogShow before the key entry view is closed.
        /// </summary>
        private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
        {
            _premiumPack.Activate(e.Key);
            _keyActivationStatisticsSender?.SendKeyActivation(e.Key);
            _stateMachine.Fire(PremiumPackStateMachineTrigger.SuccessDialogShow);
            _packSaleUiService.CloseEnterKey();
        }

        /// <summary>
        /// Runs on every key change. The license check runs while key entry is disabled, and its
        /// result is captured by the closure. The result is only set if the delegate has run by the
        /// time ExecuteInDisabledKeyEnterContext returns.
        /// </summary>
        private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
        {
            KeyValidationResult keyValidationResult = null;
            _packSaleUiService.ExecuteInDisabledKeyEnterContext(
                () => { keyValidationResult = _licenseChecker.CheckKey(e.Key); });

            // The reactivation service sees the result before the UI applies it.
            _reactivateKeyService.HandleKeyValidationResult(keyValidationResult);

            _packSaleUiService.ApplyKeyValidationResult(keyValidationResult);
        }

        /// <summary>
        /// The analytics event depends on the current state: the regular pay path and the discount
        /// path send different events, and any other state sends none. In every state the payment
        /// is then started and UrlOpened is fired.
        /// </summary>
        private void UrlFastspringOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            switch (_stateMachine.CurrentState)
            {
                case PremiumPackSellingState.OpenFastSpringUrl:
                    _analytics.HandleEvent(new FvdClickPayOnPaymentButtonEvent(
                        GetAnalyticsPackName(), "fastspring",
                        offerAcceptedEventArgs.Offer.Type.ToString()));

                    // The attention-popup event is added only on the regular pay path, never on
                    // the discount path.
                    if (_purchaseFormSource == FvdPremiumPackPurchaseFormSource.RemoveBrandingAttentionPopup)
                        _analytics.HandleEvent(new FvdRemoveBrandingAttentionPopupPaySelectedEvent(
                            "fastspring",
                            offerAcceptedEventArgs.Offer.Type.ToAnalyticsString()));
                    break;
                case PremiumPackSellingState.OpenFastSpringUrlFromDiscount:
                    _analytics.HandleEvent(new FvdClickDiscountPayOnPaymentButtonEvent(
                        GetAnalyticsPackName(), "fastspring"));
                    break;
            }

            // A new Guid is made for each payment attempt, so repeated clicks produce separate
            // payment identities.
            var info = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);

            _fastSpringPaymentSystem.Pay(info);
            _stateMachine.Fire(PremiumPackStateMachineTrigger.UrlOpened);
        }

        /// <summary>
        /// Mirrors UrlFastspringOpening but names "paypal" in the events and pays through the
        /// PayPal system.
        /// </summary>
        private void UrlPayPalOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
        {
            switch (_stateMachine.CurrentState)
            {
                case PremiumPackSellingState.OpenPayPalUrl:
                    _analytics.HandleEvent(new FvdClickPayOnPaymentButtonEvent(
                        GetAnalyticsPackName(), "paypal",
                        offerAcceptedEventArgs.Offer.Type.ToString()));

                    if (_purchaseFormSource == FvdPremiumPackPurchaseFormSource.RemoveBrandingAttentionPopup)
                        _analytics.HandleEvent(new FvdRemoveBrandingAttentionPopupPaySelectedEvent(
                            "paypal",
                            offerAcceptedEventArgs.Offer.Type.ToAnalyticsString()));
                    break;
                case PremiumPackSellingState.OpenPayPalUrlFromDiscount:
                    _analytics.HandleEvent(new FvdClickDiscountPayOnPaymentButtonEvent(
                        GetAnalyticsPackName(), "paypal"));
                    break;
            }

            var info = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);

            _payPalPaymentSystem.Pay(info);

            _stateMachine.Fire(PremiumPackStateMachineTrigger.UrlOpened);
        }

        private void KeyEnter(object sender, EventArgs e)
        {
            _analytics.HandleEvent(new ShowInsertKeyWindowEvent());

            _packSaleUiService.ShowEnterKey();
        }

        /// <summary>
        /// Shows the discount only when the display condition applies. The analytics price is the
        /// discount offer's TotalPrice formatted with the invariant culture, so 19.99 is sent as
        /// "19.99" in any locale.
        /// </summary>
        private void ShowDiscountOffer(object sender, EventArgs e)
        {
            if (_giraffeDisplayCondition.IsApplicable())
            {
                string roundedUnitPrice =
                    PackSaleUiService.ContainerViewModel.DiscountOfferViewModel.Offer.TotalPrice.ToString(
                        CultureInfo.InvariantCulture);

                _analytics.HandleEvent(new FvdShowDiscountOfferEvent(GetAnalyticsPackName(), roundedUnitPrice));
                _packSaleUiService.ShowDiscountOffer();
            }
            else
            {
                // Closing from inside a state machine event handler ends the flow in place of the
                // discount.
                HandleClose();
            }
        }

        /// <summary>
        /// Sends a show event for Premium and RemoveBranding, and none for other pack types. The
        /// attention-popup payment parameter is set only for RemoveBranding offers that came from
        /// that popup.
        /// </summary>
        private void ShowOffer(object sender, EventArgs e)
        {
            switch (_packType)
            {
                case PackType.Premium:
                    _analytics.HandleEvent(new FvdShowOfferEvent());
                    break;
                case PackType.RemoveBranding:

                    _analytics.HandleEvent(new FvdShowRemoveBrandingOfferEvent());
                    if (_purchaseFormSource == FvdPremiumPackPurchaseFormSource.RemoveBrandingAttentionPopup)
                        _paymentParametersBuilder.SetAdditionalParameter(
                            FvdRemoveBrandingAttentionPopupSalesPipeline,
                            "notification_popup");
                    break;
            }

            // The offer is shown whatever the pack type.
            _packSaleUiService.ShowOffer();
        }

        /// <summary>
        /// Builds a new barrier view model each time and stores it, so HandleAccept can close that
        /// exact instance.
        /// </summary>
        private void ShowBarrier(object o, EventArgs eventArgs)
        {
            _barrierViewModel =
                new VideoDurationConstraintPopupViewModel(new VideoDurationConstraintTextProvider());
            _packSaleUiService.ShowBarrier(_barrierViewModel, this);
        }

        /// <summary>
        /// Returns without showing anything once the gift is obtained. Otherwise it builds the gift
        /// view model and stores it for CloseGift.
        /// </summary>
        private void ShowGift(object sender, EventArgs e)
        {
            if (_unlimitedDownloadsGift.IsObtained)
            {
                return;
            }
            _giftViewModel = new UnlimitedDownloadsGiftPopupViewModel(new UnlimitedDownloadsGiftTextProvider());
            _packSaleUiService.ShowGift(_giftViewModel, this);
        }

        void IOfferResultHandler.HandleAlreadyHaveKey()
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.OfferAlreadyHaveKeyClicked);
        }

        /// <summary>
        /// Forwards the chosen offer along with the trigger.
        /// </summary>
        void IOfferResultHandler.HandlePayWithPayPal(IOffer offer)
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.OfferPayPalButtonClicked, offer);
        }

        void IOfferResultHandler.HandlePayWithCard(IOffer offer)
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.OfferFastSpringButtonClicked, offer);
        }

        /// <summary>
        /// Every key change fires a trigger, which leads to validation in KeyEnterTyping.
        /// </summary>
        void IEnterKeyResultHandler.HandleKeyChanged(string key)
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.EnterKeyTyping, key);
        }

        void IEnterKeyResultHandler.HandleEnteredKeyAccept(string key)
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.EnterKeyAccept, key);
        }

        void IEnterKeyResultHandler.HandleGetKeyLink()
        {
            _stateMachine.Fire(PremiumPackStateMachineTrigger.EnterKeyGetKey);
        }

        /// <summary>
        /// Reactivation bypasses the state machine. On success it activates the key and closes key
        /// entry without firing SuccessDialogShow. On failure nothing happens.
        /// </summary>
        void IEnterKeyResultHandler.HandleReactivateKeyLink(string key)
        {
            if (_reactivateKeyService.TryReactivateKey(key))
            {
                _premiumPack.Activate(key);
                _keyActivationStatisticsSender?.SendKeyActivation(key);
                _packSaleUiService.CloseEnterKey();
            }
        }

        /// <summary>
        /// This wizard does not offer the free-key link, and calling it throws.
        /// </summary>
        void IEnterKeyResultHandler.HandleGetFreeKeyLink(string key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Once the barrier has been shown, every payment started in this flow carries from_barrier
        /// until completion clears it.
        /// </summary>
        void IBarrierHandler.HandleShown()
        {
            _paymentParametersBuilder.SetAdditionalParameter(
                FvdPremiumPackSalesPipelineString, "from_barrier");
        }

        /// <summary>
        /// Closes the stored barrier first and then fires OfferShow, so the barrier is gone before
        /// the offer appears.
        /// </summary>
        void IBarrierHandler.HandleAccept()
        {
            _packSaleUiService.CloseBarrier(_barrierViewModel);
            _stateMachine.Fire(PremiumPackStateMachineTrigger.OfferShow);
        }

        /// <summary>
        /// Obtaining the gift when it is shown makes ShowGift a no-op from then on.
        /// </summary>
        void IGiftHandler.HandleShown()
        {
            _unlimitedDownloadsGift.Obtain();
        }

        void IGiftHandler.HandleContinue()
        {
            _packSaleUiService.CloseGift(_giftViewModel);
        }

        /// <summary>
        /// Pack name used in analytics events. Any pack type not listed gives an empty string.
        /// </summary>
        private string GetAnalyticsPackName()
        {
            switch (_packType)
            {
                case PackType.Premium:
                    return "Premium";
                case PackType.RemoveBranding:
                    return "RemoveBranding";
                case PackType.ConversionPremium:
                    return "ConversionPremium";
                default:
                    return string.Empty;
            }
        }
    }
}
