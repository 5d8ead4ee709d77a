/*
 * Reuses the paid functionality attention popup view model under a separate type with no behaviour
 * of its own: every argument goes unchanged to the base class, which handles the commands,
 * analytics and closing.
 */
using System;
using Common.Commands;
using Common.Models;
using Monetization.Services;

namespace Monetization.ViewModels
{
    public class PaidFunctionalityAudioAttentionPopupViewModel : PaidFunctionalityAttentionPopupViewModel
    {
        public PaidFunctionalityAudioAttentionPopupViewModel(IPresenter presenter,
            IPaidFunctionalityAttentionPopupTextProvider textProvider,
            IPaidFunctionalityAttentionPopupThumbnailProvider thumbnailProvider,
            IPaidFunctionalityAttentionPopupAnalyticsSender analyticsSender,
            PaidFunctionalityAttentionPopupStartupLocation startupLocation,
            Action showOffer)
            : base(presenter, textProvider, thumbnailProvider, analyticsSender, startupLocation, showOffer)
        {
        }
    }
}
