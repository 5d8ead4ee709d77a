/*
 * Gates another presenter behind a condition that is evaluated on every show request. A true
 * result delegates to the wrapped presenter, and a false result runs the fallback action. Close
 * and PopupShown pass through to the wrapped presenter.
 */
using System;
using Common.Models;

namespace VideoConverter.Models
{
    public class ConditionalActivatedKeyWindowPresenter : IPresenter
    {
        private readonly IPresenter _underlyingPresenter;
        private readonly Func<bool> _condition;
        private readonly Action _conditionNotMetAction;

        public ConditionalActivatedKeyWindowPresenter(IPresenter underlyingPresenter, Func<bool> condition, Action conditionNotMetAction)
        {
            // A null inner presenter is rejected here, before anything subscribes to its event.
            _underlyingPresenter = underlyingPresenter ?? throw new ArgumentNullException(nameof(underlyingPresenter));
            // The event is re-raised with this wrapper as the sender, so subscribers see the
            // wrapper rather than the inner presenter.
            _underlyingPresenter.PopupShown += (sender, args) =>
            {
                PopupShown?.Invoke(this, EventArgs.Empty);
            };

            _condition = condition;
            _conditionNotMetAction = conditionNotMetAction;
        }

        public void ShowIfNeeded()
        {
            // The condition is called anew on every request, so its result can change between
            // showings.
            if (_condition())
            {
                _underlyingPresenter.ShowIfNeeded();
            }
            else
            {
                _conditionNotMetAction();
            }
        }

        public void Close()
        {
            _underlyingPresenter.Close();
        }

        public event EventHandler PopupShown;
    }
}
