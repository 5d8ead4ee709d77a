/*
 * Drives a purchase dialog flow with a Stateless state machine: callers feed UI actions in through
 * Fire, and entry actions raise events that tell the UI what to show. The state itself lives in
 * CurrentState, which the machine reads and writes through lambdas. Every trigger is fired as a
 * one-argument parameterized trigger carrying the whole params array, and entry actions cast it
 * back to object[] before reading element 0. All events go through the injected IExecutor, so
 * whether handlers run during Fire or later depends on that executor. Entering Completed raises
 * Completed, then fires CompletedEventFired to return to Initial.
 */
namespace Monetization.Packs
{
    using System;
    using System.Collections.Concurrent;
    using System.Text;
    using Common.Tools;
    using Payments;
    using Stateless;

    public class InfinitePackStateMachine : IInfinitePackStateMachine, IDotGraphExportable
    {
        /// <summary>
        /// Every event below is raised through this executor. With SyncExecutor, handlers run
        /// during the transition; with AsyncExecutor, they run later on the dispatcher.
        /// </summary>
        private readonly IExecutor _wrapper;
        private readonly StateMachine<State, InfinitePackStateMachineTrigger> _stateMachine;

        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;

        public event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;

        public event EventHandler OfferShow;

        public event EventHandler BarrierShow;

        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;

        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;

        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        public event EventHandler EnterKeyShow;

        public event EventHandler SuccessDialog;

        public event Action Completed;

        /// <summary>
        /// Records every trigger passed to Fire, newest on top. It is emptied only when a
        /// transition fails, so the error lists all triggers since the last failure, most recent
        /// first.
        /// </summary>
        private readonly ConcurrentStack<InfinitePackStateMachineTrigger> _triggersStack =
            new ConcurrentStack<InfinitePackStateMachineTrigger>();

