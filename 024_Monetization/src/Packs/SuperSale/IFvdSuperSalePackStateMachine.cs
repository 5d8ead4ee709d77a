/*
 * Contract for the Fvd super sale flow. Fire takes FvdSuperSalePackStateMachineTrigger values and
 * CurrentState reports FvdSuperSalePackSellingState. Subscribers get an offer event, both payment
 * URL events, key events carrying KeyChangedEventArgs, the success dialog and Completed.
 */
using System;

namespace Monetization.Packs.SuperSale
{
    public interface IFvdSuperSalePackStateMachine
    {
        void Fire(FvdSuperSalePackStateMachineTrigger trigger, params object[] param);

        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;

        FvdSuperSalePackSellingState CurrentState { get; }

        event EventHandler OfferShow;
        event EventHandler EnterKeyShow;

        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;

        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        event Action Completed;
    }
}
