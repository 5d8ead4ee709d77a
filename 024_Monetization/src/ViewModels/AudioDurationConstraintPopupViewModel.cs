/*
 * Backs a barrier popup for an audio-duration limit. It exposes the text provider and two
 * commands, and each command only raises a plain event (AcceptOfferPressed or ClosePressed),
 * leaving all handling to subscribers.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class AudioDurationConstraintPopupViewModel : ViewModelBase, IBarrierViewModel
    {
        public IAudioDurationConstraintTextProvider TextProvider { get; set; }

        public event Action AcceptOfferPressed;
        public event Action ClosePressed;

        public AudioDurationConstraintPopupViewModel(IAudioDurationConstraintTextProvider textProvider)
        {
            TextProvider = textProvider;
        }

        /// <summary>
        /// Each read builds a new DelegateCommand, so no command instance is cached or shared.
        /// </summary>
        public ICommand GetPackCommand
        {
            get { return new DelegateCommand(delegate { AcceptOfferPressed?.Invoke(); }); }
        }

        public ICommand CloseCommand
        {
            get { return new DelegateCommand(delegate { ClosePressed?.Invoke(); }); }
        }
    }
}
