using System;
using System.Collections.Concurrent;
using Common.Tools;
using Monetization.Payments;
using Stateless;

namespace Monetization.Packs.Downloader
{
    /// <summary>
    ///     Represents the event that occurs after the offer shows.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class OfferShownEventArgs : EventArgs
    {
        /// <summary>
        /// Tells the offer's subscribers whether the user reached it after seeing the barrier, so
        /// it is fixed at construction and read-only afterwards.
        /// </summary>
        public bool BarrierWasShow { get; private set; }

        public OfferShownEventArgs(bool barrierWasShow)
        {
            BarrierWasShow = barrierWasShow;
        }
    }

    /// <summary>
    /// ExitOfferSaleStateMachine for downloader event.
    /// </summary>
    /// <seealso cref="Monetization.Packs.Downloader.IExitOfferSaleStateMachine" />
    /// <seealso cref="Monetization.Packs.Downloader.IDotGraphExportable" />
    public class ExitOfferSaleStateMachine : IExitOfferSaleStateMachine, IDotGraphExportable
    {
        #region Private.

        // We need reference to Dispatcher to always call Fire() on UI thread
        private IExecutor _wrapper;
        /// <summary>
        /// Stateless is given external accessors, so CurrentState is the single source of truth and
        /// the machine reads and writes it on every transition.
        /// </summary>
        private StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger> _stateMachine;

        // Store triggers on call order. To actually know that some trigger is the last called trigger.
        private readonly ConcurrentStack<ExitOfferStateMachineTrigger> _triggersStack = new ConcurrentStack<ExitOfferStateMachineTrigger>();

        #endregion

        #region Constructor.

        /// <summary>
        /// Initialize.
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="initial"></param>
        public ExitOfferSaleStateMachine(IExecutor wrapper, ExitOfferSellingState initial = ExitOfferSellingState.Initial)
        {
            _wrapper = wrapper;
            // Set before the machine is built, so the first read by the state accessor already
            // sees the requested starting state.
            CurrentState = initial;

            _stateMachine = new StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>(
                () => CurrentState,
                s => CurrentState = s);

            // Entering Initial raises OfferDeclined, so closing from Offer, EnterKey,
            // EnterKeyTyping or EnterKeyInstalled counts as a decline. The Completed to Initial
            // return via CompletedEventFired also enters Initial and raises it.
            _stateMachine.Configure(ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.OfferShow, ExitOfferSellingState.Offer)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyInstalledShow, ExitOfferSellingState.EnterKeyInstalled)
                .OnEntry(OnClose);

            _stateMachine.Configure(ExitOfferSellingState.Offer)
                .Permit(ExitOfferStateMachineTrigger.OfferPayPalButtonClicked, ExitOfferSellingState.OpenPayPalUrl)
                .Permit(ExitOfferStateMachineTrigger.OfferFastSpringButtonClicked, ExitOfferSellingState.OpenFastSpringUrl)
                .Permit(ExitOfferStateMachineTrigger.OfferAlreadyHaveKeyClicked, ExitOfferSellingState.EnterKey)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .OnEntry(OnOfferShow);

