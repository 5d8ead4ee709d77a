using System;
using System.Collections.Concurrent;
using System.Text;
using Common.Tools;
using Monetization.Payments;
using Stateless;

namespace Monetization.Packs.SuperSale
{
    /// <summary>
    /// Producer of <see cref="FvdSuperSalePackSellingState"/> states that operates on <see cref="FvdSuperSalePackStateMachineTrigger"/>.
    /// </summary>
    public class FvdSuperSalePackStateMachine : IFvdSuperSalePackStateMachine, IDotGraphExportable
    {
        #region events
        /// <summary>
        /// Raised when PayPal window is being opened on state going from <see cref="FvdSuperSalePackSellingState.Offer"/> to <see cref="FvdSuperSalePackSellingState.OpenPayPalUrl"/>
        /// </summary>
        public event EventHandler<OfferAcceptedEventArgs> UrlPayPalOpening;

        /// <summary>
        /// Raised when order FastSpring window is being opened on state going from <see cref="FvdSuperSalePackSellingState.Offer"/> to <see cref="FvdSuperSalePackSellingState.OpenFastSpringUrl"/>
        /// </summary>
        public event EventHandler<OfferAcceptedEventArgs> UrlFastspringOpening;

        /// <summary>
        /// Raised when offer shows on state going from <see cref="FvdSuperSalePackSellingState.Initial"/> to <see cref="FvdSuperSalePackSellingState.Offer"/>
        /// </summary>
        public event EventHandler OfferShow;

        /// <summary>
        /// Raised when key-typing window shows up on state going from <see cref="FvdSuperSalePackSellingState.Offer"/> to <see cref="FvdSuperSalePackSellingState.EnterKey"/>
        /// </summary>
        public event EventHandler EnterKeyShow;
        /// <summary>
        /// Entering key is being typed
        /// </summary>
        /// <remarks>Raised when state goes from <see cref="FvdSuperSalePackSellingState.EnterKey"/> to <see cref="FvdSuperSalePackSellingState.EnterKeyTyping"/>. Keeps re-rising when state goes from <see cref="FvdSuperSalePackSellingState.EnterKeyTyping"/> back to <see cref="FvdSuperSalePackSellingState.EnterKeyTyping"/></remarks>
        public event EventHandler<KeyChangedEventArgs> EnterKeyTyping;
        /// <summary>
        /// Raised when entered key is being accepted on state change from <see cref="FvdSuperSalePackSellingState.EnterKeyTyping"/> to <see cref="FvdSuperSalePackSellingState.EnterKeyAccept"/>
        /// </summary>
        public event EventHandler<KeyChangedEventArgs> EnterKeyAccept;
        /// <summary>
        /// Success dialog showing that user has successfully entered a key to activate FVD pack
        /// </summary>
        public event EventHandler SuccessDialog;
        /// <summary>
        /// Raised when state changes from <see cref="FvdSuperSalePackSellingState.Initial"/> to <see cref="FvdSuperSalePackSellingState.EnterKeyInstalled"/>
        /// </summary>
        public event EventHandler<KeyChangedEventArgs> EnterKeyInstalled;

        /// <summary>
        /// Raised when state changes from <see cref="FvdSuperSalePackSellingState.EnterKeyTyping"/> to <see cref="FvdSuperSalePackSellingState.OpenReferalUrl"/>
        /// </summary>
        public event EventHandler<KeyChangedEventArgs> ReferalUrlOpening;

        /// <summary>
        /// Raised on entering Completed, before the machine is returned to Initial by firing
        /// CompletedEventFired.
        /// </summary>
        public event System.Action Completed;
        #endregion

        #region instance members
        /// <summary>
        /// Responsible for marshalling call to UI thread
        /// </summary>
        private readonly IExecutor _wrapper;

        /// <summary>
        /// Current state of the machine. All changes in state should only occur as a result of firing triggers.
        /// </summary>
        public FvdSuperSalePackSellingState CurrentState { get; private set; }

