/*
 * Defines the view model for a popup warning that a feature is paid. It supplies text and
 * thumbnail providers, a startup placement, and commands to show the offer, continue or close.
 */
using System;
using System.Windows.Input;
using Monetization.Services;

namespace Monetization.ViewModels
{
    public enum PaidFunctionalityAttentionPopupStartupLocation
    {
        Default,
        Custom,
    }


    public interface IPaidFunctionalityAttentionPopupViewModel
    {
        IPaidFunctionalityAttentionPopupTextProvider TextProvider { get; }
        IPaidFunctionalityAttentionPopupThumbnailProvider ThumbnailProvider { get; }
        PaidFunctionalityAttentionPopupStartupLocation StartupLocation { get; }

        /// <summary>
        /// Continue and close exist both as bindable commands and as events, while show-offer has
        /// only a command.
        /// </summary>
        event Action ContinueButtonClicked;
        event Action CloseButtonClicked;

        ICommand ShowOfferCommand { get; }
        ICommand ContinueCommand { get; }
        ICommand CloseCommand { get; }
    }
}
