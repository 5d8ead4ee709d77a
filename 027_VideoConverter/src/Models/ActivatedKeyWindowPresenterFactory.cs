/*
 * Supplies key-activation presenters that all share one owner window. The presenter collects its
 * title, key, condition, alternative action and feature through chained setters. When it is asked
 * to show, it evaluates the feature and the predicate at that moment. It then either builds the
 * view model and shows the window modally, or runs the alternative action instead. It is marked
 * obsolete in favour of the builder, which splits the same rule into a builder and a conditional
 * wrapper.
 */
using System;
using System.Windows;
using Common.Features;
using Common.Models;
using Common.Tools;
using Common.ViewModels;
using GAnalytics;
using VideoConverter.Monetization;
using VideoConverter.ViewModels;
using VideoConverter.Views.Packs;

namespace VideoConverter.Models
{
    public class ActivatedKeyWindowPresenterFactory : IKeyActivatedPresenterFactory
    {
        /// <summary>
        /// The same owner is handed to every presenter that this factory creates.
        /// </summary>
        private readonly Window _owner;

        public ActivatedKeyWindowPresenterFactory(Window owner)
        {
            _owner = owner;
        }

        public IKeyActivatedPresenter Create()
        {
            // A new presenter is returned on each call, so settings chained onto one presenter
            // never carry over to another.
            return new ActivatedKeyWindowPresenter(_owner);
        }
    }

    [Obsolete("Use ActivatedKeyWindowConditionalPresenterBuilder instead")]
    public class ActivatedKeyWindowPresenter : IKeyActivatedPresenter
    {
        #region Fields

        private readonly Window _owner;

        private ActivatedKeyVewModel _viewModel;
        private Dravoto.CustomControls.NonRectWindow _window;
        private string _windowTitle;
        private string _licenseKey;
        private Func<bool> _conditionPredicate;
        private Action _alternativeAction;
        private IBusinessFeature _feature;

        #endregion Fields

        #region Events

        public event EventHandler PopupShown;
        
        #endregion Events

        public ActivatedKeyWindowPresenter(Window owner)
        {
            _owner = owner;
        }
        
        public IKeyActivatedPresenter WithTitle(string windowTitle)
        {
            _windowTitle = windowTitle;
            return this;
        }

        public IKeyActivatedPresenter WithKey(string licenseKey)
        {
            _licenseKey = licenseKey;
            return this;
        }

        public IKeyActivatedPresenter WithCondition(Func<bool> conditionPredicate)
        {
            _conditionPredicate = conditionPredicate;
            return this;
        }

        public IKeyActivatedPresenter WithAlternativeAction(Action alternativeAction)
        {
            _alternativeAction = alternativeAction;
            return this;
        }

        public IKeyActivatedPresenter IfFeatureIsAplicable(IBusinessFeature feature)
        {
            _feature = feature;
            return this;
        }

        public void ShowIfNeeded()
        {
            bool isFeatureApplicable = _feature?.IsApplicable() ?? true;
            // This uses the same rule as the builder. No predicate means false; a true predicate
            // with no feature means true; a true predicate with a non-applicable feature means
            // false. The feature is queried even when the predicate is false.
            bool canEnterKey = (_conditionPredicate?.Invoke() ?? false) && isFeatureApplicable;

            if (canEnterKey)
            {
                string windowTitle = _windowTitle ?? string.Empty;
                string licenseKey = _licenseKey ?? string.Empty;

                // The view model and window are rebuilt on each showing, so the title and key are
                // read as they are at this moment.
                _viewModel = new ActivatedKeyVewModel(windowTitle, licenseKey);

                _window = new ActivatedKeyWindow
                {
                    Owner = _owner,
                    DataContext = _viewModel
                };

                _window.ShowDialog();
            }
            else
            {
                // This also runs when no predicate was ever set, because a missing predicate
                // counts as false.
                _alternativeAction();
            }
        }

        public void Close()
        {
            // Closes the window from the last showing, which means ShowIfNeeded must have taken
            // the true branch at least once before this call.
            _window.Close();
        }
    }
}
