/*
 * Hosts the audio editor's media player in a window and connects the transport buttons, time
 * slider, step buttons, volume and mute controls, keyboard, window resizing and a visualization
 * drop-out panel to it. Most state belongs to the AudioEditView passed to the constructor, and the
 * player, Source, Mute, Volume and StartTime properties here read and write it. Startup runs in
 * order: Window_Loaded calls LoadPlayer to create and wire the player, a 100 ms one-shot timer
 * then opens Source at StartTime, and the player's Loaded event runs LoadedHandler, which enables
 * grdMain and closes the waiting dialog that Window_ContentRendered showed. Slider drags and held
 * step buttons pause or mute the player and restore it on release. A window-message hook pauses
 * playback while the window is being sized or moved, and blocks the screen saver during playback.
 * Choosing a visualization goes through the AudioEditViewModel held in DataContext.
 */
#region Using Directives

using Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Dravoto.CustomControls;
using NLog;
using VideoConverter.Commands;
using VideoConverter.Tools;
using VideoConverter.ViewModels;
using FMMediaSourceLib;
using PlayerLib;
using Button = System.Windows.Controls.Button;
using Media = System.Windows.Media;
using VideoConverter.Views;

#endregion

namespace VideoConverter.Views
{
    /// <summary>
    /// Interaction logic for AudioEditViewManage.xaml
    /// </summary>
    public partial class AudioEditViewManage
    {
        #region Fields

        /// <summary>
        /// Static, so one logger serves every instance; drag, step, open and play-state events are
        /// logged at debug level.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created on first read of MaximizeCommand and MuteCommand; the constructor reads both to
        /// build the Alt+Enter and Ctrl+M key bindings.
        /// </summary>
        private DelegateCommand _maximizeCommand;
        private DelegateCommand _muteCommand;

        /// <summary>
        /// The owning editor window. The player, Source, Mute, Volume, AudioIndex and StartTime
        /// properties forward to it, so it must be set before any of them is used; the constructor
        /// assigns it right after InitializeComponent.
        /// </summary>
        public AudioEditView audioEdit;

        /// <summary>
        /// One-shot timer started in Window_Loaded; its tick opens the source after the Loaded
        /// handler has returned.
        /// </summary>
        private DispatcherTimer _timerLoaded;
        /// <summary>
        /// Set by LoadedHandler. Before it is set, ContentRendered shows the waiting dialog and
        /// Closing refuses every close; after it is set, Closing routes the close to audioEdit.
        /// </summary>
        private bool _isPlayerLoaded;
        /// <summary>
        /// True only while the waiting dialog is shown modally; LoadedHandler checks it to decide
        /// whether the dialog still needs closing.
        /// </summary>
        private bool _isAnalogWaitingShow;
        private AnalogWaitingInstance _analogWaiting;

        /// <summary>
        /// Debounce for ordinary resizes: each SizeChanged stops and restarts it, so ResizingDone
        /// runs once, 100 ms after the last size change.
        /// </summary>
        private readonly DispatcherTimer _resizeTimer;
        /// <summary>
        /// Set when a resize or a move/size loop paused a playing player; whichever path ends the
        /// resize resumes playback and clears it.
        /// </summary>
        private bool _afterResizePlay;
        private int _lastResizeWidth;
        private int _lastResizeHeight;
        /// <summary>
        /// Remembers that the owner was maximized, so the first SizeChanged after leaving that
        /// state resizes at once instead of waiting for the debounce timer.
        /// </summary>
        private bool _maximized;

        /// <summary>
        /// Created on slider mouse-down. Its first tick, after 100 ms, shortens its interval to 40
        /// ms and subscribes slTime_ValueChanged, which starts live seeking during the drag.
        /// </summary>
        private DispatcherTimer _dragDropTimer;
        /// <summary>
        /// _dragDrop is true between slider mouse-down and release (or leaving the slider). _pause
        /// means the drag paused a playing player and playback must resume on release.
        /// </summary>
        private volatile bool _dragDrop;
        private volatile bool _pause;
        /// <summary>
        /// Set when this code resumed playback after a seek and cleared when the player reports
        /// Play; a drag that starts while still in Pause from such a resume sets _pause, so
        /// playback resumes again.
        /// </summary>
        private bool _startPlay;

        /// <summary>
        /// Press-and-hold repeat: each timer fires first after 500 ms and then every player frame
        /// duration until the button or key is released.
        /// </summary>
        private DispatcherTimer _stepBackTimer;
        private DispatcherTimer _stepForwardTimer;
        /// <summary>
        /// True while a step button or arrow key is held; keyboard auto-repeat sees the flag and
        /// does not create a second timer, and MouseLeave uses it to end the hold.
        /// </summary>
        private bool _stepBack;
        private bool _stepForward;

        /// <summary>
        /// Volume saved when muting, so unmuting can put the volume slider back where it was.
        /// </summary>
        private byte _volumeBeforeMute;
        /// <summary>
        /// Whether player_CurrentTimeChange is subscribed to player.CurrentTimeChange; it stops
        /// SetSliderValueBinding from subscribing twice and is cleared wherever the handler is
        /// removed.
        /// </summary>
        private bool _playerCurTimer;

        public delegate void SizeChangedDelegate(double width, double height);

        #endregion

        /// <summary>
        /// Opening position for the source; Window_Loaded and timer_Tick pass it to LoadPlayer and
        /// OpenPlayer.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return audioEdit.StartTime; }
            set { audioEdit.StartTime = value; }
        }

        #region Constructors

        public AudioEditViewManage(AudioEditView _audioEdit)
        {
            InitializeComponent();
            
            audioEdit = _audioEdit;

            // Placeholder until LoadPlayer binds the label to the player's CurrentTimeString.
            lblCurTime.Content = "00:00:00";

            // Only created and wired here; NonRectWindow_SizeChanged starts it and ResizingDone
            // stops it.
            _resizeTimer = new DispatcherTimer();
            _resizeTimer.Interval = TimeSpan.FromMilliseconds(100);
            _resizeTimer.Tick += ResizingDone;

            // Builds the slider template now, because Template.FindName finds no template parts
            // until the template has been applied, and PART_Track's Thumb is needed at once.
            slTime.ApplyTemplate();
            Thumb thumb = ((Track)slTime.Template.FindName("PART_Track", slTime)).Thumb;
            // thumb_MouseEnter covers a press that starts outside the thumb and then slides onto
            // it.
            thumb.MouseEnter += thumb_MouseEnter;

            // The same binding is added to both this window and audioEdit, so Alt+Enter toggles
            // maximize whichever of the two has keyboard focus.
            KeyBinding kb = new KeyBinding(this.MaximizeCommand, Key.Return, ModifierKeys.Alt);
            InputBindings.Add(kb);
            audioEdit.InputBindings.Add(kb);

            // Ctrl+M goes through MuteCommand to MuteExecute, the same toggle the mute menu item
            // uses.
            KeyBinding kbMute = new KeyBinding(this.MuteCommand, Key.M, ModifierKeys.Control);
            InputBindings.Add(kbMute);
            audioEdit.InputBindings.Add(kbMute);

            // Tooltips add the keyboard shortcut to the localized label; Play and Pause share one
            // text because Space toggles between them.
            btnMute.ToolTip = QuavaLia.WndMnMute + @" (Ctrl+M)";
            btnPause.ToolTip = QuavaLia.WndMnPlayPause + @" (Space)";
            btnPlay.ToolTip = QuavaLia.WndMnPlayPause + @" (Space)";
        }

