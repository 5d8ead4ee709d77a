/*
 * Runs the exit offer flow as a Stateless state machine whose state is stored in CurrentState.
 * Every trigger goes through Fire, which wraps it as a one-argument trigger and passes the
 * caller's parameter array as that argument, so entry handlers that need data cast it back to
 * object[] and read element 0. Each state's entry handler raises the matching public event through
 * the injected executor. Fired triggers are kept in a stack that feeds
 * HasKeyBeenActivatedAutomatically and the message of rejected-trigger errors. On completion the
 * machine fires CompletedEventFired itself and returns to Initial.
 */
using Common.Tools;
using Monetization.Payments;
using Stateless;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;

namespace Monetization.Packs.ExitOffer
{
    public class ExitOfferSaleStateMachine : IExitOfferSaleStateMachine, IDotGraphExportable
    {
        /// <summary>
        /// Every public event except EnterKeyTypingClose is raised through this executor.
        /// </summary>
        private IExecutor _wrapper;

        private StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger> _stateMachine;

        /// <summary>
        /// Holds every trigger fired, newest on top; it is emptied only when a trigger is rejected.
        /// </summary>
        private readonly ConcurrentStack<ExitOfferStateMachineTrigger> _triggersStack = new ConcurrentStack<ExitOfferStateMachineTrigger>();

        public ExitOfferSaleStateMachine(IExecutor wrapper, ExitOfferSellingState initial = ExitOfferSellingState.Initial)
        {
            _wrapper = wrapper;

            CurrentState = initial;
            // The accessor and mutator make CurrentState the single store of the state. Starting
            // in a given state does not run its entry handler. Reentry on EnterKeyTyping runs that
            // state's exit and entry handlers again.
            _stateMachine = new StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>(() => CurrentState, (s) => CurrentState = s);

            // Initial state 
            _stateMachine.Configure(ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.OfferShow, ExitOfferSellingState.Offer)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyInstalledShow, ExitOfferSellingState.EnterKeyInstalled)
                .Ignore(ExitOfferStateMachineTrigger.CloseClicked)
                .OnEntry(OnClose);

            // Offer - initial offer state
            _stateMachine.Configure(ExitOfferSellingState.Offer)
                .Permit(ExitOfferStateMachineTrigger.OfferPayPalButtonClicked, ExitOfferSellingState.OpenPayPalUrl)
                .Permit(ExitOfferStateMachineTrigger.OfferFastSpringButtonClicked, ExitOfferSellingState.OpenFastSpringUrl)
                .Permit(ExitOfferStateMachineTrigger.OfferAlreadyHaveKeyClicked, ExitOfferSellingState.EnterKey)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.KeyRetrievedSuccessfully, ExitOfferSellingState.EnterReceivedKey)
                .Permit(ExitOfferStateMachineTrigger.KeyAutoActivationShow, ExitOfferSellingState.WaitingForKey)
                .Permit(ExitOfferStateMachineTrigger.SuccessfulPaymentNotDetected, ExitOfferSellingState.EnterKey)
                .OnEntry(OnOfferShow);

            // PayPal url opening state
            _stateMachine.Configure(ExitOfferSellingState.OpenPayPalUrl)
                .Permit(ExitOfferStateMachineTrigger.UrlOpened, ExitOfferSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpening);

            // Fastspring url opening state
            _stateMachine.Configure(ExitOfferSellingState.OpenFastSpringUrl)
                .Permit(ExitOfferStateMachineTrigger.UrlOpened, ExitOfferSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);

