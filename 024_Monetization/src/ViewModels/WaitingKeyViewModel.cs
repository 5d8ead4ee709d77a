/*
 * Holds a visibility flag that notifies on change and exposes two activation texts, each read from
 * the provider.
 */
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class WaitingKeyViewModel : ViewModelBase, IWaitingKeyViewModel
    {
        private bool _isVisible;
        private readonly IWaitingKeyTextProvider _waitingKeyTextProvider;

        public WaitingKeyViewModel(IWaitingKeyTextProvider waitingKeyTextProvider)
        {
            _waitingKeyTextProvider = waitingKeyTextProvider;
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// Read through the provider on every access. No change notification is raised for these
        /// two texts.
        /// </summary>
        public string TryingToActivateText => _waitingKeyTextProvider.TryingToActivateText;

        public string KeyHasBeenSentText => _waitingKeyTextProvider.KeyHasBeenSentText;
    }
}
