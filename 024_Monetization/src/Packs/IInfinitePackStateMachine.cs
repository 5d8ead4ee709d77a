/*
 * Contract for the infinite pack selling flow: triggers go in through Fire with optional
 * parameters, and one event per screen or step comes out, including a barrier event but no
 * CurrentState.
 */
using Monetization.Payments;
using System;

namespace Monetization.Packs
{
    public interface IInfinitePackStateMachine
    {
        void Fire(InfinitePackStateMachineTrigger trigger, params object[] param);

        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        event EventHandler OfferShow;
        event EventHandler EnterKeyShow;
        event EventHandler BarrierShow;
        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        event Action Completed;
    }
}
