/*
 * Gives templated windows an optional close button and selectable show and hide storyboards. The
 * animation type properties pick a storyboard key through AnimationTypeExtensions, and
 * GetAnimation resolves and clones it, both when a type property changes and again in
 * OnApplyTemplate. OnApplyTemplate finds the close button and decorator parts, registers the
 * decorator by name and subscribes the click handler; the show storyboard starts on Loaded.
 * AnimatedClose runs BeforeCloseCommand, then either plays the hide storyboard and closes when it
 * completes or closes at once. In both cases AfterCloseCommand runs after Close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace Dravoto.CustomControls
{
    public class BaseCustomWindow : Window
    {
         #region Fields

        /// <summary>
        /// Template part names. The decorator is also registered under its part name so storyboards
        /// started on the window can target it.
        /// </summary>
        protected const string PART_CloseButton = "PART_CloseButton";
        protected const string PART_Decorator = "PART_Decorator";

        /// <summary>
        /// Defaults to true. Its callback changes visibility only once the close button part
        /// exists, and OnApplyTemplate applies the current value when the part is found.
        /// </summary>
        public static readonly DependencyProperty HasCloseButtonProperty =
            DependencyProperty.Register("HasCloseButton", typeof(bool), typeof(PopupMessage), new PropertyMetadata(true, OnHasCloseButtonChanged));

        /// <summary>
        /// Both commands receive the window as parameter and are executed without a CanExecute
        /// check. BeforeCloseCommand runs at the start of AnimatedClose and AfterCloseCommand after
        /// Close returns.
        /// </summary>
        public static readonly DependencyProperty BeforeCloseCommandProperty =
            DependencyProperty.Register("BeforeCloseCommand", typeof(ICommand), typeof(BaseCustomWindow));

        public static readonly DependencyProperty AfterCloseCommandProperty =
            DependencyProperty.Register("AfterCloseCommand", typeof(ICommand), typeof(BaseCustomWindow));

        /// <summary>
        /// Both types default to None, which means no storyboard. Their callbacks replace the
        /// stored storyboard with a fresh lookup, which is null when the key is empty or no
        /// resource matches.
        /// </summary>
        public static readonly DependencyProperty ShowAnimationTypeProperty =
            DependencyProperty.Register("ShowAnumationType", typeof(AnimationType), typeof(PopupMessage), new PropertyMetadata(AnimationType.None, OnShowAnimationTypeChanged));

        public static readonly DependencyProperty HideAnimationTypeProperty =
            DependencyProperty.Register("HideAnimationType", typeof(AnimationType), typeof(PopupMessage), new PropertyMetadata(AnimationType.None, OnHideAnimationTypeChanged));

        #endregion

        #region Dependency Properies
        public bool HasCloseButton
        {
            get { return (bool)GetValue(HasCloseButtonProperty); }
            set { SetValue(HasCloseButtonProperty, value); }
        }

        private static void OnHasCloseButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseCustomWindow wnd = (BaseCustomWindow)d;
            if (wnd.CloseButton != null)
            {
                if ((bool)e.NewValue)
                {
                    wnd.CloseButton.Visibility = Visibility.Visible;
                }
                else
                {
                    wnd.CloseButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        public ICommand BeforeCloseCommand
        {
            get { return (ICommand)GetValue(BeforeCloseCommandProperty); }
            set { SetValue(BeforeCloseCommandProperty, value); }
        }
        public ICommand AfterCloseCommand
        {
            get { return (ICommand)GetValue(AfterCloseCommandProperty); }
            set { SetValue(AfterCloseCommandProperty, value); }
        }

        public AnimationType ShowAnimationType
        {
            get { return (AnimationType)GetValue(ShowAnimationTypeProperty); }
            set { SetValue(ShowAnimationTypeProperty, value); }
        }

        private static void OnShowAnimationTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseCustomWindow wnd = (BaseCustomWindow)d;
            AnimationType animationType = (AnimationType)e.NewValue;
            wnd.ShowAnimation = wnd.GetAnimation(animationType, AnimationUsage.ShowWindow);
        }

        public AnimationType HideAnimationType
        {
            get { return (AnimationType)GetValue(HideAnimationTypeProperty); }
            set { SetValue(HideAnimationTypeProperty, value); }
        }

        private static void OnHideAnimationTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseCustomWindow wnd = (BaseCustomWindow)d;
            AnimationType animationType = (AnimationType)e.NewValue;
            wnd.HideAnimation = wnd.GetAnimation(animationType, AnimationUsage.HideWindow);
        }

        #endregion

        #region Protected Properies
        /// <summary>
        /// Cloned storyboards owned by this window. Each is null when no type is set or no resource
        /// matches.
        /// </summary>
        protected Storyboard ShowAnimation { get; set; }
        protected Storyboard HideAnimation { get; set; }

        protected ButtonBase CloseButton { get; set; }
        protected Decorator Decorator { get; set; }
        #endregion

        #region Animation
        /// <summary>
        /// Returns a clone, so handlers added to the result, such as Completed in AnimatedClose, go
        /// onto this window's copy and not onto the shared resource. None, an unmapped pair or a
        /// missing resource each give null. TryFindResource searches from this window, so the
        /// result depends on the resources visible at the time of the call.
        /// </summary>
        protected Storyboard GetAnimation(AnimationType animationType, AnimationUsage animationUsage)
        {
            Storyboard storyboard;

            if (animationType != AnimationType.None)
            {
                string animationName = AnimationTypeExtensions.GetAnimationName(animationType, animationUsage);
                if (string.IsNullOrEmpty(animationName))
                {
                    return null;
                }

                storyboard = (Storyboard)TryFindResource(animationName);
                if (storyboard != null)
                {
                    return storyboard.Clone();
                }
            }

            return null;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Virtual, so derived windows can detach and attach their own part handlers.
        /// OnApplyTemplate calls the unsubscribe before resolving new parts and the subscribe
        /// after.
        /// </summary>
        protected virtual void UnsubscribeFromTemplatePartsEvents()
        {
            if (CloseButton != null)
            {
                CloseButton.Click -= CloseButton_Click;
            }
        }

        protected virtual void SubscribeToTemplatePartsEvents()
        {
            if (CloseButton != null)
            {
                CloseButton.Click += CloseButton_Click;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Marking the click handled keeps it from bubbling to outer handlers once closing has
        /// started.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            AnimatedClose();
            e.Handled = true;
        }

        /// <summary>
        /// Without a hide storyboard, the window closes at once and AfterCloseCommand runs within
        /// this same call. With one, both wait for WindowHideAnimationCompleted.
        /// </summary>
        public void AnimatedClose()
        {
            if (BeforeCloseCommand != null)
            {
                BeforeCloseCommand.Execute(this);
            }

            if (HideAnimation != null && HideAnimationType != AnimationType.None)
            {
                HideAnimation.Completed += WindowHideAnimationCompleted;
                BeginStoryboard(HideAnimation);
            }
            else
            {
                this.Close();

                if (AfterCloseCommand != null)
                {
                    AfterCloseCommand.Execute(this);
                }
           }
        }

        /// <summary>
        /// Virtual, so derived windows can change what happens once the hide storyboard ends. This
        /// version closes the window and then runs AfterCloseCommand.
        /// </summary>
        protected virtual void WindowHideAnimationCompleted(object sender, EventArgs e)
        {
            Close();

            if (AfterCloseCommand != null)
            {
                AfterCloseCommand.Execute(this);
            }
        }
        #endregion

        #region Construction
        public override void OnApplyTemplate()
        {
            UnsubscribeFromTemplatePartsEvents();
            base.OnApplyTemplate();

            // Resolved after unsubscribing from the old button, so the click handler does not stay
            // attached to a replaced part.
            CloseButton = GetTemplateChild(PART_CloseButton) as ButtonBase;
            if (CloseButton != null)
            {
                if (HasCloseButton)
                {
                    CloseButton.Visibility = Visibility.Visible;
                }
                else 
                {
                    CloseButton.Visibility = Visibility.Collapsed;
                }
            }

            // InitializeAnimation needs the decorator first and returns at once when it is null.
            Decorator = GetTemplateChild(PART_Decorator) as Decorator;
            InitializeAnimation();

            Loaded += BaseCustomWindow_SourceInitialized;
            SubscribeToTemplatePartsEvents();
        }

        void BaseCustomWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Starts once the window has loaded, after its template, and only if the decorator part
            // was found.
            if (ShowAnimation != null && ShowAnimationType != AnimationType.None && Decorator != null)
            {
                BeginStoryboard(ShowAnimation);
            }
        }

        /// <summary>
        /// Repeats the lookups that the type callbacks make, now that the decorator exists.
        /// Unregistering first avoids RegisterName throwing when a re-applied template registers
        /// the same name again.
        /// </summary>
        private void InitializeAnimation()
        {
            if (Decorator == null)
            {
                return;
            }

            if (FindName(PART_Decorator) != null)
            {
                UnregisterName(PART_Decorator);
            }
            RegisterName(PART_Decorator, Decorator);

            if (ShowAnimationType != AnimationType.None)
            {
                ShowAnimation = GetAnimation(ShowAnimationType, AnimationUsage.ShowWindow);
            }
 
            if (HideAnimationType != AnimationType.None)
            {
                HideAnimation = GetAnimation(HideAnimationType, AnimationUsage.HideWindow);
            }
        }
        #endregion
    }
}
