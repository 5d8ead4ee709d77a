/*
 * Hosts the super-sale pack state with two swappable panels, the offer and key entry, which are
 * assigned from outside. SwitchTo hides every assigned panel and then shows the chosen one. The
 * title is read from the pack forms text provider's purchase header on each access, and closing is
 * only reported through OnCloseClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Monetization.Services.TextProviders.PackForms;

namespace Monetization.ViewModels
{
    public class SuperSalePackStateViewModel : ViewModelBase,  ISuperSalePackStateViewModel
    {
        private readonly IPackFormsTextProvider _packFormsTextProvider;

        public event Action OnCloseClicked;
        public string Title => _packFormsTextProvider.PurchaseHeader;

        public SuperSalePackStateViewModel(IPackFormsTextProvider packFormsTextProvider)
        {
            _packFormsTextProvider = packFormsTextProvider;
        }

        public ISingleOfferViewModel OfferViewModel { get; set; }
        public IEnterKeyViewModel EnterKeyViewModel { get; set; }
        public ICommand CloseCommand => new DelegateCommand(() => OnCloseClicked?.Invoke());

        private IEnumerable<IViewModelWithVisibility> GetContentViewModels()
        {
            return new IViewModelWithVisibility[]
            {
                OfferViewModel,
                EnterKeyViewModel,
            };
        }

        public void SwitchTo(IViewModelWithVisibility viewModel)
        {
            var viewModels = GetContentViewModels().ToArray();

            // Membership uses Equals against both slots, so null passes while a slot is unset and
            // then fails at the IsVisible write.
            if (!viewModels.Contains(viewModel))
            {
                throw new ArgumentException("This view model does not contain view model to switch");
            }

            HideViewModels(viewModels);
            viewModel.IsVisible = true;
            // Re-announcing Title makes bindings read the provider's current purchase header
            // again.
            OnPropertyChanged(nameof(Title));
        }

        private void HideViewModels(IEnumerable<IViewModelWithVisibility> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                if (viewModel != null)
                {
                    viewModel.IsVisible = false;
                }
            }
        }
    }
}
