/*
 * Contract for the exit offer flow. Callers push triggers through Fire, with any data as extra
 * parameters, read CurrentState, and subscribe to one event per screen or step the flow enters.
 */
using Monetization.Payments;
using System;

namespace Monetization.Packs.Downloader
{
    public interface IExitOfferSaleStateMachine
    {
        ExitOfferSellingState CurrentState { get; }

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
