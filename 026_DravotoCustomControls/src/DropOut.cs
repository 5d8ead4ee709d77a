using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// Handler of DropOut.IsClosing; it may set CanClose to false to keep the drop-out open.
    /// </summary>
    public delegate void DropOutClosingEventHandler(object sender);

    /// <summary>
    /// Panel that drops out over a window while IsShown is true. Escape asks it to close: IsClosing
    /// is raised first, and the panel hides unless a handler cleared CanClose.
    /// </summary>
    public class DropOut : ContentControl
    {
        public static readonly DependencyProperty IsShownProperty = DependencyProperty.Register("IsShown",
                typeof(bool), typeof(DropOut), new PropertyMetadata(false, OnIsShownChanged));

        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register("CanClose",
                typeof(bool), typeof(DropOut), new PropertyMetadata(true));

        static DropOut()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropOut), new FrameworkPropertyMetadata(typeof(DropOut)));
            VisibilityProperty.OverrideMetadata(typeof(DropOut), new FrameworkPropertyMetadata(Visibility.Collapsed));
        }

        public event DropOutClosingEventHandler IsClosing;

        public bool IsShown
        {
            get { return (bool)GetValue(IsShownProperty); }
            set { SetValue(IsShownProperty, value); }
        }

        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        private static void OnIsShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DropOut)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Raises IsClosing, then hides the drop-out if CanClose is still true.
        /// </summary>
        public void Close()
        {
            CanClose = true;
            var handler = IsClosing;
            if (handler != null) handler(this);
            if (CanClose) IsShown = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape && IsShown)
            {
                Close();
                e.Handled = true;
            }
        }
    }
}
