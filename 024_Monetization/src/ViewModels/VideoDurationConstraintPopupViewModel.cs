/*
 * Backs a barrier popup for a video-duration limit. It exposes its text provider and two commands,
 * and each command only raises AcceptOfferPressed or ClosePressed for subscribers to handle.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class VideoDurationConstraintPopupViewModel : ViewModelBase, IBarrierViewModel
    {
        /// <summary>
        /// Set once in the constructor, so it cannot be replaced afterwards.
        /// </summary>
        public IVideoDurationConstraintTextProvider TextProvider { get; }

        public event Action AcceptOfferPressed;
        public event Action ClosePressed;

        public VideoDurationConstraintPopupViewModel(IVideoDurationConstraintTextProvider textProvider)
        {
            TextProvider = textProvider;
        }

        public ICommand GetPackCommand
        {
            // A new command is built on every read.
            get { return new DelegateCommand(delegate { AcceptOfferPressed?.Invoke(); }); }
        }

        public ICommand CloseCommand
        {
            get { return new DelegateCommand(delegate { ClosePressed?.Invoke(); }); }
        }
    }
}
