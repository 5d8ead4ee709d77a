/*
 * Drives the premium-pack purchase dialog flow as a Stateless state machine: callers push UI
 * triggers through Fire, and each state's entry action raises a matching public event through the
 * injected executor. From Initial the flow starts at a barrier, the full offer or a key-installed
 * screen; closing the offer leads to a discount offer, and closing that (or the barrier) goes to a
 * gift router that either shows a gift or skips to Completed. Parallel "FromDiscount" states keep
 * the same screens but send Close and EnterKeyGetKey back along the discount branch. A barrier
 * flag set on entering Barrier is shared with the router and the OfferShow event, and is cleared
 * only on Completed.
 */
using System;
using System.Collections.Concurrent;
using Common.Tools;
using Monetization.Payments;
using Stateless;

namespace Monetization.Packs.Downloader
{
    /// <summary>
    /// Premium pack state machine.
    /// </summary>
    public class PremiumPackStateMachine : IPremiumPackStateMachine, IDotGraphExportable
    {
        #region Private.

        /// <summary>
        /// Every public event is raised inside Execute on this executor, so subscribers run in
        /// whatever context it provides rather than on the caller of Fire.
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// Built with external state storage, so CurrentState is the single source of truth that
        /// Stateless reads and writes.
        /// </summary>
        private readonly StateMachine<PremiumPackSellingState, PremiumPackStateMachineTrigger> _stateMachine;


        // Store triggers on call order. To actually know that some trigger is the last called trigger.
        private readonly ConcurrentStack<PremiumPackStateMachineTrigger> _triggersStack = new ConcurrentStack<PremiumPackStateMachineTrigger>();
        /// <summary>
        /// True from entry into Barrier until OnCompleted; the gift router reads it to skip the
        /// gift, and OfferShow subscribers receive it.
        /// </summary>
        private bool _barrierWasShow;

        #endregion

        #region Interface.

        /// <summary>
        /// Constructor.
        /// </summary>
        public PremiumPackStateMachine(IExecutor wrapper, PremiumPackSellingState initial = PremiumPackSellingState.Initial)
        {
            _wrapper = wrapper;
            // Set before the machine exists; construction runs no entry action, so starting in a
            // non-Initial state raises no event for that state.
            CurrentState = initial;

            _stateMachine = new StateMachine<PremiumPackSellingState, PremiumPackStateMachineTrigger>(() => CurrentState, s => CurrentState = s);

            // Initial has no entry action; it is re-entered after CompletedEventFired or when the
            // key-installed screen is closed.
            _stateMachine.Configure(PremiumPackSellingState.Initial)
                .Permit(PremiumPackStateMachineTrigger.BarrierShow, PremiumPackSellingState.Barrier)
                .Permit(PremiumPackStateMachineTrigger.OfferShow, PremiumPackSellingState.Offer)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyInstalledShow, PremiumPackSellingState.EnterKeyInstalled);

            // Closing the barrier goes to the gift router, where the flag set by OnBarrierShow
            // makes it skip the gift.
            _stateMachine.Configure(PremiumPackSellingState.Barrier)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.GiftStateRouter)
                .Permit(PremiumPackStateMachineTrigger.OfferShow, PremiumPackSellingState.Offer)
                .OnEntry(OnBarrierShow);

            // Pass-through state: its entry fires straight on the inner machine, bypassing this
            // class's Fire, so GiftSkip or GiftShow never lands in the triggers stack. Example:
            // Barrier, CloseClicked, router with flag true, GiftSkip, Completed; but Offer, Close,
            // DiscountOffer, Close, router with flag false, GiftShow.
            _stateMachine.Configure(PremiumPackSellingState.GiftStateRouter)
                .Permit(PremiumPackStateMachineTrigger.GiftShow, PremiumPackSellingState.GiftShow)
                .Permit(PremiumPackStateMachineTrigger.GiftSkip, PremiumPackSellingState.Completed)
                .OnEntry(() => _stateMachine.Fire(_barrierWasShow ? PremiumPackStateMachineTrigger.GiftSkip : PremiumPackStateMachineTrigger.GiftShow));

