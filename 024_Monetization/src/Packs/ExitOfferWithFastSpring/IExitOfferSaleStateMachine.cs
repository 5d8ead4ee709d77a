/*
 * Contract of the exit-offer state machine: callers fire triggers and subscribe to the events
 * raised as states are entered.
 */
using System;

namespace Monetization.Packs.ExitOfferWithFastSpring
{
    public interface IExitOfferSaleStateMachine
    {
        ExitOfferSellingState CurrentState { get; }

        /// <summary>
        /// In ExitOfferSaleStateMachine, param carries the offer or key for triggers that need one,
        /// and a trigger not allowed in CurrentState throws InvalidOperationException.
        /// </summary>
        void Fire(ExitOfferStateMachineTrigger trigger, params object[] param);

        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        event EventHandler OfferShow;
        event EventHandler EnterKeyShow;
        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        event Action Completed;
        event Action OfferDeclined;
    }
}
