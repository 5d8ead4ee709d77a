/*
 * Shows a row of star buttons and turns a click on one of them into a numeric rating. Setting
 * StarsCount rebuilds the list of buttons, and StarButtonsCollection exposes that list so a
 * template can display them. Each click sets Rate to the clicked button's 1-based position and
 * checks that button and every one before it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Dravoto.CustomControls
{
    public class FeedbackStars : Control
    {
        #region Constructors

        static FeedbackStars()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FeedbackStars),
                new FrameworkPropertyMetadata(typeof(FeedbackStars)));

            // StarsCount defaults to 0, so there are no buttons until it is set; each change
            // rebuilds them through OnStarsCountChanged.
            StarsCountDependencyProperty = DependencyProperty.Register(
                "StarsCount",
                typeof(int),
                typeof(FeedbackStars),
                new PropertyMetadata(0, OnStarsCountChanged));

            // Rate has no change callback, so the checked state of the buttons is set only in the
            // click handler.
            RateDependencyProperty = DependencyProperty.Register(
                "Rate",
                typeof(int),
                typeof(FeedbackStars),
                new PropertyMetadata(0));
        }

        // Dependency properties static handlers
        private static void OnStarsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myThis = d as FeedbackStars;

            // The null-conditional call skips the rebuild when d is not a FeedbackStars.
            myThis?.InitializeStarButtons();
        }

        public FeedbackStars()
        {
            _starButtonsCollection = new List<StarButton>();
        }

        #endregion

        #region Fields

        /// <summary>
        /// The same list instance is handed out through StarButtonsCollection and is refilled in
        /// place rather than replaced.
        /// </summary>
        private readonly IList<StarButton> _starButtonsCollection;

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty StarsCountDependencyProperty;
        public static readonly DependencyProperty RateDependencyProperty;

        #endregion
        
        #region CLR properties

        public int StarsCount
        {
            get { return (int)GetValue(StarsCountDependencyProperty); }
            set { SetValue(StarsCountDependencyProperty, value); }
        }

        public int Rate
        {
            get { return (int)GetValue(RateDependencyProperty); }
            set { SetValue(RateDependencyProperty, value); }
        }

        public IEnumerable<StarButton> StarButtonsCollection
        {
            get { return _starButtonsCollection; }
        }

        #endregion

        #region XAML controls / routed events handlers

        private void InitializeStarButtons()
        {
            // Handlers are detached before clearing, so clicks on discarded buttons no longer
            // change Rate.
            foreach (var oldStarButton in _starButtonsCollection)
            {
                oldStarButton.StarButtonClicked -= OnStarButtonClicked;
            }
            _starButtonsCollection.Clear();

            // A zero or negative count leaves the list empty.
            for (var i = 0; i < StarsCount; i++)
            {
                var starButton = new StarButton();
                // The ids run FeedbackStarButton0 through FeedbackStarButton{N-1}, one per
                // position.
                starButton.SetValue(AutomationProperties.AutomationIdProperty, $"FeedbackStarButton{i}");
                starButton.StarButtonClicked += OnStarButtonClicked;

                _starButtonsCollection.Add(starButton);
            }
        }

        #endregion

        #region Event handlers

        private void OnStarButtonClicked(object sender, EventArgs e)
        {
            var senderAsStarButton = sender as StarButton;

            // Clicking the third button gives index 2 and Rate 3; a sender not in the list gives
            // IndexOf -1 and Rate 0.
            Rate = _starButtonsCollection.IndexOf(senderAsStarButton) + 1;

            for (var i = 0; i < _starButtonsCollection.Count; i++)
            {
                // With five buttons and Rate 3, indices 0 to 2 are checked and 3 and 4 are
                // unchecked.
                _starButtonsCollection[i].IsChecked = i < Rate;
            }
        }
        #endregion
    }
}
