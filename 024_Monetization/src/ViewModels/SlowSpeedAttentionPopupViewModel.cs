/*
 * Backs a slow-speed attention popup whose two lazily created commands only raise
 * ShowOfferButtonClicked or ContinueButtonClicked. The view model neither closes itself nor
 * records anything, so subscribers decide what each choice does.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class SlowSpeedAttentionPopupViewModel : ViewModelBase
    {
        public ISlowSpeedAttentionPopupTextProvider TextProvider { get; }

        public event Action ContinueButtonClicked;
        public event Action ShowOfferButtonClicked;

        /// <summary>
        /// Cached after the first read, so every read returns the same command instance for each
        /// action.
        /// </summary>
        private ICommand _showOfferCommand, _continueCommand;

        public SlowSpeedAttentionPopupViewModel(ISlowSpeedAttentionPopupTextProvider textProvider)
        {
            TextProvider = textProvider;
        }

        public ICommand ShowOfferCommand => _showOfferCommand ?? (_showOfferCommand = new DelegateCommand(ExecuteShowOfferCommand));
        public ICommand ContinueCommand => _continueCommand ?? (_continueCommand = new DelegateCommand(ExecuteContinueCommand));

        private void ExecuteShowOfferCommand()
        {
            ShowOfferButtonClicked?.Invoke();
        }

        private void ExecuteContinueCommand()
        {
            ContinueButtonClicked?.Invoke();
        }
    }
}
