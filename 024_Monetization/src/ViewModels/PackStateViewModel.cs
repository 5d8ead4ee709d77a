/*
 * Holds the content view models of a purchase window and controls which of them is visible.
 * SwitchTo hides every assigned content view model and then shows the requested one. The close
 * command hides them all and then raises CloseClicked. Title and OfferDesign are read from their
 * providers on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Monetization.Model;
using Monetization.Services.DesignProviders;
using Monetization.Services.TextProviders.PackForms;



namespace Monetization.ViewModels
{
    public class PackStateViewModel : ViewModelBase, IPackStateViewModel
    {
        private readonly IPackFormsTextProvider _textProvider;
        private readonly IOfferDesignProvider _offerDesignProvider;

        private DelegateCommand _closeCommand;
        private bool _isEnabled = true;
        private bool _isCloseButtonVisible = true;

        public PackStateViewModel(IPackFormsTextProvider textProvider, IOfferDesignProvider offerDesignProvider)
        {
            _textProvider = textProvider;
            _offerDesignProvider = offerDesignProvider;
        }

        public string Title => _textProvider.PurchaseHeader;

        public OfferDesign OfferDesign => _offerDesignProvider.GetOfferDesign();

        /// <summary>
        /// These content slots are assigned from outside after construction, and any of them may
        /// stay null.
        /// </summary>
        public IOfferViewModel OfferViewModel { get; set; }

        public ISurveyAfterOfferViewModel SurveyAfterOfferViewModel { get; set; }

        public IDiscountOfferViewModel DiscountOfferViewModel { get; set; }

        public IEnterKeyViewModel EnterKeyViewModel { get; set; }

        public IWaitingKeyViewModel WaitingKeyViewModel { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// A new array is built on each read, so it reflects the current slot values, including
        /// nulls.
        /// </summary>
        private IEnumerable<IViewModelWithVisibility> ContentViewModels
        {
            get
            {
                return new IViewModelWithVisibility[]
                       { OfferViewModel, DiscountOfferViewModel, EnterKeyViewModel, WaitingKeyViewModel, SurveyAfterOfferViewModel };
            }
        }

        public void SwitchTo(IViewModelWithVisibility viewModel)
        {
            // Only an instance currently held in one of the five slots is accepted. Any other
            // instance throws ArgumentException.
            if (!ContentViewModels.Contains(viewModel))
            {
                throw new ArgumentException("This view model does not contain view model to switch");
            }
      
            // All slots are hidden before the target is shown, so the target's setter runs last.
            // For OfferViewModel, showing it resets the selection to LifeTime.
            HideViewModels(ContentViewModels);
            viewModel.IsVisible = true;
           
            // IsAnimalVisible depends on DiscountOfferViewModel's visibility, which may have just
            // changed.
            OnPropertyChanged(nameof(IsAnimalVisible));
            OnPropertyChanged(nameof(Title));
        }

        public bool IsAnimalVisible => DiscountOfferViewModel != null && DiscountOfferViewModel.IsVisible;

        public bool IsCloseButtonVisible
        {
            get { return _isCloseButtonVisible; }

            set
            {
                _isCloseButtonVisible = value;
                OnPropertyChanged(nameof(IsCloseButtonVisible));
            }
        }

        #region Events

        public event Action CloseClicked;

        #endregion Events

        #region Methods

        private void ExecuteCloseCommand()
        {
            // Content is hidden before CloseClicked is raised. For OfferViewModel, hiding also
            // clears IsBusy.
            HideViewModels(ContentViewModels);
            CloseClicked?.Invoke();        
        }

        private void HideViewModels(IEnumerable<IViewModelWithVisibility> viewModels)
        {
          
            foreach (var vm in viewModels)
            {
                // Unassigned slots are skipped.
                if (vm == null) continue;
                vm.IsVisible = false;
            }
        }
 

        #endregion Methods
    }
}
