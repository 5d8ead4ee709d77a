/*
 * Drives the super-sale pack screen: a container view model holding an offer view model and an
 * enter-key view model, switched between and navigated to on demand. InitializeViewModels must run
 * once before any other public method, and EnsureInitialized throws otherwise. A second
 * InitializeViewModels call also throws. It builds the view models through the factory and wires
 * their clicks and Key changes to the offer and enter-key handlers. The Show methods switch the
 * visible child and navigate to the container only when it is not already shown.
 * _containerViewVisible tracks that and is cleared by CloseEnterKey or by the container's close
 * click.
 */
using System;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using Monetization.ResultHandlers;
using Monetization.ViewModels;
using Monetization.Views;

namespace Monetization.Services.SuperSale
{
    public class FvcSuperSalePackUiService: IFvcSuperSalePackUiService, ISuperSalePackUiServiceSpy
    {
        private readonly ISuperSalePackViewModelsFactory _superSalePackViewModelsFactory;
        private readonly INavigator _navigator;
        private readonly INotifyDialogShower _notifyDialogShower;

        /// <summary>
        /// Set when the container is navigated to and cleared when it is closed, so repeated Show
        /// calls navigate only once.
        /// </summary>
        private bool _containerViewVisible;
        private bool _isInitialized;

        public FvcSuperSalePackUiService(ISuperSalePackViewModelsFactory superSalePackViewModelsFactory, INavigator navigator, INotifyDialogShower notifyDialogShower)
        {
            _superSalePackViewModelsFactory = superSalePackViewModelsFactory;
            _navigator = navigator;
            _notifyDialogShower = notifyDialogShower;
        }

        public ISuperSalePackStateViewModel ContainerViewModel { get; private set; }

        public void InitializeViewModels(IOfferResultHandler offerHandler, IEnterKeyResultHandler enterKeyHandler)
        {
            if (_isInitialized)
                throw new InvalidOperationException("Already initialized");
            _isInitialized = true;
            ContainerViewModel = _superSalePackViewModelsFactory.CreatePackContainerViewModel();

            InitializeOfferViewModel(offerHandler);
            InitializeEnterKeyViewModel(enterKeyHandler);

            // A close click runs both the handler's HandleClose and the flag reset, so the next
            // Show navigates again.
            ContainerViewModel.OnCloseClicked += offerHandler.HandleClose;
            ContainerViewModel.OnCloseClicked += () => _containerViewVisible = false;
        }

        public void ApplyKeyValidationResult(KeyValidationResult keyValidationResult)
        {
            EnsureInitialized();
            var enterKeyViewModel = ContainerViewModel.EnterKeyViewModel;

            // Key is assigned only when it differs, which avoids a needless Key change reaching
            // the enter-key handler. The validation result is assigned after the key.
            if (!enterKeyViewModel.Key.Equals(keyValidationResult.Key))
                enterKeyViewModel.Key = keyValidationResult.Key;
            enterKeyViewModel.KeyValidationResult = keyValidationResult;
        }

        public void CloseEnterKey()
        {
            EnsureInitialized();
            // Closes by the container instance, then clears the flag so a later Show navigates
            // again.
            _navigator.CloseByInstance(ContainerViewModel);
            _containerViewVisible = false;
        }

        private void SetUserInputState(bool isEnabled)
        {
            EnsureInitialized();
            ContainerViewModel.EnterKeyViewModel.AllowPressKey = isEnabled;
        }

        public void ExecuteInDisabledKeyEnterContext(Action action)
        {
            // Input is disabled while the action runs. The finally block re-enables it even if the
            // action throws, and the exception still propagates to the caller.
            SetUserInputState(false);
            try
            {
                action();
            }
            finally
            {
                SetUserInputState(true);
            }
        }

        public void ShowEnterKey()
        {
            EnsureInitialized();
            ContainerViewModel.SwitchTo(ContainerViewModel.EnterKeyViewModel);
            EnsureContainerViewVisible();
        }

