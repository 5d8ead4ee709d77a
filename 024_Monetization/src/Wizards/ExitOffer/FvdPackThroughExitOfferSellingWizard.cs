/*
 * Runs the exit-offer sale of a pack by turning UI callbacks into triggers on a state machine,
 * then reacting to the machine's events by updating the UI, starting payments or activating keys.
 * The constructor hands this object to the UI service as its handler and subscribes to the
 * machine's events. It also relays the machine's Completed and OfferDeclined outward. Start fires
 * OfferShow only while the pack is not installed. The PayPal and FastSpring paths raise
 * OfferAccepted and build a PaymentInfo with a new Guid. They pay through the matching system, log
 * analytics and then fire UrlOpened. Typed keys are validated through the license checker, and
 * accepting a key activates the pack before the success dialog is triggered.
 */
namespace Monetization.Wizards.ExitOffer
{
	using System;
	using Analytics;
	using Common.DravotoDialogs;
	using Common.Models;
	using Common.Services;
	using Common.Tools;
	using Common.Tools.License;
	using Packs;
	using Packs.Downloader;
	using Payments;
	using ResultHandlers;
	using Services;
	using Services.KingLevel;
	using Wizards;

	public class FvdPackThroughExitOfferSellingWizard : IPackThroughExitOfferSellingWizard, IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IPackThroughExitOfferSellingWizardSpy
	{
		private readonly IPack _sellingPack;
		private readonly IAnalytics _analytics;
		private readonly ILicenseChecker _licenseChecker;
		private readonly IExitOfferSaleStateMachine _stateMachine;
		private readonly IExitOfferSaleUiService _packSaleUiService;
		private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
		private readonly IPaymentSystem _payPalPaymentSystem;
		private readonly IPaymentSystem _fastSpringPaymentSystem;
		/// <summary>
		/// Used only when _inAppCompatibilityChecker reports compatible; otherwise the plain
		/// FastSpring system pays.
		/// </summary>
		private readonly IPaymentSystem _inAppFastSpringPaymentSystem;
		private readonly IDotNetFrameworkVersionChecker _dotNetFrameworkVersionChecker;
		private readonly ICompatibilityChecker _inAppCompatibilityChecker;
		private readonly Services.ReactivateKey.IReactivateKeyService _reactivateKeyService;
		private readonly IExitOfferEventsFactory _exitOfferEventsFactory;
		/// <summary>
		/// Must not be null, because UrlPayPalOpening calls Equals on it.
		/// </summary>
		private string _application;

		public event Action Completed;
		public event Action OfferDeclined;
		public event Action OfferAccepted;

		public FvdPackThroughExitOfferSellingWizard(IPack sellingPack,
		                                         IAnalytics analytics,
		                                         ILicenseChecker licenseChecker,
		                                         IExitOfferSaleStateMachine stateMachine,
		                                         IExitOfferSaleUiService packSaleUiService,
		                                         IKeyActivationStatisticsSender keyActivationStatisticsSender,
		                                         IPaymentSystem payPalPaymentSystem,
		                                         IPaymentSystem fastSpringPaymentSystem,
		                                         IPaymentSystem inAppFastSpringPaymentSystem,
		                                         IDotNetFrameworkVersionChecker dotNetFrameworkVersionChecker,
		                                         ICompatibilityChecker inAppCompatibilityChecker,
												 Services.ReactivateKey.IReactivateKeyService reactivateKeyService,
												 IExitOfferEventsFactory exitOfferEventsFactory,
		                                         string application)
		{
			_sellingPack = sellingPack;
			_analytics = analytics;
			_licenseChecker = licenseChecker;
			_stateMachine = stateMachine;
			_packSaleUiService = packSaleUiService;
			_keyActivationStatisticsSender = keyActivationStatisticsSender;
			_payPalPaymentSystem = payPalPaymentSystem;
			_fastSpringPaymentSystem = fastSpringPaymentSystem;
			_inAppFastSpringPaymentSystem = inAppFastSpringPaymentSystem;
			_dotNetFrameworkVersionChecker = dotNetFrameworkVersionChecker;
			_inAppCompatibilityChecker = inAppCompatibilityChecker;
			// Passes this wizard for two handler roles, so the UI's button and key callbacks come
			// back to the Handle methods below.
			_packSaleUiService.InitializeViewModels(this, this);

			_stateMachine.OfferShow += ShowOffer;
			_stateMachine.EnterKeyShow += KeyEnter;
			_stateMachine.UrlPayPalOpening += UrlPayPalOpening;
			_stateMachine.UrlFastspringOpening += UrlFastspringOpening;
			_stateMachine.EnterKeyTyping += KeyEnterTyping;
			_stateMachine.EnterKeyAccept += KeyEnterAccept;
			_stateMachine.SuccessDialog += ShowSuccessDialog;
			_stateMachine.EnterKeyInstalled += EnterKeyInstalled;
			// The null-conditional invokes make relaying harmless when nobody has subscribed to
			// this wizard's events.
			_stateMachine.Completed += () => Completed?.Invoke();
			_stateMachine.OfferDeclined += () => OfferDeclined?.Invoke();

			_reactivateKeyService = reactivateKeyService;
			_exitOfferEventsFactory = exitOfferEventsFactory;
			_application = application;
		}