            // OnEntryFrom is keyed to the wrapped trigger, so the handler runs only when Fire
            // supplies the offer as the first parameter. A missing or non-IOffer argument fails at
            // the cast in the handler.
            _stateMachine.Configure(ExitOfferSellingState.OpenPayPalUrl)
                .Permit(ExitOfferStateMachineTrigger.UrlOpened, ExitOfferSellingState.EnterKey)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.OfferPayPalButtonClicked),
                    OnUrlPayPalOpening);

            _stateMachine.Configure(ExitOfferSellingState.OpenFastSpringUrl)
                .Permit(ExitOfferStateMachineTrigger.UrlOpened, ExitOfferSellingState.EnterKey)
                .OnEntryFrom(
                    WrapTriggerWithParameters(ExitOfferStateMachineTrigger.OfferFastSpringButtonClicked),
                    OnUrlFastspringOpening);

            _stateMachine.Configure(ExitOfferSellingState.EnterKey)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyTyping, ExitOfferSellingState.EnterKeyTyping)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyGetKey, ExitOfferSellingState.Offer)
                .OnEntry(OnEnterKeyShow);

            // Reentry lets every keystroke fire EnterKeyTyping again, which exits and re-enters
            // this state and raises EnterKeyTyping with the latest text each time.
            _stateMachine.Configure(ExitOfferSellingState.EnterKeyTyping)
                .PermitReentry(ExitOfferStateMachineTrigger.EnterKeyTyping)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyAccept, ExitOfferSellingState.EnterKeyAccept)
                .Permit(ExitOfferStateMachineTrigger.EnterKeyGetKey, ExitOfferSellingState.Offer)
                .OnEntryFrom(
                    WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyTyping),
                    OnEnterKeyTyping);

            // From here Close goes to Completed, not Initial, so an accepted key ends the sale
            // even if the success dialog is never shown.
            _stateMachine.Configure(ExitOfferSellingState.EnterKeyAccept)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.SuccessDialogShow, ExitOfferSellingState.SuccessDialog)
                .OnEntryFrom(
                    WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyAccept),
                    OnEnterKeyAccept);

            _stateMachine.Configure(ExitOfferSellingState.EnterKeyInstalled)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Initial)
                .OnEntryFrom(WrapTriggerWithParameters(ExitOfferStateMachineTrigger.EnterKeyInstalledShow),
                    OnEnterKeyInstalledShow);

            _stateMachine.Configure(ExitOfferSellingState.SuccessDialog)
                .Permit(ExitOfferStateMachineTrigger.CloseClicked, ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.SuccessDialogOkClicked, ExitOfferSellingState.Completed)
                .OnEntry(OnSuccessDialog);

            // Completed is transient: its entry action fires CompletedEventFired on the UI thread,
            // which returns the machine to Initial.
            _stateMachine.Configure(ExitOfferSellingState.Completed)
                .Permit(ExitOfferStateMachineTrigger.CompletedEventFired, ExitOfferSellingState.Initial)
                .OnEntry(OnCompleted);
        }

        #endregion

        #region Interface.

        /// <summary>
        /// Triggers events.
        /// </summary>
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

        /// <summary>
        /// Get current state.
        /// </summary>
        public ExitOfferSellingState CurrentState { get; private set; }

        /// <summary>
        /// Move to next step.
        /// </summary>
        /// <param name="trigger"></param>
        /// <param name="parameters"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public void Fire(ExitOfferStateMachineTrigger trigger, params object[] parameters)
        {
            // Every trigger is pushed before the transition, so the stack holds the call history
            // up to and including the one that failed.
            try
            {
                // Store every call before actual state transition.
                _triggersStack.Push(trigger);

                var triggerBinding = WrapTriggerWithParameters(trigger);

                // All triggers go through the parameterised wrapper, so handlers registered with
                // OnEntryFrom receive the params array as a single object argument.
                _stateMachine.Fire(triggerBinding, (object)parameters);
            }
            // Free exception if trigger is not permitted.
            catch (InvalidOperationException ex)
            {
                var message = new System.Text.StringBuilder();

                message.AppendLine(ex.Message);
                message.AppendLine("Triggers stack:");

                ExitOfferStateMachineTrigger storedTrigger;
                // Draining empties the stack, so the next failure reports only triggers fired
                // since this one. Popping lists the newest trigger first, for example "UrlOpened,
                // OfferPayPalButtonClicked, OfferShow".
                while (_triggersStack.TryPop(out storedTrigger))
                {
                    message.AppendLine(storedTrigger.ToString());
                }

                // The original exception is kept as the inner exception, and the rethrow keeps
                // InvalidOperationException so callers' catch blocks still match.
                throw new InvalidOperationException(message.ToString(), ex);
            }
        }

        /// <summary>
        /// Need when trigger has params.
        /// </summary>
        private StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>.TriggerWithParameters<object>
            WrapTriggerWithParameters(ExitOfferStateMachineTrigger trigger)
        {
            // A fresh binding is made per call. Stateless matches entry actions by the underlying
            // trigger value, so it does not need to be the same instance used in Configure.
            return new StateMachine<ExitOfferSellingState, ExitOfferStateMachineTrigger>.TriggerWithParameters<object>(
                trigger);
        }

        /// <summary>
        /// On fastspring url was opened..
        /// </summary>
        /// <param name="param"></param>
        private void OnUrlFastspringOpening(object param)
        {
            // Expects parameters[0] to be an IOffer. The binding is to object, so the whole params
            // array arrives here and must be unpacked.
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
        /// On exit offer show.
        /// </summary>
        private void OnOfferShow()
        {
            // call on UI thread to set state of UI
            _wrapper.Execute(() => OfferShow?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Raised on entry to Initial, including after Completed, so subscribers also hear it at
        /// the end of a successful sale.
        /// </summary>
        private void OnClose()
        {
            _wrapper.Execute(() => OfferDeclined?.Invoke());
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
            // Expects parameters[0] to be the typed text as a string. A different type throws
            // InvalidCastException inside the transition.
            var key = (string) ((object[]) param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => EnterKeyTyping?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// When user accept the key.
        /// </summary>
        private void OnEnterKeyAccept(object param)
        {
            var key = (string) ((object[]) param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => EnterKeyAccept?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// On key installed.
        /// </summary>
        private void OnEnterKeyInstalledShow(object param)
        {
            var key = (string) ((object[]) param)[0];

            // call on UI thread to set state of UI
            _wrapper.Execute(() => EnterKeyInstalled?.Invoke(this, new KeyChangedEventArgs(key)));
        }

        /// <summary>
        /// On completed selling.
        /// </summary>
        private void OnCompleted()
        {
            // call on UI thread to set state of UI
            _wrapper.Execute(() =>
            {
                // Subscribers run before the reset, so during Completed handlers CurrentState is
                // still Completed.
                Completed?.Invoke();
                // go to initial state
                Fire(ExitOfferStateMachineTrigger.CompletedEventFired);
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
        /// State machine to dot format.
        /// </summary>
        public string ExportToDotGraph()
        {
            return Stateless.Graph.UmlDotGraph.Format(_stateMachine.GetInfo());
        }

        #endregion
    }
}
