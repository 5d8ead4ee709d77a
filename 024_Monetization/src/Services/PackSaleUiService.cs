/*
 * Runs the pack purchase UI: one container view model hosts offer, discount offer, enter-key,
 * waiting-key and survey pages built by the injected factory, while barrier and gift windows are
 * opened separately through the navigator. InitializeViewModels must be called once before
 * anything else. It builds every page and routes its events to the offer, key and survey handlers.
 * The other public methods check initialization, ExecuteInDisabledKeyEnterContext through
 * SetUserInputState. The Show methods switch the container's page and navigate to it only while
 * _containerViewVisible is false; CloseEnterKey and the container's close event clear the flag.
 */
using JetBrains.Annotations;
using Monetization.Payments;
using System;
using System.ComponentModel;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Monetization.ResultHandlers;
using Monetization.ViewModels;
using Monetization.Wizards.Mega;

namespace Monetization.Services
{
    public class PackSaleUiService : IPackSaleUiService, IPackSaleUiServiceSpy
    {
        private readonly IPackViewModelsFactory _packViewModelsFactory;
        private readonly INavigator _navigator;
        private readonly INotifyDialogShower _notifyDialogShower;
        /// <summary>
        /// Tracks whether the container window was opened by this service and not yet closed;
        /// barrier and gift windows do not change it.
        /// </summary>
        private bool _containerViewVisible;
        private bool _isInitialized;

        public IPackStateViewModel ContainerViewModel { get; private set; }

        public PackSaleUiService([NotNull] IPackViewModelsFactory packViewModelsFactory,
                                 [NotNull] INavigator navigator,
                                 [NotNull] INotifyDialogShower notifyDialogShower)
        {
            _packViewModelsFactory = packViewModelsFactory;
            _navigator = navigator;
            _notifyDialogShower = notifyDialogShower;
        }

        /// <summary>
        /// Инициализирует все содержащиеся в состоянии упаковки ViewModels.
        /// Вызывается 1 раз на время работы упаковки - перед тем как начинать показывать POP-ы.
        /// </summary>
        public void InitializeViewModels(IOfferResultHandler offerHandler, IEnterKeyResultHandler enterKeyHandler, ISurveyHandler surveyHandler)
        {
            if (_isInitialized)
            {
                throw new InvalidOperationException("Already initialized");
            }
            _isInitialized = true;
            // Created before the Initialize steps, which all assign pages on it.
            ContainerViewModel = _packViewModelsFactory.CreatePackContainerViewModel();

            #region Initialize Offer ViewModel
            InitializeOfferViewModel(offerHandler);
            #endregion

            #region Initialize Discount Offer ViewModel
            // Events are attached straight to the factory's result, so the discount page must be
            // non-null here; PackViewModelsFactory returns null when it has no discount factory.
            InitializeDiscountOfferViewModel(offerHandler);
            #endregion

            #region Initialize EnterKey ViewModel
            InitializeEnterKeyViewModel(enterKeyHandler);
            #endregion

            #region Initialize WaitingKey ViewModel
            InitializeWaitingKeyViewModel();
            #endregion

            #region Initialize SurveyAfterOffer ViewModel
            InitializeSurveyAfterOfferViewModel(surveyHandler);
            #endregion

            #region Initialize ContainerViewModel
            // HandleClose is subscribed first, so it runs before the flag is cleared.
            ContainerViewModel.CloseClicked += offerHandler.HandleClose;
            ContainerViewModel.CloseClicked += delegate
                                                   {
                                                       _containerViewVisible = false;
                                                   };
            #endregion
        }