        #endregion

        #region Load player

        /// <summary>
        /// Runs when the player reports Loaded, and also from PlayerError, so the window never
        /// stays disabled or behind the waiting dialog. It unsubscribes itself first, so a later
        /// Loaded event does not repeat the work.
        /// </summary>
        private void LoadedHandler()
        {
            player.Loaded -= LoadedHandler;

            // Enables grdMain, which holds the controls.
            ChangeState(true);

            _isPlayerLoaded = true;

            if (_analogWaiting != null)
            {
                // _AnalogWaiting_Closing cancels every close, so it has to be removed before
                // AnimatedClose, or the dialog would stay open.
                _analogWaiting.Closing -= _AnalogWaiting_Closing;
                if (_isAnalogWaitingShow)
                {
                    // Setting DialogResult ends the modal ShowDialog call that is still waiting in
                    // Window_ContentRendered.
                    _analogWaiting.DialogResult = true;
                    _isAnalogWaitingShow = false;
                    _analogWaiting.AnimatedClose();
                }
            }

            // Takes focus back from the dialog so the arrow, Space, Home and End keys reach this
            // window's preview handlers.
            Focus();

            // The view model's VisualizationAlreadyShown flag makes the drop-out open
            // automatically only the first time a player loads for that view model.
            if (DataContext != null && !((DataContext as AudioEditViewModel).VisualizationAlreadyShown))
            {
                (DataContext as AudioEditViewModel).SetDropOutVisible(true);
                (DataContext as AudioEditViewModel).VisualizationAlreadyShown = true;
            }
        }

        private void ChangeState(bool enable)
        {
            grdMain.IsEnabled = enable;
        }

        /// <summary>
        /// The order matters: LoadPlayer creates the player and subscribes LoadedHandler before the
        /// timer's tick can open a source, so the Loaded report cannot be missed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _timerLoaded = new DispatcherTimer();
            _timerLoaded.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _timerLoaded.Tick += timer_Tick;

            LoadPlayer(LoadedHandler, StartTime);

            Focus();

