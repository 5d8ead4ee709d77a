/*
 * View model contract for the no-audio attention popup. It provides text, thumbnail and
 * startup-location sources, show-offer, continue and close commands, and continue and close
 * events, and it is tied to GtrNoAudioSplitTest.
 */
using System;
using System.Windows.Input;
using Monetization.Services;
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.ViewModels
{
    [ShouldBeRemovedWithExperiment(typeof(GtrNoAudioSplitTest))]
    public interface INoAudioAttentionPopupViewModel
    {
        INoAudioAttentionPopupTextProvider TextProvider { get; }
        IPaidFunctionalityAttentionPopupThumbnailProvider ThumbnailProvider { get; }
        PaidFunctionalityAttentionPopupStartupLocation StartupLocation { get; }

        event Action ContinueButtonClicked;
        event Action CloseButtonClicked;

        ICommand ShowOfferCommand { get; }
        ICommand ContinueCommand { get; }
        ICommand CloseCommand { get; }
    }
}