        /// <summary>
        /// The initial argument lets a caller start the flow in any state, not only Initial. It is
        /// stored before the machine is built so that the state accessor reads it.
        /// </summary>
        public InfinitePackStateMachine(IExecutor wrapper, State initial = State.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            _stateMachine = new StateMachine<State, InfinitePackStateMachineTrigger>(
                    () => CurrentState,
                    s => CurrentState = s);

            _stateMachine.Configure(State.Initial)
                .Permit(InfinitePackStateMachineTrigger.BarrierShow, State.Barrier)
                .Permit(InfinitePackStateMachineTrigger.OfferShow, State.Offer)
                .Permit(InfinitePackStateMachineTrigger.EnterKeyInstalledShow, State.EnterKeyInstalled);

            // Barrier can be left for Completed by closing or for Offer. OnEntry raises
            // BarrierShow whatever trigger entered it.
            _stateMachine.Configure(State.Barrier)
                .Permit(InfinitePackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(InfinitePackStateMachineTrigger.OfferShow, State.Offer)
                .OnEntry(OnBarrierShow);

            // Offer raises OfferShow on every entry, including returns from the key screens via
            // EnterKeyGetKey. From here the flow can go to either payment URL, to key entry or to
            // Completed.
            _stateMachine.Configure(State.Offer)
                .Permit(InfinitePackStateMachineTrigger.OfferPayPalButtonClicked, State.OpenPayPalUrl)
                .Permit(InfinitePackStateMachineTrigger.OfferFastSpringButtonClicked, State.OpenFastSpringUrl)
                .Permit(InfinitePackStateMachineTrigger.OfferAlreadyHaveKeyClicked, State.EnterKey)
                .Permit(InfinitePackStateMachineTrigger.CloseClicked, State.Completed)
                .OnEntry(OnOfferShow)
                .OnEntryFrom(WrapTriggerWithParameters(InfinitePackStateMachineTrigger.OfferShow), (obj, transition) => { });

            // Both URL states need an IOffer as the first Fire parameter, because their
            // OnEntryFrom actions cast element 0. UrlOpened then moves on to key entry.
            _stateMachine.Configure(State.OpenPayPalUrl)
                .Permit(InfinitePackStateMachineTrigger.UrlOpened, State.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(InfinitePackStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpening);

            _stateMachine.Configure(State.OpenFastSpringUrl)
                .Permit(InfinitePackStateMachineTrigger.UrlOpened, State.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(InfinitePackStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);

            _stateMachine.Configure(State.EnterKey)
                .Permit(InfinitePackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(InfinitePackStateMachineTrigger.EnterKeyKeyChanged, State.EnterKeyTyping)
                .Permit(InfinitePackStateMachineTrigger.EnterKeyGetKey, State.Offer)
                .OnEntry(OnEnterKeyShow);

            // PermitReentry makes each further EnterKeyKeyChanged exit and re-enter this state, so
            // OnEnterKeyTyping runs again with the new key; for example, typing "A" then "AB"
            // raises EnterKeyTyping twice.
            _stateMachine.Configure(State.EnterKeyTyping)
                .PermitReentry(InfinitePackStateMachineTrigger.EnterKeyKeyChanged)
                .Permit(InfinitePackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(InfinitePackStateMachineTrigger.EnterKeyAccept, State.EnterKeyAccept)
                .Permit(InfinitePackStateMachineTrigger.EnterKeyGetKey, State.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(InfinitePackStateMachineTrigger.EnterKeyKeyChanged), OnEnterKeyTyping);

            _stateMachine.Configure(State.EnterKeyAccept)
                .Permit(InfinitePackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(InfinitePackStateMachineTrigger.SuccessDialogShow, State.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(InfinitePackStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);

            // Closing the installed-key view goes straight back to Initial, bypassing Completed,
            // so the Completed event is not raised on this path.
            _stateMachine.Configure(State.EnterKeyInstalled)
                .Permit(InfinitePackStateMachineTrigger.CloseClicked, State.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(InfinitePackStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            _stateMachine.Configure(State.SuccessDialog)
                .Permit(InfinitePackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(InfinitePackStateMachineTrigger.SuccessDialogOkClicked, State.Completed)
                .OnEntry(OnSuccessDialog);

            _stateMachine.Configure(State.Completed)
                .Permit(InfinitePackStateMachineTrigger.CompletedEventFired, State.Initial)
                .OnEntry(OnCompleted);
        }

        private void OnCompleted()
        {
            _wrapper.Execute(() =>
                {
                    // Raised before CompletedEventFired is fired, so handlers still see
                    // CurrentState as Completed; the reset to Initial follows inside the same
                    // executor call.
                    Completed?.Invoke();
                    Fire(InfinitePackStateMachineTrigger.CompletedEventFired);
                });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        public State CurrentState { get; private set; }

        /// <summary>
        /// Wraps the trigger as a one-argument parameterized trigger and passes the whole params
        /// array as that argument; for example, Fire(EnterKeyAccept, "ABC") hands object[] {"ABC"}
        /// to OnEnterKeyAccept. A trigger not permitted in the current state makes Stateless throw
        /// InvalidOperationException. That exception is rethrown with its message plus the recorded
        /// trigger history, with the original as the inner exception.
        /// </summary>
        public void Fire(InfinitePackStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                _triggersStack.Push(trigger);
                StateMachine<State, InfinitePackStateMachineTrigger>.TriggerWithParameters<object> triggerWithParameters = WrapTriggerWithParameters(trigger);
                _stateMachine.Fire(triggerWithParameters, (object)parameters);
            }
            catch (InvalidOperationException e)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(e.Message);
                stringBuilder.AppendLine("Triggers stack:");

                InfinitePackStateMachineTrigger lastTrigger;

                while (_triggersStack.TryPop(out lastTrigger))
                {
                    stringBuilder.AppendLine(lastTrigger.ToString());
                }

                throw new InvalidOperationException(stringBuilder.ToString(), e);
            }
        }

        /// <summary>
        /// Creates a new wrapper object on each call; what OnEntryFrom compares is the trigger
        /// value it carries, not the wrapper instance.
        /// </summary>
        private StateMachine<State, InfinitePackStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(
            InfinitePackStateMachineTrigger trigger)
        {
            return new StateMachine<State, InfinitePackStateMachineTrigger>
                    .TriggerWithParameters<object>(trigger);
        }

        private void OnUrlFastspringOpening(object param)
        {
            // Throws InvalidCastException if element 0 is not an IOffer, and
            // IndexOutOfRangeException if Fire got no parameters. The offer is read now, before
            // the executor can defer the event.
            var paramArray = (object[])param;
            var offer = (IOffer)paramArray[0];
            
            this._wrapper.Execute(() => UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(offer)));
        }

        private void OnUrlPayPalOpening(object param)
        {
            var paramArray = (object[])param;
            var period = (IOffer)paramArray[0];

            this._wrapper.Execute(() => UrlPayPalOpening?.Invoke(this, new OfferAcceptedEventArgs(period)));
        }

        private void OnOfferShow()
        {
            _wrapper.Execute(() => OfferShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnBarrierShow()
        {
            _wrapper.Execute(() => BarrierShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() => EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        private void OnEnterKeyTyping(object param)
        {
            var paramArray = (object[])param;
            // The key must be a string at element 0; a null element gives a null Key rather than
            // an error.
            var key = (string)paramArray[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterKeyAccept(object param)
        {
            var paramArray = (object[])param;
            var key = (string)paramArray[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        private void OnEnterKeyInstalledShow(object param)
        {
            var paramArray = (object[])param;
            var key = (string)paramArray[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Returns DOT text describing the configured states and transitions, built by Stateless
        /// from the machine's reflected info.
        /// </summary>
        public string ExportToDotGraph()
        {
            return Stateless.Graph.UmlDotGraph.Format(_stateMachine.GetInfo());
        }

        public enum State
        {
            Initial,
            Barrier,
            Offer,
            EnterKey,
            OpenPayPalUrl,
            OpenFastSpringUrl,
            EnterKeyTyping,
            SuccessDialog,
            EnterKeyAccept,
            EnterKeyInstalled,
            Completed,
        }
    }

    /// <summary>
    /// Carries the key text passed as the first Fire parameter to the key-related events.
    /// </summary>
    public class KeyChangedEventArgs : EventArgs
    {
        public KeyChangedEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    /// <summary>
    /// Carries the offer passed as the first Fire parameter to the two URL-opening events.
    /// </summary>
    public class OfferAcceptedEventArgs : EventArgs
    {
        public OfferAcceptedEventArgs(IOffer offer)
        {
            Offer = offer;
        }

        public IOffer Offer { get; }
    }
}
