/*
 * Container for the super-sale flow with only a single-offer step and an enter-key step. These are
 * switched through SwitchTo, with a close command and event.
 */
using System.Windows.Input;

namespace Monetization.ViewModels
{
    public interface ISuperSalePackStateViewModel
    {
        event System.Action OnCloseClicked;
        string Title { get; }
        ISingleOfferViewModel OfferViewModel { get; set; }
        IEnterKeyViewModel EnterKeyViewModel { get; set; }
        ICommand CloseCommand { get; }

        void SwitchTo(IViewModelWithVisibility viewModel);
    }
}
