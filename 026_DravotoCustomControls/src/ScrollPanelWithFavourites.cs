/*
 * Shows the items as a horizontal strip that slides inside a canvas. Buttons, side panels and the
 * mouse wheel page through it, animated by a 20 ms timer. Every move request adds a signed pixel
 * distance to _widthToScroll and starts the timer. Each tick shifts the strip's Canvas.Left by
 * _velocity, slows down as the remaining distance shrinks, turns back when the strip runs more
 * than Overdraft past either end, and stops once under StopCriteria. GetLeftAndRightItemOnScreen
 * is the shared step that turns the current offset and control width into the visible index range,
 * pulls the strip back when it would show empty space, and enables or disables the scroll buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dravoto.CustomControls
{
    public class ScrollPanelWithFavourites : ItemsControl
    {
        #region Template Constants

        /// <summary>
        /// Names the template parts looked up in OnApplyTemplate; the two blur images are looked up
        /// under names without the PART_ prefix.
        /// </summary>
        private const string PartItemsHost = "PART_ItemsHost";
        private const string PartCanvas = "PART_Canvas";
        private const string PartMovingHost = "PART_MovingHost";
        private const string PartLeftScrollButton = "PART_LeftScrollButton";
        private const string PartRightScrollButton = "PART_RightScrollButton";
        private const string PartScrollArea = "PART_ScrollArea";
        private const string PartLeftFillBorder = "PART_LeftFillBorder";
        private const string PartRightFillBorder = "PART_RightFillBorder";
        private const string PartLeftPanel = "PART_LeftPanel";
        private const string PartRightPanel = "PART_RightPanel";
        private const string PartImageBlurLeft = "ImageBlurLeft";
        private const string PartImageBlurRight = "ImageBlurRight";

        #endregion

        #region Constants

        /// <summary>
        /// Milliseconds between animation ticks, so the strip moves _velocity pixels every 20 ms.
        /// </summary>
        private const int MainTimerInterval = 20;
        /// <summary>
        /// When the remaining distance drops below this fraction of ItemWidth (46.4 px with the
        /// default 116), each tick multiplies the speed by InertiaValue squared.
        /// </summary>
        private const double FirstInertiaPart = 0.4;
        /// <summary>
        /// Below this fraction of ItemWidth (17.4 px by default) the speed is cut until it is no
        /// larger than the remaining distance, so the strip eases into place.
        /// </summary>
        private const double SecondInertiaPart = 0.15;
        private const double InertiaValue = 0.9;
        private const double OverdraftWidth = 30;
        /// <summary>
        /// Pixels per tick when paging a whole screen; MouseVelocity is used for single-item steps.
        /// </summary>
        private const double BaseVelocity = 50;
        private const double MouseVelocity = 25;
        /// <summary>
        /// Remaining distance in pixels under which the animation counts as finished.
        /// </summary>
        private const double StopCriteria = 0.6;
        private const double DefaultItemWidth = 116;
        private const int DefaultContinuosMovingDelay = 250;
        private const int DefaultContinuosMovingInterval = 150;
        #endregion

        #region Private Fields

        /// <summary>
        /// Current step in pixels per tick; reset by each move request and reduced by the inertia
        /// rules in MoveTimerTick.
        /// </summary>
        private double _velocity;
        /// <summary>
        /// Pixels still to move: negative moves the strip left to reveal later items, positive
        /// moves it right to reveal earlier ones. Move requests add to it, so clicks during an
        /// animation accumulate.
        /// </summary>
        private double _widthToScroll;
        /// <summary>
        /// Number of whole items that fit in the visible area, never more than the item count;
        /// sizes ScrollArea.
        /// </summary>
        private int _totalitemsOnScreen;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// LeftItemIndex captured when the parent window is maximized, used to restore the position
        /// when it returns to normal.
        /// </summary>
        private int _firstItemIndexBeforeMaximize;

        #endregion

        #region Public Fields

        /// <summary>
        /// Set from Items at the first and last visible index; null when the item there is not a
        /// FrameworkElement.
        /// </summary>
        public FrameworkElement LeftElement { get; private set; }
        public FrameworkElement RightElement { get; private set; }
        public TimeSpan ScrollingTime { get; private set; }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Width of one item in pixels; every offset and index conversion divides or multiplies by
        /// it, and changing it recomputes the visible range.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register(
                "ItemWidth",
                typeof(double),
                typeof(ScrollPanelWithFavourites),
                new PropertyMetadata(
                    DefaultItemWidth,
                    OnItemWidthChanged));

        public double ItemWidth
        {
            get
            {
                return (double)GetValue(ItemWidthProperty);
            }
            set
            {
                SetValue(ItemWidthProperty, value);
            }
        }

        private static void OnItemWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollPanel = d as ScrollPanelWithFavourites;

            if (scrollPanel != null)
            {
                scrollPanel.UpdateItemsPosition();
            }
        }

        /// <summary>
        /// How far in pixels the strip may slide past either end before the animation turns it
        /// back.
        /// </summary>
        public static readonly DependencyProperty OverdraftProperty =
            DependencyProperty.Register(
                "Overdraft",
                typeof(double),
                typeof(ScrollPanelWithFavourites),
                new PropertyMetadata(
                    OverdraftWidth));

        public double Overdraft
        {
            get
            {
                return (double)GetValue(OverdraftProperty);
            }
            set
            {
                SetValue(OverdraftProperty, value);
            }
        }

        /// <summary>
        /// Index of the item to show first; honoured on load and on later changes once the template
        /// is applied.
        /// </summary>
        public static readonly DependencyProperty StartItemIndexProperty =
            DependencyProperty.Register(
                "StartItemIndex",
                typeof(int),
                typeof(ScrollPanelWithFavourites),
                new PropertyMetadata(
                    0,
                    OnStartItemChanged));

        public int StartItemIndex
        {
            get
            {
                return (int)GetValue(StartItemIndexProperty);
            }
            set
            {
                SetValue(StartItemIndexProperty, value);
            
            }
        }

        private static void OnStartItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollPanel = d as ScrollPanelWithFavourites;

            if (scrollPanel != null)
            {
                if (scrollPanel.MovingHost != null)
                {
                    // Out-of-range indices are ignored, and the strip is placed so the given item
                    // comes first.
                    if ((int)e.NewValue >= 0 && (int)e.NewValue < scrollPanel.Items.Count)
                    {
                        Canvas.SetLeft(scrollPanel.MovingHost,
                                       -(int)e.NewValue * scrollPanel.ItemWidth);

                        scrollPanel.UpdateItemsPosition();
                    }
                }
            }
        }

        /// <summary>
        /// Inclusive range of visible item indices, written by GetLeftAndRightItemOnScreen.
        /// </summary>
        public static readonly DependencyProperty LeftItemIndexProperty =
            DependencyProperty.Register(
                "LeftItemIndex",
                typeof(int),
                typeof(ScrollPanelWithFavourites));

        public static readonly DependencyProperty RightItemIndexProperty =
            DependencyProperty.Register(
                "RightItemIndex",
                typeof(int),
                typeof(ScrollPanelWithFavourites));
        
        public int LeftItemIndex
        {
            get
            {
                return (int)GetValue(LeftItemIndexProperty);
            }
            set
            {
                SetValue(LeftItemIndexProperty, value);
            }
        }

        public int RightItemIndex
        {
            get
            {
                return (int)GetValue(RightItemIndexProperty);
            }
            set
            {
                SetValue(RightItemIndexProperty, value);
            }
        }

        /// <summary>
        /// Passed to both RepeatButtons as their Delay, in milliseconds, whenever it changes and
        /// the buttons exist.
        /// </summary>
        public static readonly DependencyProperty ContinuosMovingDelayProperty =
            DependencyProperty.Register(
                "ContinuosMovingDelay",
                typeof(int),
                typeof(ScrollPanelWithFavourites),
                new PropertyMetadata(
                    DefaultContinuosMovingDelay,
                    OnContinuosMovingDelayChanged));

        public int ContinuosMovingDelay
        {
            get
            {
                return (int)GetValue(ContinuosMovingDelayProperty);
            }
            set
            {
                SetValue(ContinuosMovingDelayProperty, value);
            }
        }

        private static void OnContinuosMovingDelayChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var scrollPanel = d as ScrollPanelWithFavourites;

            if (scrollPanel != null)
            {
                if (scrollPanel.LeftScrollButton != null)
                {
                    scrollPanel.LeftScrollButton.Delay = (int)e.NewValue;
                }

                if (scrollPanel.RightScrollButton != null)
                {
                    scrollPanel.RightScrollButton.Delay = (int)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Passed to both RepeatButtons as their Interval, in milliseconds, whenever it changes.
        /// </summary>
        public static readonly DependencyProperty ContinuosMovingIntervalProperty =
            DependencyProperty.Register(
                "ContinuosMovingInterval",
                typeof(int),
                typeof(ScrollPanelWithFavourites),
                new PropertyMetadata(
                    DefaultContinuosMovingInterval,
                    OnDefaultContinuosMovingIntervalChanged));

        public int ContinuousMovingInterval
        {
            get
            {
                return (int)GetValue(ContinuosMovingIntervalProperty);
            }
            set
            {
                SetValue(ContinuosMovingIntervalProperty, value);
            }
        }

        private static void OnDefaultContinuosMovingIntervalChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var scrollPanel = d as ScrollPanelWithFavourites;

            if (scrollPanel != null)
            {
                if (scrollPanel.LeftScrollButton != null)
                {
                    scrollPanel.LeftScrollButton.Interval = (int)e.NewValue;
                }

                if (scrollPanel.RightScrollButton != null)
                {
                    scrollPanel.RightScrollButton.Interval = (int)e.NewValue;
                }
            }
        }

        #endregion

        public ScrollPanelWithFavourites()
        {
            // The timer is only started by move requests and stops itself in MoveTimerTick once
            // the distance is covered.
            _timer = new DispatcherTimer
                     {
                         Interval = new TimeSpan(0, 0, 0, 0, MainTimerInterval)
                     };
            _timer.Tick += MoveTimerTick;
        }

        #region Template Parts

        internal Canvas ScrollCanvas { get; set; }
        internal StackPanel ScrollItemsHost { get; set; }
        internal ItemsControl MovingHost { get; set; }
        internal Grid ScrollArea { get; set; }
        internal RepeatButton LeftScrollButton { get; set; }
        internal RepeatButton RightScrollButton { get; set; }
        internal Grid LeftPanel { get; set; }
        internal Grid RightPanel { get; set; }
        internal Image ImageBlurRight { get; set; }
        internal Image ImageBlurLeft { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Click handlers are detached from the previous buttons before the parts are replaced, and
        /// attached to the new ones at the end.
        /// </summary>
        public override void OnApplyTemplate()
        {
            UnsubscribeFromTemplatePartsEvents();

            LeftScrollButton = GetTemplateChild(PartLeftScrollButton) as RepeatButton;
            RightScrollButton = GetTemplateChild(PartRightScrollButton) as RepeatButton;
            MovingHost = GetTemplateChild(PartMovingHost) as ItemsControl;
            ScrollCanvas = GetTemplateChild(PartCanvas) as Canvas;
            ScrollItemsHost = GetTemplateChild(PartItemsHost) as StackPanel;
            ScrollArea = GetTemplateChild(PartScrollArea) as Grid;
            LeftPanel = GetTemplateChild(PartLeftPanel) as Grid;
            RightPanel = GetTemplateChild(PartRightPanel) as Grid;
            ImageBlurLeft = GetTemplateChild(PartImageBlurLeft) as Image;
            ImageBlurRight = GetTemplateChild(PartImageBlurRight) as Image;

            // Clicking either side panel pages a whole screen in that direction, the same as the
            // scroll buttons.
            LeftPanel.MouseDown += LeftCirclesPanel_PreviewMouseDown;
            RightPanel.MouseDown += RightCirclesPanel_PreviewMouseDown;
            MouseWheel += ScrollPanel_MouseWheel;
            Loaded += ScrollPanel_Loaded;
            // The window is only found if the control is already in one when the template is
            // applied; otherwise window-state restoring never runs.
            var window = Window.GetWindow(this);

            if (window != null)
            {
                window.StateChanged += ParentWindowStateChanged;
            }

            SizeChanged += ScrollPanel_SizeChanged;

            SubscribeToTemplatePartsEvents();
        }

        private void RightCirclesPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MoveManyElementRight();
        }

        private void LeftCirclesPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MoveManyElementLeft();
        }

        /// <summary>
        /// Maximizing can show more items, which may shift the strip; returning to normal puts the
        /// item that was first before maximizing back in first place. Index 0 is not restored.
        /// </summary>
        private void ParentWindowStateChanged(object sender, EventArgs e)
        {
            var window = (Window)sender;

            if (window.WindowState == WindowState.Maximized)
            {
                _firstItemIndexBeforeMaximize = LeftItemIndex;
            }

            if (window.WindowState == WindowState.Normal)
            {
                if (_firstItemIndexBeforeMaximize > 0 && _firstItemIndexBeforeMaximize < Items.Count)
                {
                    Canvas.SetLeft(MovingHost,
                                   -_firstItemIndexBeforeMaximize * ItemWidth);
                    UpdateItemsPosition();
                }
            }
        }

        /// <summary>
        /// Positions the strip for StartItemIndex once layout exists, because the property callback
        /// does nothing before the template is applied.
        /// </summary>
        private void ScrollPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (StartItemIndex > 0 && StartItemIndex < Items.Count && MovingHost != null)
            {
                Canvas.SetLeft(MovingHost,
                               -StartItemIndex * ItemWidth);
            }

            UpdateItemsPosition();
        }

        /// <summary>
        /// Makes the visible area an exact multiple of ItemWidth, for example 5 items at 116 px
        /// gives 580 px, so no item is shown partly.
        /// </summary>
        private void SetCorrectItemsPosition()
        {
            if (ScrollArea == null)
            {
                return;
            }

            ScrollArea.Width = _totalitemsOnScreen * ItemWidth;
        }

        /// <summary>
        /// The first sizing pass, from width 0, is skipped; Loaded handles the initial layout.
        /// </summary>
        private void ScrollPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                if (e.PreviousSize.Width == 0)
                {
                    return;
                }

                // Total width of the visible area plus both side panels.
                var actualwidth = ScrollArea.ActualWidth + LeftPanel.ActualWidth + RightPanel.ActualWidth;

                // Resizes the area when there is room for one more item, or when the width has
                // shrunk to within 5 px of the current item count's width.
                if (actualwidth >= (_totalitemsOnScreen + 1) * ItemWidth 
                    || actualwidth <= _totalitemsOnScreen * ItemWidth + 5)
                {
                    UpdateItemsPosition();                    
                }

                GetLeftAndRightItemOnScreen();
            }
        }

        /// <summary>
        /// The visible count must be computed first, because SetCorrectItemsPosition sizes
        /// ScrollArea from it.
        /// </summary>
        public void UpdateItemsPosition()
        {
            GetLeftAndRightItemOnScreen();
            SetCorrectItemsPosition();
        }

        /// <summary>
        /// Returns early until the buttons and host exist and there is at least one item.
        /// </summary>
        private void GetLeftAndRightItemOnScreen()
        {
            if (MovingHost == null ||
                LeftScrollButton == null ||
                RightScrollButton == null)
            {
                return;
            }
            
            if (Items == null || Items.Count == 0)
            {

                return;
            }

            // Nearest item at the left edge, for example Canvas.Left -350 with width 116 gives
            // round(-3.02) = -3, so index 3.
            var startIndex = (int)Math.Abs(Math.Round(Canvas.GetLeft(MovingHost) / ItemWidth));
            var width = ActualWidth - LeftScrollButton.ActualWidth - RightScrollButton.ActualWidth;
            // At least one item is on screen, even when the control is narrower than an item.
            var itemsOnScreen = Math.Max(1, (int)Math.Floor(width / ItemWidth));

            // If all items fit, the strip is moved back by startIndex items so the first item is
            // at the left edge again.
            if (itemsOnScreen > Items.Count)
            {
                _totalitemsOnScreen = Items.Count;
                Canvas.SetLeft(MovingHost, Canvas.GetLeft(MovingHost) + startIndex * ItemWidth);
                startIndex = 0;                
            }
            else
            {
                _totalitemsOnScreen = itemsOnScreen;
            }

            var lastIndex = startIndex + _totalitemsOnScreen - 1;
            // Past the end: the strip is shifted so the last item sits at the right edge. For
            // example, with 10 items, 4 on screen and start 8, lastIndex becomes 9, start becomes
            // 6 and the strip moves right by 2 × ItemWidth.
            if (lastIndex >= Items.Count)
            {
                lastIndex = Items.Count - 1;
                var index = lastIndex - _totalitemsOnScreen + 1;
                var offsetIndexFirst = startIndex - index;
                Canvas.SetLeft(MovingHost, Canvas.GetLeft(MovingHost) + offsetIndexFirst * ItemWidth);
                startIndex = index;
            }
            LeftItemIndex = startIndex;
            RightItemIndex = lastIndex;

            // Each button is enabled only while there are items beyond that edge.
            LeftScrollButton.IsEnabled = (LeftItemIndex != 0);
            RightScrollButton.IsEnabled = (RightItemIndex != Items.Count - 1);

            LeftElement = Items[startIndex] as FrameworkElement;
            RightElement = Items[lastIndex] as FrameworkElement;
        }

        /// <summary>
        /// Runs every 20 ms while moving; the blur images stay visible until the animation stops or
        /// turns back at an end.
        /// </summary>
        private void MoveTimerTick(object sender, EventArgs e)
        {
            ImageBlurLeft.Visibility = Visibility.Visible;
            ImageBlurRight.Visibility = Visibility.Visible;

            var direction = _widthToScroll < 0 ? -1 : 1;
            var currentLeft = Canvas.GetLeft(MovingHost);
            // Slid more than Overdraft past the start: the remaining distance becomes exactly what
            // brings Canvas.Left back to 0. The step is skipped this tick, and the next tick moves
            // the other way.
            if (currentLeft >= Overdraft && _widthToScroll > 0)
            {
                _widthToScroll = -currentLeft;
                ImageBlurLeft.Visibility = Visibility.Collapsed;
                ImageBlurRight.Visibility = Visibility.Collapsed;
                return;
            }

            // The lowest in-range Canvas.Left is ScrollArea width minus host width; beyond that by
            // more than Overdraft, the distance is reset to return there.
            if (currentLeft <= ScrollArea.ActualWidth - MovingHost.ActualWidth - Overdraft
                && _widthToScroll < 0)
            {
                _widthToScroll = - (currentLeft - (ScrollArea.ActualWidth - MovingHost.ActualWidth));
                ImageBlurLeft.Visibility = Visibility.Collapsed;
                ImageBlurRight.Visibility = Visibility.Collapsed;
                return;
            }

            var distance = Math.Abs(_widthToScroll);
            
            // Done: clearing _widthToScroll drops any fractional remainder before the final index
            // update.
            if (distance <= StopCriteria)
            {
                _timer.Stop();
                _widthToScroll = 0;
                GetLeftAndRightItemOnScreen();
                ImageBlurLeft.Visibility = Visibility.Collapsed;
                ImageBlurRight.Visibility = Visibility.Collapsed;
                return;
            }

            // Near the target, the speed is multiplied by 0.9 until it does not exceed the
            // distance, with a floor of 1 px so the motion still finishes.
            if (distance < ItemWidth * SecondInertiaPart)
            {
                while (_velocity > distance)
                {
                    _velocity *= InertiaValue;
                }
                
                if (_velocity < 1)
                {
                    _velocity = 1;
                }
            }
            else if (distance < ItemWidth * FirstInertiaPart)
            {
                // Middle zone: 0.81 times the speed each tick, for example 25 → 20.25 → 16.40,
                // again with a floor of 1 px.
                _velocity = _velocity * InertiaValue * InertiaValue;

                if (_velocity < 1)
                {
                    _velocity = 1;
                }
            }

            // The remaining distance shrinks by the same amount the strip moves.
            _widthToScroll = _widthToScroll - _velocity * direction;
            var newLeft = currentLeft + _velocity * direction;

            Canvas.SetLeft(MovingHost, newLeft);

            // Updates the indices and button states on every tick so they track the moving strip.
            GetLeftAndRightItemOnScreen();
        }

        /// <summary>
        /// Negative wheel delta steps toward later items, positive toward earlier ones.
        /// </summary>
        private void ScrollPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {
                // While a move of more than one item toward earlier items is still pending, a
                // wheel step in the other direction first removes whole items from it. For
                // example, 300 px pending with width 116 removes 2 items and leaves 68 px.
                if (_widthToScroll > ItemWidth)
                {
                    var itemsmount = Math.Floor(Math.Abs(_widthToScroll / ItemWidth));
                    var direction = _widthToScroll > 0 ? 1 : -1;
                    _widthToScroll = _widthToScroll - ItemWidth * itemsmount * direction;

                    var itemoffset = (int)(ItemWidth * itemsmount * direction);
                    LeftItemIndex += itemoffset;
                    RightItemIndex += itemoffset;
                }
                else
                {
                    MoveOneElementRight();                    
                }                
            }
            else
            {
                if (_widthToScroll < -ItemWidth)
                {
                    var itemsmount = Math.Floor(Math.Abs(_widthToScroll / ItemWidth));
                    var direction = _widthToScroll > 0 ? 1 : -1;
                    _widthToScroll = _widthToScroll - ItemWidth * itemsmount * direction;

                    var itemoffset = (int)(ItemWidth * itemsmount * direction);
                    LeftItemIndex += itemoffset;
                    RightItemIndex += itemoffset;
                }
                else
                {
                    MoveOneElementLeft();
                }                
            }
        }

        private void SubscribeToTemplatePartsEvents()
        {
            if (LeftScrollButton != null)
            {
                LeftScrollButton.Click += LeftScrollButton_Click;
            }
            if (RightScrollButton != null)
            {
                RightScrollButton.Click += RightScrollButton_Click;
            }
        }

        private void UnsubscribeFromTemplatePartsEvents()
        {
            if (LeftScrollButton != null)
            {
                LeftScrollButton.Click -= LeftScrollButton_Click;
            }
            if (RightScrollButton != null)
            {
                RightScrollButton.Click -= RightScrollButton_Click;
            }
        }

        /// <summary>
        /// Single-item step used by the wheel. At the last item it only disables the right button;
        /// otherwise it queues one item width at MouseVelocity.
        /// </summary>
        private void MoveOneElementRight()
        {
            GetLeftAndRightItemOnScreen();
            if (RightItemIndex == Items.Count - 1)
            {
                RightScrollButton.IsEnabled = false;
                return;
            }

            _velocity = MouseVelocity;
            _widthToScroll = _widthToScroll - ItemWidth;

            _timer.Start();
        }

        /// <summary>
        /// Pages right by a whole screen when that many items lie beyond the right edge; otherwise
        /// it moves just far enough to show the last item. For example, with 10 items and indices
        /// 3–6, it moves 10 - 1 - 6 = 3 items and disables the right button.
        /// </summary>
        private void MoveManyElementRight()
        {
            GetLeftAndRightItemOnScreen();

            var itemsOnScreen = RightItemIndex - LeftItemIndex + 1;
            if (Items.Count > itemsOnScreen + RightItemIndex)
            {
                _velocity = BaseVelocity;
                _widthToScroll = _widthToScroll - ItemWidth * itemsOnScreen;
                _timer.Start();
            }
            else
            {
                RightScrollButton.IsEnabled = false;
                _velocity = BaseVelocity;
                var itemMoveMount = Items.Count - 1 - RightItemIndex;
                _widthToScroll = _widthToScroll - ItemWidth * itemMoveMount;
                _timer.Start();
            }
        }

        /// <summary>
        /// Mirror of MoveOneElementRight: at index 0 it only disables the left button.
        /// </summary>
        private void MoveOneElementLeft()
        {
            GetLeftAndRightItemOnScreen();
            if (LeftItemIndex == 0)
            {
                LeftScrollButton.IsEnabled = false;
                return;
            }

            _velocity = MouseVelocity;
            _widthToScroll = _widthToScroll + ItemWidth;

            _timer.Start();
        }

        /// <summary>
        /// Pages left by a whole screen, or only LeftItemIndex items when fewer than a screen lie
        /// before it, which ends at index 0.
        /// </summary>
        private void MoveManyElementLeft()
        {
            GetLeftAndRightItemOnScreen();

            var itemsOnScreen = RightItemIndex - LeftItemIndex + 1;

            if (LeftItemIndex < itemsOnScreen)
            {
                LeftScrollButton.IsEnabled = false;
                _velocity = BaseVelocity;
                var itemMoveMount = LeftItemIndex;
                _widthToScroll = _widthToScroll + ItemWidth * itemMoveMount;
                _timer.Start();
            }
            else
            {
                _velocity = BaseVelocity;
                _widthToScroll = _widthToScroll + ItemWidth * itemsOnScreen;
                _timer.Start();
            }
        }

        #endregion

        #region Private Methods

        private void LeftScrollButton_Click(object sender, RoutedEventArgs e)
        {
            MoveManyElementLeft();
        }

        private void RightScrollButton_Click(object sender, RoutedEventArgs e)
        {
            MoveManyElementRight();
        }

        #endregion
    }
}
