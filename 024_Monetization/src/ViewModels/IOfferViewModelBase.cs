/*
 * Defines the payment contract shared by the multi-offer and single-offer screens. It has commands
 * for PayPal, card and existing-key actions, matching events that carry the chosen offer, and a
 * busy flag.
 */
using System.Windows.Input;
using Monetization.Model;
using Monetization.Payments;

namespace Monetization.ViewModels
{
    public interface IOfferViewModelBase : IViewModelWithVisibility
    {
        ICommand PayPalCommand { get; }
        ICommand PayWithCardCommand { get; }
        ICommand AlreadyHaveKeyCommand { get; }

        event System.Action<IOffer> OnPayPalButtonClicked;
        event System.Action<IOffer> OnPayWithCardButtonClicked;
        /// <summary>
        /// Raised apart from OnPayWithCardButtonClicked, so handlers can tell a price-label click
        /// from a card-button click.
        /// </summary>
        event System.Action<IOffer> OnPayWithCardFromPriceLabelClicked;
        event System.Action OnAlreadyHaveKeyButtonClicked;
        bool IsBusy { get; set; }
        PaymentButtonCountsVariants PaymentButtonCountsVariant { get; }
        string PayPalButtonText { get; }
        string PayWithCardButtonText { get; }
    }
}
