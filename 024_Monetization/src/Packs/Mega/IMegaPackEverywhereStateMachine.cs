/*
 * Contract for the mega pack flow, driven the same way. Fire takes
 * MegaPackEverywhereStateMachineTrigger values and CurrentState reports a
 * MegaPackEverywhereSellingState. It adds events for a discount offer and a web offer.
 */
using System;

namespace Monetization.Packs.Mega
{
    public interface IMegaPackEverywhereStateMachine
    {
        bool HasKeyBeenActivatedAutomatically();

        void Fire(MegaPackEverywhereStateMachineTrigger trigger, params object[] param);

        /// <summary>
        /// Unlike the exit offer contract, these URL events are plain Action delegates with no
        /// sender, carrying a bool alongside OfferAcceptedEventArgs.
        /// </summary>
        event Action<OfferAcceptedEventArgs, bool> UrlFastspringOpening;
        event Action<OfferAcceptedEventArgs, bool> UrlPayPalOpening;

        MegaPackEverywhereSellingState CurrentState { get; }

        event EventHandler OfferShow;
        event EventHandler DiscountOfferShow;

        event EventHandler EnterKeyShow;
        event EventHandler EnterKeyTypingClose;
        event EventHandler EnterReceivedKeyShow;
        event EventHandler WaitingForKeyShow;

        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;

        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;

        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        event EventHandler WebOfferShow;

        event Action Completed;
    }
}
