/*
 * Runs a waiting window whose look comes from a template. OnApplyTemplate finds the named image,
 * border and close-button parts, registers them by name on the window, and picks up the ball, show
 * and hide storyboards from resources. Once the window has loaded, the ball and show storyboards
 * start if AutoPlay and AllowsShowAnimation allow it. The Cancel routed event comes from the close
 * button or the Escape key, and CanCancel gates both. AnimatedClose plays the hide storyboard and
 * closes when it completes, or closes at once when no usable hide storyboard was found.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Dravoto.CustomControls
{
    public class AnalogWaiting : Window
    {
        #region Fields
        /// <summary>
        /// These are template part names and resource keys. The two image names and the border name
        /// are also registered on the window, so storyboards begun on this window can resolve those
        /// elements by name.
        /// </summary>
        private const string WaitingAnimation = "PART_WaitingAnimation";
        private const string WindowShowAnimation = "PART_WindowShowAnimation";
        private const string WindowHideAnimation = "PART_WindowHideAnimation";
        private const string AnimationImage = "image";
        private const string InversedAnimationImage = "image_inverse";
        private const string CloseButtonName = "PART_CloseButton";
        private const string TextPart = "PART_Text";
        private const string WindowBasement = "PART_MainBorder";
        /// <summary>
        /// Each of these is set in OnApplyTemplate and read when the window loads or closes. Each
        /// stays null when its template part or resource is not found.
        /// </summary>
        private Storyboard _ballStoryboard;
        private Storyboard _windowShowAnimation;
        private Storyboard _windowHideAnimation;
        private Image _image;
        private Image _inverseImage;
        private Border _mainBorder;
        #endregion

        #region Protected Properties
        /// <summary>
        /// This is the close button template part, or null until a template that has it is applied.
        /// OnCanCancelChanged only acts once it is set.
        /// </summary>
        internal Button CloseButton { get; private set; }
        #endregion

        #region DependencyProperty 
        /// <summary>
        /// AutoPlay, AllowsShowAnimation and AllowsHideAnimation all default to true. They are read
        /// only when the window loads or when AnimatedClose runs, so changing them later does not
        /// stop a storyboard that has already started.
        /// </summary>
        public static DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(AnalogWaiting), new PropertyMetadata(true));

        public static DependencyProperty AllowsShowAnimationProperty =
            DependencyProperty.Register("AllowsShowAnimation", typeof(bool), typeof(AnalogWaiting), new PropertyMetadata(true));
 
        public static DependencyProperty AllowsHideAnimationProperty =
            DependencyProperty.Register("AllowsHideAnimation", typeof(bool), typeof(AnalogWaiting), new PropertyMetadata(true));

        public static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AnalogWaiting), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to true. Its callback keeps the close button's visibility and IsCancel in step,
        /// and CloseButtonClick and AnalogWaiting_KeyUp check it again before raising Cancel.
        /// </summary>
        public static DependencyProperty CanCancelProperty = DependencyProperty.Register("CanCancel", typeof(bool), typeof(AnalogWaiting), new PropertyMetadata(true, OnCanCancelChanged));

        public static readonly DependencyProperty IsClosingCorrectProperty =
            DependencyProperty.Register("IsClosingCorrect", typeof(bool), typeof(AnalogWaiting), new PropertyMetadata(false));

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public bool AllowsShowAnimation
        {
            get { return (bool)GetValue(AllowsShowAnimationProperty); }
            set { SetValue(AllowsShowAnimationProperty, value); }
        }

        public bool AllowsHideAnimation
        {
            get { return (bool)GetValue(AllowsHideAnimationProperty); }
            set { SetValue(AllowsHideAnimationProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool CanCancel
        {
            get { return (bool)GetValue(CanCancelProperty); }
            set { SetValue(CanCancelProperty, value); }
        }

        private static void OnCanCancelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The as cast lets the callback ignore other owners. The CloseButton check skips
            // changes made before the template is applied; InitializeCloseButton later sets
            // visibility from the value current at that time.
            var wnd = d as AnalogWaiting;
            if (wnd != null && wnd.CloseButton != null)
            {
                if ((bool)e.NewValue)
                {
                    wnd.CloseButton.Visibility = Visibility.Visible;
                    // With IsCancel true, the button is the window's cancel button, so pressing
                    // Escape activates it.
                    wnd.CloseButton.IsCancel = true;
                }
                else
                {
                    wnd.CloseButton.Visibility = Visibility.Collapsed;
                    wnd.CloseButton.IsCancel = false;
                }
            }
        }

        public bool IsClosingCorrect
        {
            get { return (bool)GetValue(IsClosingCorrectProperty); }
            set { SetValue(IsClosingCorrectProperty, value); }
        }

        /// <summary>
        /// Bubbling Cancel event raised with this window as source. The window does not close
        /// itself on Cancel, so its handlers decide what happens.
        /// </summary>
        public static readonly RoutedEvent CancelEvent =
            EventManager.RegisterRoutedEvent("Cancel", RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler), typeof(AnalogWaiting));

        public event RoutedEventHandler Cancel
        {
            add { AddHandler(CancelEvent, value); }
            remove { RemoveHandler(CancelEvent, value); }
        }
        #endregion

        /// <summary>
        /// The hide path needs the cloned storyboard, AllowsHideAnimation and an unfrozen
        /// storyboard, because a frozen one cannot take the Completed handler. In every other case
        /// the window closes at once.
        /// </summary>
        public void AnimatedClose()
        {
            if (_windowHideAnimation != null && (AllowsHideAnimation && (!_windowHideAnimation.IsFrozen)))
            {
                // Turning CanCancel off hides the close button and makes the click and Escape
                // handlers ignore input while the hide storyboard runs.
                CanCancel = false;
                _windowHideAnimation.Completed += WindowHideAnimationCompleted;
                BeginStoryboard(_windowHideAnimation);
            }
            else
            {
                this.Close();
            }
        }
        #region Construction

        /// <summary>
        /// Protected, so only derived windows such as AnalogWaitingInstance can be created. The
        /// default style key is whatever resource is found under that key, or null when none is.
        /// </summary>
        protected AnalogWaiting()
        {
            DefaultStyleKey = TryFindResource("AnalogAnimationStyle");
        }

        public override void OnApplyTemplate()
        {
            // Detaching first stops a re-applied template from leaving a handler on the old close
            // button or adding the Loaded handler twice.
            UnsubscribeToTemplatePartsEvents();

            Loaded -= AnalogWaiting_SourceInitialized;
            base.OnApplyTemplate();

            // The storyboards resolved here are only started once the window has loaded.
            InitializeWaitingAnimation();
            InitializeWindowAnimation();

            // The close button is resolved before SubscribeToTemplatePartsEvents runs, so the
            // click handler is attached to the button from the current template.
            InitializeCloseButton();
            this.KeyUp += AnalogWaiting_KeyUp;
            Loaded += AnalogWaiting_SourceInitialized;
            SubscribeToTemplatePartsEvents();
        }

        private void InitializeCloseButton()
        {
            CloseButton = GetTemplateChild(CloseButtonName) as Button;
            if (CloseButton != null)
            {
                if (CanCancel)
                {
                    CloseButton.Visibility = Visibility.Visible;
                }
                else
                {
                    CloseButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Both images must exist. If either is missing, neither is registered and no ball
        /// storyboard is loaded, so AutoPlay then has no effect.
        /// </summary>
        private void InitializeWaitingAnimation()
        {
            _image = (Image)GetTemplateChild(AnimationImage);
            _inverseImage = (Image)GetTemplateChild(InversedAnimationImage);
            if (_image == null || _inverseImage == null)
            {
                return;
            }

            RegisterTemplateName(AnimationImage, _image);
            RegisterTemplateName(InversedAnimationImage, _inverseImage);

            // Used as found, without cloning: it is only started and never given a handler.
            _ballStoryboard = (Storyboard)TryFindResource(WaitingAnimation);
        }

        private void InitializeWindowAnimation()
        {
            _mainBorder = (Border)GetTemplateChild(WindowBasement);
            if (_mainBorder == null)
            {
                return;
            }

            RegisterTemplateName(WindowBasement, _mainBorder);

            _windowShowAnimation = (Storyboard)TryFindResource(WindowShowAnimation);
            var halfWindowHideAnimation = (Storyboard)TryFindResource(WindowHideAnimation);

            // The hide storyboard is cloned so AnimatedClose can add a Completed handler to a
            // modifiable copy rather than to the shared resource.
            _windowHideAnimation = halfWindowHideAnimation != null ? halfWindowHideAnimation.Clone() : null;
        }

        /// <summary>
        /// RegisterName throws when the name already exists in the window's name scope. A name left
        /// over from an earlier template is therefore removed before the new element is registered.
        /// </summary>
        private void RegisterTemplateName(string name, object element)
        {
            if (FindName(name) != null)
            {
                UnregisterName(name);
            }
            RegisterName(name, element);
        }

        #endregion

        #region Template Events
        private void SubscribeToTemplatePartsEvents()
        {
            if (CloseButton != null)
            {
                CloseButton.Click += CloseButtonClick;
            }
        }

        private void UnsubscribeToTemplatePartsEvents()
        {
            if (CloseButton != null)
            {
                CloseButton.Click -= CloseButtonClick;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Attached to Loaded despite its name. It runs once the window has loaded and starts the
        /// ball and show storyboards, each only if it was found and is allowed.
        /// </summary>
        private void AnalogWaiting_SourceInitialized(object sender, EventArgs e)
        {
            if (_ballStoryboard != null && AutoPlay)
            {
                BeginStoryboard(_ballStoryboard);
            }

            if (_windowShowAnimation != null && AllowsShowAnimation)
            {
                BeginStoryboard(_windowShowAnimation);
            }

        }

        /// <summary>
        /// The check keeps Cancel from firing once CanCancel is off, for example after
        /// AnimatedClose has started the hide storyboard.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            if (CanCancel)
            {
                this.RaiseEvent(new RoutedEventArgs(CancelEvent, this));
            }
        }

        /// <summary>
        /// Reacts on key release: Escape raises Cancel when it is released inside the window and
        /// cancelling is allowed.
        /// </summary>
        private void AnalogWaiting_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && CanCancel)
            {
                this.RaiseEvent(new RoutedEventArgs(CancelEvent, this));
            }
        }
 
        /// <summary>
        /// The animated path of AnimatedClose closes the window only here, after the hide
        /// storyboard finishes.
        /// </summary>
        private void WindowHideAnimationCompleted(object sender, EventArgs e)
        {
            Close();
        }
        #endregion
    }
}
