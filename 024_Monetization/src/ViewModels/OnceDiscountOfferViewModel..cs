/*
 * Supplies a discount offer view model that never appears. IsVisible and IsBusy always read false
 * and ignore writes. Nothing in the class assigns its commands, offer, text provider or button
 * texts, so these stay null and CountdownTime stays TimeSpan.Zero. Its events are declared for the
 * interface but never raised here.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class AlwaysInvisibleDiscountOfferViewModel : ViewModelBase, IDiscountOfferViewModel
    {
        public ICommand PayPalCommand { get; }
        public ICommand PayWithCardCommand { get; }
        public ICommand AlreadyHaveKeyCommand { get; }
        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action<IOffer> OnPayWithCardFromPriceLabelClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;

        public bool IsVisible 
        {
            get { return false; }
            set {}
        }

        public bool IsBusy
        {
            get { return false; }
            set {}
        }

        public IOffer Offer { get; }
        public IDiscountOfferTextProvider TextProvider { get; }
        /// <summary>
        /// Fixed at TwoButtons on every read.
        /// </summary>
        public PaymentButtonCountsVariants PaymentButtonCountsVariant => PaymentButtonCountsVariants.TwoButtons;
        public TimeSpan CountdownTime { get; }
        public string PayPalButtonText { get; }
        public string PayWithCardButtonText { get; }
    }
}
