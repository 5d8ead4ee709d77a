/*
 * Contract for the exit offer sale flow. Callers push ExitOfferStateMachineTrigger values into
 * Fire and read CurrentState. The UI subscribes to one event per stage: URL events carry
 * OfferAcceptedEventArgs and key events carry KeyChangedEventArgs.
 */
using System;

namespace Monetization.Packs.ExitOffer
{
    public interface IExitOfferSaleStateMachine
    {
        bool HasKeyBeenActivatedAutomatically();

        /// <summary>
        /// Because param is a params array, triggers that need no extra data can be fired with no
        /// further arguments.
        /// </summary>
        void Fire(ExitOfferStateMachineTrigger trigger, params object[] param);

        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;

        ExitOfferSellingState CurrentState { get; }

        event EventHandler OfferShow;

        event EventHandler EnterKeyShow;
        event EventHandler EnterReceivedKeyShow;
        event EventHandler WaitingForKeyShow;

        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;

        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;

        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        event EventHandler EnterKeyTypingClose;

        event Action Completed;
        event Action OfferDeclined;
    }
}
