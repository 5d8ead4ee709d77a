/*
 * Runs the mega pack selling flow as a Stateless state machine. A caller fires triggers for
 * showing the offer, payment button clicks, URL opening, key typing and acceptance, the success
 * dialog and close, and the entry actions of each state raise the matching public event. The state
 * lives in CurrentState, which Stateless reads and writes through the accessor and mutator given
 * to its constructor. Fire wraps every trigger as a one-object parameter trigger, so the whole
 * params array reaches the OnEntryFrom handlers, which cast it back to object[] and read element
 * 0. Every event is raised through the injected IExecutor, and entering Completed fires
 * CompletedEventFired to return to Initial.
 */
using System;
using Monetization.Purchase;
using Stateless;

namespace Monetization.Packs
{
    /// <summary>
    /// OfferPayPalButtonClicked and OfferFastSpringButtonClicked need the IOffer as the first Fire
    /// parameter; EnterKeyTyping, EnterKeyAccept and EnterKeyInstalledShow need the key string.
    /// </summary>
    public enum MegaPackStateMachineTrigger
    {
        OfferPayPalButtonClicked,
        OfferFastSpringButtonClicked,
        UrlOpened,
        OfferShow,
        OfferAlreadyHaveKeyClicked,
        CloseClicked,
        EnterKeyTyping,
        EnterKeyGetKey,
        EnterKeyAccept,
        EnterKeyInstalledShow,
        SuccessDialogOkClicked,
        SuccessDialogShow,
        CompletedEventFired
    }

    public interface IMegaPackStateMachine
    {
        void Fire(MegaPackStateMachineTrigger trigger, params object[] param);

        event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;

        event EventHandler OfferShow;

        event EventHandler EnterKeyShow;

        event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        event EventHandler SuccessDialog;
        event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        event Action Completed;
        event Action NewOfferWindowShown;
    }

    public class MegaPackStateMachine : IMegaPackStateMachine
    {
        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;
        public event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;
        public event EventHandler OfferShow;
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        public event EventHandler EnterKeyShow;
        public event EventHandler SuccessDialog;
        public event Action Completed;
        public event Action NewOfferWindowShown;

        /// <summary>
        /// Completed is not final, because it fires CompletedEventFired back to Initial.
        /// EnterKeyInstalled closes straight to Initial without passing through Completed.
        /// </summary>
        public enum State
        {
            Initial,
            Offer,
            EnterKey,
            OpenPayPalUrl,
            OpenFastSpringUrl,
            EnterKeyTyping,
            SuccessDialog,
            EnterKeyAccept,
            EnterKeyInstalled,
            Completed
        }

        /// <summary>
        /// Set only by the Stateless mutator from the constructor, and holds the starting state
        /// until the first transition.
        /// </summary>
        public State CurrentState { get; private set; }

        /// <summary>
        /// Runs every event invocation, so the thread and timing of handlers depend on this
        /// executor.
        /// </summary>
        private readonly IExecutor _wrapper;
        private readonly StateMachine<State, MegaPackStateMachineTrigger> _stateMachine;