		public ExitOfferSellingState State => _stateMachine.CurrentState;

		/// <summary>
		/// The cast throws InvalidCastException if the UI service does not also implement
		/// IExitOfferSaleUiServiceSpy.
		/// </summary>
		public IExitOfferSaleUiServiceSpy PackSaleUiService => (IExitOfferSaleUiServiceSpy)_packSaleUiService;

		public void HandleClose()
		{
			// The closed event is recorded before the trigger fires, so it is logged whatever
			// state the machine moves to.
			_analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelClosedEvent());
			_stateMachine.Fire(ExitOfferStateMachineTrigger.CloseClicked);
		}

		public void HandleAlreadyHaveKey()
		{
			_stateMachine.Fire(ExitOfferStateMachineTrigger.OfferAlreadyHaveKeyClicked);
		}

		public void HandlePayWithPayPal(IOffer offer)
		{
			// The offer rides along with the trigger; it comes back in OfferAcceptedEventArgs when
			// the machine raises UrlPayPalOpening.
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
			_stateMachine.Fire(ExitOfferStateMachineTrigger.EnterKeyAccept, key);
		}

		public void HandleGetKeyLink()
		{
			_stateMachine.Fire(ExitOfferStateMachineTrigger.EnterKeyGetKey);
		}

		public void HandleReactivateKeyLink(string key)
		{
			// Bypasses the state machine. On success the pack is activated, the activation is
			// reported if a sender exists, and the enter-key form is closed directly, with no
			// success dialog as in KeyEnterAccept. On failure nothing happens.
			if (_reactivateKeyService.TryReactivateKey(key))
			{
				_sellingPack.Activate(key);
				_keyActivationStatisticsSender?.SendKeyActivation(key);
				_packSaleUiService.CloseEnterKey();
			}
		}

		public void HandleGetFreeKeyLink(string key)
		{
			// Any call throws NotSupportedException, so the UI must not offer a free-key link
			// through this wizard.
			throw new NotSupportedException();
		}

		public void Start()
		{
			// When the pack is already installed, Start logs nothing, fires no trigger and raises
			// none of this wizard's events.
			if (!_sellingPack.IsInstalled)
			{
				_analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelOpenedEvent());
				_stateMachine.Fire(ExitOfferStateMachineTrigger.OfferShow);
			}
		}

		private void ShowOffer(object sender, EventArgs e)
		{
			_packSaleUiService.ShowOffer();
		}

		private void KeyEnter(object sender, EventArgs e)
		{
			_packSaleUiService.ShowEnterKey();
		}

		private void UrlPayPalOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			// Raised before Pay, so listeners hear of the acceptance even if the payment call
			// throws.
			OfferAccepted?.Invoke();

			// Each click gets a fresh Guid, so two clicks produce two separate payment records.
			var paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);
			_payPalPaymentSystem.Pay(paymentInfo);
			_analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelPayPalUnlimitedClickEvent());
			// Case-sensitive ordinal comparison: only exactly "FVC" adds the second event. The
			// factory below passes "FVD", so wizards it builds skip this branch.
			if (_application.Equals("FVC"))
			{
				_analytics.HandleEvent(new global::Analytics.Events.FVC.ClickPaymentButtonEvent("Exit Offer Gold Pack", "PP",
				offerAcceptedEventArgs.Offer.Type.ToString(), "default"));
			}
			// Fired last, after the payment call and analytics, so the machine advances only once
			// both have run without throwing.
			_stateMachine.Fire(ExitOfferStateMachineTrigger.UrlOpened);
		}

		private void UrlFastspringOpening(object sender, OfferAcceptedEventArgs offerAcceptedEventArgs)
		{
			OfferAccepted?.Invoke();

			var paymentInfo = new PaymentInfo(Guid.NewGuid(), offerAcceptedEventArgs.Offer);
			UrlFastspringOpeningInternal(paymentInfo);
			_stateMachine.Fire(ExitOfferStateMachineTrigger.UrlOpened);
		}

		private void UrlFastspringOpeningInternal(PaymentInfo paymentInfo)
		{
			// When built by the factory below, the in-app system is null, so that setup depends on
			// the checker passed with it returning false here.
			if (_inAppCompatibilityChecker.IsCompatible())
			{
				_inAppFastSpringPaymentSystem.Pay(paymentInfo);
			}
			else
			{
				_fastSpringPaymentSystem.Pay(paymentInfo);
			}
			_analytics.HandleEvent(_exitOfferEventsFactory.CreateKingLevelFastSpringUnlimitedClickEvent());
		}

		private void KeyEnterTyping(object sender, KeyChangedEventArgs e)
		{
			// The same validation result goes first to the reactivation service and then to the
			// UI, on each key change.
			var result = _licenseChecker.CheckKey(e.Key, true);
			_reactivateKeyService.HandleKeyValidationResult(result);
			_packSaleUiService.ApplyKeyValidationResult(result);
		}

		private void KeyEnterAccept(object sender, KeyChangedEventArgs e)
		{
			// Activation and reporting happen before SuccessDialogShow fires, and the enter-key
			// form closes only after the trigger has been handled.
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
	}
}
