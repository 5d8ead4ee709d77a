/*
 * Draws a window frame from a control template: it looks up named template parts (caption buttons,
 * eight edge rectangles, a shadow decorator, a header area and two title elements), shows or hides
 * them from dependency properties, and attaches mouse and click handlers to them. The edge
 * rectangles start native resizing by sending a system command to the window handle. The header
 * drags the window, toggles maximize on a left double-click and opens a system menu on a right
 * press. OnApplyTemplate stores the requested WindowState and forces Normal, and the Loaded
 * handler later sizes MaxHeight to the monitor work area, builds the system menu and reapplies the
 * stored state. Maximize and ToNormal share the shadow, margin, menu and saved-resize state, and
 * two static events report each load and close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// Custom implementation of Window for cutom WindowStyle. Implements stylish non-rect border and base Title. 
    /// </summary>
    public class NonRectWindow : BaseCustomWindow
    {
        #region ENUMS
        /// <summary>
        /// Set of title types for this window
        /// </summary>
        public enum TitleType 
        {
            /// <summary>
            /// Standart enlarged text with Icon at center
            /// </summary>
            Standart,

            /// <summary>
            /// Custom title element
            /// </summary>
            Custom
        }

        /// <summary>
        /// the direction of window resizing
        /// </summary>
        public enum ResizeDirection
        {
            /// <summary>
            /// ResizeWindow adds these numbers to 61440 to form the command sent to the window, so
            /// the values are part of the message and not just labels. For example, Top (3) sends
            /// 61443 and BottomRight (8) sends 61448, so renumbering a member changes what the
            /// window does.
            /// </summary>
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }
        #endregion // ENUMS

        #region CONSTANTS and names
        /// <summary>
        /// These strings must match the x:Name values in the template. DisplayResizeCursor and
        /// Resize also switch on Rectangle.Name against the rectangle names, so a rectangle named
        /// differently in the template gets neither a cursor nor a resize.
        /// </summary>
        private const string          PART_closeButton            =     "CloseButton";
        private const string          PART_minButton              =     "MinButton";
        private const string          PART_maxButton              =     "MaxButton";
        private const string          PART_leftRectangle          =     "left";
        private const string          PART_rightRectangle         =     "right";
        private const string          PART_topRectangle           =     "top";
        private const string          PART_bottomRectangle        =     "bottom";
        private const string          PART_topLeftRectangle       =     "topLeft";
        private const string          PART_topRightRectangle      =     "topRight";
        private const string          PART_bottomLeftRectangle    =     "bottomLeft";
        private const string          PART_bottomRightRectangle   =     "bottomRight";
        private const string          PART_shadowDecorator        =     "PART_Decorator";
        private const string          PART_headerArea             =     "headerArea";
        private const string          PART_baseTitle              =     "baseTitle";
        private const string          PART_customTitle            =     "customTitle";

        /// <summary>
        /// Flag for MonitorFromWindow that makes it return the nearest monitor when the window lies
        /// on none, so the work-area query always has a monitor to read.
        /// </summary>
        private const int             MONITOR_DEFAULTTONEAREST    =     0x00000002;
        private const int             WmSyscommand                =     0x112;
        /// <summary>
        /// Show command passed to ShowWindowAsync in Restore.
        /// </summary>
        private const int             SW_RESTORE                  =      9;

        /// <summary>
        /// Metadata defaults of LeftTitleIndent and RightTitleIndent; this class uses them nowhere
        /// else.
        /// </summary>
        private const int DefaultLeftTitleIndent = 75;
        private const int DefaultRightTitleIndent = 75;
        #endregion CONSTANTS and names

        #region PRIVATE FIELDS
        /// <summary>
        /// Maximize saves AllowsResizing here only when it was true and sets _allowsResizeChanged,
        /// and ToNormal writes the saved value back. Once the flag is set it stays set, so every
        /// later ToNormal restores the saved value.
        /// </summary>
        private bool _tempAllowResize;
        private bool _allowsResizeChanged;
        /// <summary>
        /// Holds the override cursor created on mouse enter or press over a resize rectangle.
        /// ResetCursor disposes it once the left button is up.
        /// </summary>
        private OverrideCursor _cursor;
        /// <summary>
        /// _hwndSource and _helper are assigned in SetSizeByNearestMonitor, which first runs from
        /// the Loaded handler. Restore, ResizeWindow and the system menu read them, so they depend
        /// on that handler having run.
        /// </summary>
        private HwndSource _hwndSource;
        private WindowInteropHelper _helper;
        /// <summary>
        /// Work-area size of the nearest monitor converted from device pixels to WPF units.
        /// default(Point) means no conversion was available.
        /// </summary>
        private Point _dpiIndependentSize;
        private SystemMenu _systemMenu;
        /// <summary>
        /// WindowState requested before the template was applied. It is reapplied after load.
        /// </summary>
        private WindowState _startWindowState;
        /// <summary>
        /// Set once in the constructor. Maximize uses it to pick between two margin layouts.
        /// </summary>
        private bool _isAeroEnabled;
        #endregion // PRIVATE FIELDS

        #region dll-import
        /// <summary>
        /// With PreserveSig false, a failing HRESULT becomes an exception and the output flag
        /// becomes the bool return value. A missing dwmapi.dll also throws, and CheckAeroTheme
        /// catches both cases.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern bool DwmIsCompositionEnabled();

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        /// <summary>
        /// The caller must set cbSize on the structure before the call; SetSizeByNearestMonitor
        /// does so.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MONITORINFOEX monitorInfo);

        /// <summary>
        /// Posts the show request and returns without waiting for the window to act on it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(System.IntPtr hWnd, System.Int32 nCmdShow);

        /// <summary>
        /// SendMessage returns only after the target window has handled the message, so
        /// ResizeWindow runs synchronously on the UI thread.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region STATIC EVENTS
        /// <summary>
        /// Raised when any NonRectWindow has loaded; the sender is the window's type name.
        /// </summary>
        public static event EventHandler WindowLoadedEvent;

        /// <summary>
        /// Raised when any NonRectWindow has closed; the sender is the window's type name.
        /// </summary>
        public static event EventHandler WindowClosedEvent;
        #endregion // STATIC EVENTS

        #region DECLARE DP

        /// <summary>
        /// Defaults to true. The change callback reaches MinButton only after the template has been
        /// applied, and OnApplyTemplate applies the current value to a newly found button.
        /// </summary>
        public static readonly DependencyProperty HasMinButtonProperty = DependencyProperty.Register("HasMinButton",
                typeof(bool), typeof(NonRectWindow), new PropertyMetadata(true, OnHasMinButtonChanged));

        public static readonly DependencyProperty HasMaxButtonProperty = DependencyProperty.Register("HasMaxButton",
                typeof(bool), typeof(NonRectWindow), new PropertyMetadata(true, OnHasMaxButtonChanged));

        /// <summary>
        /// Pushed to ShadowDecorator.HasShadow when it changes. Maximize sets it to false and
        /// ToNormal to true, so a value set by the user is overwritten on each state switch.
        /// </summary>
        public static readonly DependencyProperty HasShadowProperty = DependencyProperty.Register("HasShadow",
                typeof(bool), typeof(NonRectWindow), new PropertyMetadata(true, OnHasShadowChanged));

        /// <summary>
        /// The change callback shows or collapses all eight resize rectangles, and collapsed
        /// rectangles take no mouse input. Their mouse handlers are attached in
        /// SubscribeToTemplatePartsEvents only if this is true when the template is applied.
        /// </summary>
        public static readonly DependencyProperty AllowsResizingProperty = DependencyProperty.Register("AllowsResizing",
                typeof(bool), typeof(NonRectWindow), new PropertyMetadata(true, OnAllowsResizingChanged));

        /// <summary>
        /// OnApplyTemplate replaces this value with the content of the customTitle presenter
        /// whenever that presenter exists, even when its content is null.
        /// </summary>
        public static DependencyProperty CustomTitleProperty = DependencyProperty.Register("CustomTitle", typeof(UIElement), typeof(NonRectWindow),
                                                        new PropertyMetadata(null));

        /// <summary>
        /// The change callback swaps visibility between BaseTitle and CustomTitle. It does nothing
        /// while CustomTitle is null, and OnApplyTemplate applies the current value again.
        /// </summary>
        private static DependencyProperty TitleBarTypeProperty = DependencyProperty.Register("TitleBarType", typeof (TitleType), typeof (NonRectWindow),
                                                   new PropertyMetadata(TitleType.Standart, OnTitleBarTypeChanged));

        /// <summary>
        /// Both indent properties are registered without change callbacks and are only read and
        /// written through their accessors here.
        /// </summary>
        public static DependencyProperty LeftTitleIndentProperty = DependencyProperty.Register("LeftTitleIndent", typeof(int), typeof(NonRectWindow),
                                                      new PropertyMetadata(DefaultLeftTitleIndent));

        public static DependencyProperty RightTitleIndentProperty = DependencyProperty.Register("RightTitleIndent", typeof(int), typeof(NonRectWindow),
                                                       new PropertyMetadata(DefaultRightTitleIndent));

        public static DependencyProperty CustomIconProperty = DependencyProperty.Register("CustomIcon", typeof(ImageSource), typeof(NonRectWindow),
                                                  new PropertyMetadata(null, OnCustomIconChanged));

        public static DependencyProperty AllowsDesaturateProperty = DependencyProperty.Register("AllowsDesaturate", typeof(bool), typeof(NonRectWindow),
                                                    new PropertyMetadata(true));
        #endregion // DECLARE DP

        #region PUBLIC PROPERTIES
        /// <summary>
        /// Gets/Sets visibility of MinButton
        /// </summary>
        public bool HasMinButton
        {
            get { return (bool)GetValue(HasMinButtonProperty); }
            set { SetValue(HasMinButtonProperty, value); }
        }
        
        /// <summary>
        /// Before the template is applied MinButton is null and this does nothing. For example,
        /// HasMinButton="False" set in XAML is applied later, when OnApplyTemplate finds the
        /// button.
        /// </summary>
        private static void OnHasMinButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (NonRectWindow)d;
            if (_this.MinButton != null)
            {
                if ((bool) e.NewValue) _this.MinButton.Visibility = Visibility.Visible;
                else _this.MinButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets/Sets visibility of MaxButton
        /// </summary>
        public bool HasMaxButton
        {
            get { return (bool)GetValue(HasMaxButtonProperty); }
            set { SetValue(HasMaxButtonProperty, value); }
        }

        private static void OnHasMaxButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (NonRectWindow)d;
            if (_this.MaxButton != null)
            {
                if ((bool)e.NewValue) _this.MaxButton.Visibility = Visibility.Visible;
                else _this.MaxButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets/Sets was window drop shadow enabled
        /// </summary>
        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        /// <summary>
        /// A null decorator skips the update; OnApplyTemplate copies HasShadow to the decorator
        /// once it is found.
        /// </summary>
        private static void OnHasShadowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (NonRectWindow)d;
            if (_this.ShadowDecorator != null) 
                _this.ShadowDecorator.HasShadow = (bool) e.NewValue;
        }

        /// <summary>
        /// Gets/Sets whether the window can be resized
        /// </summary>
        public bool AllowsResizing
        {
            get { return (bool)GetValue(AllowsResizingProperty); }
            set { SetValue(AllowsResizingProperty, value); }
        }

        /// <summary>
        /// The list is rebuilt on each change and may hold nulls for parts the template lacks.
        /// Those entries are skipped, so a partial template still works.
        /// </summary>
        private static void OnAllowsResizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (NonRectWindow)d;
            var resizeRectangles = new List<Rectangle>{_this.LeftRectangle, _this.RightRectangle, _this.TopRectangle, _this.BottomRectangle,
                                                       _this.TopLeftRectangle, _this.TopRightRectangle, _this.BottomLeftRectangle, _this.BottomRightRectangle};
            foreach (var rect in resizeRectangles)
            {
                if (rect != null)
                {
                    if ((bool)e.NewValue) rect.Visibility = Visibility.Visible;
                    else rect.Visibility = Visibility.Collapsed;
                }
            }
        }

        public UIElement CustomTitle
        {
            get { return (UIElement)GetValue(CustomTitleProperty); }
            set { SetValue(CustomTitleProperty, value); }
        }

        /// <summary>
        /// Gets/Sets title type - Standart or Custom
        /// </summary>
        public TitleType TitleBarType
        {
            get { return (TitleType)GetValue(TitleBarTypeProperty); }
            set { SetValue(TitleBarTypeProperty, value); }
        }

        /// <summary>
        /// BaseTitle may still be null here if the template has not been applied, so it is checked
        /// separately. CustomTitle is dereferenced only inside its own null check.
        /// </summary>
        private static void OnTitleBarTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as NonRectWindow;
            if (_this == null) return;

            if (_this.CustomTitle != null)
            {
                if ((TitleType)e.NewValue == TitleType.Standart)
                {
                    if (_this.BaseTitle != null) _this.BaseTitle.Visibility = Visibility.Visible;
                    _this.CustomTitle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (_this.BaseTitle != null) _this.BaseTitle.Visibility = Visibility.Collapsed;
                    _this.CustomTitle.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the title bar left indent (for example - system menu button shifts in right)
        /// </summary>
        public int LeftTitleIndent
        {
            get { return (int)GetValue(LeftTitleIndentProperty); }
            set { SetValue(LeftTitleIndentProperty, value); }
        }

        /// <summary>
        /// Gets/Sets the title bar right indent (for example - Min-Max-Close buttons shifts in left)
        /// </summary>
        public int RightTitleIndent
        {
            get { return (int)GetValue(RightTitleIndentProperty); }
            set { SetValue(RightTitleIndentProperty, value); }
        }

        /// <summary>
        /// Gets/Sets custom icon for the titlebar (not the window icon)
        /// </summary>
        public ImageSource CustomIcon
        {
            get { return (ImageSource)GetValue(CustomIconProperty); }
            set { SetValue(CustomIconProperty, value); }
        }

        private static void OnCustomIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets/Sets allows window to desaturate when not focused
        /// </summary>
        public bool AllowsDesaturate
        {
            get { return (bool)GetValue(AllowsDesaturateProperty); }
            set { SetValue(AllowsDesaturateProperty, value); }
        }
        #endregion // PUBLIC PROPERTIES

        #region INTERNAL PROPERTIES
        /// <summary>
        /// Filled by OnApplyTemplate from the named template parts. Each is null before the
        /// template is applied or when the template has no part of that name or type.
        /// </summary>
        internal ButtonBase MinButton { get; private set; }
        internal ButtonBase MaxButton { get; private set; }
        internal Rectangle LeftRectangle { get; private set; }
        internal Rectangle RightRectangle { get; private set; }
        internal Rectangle TopRectangle { get; private set; }
        internal Rectangle BottomRectangle { get; private set; }
        internal Rectangle TopLeftRectangle { get; private set; }
        internal Rectangle TopRightRectangle { get; private set; }
        internal Rectangle BottomLeftRectangle { get; private set; }
        internal Rectangle BottomRightRectangle { get; private set; }
        internal ShadowChrome ShadowDecorator { get; private set; }
        internal Control HeaderArea { get; private set; }
        internal UIElement BaseTitle { get; private set; }
        #endregion // INTERNAL PROPERTIES

        #region CONSTRUCTOR

        /// <summary>
        /// Sets the default style key so the theme template for this type is used, reads desktop
        /// composition state once, and hooks load and close to raise the static events.
        /// </summary>
        public NonRectWindow()
            : base()
        {
            // Default Style
            DefaultStyleKey = typeof(NonRectWindow);
            CheckAeroTheme();
            Loaded += NonRectWindow_Loaded;
            Closed += NonRectWindow_Closed;
        }

        /// <summary>
        /// GetType().Name is the runtime type, so a subclass named MainWindow is reported as
        /// "MainWindow", not "NonRectWindow".
        /// </summary>
        private void NonRectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var handler = WindowLoadedEvent;
            if (handler != null) handler(GetType().Name, EventArgs.Empty);
        }

        private void NonRectWindow_Closed(object sender, EventArgs e)
        {
            var handler = WindowClosedEvent;
            if (handler != null) handler(GetType().Name, EventArgs.Empty);
        }

        /// <summary>
        /// Any failure leaves _isAeroEnabled false, which makes Maximize use the non-composition
        /// margin.
        /// </summary>
        private void CheckAeroTheme()
        {
            try
            {
                if (DwmIsCompositionEnabled()) _isAeroEnabled = true;
            }
            catch (Exception)
            {
                Trace.WriteLine("DWM Composiition check failed");
            }
        }
        #endregion // CONSTRUCTOR

        #region OVERRIDES

        /// <summary>
        /// Apply template settings.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // ------ UNsubscribe form events
            UnsubscribeFromTemplatePartsEvents();
            // Removing the handler before it is re-added below keeps a repeated template
            // application from registering it twice.
            Loaded -= NonRectWindow_SourceInitialized;

            base.OnApplyTemplate();

            // ------- assign parts
            MaxButton = GetTemplateChild(PART_maxButton) as ButtonBase;
            // The Has*Button callbacks may have run before the parts existed, so the current
            // property values are applied to the new buttons here.
            MinButton = GetTemplateChild(PART_minButton) as ButtonBase;

            if (MaxButton != null)
                if (HasMaxButton) MaxButton.Visibility = Visibility.Visible;
                else MaxButton.Visibility = Visibility.Collapsed;
            if (MinButton != null)
                if (HasMinButton) MinButton.Visibility = Visibility.Visible;
                else MinButton.Visibility = Visibility.Collapsed;

            // Resize rectangles are found by name; any that are missing stay null and are skipped
            // by every loop that uses them.
            LeftRectangle           =   GetTemplateChild(PART_leftRectangle)       as Rectangle;
            RightRectangle          =   GetTemplateChild(PART_rightRectangle)      as Rectangle;
            TopRectangle            =   GetTemplateChild(PART_topRectangle)        as Rectangle;
            BottomRectangle         =   GetTemplateChild(PART_bottomRectangle)     as Rectangle;
            TopLeftRectangle        =   GetTemplateChild(PART_topLeftRectangle)    as Rectangle;
            TopRightRectangle       =   GetTemplateChild(PART_topRightRectangle)   as Rectangle;
            BottomLeftRectangle     =   GetTemplateChild(PART_bottomLeftRectangle) as Rectangle;
            BottomRightRectangle    =   GetTemplateChild(PART_bottomRightRectangle)as Rectangle;

            // -- shadow decorator
            ShadowDecorator = GetTemplateChild(PART_shadowDecorator) as ShadowChrome;
            // Copies the current HasShadow value to the new decorator, since its change callback
            // could not reach a missing decorator earlier.
            if (ShadowDecorator != null) ShadowDecorator.HasShadow = HasShadow;

            HeaderArea      =   GetTemplateChild(PART_headerArea)       as Control;

            // assign custom title
            var templateCustomTitle = GetTemplateChild(PART_customTitle) as ContentPresenter;
            // The presenter's content becomes CustomTitle, replacing any value set earlier. If the
            // presenter exists but is empty, CustomTitle becomes null.
            if (templateCustomTitle != null) CustomTitle = (UIElement) templateCustomTitle.Content;


            BaseTitle   =   GetTemplateChild(PART_baseTitle)        as UIElement;
            // BaseTitle is the only required part; without it template application throws.
            if (BaseTitle == null)
                throw new Exception("Cannot get BaseTitle of NonRectWindow. Make sure you have set window Style to MyWindowStyle");

            // Same visibility rule as OnTitleBarTypeChanged, applied here because that callback
            // may have run before the parts existed.
            if (TitleBarType == TitleType.Standart)
            {
                BaseTitle.Visibility = Visibility.Visible;
                if (CustomTitle != null) CustomTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                BaseTitle.Visibility = Visibility.Collapsed;
                if (CustomTitle != null) CustomTitle.Visibility = Visibility.Visible;
            }
            
            // The requested state is stored and the window is forced to Normal here. The stored
            // state is applied again once the window has loaded, when a handle exists for the monitor
            // query and the system menu.
            _startWindowState = this.WindowState;
            this.WindowState = WindowState.Normal;
            // Despite its name, the handler is attached to Loaded. It runs after a window handle
            // exists, which the monitor query and SystemMenu need.
            Loaded += NonRectWindow_SourceInitialized;

            // ------ subscribe form events
            SubscribeToTemplatePartsEvents();
        }

        public void Restore()
        {
            // Needs a window handle, so it is valid only after the window has loaded.
            ShowWindowAsync(_helper.Handle, SW_RESTORE);
        }

        /// <summary>
        /// SetMaxHeightForWindow must run first because it assigns _helper, whose handle SystemMenu
        /// and Maximize use. StateChanged is subscribed last, so the state set here is handled
        /// directly by Maximize and not through the handler. A Normal start needs no action because
        /// the window is already Normal.
        /// </summary>
        private void NonRectWindow_SourceInitialized(object sender, EventArgs e)
        {
            SetMaxHeightForWindow();
            _systemMenu = new SystemMenu(_helper.Handle);
            switch (_startWindowState)
            {
                case WindowState.Maximized:
                    Maximize();
                    break;
                case WindowState.Minimized:
                    WindowState = WindowState.Minimized;
                    break;
            }
            StateChanged += NonRectWindow_StateChanged;
        }

        /// <summary>
        /// Worked example: a work area of 1920×1040 device pixels at 144 DPI converts at 96/144 to
        /// 1280×693.33 units. With ShadowSize 10, MaxHeight becomes 693.33 + 20 = 713.33. If no
        /// conversion is possible, MaxHeight is left unchanged.
        /// </summary>
        private void SetMaxHeightForWindow()
        {
            _dpiIndependentSize = SetSizeByNearestMonitor(this);
            if (_dpiIndependentSize != default(Point))
            {
                double shadowSize = ShadowDecorator != null ? ShadowDecorator.ShadowSize*2 : 0;
                MaxHeight = _dpiIndependentSize.Y + shadowSize;
            }
        }

        /// <summary>
        /// Besides returning the size, this assigns _hwndSource and _helper, which other methods
        /// depend on. rcWork is the monitor's work area, excluding the taskbar. The width is
        /// converted too, but the caller uses only Y.
        /// </summary>
        private Point SetSizeByNearestMonitor(Visual visual)
        {
            _hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
            _helper = new WindowInteropHelper(this);
            var hmonitor = MonitorFromWindow(_helper.Handle, MONITOR_DEFAULTTONEAREST);
            var info = new MONITORINFOEX();
            // GetMonitorInfo reads cbSize to know which structure it is filling, so it must be set
            // before the call.
            info.cbSize = Marshal.SizeOf(info);
            GetMonitorInfo(new HandleRef(this, hmonitor) , info);
            var source = HwndSource.FromHwnd(_helper.Handle);

            // Without an HwndSource or a CompositionTarget there is no device transform, so
            // default(Point) signals that no size is known.
            if (source == null) return default(Point);
            if (source.CompositionTarget == null) return default(Point);
            var fromDevice = source.CompositionTarget.TransformFromDevice;
            var workArea = info.rcWork;
            return fromDevice.Transform(new Point(workArea.Right - workArea.Left, workArea.Bottom - workArea.Top));
        }

        /// <summary>
        /// Handles state changes from any source, such as the system menu, the taskbar or Restore,
        /// so shadow, margin, menu items and resizing follow the new state. A change to Minimized
        /// is left untouched.
        /// </summary>
        private void NonRectWindow_StateChanged(object sender, EventArgs e)
        {
            var window = (NonRectWindow) sender;
            if (window.WindowState == WindowState.Maximized)
            {
                Maximize();
            }
            else if (window.WindowState == WindowState.Normal)
            {
                ToNormal();
            }
        }

        /// <summary>
        /// Rectangle handlers are attached only when AllowsResizing is true at this moment. The
        /// header gets both a double-click handler and a mouse-down handler.
        /// </summary>
        protected override void SubscribeToTemplatePartsEvents()
        {
            base.SubscribeToTemplatePartsEvents();
            if (MinButton != null) MinButton.Click += MinButton_Click;
            if (MaxButton != null) MaxButton.Click += MaxButton_Click;

            var resizeRectangles = new List<Rectangle> {LeftRectangle, RightRectangle, TopRectangle, BottomRectangle,
                                                        TopLeftRectangle, TopRightRectangle, BottomLeftRectangle, BottomRightRectangle};
            foreach (var rect in resizeRectangles)
            {
                if (rect != null && AllowsResizing == true)
                {
                    rect.PreviewMouseLeftButtonDown += Resize;
                    rect.MouseEnter += DisplayResizeCursor;
                    rect.MouseLeave += ResetCursor;
                }
            }

            if (HeaderArea != null)
            {
                HeaderArea.PreviewMouseDoubleClick += HeaderDoubleClick;
                HeaderArea.PreviewMouseDown += HeaderMouseDown;
            }
        }

        /// <summary>
        /// Detaches the caption button clicks from the current parts before OnApplyTemplate looks
        /// up new ones.
        /// </summary>
        protected override void UnsubscribeFromTemplatePartsEvents()
        {
            base.UnsubscribeFromTemplatePartsEvents();

            if (MinButton != null) MinButton.Click -= MinButton_Click;
            if (MaxButton != null) MaxButton.Click -= MaxButton_Click;
        }
        #endregion // OVERRIDES

        #region Window movement & resizing

        /// <summary>
        /// Opposite edges share a cursor: top and bottom get SizeNS, left and right SizeWE, and
        /// diagonal corners share SizeNWSE or SizeNESW. A name that matches no case leaves _cursor
        /// unchanged.
        /// </summary>
        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            var rect = sender as Rectangle;
            if (rect != null)
            {
                switch (rect.Name)
                {
                    case PART_topRectangle:
                    case PART_bottomRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNS);
                        break;
                    case PART_leftRectangle:
                    case PART_rightRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeWE);
                        break;
                    case PART_topLeftRectangle:
                    case PART_bottomRightRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNWSE);
                        break;
                    case PART_topRightRectangle:
                    case PART_bottomLeftRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNESW);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs on the preview left press over a rectangle. It sets the matching cursor, starts the
        /// native resize for that edge, then calls ResetCursor, which disposes the cursor only if
        /// the left button is already up by then.
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            var rect = sender as Rectangle;
            if (rect != null)
            {
                switch (rect.Name)
                {
                    case PART_topRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNS);
                        ResizeWindow(ResizeDirection.Top);
                        break;
                    case PART_bottomRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNS);
                        ResizeWindow(ResizeDirection.Bottom);
                        break;
                    case PART_leftRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeWE);
                        ResizeWindow(ResizeDirection.Left);
                        break;
                    case PART_rightRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeWE);
                        ResizeWindow(ResizeDirection.Right);
                        break;
                    case PART_topLeftRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNWSE);
                        ResizeWindow(ResizeDirection.TopLeft);
                        break;
                    case PART_bottomRightRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNWSE);
                        ResizeWindow(ResizeDirection.BottomRight);
                        break;
                    case PART_topRightRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNESW);
                        ResizeWindow(ResizeDirection.TopRight);
                        break;
                    case PART_bottomLeftRectangle:
                        _cursor = new OverrideCursor(Cursors.SizeNESW);
                        ResizeWindow(ResizeDirection.BottomLeft);
                        break;
                }
            }
            ResetCursor(sender, e);
        }

        /// <summary>
        /// The wParam is 61440 plus the direction value, for example Left gives 61441 and TopRight
        /// gives 61445. The window handle comes from _hwndSource, which is set only after load.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(_hwndSource.Handle, WmSyscommand,
                                     (IntPtr)(61440 + (int)direction),
                                     IntPtr.Zero);
        }

        /// <summary>
        /// While the left button is held, the cursor is kept so it stays in place during a drag
        /// that leaves the rectangle.
        /// </summary>
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                _cursor.Dispose();
            }
        }

        /// <summary>
        /// Only Maximized and Normal change the menu. In Maximized, Move, Size and Maximize are
        /// disabled and Restore follows HasMaxButton. In Normal, Size follows AllowsResizing. Any
        /// other state leaves the items as they were.
        /// </summary>
        private void UpdateMenuItems(WindowState windowState)
        {
            switch (windowState)
            {
                case WindowState.Maximized:
                    _systemMenu.EnableMoveItem(false);
                    _systemMenu.EnableSizeItem(false);
                    _systemMenu.EnableMaxItem(false);
                    _systemMenu.EnableRestoreItem(HasMaxButton);
                    _systemMenu.EnableMinItem(HasMinButton);
                    break;
                case WindowState.Normal:
                    _systemMenu.EnableRestoreItem(false);
                    _systemMenu.EnableMaxItem(HasMaxButton);
                    _systemMenu.EnableMinItem(HasMinButton);
                    _systemMenu.EnableMoveItem(true);
                    _systemMenu.EnableSizeItem(AllowsResizing);
                    break;
            }
        }

        /// <summary>
        /// MaxHeight is recomputed first because the window may now be on a different monitor. With
        /// composition on, the margin is 3 on the sides, ShadowSize on top and -1 at the bottom;
        /// without composition it is -1 on the sides and 3 on top and bottom. ShadowDecorator is
        /// read only in the composition case, and MaxButton always, so both parts are needed here.
        /// </summary>
        private void Maximize()
        {
            // turn off shadow
            HasShadow = false;

            SetMaxHeightForWindow();
            if (SizeToContent != SizeToContent.Manual) SizeToContent = SizeToContent.Manual;

            if (_isAeroEnabled) Margin = new Thickness(3, ShadowDecorator.ShadowSize, 3, -1);
            else Margin = new Thickness(-1, 3, -1, 3);

            MaxButton.Content = "max";

            WindowState = WindowState.Maximized;
            UpdateMenuItems(WindowState.Maximized);

            // AllowsResizing is saved only when true, and setting it false collapses the resize
            // rectangles through its change callback, so edges cannot be dragged while maximized.
            if (AllowsResizing == true)
            {
                _tempAllowResize = AllowsResizing;
                _allowsResizeChanged = true;
                AllowsResizing = false;
            }
        }

        /// <summary>
        /// Reverses Maximize. Shadow is turned back on, and the margin equals ShadowSize on all
        /// sides, for example 10 gives a uniform 10, which leaves room for the shadow. The saved
        /// resize setting is restored only if Maximize changed it. ShadowDecorator and MaxButton
        /// must exist.
        /// </summary>
        private void ToNormal()
        {
            // turn on shadow
            HasShadow = true;

            Margin = new Thickness(ShadowDecorator.ShadowSize);

            MaxButton.Content = "Normal";

            this.WindowState = WindowState.Normal;
            UpdateMenuItems(WindowState.Normal);

            if (_allowsResizeChanged)
            {
                AllowsResizing = _tempAllowResize;
            }
        }

        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles between Normal and Maximized; a click while Minimized does nothing.
        /// </summary>
        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                ToNormal();
            }
            else if (WindowState == WindowState.Normal)
            {
                Maximize();
            }
        }

        /// <summary>
        /// Only a left double-click counts, and only when the max button is enabled. Minimized is
        /// ignored.
        /// </summary>
        private void HeaderDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            if (!HasMaxButton) return;

            if (WindowState == WindowState.Normal)
            {
                Maximize();
            }
            else if (WindowState == WindowState.Maximized)
            {
                ToNormal();
            }
        }

        /// <summary>
        /// Marking the event handled stops every button press on the header from reaching other
        /// handlers. The left button drags the window, the middle button does nothing, and the
        /// right button shows the system menu at the pointer.
        /// </summary>
        private void HeaderMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            switch (e.ChangedButton)
            {   
                case MouseButton.Left:
                    this.DragMove();
                    break;
                case MouseButton.Middle:
                    break;
                case MouseButton.Right:
                    // Collects every element in the window's visual tree that has a ContextMenu
                    // and clears those menus while the system menu is shown. The two lists are
                    // index-aligned, so each menu is reattached to the same element afterwards.
                    var contextMenuElements = FindInVisualTreeDown(this)
                                                .ToList()
                                                .FindAll(HasContextMenu)
                                                .Cast<FrameworkElement>()
                                                .ToList();
                    var contextMenus = new List<ContextMenu>(contextMenuElements.Select(element => element.ContextMenu));
                    foreach (var element in contextMenuElements)
                        element.ContextMenu = null;

                    // GetPosition relative to this window, passed through PointToScreen, gives
                    // screen coordinates for the menu. The menu items are refreshed for the
                    // current state just before it is shown.
                    var position = this.PointToScreen(e.GetPosition(this));

                    UpdateMenuItems(WindowState);
                    _systemMenu.Show(_helper.Handle, (int)position.X, (int)position.Y);
                    for (int i = 0; i < contextMenuElements.Count; i++)
                        contextMenuElements[i].ContextMenu = contextMenus[i];
                    break;
            }
        }

        /// <summary>
        /// Returns true only for a FrameworkElement whose ContextMenu is set; null and other
        /// objects give false.
        /// </summary>
        private static bool HasContextMenu(DependencyObject obj)
        {
            if (obj == null) return false;
            if (obj is FrameworkElement)
            {
                var el = (FrameworkElement) obj;
                if (el.ContextMenu != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Depth-first pre-order walk that yields the root and each descendant that is a
        /// FrameworkElement. Other visuals are not yielded but are still descended into. The
        /// recursion depth equals the depth of the visual tree.
        /// </summary>
        private static IEnumerable<DependencyObject> FindInVisualTreeDown(DependencyObject obj)
        {
            if (obj != null)
            {
                if (obj is FrameworkElement) yield return obj;
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    foreach (var child in FindInVisualTreeDown(VisualTreeHelper.GetChild(obj, i)))
                    {
                        if (child != null) yield return child;
                    }
                    
                }
            }
        }
        #endregion
    }
}