        /// <summary>
        /// State machine implementation
        /// </summary>
        private readonly StateMachine<FvdSuperSalePackSellingState, FvdSuperSalePackStateMachineTrigger> _stateMachine;
        #endregion
        #region ctor
        /// <summary>
        /// Initial is the only state with triggers that start a sequence; another start state
        /// resumes mid-flow without its entry event being raised.
        /// </summary>
        public FvdSuperSalePackStateMachine(IExecutor wrapper, FvdSuperSalePackSellingState initial = FvdSuperSalePackSellingState.Initial)
        {
            _wrapper = wrapper;
            CurrentState = initial;


            // CurrentState is the machine's storage through these accessors, so reading it always
            // gives the live state.
            _stateMachine = new StateMachine<FvdSuperSalePackSellingState, FvdSuperSalePackStateMachineTrigger>(() => CurrentState, s => CurrentState = s);
            _stateMachine.Configure(FvdSuperSalePackSellingState.Initial)
                .Permit(FvdSuperSalePackStateMachineTrigger.OfferShow, FvdSuperSalePackSellingState.Offer)
                .Permit(FvdSuperSalePackStateMachineTrigger.EnterKeyInstalledShow, FvdSuperSalePackSellingState.EnterKeyInstalled);

            // Offer can be reached again from EnterKey or EnterKeyTyping via EnterKeyGetKey,
            // re-raising OfferShow each time.
            _stateMachine.Configure(FvdSuperSalePackSellingState.Offer)
                .Permit(FvdSuperSalePackStateMachineTrigger.OfferPayPalButtonClicked, FvdSuperSalePackSellingState.OpenPayPalUrl)
                .Permit(FvdSuperSalePackStateMachineTrigger.OfferFastSpringButtonClicked, FvdSuperSalePackSellingState.OpenFastSpringUrl)
                .Permit(FvdSuperSalePackStateMachineTrigger.OfferAlreadyHaveKeyClicked, FvdSuperSalePackSellingState.EnterKey)
                .Permit(FvdSuperSalePackStateMachineTrigger.CloseClicked, FvdSuperSalePackSellingState.Completed)
                .OnEntry(OnOfferShow);
            // Both payment paths need an IOffer as the first Fire parameter and both lead to
            // EnterKey after UrlOpened.
            _stateMachine.Configure(FvdSuperSalePackSellingState.OpenPayPalUrl)
                .Permit(FvdSuperSalePackStateMachineTrigger.UrlOpened, FvdSuperSalePackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(FvdSuperSalePackStateMachineTrigger.OfferPayPalButtonClicked), OnUrlPayPalOpening);
            _stateMachine.Configure(FvdSuperSalePackSellingState.OpenFastSpringUrl)
                .Permit(FvdSuperSalePackStateMachineTrigger.UrlOpened, FvdSuperSalePackSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(FvdSuperSalePackStateMachineTrigger.OfferFastSpringButtonClicked), OnUrlFastspringOpening);
            // EnterKeyGetKey sends the user back to the offer instead of ending the sequence.
            _stateMachine.Configure(FvdSuperSalePackSellingState.EnterKey)
                .Permit(FvdSuperSalePackStateMachineTrigger.CloseClicked, FvdSuperSalePackSellingState.Completed)
                .Permit(FvdSuperSalePackStateMachineTrigger.EnterKeyTyping, FvdSuperSalePackSellingState.EnterKeyTyping)
                .Permit(FvdSuperSalePackStateMachineTrigger.EnterKeyGetKey, FvdSuperSalePackSellingState.Offer)
                .OnEntry(OnEnterKeyShow);
            // Every EnterKeyTyping trigger must carry the key string; re-entry re-runs the entry
            // action so each keystroke raises the typing event.
            _stateMachine.Configure(FvdSuperSalePackSellingState.EnterKeyTyping)
                .PermitReentry(FvdSuperSalePackStateMachineTrigger.EnterKeyTyping) // allows to re-run all on-entry actions for this state
                .Permit(FvdSuperSalePackStateMachineTrigger.CloseClicked, FvdSuperSalePackSellingState.Completed)
                .Permit(FvdSuperSalePackStateMachineTrigger.EnterKeyAccept, FvdSuperSalePackSellingState.EnterKeyAccept)
                .Permit(FvdSuperSalePackStateMachineTrigger.EnterKeyGetKey, FvdSuperSalePackSellingState.Offer)
                .Permit(FvdSuperSalePackStateMachineTrigger.EnterKeyGetFreeKey, FvdSuperSalePackSellingState.OpenReferalUrl)
                .OnEntryFrom(WrapTriggerWithParameters(FvdSuperSalePackStateMachineTrigger.EnterKeyTyping), OnEnterKeyTyping);
            // EnterKeyGetFreeKey must carry the key string. Its entry passes that key on, and
            // OpenedReferalUrl returns to EnterKeyTyping. Stateless would then run
            // OnEnterKeyTyping only for an EnterKeyTyping trigger, so no typing event is raised on
            // return.
            _stateMachine.Configure(FvdSuperSalePackSellingState.OpenReferalUrl)
                .Permit(FvdSuperSalePackStateMachineTrigger.OpenedReferalUrl, FvdSuperSalePackSellingState.EnterKeyTyping)
                .OnEntryFrom(WrapTriggerWithParameters(FvdSuperSalePackStateMachineTrigger.EnterKeyGetFreeKey), OnReferalUrlOpening);
            _stateMachine.Configure(FvdSuperSalePackSellingState.EnterKeyAccept)
                .Permit(FvdSuperSalePackStateMachineTrigger.CloseClicked, FvdSuperSalePackSellingState.Completed)
                .Permit(FvdSuperSalePackStateMachineTrigger.SuccessDialogShow, FvdSuperSalePackSellingState.SuccessDialog)
                .OnEntryFrom(WrapTriggerWithParameters(FvdSuperSalePackStateMachineTrigger.EnterKeyAccept), OnEnterKeyAccept);
            // Closing the installed-key notice returns directly to Initial, skipping Completed, so
            // Completed is not raised on this path.
            _stateMachine.Configure(FvdSuperSalePackSellingState.EnterKeyInstalled)
                .Permit(FvdSuperSalePackStateMachineTrigger.CloseClicked, FvdSuperSalePackSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(FvdSuperSalePackStateMachineTrigger.EnterKeyInstalledShow), OnEnterKeyInstalledShow);

            _stateMachine.Configure(FvdSuperSalePackSellingState.SuccessDialog)
                .Permit(FvdSuperSalePackStateMachineTrigger.CloseClicked, FvdSuperSalePackSellingState.Completed)
                .Permit(FvdSuperSalePackStateMachineTrigger.SuccessDialogOkClicked, FvdSuperSalePackSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // Completed immediately fires CompletedEventFired from its entry action, so the
            // machine rests in Initial afterwards.
            _stateMachine.Configure(FvdSuperSalePackSellingState.Completed)
                .Permit(FvdSuperSalePackStateMachineTrigger.CompletedEventFired, FvdSuperSalePackSellingState.Initial)
                .OnEntry(OnCompleted);
        }
        #endregion

        #region Fire
        /// <summary>
        /// Keeps triggers stack on each Fire call to show which trigger caused a state error in case of <see cref="InvalidOperationException"/> failure
        /// </summary>
        private readonly ConcurrentStack<FvdSuperSalePackStateMachineTrigger> _triggersStack = new ConcurrentStack<FvdSuperSalePackStateMachineTrigger>();

        /// <summary>
        /// Fires the specified trigger with parameters.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="InvalidOperationException"></exception>
        public void Fire(FvdSuperSalePackStateMachineTrigger trigger, params object[] parameters)
        {
            try
            {
                // Pushed before firing so the failing trigger heads the reported stack.
                _triggersStack.Push(trigger);

                // Wrapping every trigger lets the whole parameters array arrive as one object in
                // OnEntryFrom handlers; triggers without one ignore it.
                var triggerWithParameters = WrapTriggerWithParameters(trigger);
                _stateMachine.Fire(triggerWithParameters, (object)parameters);
            }
            catch (InvalidOperationException e)
            {
                var message = new StringBuilder();
                message.AppendLine(e.Message);
                message.AppendLine(@"Triggers stack:");
                FvdSuperSalePackStateMachineTrigger t;
                // The stack is drained only on failure, so a message lists every trigger fired
                // since the previous failure, newest first.
                while (_triggersStack.TryPop(out t))
                    message.AppendLine(t.ToString());

                throw new InvalidOperationException(message.ToString(), e);
            }
        }
        #endregion

        private void OnCompleted()
        {
            // The event and the reset to Initial run together on the executor; subscribers see the
            // Completed state during the event.
            _wrapper.Execute(() =>
                             {
                                 Completed?.Invoke();
                                 Fire(FvdSuperSalePackStateMachineTrigger.CompletedEventFired);
                             });
        }

        private void OnSuccessDialog()
        {
            _wrapper.Execute(() => SuccessDialog?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Wraps given <paramref name="trigger"/> value with a parameter of type <see cref="StateMachine{TState, TTrigger}.TriggerWithParameters{TArg}"/>
        /// </summary>
        private StateMachine<FvdSuperSalePackSellingState, FvdSuperSalePackStateMachineTrigger>.TriggerWithParameters<object> WrapTriggerWithParameters(FvdSuperSalePackStateMachineTrigger trigger)
        {
            return new StateMachine<FvdSuperSalePackSellingState, FvdSuperSalePackStateMachineTrigger>.TriggerWithParameters<object>(trigger);
        }
        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.OpenFastSpringUrl"/>
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnUrlFastspringOpening(object param)
        {
            // Element zero of the Fire parameters array must be the IOffer chosen on the offer
            // dialog.
            var p = (IOffer)((object[])param)[0];
            _wrapper.Execute(() => UrlFastspringOpening?.Invoke(this, new OfferAcceptedEventArgs(p)));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.OpenPayPalUrl"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnUrlPayPalOpening(object param)
        {
            var p = (IOffer)((object[])param)[0];
            _wrapper.Execute(() => UrlPayPalOpening?.Invoke(this, new OfferAcceptedEventArgs(p)));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.Offer"/>
        /// </summary>
        private void OnOfferShow()
        {
            _wrapper.Execute(() => OfferShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.EnterKey"/>.
        /// </summary>
        private void OnEnterKeyShow()
        {
            _wrapper.Execute(() => EnterKeyShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.EnterKeyTyping"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnEnterKeyTyping(object param)
        {
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.EnterKeyAccept"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnEnterKeyAccept(object param)
        {
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.EnterKeyInstalled"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// Called when state goes to <see cref="FvdSuperSalePackSellingState.OpenReferalUrl"/>.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void OnReferalUrlOpening(object param)
        {
            // The referral trigger reuses the key event args to pass the key typed so far.
            var key = (string)((object[])param)[0];
            _wrapper.Execute(() => ReferalUrlOpening?.Invoke(this, new KeyChangedEventArgs(key)));
        }
        #region graph

        public string ExportToDotGraph()
        {
            return Stateless.Graph.UmlDotGraph.Format(_stateMachine.GetInfo());
        }


        #endregion
    }
}
