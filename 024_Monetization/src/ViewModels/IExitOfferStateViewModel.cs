/*
 * Container for the exit offer window. It holds the offer, enter-key and waiting-key pages, a
 * title, a close command and the close-button visibility flag. SwitchTo takes a page as an
 * IViewModelWithVisibility, and OnCloseClicked reports closing.
 */
using System;
using System.Windows.Input;

namespace Monetization.ViewModels
{
    public interface IExitOfferStateViewModel
    {
        event Action OnCloseClicked;

        string Title { get; }

        // Page instances
        ISingleOfferViewModel OfferViewModel { get; set; }
        IEnterKeyViewModel EnterKeyViewModel { get; set; }
        IWaitingKeyViewModel WaitingKeyViewModel { get; set; }

        // Windows commands
        ICommand CloseCommand { get; }

        // Header close button visibility setting
        bool IsCloseButtonVisible { get; set; }

        // Methods
        void SwitchTo(IViewModelWithVisibility viewModel);
    }
}
