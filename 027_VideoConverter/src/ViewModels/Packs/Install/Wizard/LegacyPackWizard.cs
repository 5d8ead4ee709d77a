/*
 * Drives a pack install wizard by swapping the Current view model of one InstallPackMainViewModel.
 * A view model factory must be set exactly once with SetViewModelsFactory. Start and each Handle
 * method throw InvalidOperationException if it is missing. Activation completion from the
 * factory's activation view model is raised again as this wizard's ActivationCompleted event.
 */
using System;

namespace VideoConverter.ViewModels.Packs.Install.Wizard
{
    public class LegacyPackWizard : ILegacyPackWizard
    {
        private IPackInstallViewModelsFactory _packInstallViewModelsFactory;
        private readonly InstallPackMainViewModel _installPackMainViewModel;

        public LegacyPackWizard(InstallPackMainViewModel installPackMainViewModel)
        {
            _installPackMainViewModel = installPackMainViewModel;
        }

        public object ContainerViewModel => _installPackMainViewModel;

        public void SetViewModelsFactory(IPackInstallViewModelsFactory packInstallViewModelsFactory)
        {
            // A second call throws, so the factory and its single activation subscription cannot
            // be replaced.
            if (_packInstallViewModelsFactory != null)
            {
                throw new Exception();
            }

            _packInstallViewModelsFactory = packInstallViewModelsFactory;
            // The handler is attached to the ActivationViewModel present at this moment and is
            // never removed.
            _packInstallViewModelsFactory.ActivationViewModel.ActivationCompleted += (sender, args) => OnActivationCompleted();
        }

        public void Start()
        {
            EnsureStateIsValid();
            // Only Start sends purchase-form statistics, and only when the starting view model
            // implements IShowPurchaseFormStatisticsSender. HandleGetKeyPressed shows a starting
            // view model without sending them.
            _installPackMainViewModel.Current = _packInstallViewModelsFactory.CreateStartingViewModel();
            ((object)_installPackMainViewModel.Current as IShowPurchaseFormStatisticsSender)?.SendShowPurchaseFormStatistics();
        }

        private void EnsureStateIsValid()
        {
            if (_packInstallViewModelsFactory == null)
            {
                throw new InvalidOperationException("ViewModelsFactory hasn't been set. Call SetViewModelsFactory before this method.");
            }
        }

        public void HandlePaymentButtonPressed()
        {
            EnsureStateIsValid();
            // The payment button and already-have-key both lead to a new enter-key view model.
            _installPackMainViewModel.Current = _packInstallViewModelsFactory.CreateEnterKeyViewModel();
        }

        public void HandleAlreadyHaveKey()
        {
            EnsureStateIsValid();
            _installPackMainViewModel.Current = _packInstallViewModelsFactory.CreateEnterKeyViewModel();
        }

        public void HandleGetKeyPressed()
        {
            EnsureStateIsValid();
            _installPackMainViewModel.Current = _packInstallViewModelsFactory.CreateStartingViewModel();
        }

        public event EventHandler ActivationCompleted;

        protected virtual void OnActivationCompleted()
        {
            // Sender is the wizard, not the activation view model that raised the original event.
            ActivationCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