        public void ShowBarrier(IBarrierViewModel barierViewModel, IBarrierHandler handler)
        {
            EnsureInitialized();
            // Subscriptions are added on every call and not removed here, so showing the same
            // barrier instance twice makes each press reach the handler twice.
            barierViewModel.AcceptOfferPressed += () => handler.HandleAccept();
            barierViewModel.ClosePressed += () => handler.HandleClose();
            // HandleShown fires for any IBarrierViewModel shown while this handler is attached,
            // not only for this instance; other windows are ignored by the type check.
            Action<object> handlerCopy = viewModel =>
                                                   {
                                                       var actualViewModelType = viewModel as IBarrierViewModel;
                                                       if (actualViewModelType != null)
                                                       {
                                                           handler.HandleShown();
                                                       }
                                                   };
            // The handler is attached only for the duration of NavigateTo, so HandleShown is
            // reached only if the navigator raises WindowShown before NavigateTo returns; finally
            // detaches it even if navigation throws.
            try
            {
                _navigator.WindowShown += handlerCopy;
                _navigator.NavigateTo(barierViewModel);
            }
            finally
            {
                _navigator.WindowShown -= handlerCopy;
            }
        }

        public void ShowGift(IGiftViewModel giftViewModel, IGiftHandler handler)
        {
            EnsureInitialized();
            // Same pattern as ShowBarrier: ContinuePressed gains a new subscription per call, and
            // HandleShown needs WindowShown for an IGiftViewModel during NavigateTo.
            giftViewModel.ContinuePressed += () => handler.HandleContinue();
            Action<object> handlerCopy = viewModel =>
            {
                var actualViewModelType = viewModel as IGiftViewModel;
                if (actualViewModelType != null)
                {
                    handler.HandleShown();
                }
            };
            try
            {
                _navigator.WindowShown += handlerCopy;
                _navigator.NavigateTo(giftViewModel);
            }
            finally
            {
                _navigator.WindowShown -= handlerCopy;
            }
        }