            // Left at once, because OnGiftShow fires GiftWasShown itself.
            _stateMachine.Configure(PremiumPackSellingState.GiftShow)
                .Permit(PremiumPackStateMachineTrigger.GiftWasShown, PremiumPackSellingState.Completed)
                .OnEntry(OnGiftShow);

            // Closing the full offer does not end the flow; it moves to the discount offer.
            _stateMachine.Configure(PremiumPackSellingState.Offer)
                .Permit(PremiumPackStateMachineTrigger.OfferPayPalButtonClicked, PremiumPackSellingState.OpenPayPalUrl)
                .Permit(PremiumPackStateMachineTrigger.OfferFastSpringButtonClicked, PremiumPackSellingState.OpenFastSpringUrl)
                .Permit(PremiumPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, PremiumPackSellingState.EnterKey)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.DiscountOffer)
                .OnEntry(OnOfferShow);

            // Same buttons as Offer, but each leads to a FromDiscount twin so later Close or
            // GetKey returns along the discount branch instead of the full offer.
            _stateMachine.Configure(PremiumPackSellingState.DiscountOffer)
                .Permit(PremiumPackStateMachineTrigger.OfferPayPalButtonClicked, PremiumPackSellingState.OpenPayPalUrlFromDiscount)
                .Permit(PremiumPackStateMachineTrigger.OfferFastSpringButtonClicked, PremiumPackSellingState.OpenFastSpringUrlFromDiscount)
                .Permit(PremiumPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, PremiumPackSellingState.EnterKeyFromDiscount)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.GiftStateRouter)
                .OnEntry(OnDiscountOfferShow);

            // The entry handler runs only when entered by OfferPayPalButtonClicked and expects the
            // offer as the first Fire parameter.
            _stateMachine.Configure(PremiumPackSellingState.OpenPayPalUrl)
                .Permit(PremiumPackStateMachineTrigger.UrlOpened, PremiumPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpening);

            // Reuses OnUrlPayPalOpening, so UrlPayPalOpening subscribers cannot tell whether the
            // discount branch was taken.
            _stateMachine.Configure(PremiumPackSellingState.OpenPayPalUrlFromDiscount)
                .Permit(PremiumPackStateMachineTrigger.UrlOpened, PremiumPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpening);

            _stateMachine.Configure(PremiumPackSellingState.OpenFastSpringUrl)
                .Permit(PremiumPackStateMachineTrigger.UrlOpened, PremiumPackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);

            // UrlOpened here leads to EnterKeyFromDiscount, not EnterKey.
            _stateMachine.Configure(PremiumPackSellingState.OpenFastSpringUrlFromDiscount)
                .Permit(PremiumPackStateMachineTrigger.UrlOpened, PremiumPackSellingState.EnterKeyFromDiscount)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);

            // Close from the key screen of the full-offer branch falls back to the discount offer,
            // and GetKey returns to the full offer.
            _stateMachine.Configure(PremiumPackSellingState.EnterKey)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.DiscountOffer)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyTyping, PremiumPackSellingState.EnterKeyTyping)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyGetKey, PremiumPackSellingState.Offer)
                .OnEntry(OnEnterKeyShow);

            // Close here ends at the gift router, and GetKey returns to the discount offer.
            _stateMachine.Configure(PremiumPackSellingState.EnterKeyFromDiscount)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.GiftStateRouter)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyTyping, PremiumPackSellingState.EnterKeyTypingFromDiscount)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyGetKey, PremiumPackSellingState.DiscountOffer)
                .OnEntry(OnEnterKeyShow);

            // PermitReentry re-runs the OnEntryFrom handler on each EnterKeyTyping trigger, so
            // every fire raises EnterKeyTyping with the newly passed key.
            _stateMachine.Configure(PremiumPackSellingState.EnterKeyTyping)
                .PermitReentry(PremiumPackStateMachineTrigger.EnterKeyTyping)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.DiscountOffer)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyAccept, PremiumPackSellingState.EnterKeyAccept)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyGetKey, PremiumPackSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);

            // Both typing states converge on the single EnterKeyAccept state.
            _stateMachine.Configure(PremiumPackSellingState.EnterKeyTypingFromDiscount)
                .PermitReentry(PremiumPackStateMachineTrigger.EnterKeyTyping)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.GiftStateRouter)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyAccept, PremiumPackSellingState.EnterKeyAccept)
                .Permit(PremiumPackStateMachineTrigger.EnterKeyGetKey, PremiumPackSellingState.DiscountOffer)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);

            // Closing after accepting a key skips the success dialog but still completes.
            _stateMachine.Configure(PremiumPackSellingState.EnterKeyAccept)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.Completed)
                .Permit(PremiumPackStateMachineTrigger.SuccessDialogShow, PremiumPackSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);

            // Only path that returns to Initial without passing through Completed, so Completed is
            // not raised and the barrier flag is not cleared here.
            _stateMachine.Configure(PremiumPackSellingState.EnterKeyInstalled)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(PremiumPackStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            _stateMachine.Configure(PremiumPackSellingState.SuccessDialog)
                .Permit(PremiumPackStateMachineTrigger.CloseClicked, PremiumPackSellingState.Completed)
                .Permit(PremiumPackStateMachineTrigger.SuccessDialogOkClicked, PremiumPackSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // Completed is left only by the CompletedEventFired trigger that OnCompleted fires
            // itself.
            _stateMachine.Configure(PremiumPackSellingState.Completed)
                .Permit(PremiumPackStateMachineTrigger.CompletedEventFired, PremiumPackSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        private void OnCompleted()
        {
            // Cleared synchronously on entry, before the executor runs, so the next run starts
            // with the barrier treated as not shown.
            _barrierWasShow = false;
            // Completed subscribers run first, then CompletedEventFired moves back to Initial
            // through Fire, so that trigger is recorded in the stack.
            _wrapper.Execute(() =>
                                {
                                    Completed?.Invoke();
                                    // go to initial state
                                    Fire(PremiumPackStateMachineTrigger.CompletedEventFired);
                                });
        }

        /// <summary>
        /// On show success dialog.
        /// </summary>
        private void OnSuccessDialog()
        {
            // call on UI thread to set state of UI
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Triggers events.
        /// </summary>
        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        public event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        /// <summary>
        /// Raised on entering Barrier; from there OfferShow or CloseClicked are the only permitted
        /// triggers.
        /// </summary>
        public event EventHandler BarrierShow;
        public event EventHandler GiftShow;
        /// <summary>
        /// Carries the barrier flag, which is true when the offer follows a barrier shown earlier
        /// in the same run.
        /// </summary>
        public event EventHandler<OfferShownEventArgs> OfferShow;
        public event EventHandler DiscountOfferShow;
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        public event EventHandler EnterKeyShow;
        public event EventHandler SuccessDialog;
        /// <summary>
        /// Plain Action with no sender or arguments, raised once per entry into Completed.
        /// </summary>
        public event Action Completed;


        /// <summary>
        /// Get current state.
        /// </summary>
        public PremiumPackSellingState CurrentState { get; private set; }

        /// <summary>
        /// Move to next step.
        /// </summary>
        /// <param name="trigger"></param>
        /// <param name="parameters"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public void Fire(PremiumPackStateMachineTrigger trigger, params object[] parameters)
        {
            // Only InvalidOperationException is rewrapped; other exceptions, such as a bad cast in
            // an entry handler, pass through unchanged and leave the stack intact.
            try
            {
                // Store every call before actual state transition.
                _triggersStack.Push(trigger);

                // A new wrapper per call works because Stateless matches entry handlers by the
                // underlying trigger value.
                var triggerBinding = WrapTriggerWithParameters(trigger);

                // The whole params array travels as one object argument, which is why entry
                // handlers cast it back to object[] and read element 0.
                _stateMachine.Fire(triggerBinding, (object)parameters);
            }
            // Free exception if trigger is not permitted.
            catch (InvalidOperationException ex)
            {
                // Stateless throws InvalidOperationException when a trigger is not permitted in
                // the current state; the rethrow adds the trigger history.
                var message = new System.Text.StringBuilder();

                message.AppendLine(ex.Message);
                message.AppendLine("Triggers stack:");

                PremiumPackStateMachineTrigger storedTrigger;
                // The stack is drained only here, so the message lists every trigger since
                // construction or the last failure, newest first. Example: from Initial,
                // Fire(OfferShow) then Fire(SuccessDialogShow) fails, listing SuccessDialogShow
                // then OfferShow.
                while (_triggersStack.TryPop(out storedTrigger))
                {
                    message.AppendLine(storedTrigger.ToString());
                }

                // Original exception kept as inner exception so the Stateless message and stack
                // trace survive.
                throw new InvalidOperationException(message.ToString(), ex);
            }
        }

        /// <summary>
        /// Need when trigger has params.
        /// </summary>
        private StateMachine<PremiumPackSellingState, PremiumPackStateMachineTrigger>.TriggerWithParameters<object>
            WrapTriggerWithParameters(PremiumPackStateMachineTrigger trigger)
        {
            // Object as the single argument type lets one binding carry any parameter array
            // regardless of the trigger.
            return new StateMachine<PremiumPackSellingState, PremiumPackStateMachineTrigger>.TriggerWithParameters<object>(
                trigger);
        }

        /// <summary>
        /// On fastspring url was opened..
        /// </summary>
        /// <param name="param"></param>
        private void OnUrlFastspringOpening(object param)
        {
            // Requires an IOffer as the first Fire parameter; firing the trigger with no
            // parameters throws IndexOutOfRangeException, which Fire does not wrap.
            var offer = (IOffer) ((object[]) param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        /// <summary>
        /// On paypal url was opened..
        /// </summary>
        /// <param name="param"></param>
        private void OnUrlPayPalOpening(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => UrlPayPalOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }


        /// <summary>
        /// On show barrier.
        /// </summary>
        private void OnBarrierShow()
        {
            // Set before the event is queued, so the router and OnOfferShow see it even if the
            // executor defers the handler.
            _barrierWasShow = true;
            // call on UI thread to set state of UI
            _wrapper.Execute(() => BarrierShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// On gift show.
        /// </summary>
        private void OnGiftShow()
        {
            // call on UI thread to set state of UI
            _wrapper.Execute(() => GiftShow?.Invoke(this, EventArgs.Empty));

            // notify logic that it was shown
            Fire(PremiumPackStateMachineTrigger.GiftWasShown);
        }

        /// <summary>
        /// On offer shfow.
        /// </summary>
        private void OnOfferShow()
        {
            // call on UI thread to set state of UI
            _wrapper.Execute(() => OfferShow?.Invoke(this, new OfferShownEventArgs(_barrierWasShow)));
        }

        /// <summary>
        /// OnOn show discount offer.
        /// </summary>
        private void OnDiscountOfferShow()
        {
            // call on UI thread to set state of UI
            _wrapper.Execute(() => DiscountOfferShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// On show enter key.
        /// </summary>
        private void OnEnterKeyShow()
        {
            // call on UI thread to set state of UI
            _wrapper.Execute(() => EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// When user types the key.
        /// </summary>
        private void OnEnterKeyTyping(object param)
        {
            // The first Fire parameter must be the key string; a non-string value throws
            // InvalidCastException.
            var key = (string)((object[])param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// When user accept the key.
        /// </summary>
        private void OnEnterKeyAccept(object param)
        {
            // Same contract as typing: the accepted key is the first parameter of the
            // EnterKeyAccept trigger.
            var key = (string)((object[])param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// On key installed.
        /// </summary>
        private void OnEnterKeyInstalledShow(object param)
        {
            // The installed key comes from the first parameter of EnterKeyInstalledShow fired from
            // Initial.
            var key = (string)((object[])param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// State machine to dot format.
        /// </summary>
        public string ExportToDotGraph()
        {
            // Built from configuration only, so the router shows both GiftShow and GiftSkip edges
            // although its entry picks one at run time.
            return Stateless.Graph.UmlDotGraph.Format(_stateMachine.GetInfo());
        }

        #endregion
    }
}
