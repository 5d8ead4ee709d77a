namespace VideoConverter.ViewModels.Packs.Install
{
    using VideoConverter.ViewModels;
    using VideoConverter.ViewModels.GoldPackActivationViewModels;

    /// <summary>
    /// Defines the contract for the pack installer view models factory.
    /// </summary>
    public interface IPackInstallViewModelsFactory
    {
        /// <summary>
        /// Each Create method returns a new screen for one install step; callers receive only the
        /// ViewModelBase type.
        /// </summary>
        ViewModelBase CreateStartingViewModel();

        ViewModelBase CreateEnterKeyViewModel();

        /// <summary>
        /// A property rather than a factory method, so the activation screen is exposed as the more
        /// specific ActivationViewModelBase.
        /// </summary>
        ActivationViewModelBase ActivationViewModel { get; }
    }
}
