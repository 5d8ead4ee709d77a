/*
 * Drives the exit-offer purchase flow inside one container view model whose offer, enter-key and
 * waiting-key pages are built by the injected factory. InitializeViewModels must run once first:
 * it creates the container, builds each page and wires its events to the supplied offer and key
 * handlers. Every other public method calls EnsureInitialized and throws if that step was skipped.
 * The Show methods switch the container to a page and open the window through the navigator only
 * when _containerViewVisible is false, and the close paths clear that flag so the next Show opens
 * it again.
 */
using System;
using System.ComponentModel;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using JetBrains.Annotations;
using Monetization.ResultHandlers;
using Monetization.ViewModels;

namespace Monetization.Services.KingLevel
{
    public class ExitOfferSaleUiService : IExitOfferSaleUiService, IExitOfferSaleUiServiceSpy
    {
        private readonly IExitOfferSaleViewModelsFactory _exitOfferPackViewModelsFactory;
        private readonly INavigator _navigator;
        private readonly INotifyDialogShower _notifyDialogShower;
        /// <summary>
        /// True while the container is treated as open; EnsureContainerViewVisible sets it, and
        /// CloseEnterKey and the close handlers clear it.
        /// </summary>
        private bool _containerViewVisible;
        private bool _isInitialized;

        public ExitOfferSaleUiService(
            [NotNull] IExitOfferSaleViewModelsFactory exitOfferPackViewModelsFactory,
            [NotNull] INavigator navigator,
            [NotNull] INotifyDialogShower notifyDialogShower)
        {
            _exitOfferPackViewModelsFactory = exitOfferPackViewModelsFactory;
            _navigator = navigator;
            _notifyDialogShower = notifyDialogShower;
        }

        public IExitOfferStateViewModel ContainerViewModel { get; private set; }

        public void InitializeViewModels(IOfferResultHandler offerHandler, IEnterKeyResultHandler enterKeyHandler)
        {
            if (_isInitialized)
            {
                throw new InvalidOperationException("Already initialized");
            }
            _isInitialized = true;
            // The container must exist first, because every Initialize step below assigns one of
            // its page properties.
            ContainerViewModel = _exitOfferPackViewModelsFactory.CreatePackContainerViewModel();

            #region Initialize Offer ViewModel
            InitializeOfferViewModel(offerHandler);
            #endregion

            #region Initialize EnterKey ViewModel
            InitializeEnterKeyViewModel(enterKeyHandler);
            #endregion

            #region Initialize WaitingKey ViewModel
            InitializeWaitingKeyViewModel();
            #endregion

            #region Initialize ContainerViewModel
            // Delegate handlers run in subscription order, so HandleClose runs before the
            // visibility flag is cleared.
            ContainerViewModel.OnCloseClicked += offerHandler.HandleClose;
            ContainerViewModel.OnCloseClicked += delegate
            {
                _containerViewVisible = false;
            };
            #endregion
        }

        public void ApplyKeyValidationResult(KeyValidationResult keyValidationResult)
        {
            EnsureInitialized();
            IEnterKeyViewModel enterKeyViewModel = ContainerViewModel.EnterKeyViewModel;
            // Key is reassigned only when it differs from the validated key, e.g. Key "AB1" with
            // result key "AB1" leaves Key alone and only stores the result; a null Key is always
            // overwritten.
            if (enterKeyViewModel.Key == null || !enterKeyViewModel.Key.Equals(keyValidationResult.Key))
            {
                enterKeyViewModel.Key = keyValidationResult.Key;
            }
            enterKeyViewModel.KeyValidationResult = keyValidationResult;
        }

        public void CloseEnterKey()
        {
            EnsureInitialized();
            _navigator.CloseByInstance(ContainerViewModel);
            _containerViewVisible = false;
        }

