using System;

namespace VideoConverter.ViewModels.Packs.Install.Wizard
{
    /// <summary>
    /// The old pack install flow over one container view model: start, pay, enter key, get key.
    /// </summary>
    public interface ILegacyPackWizard
    {
        object ContainerViewModel { get; }

        void SetViewModelsFactory(IPackInstallViewModelsFactory packInstallViewModelsFactory);

        void Start();

        void HandlePaymentButtonPressed();

        void HandleAlreadyHaveKey();

        void HandleGetKeyPressed();

        event EventHandler ActivationCompleted;
    }
}