            // Enter received key state
            _stateMachine.Configure(ExitOfferSellingState.EnterReceivedKey)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyTyping, ExitOfferSellingState.EnterKeyTyping)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyGetKey, ExitOfferSellingState.Offer)
                .OnEntry(OnEnterReceivedKeyShow);

            // WaitingForKey - key automatic activation call
            _stateMachine.Configure(ExitOfferSellingState.WaitingForKey)
                .Permit(ExitOfferStateMachineTrigger.KeyRetrievedSuccessfully, ExitOfferSellingState.EnterReceivedKey)
                .Permit(ExitOfferStateMachineTrigger.KeyRetrievalFailed, ExitOfferSellingState.EnterKey)
                .OnEntry(OnWaitingForKeyShow);

            // EnterKey state
            _stateMachine.Configure(ExitOfferSellingState.EnterKey)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyTyping, ExitOfferSellingState.EnterKeyTyping)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyGetKey, ExitOfferSellingState.Offer)
                .Permit(ExitOfferStateMachineTrigger.KeyAutoActivationShow, ExitOfferSellingState.WaitingForKey)
                .OnEntry(OnEnterKeyShow);

            // EnterKeyTyping state
            _stateMachine.Configure(ExitOfferSellingState.EnterKeyTyping)
                .PermitReentry(ExitOfferStateMachineTrigger.EnterKeyTyping)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyAccept, ExitOfferSellingState.EnterKeyAccept)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyGetKey, ExitOfferSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping)
                .OnExit(OnEnterKeyTypingExit);

            // EnterKeyAccept state
            _stateMachine.Configure(ExitOfferSellingState.EnterKeyAccept)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.SuccessDialogShow, ExitOfferSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);

            // EnterKeyInstalled
            _stateMachine.Configure(ExitOfferSellingState.EnterKeyInstalled)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            // SuccessDialog state
            _stateMachine.Configure(ExitOfferSellingState.SuccessDialog)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.SuccessDialogOkClicked, ExitOfferSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // Completed state
            _stateMachine.Configure(ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.CompletedEventFired, ExitOfferSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        public bool HasKeyBeenActivatedAutomatically()
        {
            // Looks for KeyRetrievedSuccessfully anywhere in the history, so the result stays true
            // after the flow leaves that path, until a rejected trigger empties the stack.
            return _triggersStack.Contains(ExitOfferStateMachineTrigger.KeyRetrievedSuccessfully);
        }

        public void Fire(ExitOfferStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // Pushed before firing, so a rejected trigger is itself the top entry of the
                // reported history.
                _triggersStack.Push(trigger);
                var t = WrapTriggerWithParameters(trigger);
                // The cast to object passes the whole array as the single argument instead of
                // spreading it. Firing without parameters passes an empty array, which handlers
                // that read element 0 cannot accept.
                _stateMachine.Fire(t, (object)parameters);
            }
            catch (InvalidOperationException e)
            {
                // Stateless throws InvalidOperationException when the current state does not
                // permit the trigger; the rethrown exception lists the history newest first and
                // keeps the original as its inner exception.
                var sb = new StringBuilder();
                sb.AppendLine(e.Message);
                sb.AppendLine("Triggers stack:");

                ExitOfferStateMachineTrigger poppedTrigger;
                // Popping to build the message also clears the history.
                while (_triggersStack.TryPop(out poppedTrigger))
                {
                    sb.AppendLine(poppedTrigger.ToString());
                }

                throw new InvalidOperationException(sb.ToString(), e);
            }
        }

        /// <summary>
        /// Written only by the state machine's mutator.
        /// </summary>
        public ExitOfferSellingState CurrentState { get; private set; }

        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        public event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        public event EventHandler OfferShow;
        public event EventHandler EnterKeyShow;
        public event EventHandler EnterReceivedKeyShow;
        public event EventHandler WaitingForKeyShow;
        public event EventHandler InAppClosed;
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        public event EventHandler SuccessDialog;
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        public event Action Completed;
        public event Action OfferDeclined;
        public event EventHandler EnterKeyTypingClose;

        /// <summary>
        /// Runs on each entry to Offer, including returns through EnterKeyGetKey and after the
        /// FastSpring URL opens, so OfferShow can fire many times in one flow.
        /// </summary>
        private void OnOfferShow()
        {
            _wrapper.Execute(() => this.OfferShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnClose()
        {
            // Initial is re-entered by CloseClicked from the key entry and installed-key states
            // and by CompletedEventFired from Completed, so OfferDeclined also follows every
            // completion.
            _wrapper.Execute(() => OfferDeclined?.Invoke());
        }

        private void OnUrlFastspringOpening(object param)
        {
            // Expects the offer as the first Fire parameter of OfferFastSpringButtonClicked; after
            // UrlOpened the flow goes back to Offer.
            var offer = (IOffer)((object[])param)[0];
            _wrapper.Execute(() => this.UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        private void OnUrlPayPalOpening(object param)
        {
            // Works like the FastSpring case, but UrlOpened from the PayPal state leads to
            // EnterKey instead of Offer.
            var offer = (IOffer)((object[])param)[0];
            _wrapper.Execute(() => this.UrlPayPalOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        private void OnEnterKeyShow()
        {
            // Reached from Offer by OfferAlreadyHaveKeyClicked or SuccessfulPaymentNotDetected,
            // after the PayPal URL opens, or when WaitingForKey reports KeyRetrievalFailed.
            _wrapper.Execute(() => this.EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnEnterKeyTyping(object param)
        {
            // Because EnterKeyTyping permits reentry, every EnterKeyTyping trigger raises this
            // event again with the latest key text.
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => this.EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterKeyAccept(object param)
        {
            // Reached only from EnterKeyTyping; from here CloseClicked goes to Completed and
            // SuccessDialogShow goes to the success dialog.
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => this.EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterKeyInstalledShow(object param)
        {
            // Reached only from Initial, through EnterKeyInstalledShow with the key as first
            // parameter; CloseClicked returns to Initial.
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => this.EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterReceivedKeyShow()
        {
            // Entered on KeyRetrievedSuccessfully from Offer or WaitingForKey; from here the user
            // can type a key or go back to Offer.
            _wrapper.Execute(() => this.EnterReceivedKeyShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnWaitingForKeyShow()
        {
            // Entered on KeyAutoActivationShow from Offer or EnterKey; it leaves only on
            // KeyRetrievedSuccessfully or KeyRetrievalFailed.
            _wrapper.Execute(() => this.WaitingForKeyShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnInAppClosing(object param)
        {
            _wrapper.Execute(() => this.InAppClosed?.Invoke(this, EventArgs.Empty));
        }

        private void OnCompleted()
        {
            // Completed is raised before CompletedEventFired, so subscribers see the flow
            // completed before it returns to Initial and raises OfferDeclined.
            _wrapper.Execute(() =>
            {
                this.Completed?.Invoke();
                Fire(ExitOfferStateMachineTrigger.CompletedEventFired);
            });
        }

        private void OnSuccessDialog()
        {
            // Entered only from EnterKeyAccept; CloseClicked and SuccessDialogOkClicked both lead
            // to Completed.
            _wrapper.Execute(() => this.SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        private void OnEnterKeyTypingExit(StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>.Transition obj)
        {
            // Runs on every exit, including typing reentry, but raises its event only when
            // CloseClicked causes the exit, that is, the move to Initial; it is raised directly,
            // not through the executor.
            if (obj.Trigger == ExitOfferStateMachineTrigger.CloseClicked)
            {
                EnterKeyTypingClose?.Invoke(this, EventArgs.Empty);
            }
        }

        private StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(ExitOfferStateMachineTrigger trigger)
        {
            // Builds a new wrapper on each call; Stateless keys parameterised entry actions by the
            // underlying trigger value, so these wrappers match the ones used in the
            // configuration.
            return new StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }

        public string ExportToDotGraph()
        {
            // Returns the configured states and transitions as DOT text from Stateless's graph
            // export, without firing any trigger.
            return Stateless.Graph.UmlDotGraph.Format(_stateMachine.GetInfo());
        }
    }
}