        public void ShowEnterKey()
        {
            EnsureInitialized();
            // ShowEnterKey turns the close button on, while ShowWaitingKey and ShowReceivedKey
            // turn it off; ShowOffer and ShowEnterKeyInstalled leave it as it was.
            ContainerViewModel.IsCloseButtonVisible = true;
            ContainerViewModel.SwitchTo(ContainerViewModel.EnterKeyViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowWaitingKey()
        {
            EnsureInitialized();
            // The property writes happen while WaitingKeyViewModel.IsVisible is true, and the
            // finally block sets it to false again before the switch, even if a write throws.
            try
            {
                ContainerViewModel.WaitingKeyViewModel.IsVisible = true;
                ContainerViewModel.IsCloseButtonVisible = false;
            }
            finally
            {
                ContainerViewModel.WaitingKeyViewModel.IsVisible = false;
            }
            ContainerViewModel.SwitchTo(ContainerViewModel.WaitingKeyViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowReceivedKey(string key)
        {
            EnsureInitialized();
            try
            {
                // The key is written while IsVisible is true; if the page raises PropertyChanged
                // for Key, the subscription from InitializeEnterKeyViewModel passes it on to
                // HandleKeyChanged.
                ContainerViewModel.EnterKeyViewModel.IsVisible = true;
                ContainerViewModel.EnterKeyViewModel.Key = key;
                ContainerViewModel.IsCloseButtonVisible = false;
            }
            finally
            {
                ContainerViewModel.EnterKeyViewModel.IsVisible = false;
            }
            // Unlike ShowEnterKey, this path marks the key field disabled, and nothing in this
            // class sets it back.
            ContainerViewModel.EnterKeyViewModel.IsEnterKeyFieldDisabled = true;
            ContainerViewModel.SwitchTo(ContainerViewModel.EnterKeyViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowEnterKeyInstalled(string key)
        {
            EnsureInitialized();
            // Replaces the page built at initialization with a fresh one whose only subscription
            // closes the window on accept; the handlers attached in InitializeEnterKeyViewModel
            // stay on the replaced instance.
            ContainerViewModel.EnterKeyViewModel = _exitOfferPackViewModelsFactory.CreateEnterKeyViewModel();
            ContainerViewModel.EnterKeyViewModel.OnAcceptButtonClicked += k => { CloseEnterKey(); };
            ContainerViewModel.EnterKeyViewModel.Key = key;
            ContainerViewModel.EnterKeyViewModel.IsEnterKeyFieldDisabled = true;
            // Key already equals key here, so ApplyKeyValidationResult only stores the result,
            // unless key is null, in which case Key is written again.
            ApplyKeyValidationResult(new KeyValidationResult(true, false, key, false, false, false));
            ContainerViewModel.SwitchTo(ContainerViewModel.EnterKeyViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowOffer()
        {
            EnsureInitialized();
            ContainerViewModel.SwitchTo(ContainerViewModel.OfferViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowSuccessDialog()
        {
            EnsureInitialized();
            // Shows the success notification without touching the container or its visibility
            // flag.
            _notifyDialogShower.Show();
        }

        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("Not initialized");
            }
        }

        private void InitializeOfferViewModel(IOfferResultHandler offerHandler)
        {
            ContainerViewModel.OfferViewModel = _exitOfferPackViewModelsFactory.CreateOfferViewModel();
            // Only an ExitOfferViewModel gets the close-button handler below; any other page type
            // from the factory is wired only to the three offer handlers.
            var ofViewModel = ContainerViewModel.OfferViewModel as ExitOfferViewModel;
            if (ofViewModel != null)
            {
                // This close path bypasses CloseEnterKey, so it resets _containerViewVisible itself.
                // A later Show call will then navigate again, because the flag reads as closed.
                ofViewModel.OnCloseButtonClicked += () => { _navigator.CloseByInstance(ContainerViewModel); _containerViewVisible = false; };
            }
            ContainerViewModel.OfferViewModel.OnAlreadyHaveKeyButtonClicked += offerHandler.HandleAlreadyHaveKey;
            ContainerViewModel.OfferViewModel.OnPayPalButtonClicked += offerHandler.HandlePayWithPayPal;
            ContainerViewModel.OfferViewModel.OnPayWithCardButtonClicked += offerHandler.HandlePayWithCard;
        }

        private void InitializeEnterKeyViewModel(IEnterKeyResultHandler enterKeyHandler)
        {
            ContainerViewModel.EnterKeyViewModel = _exitOfferPackViewModelsFactory.CreateEnterKeyViewModel();
            ContainerViewModel.EnterKeyViewModel.OnAcceptButtonClicked += enterKeyHandler.HandleEnteredKeyAccept;
            // Forwards only changes named "Key", reading the key from the page the container holds
            // now rather than from the sender.
            ContainerViewModel.EnterKeyViewModel.PropertyChanged += delegate(object o, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == "Key")
                {
                    enterKeyHandler.HandleKeyChanged(ContainerViewModel.EnterKeyViewModel.Key);
                }
            };
            ContainerViewModel.EnterKeyViewModel.OnGetKeyLinkClicked +=
                (@object, args) => enterKeyHandler.HandleGetKeyLink();
            ContainerViewModel.EnterKeyViewModel.OnReactivateKeyClicked +=
                delegate { enterKeyHandler.HandleReactivateKeyLink(ContainerViewModel.EnterKeyViewModel.Key); };
            ContainerViewModel.EnterKeyViewModel.OnEnterKeyButtonClicked +=
                (@object, args) => enterKeyHandler.HandleEnteredKeyAccept(ContainerViewModel.EnterKeyViewModel.Key);
            ContainerViewModel.EnterKeyViewModel.OnGetFreeKeyClicked +=
                delegate { enterKeyHandler.HandleGetFreeKeyLink(ContainerViewModel.EnterKeyViewModel.Key); };
        }

        private void EnsureContainerViewVisible()
        {
            // Navigates only on the first Show after initialization or a close, e.g. ShowOffer
            // then ShowEnterKey calls NavigateTo once and the second call just switches pages.
            if (!_containerViewVisible)
            {
                _containerViewVisible = true;
                _navigator.NavigateTo(ContainerViewModel);
            }
        }

        private void InitializeWaitingKeyViewModel()
        {
            ContainerViewModel.WaitingKeyViewModel = _exitOfferPackViewModelsFactory.CreateWaitingKeyViewModel();
        }
    }
}
