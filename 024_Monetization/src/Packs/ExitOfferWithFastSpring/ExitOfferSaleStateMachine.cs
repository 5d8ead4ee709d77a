/*
 * Runs the exit-offer sale flow as a Stateless state machine over ExitOfferSellingState, driven by
 * ExitOfferStateMachineTrigger values passed to Fire. The constructor wires every transition, and
 * entering a state runs a handler that raises the matching event through the IExecutor wrapper.
 * Triggers that carry data reach their handlers as the params array from Fire, so handlers read
 * element 0 as an offer or a key string. A typical path goes Initial, Offer, OpenPayPalUrl or
 * OpenFastSpringUrl, EnterKey on UrlOpened, EnterKeyTyping, EnterKeyAccept, SuccessDialog and
 * Completed, which fires itself back to Initial.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Stateless;

namespace Monetization.Packs.ExitOfferWithFastSpring
{
    public class ExitOfferSaleStateMachine : IExitOfferSaleStateMachine, IDotGraphExportable
    {
        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        public event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        public event EventHandler OfferShow;
        public event EventHandler EnterKeyShow;
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        public event EventHandler SuccessDialog;
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        public event Action Completed;
        public event Action OfferDeclined;

        public ExitOfferSellingState CurrentState { get; private set; }

        /// <summary>
        /// Records every fired trigger for the diagnostic message built in Fire; the stack is
        /// emptied only when that message is built.
        /// </summary>
        private readonly ConcurrentStack<ExitOfferStateMachineTrigger> _triggersStack =
            new ConcurrentStack<ExitOfferStateMachineTrigger>();
        /// <summary>
        /// Each event is raised through _wrapper.Execute rather than directly.
        /// </summary>
        private IExecutor _wrapper;

        private StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger> _stateMachine;

        public ExitOfferSaleStateMachine(IExecutor wrapper, ExitOfferSellingState initial = ExitOfferSellingState.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;
            // State lives in CurrentState: the machine reads it through the first lambda and
            // writes it through the second, so the initial argument sets the starting state.
            _stateMachine =
                new StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>(() => CurrentState,
                    s => CurrentState = s);

            // Entering Initial raises OfferDeclined. Initial is reached by CloseClicked from
            // Offer, EnterKey, EnterKeyTyping and EnterKeyInstalled, and by CompletedEventFired
            // from Completed.
            _stateMachine.Configure(ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.OfferShow, ExitOfferSellingState.Offer)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyInstalledShow, ExitOfferSellingState.EnterKeyInstalled)
                .OnEntry(OnClose);

            _stateMachine.Configure(ExitOfferSellingState.Offer)
                .Permit(ExitOfferStateMachineTrigger.OfferPayPalButtonClicked, ExitOfferSellingState.OpenPayPalUrl)
                .Permit(ExitOfferStateMachineTrigger.OfferFastSpringButtonClicked,
                    ExitOfferSellingState.OpenFastSpringUrl)
                .Permit(ExitOfferStateMachineTrigger.OfferAlreadyHaveKeyClicked, ExitOfferSellingState.EnterKey)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .OnEntry(OnOfferShow);

            // OnEntryFrom runs the handler only when the state is entered by the named trigger,
            // and it passes that trigger's argument, here the offer.
            _stateMachine.Configure(ExitOfferSellingState.OpenPayPalUrl)
                .Permit(ExitOfferStateMachineTrigger.UrlOpened, ExitOfferSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.OfferPayPalButtonClicked),
                    OnUrlPayPalOpening);

            _stateMachine.Configure(ExitOfferSellingState.OpenFastSpringUrl)
                .Permit(ExitOfferStateMachineTrigger.UrlOpened, ExitOfferSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.OfferFastSpringButtonClicked),
                    OnUrlFastspringOpening);

            _stateMachine.Configure(ExitOfferSellingState.EnterKey)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyTyping, ExitOfferSellingState.EnterKeyTyping)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyGetKey, ExitOfferSellingState.Offer)
                .OnEntry(OnEnterKeyShow);

            // PermitReentry makes each EnterKeyTyping trigger re-run the entry handler. For
            // example, Fire(EnterKeyTyping, "AB") raises EnterKeyTyping with key "AB" and stays in
            // this state.
            _stateMachine.Configure(ExitOfferSellingState.EnterKeyTyping)
                .PermitReentry(ExitOfferStateMachineTrigger.EnterKeyTyping)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyAccept, ExitOfferSellingState.EnterKeyAccept)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyGetKey, ExitOfferSellingState.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyTyping),
                    OnEnterKeyTyping);

            // From here CloseClicked goes to Completed rather than Initial, so an accepted key
            // still completes the flow.
            _stateMachine.Configure(ExitOfferSellingState.EnterKeyAccept)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.SuccessDialogShow, ExitOfferSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyAccept),
                    OnEnterKeyAccept);

            _stateMachine.Configure(ExitOfferSellingState.EnterKeyInstalled)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyInstalledShow),
                    OnEnterKeyInstalledShow);


            _stateMachine.Configure(ExitOfferSellingState.SuccessDialog)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.SuccessDialogOkClicked, ExitOfferSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // Completed is passed through at once: its entry action raises Completed and then
            // fires CompletedEventFired back to Initial, whose entry raises OfferDeclined as well.
            _stateMachine.Configure(ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.CompletedEventFired, ExitOfferSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        /// <summary>
        /// Every trigger is fired as a one-argument trigger whose argument is the whole parameters
        /// array, even when that array is empty.
        /// </summary>
        public void Fire(ExitOfferStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                _triggersStack.Push(trigger);
                var t = WrapTriggerWithParameters(trigger);
                _stateMachine.Fire<object>(t, parameters);
            }
            catch (InvalidOperationException e)
            {
                // The state machine throws InvalidOperationException for a trigger not permitted
                // in the current state. The rethrown message lists the fired triggers newest first
                // and empties the stack.
                var sb = new StringBuilder();
                sb.AppendLine(e.Message);
                sb.AppendLine("Triggers stack:");
                while (_triggersStack.TryPop(out var popTrigger))
                {
                    sb.AppendLine(popTrigger.ToString());
                }

                throw new InvalidOperationException(sb.ToString(), e);
            }
        }

        private void OnOfferShow()
        {
            _wrapper.Execute(() => { OfferShow?.Invoke(this, EventArgs.Empty); });
        }

        private void OnClose()
        {
            _wrapper.Execute(() => { OfferDeclined?.Invoke(); });
        }

        /// <summary>
        /// param is the params array from Fire, so the offer must be its first element; any other
        /// value fails the cast.
        /// </summary>
        private void OnUrlFastspringOpening(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => { UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)); });
        }

        private void OnUrlPayPalOpening(object param)
        {
            var offer = (IOffer) ((object[]) param)[0];
            _wrapper.Execute(() => { UrlPayPalOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)); });
        }

        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() => { EnterKeyShow?.Invoke(this, EventArgs.Empty); });
        }

        /// <summary>
        /// The key must be the first element of the array passed to Fire.
        /// </summary>
        private void OnEnterKeyTyping(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => { EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)); });
        }

        private void OnEnterKeyAccept(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => { EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)); });
        }

        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string) ((object[]) param)[0];
            _wrapper.Execute(() => { EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)); });
        }

        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                Completed?.Invoke();
                // Fired from inside the executed action, after the Completed subscribers have run.
                Fire(ExitOfferStateMachineTrigger.CompletedEventFired);
            });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => { SuccessDialog?.Invoke(this, EventArgs.Empty); });
        }

        /// <summary>
        /// Pairs a trigger with a single object argument. Both the OnEntryFrom configuration and
        /// Fire use this form.
        /// </summary>
        private StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>.TriggerWithParameters<object>
            WrapTriggerWithParameters(
                ExitOfferStateMachineTrigger trigger)
        {
            return new StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>.TriggerWithParameters<object>(
                trigger);
        }

        /// <summary>
        /// Returns the configured states and transitions as DOT graph text.
        /// </summary>
        public string ExportToDotGraph()
        {
            return _stateMachine.ToDotGraph();
        }
    }
}
