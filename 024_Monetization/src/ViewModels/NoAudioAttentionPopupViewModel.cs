/*
 * Drives an attention popup with three actions: show an offer, continue, or close. Each action
 * sends its own analytics event and closes the popup through the presenter. Continue and close
 * also raise a public event first. Show-offer instead closes the popup and then runs the callback
 * it was given. A show event is sent whenever the presenter reports the popup as shown.
 */
using Common.Commands;
using Common.Models;
using Monetization.Services;
using SplitTesting;
using SplitTesting.Tests;
using System;
using System.Windows.Input;

namespace Monetization.ViewModels
{
    /// <summary>
    /// Ties this class to the GtrNoAudioSplitTest experiment type through the
    /// ShouldBeRemovedWithExperiment attribute.
    /// </summary>
    [ShouldBeRemovedWithExperiment(typeof(GtrNoAudioSplitTest))]
    public class NoAudioAttentionPopupViewModel : ViewModelBase, INoAudioAttentionPopupViewModel
    {
        private readonly IPresenter _presenter;
        private readonly IPaidFunctionalityAttentionPopupAnalyticsSender _analyticsSender;
        /// <summary>
        /// Callback run after the popup closes, when the user picks the offer.
        /// </summary>
        private readonly Action _showOffer;

        private ICommand _showOfferCommand;
        private ICommand _continueCommand;
        private ICommand _closeCommand;

        public event Action ContinueButtonClicked;

        public event Action CloseButtonClicked;

        public NoAudioAttentionPopupViewModel(
            IPresenter presenter, 
            INoAudioAttentionPopupTextProvider textProvider,
            IPaidFunctionalityAttentionPopupThumbnailProvider thumbnailProvider, 
            IPaidFunctionalityAttentionPopupAnalyticsSender analyticsSender,
            PaidFunctionalityAttentionPopupStartupLocation startupLocation,
            Action showOffer)
        {
            _presenter = presenter;
            _analyticsSender = analyticsSender;
            _showOffer = showOffer;

            TextProvider = textProvider;
            ThumbnailProvider = thumbnailProvider;
            StartupLocation = startupLocation;

            // The subscription is never removed, so every PopupShown raised by this presenter
            // sends another show event.
            _presenter.PopupShown += (sender, args) =>
            {
                _analyticsSender.SendShowPopupEvent();
            };
        }

        public INoAudioAttentionPopupTextProvider TextProvider { get; }
        public IPaidFunctionalityAttentionPopupThumbnailProvider ThumbnailProvider { get; }
        public PaidFunctionalityAttentionPopupStartupLocation StartupLocation { get; }

        /// <summary>
        /// The commands are created on first read and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        public ICommand ShowOfferCommand
        {
            get { return _showOfferCommand ?? (_showOfferCommand = new DelegateCommand(ExecuteShowOfferCommand)); }
        }

        public ICommand ContinueCommand
        {
            get { return _continueCommand ?? (_continueCommand = new DelegateCommand(ExecuteContinueCommand)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(ExecuteCloseCommand)); }
        }

        /// <summary>
        /// Closing happens before the callback, so the popup is closed before the offer is shown.
        /// </summary>
        private void ExecuteShowOfferCommand()
        {
            _analyticsSender.SendRemoveBrandingClickEvent();
            _presenter.Close();
            _showOffer();
        }

        /// <summary>
        /// Subscribers are notified before the analytics event is sent and before the popup closes.
        /// </summary>
        private void ExecuteContinueCommand()
        {
            ContinueButtonClicked?.Invoke();
            _analyticsSender.SendContinueClickEvent();
            _presenter.Close();
        }

        private void ExecuteCloseCommand()
        {
            CloseButtonClicked?.Invoke();
            _analyticsSender.SendClosePopupEvent();
            _presenter.Close();
        }
    }
}
