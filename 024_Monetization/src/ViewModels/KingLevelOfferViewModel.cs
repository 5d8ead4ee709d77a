/*
 * Presents a single offer, with its button and header texts read once from the provider at
 * construction. The PayPal and card commands set IsBusy before raising their event with the offer,
 * while the already-have-key command raises its event without touching IsBusy. Hiding the view
 * clears IsBusy, so a busy state does not carry over to the next time it is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Commands;
using Monetization.Payments;
using Monetization.Services.TextProviders.KingLevel;

namespace Monetization.ViewModels
{
    public class KingLevelOfferViewModel : ViewModelBase, ISingleOfferViewModel
    {
        private bool _isVisible;
        private bool _isBusy;

        public KingLevelOfferViewModel(IOffer offer, IKingLevelFormTextProvider packFormsTextProvider)
        {
            Offer = offer;
            PayPalButtonText = packFormsTextProvider.PayPalButtonText;
            PayWithCardButtonText = packFormsTextProvider.PayWithCardButtonText;
            KingPackHeader = packFormsTextProvider.KingPackHeader;
            KingPackSubheaderPart1 = packFormsTextProvider.KingPackSubheaderPart1;
            KingPackSubheaderPart2 = packFormsTextProvider.KingPackSubheaderPart2;
            KingPackSubheaderPart3 = packFormsTextProvider.KingPackSubheaderPart3;
            KingPackFeatures = packFormsTextProvider.KingPackFeatures;
        }

        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action<IOffer> OnPayWithCardFromPriceLabelClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;

        /// <summary>
        /// Hiding resets IsBusy before IsVisible is announced; showing leaves IsBusy as it is.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                if (!_isVisible)
                    IsBusy = false;

                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        /// <summary>
        /// Each read creates a new command instance; none is cached.
        /// </summary>
        public ICommand PayPalCommand => new DelegateCommand(PayPalCommandExecute);
        public ICommand PayWithCardCommand => new DelegateCommand(PayWithCardCommandExecute);
        public ICommand AlreadyHaveKeyCommand => new DelegateCommand(AlreadyHaveKeyCommandExecute);
        public string PayPalButtonText { get; }
        public string PayWithCardButtonText { get; }
        public string KingPackHeader { get; }
        public string KingPackSubheaderPart1 { get; }
        public string KingPackSubheaderPart2 { get; }
        public string KingPackSubheaderPart3 { get; }
        public List<string> KingPackFeatures { get; }
        public IOffer Offer { get; }

        /// <summary>
        /// Fixed to the one-button layout for this offer.
        /// </summary>
        public Model.PaymentButtonCountsVariants PaymentButtonCountsVariant =>
            Model.PaymentButtonCountsVariants.OneButton;

        /// <summary>
        /// IsBusy is raised before the event, so the view is already busy while subscribers handle
        /// the payment request.
        /// </summary>
        private void PayPalCommandExecute()
        {
            IsBusy = true;
            OnPayPalButtonClicked?.Invoke(Offer);
        }

        private void PayWithCardCommandExecute()
        {
            IsBusy = true;
            OnPayWithCardButtonClicked?.Invoke(Offer);
        }

        private void AlreadyHaveKeyCommandExecute()
        {
            OnAlreadyHaveKeyButtonClicked?.Invoke();
        }
    }
}