        public void ShowEnterKeyInstalled(string key)
        {
            EnsureInitialized();
            // Replaces the enter-key view model with a fresh one whose only subscription closes
            // the screen on accept. The handlers wired in InitializeEnterKeyViewModel stay on the
            // replaced instance.
            ContainerViewModel.EnterKeyViewModel = _superSalePackViewModelsFactory.CreateEnterKeyViewModel();
            ContainerViewModel.EnterKeyViewModel.OnAcceptButtonClicked += _ => CloseEnterKey();
            try
            {
                // The key is assigned while IsVisible is true, and IsVisible is reset to false
                // afterwards even if the assignment throws.
                ContainerViewModel.EnterKeyViewModel.IsVisible = true;
                ContainerViewModel.EnterKeyViewModel.Key = key;
            }
            finally
            {
                ContainerViewModel.EnterKeyViewModel.IsVisible = false;
            }

            ContainerViewModel.EnterKeyViewModel.IsEnterKeyFieldDisabled = true;
            // The result carries the same key with its first flag true and the rest false, so
            // ApplyKeyValidationResult only sets the result here.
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
            // Requires initialization even though it uses only the dialog shower.
            _notifyDialogShower.Show();
        }

        private void EnsureInitialized()
        {
            if (!_isInitialized)
                throw new InvalidOperationException("Not initialized");
        }

        private void InitializeOfferViewModel(IOfferResultHandler offerHandler)
        {
            ContainerViewModel.OfferViewModel = _superSalePackViewModelsFactory.CreateOfferViewModel();
            ContainerViewModel.OfferViewModel.OnAlreadyHaveKeyButtonClicked += offerHandler.HandleAlreadyHaveKey;
            ContainerViewModel.OfferViewModel.OnPayPalButtonClicked += offerHandler.HandlePayWithPayPal;
            ContainerViewModel.OfferViewModel.OnPayWithCardButtonClicked += offerHandler.HandlePayWithCard;
        }

        private void InitializeEnterKeyViewModel(IEnterKeyResultHandler enterKeyHandler)
        {
            ContainerViewModel.EnterKeyViewModel = _superSalePackViewModelsFactory.CreateEnterKeyViewModel();
            ContainerViewModel.EnterKeyViewModel.OnAcceptButtonClicked += enterKeyHandler.HandleEnteredKeyAccept;
            // Only "Key" changes reach the handler. Like the lambdas below, it reads
            // ContainerViewModel.EnterKeyViewModel when it runs, not the instance it was attached
            // to.
            ContainerViewModel.EnterKeyViewModel.PropertyChanged += (o, args) =>
            {
                if (args.PropertyName == "Key")
                    enterKeyHandler.HandleKeyChanged(ContainerViewModel.EnterKeyViewModel.Key);
            };
            ContainerViewModel.EnterKeyViewModel.OnGetKeyLinkClicked += (o, args) => enterKeyHandler.HandleGetKeyLink();
            ContainerViewModel.EnterKeyViewModel.OnReactivateKeyClicked +=
                (o, args) => enterKeyHandler.HandleReactivateKeyLink(ContainerViewModel.EnterKeyViewModel.Key);
            // The accept event passes its own argument to HandleEnteredKeyAccept, while this
            // button passes the current Key to the same method.
            ContainerViewModel.EnterKeyViewModel.OnEnterKeyButtonClicked +=
                (o, args) => enterKeyHandler.HandleEnteredKeyAccept(ContainerViewModel.EnterKeyViewModel.Key);
            ContainerViewModel.EnterKeyViewModel.OnGetFreeKeyClicked +=
                (o, args) => enterKeyHandler.HandleGetFreeKeyLink(ContainerViewModel.EnterKeyViewModel.Key);
        }
        private void EnsureContainerViewVisible()
        {
            // Navigates only on the first show after a close or after initialization.
            if (!_containerViewVisible)
            {
                _containerViewVisible = true;
                _navigator.NavigateTo(ContainerViewModel);
            }
        }
    }
}