        /// <summary>
        /// initial lets a caller start the machine in a state other than Initial; no entry action
        /// runs for that starting state.
        /// </summary>
        public MegaPackStateMachine(IExecutor wrapper, State initial = State.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            _stateMachine = new StateMachine<State, MegaPackStateMachineTrigger>(() => CurrentState, (s) => { CurrentState = s; });

            // From Initial the flow either shows the offer or jumps to EnterKeyInstalled.
            _stateMachine.Configure(State.Initial)
                .Permit(MegaPackStateMachineTrigger.OfferShow, State.Offer)
                .Permit(MegaPackStateMachineTrigger.EnterKeyInstalledShow, State.EnterKeyInstalled);

            // OnOfferShow runs on every entry to Offer, including returns from EnterKey or
            // EnterKeyTyping through EnterKeyGetKey. NewOfferWindowShown is raised only on entries
            // through OfferShow.
            _stateMachine.Configure(State.Offer)
                .Permit(MegaPackStateMachineTrigger.OfferPayPalButtonClicked, State.OpenPayPalUrl)
                .Permit(MegaPackStateMachineTrigger.OfferFastSpringButtonClicked, State.OpenFastSpringUrl)
                .Permit(MegaPackStateMachineTrigger.OfferAlreadyHaveKeyClicked, State.EnterKey)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, State.Completed)
                .OnEntry(OnOfferShow)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.OfferShow), (param) => OnNewOfferWindowShow(param));

            // Entry raises UrlPayPalOpening with the offer from the first Fire parameter, and
            // UrlOpened then moves on to EnterKey.
            _stateMachine.Configure(State.OpenPayPalUrl)
                .Permit(MegaPackStateMachineTrigger.UrlOpened, State.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.OfferPayPalButtonClicked), (param) => OnUrlPayPalOpening(param));

            _stateMachine.Configure(State.OpenFastSpringUrl)
                .Permit(MegaPackStateMachineTrigger.UrlOpened, State.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.OfferFastSpringButtonClicked), (param) => OnUrlFastspringOpening(param));

            // EnterKeyShow is raised on every entry, whether from either payment URL state or from
            // the already-have-key button.
            _stateMachine.Configure(State.EnterKey)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(MegaPackStateMachineTrigger.EnterKeyTyping, State.EnterKeyTyping)
                .Permit(MegaPackStateMachineTrigger.EnterKeyGetKey, State.Offer)
                .OnEntry(OnEnterKeyShow);

            // PermitReentry makes each EnterKeyTyping trigger re-enter the state, so the event is
            // raised once per Fire with that call's key string.
            _stateMachine.Configure(State.EnterKeyTyping)
                .PermitReentry(MegaPackStateMachineTrigger.EnterKeyTyping)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(MegaPackStateMachineTrigger.EnterKeyAccept, State.EnterKeyAccept)
                .Permit(MegaPackStateMachineTrigger.EnterKeyGetKey, State.Offer)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.EnterKeyTyping), (param) => OnEnterKeyTyping(param));

            _stateMachine.Configure(State.EnterKeyAccept)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(MegaPackStateMachineTrigger.SuccessDialogShow, State.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.EnterKeyAccept), (param) => OnEnterKeyAccept(param));

            // CloseClicked returns straight to Initial, so closing here raises no Completed event.
            _stateMachine.Configure(State.EnterKeyInstalled)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, State.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(MegaPackStateMachineTrigger.EnterKeyInstalledShow), (param) => OnEnterKeyInstalledShow(param));

            _stateMachine.Configure(State.SuccessDialog)
                .Permit(MegaPackStateMachineTrigger.CloseClicked, State.Completed)
                .Permit(MegaPackStateMachineTrigger.SuccessDialogOkClicked, State.Completed)
                .OnEntry(OnSuccessDialog);
            // Completed's own entry action fires CompletedEventFired, so the flow leaves this
            // state by itself.
            _stateMachine.Configure(State.Completed)
                .Permit(MegaPackStateMachineTrigger.CompletedEventFired, State.Initial)
                .OnEntry(OnCompleted);
        }

        private void OnNewOfferWindowShow(object parameter)
        {
            _wrapper.Execute(() =>
            {
                NewOfferWindowShown?.Invoke();
            });
        }

        /// <summary>
        /// Raises Completed and then fires CompletedEventFired inside the same executor call, so
        /// subscribers see Completed before the machine returns to Initial.
        /// </summary>
        private void OnCompleted()
        {
            _wrapper.Execute(() =>
            {
                Completed?.Invoke();

                //cyclic + complete state - initial state
                Fire(MegaPackStateMachineTrigger.CompletedEventFired);
            });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() =>
            {
                SuccessDialog?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Throws if the current state does not permit the trigger. For example,
        /// Fire(OfferPayPalButtonClicked, offer) while in Offer moves to OpenPayPalUrl, and its
        /// handler receives new object[] { offer }.
        /// </summary>
        public void Fire(MegaPackStateMachineTrigger trigger, params object[] parameters)
        {
            // Wrapping gives Stateless a one-argument trigger, so the params array travels as that
            // single argument.
            var t = WrapTriggerWithParameters(trigger);
            _stateMachine.Fire(t, parameters);
        }

        private StateMachine<State, MegaPackStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(MegaPackStateMachineTrigger trigger)
        {
            return new StateMachine<State, MegaPackStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }

        private void OnUrlFastspringOpening(object param)
        {
            // A missing or non-IOffer first parameter throws here, before the executor is
            // involved.
            var p = (IOffer)((Object[])param)[0];

            _wrapper.Execute(() =>
            {
                UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(p));
            });
        }

        private void OnUrlPayPalOpening(object param)
        {
            var p = (IOffer)((Object[])param)[0];

            _wrapper.Execute(() =>
            {
                UrlPayPalOpening?.Invoke(this, new OfferAcceptedEventArgs(p));
            });
        }

        private void OnOfferShow()
        {
            _wrapper.Execute(() =>
            {
                OfferShow?.Invoke(this, EventArgs.Empty);
            });
        }

        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() =>
            {
                EnterKeyShow?.Invoke(this, EventArgs.Empty);
            });
        }

        private void OnEnterKeyTyping(object param)
        {
            // Fire for EnterKeyTyping must pass the current key text as a string at index 0.
            string key = (string)((Object[])param)[0];

            _wrapper.Execute(() =>
            {
                EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key));
            });
        }

        private void OnEnterKeyAccept(object param)
        {
            var key = (string)((Object[])param)[0];

            _wrapper.Execute(() =>
            {
                 EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key));
            });
        }

        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string)((Object[])param)[0];

            _wrapper.Execute(() =>
            {
                EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key));
            });
        }
    }
}
