/*
 * Describes the container view model for a pack purchase flow. It holds one child view model per
 * step (offer, survey, discount, enter key and waiting for key) and moves between them through
 * SwitchTo.
 */
using System;
using System.Windows.Input;
using Monetization.Model;

namespace Monetization.ViewModels
{
    public interface IPackStateViewModel
    {
        string Title { get; }
        OfferDesign OfferDesign { get; }
        IOfferViewModel OfferViewModel { get; set; }
        ISurveyAfterOfferViewModel SurveyAfterOfferViewModel { get; set; }
        IDiscountOfferViewModel DiscountOfferViewModel { get; set; }
        IEnterKeyViewModel EnterKeyViewModel { get; set; }
        IWaitingKeyViewModel WaitingKeyViewModel { get; set; }
        ICommand CloseCommand { get; }

        /// <summary>
        /// Accepts any child that exposes IsVisible, such as the offer, survey and waiting-key view
        /// models.
        /// </summary>
        void SwitchTo(IViewModelWithVisibility viewModel);

        bool IsAnimalVisible { get; }
        bool IsCloseButtonVisible { get; set; }
        bool IsEnabled { get; set; }

        event Action CloseClicked;
    }
}
