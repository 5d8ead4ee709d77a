/*
 * Backs a two-choice popup in which either button records in ConvertFullVideoButtonClicked whether
 * the full-video conversion was chosen, then asks the navigator to close this instance, so the
 * caller can read the flag after the popup closes. Commands are created lazily once and then
 * reused.
 */
using System.Windows.Input;
using Common.Commands;
using Common.Services;

namespace Monetization.ViewModels
{
    public class HalfVideoAttentionPopupViewModel : ViewModelBase
    {
        private readonly INavigator _navigator;

        private ICommand _continueCommand, _convertFullVideoCommand, _viewLoadedCommand;

        public HalfVideoAttentionPopupViewModel(INavigator navigator)
        {
            _navigator = navigator;
        }

        public ICommand ContinueCommand => _continueCommand ?? (_continueCommand = new DelegateCommand(ExecuteContinueCommand));
        public ICommand ConvertFullVideoCommand => _convertFullVideoCommand ?? (_convertFullVideoCommand = new DelegateCommand(ExecuteConvertFullVideoCommand));
        public ICommand WindowLoadedCommand => _viewLoadedCommand ?? (_viewLoadedCommand = new DelegateCommand(ExecuteWindowLoadedCommand));

        public bool ConvertFullVideoButtonClicked { get; set; }

        private void ExecuteWindowLoadedCommand()
        {
        }

        private void ExecuteConvertFullVideoCommand()
        {
            // The flag is written before closing so it is already set for any code that runs when
            // the navigator closes the popup.
            ConvertFullVideoButtonClicked = true;
            _navigator.CloseByInstance(this);
        }

        private void ExecuteContinueCommand()
        {
            ConvertFullVideoButtonClicked = false;
            _navigator.CloseByInstance(this);
        }
    }
}
