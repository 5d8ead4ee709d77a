/*
 * Scrolls a horizontal strip of fixed-width items by moving the template's MovingHost along a
 * Canvas in steps of ItemWidth. The scroll buttons and the mouse wheel add or remove one ItemWidth
 * in _widthToScroll and start a 20 ms DispatcherTimer. Each tick moves the strip by _velocity,
 * slows it near the target, sends it back after overshooting by Overdraft, and stops when less
 * than StopCriteria remains. GetLeftAndRightItemOnScreen turns the Canvas offset into
 * LeftItemIndex and RightItemIndex, pulls the offset back so the strip never ends in blank space,
 * and enables the buttons. Loading, resizing, restoring the window, and changes to ItemWidth or
 * StartItemIndex all rerun that recompute.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dravoto.CustomControls
{
    public class ScrollPanel : ItemsControl
    {
        #region Fields

        private const string PartItemsHost = "PART_ItemsHost";
        private const string PartCanvas = "PART_Canvas";
        private const string PartMovingHost = "PART_MovingHost";
        private const string PartLeftScrollButton = "PART_LeftScrollButton";
        private const string PartRightScrollButton = "PART_RightScrollButton";
        private const string PartScrollArea = "PART_ScrollArea";
        private const string PartLeftFillBorder = "PART_LeftFillBorder";
        private const string PartRightFillBorder = "PART_RightFillBorder";

        /// <summary>
        /// Tick period in milliseconds.
        /// </summary>
        private const int MainTimerInterval = 20;

        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Pixels moved per tick, reset to BaseVelocity for each new one-item move.
        /// </summary>
        private double _velocity;
        /// <summary>
        /// Signed distance left to move. A negative value shifts the strip left and brings later
        /// items into view, and a positive value shifts it right.
        /// </summary>
        private double _widthToScroll;

        private int _totalitemsOnScreen;
        /// <summary>
        /// LeftItemIndex captured when the window is maximized, so it can be put back on restore.
        /// </summary>
        private int _firstItemIndexBeforeMaximize;

        /// <summary>
        /// Fractions of ItemWidth where slowing begins. With 116 the thresholds are 46.4 and 17.4
        /// pixels.
        /// </summary>
        private const double FirstInertiaPart = 0.4;
        private const double SecondInertiaPart = 0.15;
        private const double InertiaValue = 0.9;

        /// <summary>
        /// How far past either end the strip may travel before the tick sends it back to the end.
        /// </summary>
        private const double OverdraftWidth = 30;
        private const double BaseVelocity = 25;
        private const double StopCriteria = 0.6;
        private const double DefaultItemWidth = 116;

        /// <summary>
        /// Repeat-button delay and interval in milliseconds. The callbacks copy these onto the
        /// buttons only when a value changes.
        /// </summary>
        private const int DefaultContinuosMovingDelay = 250;
        private const int DefaultContinuosMovingInterval = 150;

        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof (double), typeof (ScrollPanel),
                                        new PropertyMetadata(DefaultItemWidth, OnItemWidthChanged));

        public static readonly DependencyProperty OverdraftProperty =
            DependencyProperty.Register("Overdraft", typeof (double), typeof (ScrollPanel),
                                        new PropertyMetadata(OverdraftWidth));

        public static readonly DependencyProperty StartItemIndexProperty =
            DependencyProperty.Register("StartItemIndex", typeof (int), typeof (ScrollPanel),
                                        new PropertyMetadata(0, OnStartItemChanged));

        /// <summary>
        /// Written only by GetLeftAndRightItemOnScreen: the index of the first item in view.
        /// </summary>
        public static readonly DependencyProperty LeftItemIndexProperty =
            DependencyProperty.Register("LeftItemIndex", typeof(int), typeof(ScrollPanel));

        /// <summary>
        /// Index of the last item in view, always LeftItemIndex plus the visible count minus one.
        /// </summary>
        public static readonly DependencyProperty RightItemIndexProperty =
            DependencyProperty.Register("RightItemIndex", typeof(int), typeof(ScrollPanel));

        public static readonly DependencyProperty ContinuosMovingDelayProperty =
            DependencyProperty.Register("ContinuosMovingDelay", typeof(int), typeof(ScrollPanel),
                new PropertyMetadata(DefaultContinuosMovingDelay, OnContinuosMovingDelayChanged));

        public static readonly DependencyProperty ContinuosMovingIntervalProperty =
            DependencyProperty.Register("ContinuosMovingInterval", typeof(int), typeof(ScrollPanel),
                new PropertyMetadata(DefaultContinuosMovingInterval, OnDefaultContinuosMovingIntervalChanged));

        #endregion

        public ScrollPanel()
        {
            // A DispatcherTimer ticks on the UI thread, so the tick handler can move visuals
            // directly.
            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, MainTimerInterval) };
            _timer.Tick += new EventHandler(MoveTimerTick);
        }


        #region Properties

        /// <summary>
        /// Items at LeftItemIndex and RightItemIndex, or null when an item is not a
        /// FrameworkElement.
        /// </summary>
        public FrameworkElement LeftElement { get; private set; }
        public FrameworkElement RightElement { get; private set; }

        public TimeSpan ScrollingTime { get; private set; }

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public double Overdraft
        {
            get { return (double)GetValue(OverdraftProperty); }
            set { SetValue(OverdraftProperty, value); }
        }

        public int StartItemIndex
        {
            get { return (int)GetValue(StartItemIndexProperty); }
            set { SetValue(StartItemIndexProperty, value); }
        }

        public int LeftItemIndex
        {
            get { return (int)GetValue(LeftItemIndexProperty); }
            set { SetValue(LeftItemIndexProperty, value); }
        }

        public int RightItemIndex
        {
            get { return (int)GetValue(RightItemIndexProperty); }
            set { SetValue(RightItemIndexProperty, value); }
        }

        public int ContinuosMovingDelay
        {
            get { return (int)GetValue(ContinuosMovingDelayProperty); }
            set { SetValue(ContinuosMovingDelayProperty, value); }
        }

        public int ContinuousMovingInterval
        {
            get { return (int)GetValue(ContinuosMovingIntervalProperty); }
            set { SetValue(ContinuosMovingIntervalProperty, value); }
        }

        internal Canvas ScrollCanvas { get; set; }
        internal StackPanel ScrollItemsHost { get; set; }
        internal ItemsControl MovingHost { get; set; }
        internal Grid ScrollArea { get; set; }
        internal RepeatButton LeftScrollButton { get; set; }
        internal RepeatButton RightScrollButton { get; set; }
        internal Border LeftFillBorder { get; set; }
        internal Border RightFillBorder { get; set; }

        #endregion

        #region Event Handlers

        public override void OnApplyTemplate()
        {
            // Detaches from the old buttons before the references are replaced.
            UnsubscribeFromTemplatePartsEvents();

            LeftScrollButton = GetTemplateChild(PartLeftScrollButton) as RepeatButton;
            RightScrollButton = GetTemplateChild(PartRightScrollButton) as RepeatButton;
            MovingHost = GetTemplateChild(PartMovingHost) as ItemsControl;
            ScrollCanvas = GetTemplateChild(PartCanvas) as Canvas;
            ScrollItemsHost = GetTemplateChild(PartItemsHost) as StackPanel;
            ScrollArea = GetTemplateChild(PartScrollArea) as Grid;
            LeftFillBorder = GetTemplateChild(PartLeftFillBorder) as Border;
            RightFillBorder = GetTemplateChild(PartRightFillBorder) as Border;

            MouseWheel += ScrollPanel_MouseWheel;
            Loaded += ScrollPanel_Loaded;

            // Null when the control is not yet in a window, and then window restores are not
            // tracked.
            var parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.StateChanged += ParentWindowStateChanged;
            }

            SizeChanged += ScrollPanel_SizeChanged;

            SubscribeToTemplatePartsEvents();
        }

        /// <summary>
        /// Restoring from maximized puts back the left index saved on maximize. Index 0 or an
        /// out-of-range index leaves the offset unchanged.
        /// </summary>
        private void ParentWindowStateChanged(object sender, EventArgs e)
        {
            var parentWindow = (Window)sender;
            if (parentWindow.WindowState == WindowState.Maximized)
            {
                _firstItemIndexBeforeMaximize = LeftItemIndex;
            }

            // The strip goes back to the saved item whatever scrolling happened while maximized.
            if (parentWindow.WindowState == WindowState.Normal &&
                _firstItemIndexBeforeMaximize > 0 && _firstItemIndexBeforeMaximize < Items.Count)
            {
                Canvas.SetLeft(MovingHost, -_firstItemIndexBeforeMaximize * ItemWidth);
                UpdateItemsPosition();
            }
        }

        private void ScrollPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (StartItemIndex > 0 && StartItemIndex < Items.Count && MovingHost != null)
            {
                // Index 0 is skipped because it means no offset.
                Canvas.SetLeft(MovingHost, -StartItemIndex * ItemWidth);
            }

            UpdateItemsPosition();
        }

        private void SetCorrectItemsPosition()
        {
            // A template without PART_ScrollArea leaves the width as the template sets it.
            if (ScrollArea == null)
            {
                return;
            }
            // Sizes the viewport to whole items so no partial item shows. For example, 3 items ×
            // 116 gives 348.
            ScrollArea.Width = _totalitemsOnScreen * ItemWidth;
        }

        private void ScrollPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                // The first layout pass, from width 0, is left to the Loaded handler.
                if (e.PreviousSize.Width == 0)
                {
                    return;
                }
                var actualWidth = ScrollArea.ActualWidth + LeftFillBorder.ActualWidth + RightFillBorder.ActualWidth;
                // Recomputes only when the width has grown enough for one more item, or has come
                // within 5 pixels of the current count. With 3 items of 116, that means at 464 or
                // more, or at 353 or less.
                if (actualWidth >= (_totalitemsOnScreen + 1) * ItemWidth ||
                    actualWidth <= _totalitemsOnScreen * ItemWidth + 5)
                {
                    UpdateItemsPosition();
                }
            }
        }

        private void UpdateItemsPosition()
        {
            GetLeftAndRightItemOnScreen();
            SetCorrectItemsPosition();
        }

        private void GetLeftAndRightItemOnScreen()
        {
            if (MovingHost == null || LeftScrollButton == null || RightScrollButton == null)
            {
                return;
            }

            if (Items == null || Items.Count == 0)
            {
                return;
            }

            // The offset is negative when scrolled, so the absolute rounded ratio is the index.
            // For example, -240/116 = -2.07 gives 2. A small positive overdraft offset rounds to
            // 0.
            var leftItemIndex = (int)Math.Abs(Math.Round(Canvas.GetLeft(MovingHost) / ItemWidth));
            // Button widths are subtracted. For example, 500 - 30 - 30 = 440, which fits
            // floor(440/116) = 3 items.
            var availibleWidth = ActualWidth - LeftScrollButton.ActualWidth - RightScrollButton.ActualWidth;
            // At least one item is on screen, even when the control is narrower than an item.
            var totalItemsFitInControl = Math.Max(1, (int) Math.Floor(availibleWidth/ItemWidth));

            // When every item fits, the offset is shifted back by the whole left index, so the
            // strip starts at the first item.
            if (totalItemsFitInControl > Items.Count)
            {
                _totalitemsOnScreen = Items.Count;
                Canvas.SetLeft(MovingHost, Canvas.GetLeft(MovingHost) + leftItemIndex * ItemWidth);
                leftItemIndex = 0;
            }
            else
            {
                _totalitemsOnScreen = totalItemsFitInControl;
            }

            var rightItemIndex = leftItemIndex + _totalitemsOnScreen - 1;

            // Pulls the window back so it ends at the last item. For example, with 10 items, 3
            // visible and left 9, the right index is 9, the new left is 7, and the offset grows by
            // 2 × ItemWidth.
            if (rightItemIndex >= Items.Count)
            {
                rightItemIndex = Items.Count - 1;
                var newLeftItemIndex = rightItemIndex - _totalitemsOnScreen + 1;
                var delta = leftItemIndex - newLeftItemIndex;

                Canvas.SetLeft(MovingHost, Canvas.GetLeft(MovingHost) + delta * ItemWidth);

                leftItemIndex = newLeftItemIndex;
            }

            LeftItemIndex = leftItemIndex;
            RightItemIndex = rightItemIndex;

            LeftScrollButton.IsEnabled = !(LeftItemIndex == 0);
            RightScrollButton.IsEnabled = !(RightItemIndex == Items.Count - 1);

            LeftElement = Items[leftItemIndex] as FrameworkElement;
            RightElement = Items[rightItemIndex] as FrameworkElement;
        }

        private void MoveTimerTick(object sender, EventArgs e)
        {
            var moveDirection = _widthToScroll < 0 ? -1 : 1;
            var currentLeft = Canvas.GetLeft(MovingHost);

            // Moving right past the left overdraft: the remaining distance becomes the way back to
            // 0. For example, at 32 it becomes -32. This tick does not move the strip.
            if (currentLeft >= Overdraft && _widthToScroll > 0)
            {
                _widthToScroll = -currentLeft;
                return;
            }

            // The smallest valid offset is ScrollArea width minus strip width. Past it by
            // Overdraft while moving left, the target becomes that offset.
            if (currentLeft <= (ScrollArea.ActualWidth - MovingHost.ActualWidth) - Overdraft && _widthToScroll < 0)
            {
                _widthToScroll = -(currentLeft - (ScrollArea.ActualWidth - MovingHost.ActualWidth));
                return;
            }

            var realWidthToScroll = Math.Abs(_widthToScroll);

            // Finished: clears the leftover distance and recomputes indices and button states.
            if (realWidthToScroll <= StopCriteria)
            {
                _timer.Stop();
                _widthToScroll = 0;
                GetLeftAndRightItemOnScreen();
                return;
            }

            // Near the target, velocity shrinks by 0.9 steps until it is no more than what
            // remains, with at least 1 pixel. For example, with 10 left, 25 drops to about 9.7.
            if (realWidthToScroll < ItemWidth * SecondInertiaPart)
            {
                // Сбросить скорость до значения, меньшего, чем realWidthToScroll. 
                while (_velocity > realWidthToScroll)
                {
                    _velocity *= InertiaValue;
                }

                if (_velocity < 1)
                {
                    _velocity = 1;
                }
            }
            else if (realWidthToScroll < ItemWidth * FirstInertiaPart)
            {
                _velocity = _velocity * InertiaValue * InertiaValue;
                if (_velocity < 1)
                {
                    _velocity = 1;
                }
            }

            // Remaining distance shrinks by the step, and the strip moves by the same step in the
            // same direction.
            _widthToScroll -= _velocity * moveDirection;
            var left = currentLeft + _velocity * moveDirection;

            Canvas.SetLeft(MovingHost, left);
        }

        private void ScrollPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {
                // A pending move back toward earlier items of more than one item is reduced by
                // whole items instead of starting a new move. For example, 250 loses 2 × 116 and
                // leaves 18.
                if (_widthToScroll > ItemWidth)
                {
                    var itemsCountToSkip = Math.Floor(Math.Abs(_widthToScroll / ItemWidth));
                    var direction = _widthToScroll > 0 ? 1 : -1;

                    _widthToScroll -= ItemWidth * itemsCountToSkip * direction;
                    return;
                }

                // A negative wheel delta brings later items into view.
                MoveOneElementRight();
            }
            else
            {
                // Mirrors the branch above for a pending move toward later items.
                if (_widthToScroll < -ItemWidth)
                {
                    var itemsCountToSkip = Math.Floor(Math.Abs(_widthToScroll / ItemWidth));
                    var direction = _widthToScroll > 0 ? 1 : -1;

                    _widthToScroll -= ItemWidth * itemsCountToSkip * direction;
                    return;
                }

                MoveOneElementLeft();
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

        private void MoveOneElementRight()
        {
            // Refreshes the indices first so the end check uses the current offset.
            GetLeftAndRightItemOnScreen();
            if (RightItemIndex == Items.Count - 1)
            {
                RightScrollButton.IsEnabled = false;
                return;
            }

            // Velocity restarts from BaseVelocity while the distance adds to any pending one, so
            // repeated clicks queue further items.
            _velocity = BaseVelocity;
            _widthToScroll -= ItemWidth;

            _timer.Start();
        }

        private void MoveOneElementLeft()
        {
            // Same as the right move, mirrored: the end check is against index 0.
            GetLeftAndRightItemOnScreen();
            if (LeftItemIndex == 0)
            {
                LeftScrollButton.IsEnabled = false;
                return;
            }

            _velocity = BaseVelocity;
            _widthToScroll += ItemWidth;

            _timer.Start();
        }

        #endregion

        #region Implementation

        private void LeftScrollButton_Click(object sender, RoutedEventArgs e)
        {
            MoveOneElementLeft();
        }

        private void RightScrollButton_Click(object sender, RoutedEventArgs e)
        {
            MoveOneElementRight();
        }

        private static void OnItemWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sp = d as ScrollPanel;

            if (sp != null)
            {
                sp.UpdateItemsPosition();
            }
        }

        /// <summary>
        /// The given item is placed first. Values set before the template is applied are ignored
        /// here.
        /// </summary>
        private static void OnStartItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sp = d as ScrollPanel;
            if (sp != null && sp.MovingHost != null && (int) e.NewValue >= 0 && (int) e.NewValue < sp.Items.Count)
            {
                // Offset is minus the index times ItemWidth. For example, 4 × 116 gives -464.
                // Unlike Loaded, index 0 is accepted here and resets the strip.
                Canvas.SetLeft(sp.MovingHost, -(int) e.NewValue*sp.ItemWidth);
                sp.UpdateItemsPosition();
            }
        }

        private static void OnContinuosMovingDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollPanel = d as ScrollPanel;
            if (scrollPanel != null)
            {
                if (scrollPanel.LeftScrollButton != null)
                {
                    // Copies the new delay onto each repeat button found in the template.
                    scrollPanel.LeftScrollButton.Delay = (int)e.NewValue;
                }

                if (scrollPanel.RightScrollButton != null)
                {
                    scrollPanel.RightScrollButton.Delay = (int)e.NewValue;
                }
            }
        }

        private static void OnDefaultContinuosMovingIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollPanel = d as ScrollPanel;
            if (scrollPanel != null)
            {
                if (scrollPanel.LeftScrollButton != null)
                {
                    // Copies the new repeat interval onto each repeat button found in the
                    // template.
                    scrollPanel.LeftScrollButton.Interval = (int)e.NewValue;
                }

                if (scrollPanel.RightScrollButton != null)
                {
                    scrollPanel.RightScrollButton.Interval = (int)e.NewValue;
                }
            }
        }

        #endregion
    }
}
