/*
 * Contract for the Fvc super sale flow. Fire takes FvcSuperSalePackStateMachineTrigger values,
 * CurrentState reports FvcSuperSalePackSellingState, and key and dialog events tell the UI what to
 * show; it has a FastSpring URL event but no offer event.
 */
using System;

namespace Monetization.Packs.SuperSale
{
    public interface IFvcSuperSalePackStateMachine
    {
        void Fire(FvcSuperSalePackStateMachineTrigger trigger, params object[] param);

        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;

        FvcSuperSalePackSellingState CurrentState { get; }

        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        event EventHandler EnterKeyShow;
        event EventHandler SuccessDialog;
        event Action Completed;
    }
}
