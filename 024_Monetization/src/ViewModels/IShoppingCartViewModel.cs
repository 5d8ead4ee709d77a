/*
 * Contract for the shopping cart view: commands for closing, PayPal, field focus and terms, plus
 * events for pay clicks, card pre-check failure, payment outcome and the PayPal tab.
 */
using System;
using System.Windows.Input;
using Monetization.Packs;

namespace Monetization.ViewModels
{
    public interface IShoppingCartViewModel
    {
        event EventHandler<PayButtonClickedEventArgs> OnPayButtonClicked;
        event EventHandler<PayWithPayPalButtonClickedEventArgs> OnPayWithPayPalButtonClicked;
        event Action ClosePressed;
        event Action CardPreCheckFail;
        event EventHandler<SuccessfulPaymentEventArgs> PaymentProcessSuccessful;
        event EventHandler<PayPalOpenedEventArgs> PayPalTabOpened;
        event Action PayPalTabClosed;
        event Action PaymentProcessFail;
        ICommand CloseCommand { get; }
        ICommand ClosePopupCommand { get; }
        ICommand PayWithPayPalCommand { get; }
        /// <summary>
        /// Write-only property with no getter, so its value cannot be read back through this
        /// interface.
        /// </summary>
        bool PayPalPaymentOptionButtonChecked { set; }
        ICommand InputFieldGotFocusCommand { get; }
        ICommand TermsOfUseClickCommand { get; }
    }
}
