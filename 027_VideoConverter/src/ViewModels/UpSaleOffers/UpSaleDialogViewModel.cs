/*
 * Builds the dialog title, the header and the suggested offer list for a pack that has just been
 * activated, and re-raises the accept command as the OnAcceptButtonClicked event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.ViewModels;
using VideoConverter.Commands;
using VideoConverter.Models.Packs;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    public class UpSaleDialogViewModel : ViewModelBase
    {
        private ICommand _acceptCommand;
        public ObservableCollection<UpSaleOfferViewModel> SuggestedPacks { get; } = new ObservableCollection<UpSaleOfferViewModel>();

        public UpSaleDialogViewModel(Models.Packs.Packs pack, IUpSaleOffersProvider upSaleOffersProvider)
        {
            Title = $"Enjoy MiroVia {EnumHelper.GetDisplayName(pack)}";

            // With UpSaleOffersProvider this sequence is lazy, so the foreach and the Any call
            // below each evaluate it again, reading the license keys both times.
            var offers = upSaleOffersProvider.GetOffers(pack);
            foreach (var offer in offers)
            {
                SuggestedPacks.Add(new UpSaleOfferViewModel(offer));
            }

            // A pack with display name X gives the header "X successfully activated."; the suffix
            // is added only when there is at least one offer.
            Header = $"{EnumHelper.GetDisplayName(pack)} successfully activated.";
            if (offers.Any())
            {
                Header += " You may also want:";
            }
        }

        public string Title { get; }
        public string Header { get; }

        public ICommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new DelegateCommand(AcceptCommandExecute));

        public event Action OnAcceptButtonClicked;

        private void AcceptCommandExecute()
        {
            OnOnAcceptButtonClicked();
        }

        /// <summary>
        /// Protected and virtual, so derived view models can change how the accept click is raised.
        /// </summary>
        protected virtual void OnOnAcceptButtonClicked()
        {
            OnAcceptButtonClicked?.Invoke();
        }
    }
}
