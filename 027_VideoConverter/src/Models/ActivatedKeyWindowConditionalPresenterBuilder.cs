/*
 * Builds a presenter that shows the key-activation window only when a combined condition holds,
 * collecting its settings through chained setters that each return the builder. Build makes a view
 * model from the title and key, assigns it and the owner to the supplied bindable presenter, and
 * wraps that presenter in a ConditionalActivatedKeyWindowPresenter with a deferred condition and
 * the not-met action. WithBindablePresenter must be called before Build, because Build sets
 * properties on that presenter directly.
 */
using System;
using Common.Features;
using Common.Models;
using VideoConverter.Models;
using VideoConverter.ViewModels;

namespace VideoConverter.Models
{
    public class ActivatedKeyWindowConditionalPresenterBuilder : IActivatedKeyWindowPresenterBuilder
    {
        #region Fields

        /// <summary>
        /// The presenter that Build configures and wraps; Build assigns its Owner and DataContext,
        /// so it has to be set first.
        /// </summary>
        private IBindablePresenter _activatedKeyWindowPresenter;
        private object _owner;
        private string _windowTitle;
        private string _licenseKey;
        private Func<bool> _conditionPredicate;
        private Action _conditionNotMetAction;
        private IBusinessFeature _feature;

        #endregion Fields

        public IActivatedKeyWindowPresenterBuilder WithBindablePresenter(IBindablePresenter presenter)
        {
            _activatedKeyWindowPresenter = presenter;
            return this;
        }

        public IActivatedKeyWindowPresenterBuilder WithOwner(object owner)
        {
            _owner = owner;
            return this;
        }

        public IActivatedKeyWindowPresenterBuilder WithTitle(string windowTitle)
        {
            _windowTitle = windowTitle;
            return this;
        }

        public IActivatedKeyWindowPresenterBuilder WithKey(string licenseKey)
        {
            _licenseKey = licenseKey;
            return this;
        }

        public IActivatedKeyWindowPresenterBuilder WithCondition(Func<bool> conditionPredicate)
        {
            _conditionPredicate = conditionPredicate;
            return this;
        }

        public IActivatedKeyWindowPresenterBuilder WithConditionNotMetAction(Action conditionNotMetAction)
        {
            _conditionNotMetAction = conditionNotMetAction;
            return this;
        }

        /// <summary>
        /// Optional; while it is unset, the feature part of the condition counts as applicable.
        /// </summary>
        public IActivatedKeyWindowPresenterBuilder IfFeatureIsAplicable(IBusinessFeature feature)
        {
            _feature = feature;
            return this;
        }

        public IPresenter Build()
        {
            // A missing title or key becomes an empty string, so the view model always receives
            // non-null text.
            string windowTitle = _windowTitle ?? string.Empty;
            string licenseKey = _licenseKey ?? string.Empty;

            ActivatedKeyVewModel viewModel = new ActivatedKeyVewModel(windowTitle, licenseKey);

            // The lambda reads the builder's fields when it runs, not when Build runs, so later
            // With… calls on this builder change what an already built presenter checks.
            Func<bool> condition = () =>
            {
                bool isFeatureApplicable = _feature?.IsApplicable() ?? true;

                // Worked cases: no predicate gives false, so the window never shows; a true
                // predicate with no feature gives true; a true predicate with a non-applicable
                // feature gives false. IsApplicable runs on the line above, before the predicate
                // is checked.
                bool conditionResult = (_conditionPredicate?.Invoke() ?? false) && isFeatureApplicable;

                return conditionResult;
            };

            _activatedKeyWindowPresenter.Owner = _owner;
            _activatedKeyWindowPresenter.DataContext = viewModel;

            // The wrapper checks the condition on every ShowIfNeeded call and re-raises the inner
            // presenter's PopupShown as its own.
            IPresenter conditionalPresenter = new ConditionalActivatedKeyWindowPresenter(_activatedKeyWindowPresenter, condition, _conditionNotMetAction);

            
            return conditionalPresenter;
        }
    }
}
