/*
 * Hosts a media player inside a WPF view and connects its transport buttons, time slider, volume
 * controls, cut buttons and keyboard shortcuts to it. Settings such as volume, mute, audio index,
 * start time and the player itself are kept on the owning VideoEditView. On Loaded, LoadPlayer
 * builds the player inside a WindowsFormsHost and subscribes the handlers. A 10 ms timer then
 * waits for IsSourceReadyToOpen before OpenPlayer opens the source, and the player's Loaded event
 * enables the main grid and dismisses the waiting dialog shown on ContentRendered. The time slider
 * follows the player through CurrentTimeChange, except during a drag, when slider values are
 * pushed to the player instead; seeks disable the editing controls through SeekStatusChange.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Common;
using Dravoto.CustomControls;
using FMMediaSourceLib;
using Dravoto.Themes;
using NLog;
using PlayerLib;
using System.Windows.Media;
using VideoConverter.Commands;
using VideoConverter.Tools;
using VideoConverter.ViewModels.EditViewModels;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Cursor = System.Windows.Input.Cursor;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using ContextMenu = System.Windows.Controls.ContextMenu;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
#endregion

namespace VideoConverter.Views
{
    public partial class VideoEditViewManage
    {
        #region Static Fields

        /// <summary>
        /// Shared by all instances; the handlers write their Debug trace through it.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        /// <summary>
        /// Thumb of the slider's PART_Track, looked up in the constructor so that a press landing
        /// on the thumb can seek at once in thumb_MouseEnter.
        /// </summary>
        private Thumb thumb;
        public VideoEditView videoEdit;
        /// <summary>
        /// Ticks every 10 ms after Window_Loaded until IsSourceReadyToOpen is set, then stops
        /// itself and opens the source.
        /// </summary>
        private DispatcherTimer _timerLoaded;
        /// <summary>
        /// Modal waiting dialog shown over the player area until the player reports Loaded; its
        /// Closing is vetoed until LoadedHandler removes the veto.
        /// </summary>
        private AnalogWaitingInstance _analogWaiting;
        /// <summary>
        /// True while the waiting dialog is up; LoadedHandler clears it so the dialog is closed at
        /// most once.
        /// </summary>
        private bool _isAnalogWaitingShow;
        /// <summary>
        /// Restarted on every size change and fires 100 ms after the last one, so playback paused
        /// for a resize resumes only after resizing settles.
        /// </summary>
        private readonly DispatcherTimer _resizeTimer;
        /// <summary>
        /// Set when a resize paused playing video; ResizingDone resumes play and clears it.
        /// </summary>
        private bool _afterResizePlay;
        /// <summary>
        /// Created on each press on the time slider. Its first tick, after 100 ms, switches it to
        /// 40 ms and subscribes slTime_ValueChanged, so a short click does not stream values to the
        /// player.
        /// </summary>
        private DispatcherTimer _dragDropTimer;
        /// <summary>
        /// True between a left press on the time slider and its release or mouse leave; while set,
        /// the slider drives the player instead of following it.
        /// </summary>
        private volatile bool _dragDrop;
        /// <summary>
        /// Records that a seek gesture paused playing video, so the release resumes play.
        /// </summary>
        private volatile bool _pause;
        /// <summary>
        /// Set when a seek gesture resumes play and cleared when the player reports Play. A new
        /// press that finds the player paused with this still set treats playback as running and
        /// resumes it again on release.
        /// </summary>
        private bool _startPlay;
        /// <summary>
        /// Repeat timer for holding step back: the first repeat comes after 500 ms, later ones
        /// every frame duration.
        /// </summary>
        private DispatcherTimer _stepBackTimer;
        private DispatcherTimer _stepForwardTimer;
        /// <summary>
        /// True while step back is held by mouse or the Left key; lets Window_KeyDown ignore key
        /// auto-repeat and lets MouseLeave end the hold.
        /// </summary>
        private bool _stepBack;
        private bool _stepForward;
        /// <summary>
        /// This class only ever clears it, on step-forward release and when the player reports
        /// Pause.
        /// </summary>
        public bool MustStepForwardWaitForPause;
        /// <summary>
        /// Tracks whether player_CurrentTimeChange is subscribed to player.CurrentTimeChange, so
        /// SetSliderValueBinding adds it at most once.
        /// </summary>
        private bool _playerCurTimer;
        /// <summary>
        /// Carries the player control inside grPlayer; created in LoadPlayer.
        /// </summary>
        public WindowsFormsHost host;
        /// <summary>
        /// Volume saved when muting and given back to the volume slider when unmuting.
        /// </summary>
        private byte _volumeBeforeMute;

        #endregion

        #region Public Properties

        /// <summary>
        /// Percent of the 0 to 100 time slider covered by one device-independent pixel; e.g. a
        /// width of 400 gives 0.25. Before layout the width is 0 and the getter returns 0.
        /// </summary>
        public double SliderStep
        {
            get
            {
                if (slTime.ActualWidth != 0)
                {
                    return 100 / slTime.ActualWidth;
                }
                return 0;
            }
            set { SliderStep = value; }
        }

        /// <summary>
        /// Position at which the source is opened; stored on the VideoEditView and read by
        /// Window_Loaded and timer_loaded_Tick.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return videoEdit.StartTime; }
            set { videoEdit.StartTime = value; }
        }

        /// <summary>
        /// Counts scene-search start clicks since the context menu last opened.
        /// </summary>
        public int SearchCount { get; private set; }

        /// <summary>
        /// Cut model taken from DataContext; the cast throws if DataContext holds another type.
        /// </summary>
        private VideoEditViewModel Editor
        {
            get { return (VideoEditViewModel)DataContext; }
        }




        #endregion

        #region Delegates

        public delegate void SizeChangedDelegate(double width, double height);

        #endregion

        #region IsPlayerLoaded

        //Switches to true when the player's Loaded event fires.
        private bool _isPlayerLoaded;
        /// <summary>
        /// Polled by timer_loaded_Tick on the UI thread; nothing in this class sets it, and
        /// volatile makes a write from another thread visible to that poll.
        /// </summary>
        public volatile bool IsSourceReadyToOpen;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the view for an existing VideoEditView, which must be passed before anything here
        /// reads player, Source or the settings forwarded to it.
        /// </summary>
        public VideoEditViewManage(VideoEditView _videoEdit)
        {
            InitializeComponent();

            videoEdit = _videoEdit;

            lblCurTime.Content = "00:00:00"; //by default to avoid 02:00:00 (new TimeSpan(2,0,0,0); value)

            _resizeTimer = new DispatcherTimer();
            _resizeTimer.Interval = TimeSpan.FromMilliseconds(100);
            _resizeTimer.Tick += ResizingDone;

            // Forces the template to exist now; without it FindName finds no PART_Track, the cast
            // gives null and reading Thumb throws.
            slTime.ApplyTemplate();
            thumb = (slTime.Template.FindName("PART_Track", slTime) as Track).Thumb;
            thumb.MouseEnter += thumb_MouseEnter;

            //Maximize
            KeyBinding maximizeKeyBinding = new KeyBinding(MaximizeCommand, Key.Return, ModifierKeys.Alt);
            // The same KeyBinding is added to both collections so Alt+Enter fires from this view
            // and from the VideoEditView; Ctrl+M below works the same way.
            InputBindings.Add(maximizeKeyBinding);
            videoEdit.InputBindings.Add(maximizeKeyBinding);

            //Mute
            KeyBinding muteKeyBinding = new KeyBinding(MuteCommand, Key.M, ModifierKeys.Control);
            InputBindings.Add(muteKeyBinding);
            videoEdit.InputBindings.Add(muteKeyBinding);

            // Tooltips name the shortcuts that Window_PreviewKeyDown, Window_KeyUp and the key
            // bindings handle.
            btnDelete.ToolTip = MiroVia.WndMnCutSelection + " (Ctrl+Del)";
            btnEndCut.ToolTip = MiroVia.WndMnEndCut + " (Ctrl+R)";
            btnMute.ToolTip = QuavaLia.WndMnMute + " (Ctrl+M)";
            btnPause.ToolTip = QuavaLia.WndMnPlayPause + " (Space)";
            btnPlay.ToolTip = QuavaLia.WndMnPlayPause + " (Space)";
            btnStartCut.ToolTip = MiroVia.WndMnStartCut + " (Ctrl+L)";
        }



        #endregion

        #region Handling player loaded events
        /// <summary>
        /// Handler for player loaded event.
        /// </summary>
        private void LoadedHandler()
        {
            _logger.Debug("LoadHandler");
            // Marks the player as loaded so Window_ContentRendered skips the waiting dialog if it
            // runs later. PlayerError also calls this method, relying on it to close the dialog
            // and enable the grid before the error box.
            _isPlayerLoaded = true;

            // -1 means no audio track was chosen; any other index is cast to a byte, so values
            // above 255 wrap.
            if (AudioIndex != -1)
                player.SetAudio((byte)AudioIndex);

            // Unsubscribing makes the handler run once for this player even if Loaded is raised
            // again.
            player.Loaded -= LoadedHandler;
            ChangeState(true);
            if (_analogWaiting != null)
            {
                // Removing the Closing veto first is what lets the dialog really close; setting
                // DialogResult then ends the modal ShowDialog call still waiting in
                // Window_ContentRendered.
                _analogWaiting.Closing -= _AnalogWaiting_Closing;
                if (_isAnalogWaitingShow)
                {
                    _analogWaiting.DialogResult = true;
                    _isAnalogWaitingShow = false;
                    _analogWaiting.AnimatedClose();
                }
            }
            // need to assure that focus is in DirectShowPlayer. else it would break on KeyDown of player.
            Focus();
        }

        /// <summary>
        /// Enables or disables the whole control grid; called only with true here, once the player
        /// is loaded.
        /// </summary>
        private void ChangeState(bool enable)
        {
            _logger.Debug("ChangeState to " + enable);
            grdMain.IsEnabled = enable;
        }
        #endregion

        #region Обработчики событий

        #region Common
        /// <summary>
        /// control local-loaded event
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _logger.Debug("Window_Loaded");
            _timerLoaded = new DispatcherTimer();
            _timerLoaded.Interval = new TimeSpan(0, 0, 0, 0, 10);
            _timerLoaded.Tick += timer_loaded_Tick;
            // LoadPlayer runs before the timer starts, so the player exists and Loaded is
            // subscribed before any Open call.
            LoadPlayer(LoadedHandler, StartTime);
            _timerLoaded.Start();
        }

        private void timer_loaded_Tick(object sender, EventArgs e)
        {
            // Keeps ticking every 10 ms until the source is ready; stopping the timer below makes
            // the open happen once.
            if(!IsSourceReadyToOpen)
            {
                return;
            }
            if (_timerLoaded != null)
            {
                _timerLoaded.Stop();
            }

            if (Source != null)
            {
                OpenPlayer(Source, StartTime);
            }
            // Closing of the player, including its self-close after an error, is forwarded to the
            // owning view's DelayedClose.
            player.Closed += videoEdit.DelayedClose;
        }

        /// <summary>
        /// Equivalent on Window.ContentRendered. It tells about full load until Window.Loaded.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // ShowDialog blocks this handler until LoadedHandler sets DialogResult on the dialog.
            if (!_isPlayerLoaded)
            {
                _analogWaiting = new AnalogWaitingInstance();
                ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");
                _analogWaiting.InitializeStyle();
                _analogWaiting.Text = QuavaLia.InitializingDots;
                _analogWaiting.ShowInTaskbar = false;
                _analogWaiting.Owner = this;
                // CanCancel false and the Closing veto together keep the user from dismissing the
                // dialog.
                _analogWaiting.CanCancel = false;
                _analogWaiting.Background = Brushes.Black;
                _analogWaiting.Closing += _AnalogWaiting_Closing;
                _analogWaiting.AllowsHideAnimation = false;
                _analogWaiting.AllowsShowAnimation = false;
                _analogWaiting.WindowStartupLocation = WindowStartupLocation.Manual;

                // Centres the dialog on grPlayer. Left is the converted point plus pt.X plus half
                // the player width minus half the dialog width; e.g. a 640-wide player and a
                // 200-wide dialog add 320 - 100 = 220, and Top is computed the same way from the
                // heights.
                Point pt = grPlayer.TranslatePoint(new Point(), this);
                Point size = new Point(grPlayer.ActualWidth, grPlayer.ActualHeight);
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                // Without a window handle the dialog is not shown at all.
                if (source == null)
                {
                    return;
                }
                var point = new Win32.POINT(pt);
                Win32.ClientToScreenWithDPI(source.Handle, ref point);
                _analogWaiting.Left = point.X + pt.X + size.X/2 - _analogWaiting.Width/2;
                _analogWaiting.Top = point.Y + pt.Y + size.Y/2 - _analogWaiting.Height/2;

                _isAnalogWaitingShow = true;
                _analogWaiting.ShowDialog();
            }
        }

        /// <summary>
        /// Vetoes every close attempt until LoadedHandler unsubscribes it.
        /// </summary>
        private static void _AnalogWaiting_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// The close is cancelled; the owning VideoEditView gets focus and DialogResult false
        /// instead, leaving the real close to it.
        /// </summary>
        private void NonRectWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            videoEdit.Focus();
            videoEdit.DialogResult = false;
        }

        /// <summary>
        /// Window resize operations after timer event
        /// </summary>
        private void ResizingDone(object sender, EventArgs e)
        {
            // Stops itself so play resumes once per burst of size changes.
            _resizeTimer.Stop();
            if (_afterResizePlay)// if playback was paused for resizing, resume it
            {
                player.Play();
                _afterResizePlay = false;
            }
        }

        /// <summary>
        /// A new timer counter is being created. If window haven't changed this size during timer count, its player gets her new size.
        /// </summary>
        private void NonRectWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Maximized size changes skip the pause. Every other change restarts the 100 ms
            // countdown, so a drag through many sizes pauses once and resumes 100 ms after the
            // last one.
            if (WindowState == WindowState.Maximized) return;
            
            _resizeTimer.Stop();
            if (player != null)
            {
                if (player.PlayState == PlayState.Play) // if we are in play mode, we need to pause while resizing
                {
                    _afterResizePlay = true;
                    player.Pause();
                }

                _resizeTimer.Start();
            }
        }

        /// <summary>
        /// Toggles the VideoEditView between maximized and normal, judged by Owner's state; reached
        /// from Alt+Enter, the player's Maximized event and a double click on grdMain.
        /// </summary>
        private void Maximize()
        {
            if (Owner.WindowState != WindowState.Maximized)
            {
                videoEdit.WindowState = WindowState.Maximized;
            }
            else
            {
                videoEdit.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// This property and the four after it forward to the VideoEditView, which keeps the player
        /// and the playback settings; LoadPlayer stores a new player there.
        /// </summary>
        public PlayerLib.Player player
        {
            get { return videoEdit.Player; }
            set { videoEdit.Player = value; }
        }

        public MediaSource Source
        {
            get { return videoEdit.Source; }
            set { videoEdit.Source = value; }
        }

        public bool Mute
        {
            get { return videoEdit.Mute; }
            set { videoEdit.Mute = value; }
        }
        /// <summary>
        /// A byte; the handlers here change it in steps of 10 or set it from the volume slider.
        /// </summary>
        public byte Volume
        {
            get { return videoEdit.Volume; }
            set { videoEdit.Volume = value; }
        }

        /// <summary>
        /// -1 leaves the player's audio choice untouched in LoadedHandler.
        /// </summary>
        public int AudioIndex
        {
            get { return videoEdit.AudioIndex; }
            set { videoEdit.AudioIndex = value; }
        }

        /// <summary>
        /// Handles a press that reaches the thumb with the button already down and nothing
        /// captured: the player seeks straight to the slider value, pausing first if playing and
        /// resuming after. The CurrentTimeChange subscription is dropped, so the slider stops
        /// following the player until SetSliderValueBinding runs again.
        /// </summary>
        private void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            _logger.Debug("thumb_MouseEnter");
            // Gives keyboard focus to the slider, where LoadPlayer also attached the key handlers.
            slTime.Focus();

            if ((e.LeftButton == MouseButtonState.Pressed) && (e.MouseDevice.Captured == null))
            {
                SeekStatusChange(true);
                _logger.Debug("player.CurrentTimeChange -= player_CurrentTimeChange");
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
                    player.Play();
                    _startPlay = true;
                    _pause = false;
                }
            }
        }

        public void OnTimer(object obj, EventArgs e)
        {
            // The first tick of a drag timer, still at 100 ms, speeds it to 40 ms and starts
            // sending slider values to the player; later ticks match no branch. A call with null
            // obj does nothing.
            _logger.Debug("OnTimer (DragDropTimer)");
            if (_dragDropTimer != null && (obj != null) && (_dragDropTimer.Interval == TimeSpan.FromMilliseconds(100)))
            {
                _dragDropTimer.Interval = TimeSpan.FromMilliseconds(40);
                slTime.ValueChanged += slTime_ValueChanged;
            }
        }

        /// <summary>
        /// Трек приложения
        /// </summary>
        private void slTrack_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the slider during a drag ends the drag as if the button were released.
            if (_dragDrop)
                slTrack_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Трек приложения
        /// </summary>
        private void slTrack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only if a drag is active: it drops the timer and the ValueChanged handler,
            // seeks to the final slider value and resumes play if the press paused it. The
            // CurrentTimeChange subscription stays off until SetSliderValueBinding restores it.
            _logger.Debug("slTrack_MouseLeftButtonUp: DragDrop = " + _dragDrop);
            if (_dragDrop)
            {
                if (_dragDropTimer != null)
                {
                    _dragDropTimer.Stop();
                    _dragDropTimer = null;
                }
                slTime.ValueChanged -= slTime_ValueChanged;
                
                // This final seek also covers a click shorter than 100 ms, when ValueChanged was
                // never subscribed.
                player.CurrentTimeInPercent = slTime.Value;

                if (_pause)
                {
                    player.Play();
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
        /// Трек приложения
        /// </summary>
        private void slTrack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // LoadPlayer adds this handler with handledEventsToo, so it runs even when the slider
            // marks the press handled. A second press during an active drag is ignored.
            _logger.Debug("slTrack_MouseLeftButtonDown: DragDrop = " + _dragDrop);
            if (!_dragDrop)
            {
                SeekStatusChange(true);
                _dragDrop = true;
                player.CurrentTimeChange -= player_CurrentTimeChange;
                _playerCurTimer = false;

                // A playing player is paused and marked for resume. A stopped one only updates the
                // buttons. A paused one counts as playing if a previous gesture resumed it and
                // Play has not been reported yet.
                switch (player.PlayState)
                {
                    case PlayState.Play:
                        player.Pause();
                        _pause = true;
                        break;
                    case PlayState.Stop:
                        SetPlayState(PlayState.Stop);
                        break;
                    case PlayState.Pause:
                        if (_startPlay)
                            _pause = true;
                        break;
                    default:
                        break;
                }
                // A fresh timer for each press; OnTimer subscribes ValueChanged only after the
                // button has been held for 100 ms.
                _dragDropTimer = new DispatcherTimer();
                _dragDropTimer.Interval = TimeSpan.FromMilliseconds(100);
                _dragDropTimer.Tick += OnTimer;

                _logger.Debug("slTime.Value Down" + slTime.Value + " Start DragDropTimer");
                _dragDropTimer.Start();
            }
        }

        public void OpenPlayer(MediaSource source)
        {
            // Opens the source at the beginning.
            _logger.Debug("OpenPlayer");
            OpenPlayer(source, TimeSpan.Zero);
        }

        /// <summary>
        /// Opens the source at startTime; the player then reports Loaded. A source it refuses ends the editor as a player error.
        /// </summary>
        public void OpenPlayer(MediaSource source, TimeSpan startTime)
        {
            _logger.Debug("OpenPlayer at " + startTime);
            // Ticks / 10 turns 100 ns ticks into microseconds; e.g. 1.5 s is 15,000,000 ticks and
            // is passed as 1,500,000.
            if (!player.Open(source, startTime.Ticks / 10))
            {
                PlayerError(QuavaLia.MsgTitlePlayerOpenSourceError);
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // While a scene search runs, Play acts as Pause.
            if (player.IsSearching)
            {
                btnPause_Click(null, null);
                return;
            }

            // The buttons swap before Play is called; SetPlayState runs only when Play returns
            // true.
            btnPause.Visibility = Visibility.Visible;
            btnPlay.Visibility = Visibility.Hidden;
            if (!player.Play())
            {
                return;
            }
            SetPlayState(PlayState.Play);
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the buttons and pauses whatever the current state.
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
            player.Pause();
            SetPlayState(PlayState.Pause);
        }

        public void btnStop_Click(object sender, RoutedEventArgs e)
        {
            player.Stop();
        }

        public void SetPlayState(PlayState PlayState)
        {
            _logger.Debug("SetPlayState to " + PlayState);
            // Play enables both step buttons; Pause enables step forward and leaves step back as
            // it was; Stop disables step forward. Any other value changes nothing.
            switch (PlayState)
            {
                case PlayState.Play:
                    btnPause.Visibility = Visibility.Visible;
                    btnPlay.Visibility = Visibility.Hidden;

                    btnStepForward.IsEnabled = true;
                    btnStepBack.IsEnabled = true;
                    break;

                case PlayState.Pause:
                    btnPause.Visibility = Visibility.Hidden;
                    btnPlay.Visibility = Visibility.Visible;

                    btnStepForward.IsEnabled = true;
                    break;

                case PlayState.Stop:
                    btnStepForward.IsEnabled = false;
                    btnPause.Visibility = Visibility.Hidden;
                    btnPlay.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void btnStepBegin_Click(object sender, RoutedEventArgs e)
        {
            // Editing controls are disabled before the seek and re-enabled only when
            // SeekStatusChange(false) arrives from the player's event. Step back is disabled
            // because position zero has no earlier frame.
            SeekStatusChange(true);
            if (player != null)
            {
                btnStepBack.IsEnabled = false;
                player.SeekTo(TimeSpan.Zero);
            }
        }

        private void btnStepEnd_Click(object sender, RoutedEventArgs e)
        {
            SeekStatusChange(true);
            if (player != null)
            {
                btnPause.Visibility = Visibility.Hidden;
                btnPlay.Visibility = Visibility.Visible;
                btnStepForward.IsEnabled = false;

                if (player.PlayState == PlayState.Play)
                {
                    player.Pause();
                }
            
                // long.MaxValue ticks requests the largest possible position; step forward is
                // disabled because no frame follows.
                player.SeekTo(TimeSpan.FromTicks(long.MaxValue));
            }
        }

        private void btnStartCut_Click(object sender, RoutedEventArgs e)
        {
            // Copies the player's position into the cut model; Ctrl+L and Ctrl+R reach these two
            // handlers as well.
            Editor.CutStart = player.CurrentTime;
        }

        private void btnEndCut_Click(object sender, RoutedEventArgs e)
        {
            Editor.CutEnd = player.CurrentTime;
        }

        /// <summary>
        /// The selection is cut out of the track; the player goes on from the cut.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Order matters: the model cuts first, then the player re-reads its duration, then the
            // seek goes to CutStart as the model holds it after the cut.
            Editor.CutSelection();
            player.UpdateDuration();
            player.SeekTo(Editor.CutStart);
        }

        private void btnToStartCut_Click(object sender, RoutedEventArgs e)
        {
            player.SeekTo(Editor.CutStart);
        }

        private void btnToEndCut_Click(object sender, RoutedEventArgs e)
        {
            player.SeekTo(Editor.CutEnd);
        }

        private void PlayerStateChangedHandler()
        {
            // Wired to player.Stoped in LoadPlayer and syncs the buttons with the player's state.
            // Reaching Play clears _startPlay, ending the window in which a paused player is still
            // treated as playing.
            _logger.Debug("PlayerStateChangedHandler" );
            SetPlayState(player.PlayState);
            switch (player.PlayState)
            {
                case PlayState.Play:
                    _startPlay = false;
                    return;
                case PlayState.Pause:
                    if (MustStepForwardWaitForPause)
                    {
                        MustStepForwardWaitForPause = false;
                    }
                    break;
                case PlayState.Stop:
                    break;
            }
        }

        private void StepBack_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the button while it is held ends the hold, as a release would.
            if (_stepBack)
            {
                _logger.Debug("StepBack_MouseLeave: StepBack = true");
                StepBack_MouseLeftButtonUp(null, null);
            }
        }

        private void StepBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("StepBack_MouseLeftButtonUp");
            // After a normal hold the timer is stopped. With no timer, the call to OnStepBackTimer
            // takes no step, because that method steps only while the timer exists. Seeking then
            // stops and mute returns to the user's setting, undoing the forced mute of the press.
            if (_stepBackTimer != null)
            {
                _stepBackTimer.Stop();
                _stepBackTimer = null;
            }
            else
            {
                OnStepBackTimer(null, null);
            }

            player.StopSeek();
            player.Mute = Mute;
            _stepBack = false;
        }

        private void StepBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("StepBack_MouseLeftButtonDown");
            // Takes one step at once and then repeats while held. Audio is muted for the hold,
            // while the Mute property keeps the user's choice for the release.
            _stepBack = true;
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
            player.Mute = true;
            _stepBackTimer = new DispatcherTimer(DispatcherPriority.Input);
            //on first
            _stepBackTimer.Interval = TimeSpan.FromMilliseconds(500);
            _stepBackTimer.Tick += OnStepBackTimer;
            OnStepBackTimer(null, null);
            _stepBackTimer.Start();
        }

        private void OnStepBackTimer(object obj, EventArgs e)
        {
            _logger.Debug("OnStepBackTimer");
            if (_stepBackTimer != null)
            {
                // The first tick (obj not null, interval still 500 ms) switches to one frame
                // duration, so a hold gives one step, a 500 ms pause, then one step per frame.
                // Step(2) is the value used for stepping back, Step(1) for stepping forward.
                if ((obj != null) && //not first step on mouse down timer
                    (_stepBackTimer.Interval == TimeSpan.FromMilliseconds(500)) //next steps follow the frame duration
                    )
                {
                    _stepBackTimer.Interval = player.FrameDur;
                }

                player.Step(2);
            }
        }
        // ==============================================================
        private void StepForward_MouseLeave(object sender, MouseEventArgs e)
        {
            _logger.Debug("StepForward_MouseLeave");
            if (_stepForward)
            {
                StepForward_MouseLeftButtonUp(null, null);
            }
        }

        private void StepForward_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("StepForward_MouseLeftButtonUp");
            // Also clears MustStepForwardWaitForPause; otherwise mirrors
            // StepBack_MouseLeftButtonUp.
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
            player.Mute = Mute;
            _stepForward = false;
        }

        private void StepForward_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _logger.Debug("StepForward_MouseLeftButtonDown");
            // Mirror of StepBack_MouseLeftButtonDown for forward steps.
            _stepForward = true;
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
            player.Mute = true;
            _stepForwardTimer = new DispatcherTimer(DispatcherPriority.Input);
            //on first
            _stepForwardTimer.Interval = TimeSpan.FromMilliseconds(500);
            _stepForwardTimer.Tick += OnStepForwardTimer;
            OnStepForwardTimer(null, null);
            _stepForwardTimer.Start();
        }

        private void OnStepForwardTimer(object obj, EventArgs e)
        {
            _logger.Debug("OnStepForwardTimer");
            if (_stepForwardTimer != null)
            {
                if ((obj != null) && //not first step on mouse down timer
                    (_stepForwardTimer.Interval == TimeSpan.FromMilliseconds(500)) //next steps follow the frame duration
                    )
                {
                    // Same 500 ms first delay, then frame-duration repeats, as for stepping back.
                    _stepForwardTimer.Interval = player.FrameDur;
                }
                
                player.Step(1);
            }
        }
        // ==============================================================

        public void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys auto-repeat KeyDown; the _stepForward and _stepBack checks start a hold
            // only once and the matching KeyUp ends it. Up and Down change the volume by 10 on
            // each event, so repeats keep adjusting it.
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

        public void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Space acts on KeyUp, so a held Space toggles play once; the action follows which
            // button is visible.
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

        public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Runs in the tunnelling phase, so these keys are caught before focused controls such
            // as the slider or buttons act on them; marking them handled stops the bubbling
            // KeyDown, and the handlers are called directly instead. Space passes through
            // Window_KeyDown without effect and acts on KeyUp.
            if (e.Key == Key.Left ||
				e.Key == Key.Right ||
				e.Key == Key.Space ||
				e.Key == Key.Up ||
				e.Key == Key.Down)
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
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L)
            {
                e.Handled = true;
                btnStartCut_Click(null, null);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.R)
            {
                e.Handled = true;
                btnEndCut_Click(null, null);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Delete)
            {
                e.Handled = true;
                btnDelete_Click(null, null);
            }
        }

        public void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The same keys as PreviewKeyDown, sent to Window_KeyUp to end holds and toggle play.
            if (e.Key == Key.Left ||
                e.Key == Key.Right ||
				e.Key == Key.Space ||
				e.Key == Key.Up ||
				e.Key == Key.Down)
            {
                e.Handled = true;
                Window_KeyUp(null, e);
            }
        }

        #endregion common

        #region Slider position

        public void SetSliderValueBinding()
        {
            _logger.Debug("SetSliderValueBinding: DragDrop = " + _dragDrop);
            // Does nothing during a slider drag. Otherwise it syncs the slider once and subscribes
            // player_CurrentTimeChange if it is not already subscribed, so repeated calls from
            // MustSetSliderBinding do not stack handlers.
            if (!_dragDrop)
            {
                player_CurrentTimeChange();
                if (!_playerCurTimer)
                {
                    _logger.Debug("player.CurrentTimeChange is binding with player_CurrentTimeChange");
                    player.CurrentTimeChange += player_CurrentTimeChange;
                    _playerCurTimer = true;
                }
            }
        }

        private void player_CurrentTimeChange()
        {
            // Within 100 ms of either end it asks the player for the current frame's bounds; a
            // tick value of -1 means a bound is unknown, and CurrentTime is tested instead. Step
            // back is disabled at or before zero and step forward at or past SourceDuration;
            // elsewhere both are enabled.
            if (player.CurrentTime < TimeSpan.FromMilliseconds(100) || player.CurrentTime > player.SourceDuration - TimeSpan.FromMilliseconds(100))
            {
                var prevStart=new TimeSpan();
                var nextEnd = new TimeSpan();
                player.CurrentTimeStartEndFrame(out prevStart, out nextEnd);
                // && binds tighter than ||, so each line is one case: a known start at or below
                // zero, or an unknown start with CurrentTime at or below zero.
                if (prevStart.Ticks != -1 && prevStart.Ticks <= 0 ||
                    prevStart.Ticks == -1 && player.CurrentTime.Ticks <= 0)
                {
                    btnStepBack.IsEnabled = false;
                }
                else
                {
                    btnStepBack.IsEnabled = true;
                }

                if (nextEnd.Ticks != -1 && nextEnd >= player.SourceDuration ||
                    nextEnd.Ticks == -1 && player.CurrentTime >= player.SourceDuration)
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

            double sliderStep;
            // The slider moves only when the player has drifted by at least one pixel's worth of
            // percent; e.g. width 500 gives 0.2, so a 0.1% change is skipped. During a step hold
            // it always follows; otherwise only while SeekTime is -1. At width 0 the step is
            // infinite and the slider stays put.
            if (_stepBack || _stepForward)
            {
                //смещать всегда , если CurrentTime поменялась на 1 пиксель
                sliderStep = (100 / slTime.ActualWidth);
                if (Math.Abs(player.CurrentTimeInPercent - slTime.Value) >= sliderStep)
                {
                    slTime.Value = player.CurrentTimeInPercent;
                }
            }
            else if (player.SeekTime == -1) // be carefull with this statement
            {
                sliderStep = (100 / slTime.ActualWidth);
                if (Math.Abs(player.CurrentTimeInPercent - slTime.Value) >= sliderStep)
                {
                    slTime.Value = player.CurrentTimeInPercent;
                }
            }
        }

        public void CancelSliderValueBinding()
        {
            // Clears the flag so the next SetSliderValueBinding subscribes again.
            _logger.Debug("CancelSliderValueBinding");
            player.CurrentTimeChange -= player_CurrentTimeChange;
            _playerCurTimer = false;
        }

        private void slTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Subscribed only during a drag held longer than 100 ms; pushes each new slider value
            // to the player so the video follows the pointer.
            if (_dragDrop)
                player.CurrentTimeInPercent = e.NewValue;
        }


        #endregion

        #region Load player on video_edit window element

        /// <summary>
        /// player loader
        /// </summary>
        public void LoadPlayer(PlayerLib.Player.StateChangeHandler handler, TimeSpan StartTime)
        {
            // Creates a new player on the VideoEditView and connects it; Window_Loaded calls it
            // once with LoadedHandler. Slider and step-button handlers are added with
            // handledEventsToo because those controls mark their own mouse events handled.
            _logger.Debug("LoadPlayer");
            host = new WindowsFormsHost();
            player = new PlayerLib.Player();

            // Subscribes the slider to the new player's time updates before any source is opened.
            SetSliderValueBinding();

            slTime.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(slTrack_MouseLeftButtonDown), true);
            slTime.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(slTrack_MouseLeftButtonUp), true);
            slTime.AddHandler(KeyDownEvent, new KeyEventHandler(Window_KeyDown), true);
            slTime.AddHandler(KeyUpEvent, new KeyEventHandler(Window_KeyUp), true);
            slTime.MouseLeave += slTrack_MouseLeave;

            player.Loaded += handler;
            player.Error += PlayerError;
            player.Maximized += Maximize;
            btnPause.Visibility = Visibility.Hidden;

            //Label CurrentTime binding 
            Binding bindCurTime = new Binding("CurrentTimeString");
            bindCurTime.Source = player;
            bindCurTime.Mode = BindingMode.OneWay;
            lblCurTime.SetBinding(ContentProperty, bindCurTime);

            // The player starts with the mute and volume saved on the VideoEditView.
            player.Mute = Mute;
            btnMute.IsChecked = player.Mute;
            player.Volume = Volume;
            sliderVolume.Value = Volume;

            btnStepBack.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(StepBack_MouseLeftButtonDown), true);
            btnStepBack.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(StepBack_MouseLeftButtonUp), true);
            btnStepForward.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(StepForward_MouseLeftButtonDown), true);
            btnStepForward.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(StepForward_MouseLeftButtonUp), true);
            btnStepBack.MouseLeave += StepBack_MouseLeave;
            btnStepForward.MouseLeave += StepForward_MouseLeave;

            // The player is a Windows Forms control, so it joins the WPF tree through the host.
            host.Child = player;
            grPlayer.Children.Add(host);
            player.Stoped += PlayerStateChangedHandler;
            player.MustSetSliderBinding += SetSliderValueBinding;
            player.SeekStatusChange += SeekStatusChange;
            player.SceneSearchingCnange += SceneStatusChange;
        }



        public void SeekStatusChange(bool doing)
        {
            // true disables cutting, the cut menu items, rotation and both scene-search buttons,
            // and false enables them all. Each seek started here calls it with true, and the
            // player's own SeekStatusChange event also calls it.
            if (doing) //set off 
            {
                stpBtnCutting.IsEnabled = false;
                WndMnCutSelection.IsEnabled = false;
                WndMnEndCut.IsEnabled = false;
                WndMnStartCut.IsEnabled = false;
                stpRotate.IsEnabled = false;
                btnSceneSearchStart.IsEnabled = false;
                btnSceneSearchStop.IsEnabled = false;
            }
            else 
            {
                stpBtnCutting.IsEnabled = true;
                WndMnCutSelection.IsEnabled = true;
                WndMnEndCut.IsEnabled = true;
                WndMnStartCut.IsEnabled = true;
                stpRotate.IsEnabled = true;
                btnSceneSearchStart.IsEnabled = true;
                btnSceneSearchStop.IsEnabled = true;
            }
        }

        private void PlayerError(string textError)
        {
            //player is closed itself, with Player.Closed and VideoEditView.DelayedClose
            LoadedHandler();
            DravotoDialog.Show(QuavaLia.MsgTitlePlayerError, QuavaLia.MsgTextPlayerWillBeClosed);
            videoEdit.RealClose = true;
            videoEdit.DialogResult = false;
        }

        private void SceneStatusChange(bool isSearching)
        {
            // Shows the stop button while a scene search runs and the start button otherwise;
            // wired to SceneSearchCnange.
            if (isSearching)
            {
                btnSceneSearchStart.Visibility = Visibility.Hidden;
                btnSceneSearchStop.Visibility = Visibility.Visible;
            }
            else
            {
                btnSceneSearchStart.Visibility = Visibility.Visible;
                btnSceneSearchStop.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Window Events

        private void NonRectWindow_LocationChanged(object sender, EventArgs e)
        {
            // Both handlers call Refresh on the hosted player when the window moves or a mouse
            // button is released over it.
            if (player != null)
            {
                player.Refresh();
            }
        }

        private void NonRectWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (player != null)
            {
                player.Refresh();
            }
        }
        #endregion

        #region Time Slider and Volume Area Events

        private void grdMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Maximize on Double click player black area
            if (e.ClickCount == 2)
            {
                Maximize();
            }
        }

        private void menuItemVolumeUp_Click(object sender, RoutedEventArgs e)
        {
            // Steps by 10 only while the player volume is at most 90, so it stays within 100. At
            // 95 only the slider is set to 100, and its ValueChanged then sets 100 on both the
            // player and Volume.
            if (player.Volume <= 90)
            {
                player.Volume = (byte)(player.Volume + 10);
                Volume = (byte)(Volume + 10);
                sliderVolume.Value = Volume;
            }
            else
            {
                sliderVolume.Value = 100;
            }
        }

        private void menuItemVolumeDown_Click(object sender, RoutedEventArgs e)
        {
            // Mirror for volume down: at 5 the slider is set to 0, and its ValueChanged sets
            // volume 0 and mutes.
            if (player.Volume >= 10)
            {
                player.Volume = (byte)(player.Volume - 10);
                Volume = (byte)(Volume - 10);
                sliderVolume.Value = Volume;
            }
            else
            {
                sliderVolume.Value = 0;
            }
        }

        private void menuItemMute_Click(object sender, RoutedEventArgs e)
        {
            // Toggles by the player's mute flag. Volume must be saved before the slider moves,
            // because the slider's ValueChanged writes 0 into Volume. On unmute the restored
            // slider value sets the volume back.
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

        private void menuItemPlay_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as Space: the action follows which button is visible.
            if(btnPause.Visibility == Visibility.Visible)
            {
                e.Handled=true;
                btnPause_Click(null, null);
            }
            else
            {
                e.Handled=true;
                btnPlay_Click(null, null);
            }
        }

        #endregion
        #region Player's ContextMenu events

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // SearchCount counts from zero after each opening of the menu.
            SearchCount = 0;
        }

        #endregion

        #endregion

        #region Windows Messages for PowerOff and ScreenSaver

        /// <summary>
        /// Standard Win32 WM_SYSCOMMAND message and its screen-saver and monitor-power command
        /// values.
        /// </summary>
        const int WM_SYSCOMMAND = 0x112;
        const int SC_SCREENSAVE = 0xF140;
        const int SC_MONITORPOWER = 0xF170;
         
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The hook needs the window handle, which exists from SourceInitialized on; WndProc
            // then sees this window's messages.
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // While playing, these two system commands are marked handled so default processing
            // does not act on them; other messages, and all messages when not playing, pass on.
            // The return value counts only when handled is set.
            switch (msg)
            {
                case WM_SYSCOMMAND:
                    if (player.PlayState == PlayState.Play)
                    {
                        var command = (int)wParam;
                        if (command == SC_SCREENSAVE)
                        {
                            //Block Screen Saver 
                            handled = true;
                        }
                        else if (command == SC_MONITORPOWER)
                        {
                            //Block Power Off 
                            handled = true;
                        }
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        #endregion


        //Search scene at play
        private void btnSceneSearchStart_Click(object sender, RoutedEventArgs e)
        {
            // The click is counted even when a seek in progress makes it do nothing.
            SearchCount++;
            if (player.IsSeeking)
                return;
            player.SceneSearchStart();
        }

        private void btnSceneSearchStop_Click(object sender, RoutedEventArgs e)
        {
            player.SceneSearchStop();
        }

        private void MuteExecute()
        {
            // Target of the Ctrl+M binding; the same toggle as the menu item.
            menuItemMute_Click(null, null);
        }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            // The toggle's checked state decides; == true treats null as unmuted. Volume is saved
            // before the slider goes to 0, as in menuItemMute_Click.
            player.Mute = Mute = btnMute.IsChecked == true;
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

        private void btnMute_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering the mute button shows the volume slider and its backing rectangle; the
            // MouseLeave handlers below hide them.
            if (sliderVolume.Visibility != Visibility.Visible)
            {
                sliderVolume.Visibility = Visibility.Visible;
                rectVolume.Visibility = Visibility.Visible;
            }
        }

        private void btnMute_MouseLeave(object sender, MouseEventArgs e)
        {
            // Both stay visible if the pointer moved onto rectVolume, so it can travel on to the
            // slider.
            if (!rectVolume.IsMouseOver)
            {
                sliderVolume.Visibility = Visibility.Hidden;
                rectVolume.Visibility = Visibility.Hidden;
            }
        }

        private void sliderVolume_MouseLeave(object sender, MouseEventArgs e)
        {
            sliderVolume.Visibility = Visibility.Hidden;
            rectVolume.Visibility = Visibility.Hidden;
        }

        private void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Menus, keys and mute toggles all move this slider, so volume changes reach the
            // player here. The byte cast truncates, e.g. 42.7 becomes 42. A value of 0 mutes; any
            // other value unmutes if muted, e.g. dragging from 0 to 30 sets volume 30 and clears
            // mute.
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

        private void rectVolume_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hides both only if the pointer did not move onto the visible slider.
            if (!sliderVolume.IsMouseOver && sliderVolume.Visibility == Visibility.Visible)
            {
                sliderVolume.Visibility = Visibility.Hidden;
                rectVolume.Visibility = Visibility.Hidden;
            }
        }

        #region Test Commands

        public ICommand MaximizeCommand
        {
            get
            {
                // Created on first read; the constructor reads it, so one command instance backs
                // both Alt+Enter bindings.
                if (_maximizeCommand == null)
                {
                    _maximizeCommand = new DelegateCommand(Maximize);
                }
                return _maximizeCommand;
            }
        }
        public ICommand MuteCommand
        {
            get
            {
                // Created on first read in the same way, backing both Ctrl+M bindings.
                if (_muteCommand == null)
                {
                    _muteCommand = new DelegateCommand(MuteExecute);
                }
                return _muteCommand;
            }
        }

        private DelegateCommand _maximizeCommand;
        private DelegateCommand _muteCommand;

        #endregion
    }
}
