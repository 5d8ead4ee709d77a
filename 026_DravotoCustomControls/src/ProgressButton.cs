/*
 * Shows progress as a disc that grows inside a Button: the Border template part named by
 * PartEllipseProgress is sized from Progress relative to MaxProgress, and turns red once Progress
 * exceeds MaxProgress. OnApplyTemplate builds the shared static brushes, looks up both template
 * parts, sets the first size and hooks the mouse handlers. The property callbacks do nothing until
 * that lookup has found EllipseProgress. Hovering enlarges the disc and keeps the old size in
 * _lastWidth/_lastHeight. Leaving or pressing restores that size, and releasing enlarges it again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dravoto.CustomControls
{
    public class ProgressButton: Button, INotifyPropertyChanged
    {
        #region Fields

        private const string PartEllipseProgress = "EllipseProgress";
        private const string PartWhiteDisc = "WhiteDisc";

        /// <summary>
        /// When the value changes, the disc is resized again against the new maximum using the
        /// current Progress.
        /// </summary>
        public static readonly DependencyProperty MaxProgressProperty =
            DependencyProperty.Register("MaxProgress", typeof(double), typeof(ProgressButton),
                                        new PropertyMetadata(OnMaxProgressPropertyChanged));

        /// <summary>
        /// Bubbles up the tree, but only MaxProgressEvent raises it; neither property callback
        /// does.
        /// </summary>
        public static readonly RoutedEvent MaxProgressPropertyEvent =
           EventManager.RegisterRoutedEvent("MaxProgressChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ProgressButton));

        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(double), typeof(ProgressButton),
                                        new PropertyMetadata(OnProgressPropertyChanged));

        public static readonly RoutedEvent ProgressPropertyEvent =
           EventManager.RegisterRoutedEvent("ProgressChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ProgressButton));

        /// <summary>
        /// Disc size from before the hover enlargement, written on enter and read back on leave.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        /// <summary>
        /// Static, so all instances share these; every OnApplyTemplate call replaces them, and the
        /// progress callback compares against them by reference.
        /// </summary>
        public static LinearGradientBrush BlueBrush;
        public static LinearGradientBrush RedBrush;
        public static SolidColorBrush BorderBlueBrush;
        public static SolidColorBrush BorderRedBrush;
        public static LinearGradientBrush BlueBrushOfWhiteDisc;
        public static SolidColorBrush RedBrushOfWhiteDisc;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public double MaxProgress
        {
            get { return (double)GetValue(MaxProgressProperty); }
            set { SetValue(MaxProgressProperty, value); }
        }

        public event RoutedEventHandler MaxProgressChanged
        {
            add { AddHandler(MaxProgressPropertyEvent, value); }
            remove { RemoveHandler(MaxProgressPropertyEvent, value); }
        }

        /// <summary>
        /// Raises MaxProgressChanged from this button so that it bubbles to ancestors.
        /// </summary>
        public void MaxProgressEvent()
        {
            var args = new RoutedEventArgs(MaxProgressPropertyEvent);
            RaiseEvent(args);
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public event RoutedEventHandler ProgressChanged
        {
            add { AddHandler(ProgressPropertyEvent, value); }
            remove { RemoveHandler(ProgressPropertyEvent, value); }
        }

        public void ProgressEvent()
        {
            var args = new RoutedEventArgs(ProgressPropertyEvent);
            RaiseEvent(args);
        }

        internal Border EllipseProgress { get; set; }
        internal Border WhiteDisc { get; set; }

        #endregion

        #region Event Handlers

        private static void OnMaxProgressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var btn = d as ProgressButton;
            if (btn != null && btn.EllipseProgress != null)
            {
                btn.MaxProgress = (double)e.NewValue;
                // Old and new values are both the current Progress, so the only effect is to
                // recompute the size against the new MaxProgress.
                OnProgressPropertyChanged(btn, new DependencyPropertyChangedEventArgs(ProgressProperty, btn.Progress, btn.Progress));
            }
        }

        private static void OnProgressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var btn = d as ProgressButton;
            if (btn != null && btn.EllipseProgress != null)
            {
                // Smallest disc width in pixels, used when Progress is 0.
                var minWidth = 24;        
                // Scales linearly from 24 at Progress 0 to MaxWidth at MaxProgress. For example,
                // MaxWidth 82, MaxProgress 100 and Progress 50 give (50*58 + 100*24)/100 = 53.
                var newWidth = (int) ((((double) e.NewValue)*(btn.EllipseProgress.MaxWidth - minWidth) + (btn.MaxProgress * minWidth)) / btn.MaxProgress);

                // Above the maximum the size is left as it was, and only the colours switch to
                // red.
                if (btn.MaxProgress < (double) e.NewValue)
                {
                    // Reference check, so the brushes are reassigned only on a switch between blue
                    // and red.
                    if (btn.EllipseProgress.Background != RedBrush)
                    {
                        btn.EllipseProgress.Background = RedBrush;
                        btn.EllipseProgress.BorderBrush = BorderRedBrush;
                        btn.WhiteDisc.BorderBrush = RedBrushOfWhiteDisc;
                    }
                    return;
                }

                // The width is kept odd and the height is set one more. For example, Progress 0
                // gives 24, so the width is 23 and the height 24.
                if (newWidth % 2 == 0)
                {
                    newWidth--;
                }
                
                btn.EllipseProgress.Width = btn.EllipseProgress.Height = newWidth;
                btn.EllipseProgress.Height += 1;
                
                if (btn.EllipseProgress.Background != BlueBrush)
                {
                    btn.EllipseProgress.Background = BlueBrush;
                    btn.EllipseProgress.BorderBrush = BorderBlueBrush;
                    btn.WhiteDisc.BorderBrush = BlueBrushOfWhiteDisc;
                }
            }
        }

        /// <summary>
        /// Reuses the enter handler, which stores the current size and enlarges it again after a
        /// press. The arguments are not read, so null is passed.
        /// </summary>
        private void ProgressButton_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProgressButton_MouseEnter(null, null);
        }

        /// <summary>
        /// Reuses the leave handler, which puts back the size saved on enter while the button is
        /// held down.
        /// </summary>
        private void ProgressButton_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProgressButton_MouseLeave(null, null);
        }

        private void ProgressButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            EllipseProgress.Width = _lastWidth;
            EllipseProgress.Height = _lastHeight;
        }

        private void ProgressButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _lastWidth = EllipseProgress.Width;
            _lastHeight = EllipseProgress.Height;

            // Scales the height by 90/82 and applies it only when the result is even. For example,
            // Height 62 gives 68, so the width becomes 69 and the height 70, while Height 60 gives
            // 65 and leaves the size unchanged.
            var newSize = (int) (90*EllipseProgress.Height/82);
            if (newSize % 2 == 0)
            {
                EllipseProgress.Width = ++newSize;
                EllipseProgress.Height = ++newSize;
            }
        }
        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            // Brushes are created before the parts are used because the sizing code below and the
            // callbacks compare against them.
            BlueBrush = new LinearGradientBrush(Color.FromRgb(37, 192, 249), Color.FromRgb(27, 134, 169), new Point(0.5, 0), new Point(0.5, 1));
            RedBrush = new LinearGradientBrush(Color.FromRgb(255, 111, 114), Color.FromRgb(238, 66, 69), new Point(0.5, 0), new Point(0.5, 1));
            BorderBlueBrush = new SolidColorBrush(Color.FromRgb(34, 152, 196));
            BorderRedBrush = new SolidColorBrush(Color.FromRgb(226, 69, 72));

            EllipseProgress = GetTemplateChild(PartEllipseProgress) as Border;
            if (EllipseProgress != null)
            {
                // Unlike the change callback, this has no 24-pixel minimum and returns 0 when
                // MaxProgress is not positive. For example, MaxHeight 82, Progress 25 and
                // MaxProgress 100 give 20.
                var ellipsSize = MaxProgress > 0 ? (int)(EllipseProgress.MaxHeight * Progress / MaxProgress) : 0;
                if (ellipsSize == 0)
                {
                    EllipseProgress.Width = EllipseProgress.Height = 0;
                }
                else if (ellipsSize % 2 == 0)
                {
                    // An even size such as 20 becomes width 19 and height 20, the same odd-width,
                    // one-taller shape as the callback.
                    EllipseProgress.Width = --ellipsSize;
                    EllipseProgress.Height = ++ellipsSize;
                }
                else
                {
                    EllipseProgress.Width = ellipsSize;
                    EllipseProgress.Height = ellipsSize + 1;
                }
                EllipseProgress.Background = BlueBrush;
            }

            WhiteDisc = GetTemplateChild(PartWhiteDisc) as Border;
            BlueBrushOfWhiteDisc = new LinearGradientBrush(Color.FromRgb(33, 167, 238), Color.FromRgb(21, 133, 186), new Point(0.5, 0), new Point(0.5, 1));
            RedBrushOfWhiteDisc = new SolidColorBrush(Color.FromRgb(215,204,204));
            if (WhiteDisc != null)
            {
                WhiteDisc.BorderBrush = BlueBrushOfWhiteDisc;
            }

            // Hooked after EllipseProgress has been looked up, because all four handlers read it.
            MouseEnter += ProgressButton_MouseEnter;
            MouseLeave += ProgressButton_MouseLeave;
            PreviewMouseDown += ProgressButton_PreviewMouseDown;
            PreviewMouseUp += ProgressButton_PreviewMouseUp;
        }

        #endregion
    }
}
