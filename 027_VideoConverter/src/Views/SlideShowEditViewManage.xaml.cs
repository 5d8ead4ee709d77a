/*
 * Hosts a media player inside a WPF window for the slide show editor, and reads and writes the
 * player, source, start time, mute, volume and audio index through the owning SlideShowEditView.
 * Window_Loaded creates the player and embeds it in grPlayer. Window_ContentRendered then shows a
 * modal waiting dialog until the player raises Loaded, and a 50 ms timer opens the source. The
 * seek slider, the step buttons and the keyboard handlers share the flags _dragDrop, _pause,
 * _startPlay, _stepBack and _stepForward, which decide when playback is paused and when it
 * resumes. Resizing pauses playback and passes a clamped size to the view model, either after a
 * debounce timer or when the WM_EXITSIZEMOVE hook fires.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Common;
using Dravoto.CustomControls;

using FMMediaSourceLib;
using VideoConverter.Commands;

using Keyboard = System.Windows.Input.Keyboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.EditViewModels;
using Common.Data;
using VideoConverter.Tools;

namespace VideoConverter.Views
{
	/// <summary>
	/// Interaction logic for SlideShowEditViewManage.xaml
	/// </summary>
	public partial class SlideShowEditViewManage : Window
	{

		#region Implementation

		/// <summary>
		/// Window messages checked in WndProc: the start and end of a user move or size loop, and
		/// system commands, of which screen saver and monitor power requests are swallowed while
		/// playing.
		/// </summary>
		private const int WM_ENTERSIZEMOVE = 0x0231;
		private const int WM_EXITSIZEMOVE = 0x0232;
		private const int WM_SYSCOMMAND = 0x0112;
		private const int SC_SCREENSAVE = 0xF140;
		private const int SC_MONITORPOWER = 0xF170;

		/// <summary>
		/// Created lazily and then cached, so the same command instance is bound in this window and
		/// in slideEdit.
		/// </summary>
		private DelegateCommand _maximizeCommand;
		private DelegateCommand _muteCommand;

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

		/* ---------------------------------------- */
		//	declarations
		/* ---------------------------------------- */

		private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Owning editor. Every player-related property below forwards to it, so it must be
		/// assigned before LoadPlayer runs.
		/// </summary>
		public SlideShowEditView slideEdit;

		/// <summary>
		/// Set once the player raises Loaded. Window_ContentRendered shows the waiting dialog only
		/// while this is false.
		/// </summary>
		private bool _isPlayerLoaded;
		private DispatcherTimer _timerLoaded;
		private Dravoto.CustomControls.AnalogWaitingInstance _analogWaiting;

		/// <summary>
		/// Set when a seek resumes playback, and cleared when PlayerStateChangedHandler sees Play.
		/// While it is set, a slider press during Pause is treated as if playing, so releasing the
		/// slider resumes playback.
		/// </summary>
		private bool _startPlay;
		public readonly DragDropManagerWrapListBox<SlideShowPhotoItemViewModel> _WrapPanelManager;
		
		/* ---------------------------------------- */
		//	constructor, init
		/* ---------------------------------------- */

		public SlideShowEditViewManage(SlideShowEditView _slideEdit)
		{
			// Must run first, because the named controls used below are created by it.
			InitializeComponent();

			_WrapPanelManager = new DragDropManagerWrapListBox<SlideShowPhotoItemViewModel>(lboxUserPhoto, this);
			_WrapPanelManager.ListBox = lboxUserPhoto;

			slideEdit = _slideEdit;

		    // Placeholder text, replaced once LoadPlayer binds the label to the player's
		    // CurrentTimeString.
		    lblCurTime.Content = "00:00:00";

			// Debounce timer for ordinary resizes. Each SizeChanged restarts it, so ResizingDone
			// runs only after 100 ms with no further size change.
			_resizeTimer = new DispatcherTimer();
			_resizeTimer.Interval = TimeSpan.FromMilliseconds(100);
			_resizeTimer.Tick += ResizingDone;

			// Applying the template first makes PART_Track available to FindName before the slider
			// has been displayed.
			slTime.ApplyTemplate();
			var thumb = (slTime.Template.FindName("PART_Track", slTime) as System.Windows.Controls.Primitives.Track).Thumb;
			thumb.MouseEnter += thumb_MouseEnter;


			// Each KeyBinding instance is added to both windows, so Alt+Enter and Ctrl+M work
			// whichever of the two has focus.
			KeyBinding maximizeKeyBinding = new KeyBinding(this.MaximizeCommand, Key.Return, ModifierKeys.Alt);
			this.InputBindings.Add(maximizeKeyBinding);
			slideEdit.InputBindings.Add(maximizeKeyBinding);

			KeyBinding muteKeyBinding = new KeyBinding(this.MuteCommand, Key.M, ModifierKeys.Control);
			this.InputBindings.Add(muteKeyBinding);
			slideEdit.InputBindings.Add(muteKeyBinding);

			btnMute.ToolTip = QuavaLia.WndMnMute + " (Ctrl+M)";
			btnPause.ToolTip = 
				btnPlay.ToolTip = QuavaLia.WndMnPlayPause + " (Space)";
		}

		/* ---------------------------------------- */
		//	handle Player loaded
		/* ---------------------------------------- */
		private void LoadedHandler()
		{
			// Detaches itself so it runs once. PlayerError also calls it directly to tear down the
			// waiting dialog.
			player.Loaded -= this.LoadedHandler;
			_isPlayerLoaded = true;
			this.ChangeState(true);

			// The Closing handler cancels every close, so it is removed before DialogResult and
			// AnimatedClose. _isAnalogWaitingShow keeps this from closing a dialog that was never
			// shown.
			if (_analogWaiting != null)
			{
				_analogWaiting.Closing -= _AnalogWaiting_Closing;
				if (_isAnalogWaitingShow)
				{
					_analogWaiting.DialogResult = true;
					_isAnalogWaitingShow = false;
					_analogWaiting.AnimatedClose();
				}
			}
			this.Focus();
		}

		/* ---------------------------------------- */
		//	handle ui
		/* ---------------------------------------- */

		public void ChangeState(bool enable)
		{
			grdMain.IsEnabled = enable;
		} /* EoF ChangeState() */

		/// <summary>
		/// One-shot: the timer stops itself, opens Source at StartTime if there is one, and then
		/// routes the player's Closed event to slideEdit.DelayedClose.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			_timerLoaded.Stop();

			if (Source != null)
			{
				OpenPlayer(Source, StartTime);
			}
			player.Closed += slideEdit.DelayedClose;

		}

		/// <summary>
		/// The player is created right away, but opening the source waits for the 50 ms timer tick.
		/// The dispatcher keeps running inside the waiting dialog's ShowDialog, so the tick still
		/// fires while that dialog is up.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			_timerLoaded = new DispatcherTimer();
			_timerLoaded.Interval = new TimeSpan(0, 0, 0, 0, 50);
			_timerLoaded.Tick += timer_Tick;
			this.Focus();
			LoadPlayer(LoadedHandler, StartTime);

			_timerLoaded.Start();

		}

		/// <summary>
		/// This window never closes itself. The close is cancelled and handed to slideEdit through
		/// DialogResult = false.
		/// </summary>
		private void NonRectWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;

			slideEdit.Focus();
			slideEdit.DialogResult = false;
		}

		private void NonRectWindow_LocationChanged(object sender, EventArgs e)
		{
			if (player != null)
				player.Refresh();
		}

		#region Handle shortcuts

		/// <summary>
		/// Enter inside a TextBox moves focus to the next control.
		/// </summary>
		private void Grid_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox textBox = e.Source as TextBox;

			if (textBox != null)
				switch (e.Key)
				{
					case Key.Return:
						textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
						break;
				}

		} /* EoF Grid_KeyDown () */

		#endregion

		/// <summary>
		/// Toggles the maximized state of the slide show editor window
		/// </summary>
		private void Maximize()
		{
			// Reads the current state from Owner and writes the new state to slideEdit.
			if (Owner.WindowState != WindowState.Maximized)
			{
				slideEdit.WindowState = WindowState.Maximized;
			}
			else
			{
				slideEdit.WindowState = WindowState.Normal;
			}
		}

		/// <summary>
		/// A double click on the main grid toggles maximize, the same as Alt+Enter.
		/// </summary>
		void grdMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 2)
				Maximize();
		}

		/// <summary>
		/// Runs only while the player has not reported Loaded. ShowDialog blocks here until
		/// LoadedHandler closes the dialog.
		/// </summary>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			if (!_isPlayerLoaded)
			{
				_analogWaiting = new Dravoto.CustomControls.AnalogWaitingInstance();
				Dravoto.Themes.ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");

				_analogWaiting.InitializeStyle();
				_analogWaiting.Text = QuavaLia.InitializingDots;

				_analogWaiting.ShowInTaskbar = false;
				_analogWaiting.Owner = this;
				_analogWaiting.CanCancel = false;
				_analogWaiting.Background = System.Windows.Media.Brushes.Black;
				_analogWaiting.Closing += _AnalogWaiting_Closing;
				_analogWaiting.AllowsHideAnimation = false;
				_analogWaiting.AllowsShowAnimation = false;

				_analogWaiting.WindowStartupLocation = WindowStartupLocation.Manual;

				// Centres the dialog over grPlayer. For example, with p.X = 400, location.X = 10,
				// grPlayer 800 wide and a 200-wide dialog, Left = 400 + 10 + 400 - 100 = 710.
				Point location = grPlayer.TranslatePoint(new Point(), this);
				Point size = new Point(grPlayer.ActualWidth, grPlayer.ActualHeight);

				var source = PresentationSource.FromVisual(this) as HwndSource;
				// Without a window handle the dialog is never shown, and _isAnalogWaitingShow
				// stays false.
				if (source == null)
				{
					return;
				}
				Win32.POINT p = new Win32.POINT(location);
				Win32.ClientToScreenWithDPI(source.Handle, ref p);

				_analogWaiting.Left = p.X + location.X + size.X / 2 - _analogWaiting.Width / 2;
				_analogWaiting.Top = p.Y + location.Y + size.Y / 2 - _analogWaiting.Height / 2;

				_isAnalogWaitingShow = true;
				_analogWaiting.ShowDialog();
			}
		}

		/// <summary>
		/// True only while the waiting dialog is open modally. LoadedHandler checks it and clears
		/// it.
		/// </summary>
		bool _isAnalogWaitingShow = false;

		/// <summary>
		/// Stops the user from dismissing the waiting dialog. LoadedHandler removes this handler
		/// before it closes the dialog itself.
		/// </summary>
		void _AnalogWaiting_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
		}

		private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		#region Handle resize

		private DispatcherTimer _resizeTimer;
		/// <summary>
		/// Set when a resize paused playback, and cleared by whichever of ResizingDone or
		/// WM_EXITSIZEMOVE resumes it first.
		/// </summary>
		private bool _afterResizePlay;
		/// <summary>
		/// Last size from SizeChanged, passed to SetSize at WM_EXITSIZEMOVE. SetSize itself takes
		/// the size from grPlayer rather than from its arguments.
		/// </summary>
		private int _lastResizeWidth;
		private int _lastResizeHeight;
		/// <summary>
		/// Remembers that the owner was maximized, so the first size change after restoring also
		/// resizes at once instead of waiting for the debounce.
		/// </summary>
		private bool _maximized;

		/// <summary>
		/// Debounce end: pushes the settled size and resumes playback if NonRectWindow_SizeChanged
		/// paused it.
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
		/// Three cases. Maximized, or the first change after leaving maximized, resizes
		/// immediately. Otherwise playback is paused if it is playing, and the debounce timer is
		/// restarted, but only when a player exists.
		/// </summary>
		private void NonRectWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			_lastResizeWidth = (int)e.NewSize.Width;
			_lastResizeHeight = (int)e.NewSize.Height;

			if (Owner.WindowState == WindowState.Maximized)
			{
				_maximized = true;
				SetSize((int)grPlayer.ActualWidth, (int)grPlayer.ActualHeight);
			}
			else if (_maximized)
			{
				SetSize((int)grPlayer.ActualWidth, (int)grPlayer.ActualHeight);
				_maximized = false;
			}
			else
			{
				if (player != null)
				{
					player.Refresh();
				}

				_resizeTimer.Stop();

				if (player != null)
				{
					if (player.PlayState == PlayerLib.PlayState.Play)
					{
						_afterResizePlay = true;
						player.Pause();
					}

					_resizeTimer.Start();
				}
			}
		}

		/// <summary>
		/// Clamps to at most 1900 by 1080, so a 2560 by 1440 grPlayer gives 1900 by 1080 and an 800
		/// by 450 grPlayer is passed unchanged. DataContext must be a SlideShowEditViewModel. The
		/// result is the view model's own SetSize result.
		/// </summary>
		private bool SetSize(int width, int height)
		{
			SlideShowEditViewModel context = this.DataContext as SlideShowEditViewModel;

			double windowWidth = grPlayer.ActualWidth;
			double windowHeight = grPlayer.ActualHeight;

			_logger.Debug("New player size: " + Math.Min((int)windowWidth, 1900) + " " + Math.Min((int)windowHeight, 1080));

			return context.SetSize(Math.Min((int)windowWidth, 1900), Math.Min((int)windowHeight, 1080));
		}

		public delegate void SizeChangedDelegate(double width, double height);

		#endregion

		#region manage WndProc

		/// <summary>
		/// The HwndSource exists only from this point on, so the hook is added here rather than in
		/// the constructor.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
			source.AddHook(WndProc);
		}

		/// <summary>
		/// Pauses playback when a user move or size loop starts and resumes it when the loop ends,
		/// applying the new size once at the end. It always returns zero.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
							  ref bool handled)
		{
			switch (msg)
			{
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
					if (player != null)
					{
						if (player.PlayState == PlayerLib.PlayState.Play)
						{
							_afterResizePlay = true;
							player.Pause();
						}
					}
					handled = true;
					break;
				case WM_SYSCOMMAND:
					// While playing, screen saver and monitor power-off commands are marked
					// handled and so do not take effect.
					if (player.PlayState == PlayerLib.PlayState.Play)
					{
						int command = (int)wParam;
						if (command == SC_SCREENSAVE)
						{
							handled = true;
						}
						else if (command == SC_MONITORPOWER)
						{
							handled = true;
						}
					}
					break;
				default:
					break;
			}

			return IntPtr.Zero;
		}

		#endregion

		#endregion

		#region player functions

		/// <summary>
		/// Returns the main player.
		/// </summary>
		public PlayerLib.Player player
		{
			// The player instance lives on slideEdit, so replacing it here also replaces the
			// editor's player.
			get { return slideEdit.player; }
			set { slideEdit.player = value; }
		}

		/// <summary>
		/// Returns StartTime
		/// </summary>
		public TimeSpan StartTime
		{
			get { return slideEdit.StartTime; }
			set { slideEdit.StartTime = value; }
		}

		/// <summary>
		/// Returns MediaSource
		/// </summary>
		public MediaSource Source
		{
			get { return slideEdit.Source; }
			set { slideEdit.Source = value; }
		}

		public bool Mute
		{
			get { return slideEdit.Mute; }
			set { slideEdit.Mute = value; }
		}

		public byte Volume
		{
			get { return slideEdit.Volume; }
			set { slideEdit.Volume = value; }
		}

		public int AudioIndex
		{
			get { return slideEdit.AudioIndex; }
			set { slideEdit.AudioIndex = value; }
		}

		#region position

		/// <summary>
		/// Entering the thumb with the left button already down, and nothing holding capture, seeks
		/// straight to the slider value. Playback is paused around the seek if it was running. Time
		/// updates to the slider stay detached until SetSliderValueBinding reattaches them.
		/// </summary>
		void thumb_MouseEnter(object sender, MouseEventArgs e)
		{
			slTime.Focus();

			if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
			{
				player.CurrentTimeChange -= player_CurrentTimeChange;
				_playerCurTimer = false;

				if (player.PlayState == PlayerLib.PlayState.Play)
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

		/// <summary>
		/// Created on a slider press. Its first tick, after 100 ms, switches it to 40 ms and
		/// attaches slTime_ValueChanged, so live seeking starts only once the button has been held
		/// that long.
		/// </summary>
		private DispatcherTimer _dragDropTimer;

		/// <summary>
		/// obj is non-null only when the timer raises this. The interval check makes the attach
		/// happen only on the first tick, because later ticks see 40 ms.
		/// </summary>
		public void OnTimer(Object obj, EventArgs e)
		{
			_logger.Debug("OnTimer DragDropTimer");
			if (_dragDropTimer != null && obj != null && _dragDropTimer.Interval == TimeSpan.FromMilliseconds(100))
			{
				_dragDropTimer.Interval = TimeSpan.FromMilliseconds(40);
				slTime.ValueChanged += slTime_ValueChanged;
			}
		}

		/// <summary>
		/// _dragDrop is true from a slider press until release or mouse leave. _pause records that
		/// the seek paused playback, so release must resume it.
		/// </summary>
		volatile bool _dragDrop = false;
		volatile bool _pause = false;

		/// <summary>
		/// Leaving the slider mid-drag ends the drag as if the button were released. The handler is
		/// called with null arguments.
		/// </summary>
		private void slTrack_MouseLeave(object sender, MouseEventArgs e)
		{
			if (_dragDrop)
				slTrack_MouseLeftButtonUp(null, null);
		}

		/// <summary>
		/// Ends a drag: drops the timer, stops live seeking, seeks once to the final slider value,
		/// and resumes playback only if the press had paused it.
		/// </summary>
		private void slTrack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_logger.Debug("slTrack_MouseLeftButtonUp: DragDrop = " + _dragDrop);

			if (_dragDrop)
			{
				if (_dragDropTimer != null)
				{
					_dragDropTimer.Stop();
					_dragDropTimer = null;
				}

				slTime.ValueChanged -= slTime_ValueChanged;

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
		/// Starts a drag and detaches time updates so the player cannot move the slider under the
		/// mouse. In Pause with _startPlay set, a resume has been requested but Play not yet
		/// reported, so release will resume again. Load only refreshes the buttons.
		/// </summary>
		private void slTrack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_logger.Debug("slTrack_MouseLeftButtonDown: DragDrop = " + _dragDrop);

			if (!_dragDrop)
			{
				_dragDrop = true;

				player.CurrentTimeChange -= player_CurrentTimeChange;
				_playerCurTimer = false;

				switch (player.PlayState)
				{
					case PlayerLib.PlayState.Play:
						player.Pause();
						_pause = true;
						break;

					case PlayerLib.PlayState.Load:
						SetPlayState(PlayerLib.PlayState.Load);
						break;

					case PlayerLib.PlayState.Pause:
						if (_startPlay)
							_pause = true;
						break;
				}

				_dragDropTimer = new DispatcherTimer();
				_dragDropTimer.Interval = TimeSpan.FromMilliseconds(100);
				_dragDropTimer.Tick += OnTimer;
				_logger.Debug("slTrack_MouseLeftButtonDown - DragDropTimer.Start");
				_dragDropTimer.Start();
			}
		}

		/// <summary>
		/// Opens the source from the beginning.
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
			// TimeSpan ticks are 100 ns, so dividing by 10 passes microseconds. For example, 2 s
			// is 20,000,000 ticks and becomes 2,000,000.
			_logger.Debug("OpenPlayer at " + startTime);
			if (!player.Open(source, startTime.Ticks / 10))
			{
				PlayerError(QuavaLia.MsgTitlePlayerOpenSourceError);
			}
		}

		/// <summary>
		/// The buttons swap before Play is tried. On failure the early return skips SetPlayState,
		/// which would only repeat the same visibility change.
		/// </summary>
		private void btnPlay_Click(object sender, RoutedEventArgs e)
		{
			btnPause.Visibility = System.Windows.Visibility.Visible;
			btnPlay.Visibility = System.Windows.Visibility.Collapsed;

			if (!player.Play())
				return;

			SetPlayState(PlayerLib.PlayState.Play);
		}

		private void btnPause_Click(object sender, RoutedEventArgs e)
		{
			btnPause.Visibility = System.Windows.Visibility.Collapsed;
			btnPlay.Visibility = System.Windows.Visibility.Visible;

			player.Pause();

			SetPlayState(PlayerLib.PlayState.Pause);
		}

		public void btnStop_Click(object sender, RoutedEventArgs e)
		{
			player.Stop();

			if (player != null)
			{
				player.SeekTo(TimeSpan.Zero);
			}
		}

		private void btnStepBegin_Click(object sender, RoutedEventArgs e)
		{
			if (player != null)
			{
				player.SeekTo(TimeSpan.Zero);
			}
		}

		/// <summary>
		/// Pauses, then requests the largest possible TimeSpan, a position past any source
		/// duration.
		/// </summary>
		private void btnStepEnd_Click(object sender, RoutedEventArgs e)
		{
			if (player != null)
			{
				btnPause.Visibility = System.Windows.Visibility.Collapsed;
				btnPlay.Visibility = System.Windows.Visibility.Visible;

				if (player.PlayState == PlayerLib.PlayState.Play)
					player.Pause();

				player.SeekTo(new TimeSpan(Int64.MaxValue));
			}
		}

		/// <summary>
		/// Goes through menuItemMute_Click, which toggles from the player's state and also updates
		/// btnMute, whereas btnMute_Click follows the button's check state.
		/// </summary>
		private void MuteExecute()
		{
			this.menuItemMute_Click(null, null);
		}

		/// <summary>
		/// Muting saves the volume and drops the slider to 0, whose ValueChanged sets volume 0 and
		/// mute. Unmuting restores the slider. For example, at 60, mute saves 60, and unmute sets
		/// the slider back to 60 and clears mute.
		/// </summary>
		private void btnMute_Click(object sender, RoutedEventArgs e)
		{
			player.Mute = this.Mute = btnMute.IsChecked == true;

			if (player.Mute)
			{
				_volumeBeforeMute = this.Volume;
				sliderVolume.Value = 0;
			}
			else
			{
				sliderVolume.Value = _volumeBeforeMute;
			}
		}

		/// <summary>
		/// Updates only the Play and Pause buttons. Load looks the same as Pause, and any other
		/// state leaves the buttons unchanged.
		/// </summary>
		public void SetPlayState(PlayerLib.PlayState PlayState)
		{
			_logger.Debug("SetPlayState to " + PlayState);

			switch (PlayState)
			{
				case PlayerLib.PlayState.Play:
					btnPause.Visibility = System.Windows.Visibility.Visible;
					btnPlay.Visibility = System.Windows.Visibility.Collapsed;
					break;

				case PlayerLib.PlayState.Pause:
					btnPause.Visibility = System.Windows.Visibility.Collapsed;
					btnPlay.Visibility = System.Windows.Visibility.Visible;
					break;

				case PlayerLib.PlayState.Load:
					btnPause.Visibility = System.Windows.Visibility.Collapsed;
					btnPlay.Visibility = System.Windows.Visibility.Visible;
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Syncs the buttons to the player. Play clears _startPlay, so a later slider press in
		/// Pause no longer resumes on release. Pause clears MustStepForwardWaitForPause.
		/// </summary>
		private void PlayerStateChangedHandler()
		{
			_logger.Debug("PlayerStateChangedHandler");
			SetPlayState(player.PlayState);

			switch (player.PlayState)
			{
				case PlayerLib.PlayState.Play:
					_startPlay = false;
					break;

				case PlayerLib.PlayState.Pause:
					if (MustStepForwardWaitForPause)
					{
						MustStepForwardWaitForPause = false;
					}
					break;
			}
		}

		/// <summary>
		/// Creates the player, hooks up the controls and hosts it in the player grid.
		/// </summary>
		/// <param name="handler">Handler called when the player is loaded</param>
		/// <param name="StartTime">Start position</param>
		public void LoadPlayer(PlayerLib.Player.StateChangeHandler handler, TimeSpan StartTime)
		{
			// The player is created before SetSliderValueBinding, which reads its state. Mouse
			// handlers on slTime are registered with handledEventsToo so they run even after the
			// slider has marked an event handled.
			_logger.Debug("Load");
			WindowsFormsHost host = new WindowsFormsHost();

			player = new PlayerLib.Player();

			SetSliderValueBinding();


			slTime.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(slTrack_MouseLeftButtonDown), true);
			slTime.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(slTrack_MouseLeftButtonUp), true);
			// The key handlers skip handled events, since the preview handlers already act on the
			// keys they mark.
			slTime.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(Window_KeyDown), false);
			slTime.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(Window_KeyUp), false);
			slTime.MouseLeave += slTrack_MouseLeave;

			// Loaded goes to the caller's handler, errors go to PlayerError, and the player's own
			// maximize request toggles the editor window.
			player.Loaded += handler;
			player.Error += PlayerError;
			player.Maximized += Maximize;

			btnPause.Visibility = System.Windows.Visibility.Collapsed;

			// One-way binding, so the time label follows the player's CurrentTimeString and
			// replaces the constructor's placeholder.
			System.Windows.Data.Binding bind = new System.Windows.Data.Binding("CurrentTimeString");
			bind.Source = player;
			bind.Mode = System.Windows.Data.BindingMode.OneWay;
			lblCurTime.SetBinding(ContentControl.ContentProperty, bind);

			// Applies the editor's stored mute and volume to the new player. Setting
			// sliderVolume.Value can raise sliderVolume_ValueChanged, which writes the volume back
			// and mutes at 0.
			player.Mute = Mute;
			player.Volume = Volume;
			btnMute.IsChecked = player.Mute;
			sliderVolume.Value = Volume;

			// Registered with handledEventsToo so press and release reach these handlers even when
			// the button has marked them handled.
			btnStepBack.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(StepBack_MouseLeftButtonDown), true);
			btnStepBack.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(StepBack_MouseLeftButtonUp), true);
			btnStepForward.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(StepForward_MouseLeftButtonDown), true);
			btnStepForward.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(StepForward_MouseLeftButtonUp), true);

			btnStepBack.MouseLeave += StepBack_MouseLeave;
			btnStepForward.MouseLeave += StepForward_MouseLeave;

			// The player is put into the visual tree last, after all its handlers are attached.
			host.Child = player;
			grPlayer.Children.Add(host);
		}

		/// <summary>
		/// Calls LoadedHandler first so the waiting dialog closes and the UI is enabled before the
		/// message box. It then forces a real close of the editor.
		/// </summary>
		private void PlayerError(string textError)
		{
			LoadedHandler();

			DravotoDialog.Show(QuavaLia.MsgTitlePlayerError, QuavaLia.MsgTextPlayerWillBeClosed);

			slideEdit.RealClose = true;
			slideEdit.DialogResult = false;
		}

		#region step back
		/// <summary>
		/// Leaving the button while it is held ends stepping, as a release would.
		/// </summary>
		private void StepBack_MouseLeave(object sender, MouseEventArgs e)
		{
			_logger.Debug("StepBack_MouseLeave");
			if (_stepBack)
			{
				StepBack_MouseLeftButtonUp(null, null);
			}
		}

		private DispatcherTimer _stepBackTimer;

		/// <summary>
		/// Stops repeating, ends the player's seek, and restores the stored mute state that the
		/// press overrode.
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
			player.Mute = Mute;
			_stepBack = false;
		}

		bool _stepBack = false;

		/// <summary>
		/// Mutes, takes one step at once by calling the tick handler directly, then keeps stepping
		/// from the timer while the button is held.
		/// </summary>
		private void StepBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_logger.Debug("Step Backward Down");
			_stepBack = true;

			btnPause.Visibility = System.Windows.Visibility.Collapsed;
			btnPlay.Visibility = System.Windows.Visibility.Visible;

			player.Mute = true;

			_stepBackTimer = new DispatcherTimer(DispatcherPriority.Input);
			_stepBackTimer.Interval = TimeSpan.FromMilliseconds(500);
			_stepBackTimer.Tick += OnStepBackTimer;
			OnStepBackTimer(null, null);
			_stepBackTimer.Start();
		}

		/// <summary>
		/// Direct calls pass null. The first real tick still sees 500 ms and switches the interval
		/// to the frame duration. Holding therefore gives one step, a 500 ms wait, and then one
		/// step per frame, for example every 40 ms with a 40 ms FrameDur.
		/// </summary>
		private void OnStepBackTimer(Object obj, EventArgs e)
		{
			_logger.Debug("OnStepBackTimer");
			if (_stepBackTimer != null)
			{
				if (obj != null && _stepBackTimer.Interval == TimeSpan.FromMilliseconds(500))
				{
					_stepBackTimer.Interval = player.FrameDur;
				}
				player.Step(2);
			}
		}

		#endregion

		#region step forward
		private void StepForward_MouseLeave(object sender, MouseEventArgs e)
		{
			_logger.Debug("StepForward_MouseLeave");
			if (_stepForward)
			{
				StepForward_MouseLeftButtonUp(null, null);
			}
		}

		private DispatcherTimer _stepForwardTimer;

		/// <summary>
		/// When no repeat timer exists, for example on a Right key-up after stepping already ended,
		/// a single step is taken instead.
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
			player.Mute = Mute;
			_stepForward = false;
		}

		bool _stepForward;
		/// <summary>
		/// Cleared on release and when the player reports Pause.
		/// </summary>
		public bool MustStepForwardWaitForPause;

		/// <summary>
		/// Same press sequence as StepBack_MouseLeftButtonDown, but the ticks call player.Step(1).
		/// </summary>
		private void StepForward_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_stepForward = true;

			btnPause.Visibility = System.Windows.Visibility.Collapsed;
			btnPlay.Visibility = System.Windows.Visibility.Visible;

			player.Mute = true;

			_stepForwardTimer = new DispatcherTimer(DispatcherPriority.Input);
			_stepForwardTimer.Interval = TimeSpan.FromMilliseconds(500);
			_stepForwardTimer.Tick += OnStepForwardTimer;
			OnStepForwardTimer(null, null);
			_stepForwardTimer.Start();
		}

		/// <summary>
		/// Same timing as OnStepBackTimer: an immediate step, a 500 ms wait, then one step per
		/// FrameDur.
		/// </summary>
		private void OnStepForwardTimer(Object obj, EventArgs e)
		{
			_logger.Debug("OnStepBackTimer");
			if (_stepForwardTimer != null)
			{
				if (obj != null && _stepForwardTimer.Interval == TimeSpan.FromMilliseconds(500))
				{
					_stepForwardTimer.Interval = player.FrameDur;
				}
				player.Step(1);
			}
		}
		#endregion

		/// <summary>
		/// Tracks whether player_CurrentTimeChange is subscribed, so SetSliderValueBinding never
		/// adds it twice.
		/// </summary>
		bool _playerCurTimer;

		/// <summary>
		/// Handles the key down events
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// With cbFrameDur open or focused, the keys move its selection within bounds. Up at
			// the first item, or Down at the last item, falls through to the player keys below, so
			// the volume changes instead.
			if (cbFrameDur.IsDropDownOpen || cbFrameDur.IsFocused)
			{
				if (e.Key == Key.Up && cbFrameDur.SelectedIndex != 0)
				{
					cbFrameDur.SelectedIndex--;
					return;
				}
				else if (e.Key == Key.Down && cbFrameDur.SelectedIndex != cbFrameDur.Items.Count - 1)
				{
					cbFrameDur.SelectedIndex++;
					return;
				}
				else if (e.Key == Key.Home)
				{
					cbFrameDur.SelectedIndex = 0;
					return;
				}
				else if (e.Key == Key.End)
				{
					cbFrameDur.SelectedIndex = cbFrameDur.Items.Count - 1;
					return;
				}
			}

			// The player keys are ignored while the photo panel is shown. The _stepForward and
			// _stepBack guards stop key auto-repeat from restarting the step timer.
			if (!dropOutEditSS.IsShown)
			{

			if (e.Key == Key.Right)
			{
				if (!_stepForward)
				{
					StepForward_MouseLeftButtonDown(null, null);
				}
			}
			else if (e.Key == Key.Left)
			{
				if (!_stepBack)
				{
					StepBack_MouseLeftButtonDown(null, null);
				}
			}
			else if (e.Key == Key.Up)
			{
				menuItemVolumeUp_Click(null, null);
			}
			else if (e.Key == Key.Down)
			{
				menuItemVolumeDown_Click(null, null);
			}
			}
		}

		/// <summary>
		/// Handles the key up events
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Window_KeyUp(object sender, KeyEventArgs e)
		{
			// Releasing an arrow ends stepping. Space toggles play and pause on key-up, choosing
			// the action by which button is visible.
			if (!dropOutEditSS.IsShown)
			{
				if (e.Key == Key.Right)
				{
					StepForward_MouseLeftButtonUp(null, null);
				}
				else if (e.Key == Key.Left)
				{
					StepBack_MouseLeftButtonUp(null, null);
				}
				else if (e.Key == Key.Space)
				{
					if (btnPause.Visibility == System.Windows.Visibility.Visible)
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
			}
		}

		/// <summary>
		/// Handles the preview key down events
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Tunnelling runs before the combo box or slider can use the arrow keys. The keys are
			// marked handled and forwarded to Window_KeyDown. Space is marked here but only acts
			// on key-up.
			if (cbFrameDur.IsDropDownOpen || cbFrameDur.IsFocused)
			{
				if (e.Key == Key.End || e.Key == Key.Up || e.Key == Key.Home || e.Key == Key.Down)
				{
					e.Handled = true;
					Window_KeyDown(null, e);
					return;
				}
			}
			if (!dropOutEditSS.IsShown)
			{

			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Space || e.Key == Key.Up || e.Key == Key.Down)
			{
				e.Handled = true;
				Window_KeyDown(null, e);
			}
			else if (e.Key == Key.Home)
			{
				// Home and End seek to the start and past the end.
				e.Handled = true;
				btnStepBegin_Click(null, null);
			}
			else if (e.Key == Key.End)
			{
				e.Handled = true;
				btnStepEnd_Click(null, null);
			}
			}
		}

		/// <summary>
		/// Handles the preview key up events
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (!dropOutEditSS.IsShown)
			{
			// Marks these keys handled and forwards them, so their key-up acts once, here, before
			// any control sees it.
			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Space)
			{
				e.Handled = true;
				Window_KeyUp(null, e);
			}
			}
		}

		public void SetSliderValueBinding()
		{
			_logger.Debug("SetSliderValueBinding: DragDrop = " + _dragDrop);


			// Skipped during a drag so the slider stays under the mouse. Otherwise it syncs
			// immediately and subscribes to time changes once.
			if (!_dragDrop)
			{
				player_CurrentTimeChange();

				if (!_playerCurTimer)
				{
					player.CurrentTimeChange += player_CurrentTimeChange;
					_playerCurTimer = true;
				}
			}
			return;
		}

		private void player_CurrentTimeChange()
		{
			// Near either end, within 100 ms, the current frame's bounds decide the step buttons.
			// A bound of -1 ticks falls back to the current time. Step back is disabled at or
			// before zero, and step forward at or after the duration.
			if (player.CurrentTime < TimeSpan.FromMilliseconds(100) ||
			    player.CurrentTime > player.SourceDuration - TimeSpan.FromMilliseconds(100))
			{
				TimeSpan start;
				TimeSpan end;

				player.CurrentTimeStartEndFrame(out start, out end);

				if ((start.Ticks != -1 && start.Ticks <= 0) || (start.Ticks == -1 && player.CurrentTime.Ticks <= 0))
				{
					btnStepBack.IsEnabled = false;
				}
				else
				{
					btnStepBack.IsEnabled = true;
				}


				if ((end.Ticks != -1 && end >= player.SourceDuration) || (end.Ticks == -1 && player.CurrentTime>= player.SourceDuration))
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

			// The slider follows the player while stepping, or when SeekTime is -1. It moves only
			// if the gap is at least 100 / ActualWidth, for example 0.2 with a 500-wide slider.
			if (_stepBack || _stepForward)
			{
				double diff = 100.0 / slTime.ActualWidth;

				if (Math.Abs(player.CurrentTimeInPercent - slTime.Value) >= diff)
					slTime.Value = player.CurrentTimeInPercent;
			}
			else if (player.SeekTime == -1)
			{
				double diff = 100.0 / slTime.ActualWidth;

				if (Math.Abs(player.CurrentTimeInPercent - slTime.Value) >= diff)
					slTime.Value = player.CurrentTimeInPercent;
			}

			return;
		}

		public void CancelSliderValueBinding()
		{
			_logger.Debug("CancelSliderValueBinding");
			slTime.Value = slTime.Value;
		}

		/// <summary>
		/// Attached only during a drag held past 100 ms, so each slider move seeks live.
		/// </summary>
		private void slTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (_dragDrop)
			{
				player.CurrentTimeInPercent = e.NewValue;
			}
		}

		#endregion

		#endregion

		#region menu functions

		private void menuItemVolumeUp_Click(object sender, RoutedEventArgs e)
		{
			// Volume rises in steps of 10 up to 100, on both the player and the editor. Above 90
			// the slider is set to 100, and its ValueChanged applies that. For example, 95 becomes
			// 100.
			if (player.Volume <= 90)
			{
				player.Volume = (byte)(player.Volume + 10);
				this.Volume = (byte)(this.Volume + 10);
				sliderVolume.Value = this.Volume;
			}
			else
			{
				sliderVolume.Value = 100;
			}
		}

		private void menuItemVolumeDown_Click(object sender, RoutedEventArgs e)
		{
			// At 10 or more the volume drops by 10. Below 10 the slider goes to 0, which mutes
			// through ValueChanged.
			if (player.Volume >= 10)
			{
				player.Volume = (byte)(player.Volume - 10);
				this.Volume = (byte)(this.Volume - 10);
				sliderVolume.Value = this.Volume;
			}
			else
			{
				sliderVolume.Value = 0;
			}
		}

		private void menuItemMute_Click(object sender, RoutedEventArgs e)
		{
			// Toggles from the player's current state and mirrors the result into the editor and
			// the mute button.
			player.Mute = this.Mute = !player.Mute;
			btnMute.IsChecked = player.Mute;

			if (player.Mute)
			{
				_volumeBeforeMute = this.Volume;
				sliderVolume.Value = 0;
			}
			else
			{
				sliderVolume.Value = _volumeBeforeMute;
			}
		}

		/// <summary>
		/// Volume restored on unmute. It stays 0 until the first mute stores a value.
		/// </summary>
		private byte _volumeBeforeMute;

		private void menuItemPlay_Click(object sender, RoutedEventArgs e)
		{
			// Same play and pause toggle as the Space key.
			if (btnPause.Visibility == System.Windows.Visibility.Visible)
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

		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			
		}

		#endregion

		#region DropOutRegion

		private void dropOutEditSS_IsClosing(object sender)
		{
			// The panel is not closed directly. It is blocked from closing itself, and the view
			// model is told to close it.
			dropOutEditSS.CanClose = false;
			if (DataContext != null)
				(DataContext as SlideShowEditViewModel).SetDropOutSSOpen(false);
		}

		#region Manage DropOut

		/// <summary>
		/// Tunnelling, so it runs before the clicked control.
		/// </summary>
		private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (DataContext != null)
			{
				if ((DataContext as SlideShowEditViewModel).DOPhotoVisible)
				{
					// if i click outside dropout => close it
					if (!dropOutEditSS.IsMouseOver && !btnDOPhoto.IsMouseOver)
					{
						(DataContext as SlideShowEditViewModel).SetDropOutSSOpen(false);
					}

					// Used for Unselect listbox items if click in empty area in dropout
					if (dropOutEditSS.IsMouseOver && !lboxUserPhoto.IsMouseOver && !btnAddPhoto.IsMouseOver
						&& !btnDeletePhoto.IsMouseOver && !btnRandomPhoto.IsMouseOver)
					{
						lboxUserPhoto.SelectedItems.Clear();
					}
				}
			}
		}

		private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Lock action mouse up on main windows 
			if (DataContext != null)
			{
				if ((DataContext as SlideShowEditViewModel).DOPhotoVisible)
				{
					if (!dropOutEditSS.IsMouseOver && !btnDOPhoto.IsMouseOver)
					{
						// Also swallows the mouse-up of the click that closed the panel, so the
						// control under the pointer does not act on it.
						e.Handled = true;
					}
				}
			}
		}

		#endregion

		public void SetDropOutVisible(bool isVisible)
		{
			// Always passes false to SetDropOutSSOpen, whatever isVisible holds.
			if (DataContext != null)
				(DataContext as SlideShowEditViewModel).SetDropOutSSOpen(false);
		}

		/// <summary>
		/// Photo list changes are delegated to the view model, which must be the DataContext.
		/// </summary>
		private void AddPhoto_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as SlideShowEditViewModel).AddPhotosFromDialog();
		}

		/// <summary>
		/// Every selected item must be a SlideShowPhotoItemViewModel, or Cast fails when the
		/// sequence is enumerated.
		/// </summary>
		private void DeletePhoto_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as SlideShowEditViewModel).RemovePhotos(lboxUserPhoto.SelectedItems.Cast<SlideShowPhotoItemViewModel>());
		}

		private void RandomPhoto_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as SlideShowEditViewModel).ShufflePhotos();
		}

		/// <summary>
		/// Adds the photos among the files copied to the clipboard.
		/// </summary>
		private void mnPaste_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as SlideShowEditViewModel).AddPhotos(Clipboard.GetFileDropList().Cast<string>());
		}

		#endregion

		#region Mute Volume

		private void btnMute_MouseEnter(object sender, MouseEventArgs e)
		{
			// Hovering the mute button reveals the volume slider and its backdrop, unless the
			// photo panel is shown.
			if (!dropOutEditSS.IsShown)
			{
				if (sliderVolume.Visibility != System.Windows.Visibility.Visible)
				{
					rectVolume.Visibility = System.Windows.Visibility.Visible;
					sliderVolume.Visibility = System.Windows.Visibility.Visible;
				}
			}
		}

		private void btnMute_MouseLeave(object sender, MouseEventArgs e)
		{
			// Stays open if the pointer moved from the button onto the backdrop rectangle.
			if (!rectVolume.IsMouseOver)
			{
				rectVolume.Visibility = System.Windows.Visibility.Collapsed;
				sliderVolume.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		private void sliderVolume_MouseLeave(object sender, MouseEventArgs e)
		{
				rectVolume.Visibility = System.Windows.Visibility.Collapsed;
				sliderVolume.Visibility = System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// Every volume change ends up here. It writes the byte value, truncated (57.8 becomes 57),
		/// to both the player and the editor, fills the track up to the value, mutes at 0 and
		/// unmutes at any other value.
		/// </summary>
		private void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			player.Volume = (byte)e.NewValue;
			this.Volume = (byte)e.NewValue;
			sliderVolume.SelectionEnd = e.NewValue;

			if (e.NewValue == 0)
			{
				player.Mute = this.Mute = true;

				btnMute.IsChecked = true;
			}
			else if(this.Mute) 
			{
				player.Mute = this.Mute = false;
				btnMute.IsChecked = false;
			}
		}

		private void rectVolume_MouseLeave(object sender, MouseEventArgs e)
		{
			// Stays open if the pointer moved from the backdrop onto the slider.
			if (!sliderVolume.IsMouseOver && sliderVolume.Visibility == System.Windows.Visibility.Visible)
			{
				rectVolume.Visibility = System.Windows.Visibility.Collapsed;
				sliderVolume.Visibility = System.Windows.Visibility.Collapsed;
			}
		}
		#endregion
	}
}
