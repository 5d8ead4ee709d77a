using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Stateless;

namespace Monetization.Packs.SuperSale
{
    /// <summary>
    /// State machine dedicated to control a FVC SuperSale pack dialog sequence (Selling/Entering key/Completed)
    /// </summary>
    public class FvcSuperSalePackStateMachine : IFvcSuperSalePackStateMachine, IDotGraphExportable
    {
        #region events
        /// <summary>
        /// Raised when order FastSpring window is being opened on state going from <see cref="FvcSuperSalePackSellingState.Initial"/> to <see cref="FvcSuperSalePackSellingState.OpenFastSpringUrl"/>
        /// </summary>
        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;

        /// <summary>
        /// Entering key is being typed
        /// </summary>
        /// <remarks>Raised when state goes from <see cref="FvcSuperSalePackSellingState.EnterKey"/> to <see cref="FvcSuperSalePackSellingState.EnterKeyTyping"/>. Keeps re-rising when state goes from <see cref="FvcSuperSalePackSellingState.EnterKeyTyping"/> back to <see cref="FvcSuperSalePackSellingState.EnterKeyTyping"/></remarks>
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        /// <summary>
        /// Entered key is being accepted on state change from <see cref="FvcSuperSalePackSellingState.EnterKeyTyping"/> to <see cref="FvcSuperSalePackSellingState.EnterKeyAccept"/>
        /// </summary>
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        /// <summary>
        /// Already installed key is being shown on change from <see cref="FvcSuperSalePackSellingState.Initial"/> to <see cref="FvcSuperSalePackSellingState.EnterKeyInstalled"/>
        /// </summary>
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;
        /// <summary>
        /// 'Let me enter your Price Drop Pass' dialog is being shown.
        /// </summary>
        public event EventHandler EnterKeyShow;
        #endregion

        /// <summary>
        /// Success dialog showing that user has successfully entered a key to activate SuperSale pack
        /// </summary>
        public event EventHandler SuccessDialog;

        /// <summary>
        /// Raised on entering Completed, before the machine is returned to Initial by firing
        /// CompletedEventFired.
        /// </summary>
        public event System.Action Completed;

        #region instance members
        /// <summary>
        /// Responsible for marshalling call to UI thread
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// Current state of the machine. All changes in state should only occur as a result of firing triggers.
        /// </summary>
        public FvcSuperSalePackSellingState CurrentState { get; private set; }

