/*
 * Backs an attention popup about paid functionality that offers to show an offer, continue or
 * close. Each command reports its click to the analytics sender and closes the popup through the
 * presenter. The popup's own showing is reported when the presenter raises PopupShown. The
 * show-offer path runs the injected callback only after the popup has been closed.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Common.Models;
using Monetization.Services;

namespace Monetization.ViewModels
{
    public class PaidFunctionalityAttentionPopupViewModel : ViewModelBase, IPaidFunctionalityAttentionPopupViewModel
    {
        public IPaidFunctionalityAttentionPopupTextProvider TextProvider { get; }

        public IPaidFunctionalityAttentionPopupThumbnailProvider ThumbnailProvider { get; }

        public PaidFunctionalityAttentionPopupStartupLocation StartupLocation { get; }

        public event Action ContinueButtonClicked;
        public event Action CloseButtonClicked;

        private readonly IPresenter _presenter;

        private readonly IPaidFunctionalityAttentionPopupAnalyticsSender _analyticsSender;

        private readonly Action _showOffer;

        private ICommand _showOfferCommand, _continueCommand, _closeCommand;

        public PaidFunctionalityAttentionPopupViewModel(IPresenter presenter,
            IPaidFunctionalityAttentionPopupTextProvider textProvider,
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

            // The handler is attached once per instance and stays attached, so every PopupShown
            // the presenter raises sends a show event.
            _presenter.PopupShown += (sender, args) => _analyticsSender.SendShowPopupEvent();
        }

        public ICommand ShowOfferCommand => _showOfferCommand ?? (_showOfferCommand = new DelegateCommand(ExecuteShowOfferCommand));
        public ICommand ContinueCommand => _continueCommand ?? (_continueCommand = new DelegateCommand(ExecuteContinueCommand));
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(ExecuteCloseCommand));

        private void ExecuteShowOfferCommand()
        {
            _analyticsSender.SendRemoveBrandingClickEvent();
            _presenter.Close();
            // Invoked without a null check, so showOffer must be non-null when this command runs;
            // it comes after Close, so whatever it starts runs once the popup is already closed.
            _showOffer.Invoke();
        }

        private void ExecuteContinueCommand()
        {
            // Subscribers are notified before analytics and before Close is called.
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
