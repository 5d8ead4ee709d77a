/*
 * Contract for the premium pack selling flow. It follows the exit offer contract and adds barrier,
 * gift and discount offer events; OfferShow carries OfferShownEventArgs rather than plain
 * EventArgs.
 */
using Monetization.Payments;
using System;

namespace Monetization.Packs.Downloader
{
    public interface IPremiumPackStateMachine
    {
        PremiumPackSellingState CurrentState { get; }

        void Fire(PremiumPackStateMachineTrigger trigger, params object[] param);

        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        event EventHandler BarrierShow;
        event EventHandler GiftShow;
        event EventHandler<OfferShownEventArgs> OfferShow;
        event EventHandler DiscountOfferShow;
        event EventHandler EnterKeyShow;
        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        event Action Completed;
    }
}