        /// <summary>
        /// State machine implementation
        /// </summary>
        private readonly StateMachine<FvcSuperSalePackSellingState, FvcSuperSalePackStateMachineTrigger> _stateMachine;
        #endregion
        #region ctor
        /// <summary>
        /// The initial state can be injected so a dialog sequence can start mid-flow; only Initial
        /// has the outgoing triggers that begin a sequence.
        /// </summary>
        public FvcSuperSalePackStateMachine(IExecutor wrapper, FvcSuperSalePackSellingState initial = FvcSuperSalePackSellingState.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;

            // State lives in CurrentState through these accessors, so the property always reflects
            // the machine; setting it any other way bypasses entry actions.
            _stateMachine = new StateMachine<FvcSuperSalePackSellingState, FvcSuperSalePackStateMachineTrigger>(() => CurrentState, s => CurrentState = s);
            // Initial permits only the installed-key notice and the FastSpring order; any other
            // trigger here throws and is reported with the triggers stack by Fire.
            _stateMachine.Configure(FvcSuperSalePackSellingState.Initial)
                .Permit(FvcSuperSalePackStateMachineTrigger.EnterKeyInstalledShow, FvcSuperSalePackSellingState.EnterKeyInstalled)
                .Permit(FvcSuperSalePackStateMachineTrigger.OfferFastSpringButtonClicked, FvcSuperSalePackSellingState.OpenFastSpringUrl);
            // Entry reads the offer from the first Fire parameter, so OfferFastSpringButtonClicked
            // must be fired with an IOffer or the cast throws.
            _stateMachine.Configure(FvcSuperSalePackSellingState.OpenFastSpringUrl)
                .Permit(FvcSuperSalePackStateMachineTrigger.UrlOpened, FvcSuperSalePackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(FvcSuperSalePackStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);
            // EnterKey is reached only after UrlOpened; its entry action takes no parameters, so
            // UrlOpened needs none.
            _stateMachine.Configure(FvcSuperSalePackSellingState.EnterKey)
                .Permit(FvcSuperSalePackStateMachineTrigger.CloseClicked, FvcSuperSalePackSellingState.Completed)
                .Permit(FvcSuperSalePackStateMachineTrigger.EnterKeyTyping, FvcSuperSalePackSellingState.EnterKeyTyping)
                .OnEntry(OnEnterKeyShow);
            // Every EnterKeyTyping trigger, first or repeated, must carry the current key string
            // as its first parameter. EnterKeyGetKey leads straight to Completed here.
            _stateMachine.Configure(FvcSuperSalePackSellingState.EnterKeyTyping)
                .PermitReentry(FvcSuperSalePackStateMachineTrigger.EnterKeyTyping) // allows to re-run all on-entry actions for this state
                .Permit(FvcSuperSalePackStateMachineTrigger.CloseClicked, FvcSuperSalePackSellingState.Completed)
                .Permit(FvcSuperSalePackStateMachineTrigger.EnterKeyAccept, FvcSuperSalePackSellingState.EnterKeyAccept)
                .Permit(FvcSuperSalePackStateMachineTrigger.EnterKeyGetKey, FvcSuperSalePackSellingState.Completed)
                .OnEntryFrom(WrapTriggerWithParameters(FvcSuperSalePackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);
            // EnterKeyAccept must carry the key string; SuccessDialogShow is expected afterwards
            // once the key is approved elsewhere.
            _stateMachine.Configure(FvcSuperSalePackSellingState.EnterKeyAccept)
                .Permit(FvcSuperSalePackStateMachineTrigger.CloseClicked, FvcSuperSalePackSellingState.Completed)
                .Permit(FvcSuperSalePackStateMachineTrigger.SuccessDialogShow, FvcSuperSalePackSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(FvcSuperSalePackStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);
            // Closing the installed-key notice returns directly to Initial without passing
            // Completed, so Completed is not raised on this path.
            _stateMachine.Configure(FvcSuperSalePackSellingState.EnterKeyInstalled)
                .Permit(FvcSuperSalePackStateMachineTrigger.CloseClicked, FvcSuperSalePackSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(FvcSuperSalePackStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            // Both close and OK end the sequence through Completed.
            _stateMachine.Configure(FvcSuperSalePackSellingState.SuccessDialog)
                .Permit(FvcSuperSalePackStateMachineTrigger.CloseClicked, FvcSuperSalePackSellingState.Completed)
                .Permit(FvcSuperSalePackStateMachineTrigger.SuccessDialogOkClicked, FvcSuperSalePackSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // Completed is transient: its entry action fires CompletedEventFired, so the machine
            // settles back in Initial ready for the next sequence.
            _stateMachine.Configure(FvcSuperSalePackSellingState.Completed)
                .Permit(FvcSuperSalePackStateMachineTrigger.CompletedEventFired, FvcSuperSalePackSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        /// <summary>
        /// Stateless passes the Fire parameters array as the single object argument; element zero
        /// is the offer.
        /// </summary>
        private void OnUrlFastspringOpening(object param)
        {
            var p = (IOffer)((object[])param)[0];
            _wrapper.Execute(() => UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(p)));
        }

        private void OnCompleted()
        {
            // Raising Completed and returning to Initial both run inside the executor, so the
            // reset happens after subscribers run, in the same call. A handler that fires a
            // trigger from Completed still sees the Completed state.
            _wrapper.Execute(() =>
                             {
                                 Completed?.Invoke();
                                 Fire(FvcSuperSalePackStateMachineTrigger.CompletedEventFired);
                             });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }
        #endregion

        #region Fire
        /// <summary>
        /// Keeps triggers stack on each Fire call to show which trigger caused a state error in case of <see cref="InvalidOperationException"/> failure
        /// </summary>
        private readonly ConcurrentStack<FvcSuperSalePackStateMachineTrigger> _triggersStack = new ConcurrentStack<FvcSuperSalePackStateMachineTrigger>();

        /// <summary>
        /// Fires the specified trigger with parameters.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="InvalidOperationException"></exception>
        public void Fire(FvcSuperSalePackStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // The trigger is pushed before firing so the failing trigger itself appears at the
                // top of the stack in the error message.
                _triggersStack.Push(trigger);
                // Every trigger is wrapped as a parameterised trigger so the whole parameters
                // array reaches OnEntryFrom handlers as one object.
                var triggerWithParameters = WrapTriggerWithParameters(trigger);
                _stateMachine.Fire(triggerWithParameters, (object)parameters);
            }
            catch (InvalidOperationException e)
            {
                var message = new StringBuilder();
                message.AppendLine(e.Message);
                message.AppendLine(@"Triggers stack:");
                FvcSuperSalePackStateMachineTrigger t;
                // The stack is emptied only when a transition fails; after a successful transition
                // pushed triggers stay, so the message lists every trigger since the last failure,
                // newest first.
                while (_triggersStack.TryPop(out t))
                    message.AppendLine(t.ToString());

                // The original exception is kept as the inner exception.
                throw new InvalidOperationException(message.ToString(), e);
            }
        }
        #endregion

        /// <summary>
        /// Wraps given <paramref name="trigger"/> value with a parameter of type <see cref="StateMachine{TState,TTrigger}.TriggerWithParameters{TArg}"/>
        /// </summary>
        private StateMachine<FvcSuperSalePackSellingState, FvcSuperSalePackStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(FvcSuperSalePackStateMachineTrigger trigger)
        {
            // A fresh wrapper per call works because Stateless matches OnEntryFrom by the
            // underlying trigger value, not by wrapper instance.
            return new StateMachine<FvcSuperSalePackSellingState, FvcSuperSalePackStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }

        /// <summary>
        /// Called when state goes to <see cref="FvcSuperSalePackSellingState.EnterKey"/>.
        /// </summary>
        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() => EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvcSuperSalePackSellingState.EnterKeyTyping"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnEnterKeyTyping(object param)
        {
            // The key is the first Fire parameter; a missing parameter gives an
            // IndexOutOfRangeException, and a non-string gives an InvalidCastException, neither
            // wrapped by Fire.
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvcSuperSalePackSellingState.EnterKeyAccept"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnEnterKeyAccept(object param)
        {
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvcSuperSalePackSellingState.EnterKeyInstalled"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnEnterKeyInstalledShow(object param)
        {
            // Casts like this run while the machine is entering the state, so a bad parameter
            // throws after CurrentState has already changed.
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }
        #region graph

        public string ExportToDotGraph()
        {
            return Stateless.Graph.UmlDotGraph.Format(_stateMachine.GetInfo());
        }

        #endregion
    }
}
