/*
 * Exposes one up-sale offer to the view: its title, and a command that runs the offer's Accepted
 * action.
 */
using System.Windows.Input;
using Common.ViewModels;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    public class UpSaleOfferViewModel : ViewModelBase
    {
        private readonly UpSaleOffer _offer;
        private ICommand _acceptOfferCommand;

        public UpSaleOfferViewModel(UpSaleOffer offer)
        {
            _offer = offer;
            Title = _offer.Title;
        }

        public string Title { get; }

        /// <summary>
        /// The command is created on first access and cached. The null-conditional calls make it do
        /// nothing when the offer or its action is null.
        /// </summary>
        public ICommand AcceptOfferCommand => _acceptOfferCommand ?? (_acceptOfferCommand = new DelegateCommand(() => _offer?.Accepted?.Invoke()));
    }
}
