/*
 * Backs a discount offer panel that holds the offer, its texts and a countdown, and turns the
 * PayPal, card and already-have-key buttons into events that carry the offer to subscribers, who
 * act on it. The pay commands set IsBusy before raising their event. Hiding the panel through
 * IsVisible clears IsBusy again, so a busy state does not carry into the next showing.
 * CountdownTime and IsVisible are set from outside, and they notify only when the value actually
 * changes, as IsBusy does.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using Common.Annotations;
using Common.Commands;
using Common.ViewModels;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Services.TextProviders;
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.ViewModels
{
    public class DiscountOfferViewModel : ViewModelBase, IDiscountOfferViewModel
    {
        private TimeSpan _countdownTime;
        private bool _isVisible;
        private bool _isBusy;

        /// <summary>
        /// Starts as TwoButtons, but the constructor switches it to OneButton whenever
        /// IsNeedToShowSingleBuyButton returns true, and that method returns true on every
        /// construction.
        /// </summary>
        public PaymentButtonCountsVariants PaymentButtonCountsVariant { get; } = PaymentButtonCountsVariants.TwoButtons;
        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action<IOffer> OnPayWithCardFromPriceLabelClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;
        public string PayPalButtonText { get; }
        public string PayWithCardButtonText { get; }
        /// <summary>
        /// Evaluated on each read: the link is hidden only when the StayOpenThreePriceOfferV2 split
        /// test is added and rolled into its Enabled group.
        /// </summary>
        public bool AlreadyHaveKeyLinkVisible => !SplitTests.Get<StayOpenThreePriceOfferV2SplitTest>().AddedAndRolledWith(StayOpenThreePriceOfferV2SplitTest.Groups.Enabled);
        public IOffer Offer { get; }

        public DiscountOfferViewModel(IOffer offer, IDiscountOfferTextProvider discountOfferTextProvider,
            IPaymentsButtonTextProvider paymentsButtonTextProvider)
        {
            Offer = offer;
            TextProvider = discountOfferTextProvider;
            PayPalButtonText = paymentsButtonTextProvider.PayPalButtonText;
            PayWithCardButtonText = paymentsButtonTextProvider.PayWithCardButtonText;

            if (IsNeedToShowSingleBuyButton())
            {
                PaymentButtonCountsVariant = PaymentButtonCountsVariants.OneButton;
            }
        }

        public IDiscountOfferTextProvider TextProvider { get; }

        /// <summary>
        /// Builds a new brush on every read, choosing one of two fixed colours from
        /// ImprovedOffers.IsEnabled; the brush is not cached and raises no change notification.
        /// </summary>
        public SolidColorBrush PackNameForeground => new SolidColorBrush(ImprovedOffers.IsEnabled ? Color.FromRgb(228, 28, 44) : Color.FromRgb(252, 161, 33));

        public TimeSpan CountdownTime
        {
            get { return _countdownTime; }
            set
            {
                if (_countdownTime == value)
                {
                    return;
                }

                _countdownTime = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                // Runs before this property's own notification, so on hiding the IsBusy change is
                // announced before the IsVisible change.
                OnVisibilityChanged();
                OnPropertyChanged();
            }
        }


        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) 
                {
                    return;
                }
                
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public ICommand PayPalCommand
        {
            // Each read creates a new command object whose execution goes to the private handler
            // below.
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

        private void PayPalCommandExecute()
        {
            // Busy is set before subscribers run so the view can show progress while the payment
            // starts; it is cleared only by hiding the panel or by an outside IsBusy write.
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

        private void OnVisibilityChanged()
        {
            if (!IsVisible)
            {
                IsBusy = false;
            }
        }

        private bool IsNeedToShowSingleBuyButton()
        {
            return true;
        }
    }
}
