/*
 * Drives the selling flow for a paid pack as a Stateless state machine whose current state is kept
 * in the CurrentState property, so a caller can start it in any state. Callers push UI triggers
 * through Fire, which records each trigger on a stack and passes the caller's arguments to entry
 * actions. Those entry actions raise the matching public events through the injected executor,
 * carrying the offer or key from the first argument. The constructor reads one split test, and
 * that choice of fast-spring transitions stays fixed for the instance. Reaching Completed raises
 * Completed and then fires CompletedEventFired, which returns the machine to Initial.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using SplitTesting;
using SplitTesting.Tests;
using Stateless;

namespace Monetization.Packs.Mega
{
    /// <summary>
    /// Also exposes its own transition graph as DOT text for inspection.
    /// </summary>
    public class MegaPackEverywhereStateMachine : IMegaPackEverywhereStateMachine , IDotGraphExportable
    {
        /// <summary>
        /// Every public event except WebOfferShow and EnterKeyTypingClose is raised inside a lambda
        /// given to this executor's Execute, so when and where handlers run depends on that
        /// implementation.
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// History of the triggers passed to Fire, most recent on top. It grows for the life of the
        /// instance and is emptied only when a trigger is rejected. UrlOpened fired internally by
        /// EnterWebOffer is not recorded here.
        /// </summary>
        private readonly ConcurrentStack<MegaPackEverywhereStateMachineTrigger> _triggersStack = new ConcurrentStack<MegaPackEverywhereStateMachineTrigger>();

        /// <summary>
        /// Uses external state storage: it reads and writes CurrentState rather than holding its
        /// own copy.
        /// </summary>
        private readonly StateMachine<MegaPackEverywhereSellingState, MegaPackEverywhereStateMachineTrigger> _stateMachine;

        #region UI Events

        /// <summary>
        /// The bool argument is false when the payment page was chosen from the first offer and
        /// true when chosen from the discount offer.
        /// </summary>
        public event Action<OfferAcceptedEventArgs, bool> UrlFastspringOpening;
        public event Action<OfferAcceptedEventArgs, bool> UrlPayPalOpening;

        public event EventHandler OfferShow;

        public event Action SurveyShownEvent;
        public event Action CloseSurveyClickedEvent;

        public event EventHandler DiscountOfferShow;

        /// <summary>
        /// These three carry the key string taken from the first argument passed to Fire with the
        /// matching trigger.
        /// </summary>
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        public event EventHandler EnterKeyShow;
        public event EventHandler EnterReceivedKeyShow;
        public event EventHandler WaitingForKeyShow;
        public event EventHandler InAppClosed;

        public event EventHandler SuccessDialog;
        /// <summary>
        /// Raised only when EnterKeyTyping or EnterKeyTypingFromDiscount is left through
        /// CloseClicked, not on every exit.
        /// </summary>
        public event EventHandler EnterKeyTypingClose;
        public event EventHandler WebOfferShow;

        /// <summary>
        /// Raised before the machine is sent back to Initial.
        /// </summary>
        public event Action Completed;

        #endregion


        /// <summary>
        /// Passing a saved state as initial resumes the flow there. No entry action runs for the
        /// starting state, so no event is raised until the first transition.
        /// </summary>
        public MegaPackEverywhereStateMachine(IExecutor wrapper, MegaPackEverywhereSellingState initial = MegaPackEverywhereSellingState.Initial)
        {
            _wrapper = wrapper;
            // Must be set before the machine is built, since the state accessor lambda reads it
            // from the first call.
            CurrentState = initial;

            _stateMachine = new StateMachine<MegaPackEverywhereSellingState, MegaPackEverywhereStateMachineTrigger>(() =>
            {
                return CurrentState;
            }, s => CurrentState = s);

            // From Initial the flow opens the regular offer, the web offer, or the installed-key
            // screen. Any other trigger here is rejected and surfaces through Fire's error path.
            _stateMachine
                .Configure(MegaPackEverywhereSellingState.Initial)
                .Permit(MegaPackEverywhereStateMachineTrigger.OfferShow, MegaPackEverywhereSellingState.Offer)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyInstalledShow, MegaPackEverywhereSellingState.EnterKeyInstalled)
                .Permit(MegaPackEverywhereStateMachineTrigger.WebOfferShow, MegaPackEverywhereSellingState.WebOffer);

            // The entry action immediately fires UrlOpened, so WebOffer is only passed through on
            // the way to EnterKeyFromWebOffer.
            _stateMachine
              .Configure(MegaPackEverywhereSellingState.WebOffer)
              .Permit(MegaPackEverywhereStateMachineTrigger.UrlOpened, MegaPackEverywhereSellingState.EnterKeyFromWebOffer)
              .OnEntry(this.EnterWebOffer);

            // The OnEntry at the end of this chain belongs to the Offer configuration. Closing the
            // first offer leads to the discount offer rather than ending the flow.
            _stateMachine
               .Configure(MegaPackEverywhereSellingState.Offer)
               .Permit(MegaPackEverywhereStateMachineTrigger.OfferPayPalButtonClicked, MegaPackEverywhereSellingState.OpenPayPalUrl)
               .Permit(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked, MegaPackEverywhereSellingState.OpenFastSpringUrl)
               .Permit(MegaPackEverywhereStateMachineTrigger.OfferAlreadyHaveKeyClicked, MegaPackEverywhereSellingState.EnterKey)
               .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.DiscountOffer).OnEntry(OnOfferShow);

            // The discount offer mirrors Offer but routes to the FromDiscount states, and closing
            // it ends the flow in Completed.
            _stateMachine
                .Configure(MegaPackEverywhereSellingState.DiscountOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.OfferPayPalButtonClicked, MegaPackEverywhereSellingState.OpenPayPalUrlFromDiscount)
                .Permit(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked, MegaPackEverywhereSellingState.OpenFastSpringUrlFromDiscount)
                .Permit(MegaPackEverywhereStateMachineTrigger.OfferAlreadyHaveKeyClicked, MegaPackEverywhereSellingState.EnterKeyFromDiscount)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.Completed).OnEntry(OnDiscountOfferShow);

            // OnEntryFrom runs only when the state is entered by OfferPayPalButtonClicked, which
            // is the only way in. It expects the offer as the first argument to Fire.
            _stateMachine
                .Configure(MegaPackEverywhereSellingState.OpenPayPalUrl)
                .Permit(MegaPackEverywhereStateMachineTrigger.UrlOpened, MegaPackEverywhereSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpening);

            _stateMachine
              .Configure(MegaPackEverywhereSellingState.OpenPayPalUrlFromDiscount)
              .Permit(MegaPackEverywhereStateMachineTrigger.UrlOpened, MegaPackEverywhereSellingState.EnterKeyFromDiscount)
              .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpeningFromDiscount);

            // Evaluated once per instance. When the experiment group is on, opening the
            // fast-spring page keeps the offer open instead of moving to key entry.
            if (SplitTests.Get<StayOpenThreePriceOfferV2SplitTest>().AddedAndRolledWith(StayOpenThreePriceOfferV2SplitTest.Groups.Enabled))
            {
                _stateMachine.Configure(MegaPackEverywhereSellingState.OpenFastSpringUrl)
                   .Permit(MegaPackEverywhereStateMachineTrigger.OfferShow, MegaPackEverywhereSellingState.Offer)
                   .Permit(MegaPackEverywhereStateMachineTrigger.UrlOpened, MegaPackEverywhereSellingState.ThreeButtonOfferExperiment_OfferStillOpened)
                   .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);

                // Lets the user buy again, enter a key, close to the discount offer, or start
                // automatic key activation. SuccessfulPaymentNotDetected is accepted and does
                // nothing here, so Fire does not throw for it.
                _stateMachine
                    .Configure(MegaPackEverywhereSellingState.ThreeButtonOfferExperiment_OfferStillOpened)
                    .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.DiscountOffer)
                    .Permit(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked, MegaPackEverywhereSellingState.OpenFastSpringUrl)
                    .Permit(MegaPackEverywhereStateMachineTrigger.OfferAlreadyHaveKeyClicked, MegaPackEverywhereSellingState.EnterKey)
                    .Permit(MegaPackEverywhereStateMachineTrigger.KeyAutoActivationShow, MegaPackEverywhereSellingState.WaitingForKey)
                    .Ignore(MegaPackEverywhereStateMachineTrigger.SuccessfulPaymentNotDetected);
            }
            else
            {
                // Default branch: after the fast-spring page opens, the flow goes to manual key
                // entry like the PayPal path.
                _stateMachine
              .Configure(MegaPackEverywhereSellingState.OpenFastSpringUrl)
              .Permit(MegaPackEverywhereStateMachineTrigger.OfferShow, MegaPackEverywhereSellingState.Offer)
              .Permit(MegaPackEverywhereStateMachineTrigger.UrlOpened, MegaPackEverywhereSellingState.EnterKey)
              .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);
            }


            _stateMachine
              .Configure(MegaPackEverywhereSellingState.OpenFastSpringUrlFromDiscount)
              .Permit(MegaPackEverywhereStateMachineTrigger.UrlOpened, MegaPackEverywhereSellingState.EnterKeyFromDiscount)
              .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpeningFromDiscount);

            // Reached after an automatic key retrieval succeeds, from either waiting state. Asking
            // for a key returns to Offer even when the wait began from the discount path.
            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterReceivedKey)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.DiscountOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping, MegaPackEverywhereSellingState.EnterKeyTyping)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyGetKey, MegaPackEverywhereSellingState.Offer)
                .OnEntry(OnEnterReceivedKeyShow);

            // Success shows the received key and failure falls back to manual entry. The
            // FromDiscount variant below differs only in the failure target.
            _stateMachine
                .Configure(MegaPackEverywhereSellingState.WaitingForKey)
                .Permit(MegaPackEverywhereStateMachineTrigger.KeyRetrievedSuccessfully, MegaPackEverywhereSellingState.EnterReceivedKey)
                .Permit(MegaPackEverywhereStateMachineTrigger.KeyRetrievalFailed, MegaPackEverywhereSellingState.EnterKey)
                .OnEntry(OnWaitingForKeyShow);

            _stateMachine
                .Configure(MegaPackEverywhereSellingState.WaitingForKeyFromDiscount)
                .Permit(MegaPackEverywhereStateMachineTrigger.KeyRetrievedSuccessfully, MegaPackEverywhereSellingState.EnterReceivedKey)
                .Permit(MegaPackEverywhereStateMachineTrigger.KeyRetrievalFailed, MegaPackEverywhereSellingState.EnterKeyFromDiscount)
                .OnEntry(OnWaitingForKeyShow);

            // Get-key goes back to Offer, and close goes to the discount offer.
            // EnterKeyFromWebOffer differs only by returning to WebOffer, whose entry action fires
            // UrlOpened and lands back in EnterKeyFromWebOffer.
            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterKey)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.DiscountOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping, MegaPackEverywhereSellingState.EnterKeyTyping)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyGetKey, MegaPackEverywhereSellingState.Offer)
                .Permit(MegaPackEverywhereStateMachineTrigger.KeyAutoActivationShow, MegaPackEverywhereSellingState.WaitingForKey)
                .OnEntry(OnEnterKeyShow);


            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterKeyFromWebOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.DiscountOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping, MegaPackEverywhereSellingState.EnterKeyTyping)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyGetKey, MegaPackEverywhereSellingState.WebOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.KeyAutoActivationShow, MegaPackEverywhereSellingState.WaitingForKey)
                .OnEntry(OnEnterKeyShow);

            // On the discount path every way out either returns to DiscountOffer or ends in
            // Completed, so the discount offer is not shown twice after a close.
            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterKeyFromDiscount)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.Completed)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping, MegaPackEverywhereSellingState.EnterKeyTypingFromDiscount)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyGetKey, MegaPackEverywhereSellingState.DiscountOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.KeyAutoActivationShow, MegaPackEverywhereSellingState.WaitingForKeyFromDiscount)
                .OnEntry(OnEnterKeyShow);

            // PermitReentry means each EnterKeyTyping trigger leaves and re-enters the state. Exit
            // runs first and raises nothing, because the trigger is not CloseClicked. Entry then
            // raises EnterKeyTyping with the new text. For example, typing "AB" as two triggers
            // raises two EnterKeyTyping events carrying "A" and "AB".
            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterKeyTyping)
                .PermitReentry(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.DiscountOffer)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyAccept, MegaPackEverywhereSellingState.EnterKeyAccept)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyGetKey, MegaPackEverywhereSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping)
                .OnExit(OnEnterKeyTypingExit);

            // Same as EnterKeyTyping, but close ends the flow and get-key returns to
            // DiscountOffer. Both typing states lead to the shared EnterKeyAccept.
            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterKeyTypingFromDiscount)
                .PermitReentry(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.Completed)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyAccept, MegaPackEverywhereSellingState.EnterKeyAccept)
                .Permit(MegaPackEverywhereStateMachineTrigger.EnterKeyGetKey, MegaPackEverywhereSellingState.DiscountOffer)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping)
                .OnExit(OnEnterKeyTypingExit);

            // Expects the key string as the first argument to Fire with EnterKeyAccept. Whether
            // the key is valid is decided outside this class, which then fires SuccessDialogShow
            // or CloseClicked.
            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterKeyAccept)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.Completed)
                .Permit(MegaPackEverywhereStateMachineTrigger.SuccessDialogShow, MegaPackEverywhereSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);

            // Closing returns straight to Initial without passing Completed, so the Completed
            // event is not raised for this screen.
            _stateMachine.Configure(MegaPackEverywhereSellingState.EnterKeyInstalled)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);


            _stateMachine.Configure(MegaPackEverywhereSellingState.SuccessDialog)
                .Permit(MegaPackEverywhereStateMachineTrigger.CloseClicked, MegaPackEverywhereSellingState.Completed)
                .Permit(MegaPackEverywhereStateMachineTrigger.SuccessDialogOkClicked, MegaPackEverywhereSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // The OnCompleted entry action fires CompletedEventFired itself, so callers do not
            // need to move the machine out of Completed.
            _stateMachine.Configure(MegaPackEverywhereSellingState.Completed).Permit(MegaPackEverywhereStateMachineTrigger.CompletedEventFired, MegaPackEverywhereSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        /// <summary>
        /// Fires on the inner machine directly, so UrlOpened bypasses the trigger stack and Fire's
        /// error handling.
        /// </summary>
        private void EnterWebOffer()
        {
            this.WebOfferShow?.Invoke(this,EventArgs.Empty);
            this._stateMachine.Fire(MegaPackEverywhereStateMachineTrigger.UrlOpened);
        }

        /// <summary>
        /// Receives the transition being taken; only its trigger is checked.
        /// </summary>
        private void OnEnterKeyTypingExit(StateMachine<MegaPackEverywhereSellingState, MegaPackEverywhereStateMachineTrigger>.Transition obj)
        {
            if (obj.Trigger == MegaPackEverywhereStateMachineTrigger.CloseClicked)
            {
                EnterKeyTypingClose?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Read and written by the state machine through the accessor lambdas given in the
        /// constructor.
        /// </summary>
        public MegaPackEverywhereSellingState CurrentState { get; private set; }

        /// <summary>
        /// True if a successful key retrieval was ever fired on this instance. A rejected trigger
        /// empties the stack, after which this returns false.
        /// </summary>
        public bool HasKeyBeenActivatedAutomatically()
        {
            return _triggersStack.Contains(MegaPackEverywhereStateMachineTrigger.KeyRetrievedSuccessfully);
        }
        
        /// <summary>
        /// All parameters travel to entry actions as one object[]; handlers read only element 0.
        /// Triggers whose entry action extracts an offer or key must be given that value, otherwise
        /// reading element 0 fails inside the executor call.
        /// </summary>
        public void Fire(MegaPackEverywhereStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // Pushed before firing, so a rejected trigger appears at the top of the history in
                // the error message.
                _triggersStack.Push(trigger);
                var parameterizedTrigger = WrapTriggerWithParameters(trigger);
                // The cast makes the whole array a single argument of the one-parameter trigger
                // instead of being spread as params.
                _stateMachine.Fire(parameterizedTrigger, (object)parameters);
            }
            catch (InvalidOperationException e)
            {
                // Stateless reports a trigger not permitted in the current state as
                // InvalidOperationException. The message is extended with the trigger history,
                // newest first.
                var sb = new StringBuilder();
                sb.AppendLine(e.Message);
                sb.AppendLine("Triggers stack:");

                MegaPackEverywhereStateMachineTrigger foundTrigger;
                // Popping drains the stack, so the recorded history is consumed by this error.
                while (_triggersStack.TryPop(out foundTrigger))
                {
                    sb.AppendLine(foundTrigger.ToString());
                }

                // The original exception is kept as the inner exception.
                throw new InvalidOperationException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Expects the object[] built by Fire, with an IOffer at index 0.
        /// </summary>
        private static IOffer ExtractOfferFrom(object param)
        {
            return (IOffer)((object[])param)[0];
        }

        /// <summary>
        /// Expects the object[] built by Fire, with the key string at index 0.
        /// </summary>
        private static string ExtractKeyFrom(object param)
        {
            return ((string)((object[])param)[0]);
        }

        /// <summary>
        /// A new wrapper per call works because OnEntryFrom and Fire match it by its trigger value.
        /// Every trigger fired through Fire takes one object argument, including those with no
        /// parameters.
        /// </summary>
        private StateMachine<MegaPackEverywhereSellingState, MegaPackEverywhereStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(MegaPackEverywhereStateMachineTrigger trigger)
        {
            return new StateMachine<MegaPackEverywhereSellingState, MegaPackEverywhereStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }

        /// <summary>
        /// Runs on entry to Completed, reached from DiscountOffer, EnterKeyFromDiscount,
        /// EnterKeyTypingFromDiscount, EnterKeyAccept or SuccessDialog.
        /// </summary>
        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                this.Completed?.Invoke();
                // Goes through Fire, so CompletedEventFired is recorded on the trigger stack and
                // the machine returns to Initial.
                this.Fire(MegaPackEverywhereStateMachineTrigger.CompletedEventFired);
            });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() =>
            {
                this.SuccessDialog?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Used for the first offer and for the split-test path where the offer stays open; the
        /// false flag marks it as not from the discount offer.
        /// </summary>
        private void OnUrlFastspringOpening(object param)
        {
            _wrapper.Execute(() =>
            {
                this.UrlFastspringOpening?.Invoke(new OfferAcceptedEventArgs(ExtractOfferFrom(param)), false);
            });
        }

        /// <summary>
        /// The true flag distinguishes the discount-offer purchase from the first-offer one on the
        /// same event.
        /// </summary>
        private void OnUrlFastspringOpeningFromDiscount(object param)
        {
            _wrapper.Execute(() =>
            {
                this.UrlFastspringOpening?.Invoke(new OfferAcceptedEventArgs(ExtractOfferFrom(param)), true);
            });
        }

        private void OnUrlPayPalOpening(object param)
        {
            _wrapper.Execute(() =>
            {
                this.UrlPayPalOpening?.Invoke(new OfferAcceptedEventArgs(ExtractOfferFrom(param)), false);
            });
        }

        private void OnUrlPayPalOpeningFromDiscount(object param)
        {
            _wrapper.Execute(() =>
            {
                this.UrlPayPalOpening?.Invoke(new OfferAcceptedEventArgs(ExtractOfferFrom(param)), true);
            });
        }

        private void OnOfferShow()
        {
            _wrapper.Execute(() =>
            {
                this.OfferShow?.Invoke(this, EventArgs.Empty);
            });
        }

        private void SurveyShown()
        {
            _wrapper.Execute(() =>
            {
                this.SurveyShownEvent?.Invoke();
            });
        }

        private void CloseClickedOnSurvey()
        {
            _wrapper.Execute(() =>
            {
                this.CloseSurveyClickedEvent?.Invoke();
            });
        }

        private void OnDiscountOfferShow()
        {
            _wrapper.Execute(() =>
            {
                this.DiscountOfferShow?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Shared by EnterKey, EnterKeyFromWebOffer and EnterKeyFromDiscount, so handlers cannot
        /// tell from this event which path led to key entry.
        /// </summary>
        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() =>
            {
                this.EnterKeyShow?.Invoke(this, EventArgs.Empty);
            });
        }

        private void OnEnterReceivedKeyShow()
        {
            _wrapper.Execute(() =>
            {
                this.EnterReceivedKeyShow?.Invoke(this, EventArgs.Empty);
            });
        }

        private void OnWaitingForKeyShow()
        {
            _wrapper.Execute(() =>
            {
                this.WaitingForKeyShow?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// The key is read from param, not inside the lambda, only if the executor runs the lambda;
        /// a missing key argument fails there.
        /// </summary>
        private void OnEnterKeyTyping(object param)
        {
            _wrapper.Execute(() =>
            {
                this.EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(ExtractKeyFrom(param)));
            });
        }

        private void OnEnterKeyAccept(object param)
        {
            _wrapper.Execute(() =>
            {
                this.EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(ExtractKeyFrom(param)));
            });
        }

        /// <summary>
        /// Entered only from Initial by EnterKeyInstalledShow, whose first argument must be the key
        /// string.
        /// </summary>
        private void OnEnterKeyInstalledShow(object param)
        {
            _wrapper.Execute(() =>
            {
                this.EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(ExtractKeyFrom(param)));
            });
        }

        /// <summary>
        /// Reflects the configuration built in the constructor, including whichever split-test
        /// branch was chosen for this instance.
        /// </summary>
        public string ExportToDotGraph()
        {
            return Stateless.Graph.UmlDotGraph.Format(this._stateMachine.GetInfo());
        }
    }
}
