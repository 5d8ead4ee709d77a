/*
 * Contract for pack activation and licence acceptance, with completion signalled through the
 * ActivationCompleted event.
 */
namespace VideoConverter.ViewModels.GoldPackActivationViewModels {
    using System;

    public interface IPackActivation {
        void Activate();
        void AcceptLicence();

        event EventHandler ActivationCompleted;
    }
}