        /// <summary>
        /// ShowOffer, ShowSurveyAfterOffer and ShowDiscountOffer leave IsCloseButtonVisible as the
        /// last Show set it.
        /// </summary>
        public void ShowOffer()
        {
            EnsureInitialized();
            ContainerViewModel.SwitchTo(ContainerViewModel.OfferViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowSurveyAfterOffer()
        {
            EnsureInitialized();
            ContainerViewModel.SwitchTo(ContainerViewModel.SurveyAfterOfferViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowDiscountOffer()
        {
            EnsureInitialized();
            ContainerViewModel.SwitchTo(ContainerViewModel.DiscountOfferViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowEnterKey()
        {
            EnsureInitialized();
            ContainerViewModel.IsCloseButtonVisible = true;
            // A non-empty key is cleared while IsVisible is true, e.g. Key "X1" becomes empty,
            // which may reach HandleKeyChanged through the PropertyChanged subscription; a null or
            // empty Key is left alone.
            if (!string.IsNullOrEmpty(ContainerViewModel.EnterKeyViewModel.Key))
            {
                ContainerViewModel.EnterKeyViewModel.IsVisible = true;
                ContainerViewModel.EnterKeyViewModel.Key = string.Empty;
                ContainerViewModel.EnterKeyViewModel.IsVisible = false;
            }
            ContainerViewModel.SwitchTo(ContainerViewModel.EnterKeyViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowWaitingKey()
        {
            EnsureInitialized();
            // Hides the close button; ShowEnterKey is the only method here that sets it to true.
            ContainerViewModel.IsCloseButtonVisible = false;
            ContainerViewModel.SwitchTo(ContainerViewModel.WaitingKeyViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowReceivedKey(string key)
        {
            EnsureInitialized();
            // Key is written inside try with IsVisible true, and the finally block sets IsVisible
            // to false even when the write throws; the field is disabled only after that.
            try
            {
                ContainerViewModel.EnterKeyViewModel.IsVisible = true;
                ContainerViewModel.EnterKeyViewModel.Key = key;
                ContainerViewModel.IsCloseButtonVisible = false;
            }
            finally
            {
                ContainerViewModel.EnterKeyViewModel.IsVisible = false;
            }
            ContainerViewModel.EnterKeyViewModel.IsEnterKeyFieldDisabled = true;
            ContainerViewModel.SwitchTo(ContainerViewModel.EnterKeyViewModel);
            EnsureContainerViewVisible();
        }

        private void EnsureContainerViewVisible()
        {
            // Example: ShowOffer then ShowEnterKey navigates once; after CloseEnterKey the next
            // Show navigates again.
            if (!_containerViewVisible)
            {
                _containerViewVisible = true;
                _navigator.NavigateTo(ContainerViewModel);
            }
        }

        public void ShowEnterKeyInstalled(string key)
        {
            EnsureInitialized();
            // Replaces the enter-key page built at initialization; the new one only closes the
            // container on accept, ignoring the key, and the handler wiring from
            // InitializeEnterKeyViewModel stays with the old instance.
            ContainerViewModel.EnterKeyViewModel = _packViewModelsFactory.CreateEnterKeyViewModel();
            ContainerViewModel.EnterKeyViewModel.OnAcceptButtonClicked += k => CloseEnterKey();
            try
            {
                ContainerViewModel.EnterKeyViewModel.IsVisible = true;
                ContainerViewModel.EnterKeyViewModel.Key = key;
            }
            finally
            {
                ContainerViewModel.EnterKeyViewModel.IsVisible = false;
            }
            ContainerViewModel.EnterKeyViewModel.IsEnterKeyFieldDisabled = true;
            // Key was just set to the same value, so ApplyKeyValidationResult skips the
            // reassignment and, when key is non-null, only stores the result.
            ApplyKeyValidationResult(new KeyValidationResult(true, false, key, false, false, false));
            ContainerViewModel.SwitchTo(ContainerViewModel.EnterKeyViewModel);
            EnsureContainerViewVisible();
        }

        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("Not initialized");
            }
        }

        public void ApplyKeyValidationResult(KeyValidationResult keyValidationResult)
        {
            EnsureInitialized();
            IEnterKeyViewModel enterKeyViewModel = ContainerViewModel.EnterKeyViewModel;
            // Reassigning Key only on a change avoids a redundant Key update, e.g. Key "K" with
            // result key "K" stores just the result, while a null Key is always rewritten.
            if (enterKeyViewModel.Key == null || !enterKeyViewModel.Key.Equals(keyValidationResult.Key))
            {
                enterKeyViewModel.Key = keyValidationResult.Key;
            }
            enterKeyViewModel.KeyValidationResult = keyValidationResult;
        }

        private void SetUserInputState(bool isEnabled)
        {
            EnsureInitialized();
            // Every call checks initialization and then sets the flag on whichever enter-key page
            // the container holds now.
            ContainerViewModel.EnterKeyViewModel.AllowPressKey = isEnabled;
        }

        public void ExecuteInDisabledKeyEnterContext(Action action)
        {
            // Fails before the action runs if the service is not initialized, since
            // SetUserInputState checks first.
            SetUserInputState(false);
            try
            {
                action();
            }
            finally
            {
                // Sets AllowPressKey to true rather than restoring its previous value, so with
                // nested calls the inner finally re-enables input while the outer action is still
                // running.
                SetUserInputState(true);
            }
        }

        public void CloseBarrier(IBarrierViewModel barrierViewModel)
        {
            EnsureInitialized();
            // Barrier and gift windows are closed by instance and do not affect
            // _containerViewVisible.
            _navigator.CloseByInstance(barrierViewModel);
        }

        public void CloseGift(IGiftViewModel giftViewModel)
        {
            EnsureInitialized();
            _navigator.CloseByInstance(giftViewModel);
        }

        public void CloseEnterKey()
        {
            EnsureInitialized();
            // Closes the whole container, not just the enter-key page, and clears the flag so the
            // next Show navigates again.
            _navigator.CloseByInstance(ContainerViewModel);
            _containerViewVisible = false;
        }

        public void ShowSuccessDialog()
        {
            EnsureInitialized();
            // Shows the success notification; the container stays open and its flag is unchanged.
            _notifyDialogShower.Show();
        }

        private void InitializeOfferViewModel(IOfferResultHandler offerHandler)
        {
            ContainerViewModel.OfferViewModel = _packViewModelsFactory.CreateOfferViewModel();
            ContainerViewModel.OfferViewModel.OnAlreadyHaveKeyButtonClicked += offerHandler.HandleAlreadyHaveKey;
            ContainerViewModel.OfferViewModel.OnPayPalButtonClicked += offerHandler.HandlePayWithPayPal;
            ContainerViewModel.OfferViewModel.OnPayWithCardButtonClicked += offerHandler.HandlePayWithCard;
            // Handlers that also implement IMegaPackSellingWizard receive price-label clicks too;
            // for other handlers that event gets no subscriber here.
            IMegaPackSellingWizard megaHandler = offerHandler as IMegaPackSellingWizard;
            if (megaHandler != null)
            {
                ContainerViewModel.OfferViewModel.OnPayWithCardFromPriceLabelClicked += megaHandler.HandlePayFromPrice;
            }
        }

        private void InitializeDiscountOfferViewModel(IOfferResultHandler offerHandler)
        {
            ContainerViewModel.DiscountOfferViewModel = _packViewModelsFactory.CreateDiscountOfferViewModel();
            ContainerViewModel.DiscountOfferViewModel.OnPayPalButtonClicked += offerHandler.HandlePayWithPayPal;
            ContainerViewModel.DiscountOfferViewModel.OnPayWithCardButtonClicked += offerHandler.HandlePayWithCard;
            ContainerViewModel.DiscountOfferViewModel.OnAlreadyHaveKeyButtonClicked += offerHandler.HandleAlreadyHaveKey;
        }

        private void InitializeEnterKeyViewModel(IEnterKeyResultHandler enterKeyHandler)
        {
            ContainerViewModel.EnterKeyViewModel = _packViewModelsFactory.CreateEnterKeyViewModel();
            ContainerViewModel.EnterKeyViewModel.OnAcceptButtonClicked += enterKeyHandler.HandleEnteredKeyAccept;
            // Forwards only changes to Key, reading the key from the page the container currently
            // holds rather than from the sender.
            ContainerViewModel.EnterKeyViewModel.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
                                                                        {
                                                                            if (args.PropertyName == "Key")
                                                                            {
                                                                                enterKeyHandler.HandleKeyChanged(ContainerViewModel.EnterKeyViewModel.Key);
                                                                            }
                                                                        };
            ContainerViewModel.EnterKeyViewModel.OnGetKeyLinkClicked +=
                (sender, args) => enterKeyHandler.HandleGetKeyLink();
            ContainerViewModel.EnterKeyViewModel.OnReactivateKeyClicked +=
                delegate { enterKeyHandler.HandleReactivateKeyLink(ContainerViewModel.EnterKeyViewModel.Key); };
            ContainerViewModel.EnterKeyViewModel.OnEnterKeyButtonClicked +=
                (sender, args) => enterKeyHandler.HandleEnteredKeyAccept(ContainerViewModel.EnterKeyViewModel.Key);
            ContainerViewModel.EnterKeyViewModel.OnGetFreeKeyClicked +=
                delegate
                    {
                        enterKeyHandler.HandleGetFreeKeyLink(
                            ContainerViewModel.EnterKeyViewModel.Key);
                    };
        }

        private void InitializeWaitingKeyViewModel()
        {
            ContainerViewModel.WaitingKeyViewModel = _packViewModelsFactory.CreateWaitingKeyViewModel();
        }

        private void InitializeSurveyAfterOfferViewModel(ISurveyHandler surveyHandler)
        {
            ContainerViewModel.SurveyAfterOfferViewModel = _packViewModelsFactory.CreateSurveyAfterOfferViewModel();
            // Only OkSurveyClicked is routed to the survey handler.
            ContainerViewModel.SurveyAfterOfferViewModel.OkSurveyClicked += surveyHandler.HandleOk;
        }
    }
}
