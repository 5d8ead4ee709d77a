/*
 * Backs the exit offer panel, whose constructor copies the header, subheader, feature and button
 * texts once from the text provider. Its commands raise events that carry the offer to the hosting
 * state view model, which acts on it. Visibility is driven from outside through IsVisible, which
 * also refreshes the IsSoftVisible binding and clears IsBusy on hiding. No setter here compares
 * the old and new values, so every write raises a notification.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Services.TextProviders.KingLevel;
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.ViewModels
{
    public class ExitOfferViewModel : ViewModelBase, ISingleOfferViewModel
    {
        private bool _isVisible;
        private bool _isBusy;

        public PaymentButtonCountsVariants PaymentButtonCountsVariant { get; } = PaymentButtonCountsVariants.TwoButtons;
        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action<IOffer> OnPayWithCardFromPriceLabelClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;
        public event Action OnCloseButtonClicked;
        public string OfferHeader { get; }
        public string OfferSubheaderPart1 { get; }
        public string OfferSubheaderPart2 { get; }
        public string OfferSubheaderPart3 { get; }
        public List<string> OfferFeatures { get; }
        public string OfferFooterHeader { get; }
        public string PayPalButtonText { get; }
        public string PayWithCardButtonText { get; }
        public IOffer Offer { get; }

        public ExitOfferViewModel(IOffer offer, IExitOfferTextProvider packFormsTextProvider)
        {
            Offer = offer;

            PayPalButtonText = packFormsTextProvider.PayPalButtonText;
            PayWithCardButtonText = packFormsTextProvider.PayWithCardButtonText;

            OfferHeader = packFormsTextProvider.OfferHeader;
            OfferSubheaderPart1 = packFormsTextProvider.OfferSubheaderPart1;
            OfferSubheaderPart2 = packFormsTextProvider.OfferSubheaderPart2;
            OfferSubheaderPart3 = packFormsTextProvider.OfferSubheaderPart3;
            OfferFeatures = packFormsTextProvider.OfferFeatures;
            OfferFooterHeader = packFormsTextProvider.OfferFooterHeader;

            // The method below returns true, so the variant always ends as OneButton despite the
            // TwoButtons initializer.
            if (IsNeedToShowSingleBuyButton())
            {
                PaymentButtonCountsVariant = PaymentButtonCountsVariants.OneButton;
            }
           
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                // IsSoftVisible has no field of its own: this write only makes it raise
                // PropertyChanged, after which bindings read _isVisible through its getter, so
                // both properties report the same value.
                IsSoftVisible = value;
                if (!_isVisible)
                {
                    // Clearing busy on hide means a payment started with PayPal does not leave the
                    // panel busy the next time it is shown.
                    IsBusy = false;
                }
                OnPropertyChanged();
            }
        }

        public bool IsSoftVisible
        {
            get
            {
                return _isVisible;
            }
            // The assigned value is ignored; any write only re-announces the property, whose
            // getter mirrors IsVisible.
            set
            {
                OnPropertyChanged(); //update binding
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public ICommand PayPalCommand
        {
            get { return new DelegateCommand(PayPalCommandExecute); }
        }

        public ICommand PayWithCardCommand
        {
            get { return new DelegateCommand(PayWithCardCommandExecute); }
        }

        public ICommand AlreadyHaveKeyCommand
        {
            get { return new DelegateCommand(AlreadyHaveKeyCommandExecute); }
        }

        public ICommand CloseCommand
        {
            get { return new DelegateCommand(CloseCommandExecute); }
        }

        private void CloseCommandExecute()
        {
            OnCloseButtonClicked?.Invoke();
        }

        private void PayPalCommandExecute()
        {
            // Busy is raised before subscribers run, so the view reflects the pending PayPal
            // payment while handlers work.
            IsBusy = true;
            OnPayPalButtonClicked?.Invoke(Offer);
        }

        private void PayWithCardCommandExecute()
        {
            OnPayWithCardButtonClicked?.Invoke(Offer);
        }

        private void AlreadyHaveKeyCommandExecute()
        {
            OnAlreadyHaveKeyButtonClicked?.Invoke();
        }

        private static bool IsNeedToShowSingleBuyButton()
        {
            return true;
        }

        /// <summary>
        /// Evaluated on each read: hidden only when the StayOpenThreePriceOfferV2 split test is
        /// added and rolled into its Enabled group.
        /// </summary>
        public bool AlreadyHaveKeyLinkVisible => !SplitTests.Get<StayOpenThreePriceOfferV2SplitTest>().AddedAndRolledWith(StayOpenThreePriceOfferV2SplitTest.Groups.Enabled);
    }
}