            _timerLoaded.Start();
        }

        /// <summary>
        /// The first tick stops the timer, so the open runs only once. With no Source, nothing is
        /// opened and grdMain stays as it was, because only LoadedHandler enables it. player.Closed
        /// is hooked to audioEdit.DelayedClose here, after the open attempt.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            _timerLoaded.Stop();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(
                delegate
                {
                    if (Source != null)
                    {
                        OpenPlayer(Source, StartTime);
                    }

                    player.Closed += audioEdit.DelayedClose;
                }));
        }

        #endregion

        #region Closing window

        /// <summary>
        /// Every close request is cancelled. Once the player has loaded, setting
        /// audioEdit.DialogResult to false hands the close to the editor window; before that, the
        /// close is simply refused.
        /// </summary>
        void NonRectWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_isPlayerLoaded)
            {
                e.Cancel = true;

                audioEdit.Focus();

                audioEdit.DialogResult = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region Analog waiting

        /// <summary>
        /// Shows a modal waiting dialog centred over grPlayer, only while the player has not
        /// reported Loaded. ShowDialog blocks this handler, but its nested message loop keeps
        /// dispatching events, so the player can still load and LoadedHandler can end the dialog.
        /// </summary>
        void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!_isPlayerLoaded)
            {
                _analogWaiting = new AnalogWaitingInstance();

                Dravoto.Themes.ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");
                _analogWaiting.InitializeStyle();

                _analogWaiting.Text = QuavaLia.InitializingDots;
                _analogWaiting.ShowInTaskbar = false;
                _analogWaiting.Owner = this;
                _analogWaiting.CanCancel = false;
                _analogWaiting.Background = Media.Brushes.Black;
                // Blocks the user from closing the dialog; only LoadedHandler, after unsubscribing
                // this handler, can close it.
                _analogWaiting.Closing += _AnalogWaiting_Closing;
                _analogWaiting.AllowsHideAnimation = false;
                _analogWaiting.AllowsShowAnimation = false;
                _analogWaiting.WindowStartupLocation = WindowStartupLocation.Manual;
                // Origin and size of the player area in this window's coordinates, used to centre
                // the dialog.
                Point playerPt = grPlayer.TranslatePoint(new Point(), this);
                Point playerSz = new Point(grPlayer.ActualWidth, grPlayer.ActualHeight);
                HwndSource src = PresentationSource.FromVisual(this) as HwndSource;
                // Without an HwndSource the dialog cannot be placed on screen, so it is not shown
                // and _isAnalogWaitingShow stays false.
                if (src == null)
                {
                    return;
                }
                // Left is the converted point's X plus the player's X plus half the player width
                // minus half the dialog width. For example, a converted X of 500, player X 10,
                // player width 400 and dialog width 200 give 500 + 10 + 200 − 100 = 610.
                Win32.POINT OffsetWindow = new Win32.POINT(playerPt);
                Win32.ClientToScreenWithDPI(src.Handle, ref OffsetWindow);
                _analogWaiting.Left = OffsetWindow.X + playerPt.X + playerSz.X / 2 - _analogWaiting.Width / 2;
                _analogWaiting.Top = OffsetWindow.Y + playerPt.Y + playerSz.Y / 2 - _analogWaiting.Height / 2;

                _isAnalogWaitingShow = true;
                _analogWaiting.ShowDialog();
            }
        }

        /// <summary>
        /// Cancels every close while subscribed; LoadedHandler removes it before the dialog is
        /// closed.
        /// </summary>
        private void _AnalogWaiting_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        #endregion

        #region ResizingDone

        /// <summary>
        /// Debounce tick: stopping the timer makes it one-shot per burst of size changes. It then
        /// pushes the new player size and resumes playback if the resize had paused it.
        /// </summary>
        private void ResizingDone(object sender, EventArgs e)
        {
            _resizeTimer.Stop();

            SetSize((int)grPlayer.ActualWidth, (int)grPlayer.ActualHeight);

            if (_afterResizePlay)
            {
                player.Play();
                _afterResizePlay = false;
            }
        }

        /// <summary>
        /// The last size is stored for WM_EXITSIZEMOVE. A maximized owner is resized at once. The
        /// first change after leaving the maximized state is also applied at once, with no pause or
        /// debounce. Other changes pause a playing player and restart the debounce timer, which
        /// stays stopped if there is no player yet. Owner must be set, because its WindowState is
        /// read without a check.
        /// </summary>
        private void NonRectWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _lastResizeWidth = (int)e.NewSize.Width;
            _lastResizeHeight = (int)e.NewSize.Height;

            // maximize
            if (Owner.WindowState == WindowState.Maximized)
            {
                _maximized = true;
                SetSize((int)grPlayer.ActualWidth, (int)grPlayer.ActualHeight);
            }
            else // un-maximize
            {
                if (_maximized)
                {
                    SetSize((int)(grPlayer.ActualWidth), (int)(grPlayer.ActualHeight));
                    
                    _maximized = false;
                    return;
                }
                _resizeTimer.Stop();
                if (player != null)
                {
                    if (player.PlayState == PlayState.Play)
                    {
                        _afterResizePlay = true;
                        player.Pause();
                    }
                    _resizeTimer.Start();
                }
            }
        }

        /// <summary>
        /// The size sent to the view model is read from grPlayer's current ActualWidth and
        /// ActualHeight, truncated to int and capped at 1900 and 1080. For example, 2560.7 × 1200.0
        /// becomes 1900 × 1080, and 800.9 × 450.2 becomes 800 × 450. DataContext must hold an
        /// AudioEditViewModel; if it does not, context is null and the call throws.
        /// </summary>
        private bool SetSize(int width, int height)
        {
            AudioEditViewModel context = (DataContext as AudioEditViewModel);
            
            double widthPlayer = grPlayer.ActualWidth;
            double heightPlayer = grPlayer.ActualHeight;

            _logger.Debug("New player size: " + Math.Min((int)widthPlayer, 1900) + " " + Math.Min((int)heightPlayer, 1080));
            return context.SetSize(Math.Min((int)widthPlayer, 1900), Math.Min((int)heightPlayer, 1080));
        }

        #endregion

        #region WndProc

        /// <summary>
        /// The hook is added here because OnSourceInitialized is the first point at which the
        /// window's HwndSource exists.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Win32 messages sent when the modal move/size loop starts and ends (border or title-bar
        /// drag), and for system-menu commands.
        /// </summary>
        const int WM_ENTERSIZEMOVE = 0x231;
        const int WM_EXITSIZEMOVE = 0x232;
        const int WM_SYSCOMMAND = 0x112;

        /// <summary>
        /// WM_SYSCOMMAND wParam values that ask to start the screen saver and to change monitor
        /// power.
        /// </summary>
        const int SC_SCREENSAVE = 0xF140;
        const int SC_MONITORPOWER = 0xF170;

        /// <summary>
        /// Pauses playback for the whole duration of an interactive move or resize and resumes it
        /// afterwards. It also refuses screen-saver and monitor-off requests during playback. Every
        /// path returns zero except the refusals, and handled tells WPF whether to skip default
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Resumes only if WM_ENTERSIZEMOVE, or the SizeChanged path, paused the player,
                // then applies the final player size once.
                case WM_EXITSIZEMOVE:
                    if (_afterResizePlay)
                    {
                        player.Play();
                        _afterResizePlay = false;
                    }
                    SetSize(_lastResizeWidth, _lastResizeHeight);
                    handled = true;
                    break;

                case WM_ENTERSIZEMOVE:
                    // Pauses a playing player so it is not redrawn at every intermediate size;
                    // _afterResizePlay records that the exit message must resume it.
                    if (player != null && player.PlayState == PlayState.Play)
                    {
                        _afterResizePlay = true;
                        player.Pause();
                    }
                    handled = true;
                    break;

                case WM_SYSCOMMAND:
                    // Only while playing, and only for these two commands: the request is marked
                    // handled, so Windows does not start the screen saver or power down the
                    // monitor. Other system commands fall through with handled left unchanged.
                    if (player.PlayState == PlayState.Play)
                    {
                        int command = (int)wParam;
                        if (command == SC_SCREENSAVE)
                        {
                            handled = true;
                            return new IntPtr(-1);
                        }
                        else if (command == SC_MONITORPOWER)
                        {
                            handled = true;
                            return new IntPtr(-1);
                        }
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        #endregion

        #region Player

        /// <summary>
        /// LoadPlayer assigns the new player through this setter, so the instance is stored on
        /// audioEdit and shared with it.
        /// </summary>
        public Player player
        {
            get { return audioEdit.player; }
            set { audioEdit.player = value; }
        }

        public MediaSource Source
        {
            get { return audioEdit.Source; }
            set { audioEdit.Source = value; }
        }

        public bool Mute
        {
            get { return audioEdit.Mute; }
            set { audioEdit.Mute = value; }
        }

        public byte Volume
        {
            get { return audioEdit.Volume; }
            set { audioEdit.Volume = value; }
        }

        public int AudioIndex
        {
            get { return audioEdit.AudioIndex; }
            set { audioEdit.AudioIndex = value; }
        }

        #endregion

        #region Slider

        /// <summary>
        /// Tick handler of _dragDropTimer. Only the first timer tick, while the interval is still
        /// 100 ms, acts: it shortens the interval to 40 ms and subscribes slTime_ValueChanged, so
        /// live seeking starts only after the button has been held 100 ms. A null sender excludes
        /// direct calls.
        /// </summary>
        public void OnTimer(Object obj, EventArgs e)
        {
            _logger.Debug("OnTimer DragDropTimer");
            if (_dragDropTimer != null && obj != null
                && _dragDropTimer.Interval == TimeSpan.FromMilliseconds(100))
            {
                _dragDropTimer.Interval = TimeSpan.FromMilliseconds(40);
                slTime.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slTime_ValueChanged);
            }
        }
        /// <summary>
        /// Leaving the slider in the middle of a drag counts as releasing the button, so the drag
        /// cannot stay active with the mouse elsewhere.
        /// </summary>
        private void slTrack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_dragDrop)
            {
                slTrack_MouseLeftButtonUp(null, null);
            }
        }
        #region Mouse handlers

        /// <summary>
        /// Ends a drag: it stops the timer, removes the live-seek handler, seeks once to the final
        /// slider value and resumes playback if the drag paused it. player_CurrentTimeChange stays
        /// unsubscribed until SetSliderValueBinding runs again. Both the sender and the event args
        /// may be null when called from MouseLeave.
        /// </summary>
        private void slTrack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("slTrack_MouseLeftButtonUp: DragDrop = " + _dragDrop);

            if (_dragDrop)
            {
                if (_dragDropTimer != null)
                {
                    _dragDropTimer.Stop(); _dragDropTimer = null;
                }
                slTime.ValueChanged -= slTime_ValueChanged;

                player.CurrentTimeInPercent = slTime.Value;
                if (_pause)
                {
                    this.player.Play();
                    _startPlay = true;
                    _pause = false;
                }
                else
                {
                    _startPlay = false;
                }
                _dragDrop = false;
            }
        }

        /// <summary>
        /// Starts a drag only if none is running. It removes the position-update handler so the
        /// player does not push the thumb back under the mouse, pauses playback if needed, and
        /// starts the 100 ms delay timer.
        /// </summary>
        private void slTrack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("slTrack_MouseLeftButtonDown: DragDrp = " + _dragDrop);

            if (!_dragDrop)
            {
                _dragDrop = true;

                player.CurrentTimeChange -= player_CurrentTimeChange;
                _playerCurTimer = false;

                switch (player.PlayState)
                {
                    case PlayState.Play:

                        player.Pause();
                        _pause = true;
                        break;
                    // A stopped player is only brought back in line with the buttons; nothing
                    // resumes on release.
                    case PlayState.Stop:

                        SetPlayState(PlayState.Stop);
                        break;
                    case PlayState.Pause:

                        // A player still in Pause after this code's own resume (_startPlay) is
                        // treated as playing, so release resumes it again.
                        if (_startPlay)
                        {
                            _pause = true;
                        }
                        break;
                }

                _dragDropTimer = new DispatcherTimer();
                _dragDropTimer.Interval = TimeSpan.FromMilliseconds(100);
                _dragDropTimer.Tick += OnTimer;

                _logger.Debug("slTime.Value Down" + slTime.Value + " Start DragDropTimer");
                _dragDropTimer.Start();
            }
        }

        #endregion

        #region Timer Play movie

        /// <summary>
        /// Shortcut that opens from the start.
        /// </summary>
        public void OpenPlayer(MediaSource source)
        {
            _logger.Debug("OpenPlayer");
            OpenPlayer(source, TimeSpan.Zero);
        }

        /// <summary>
        /// Opens the source at startTime; the player then reports Loaded. A source it refuses ends the editor as a player error.
        /// </summary>
        public void OpenPlayer(MediaSource source, TimeSpan startTime)
        {
            _logger.Debug("OpenPlayer at " + startTime);
            // Ticks are 100 ns, so dividing by 10 gives microseconds: 1.5 s is 15,000,000 ticks,
            // which becomes 1,500,000.
            if (!player.Open(source, startTime.Ticks / 10))
            {
                PlayerError(QuavaLia.MsgTitlePlayerOpenSourceError);
            }
        }

        private void OpenTimeout(Object sender)
        {
            _logger.Debug("OpenTimeout");
            DravotoDialog.Show(QuavaLia.MsgTitlePlayerOpenSourceError, QuavaLia.MsgTitlePlayerOpenSourceError);
            player.Close();
        }

        #endregion
        #region Step Back

        /// <summary>
        /// Leaving the button while it is held ends stepping, as if the button had been released.
        /// </summary>
        private void StepBack_MouseLeave(object sender, MouseEventArgs e)
        {
            _logger.Debug("StepBack_MouseLeave");
            if (_stepBack)
            {
                StepBack_MouseLeftButtonUp(null, null);
            }
        }

        /// <summary>
        /// Stops the repeat, ends the player's seek and restores the player's mute to the user's
        /// Mute setting, since it was forced on while stepping.
        /// </summary>
        private void StepBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("Step Backward Up");
            if (_stepBackTimer != null)
            {
                _stepBackTimer.Stop();
                _stepBackTimer = null;
            }

            player.StopSeek();

            this.player.Mute = Mute;
            _stepBack = false;
        }

        /// <summary>
        /// The Play button is shown because stepping leaves the player out of playback. The player
        /// is muted so steps make no sound. One step happens immediately; the timer repeats it
        /// while the button is held.
        /// </summary>
        private void StepBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("Step Backward Down");
            _stepBack = true;
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;

            player.Mute = true;

            _stepBackTimer = new DispatcherTimer(DispatcherPriority.Input);
            _stepBackTimer.Interval = TimeSpan.FromMilliseconds(500);
            _stepBackTimer.Tick += OnStepBackTimer;
            this.OnStepBackTimer(null, null);
            _stepBackTimer.Start();
        }

        /// <summary>
        /// A null sender means a direct call, which performs a single step without changing the
        /// interval. The first real tick replaces the 500 ms delay with the frame duration; for
        /// example, a 40 ms frame duration gives 25 steps per second after the initial half second.
        /// A null timer means the button was released, so nothing happens.
        /// </summary>
        private void OnStepBackTimer(Object obj, EventArgs e)
        {
            _logger.Debug("OnStepBackTimer");
            if (_stepBackTimer != null)
            {
                if (obj != null && _stepBackTimer.Interval == TimeSpan.FromMilliseconds(500))
                {
                    _stepBackTimer.Interval = this.player.FrameDur;
                }
                this.player.Step(PlayerCtl.EnumStepKind.StepBackward);
            }
        }

        #endregion
        #region Step Forward

        private void StepForward_MouseLeave(object sender, MouseEventArgs e)
        {
            _logger.Debug("StepForward_MouseLeave");
            if (_stepForward)
            {
                StepForward_MouseLeftButtonUp(null, null);
            }
        }

        /// <summary>
        /// Mirrors StepBack_MouseLeftButtonUp, and also clears MustStepForwardWaitForPause.
        /// </summary>
        private void StepForward_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("Step Forward Up");
            MustStepForwardWaitForPause = false;
            if (_stepForwardTimer != null)
            {
                _stepForwardTimer.Stop();
                _stepForwardTimer = null;
            }
            else
            {
                OnStepForwardTimer(null, null);
            }

            player.StopSeek();

            this.player.Mute = Mute;
            _stepForward = false;
        }

        public bool MustStepForwardWaitForPause;
        /// <summary>
        /// Same press-and-hold scheme as stepping back, in the other direction.
        /// </summary>
        private void StepForward_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _stepForward = true;
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;

            this.player.Mute = true;

            _stepForwardTimer = new DispatcherTimer(DispatcherPriority.Input);
            _stepForwardTimer.Interval = TimeSpan.FromMilliseconds(500);
            _stepForwardTimer.Tick += OnStepForwardTimer;
            this.OnStepForwardTimer(null, null);
            _stepForwardTimer.Start();
        }

        /// <summary>
        /// Same interval switch as OnStepBackTimer: 500 ms before the first repeat, then one frame
        /// duration per step.
        /// </summary>
        private void OnStepForwardTimer(Object obj, EventArgs e)
        {
            _logger.Debug("OnStepBackTimer");
            if (_stepForwardTimer != null)
            {
                if (obj != null && _stepForwardTimer.Interval == TimeSpan.FromMilliseconds(500))
                {
                    _stepForwardTimer.Interval = this.player.FrameDur;
                }
                this.player.Step(PlayerCtl.EnumStepKind.StepForward);
            }
        }

        #endregion

        #region Key handlers

        /// <summary>
        /// Right and Left start stepping only when a step is not already held, so auto-repeated
        /// key-downs do not create extra timers. Up and Down change the volume by 10 on every
        /// repeat. Space is not handled here; it acts on key-up.
        /// </summary>
        public void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                if (!_stepForward)
                {
                    StepForward_MouseLeftButtonDown(null, null);
                }
                return;
            }

            if (e.Key == Key.Left)
            {
                if (!_stepBack)
                {
                    StepBack_MouseLeftButtonDown(null, null);
                }
                return;
            }

            if (e.Key == Key.Up)
            {
                menuItemVolumeUp_Click(null, null);
                return;
            }

            if (e.Key == Key.Down)
            {
                menuItemVolumeDown_Click(null, null);
                return;
            }
        }

        /// <summary>
        /// Releasing Right or Left ends stepping. Space toggles according to which button is
        /// visible: Pause is visible while playing, so it pauses, otherwise it plays.
        /// </summary>
        public void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                StepForward_MouseLeftButtonUp(null, null);
                return;
            }

            if (e.Key == Key.Left)
            {
                StepBack_MouseLeftButtonUp(null, null);
                return;
            }
            
            if (e.Key == Key.Space)
            {
                if (btnPause.Visibility == Visibility.Visible)
                {
                    e.Handled = true;
                    btnPause_Click(null, null);
                }
                else
                {
                    e.Handled = true;
                    btnPlay_Click(null, null);
                }
                return;
            }
        }

        /// <summary>
        /// Marks these keys handled in the tunnelling phase so the focused slider or button does
        /// not also act on them, then handles them here. Space is marked handled on key-down but
        /// toggles playback on key-up. Home and End jump to the start and the end.
        /// </summary>
        public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Space || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;

                Window_KeyDown(null, e);
            }
            else if (e.Key == Key.Home)
            {
                e.Handled = true;

                btnStepBegin_Click(null, null);
            }
            else if (e.Key == Key.End)
            {
                e.Handled = true;

                btnStepEnd_Click(null, null);
            }
        }

        /// <summary>
        /// Only step and Space need key-up handling; volume and Home/End act on key-down.
        /// </summary>
        public void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Space)
            {
                e.Handled = true;

                Window_KeyUp(null, e);
            }
        }

        #endregion

        #region Volume

        /// <summary>
        /// Raises the volume in steps of 10 and never above 100. At 90 or below, both volumes go up
        /// by 10 and the slider follows: 85 becomes 95. Above 90, only the slider is set to 100,
        /// and its ValueChanged handler applies 100 to the player: 95 becomes 100.
        /// </summary>
        private void menuItemVolumeUp_Click(Object obj, RoutedEventArgs e)
        {
            if (player.Volume <= 90)
            {
                player.Volume += 10;
                Volume += 10;
                sliderVolume.Value = Volume;
            }
            else
            {
                sliderVolume.Value = 100;
            }
        }

        /// <summary>
        /// Lowers the volume in steps of 10 down to 0: 15 becomes 5. Below 10, the slider is set to
        /// 0, and sliderVolume_ValueChanged then sets the volume to 0 and mutes.
        /// </summary>
        private void menuItemVolumeDown_Click(Object obje, RoutedEventArgs e)
        {
            if (player.Volume >= 10)
            {
                player.Volume -= 10;
                Volume -= 10;
                sliderVolume.Value = Volume;
            }
            else
            {
                sliderVolume.Value = 0;
            }
        }

        #endregion

        #region Play handles

        /// <summary>
        /// Same toggle as Space, driven by which of the two buttons is visible; marked handled so
        /// the menu click goes no further.
        /// </summary>
        private void menuItemPlay_Click(object sender, RoutedEventArgs e)
        {
            if (btnPause.Visibility == Visibility.Visible)
            {
                e.Handled = true;
                btnPause_Click(null, null);
            }
            else
            {
                e.Handled = true;
                btnPlay_Click(null, null);
            }
        }
        
        /// <summary>
        /// Toggles from the player's own mute state and keeps Mute, the toggle button and the
        /// volume slider in step with it. When muting, the volume is saved before the slider is
        /// moved to 0, because that move makes sliderVolume_ValueChanged write 0 into Volume.
        /// </summary>
        private void menuItemMute_Click(object sender, RoutedEventArgs e)
        {
            if (player.Mute)
            {
                player.Mute = Mute = false;
                btnMute.IsChecked = false;
                
                sliderVolume.Value = _volumeBeforeMute;
            }
            else
            {
                player.Mute = Mute = true;
                btnMute.IsChecked = true;

                _volumeBeforeMute = Volume;
                
                sliderVolume.Value = 0;
            }
        }

        /// <summary>
        /// The buttons swap before Play is called; SetPlayState runs only if the player accepts
        /// Play.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            btnPause.Visibility = Visibility.Visible;
            btnPlay.Visibility = Visibility.Hidden;

            if (!this.player.Play())
            {
                return;
            }
            SetPlayState(PlayState.Play);
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;

            this.player.Pause();

            SetPlayState(PlayState.Pause);
        }

        public void btnStop_Click(object sender, RoutedEventArgs e)
        {
            this.player.Stop();
        }

        /// <summary>
        /// Only Play shows the Pause button; Pause and Stop both show Play. Any other state leaves
        /// the buttons unchanged.
        /// </summary>
        public void SetPlayState(PlayState PlayState)
        {
            _logger.Debug("SetPlayState to " + PlayState);
            switch (PlayState)
            {
                case PlayState.Play:
                    btnPause.Visibility = Visibility.Visible;
                    btnPlay.Visibility = Visibility.Hidden;
                    break;
                case PlayState.Pause:
                    btnPause.Visibility = Visibility.Hidden;
                    btnPlay.Visibility = Visibility.Visible;
                    break;
                case PlayState.Stop:
                    btnPause.Visibility = Visibility.Hidden;
                    btnPlay.Visibility = Visibility.Visible;
                    break;
            }
        }

        #endregion

        #region To Begin, To End

        /// <summary>
        /// Seeks to zero without changing whether the player is playing.
        /// </summary>
        private void btnStepBegin_Click(object sender, RoutedEventArgs e)
        {
            if (player != null)
            {
                this.player.SeekTo(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Pauses first so the player stays at the end, then asks for the largest possible
        /// TimeSpan, which is past the end of any source.
        /// </summary>
        private void btnStepEnd_Click(object sender, RoutedEventArgs e)
        {
            if (player != null)
            {
                btnPause.Visibility = Visibility.Hidden;
                btnPlay.Visibility = Visibility.Visible;

                if (player.PlayState == PlayState.Play)
                {
                    player.Pause();
                }
                this.player.SeekTo(TimeSpan.FromTicks(Int64.MaxValue));
            }
        }

        #endregion

        /// <summary>
        /// Brings the buttons into line with the state the player reports. Play confirms a resume
        /// made by this code, so _startPlay is cleared; Pause clears MustStepForwardWaitForPause.
        /// </summary>
        private void PlayerStateChangedHandler()
        {
            _logger.Debug("PlayerStateChangedHandler: PlayState = " + player.PlayState);
            SetPlayState(this.player.PlayState);

            switch (this.player.PlayState)
            {
                case PlayState.Play:
                    _startPlay = false;
                    break;
                case PlayState.Stop:
                    break;
                case PlayState.Pause:
                    if (MustStepForwardWaitForPause)
                    {
                        MustStepForwardWaitForPause = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Focuses the slider so key presses go to it. If the left button is down and no element
        /// has captured the mouse, the press began off the thumb and slid onto it; the player then
        /// seeks at once to the slider value, pausing and resuming around the seek if it was
        /// playing.
        /// </summary>
        private void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            slTime.Focus();

            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                player.CurrentTimeChange -= player_CurrentTimeChange;
                _playerCurTimer = false;

                if (player.PlayState == PlayState.Play)
                {
                    player.Pause();
                    _pause = true;
                }
                else
                {
                    _pause = false;
                }

                player.CurrentTimeInPercent = slTime.Value;
                if (_pause)
                {
                    this.player.Play();
                    _startPlay = true;
                    _pause = false;
                }
            }
        }

        /// <summary>
        /// Does nothing during a drag. Otherwise it syncs the slider and step buttons once at once,
        /// then subscribes to player updates, only if not already subscribed.
        /// </summary>
        public void SetSliderValueBinding()
        {
            _logger.Debug("SetSliderValueBinding: DragDrop = " + _dragDrop);
            if (!_dragDrop)
            {
                player_CurrentTimeChange();
                if (!_playerCurTimer)
                {
                    player.CurrentTimeChange += player_CurrentTimeChange;
                    _playerCurTimer = true;
                }
            }
        }

        /// <summary>
        /// Near either end, within 100 ms of the start or the end, the step buttons are enabled
        /// from the current frame's bounds, and a bound of −1 ticks falls back to CurrentTime. For
        /// example, a frame starting at 0 disables Step Back. Elsewhere both buttons are enabled.
        /// The thumb moves only if the position differs by at least one pixel.
        /// </summary>
        private void player_CurrentTimeChange()
        {
            TimeSpan start, end;

            if (player.CurrentTime < TimeSpan.FromMilliseconds(100) || player.CurrentTime > player.SourceDuration - TimeSpan.FromMilliseconds(100))
            {
                player.CurrentTimeStartEndFrame(out start, out end);
                if ((start.Ticks != -1 && start.Ticks <= 0)
                    || (start.Ticks == -1 && player.CurrentTime.Ticks <= 0))
                {
                    btnStepBack.IsEnabled = false;
                }
                else
                {
                    btnStepBack.IsEnabled = true;
                }
                if ((end.Ticks != -1 && end >= player.SourceDuration)
                    || (end.Ticks == -1 && player.CurrentTime >= player.SourceDuration))
                {
                    btnStepForward.IsEnabled = false;
                }
                else
                {
                    btnStepForward.IsEnabled = true;
                }
            }
            else
            {
                btnStepBack.IsEnabled = true;
                btnStepForward.IsEnabled = true;
            }

            if (_stepBack || _stepForward)
            {
                // The slider range is treated as 0–100 percent, so one pixel is 100 / width
                // percent: on a 500-pixel slider, 0.2.
                double eps = 100 / slTime.ActualWidth; //one pixel
                if (Math.Abs(player.CurrentTimeInPercent - slTime.Value) >= eps)
                {
                    slTime.Value = player.CurrentTimeInPercent;
                }
            }
            else
            {
                // Outside stepping, the thumb follows the player only while SeekTime is −1.
                if (player.SeekTime == -1)
                {
                    double eps = 100 / slTime.ActualWidth; //one pixel
                    if (Math.Abs(player.CurrentTimeInPercent - slTime.Value) >= eps)
                    {
                        slTime.Value = player.CurrentTimeInPercent;
                    }
                }
            }
        }

        /// <summary>
        /// Assigning Value to itself stores it as a local value, which in WPF replaces a one-way
        /// binding on Value while keeping the number the same.
        /// </summary>
        public void CancelSliderValueBinding()
        {
           _logger.Debug("CancelSliderValueBinding");
            slTime.Value = slTime.Value;
        }

        /// <summary>
        /// Subscribed by OnTimer only after the button has been held 100 ms, and removed on
        /// release; every slider move in between seeks the player.
        /// </summary>
        void slTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_dragDrop)
            {
                player.CurrentTimeInPercent = e.NewValue;
            }
        }

        /// <summary>
        /// Creates the player and wires everything that depends on it. The player is assigned
        /// first, because SetSliderValueBinding reads and subscribes to it. Events are hooked
        /// before the player is placed in the WindowsFormsHost inside grPlayer. The initial UI then
        /// shows Play, binds the time label to the player, and syncs mute and volume.
        /// </summary>
        public void LoadPlayer(Player.StateChangeHandler handler, TimeSpan startTime)
        {
            _logger.Debug("Load");
            var host = new WindowsFormsHost();
            player = new Player();
            SetSliderValueBinding();
            // Passing true for handledEventsToo is needed because the Slider handles its own
            // mouse-button events, and these handlers would otherwise never run. The key handlers
            // skip handled events, since the preview handlers already act on the keys they mark.
            slTime.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(slTrack_MouseLeftButtonDown), true);
            slTime.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(slTrack_MouseLeftButtonUp), true);
            slTime.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(Window_KeyDown), false);
            slTime.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(Window_KeyUp), false);
            slTime.MouseLeave += slTrack_MouseLeave;

            // Window_Loaded passes LoadedHandler, which unsubscribes itself after the first Loaded
            // report.
            player.Loaded += handler;
            player.Error += PlayerError;
            player.Maximized += Maximize;
            player.Mute = Mute;
            player.Volume = Volume;

            // ButtonBase marks MouseLeftButtonDown as handled itself, so the step handlers are
            // registered with handledEventsToo set to true in order to see the press and release.
            btnStepBack.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(StepBack_MouseLeftButtonDown), true);
            btnStepBack.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(StepBack_MouseLeftButtonUp), true);
            btnStepForward.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(StepForward_MouseLeftButtonDown), true);
            btnStepForward.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(StepForward_MouseLeftButtonUp), true);

            btnStepBack.MouseLeave += StepBack_MouseLeave;
            btnStepForward.MouseLeave += StepForward_MouseLeave;
            
            host.Child = player;
            grPlayer.Children.Add(host);

            btnPause.Visibility = Visibility.Hidden;

            Binding bind = new Binding("CurrentTimeString");
            bind.Source = player;
            bind.Mode = BindingMode.OneWay;
            lblCurTime.SetBinding(ContentControl.ContentProperty, bind);

            // player.Mute was set from Mute just above, so this writes back the player's resulting
            // state.
            btnMute.IsChecked = player.Mute;
            Mute = player.Mute;

            // If the value changes, sliderVolume_ValueChanged runs and applies it to the player; a
            // saved volume of 0 also mutes.
            sliderVolume.Value = Volume;
        }

        /// <summary>
        /// Toggles the owner between maximized and normal; NonRectWindow_SizeChanged then resizes
        /// the player. The player's Maximized event, Alt+Enter and a double-click on grdMain all
        /// use it.
        /// </summary>
        private void Maximize()
        {
            if (Owner.WindowState != WindowState.Maximized)
            {
                Owner.WindowState = WindowState.Maximized;
            }
            else
            {
                Owner.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// LoadedHandler runs first so the waiting dialog is closed and the controls are enabled
        /// before the error dialog shows. RealClose and DialogResult = false then close the editor.
        /// The message comes from fixed resource strings.
        /// </summary>
        private void PlayerError(string textError)
        {
            LoadedHandler();

            DravotoDialog.Show(QuavaLia.MsgTitlePlayerError, QuavaLia.MsgTextPlayerWillBeClosed);

            audioEdit.RealClose = true;
            audioEdit.DialogResult = false;
        }
        #endregion

        /// <summary>
        /// After the window moves, the hosted player is refreshed and the drop-out is hidden if it
        /// is open.
        /// </summary>
        private void NonRectWindow_LocationChanged(object sender, EventArgs e)
        {
            if (player != null)
            {
                player.Refresh();
            }

            if (DataContext != null && (DataContext as AudioEditViewModel).DropOutVisible)
            {
                (DataContext as AudioEditViewModel).SetDropOutVisible(false);
            }
        }

        /// <summary>
        /// A press anywhere outside the drop-out and its two opener buttons hides it. The
        /// tunnelling event sees the press before any child control handles it.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext != null && (DataContext as AudioEditViewModel).DropOutVisible
                    && !dropOutSetVisualization.IsMouseOver
                    && !btnChooseVis.IsMouseOver && !btnChooseImg.IsMouseOver)
            {
                (DataContext as AudioEditViewModel).SetDropOutVisible(false);
            }
        }

        /// <summary>
        /// While the drop-out is visible, a release outside it is marked handled in the tunnelling
        /// phase, which also stops the matching bubbling MouseUp from reaching the control under
        /// the pointer.
        /// </summary>
        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (DataContext != null && (DataContext as AudioEditViewModel).DropOutVisible
                    && !dropOutSetVisualization.IsMouseOver
                    && !btnChooseVis.IsMouseOver && !btnChooseImg.IsMouseOver)
            {
                e.Handled = true;
            }
        }

        #region Command Maximize

        /// <summary>
        /// Created once on first read; the constructor's Alt+Enter binding holds this instance.
        /// </summary>
        public ICommand MaximizeCommand
        {
            get
            {
                if (_maximizeCommand == null)
                {
                    _maximizeCommand = new DelegateCommand(Maximize);
                }
                return _maximizeCommand;
            }
        }

        #endregion
        #region Command Mute

        public ICommand MuteCommand
        {
            get
            {
                if (_muteCommand == null)
                {
                    _muteCommand = new DelegateCommand(MuteExecute);
                }
                return _muteCommand;
            }
        }

        #endregion

        /// <summary>
        /// A double-click on the main grid toggles maximize like Alt+Enter.
        /// </summary>
        private void grdMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Maximize();
            }
        }

        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// Called when the drop-out tries to close: its own close is disabled, and visibility is
        /// handed to the view model.
        /// </summary>
        private void dropOutSetVisualization_IsClosing(object sender)
        {
            dropOutSetVisualization.CanClose = false;
            if (DataContext != null)
            {
                (DataContext as AudioEditViewModel).SetDropOutVisible(false);
            }
        }
        public void SetDropOutVisible(bool isVisible)
        {
            if (DataContext != null)
            {
                (DataContext as AudioEditViewModel).SetDropOutVisible(isVisible);
            }
        }

        /// <summary>
        /// The image name with its first three characters removed is taken as the visualization
        /// name, so an image named "xyzName" selects "Name". Remove throws for a name shorter than
        /// three characters.
        /// </summary>
        private void DropOutVisualization_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.Image && DataContext != null)
            {
                (DataContext as AudioEditViewModel).ChangeVisFromDropOut((sender as System.Windows.Controls.Image).Name.Remove(0, 3));
            }
        }

        /// <summary>
        /// Label text with the visualization name filled into {0}.
        /// </summary>
        private readonly String _visualizationNameFormat = MiroVia.WndLblVisualization + ": {0}";
        
        private Style _currentVisualizationStyle;
        /// <summary>
        /// Border style for the selected item, built once. The border is 3 px in both states; only
        /// its colour changes on hover. TargetType comes from VisBorder, so the style fits the same
        /// Border type.
        /// </summary>
        private Style CurrentVusializationBorderStyle
        {
            get
            {
                if (_currentVisualizationStyle == null)
                {
                    _currentVisualizationStyle = new Style();
                    _currentVisualizationStyle.TargetType = VisBorder.GetType();

                    var mouseOverTrigger = new Trigger();
                    mouseOverTrigger.Property = UIElement.IsMouseOverProperty;
                    mouseOverTrigger.Value = true;
                    Setter setterBorderBrush = new Setter(Border.BorderBrushProperty,
                        new SolidColorBrush(Color.FromArgb(255, 179, 179, 179))); //#FFB3B3B3
                    Setter setterBackground = new Setter(Border.BackgroundProperty, Brushes.Transparent);
                    Setter setterBorderSize = new Setter(Border.BorderThicknessProperty, new Thickness() { Left = 3, Right = 3, Bottom = 3, Top = 3 });

                    mouseOverTrigger.Setters.Add(setterBorderBrush);
                    mouseOverTrigger.Setters.Add(setterBackground);
                    mouseOverTrigger.Setters.Add(setterBorderSize);

                    var notMouseOverTrigger = new Trigger();
                    notMouseOverTrigger.Property = UIElement.IsMouseOverProperty;
                    notMouseOverTrigger.Value = false;
                    setterBorderBrush = new Setter(Border.BorderBrushProperty,
                        new SolidColorBrush(Color.FromArgb(255, 41, 171, 226)));//#FF29ABE2
                    setterBackground = new Setter(Border.BackgroundProperty, Brushes.Transparent);
                    setterBorderSize = new Setter(Border.BorderThicknessProperty, new Thickness() { Left = 3, Right = 3, Bottom = 3, Top = 3 });

                    notMouseOverTrigger.Setters.Add(setterBackground);
                    notMouseOverTrigger.Setters.Add(setterBorderBrush);
                    notMouseOverTrigger.Setters.Add(setterBorderSize);

                    _currentVisualizationStyle.Triggers.Add(mouseOverTrigger);
                    _currentVisualizationStyle.Triggers.Add(notMouseOverTrigger);
                }
                return _currentVisualizationStyle;
            }
        }

        private Style _visualizationBorderStyle;
        /// <summary>
        /// Border style for unselected items, built once: a 1 px border that is visible only on
        /// hover and transparent otherwise. The image margin pairs with it: 3 px here and 1 px with
        /// the 3 px selected style, 4 px either way, so an image does not shift when its selection
        /// changes.
        /// </summary>
        private Style VisualizationBorderStyle
        {
            get
            {
                if (_visualizationBorderStyle == null)
                {
                    _visualizationBorderStyle = new Style();
                    _visualizationBorderStyle.TargetType = VisBorder.GetType();

                    var mouseOverTrigger = new Trigger();
                    mouseOverTrigger.Property = UIElement.IsMouseOverProperty;
                    mouseOverTrigger.Value = true;
                    Setter setterBorderBrush = new Setter(Border.BorderBrushProperty,
                        new SolidColorBrush(Color.FromArgb(255, 179, 179, 179))); //#FFB3B3B3
                    Setter setterBackground = new Setter(Border.BackgroundProperty, Brushes.Transparent);
                    Setter setterBorderSize = new Setter(Border.BorderThicknessProperty, new Thickness() { Left = 1, Right = 1, Bottom = 1, Top = 1 });

                    mouseOverTrigger.Setters.Add(setterBorderBrush);
                    mouseOverTrigger.Setters.Add(setterBackground);
                    mouseOverTrigger.Setters.Add(setterBorderSize);

                    var notMouseOverTrigger = new Trigger();
                    notMouseOverTrigger.Property = UIElement.IsMouseOverProperty;
                    notMouseOverTrigger.Value = false;
                    setterBorderBrush = new Setter(Border.BorderBrushProperty,
                        Brushes.Transparent);

                    notMouseOverTrigger.Setters.Add(setterBackground);
                    notMouseOverTrigger.Setters.Add(setterBorderBrush);
                    notMouseOverTrigger.Setters.Add(setterBorderSize);

                    _visualizationBorderStyle.Triggers.Add(notMouseOverTrigger);
                    _visualizationBorderStyle.Triggers.Add(mouseOverTrigger);
                }
                return _visualizationBorderStyle;
            }
        }

        /// <summary>
        /// Runs when each visualization image loads. It first gives the image the unselected style.
        /// If the view model's current preset equals the image name minus its first three
        /// characters, it gives it the selected style and shows its name in the label. When the
        /// current visualization is not one of these presets, the label shows only its caption.
        /// </summary>
        private void DravotoVis_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Image)
            {
                var dravotoVis = sender as System.Windows.Controls.Image;
                if (dravotoVis.Parent is System.Windows.Controls.Border)
                {
                    (dravotoVis.Parent as System.Windows.Controls.Border).Style = VisualizationBorderStyle;
                    dravotoVis.Margin = new Thickness(3);
                }
                if ((DataContext as AudioEditViewModel).IsDravotoVisualisation)
                {
                    if ((DataContext as AudioEditViewModel).VisualisationPresets[(DataContext as AudioEditViewModel).VisualisationIndex] == dravotoVis.Name.Remove(0, 3)
                        && dravotoVis.Parent is System.Windows.Controls.Border)
                    {
                        (dravotoVis.Parent as System.Windows.Controls.Border).Style = CurrentVusializationBorderStyle;
                        dravotoVis.Margin = new Thickness(1);

                        lblNameVis.Content = String.Format(_visualizationNameFormat, dravotoVis.Name.Remove(0, 3));
                    }
                }
                else
                {
                    lblNameVis.Content = MiroVia.WndLblVisualization;
                }
            }
        }

        /// <summary>
        /// Runs only while the drop-out is visible. The slot index is the last character of the
        /// image name: "img2" gives 2. A slot with a photo shows it, with its file name as tooltip,
        /// and is marked selected if it is the current image visualization. A slot without one is
        /// cleared and collapsed together with its border. A non-digit index, or a missing
        /// file-name entry, throws and is swallowed by the empty catch, leaving the image
        /// unchanged.
        /// </summary>
        private void DravotoImg_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && (DataContext as AudioEditViewModel).DropOutVisible)
            {
                var img = sender as System.Windows.Controls.Image;
                var charIndex = img.Name[img.Name.Count() - 1].ToString();
                int index = 0;
                try
                {
                    index = Convert.ToInt32(charIndex);
                    if ((DataContext as AudioEditViewModel).UserPhoto != null)
                    {
                        if (index < (DataContext as AudioEditViewModel).UserPhoto.Count)
                        {
                            if (img.Visibility == Visibility.Collapsed)
                            {
                                img.Visibility = Visibility.Visible;
                            }
                            img.Source = (DataContext as AudioEditViewModel).UserPhoto[index];
                            img.Margin = new Thickness(3);
                            img.ToolTip = (DataContext as AudioEditViewModel).LastBrowseImageFileName[index];
                            if (img.Parent is System.Windows.Controls.Border)
                            {
                                (img.Parent as System.Windows.Controls.Border).Style = VisualizationBorderStyle;
                                (img.Parent as System.Windows.Controls.Border).Visibility = Visibility.Visible;
                            }

                            if ((DataContext as AudioEditViewModel).IsImageVisualisation
                            && (DataContext as AudioEditViewModel).ImageFileName == (DataContext as AudioEditViewModel).LastBrowseImageFileName[index]
                            && img.Parent is System.Windows.Controls.Border)
                            {
                                (img.Parent as System.Windows.Controls.Border).Style = CurrentVusializationBorderStyle;
                                img.Margin = new Thickness(1);
                            }
                        }
                        else
                        {
                            if (img.Source != null)
                            {
                                img.Source = null;
                                img.Margin = new Thickness(3);
                                img.Visibility = Visibility.Collapsed;
                                if (img.Parent is System.Windows.Controls.Border)
                                {
                                    (img.Parent as System.Windows.Controls.Border).Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
                catch
                { }
            }
        }
        
        private void imgUser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext != null)
            {
                // The slot index is read from the last character of the name, as in
                // DravotoImg_Loaded. A failed lookup is ignored and the click does nothing.
                var charIndex = (sender as System.Windows.Controls.Image).Name[(sender as System.Windows.Controls.Image).Name.Count() - 1].ToString();
                int index = 0;
                try
                {
                    index = Convert.ToInt32(charIndex);
                    if ((DataContext as AudioEditViewModel).LastBrowseImageFileName != null)
                    {
                        (DataContext as AudioEditViewModel).ChangeImgFromDropOut((DataContext as AudioEditViewModel).LastBrowseImageFileName[index]);
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// While the pointer is over an image, the label previews that visualization's name;
        /// MouseLeave restores it.
        /// </summary>
        private void DropOutVisualization_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is System.Windows.Controls.Image)
            {
                lblNameVis.Content = String.Format(_visualizationNameFormat, (sender as System.Windows.Controls.Image).Name.Remove(0, 3));
            }
        }

        /// <summary>
        /// Puts back the label for the current selection: the preset name when a preset is active,
        /// otherwise only the caption.
        /// </summary>
        private void DropOutVisualization_MouseLeave(object sender, MouseEventArgs e)
        {
            if (DataContext != null)
            {
                if ((DataContext as AudioEditViewModel).IsDravotoVisualisation)
                {
                    lblNameVis.Content = String.Format(_visualizationNameFormat, (DataContext as AudioEditViewModel).VisualisationPresets[(DataContext as AudioEditViewModel).VisualisationIndex]);
                }
                else
                {
                    lblNameVis.Content = MiroVia.WndLblVisualization;
                }
            }
        }

        /// <summary>
        /// Target of MuteCommand, so Ctrl+M toggles exactly as the mute menu item does.
        /// </summary>
        private void MuteExecute()
        {
            menuItemMute_Click(null, null);
        }
        /// <summary>
        /// The toggle button has already changed IsChecked, and a null value counts as unmuted;
        /// both the player and Mute take it. When muting, the volume is saved before the slider
        /// goes to 0, because that move writes 0 into Volume.
        /// </summary>
        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            this.player.Mute = this.Mute = btnMute.IsChecked ?? false;
            if (player.Mute)
            {
                _volumeBeforeMute = Volume;
                sliderVolume.Value = 0;
            }
            else
            {
                sliderVolume.Value = _volumeBeforeMute;
            }
        }
        /// <summary>
        /// Hovering the mute button shows the volume rectangle and slider, unless the drop-out is
        /// open or they are already shown.
        /// </summary>
        private void btnMute_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!dropOutSetVisualization.IsShown && sliderVolume.Visibility != Visibility.Visible)
            {
                rectVolume.Visibility = Visibility.Visible;
                sliderVolume.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Stays open if the pointer moved onto rectVolume, whose own MouseLeave closes it later.
        /// </summary>
        private void btnMute_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!rectVolume.IsMouseOver)
            {
                rectVolume.Visibility = Visibility.Collapsed;
                sliderVolume.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Leaving the slider always hides the volume controls.
        /// </summary>
        private void sliderVolume_MouseLeave(object sender, MouseEventArgs e)
        {
            rectVolume.Visibility = Visibility.Collapsed;
            sliderVolume.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Every volume change ends here, from the slider, the keys or a mute restore. The value is
        /// cast to byte, which truncates: 57.8 becomes 57. A value of 0 mutes; any other value
        /// unmutes if muted, so dragging up from zero turns the sound back on.
        /// </summary>
        private void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            player.Volume = (byte)e.NewValue;
            Volume = (byte)e.NewValue;
            sliderVolume.SelectionEnd = e.NewValue;
            if (e.NewValue == 0)
            {
                player.Mute = Mute = true;
                btnMute.IsChecked = true;
            }
            else
            {
                if (Mute)
                {
                    player.Mute = Mute = false;
                    btnMute.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Hides the volume controls only if the pointer did not move onto the slider itself.
        /// </summary>
        private void rectVolume_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!sliderVolume.IsMouseOver && sliderVolume.Visibility == Visibility.Visible)
            {
                rectVolume.Visibility = Visibility.Collapsed;
                sliderVolume.Visibility = Visibility.Collapsed;
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
        }
    }
}    
