/*
 * Hosts an exit offer with three swappable content panels: the offer, key entry and key waiting.
 * SwitchTo shows one of them at a time by hiding every assigned panel and then making the chosen
 * one visible. The panel properties are assigned from outside after construction, and any that are
 * unset are skipped when hiding. Closing is only reported through OnCloseClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Commands;

namespace Monetization.ViewModels
{
    public class ExitOfferStateViewModel : ViewModelBase, IExitOfferStateViewModel
    {
        public event Action OnCloseClicked;

        public string Title { get; }
        public ISingleOfferViewModel OfferViewModel { get; set; }
        public IEnterKeyViewModel EnterKeyViewModel { get; set; }
        public IWaitingKeyViewModel WaitingKeyViewModel { get; set; }

        private bool _isCloseButtonVisible = true;

        public ICommand CloseCommand => new DelegateCommand(() => OnCloseClicked?.Invoke());

        public bool IsCloseButtonVisible
        {
            get {return _isCloseButtonVisible;}
            set
            {
                _isCloseButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public ExitOfferStateViewModel(string title)
        {
            Title = title;
        }

        private IEnumerable<IViewModelWithVisibility> GetContentViewModels()
        {
            return new IViewModelWithVisibility[]
            {
                OfferViewModel,
                EnterKeyViewModel,
                WaitingKeyViewModel
            };
        }

        public void SwitchTo(IViewModelWithVisibility viewModel)
        {
            var viewModels = GetContentViewModels().ToArray();

            // Membership is checked with Equals against the three slots, so a null argument passes
            // while any slot is still unset and then fails when IsVisible is set.
            if (!viewModels.Contains(viewModel))
            {
                throw new ArgumentException("This view model does not contain view model to switch");
            }

            // Hiding comes first because the target is among the hidden panels; the reverse order
            // would leave nothing visible.
            HideViewModels(viewModels);
            viewModel.IsVisible = true;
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
