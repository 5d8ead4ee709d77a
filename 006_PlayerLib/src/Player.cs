/*
 * Wraps an ActiveX media player control in a WinForms UserControl and orders the seeks, frame
 * steps and scene searches that the control reports back through status events. Every time value
 * kept here is a count of microseconds, turned into a TimeSpan by multiplying by ten ticks. A seek
 * closes the _CanSeek gate. Requests that arrive while the gate is closed only overwrite
 * _SeekTime, playState and _CurrentTime, or add to _CountSteps. fmplayer_StatusChange reopens the
 * gate through CheckNextSeek when the control reports the seek finished or failed, and
 * CheckNextSeek then replays what was left pending. During a scene search, Stop and the step
 * methods stop the search and park their intent in _actionAfterSeek until the control reports the
 * search over and CheckNextAction runs.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Drawing;


using System.Windows.Forms;


namespace PlayerLib
{
    #region Main class
    /// <summary>
    /// Implements INotifyPropertyChanged so bindings can follow CurrentTime, CurrentTimeInPercent,
    /// CurrentTimeString and Duration. It also raises its own events for load, play-state, error
    /// and seek or search changes that the control reports.
    /// </summary>
    public class Player : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Disposes the designer components on the disposing path. This is separate from the
        /// parameterless Dispose below, which closes the player or defers closing it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Player));
            this.fmplayerUC = new AxPlayerMSLib.AxPlayerMS();
            ((System.ComponentModel.ISupportInitialize)(this.fmplayerUC)).BeginInit();
            this.SuspendLayout();
            // 
            // fmplayerUC
            // 
            this.fmplayerUC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fmplayerUC.Enabled = true;
            this.fmplayerUC.Location = new System.Drawing.Point(0, 0);
            this.fmplayerUC.Name = "fmplayerUC";
            this.fmplayerUC.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("fmplayerUC.OcxState")));
            this.fmplayerUC.Size = new System.Drawing.Size(284, 264);
            this.fmplayerUC.TabIndex = 0;
            this.fmplayerUC.CurrentTime += new AxPlayerMSLib._DPlayerMSEvents_CurrentTimeEventHandler(this.fmplayer_CurrentTime);
            this.fmplayerUC.StatusChange += new AxPlayerMSLib._DPlayerMSEvents_StatusChangeEventHandler(this.fmplayer_StatusChange);
            this.fmplayerUC.ButtonDblL += new AxPlayerMSLib._DPlayerMSEvents_ButtonDblLEventHandler(this.fmplayer_ButtonDblL);
            // 
            // Player
            // 
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Controls.Add(this.fmplayerUC);
            this.Name = "Player";
            ((System.ComponentModel.ISupportInitialize)(this.fmplayerUC)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        #region Fileds

        #region private



        #endregion

        #region protected

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. Callers pass property names as
        /// string literals, so renaming a property means updating those strings as well.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region public

        public delegate void ErrorEventHandler(string errorText);
        /// <summary>
        /// Starts with an empty delegate, so fmplayer_StatusChange invokes it without a null check.
        /// Each listed error state except NoErr and the seek, step and scene failures sends the
        /// same text, and the specific code goes only to the log.
        /// </summary>
        public event ErrorEventHandler Error = delegate { };
       

        /// <summary>
        /// Loaded and Closed come from load-state reports and Maximized from the control's
        /// ButtonDblL event. Stoped is raised on every play-state report, whatever the new state
        /// is.
        /// </summary>
        public delegate void StateChangeHandler();
        public event StateChangeHandler Loaded;
        public event StateChangeHandler Stoped;
        public event StateChangeHandler Closed;
        public event StateChangeHandler Maximized;
        /// <summary>
        /// MustSetSliderBinding fires after a rejected seek and when CheckNextSeek resolves steps
        /// or a finished seek. It also fires once from the next CurrentTime report when mustSet is
        /// raised. CurrentTimeChange accompanies the time notifications in Open, Stop, tmPlay_Tick
        /// and fmplayer_CurrentTime.
        /// </summary>
        public event StateChangeHandler MustSetSliderBinding;
        public event StateChangeHandler CurrentTimeChange;

        public delegate void SeekStatusChangeHandler(bool begin);
        /// <summary>
        /// Raised only with false, from CheckNextSeek, when a seek finishes with no target or steps
        /// left pending.
        /// </summary>
        public event SeekStatusChangeHandler SeekStatusChange;

        public delegate void SceneSearchingChangedHandler(bool IsSearching);
        /// <summary>
        /// Has an empty-delegate default like Error. It is raised with true after SceneSearchStart
        /// succeeds, and with false when a stop is requested or when the control reports that the
        /// search ended or failed.
        /// </summary>
        public event SceneSearchingChangedHandler SceneSearchingCnange = delegate { };

        /// <summary>
        /// Replacing the control through this setter does not add the new control to Controls. It
        /// also does not attach the CurrentTime, StatusChange and ButtonDblL handlers that
        /// InitializeComponent wired to the first control.
        /// </summary>
        public AxPlayerMSLib.AxPlayerMS player
        {
            get
            {
                return fmplayerUC;
            }
            set
            {
                fmplayerUC = value;
            }
        }

        /// <summary>
        /// Pending seek target in microseconds, or -1 when there is none. Setting it from outside
        /// changes what CheckNextSeek replays after the running seek.
        /// </summary>
        public long SeekTime
        {
            get
            {
                return _SeekTime;
            }
            set
            {
                _SeekTime = value;
            }
        }

        /// <summary>
        /// Frame length as a TimeSpan. It is zero until Open has computed _FrameDur.
        /// </summary>
        public TimeSpan FrameDur
        {
            get
            {
                return TimeSpan.FromTicks(_FrameDur * 10);
            }
        }


        /// <summary>
        /// True while the gate is closed, that is, while a seek is in flight or a target is waiting
        /// on a search stop.
        /// </summary>
        public bool IsSeeking
        {
            get
            {
                return _CanSeek == 0;
            }
        }


        #endregion

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Fields
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private new System.ComponentModel.IContainer components;
        private AxPlayerMSLib.AxPlayerMS fmplayerUC;
        FMMediaSourceLib.MediaSource Source = null;

        /// <summary>
        /// Latest target requested while the gate was closed, with -1 meaning none. Only the last
        /// request survives.
        /// </summary>
        long _SeekTime = -1;
        /// <summary>
        /// Intent recorded while a search blocks it. CheckNextAction runs Stop, Pause or Play for
        /// those values and clears every other value, while CheckNextSeek closes the player for
        /// Close.
        /// </summary>
        public ActionAfterSeek _actionAfterSeek = ActionAfterSeek.None;
        /// <summary>
        /// Net frame steps (+1 forward, -1 back) requested since the control last accepted a seek.
        /// SeekTo resets it to zero on accept and on reject.
        /// </summary>
        long _CountSteps = 0;
        /// <summary>
        /// Frame length in microseconds, set by SetFrameDur during Open.
        /// </summary>
        long _FrameDur = 0;
        /// <summary>
        /// Displayed position in microseconds. After a seek to the end it holds long.MaxValue until
        /// CheckNextSeek replaces it with the control's CTime.
        /// </summary>
        long _CurrentTime;
        /// <summary>
        /// When true, the next CurrentTime report fires MustSetSliderBinding once and then clears
        /// the flag.
        /// </summary>
        bool mustSet;
        /// <summary>
        /// SeekTo sets the gate to 0, and CheckNextSeek or a rejected seek sets it back to 1. Play,
        /// Pause, Dispose and the step methods check it before touching the control.
        /// </summary>
        volatile int _CanSeek = 1;  //проверка можен ли сейчас плеер проигрывать определенный кадр
        /// <summary>
        /// SceneSearchStart sets this flag, and it is cleared only when the control reports the
        /// search stopped or failed, not by SceneSearchStop.
        /// </summary>
        public bool IsSearching = false; //идет ли сейчас скриншотинг
        #endregion

        #region Constructor
        public Player()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods - public

        /// <summary>
        /// Closes at once when no seek is running. Otherwise it records Close, which CheckNextSeek
        /// carries out when the control reports the seek finished or failed.
        /// </summary>
        public void Dispose()
        {
            if (_CanSeek == 1) Close();
            else
            {
                _logger.Debug("Set mustClose to player");
                _actionAfterSeek = ActionAfterSeek.Close;
            }
        }

        /// <summary>
        /// Derives the frame length in microseconds from the frame rate of the format returned for
        /// the track, plus one. For example, 25 fps gives 1000000 / 25 + 1 = 40001. When the format
        /// is not a FormatCodecVideo, 40000 is used. Source must be set before this runs.
        /// </summary>
        void SetFrameDur()
        {
            var defVstream = Source.GetTrackCodecFormat(0x10, 0);
            var formatVideo = defVstream as WelroTo.FormatCodecVideo;
            if (formatVideo == null)
                _FrameDur = 40000;
            else
            {
                _FrameDur = (Int64)(1000000 / formatVideo.FrameRate);
                _FrameDur += 1;
            }
        }

        /// <summary>
        /// Stores the source and frame length before asking the control to open, so both stay set
        /// even when opening fails. On success it sets the start position and notifies bindings
        /// without waiting for a CurrentTime report.
        /// </summary>
        public bool Open(FMMediaSourceLib.MediaSource source, Int64 time)
        {
            _logger.Debug("Open function begin");
            Source = source;
            SetFrameDur();
            _logger.Debug(Source.Duration);
            _logger.Debug("fmplayer.Open()");
            if (!fmplayerUC.Open(source, time))
            {
                _logger.Warn("Open function end: not opened");
                return false;
            }
            _CurrentTime = time;
            OnPropertyChanged("CurrentTimeInPercent");
            OnPropertyChanged("CurrentTime");
            OnPropertyChanged("CurrentTimeString");
            if (CurrentTimeChange != null)
                CurrentTimeChange();
            _logger.Debug("Open function end: opened");
            return true;
        }
               

        /// <summary>
        /// Opens at position 0.
        /// </summary>
        public bool Open(FMMediaSourceLib.MediaSource source)
        {
            return Open(source, 0);
        }

        /// <summary>
        /// Returns false when nothing is loaded. During a scene search it only requests the search
        /// stop and returns false without playing. While a seek is in flight it records Play, so
        /// CheckNextSeek starts playback afterwards, and returns true.
        /// </summary>
        public bool Play()
        {
            if (fmplayerUC.LoadState == (int)LoadState.Loaded)
            {
                _logger.Debug("Try play");
                if (IsSearching)
                {
                    SceneSearchStop();
                    return false;
                }
                
                if (_CanSeek == 1)
                {
                    _logger.Debug("Play");
                    if (!fmplayerUC.Play())
                    {
                        _logger.Debug("Play returns false");
                        return false;
                    }
                    return true;
                }
                else
                {
                    playState = PlayState.Play;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Seeks with play requested. Dividing ticks by ten gives microseconds, for example 1.5 s =
        /// 15,000,000 ticks → 1,500,000. True means the seek was issued or queued, not that
        /// playback started.
        /// </summary>
        public bool Play(TimeSpan time)
        {
            if (fmplayerUC.LoadState == (int)LoadState.Loaded)
            {
                _logger.Debug("Play (seek to " + time + ")");
                SeekTo(time.Ticks / 10, PlayState.Play);
                return true;
            }
            
            else return false;
        }

        /// <summary>
        /// Play state to restore after the running seek. SeekTo, Play and Pause set it, and
        /// CheckNextSeek consumes it. It is reset to Pause before any direct resume, so the resume
        /// is not repeated later.
        /// </summary>
        PlayState playState = PlayState.Pause;

        /// <summary>
        /// Follows the same pattern as Play. It stops a running search instead of pausing, pauses
        /// the control when the gate is open, and otherwise records Pause for after the seek.
        /// </summary>
        public void Pause()
        {
            _logger.Debug("Pause " + fmplayerUC.LoadState);
            if (fmplayerUC.LoadState == (int)LoadState.Loaded)
            {
                if (IsSearching)
                {
                    SceneSearchStop();
                    return;
                }
                if (_CanSeek == 1)
                {
                    fmplayerUC.Pause();
                    return;
                }
                else
                {
                    playState = PlayState.Pause;
                }
            }
        }

        /// <summary>
        /// Acts only in the Stop, Pause or Play states. During a search it records Stop, which
        /// CheckNextAction runs once the control reports the search over. Otherwise it stops the
        /// control and resets the position to zero, with no notification for CurrentTimeString.
        /// </summary>
        public void Stop()
        {
            if (fmplayerUC.LoadState == (int)LoadState.Loaded)
            {
                if ((fmplayerUC.PlayState == (int)PlayState.Stop) || (fmplayerUC.PlayState == (int)PlayState.Pause) || (fmplayerUC.PlayState == (int)PlayState.Play))
                {
                    _logger.Debug("Stop");
                    if (IsSearching)
                    {
                        _actionAfterSeek = ActionAfterSeek.Stop;
                        SceneSearchStop();
                        return;
                    }
                    fmplayerUC.Stop();

                    _CurrentTime = 0;
                    OnPropertyChanged("CurrentTime");
                    OnPropertyChanged("CurrentTimeInPercent");
                    if (CurrentTimeChange != null)
                        CurrentTimeChange();
                }
            }
        }

        /// <summary>
        /// Closes the control and removes it from Controls. The fmplayerUC field stays assigned, so
        /// later calls still reach the closed control.
        /// </summary>
        public void Close()
        {
            _logger.Debug("Close");
            fmplayerUC.Close();
            this.Controls.Remove(fmplayerUC);
        }

        /// <summary>
        /// Public seek that keeps the current play or pause state. Dividing ticks by ten gives
        /// microseconds.
        /// </summary>
        public void SeekTo(TimeSpan time)
        {
            _logger.Debug("SeekTo(TimeSpan time) function");
            SeekTo(time.Ticks / 10);
        }

        /// <summary>
        /// Resumes playback after the seek only if the control is playing right now; any other
        /// state seeks paused.
        /// </summary>
        void SeekTo(Int64 time)
        {
            PlayState play = PlayState.Pause;
            if (fmplayerUC.PlayState == (int)PlayState.Play)
                play = PlayState.Play;
            SeekTo(time, play);
        }

        /// <summary>
        /// With the gate open, this closes the gate and asks the control to seek. The gate stays
        /// closed until fmplayer_StatusChange leads to CheckNextSeek. With the gate closed, it only
        /// stores the target and play state, so a burst of requests collapses to the last one. The
        /// exact flag skips clamping; callers set it for frame-boundary targets from
        /// CurrentTimeStartEndFrame.
        /// </summary>
        void SeekTo(Int64 time, PlayState play, bool exact = false)
        {

            _logger.Debug("Seek to function enter: SeekTime = " + TimeSpan.FromTicks(time * 10) + " playState = " + play);
            if (IsSearching)
            {
                _logger.Debug("Seek to function enter: player is searching, stop it");
                SceneSearchStop(); //здесь ждать не нужно
                // Forces the else branch below, so this target waits in _SeekTime until the
                // search-stop report runs CheckNextAction and then CheckNextSeek.
                _CanSeek = 0;
            }

            if (_CanSeek == 1)
            {
                _CanSeek = 0;
                if (fmplayerUC.LoadState == (int)LoadState.Loaded)
                {
                    playState = play;
                    Int64 seek;
                    if (exact)
                        seek = time;
                    else
                    {
                        // Clamps the target to 0..Duration, then sends any target inside the last
                        // frame to long.MaxValue. For example, Duration 10,000,000 and _FrameDur
                        // 40,001 put the cut-off at 9,960,000, so 9,970,000 becomes MaxValue.
                        seek = Math.Min(time, Source.Duration);
                        seek = Math.Max(seek, 0);
                        if (seek > (Source.Duration - _FrameDur + 1))
                        {
                            _logger.Info("Seek to end");
                            seek = long.MaxValue;
                        }
                    }
                    _logger.Debug("Seek to " + seek);


                {
                    // Accepted: clears the pending target and steps and shows the target at once.
                    // The gate remains closed until completion is reported.
                    if (fmplayerUC.SeekTo(seek))
                    {
                        _SeekTime = -1;
                        _CountSteps = 0;
                        _CurrentTime = seek;
                        _logger.Debug("SeekTo returns true");

                    }
                    else
                    {
                        // Rejected: the gate is reopened here rather than in CheckNextSeek. A
                        // requested play is resumed directly, with playState reset to Pause first,
                        // and the slider is asked to rebind.
                        _logger.Debug("SeekTo returns false");
                        _SeekTime = -1;
                        _CountSteps = 0;
                        _CanSeek = 1;
                        if (playState == PlayState.Play)
                        {
                            playState = PlayState.Pause;
                            _logger.Debug("Play after invalid seek");
                            if (!fmplayerUC.Play())
                            {
                                _logger.Debug("Play returned false");
                            }
                        }
                        if (MustSetSliderBinding != null)
                            MustSetSliderBinding();
                    }
                }
                }
            }
            else
            {
                // Gate closed: only the last target and play state are kept, and _CurrentTime
                // takes the target immediately. Nothing is stored when the control is not loaded.
                _logger.Debug("SeekTo _CanSeek!=1");
                if (fmplayerUC.LoadState == (int)LoadState.Loaded)
                {
                    playState = play;
                    _SeekTime = time;
                    _CurrentTime = time;
                }
            }
        }

        /// <summary>
        /// Compares the byte with PlayerCtl.EnumStepKind.StepForward, and any other value steps
        /// back. Forward steps are ignored at or above 100 percent, and backward steps at or below
        /// 0 percent.
        /// </summary>
        public void Step(byte forward)
        {
            if (fmplayerUC.LoadState == (int)LoadState.Loaded)
            {
                if (forward == PlayerCtl.EnumStepKind.StepForward)
                {
                    if (CurrentTimeInPercent < 100)
                        StepForward();
                }
                else
                {
                    if (CurrentTimeInPercent > 0)
                        StepBack();

                }
            }
        }

        /// <summary>
        /// Counts the step before anything else, so while a seek runs the decrement is the only
        /// record and CheckNextSeek later turns it into a seek. With the gate open, a successful
        /// seek resets the count to zero.
        /// </summary>
        private void StepBack()
        {
            
            Int64 seek = (_SeekTime != -1) ? _SeekTime : _CurrentTime;
            seek = (seek - (_FrameDur - 1));
            _logger.Debug("Step back to " + seek + " _SeekTime = " + _SeekTime +" _CurrentTime = " + _CurrentTime + " _FrameDur = " + _FrameDur);
            _CountSteps--;
            if (IsSearching)
            {
                _logger.Debug("Step back, Stop screen searching");
                _actionAfterSeek = ActionAfterSeek.StepBack;
                SceneSearchStop();
                return;
            }
            if (_CanSeek == 1)
            {
                TimeSpan start, stop;
                CurrentTimeStartEndFrame(out start, out stop);
                // TimeSpan.FromTicks(-1) means no frame bounds. With bounds, the exact seek lands
                // one microsecond before the frame start, for example start 2,000,000 → 1,999,999.
                // Without bounds it goes back _FrameDur - 1 and is clamped.
                if (start != TimeSpan.FromTicks(-1))
                {
                    SeekTo(start.Ticks / 10 - 1, PlayState.Pause, true);
                }
                else
                {
                    SeekTo(_CurrentTime - (_FrameDur - 1), PlayState.Pause, false);
                }
                
            }
        }

        /// <summary>
        /// Mirrors StepBack: it counts the step and defers to the search stop while searching. With
        /// the gate open it seeks exactly to the current frame's stop time. Without bounds it moves
        /// _FrameDur ahead, for example 2,000,000 + 40,001 = 2,040,001.
        /// </summary>
        private void StepForward()
        {
            
            _logger.Debug("Step forward - begin function");
            _CountSteps++;
            if (IsSearching)
            {
                _logger.Debug("Step forward - Stop screen searching");
                _actionAfterSeek = ActionAfterSeek.StepForward;              
                SceneSearchStop();
                return;
            }            
            
            if (_CanSeek == 1)
            {
                _logger.Debug("Step forward, can seek");
                TimeSpan start, stop;
                CurrentTimeStartEndFrame(out start, out stop);
                if (stop != TimeSpan.FromTicks(-1))
                {
                    SeekTo(stop.Ticks / 10, PlayState.Pause, true);
                }
                else SeekTo(_CurrentTime + _FrameDur, PlayState.Pause, false);
            }
            else
            {
                _logger.Debug("Step forward, can not seek");
               
            }
        }

        /// <summary>
        /// The getter converts microseconds to a TimeSpan, and the setter seeks while keeping play
        /// or pause.
        /// </summary>
        public TimeSpan CurrentTime
        {
            get
            {
                return TimeSpan.FromTicks(_CurrentTime * 10);
                
            }

            set
            {
                _logger.Debug("CurrentTime set property");
                SeekTo(value.Ticks / 10);
            }
        }

        /// <summary>
        /// Keeps the first eight characters of TimeSpan.ToString(), which is hh:mm:ss for positions
        /// under a day. For example, 01:02:03.5000000 becomes 01:02:03, so fractions are cut, not
        /// rounded.
        /// </summary>
        public string CurrentTimeString
        {
            get
            {
                return TimeSpan.FromTicks(_CurrentTime * 10).ToString().Substring(0, 8);
            }
        }

        /// <summary>
        /// Percent of Source.Duration, for example 2,500,000 of 10,000,000 → 25, and 0 with no
        /// source. The setter inverts it (50 → 5,000,000 for that duration), clamps at zero and
        /// seeks. The setter expects an opened source.
        /// </summary>
        public double CurrentTimeInPercent
        {
            get
            {
                if (Source!=null)
                return 100.0 * _CurrentTime / Source.Duration;
                return 0;
            }
            set
            {
                _logger.Debug("CurrentTimeInPercent set property");                
                SeekTo(Math.Max((Int64)((value / 100) * Source.Duration), 0));
            }
        }

        /// <summary>
        /// Asks the control for the current frame's start and stop in microseconds and returns them
        /// as TimeSpans. When the control reports failure, both are TimeSpan.FromTicks(-1), the
        /// value callers test before choosing an exact seek.
        /// </summary>
        public void CurrentTimeStartEndFrame(out TimeSpan startFrame, out TimeSpan stopFrame)
        {
            long start = -1, stop = -1, now = -1;
            if (player.GetCurrentTimeFrame(ref start, ref stop, ref now))
            {
                startFrame = TimeSpan.FromTicks(start * 10);
                stopFrame = TimeSpan.FromTicks(stop * 10);
            }
            else
            {
                startFrame = TimeSpan.FromTicks(-1);
                stopFrame = TimeSpan.FromTicks(-1);
            }            
            _logger.Debug("CurrentTimeStartFrame = " + start + " stop = " + stop + " now = " + now);
        }


        #region Plat Progress

        /// <summary>
        /// Polls CTime and raises the same notifications as fmplayer_CurrentTime, without the
        /// mustSet handling.
        /// </summary>
        private void tmPlay_Tick(object sender, EventArgs e)
        {
            _CurrentTime = fmplayerUC.CTime;
            OnPropertyChanged("CurrentTime");
            OnPropertyChanged("CurrentTimeInPercent");
            OnPropertyChanged("CurrentTimeString");
            if (CurrentTimeChange != null)
                CurrentTimeChange();
        }

        #endregion

        /// <summary>
        /// Reads the control's live state, not the deferred playState field.
        /// </summary>
        public PlayState PlayState
        {
            get
            {
                return (PlayState)fmplayerUC.PlayState;
            }
        }

        public LoadState LoadState
        {
            get
            {
                return (LoadState)fmplayerUC.LoadState;
            }
        }

        /// <summary>
        /// Resynchronises the deferred playState with the control's actual state before repainting,
        /// so a later CheckNextSeek restores the real state.
        /// </summary>
        public void Update()
        {
            playState = PlayState;            
            _logger.Debug("before player repaint");
            fmplayerUC.Repaint();
            _logger.Debug("after player repaint");
        }

        public void Flush()
        {
            _logger.Debug("player flush begin");
            fmplayerUC.Flush();
            _logger.Debug("player flush end");
        }

                
        /// <summary>
        /// Source length in microseconds as a TimeSpan, or zero before Open.
        /// </summary>
        public TimeSpan SourceDuration
        {
            get
            {
                if (Source != null)
                    return TimeSpan.FromTicks(Source.Duration * 10);
                else return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Raises the Duration notification that a Loaded report otherwise raises.
        /// </summary>
        public void UpdateDuration()
        {
            OnPropertyChanged("Duration");
        }

        /// <summary>
        /// The null checks cover a control replaced through the player setter. Reads fall back to
        /// unmuted, and writes are dropped.
        /// </summary>
        public bool Mute
        {            
            get
            {
                if (fmplayerUC == null) return false;
                return fmplayerUC.Mute;
            }
            set
            {
                if (fmplayerUC != null)
                    fmplayerUC.Mute = value;
                
            }

        }

        /// <summary>
        /// Returns 100 when there is no control, and writes are dropped then.
        /// </summary>
        public byte Volume
        {
            get
            {
                if (fmplayerUC == null) return 100;
                return fmplayerUC.Volume;
            }
            set
            {
                
                if (fmplayerUC != null)
                    fmplayerUC.Volume = value;
                
            }
        }


        #endregion

        #region Methods - private

        /// <summary>
        /// The control's position report. It replaces _CurrentTime with rtNow and fires
        /// MustSetSliderBinding once, before CurrentTimeChange, when CheckNextSeek left mustSet
        /// raised.
        /// </summary>
        private void fmplayer_CurrentTime(object sender, AxPlayerMSLib._DPlayerMSEvents_CurrentTimeEvent e)
        {
            _CurrentTime = e.rtNow;
            _logger.Debug("Now: " + DateTime.Now + "    Player CurrentTime: " + TimeSpan.FromTicks(_CurrentTime * 10));
            OnPropertyChanged("CurrentTime");
            OnPropertyChanged("CurrentTimeInPercent");              
            OnPropertyChanged("CurrentTimeString");
            if (mustSet && MustSetSliderBinding != null)
            {
                mustSet = false;
                MustSetSliderBinding(); //обновляем слайдер
            }
            if (CurrentTimeChange != null)
                CurrentTimeChange();

            if (_SeekTime != -1)
            {
                _logger.Debug("Next seek will be " + _SeekTime);
            }
        }

        /// <summary>
        /// The first switch only builds readable names for the log. The second acts on load, play,
        /// error and seek/step reports, and this is the only place that ends a seek or a search.
        /// </summary>
        private void fmplayer_StatusChange(object sender, AxPlayerMSLib._DPlayerMSEvents_StatusChangeEvent e)
        {
            StateType st = (StateType)e.lNum;
            string stateType = st.ToString();
            string stateValue = "";
            switch (st)
            {
                case (StateType.LoadState):
                    {
                        stateValue = ((LoadState)e.lValue).ToString();
                        break;
                    }
                case (StateType.PlayState):
                    {
                        stateValue = ((PlayState)e.lValue).ToString();
                        break;
                    }
                case (StateType.ErrorState):
                    {
                        stateValue = ((ErrState)e.lValue).ToString();
                        break;
                    }
                default:
                    {
                        stateValue = e.lValue.ToString();
                        break;
                    }
            }
            _logger.Debug("Status changed: Type " + stateType + "        Value: " + stateValue);
            switch ((StateType)e.lNum)
            {
                case (StateType.LoadState):
                    {
                        switch ((LoadState)e.lValue)
                        {
                            case (LoadState.Loading):
                                {
                                    
                                    break;
                                }
                            case (LoadState.Loaded):
                                {
                                    // Duration is announced only when Loaded has a listener.
                                    if (Loaded != null)
                                    {
                                        OnPropertyChanged("Duration");
                                        Loaded();
                                    }
                                    break;
                                }
                            case (LoadState.Closed):
                                {
                                    if (Closed != null)
                                        Closed();
                                    break;
                                }
                        }
                        break;
                    }
                case (StateType.PlayState):
                    {
                        if (Stoped != null)
                            Stoped();
                        break;
                    }
                case (StateType.ErrorState):
                    {
                        switch ((ErrState)e.lValue)
                        {
                            case (ErrState.NoErr):
                                {
                                    break;
                                }
                            case (ErrState.Abort):
                                {
                                    Error("Player Error");
                                    _logger.Warn("ES_ABORT player error");
                                    break;
                                }
                            case (ErrState.Fail):
                                {
                                    Error("Player Error");
                                    _logger.Warn("ES_FAIL player error");
                                    break;
                                }
                            case (ErrState.InvalidFileName):
                                {
                                    Error("Player Error");
                                    _logger.Warn("ES_INVALID_FILE_NAME player error");
                                    break;
                                }
                            case (ErrState.OutOfMemory):
                                {
                                    Error("Player Error");
                                    _logger.Warn("ES_OUTOFMEMORY player error");
                                    break;
                                }
                            case (ErrState.CannotConnect):
                                {
                                    Error("Player Error");
                                    _logger.Warn("ES_CANNOT_CONNECT player error");
                                    break;
                                }
                            case (ErrState.CannotLoadSourceFilter):
                                {
                                    Error("Player Error");
                                    _logger.Warn("ES_CANNOT_LOAD_SOURCE_FILTER player error");
                                    break;
                                }
                            case (ErrState.CannotRender):
                                {
                                    Error("Player Error");
                                     _logger.Warn("ES_CANNOT_RENDER player error");
                                    break;
                                }
                            case (ErrState.InvalidFileFormat):
                                {
                                    Error("Player Error");
                                     _logger.Warn("ES_INVALID_FILE_FORMAT player error");
                                    break;
                                }
                            case (ErrState.NotFound):
                                {
                                    Error("Player Error");
                                     _logger.Warn("ES_NOT_FOUND player error");
                                    break;
                                }
                            case (ErrState.UnknownFileType):
                                {
                                    Error("Player Error");
                                     _logger.Warn("ES_UNKNOWN_FILE_TYPE player error");
                                    break;
                                }
                            case (ErrState.UnsupportedStream):
                                {
                                    Error("Player Error");
                                     _logger.Warn("ES_UNSUPPORTED_STREAM player error");
                                    break;
                                }
                            case (ErrState.InvalidArgument):
                                {
                                    Error("Player Error");
                                    _logger.Warn("ES_INVALID_ARGUMENT player error");
                                    break;
                                }
                            // A failed seek or backward step still ends the operation in flight,
                            // so it reopens the gate and replays pending work just as success
                            // does.
                            case (ErrState.SeekFail):
                            case (ErrState.StepBackwardFail):
                                {
                                    _logger.Info("Seek/Step back fail");
                                    
                                    CheckNextSeek();
                                    break;
                                }
                            // A failed scene search is treated like a finished one: IsSearching is
                            // cleared, then the parked action runs.
                            case (ErrState.SceneFail):
                                {
                                    _logger.Debug("SceneSearch Stop");
                                    SceneSearchingCnange(false); //рисовать кадры не нужно
                                    IsSearching = false;
                                    CheckNextAction();
                                    break;
                                }
                        }
                        break;
                    }
                case (StateType.SeekStepState):
                    {
                        switch (e.lValue)
                        {
                            // 0 marks a completed seek or step.
                            case (0):
                                {
                                    CheckNextSeek();
                                    break;
                                }
                            // End of a scene search. IsSearching is cleared here and on SceneFail,
                            // and nowhere else.
                            case ((int)StopType.SceneSearch):
                                {
                                    SceneSearchingCnange(false); //рисовать кадры не нужно
                                    IsSearching = false;
                                    CheckNextAction();
                                    break;
                                }
                        }
                        break;
                    }
            }
        }

        //проигрывание ролика было закончено некоторыми действиями с кликами по кнопкам
        //реализация этих действий начнется только после остановки режима скриншотинга
        private void CheckNextAction()
        {
            // Runs after the search is reported over, so Stop, Pause and Play now see IsSearching
            // false. They act on the control or defer again if a seek is pending. StepBack,
            // StepForward and every other value are only cleared.
            _logger.Debug("NextAction after screen searchin is " + _actionAfterSeek);
            switch (_actionAfterSeek)
            {
                case ActionAfterSeek.StepBack:
                    {
                        _actionAfterSeek = ActionAfterSeek.None;
                        break;
                    }
                case ActionAfterSeek.StepForward:
                    {
                        _actionAfterSeek = ActionAfterSeek.None;
                        break;
                    }
                case ActionAfterSeek.Stop:
                    {
                        _actionAfterSeek = ActionAfterSeek.None;
                        Stop();
                        break;
                    }
                case ActionAfterSeek.Pause:
                    {
                        _actionAfterSeek = ActionAfterSeek.None;
                        Pause();
                        break;
                    }
                case ActionAfterSeek.Play:
                    {
                        _actionAfterSeek = ActionAfterSeek.None;
                        Play();
                        break;
                    }
                default:
                    {
                        _actionAfterSeek = ActionAfterSeek.None;
                        break;
                    }
            }
            // A seek made during the search closed the gate and was stored; replay it now.
            if (_CanSeek == 0) CheckNextSeek();
        }

        //проигрывание ролика после предыдущего шага было закончено, можно производить следущее действие            
        private void CheckNextSeek()
        {
            // Called when the control reports a seek finished or failed. A pending Close closes
            // the player and leaves the gate shut. Otherwise it reopens the gate and, in order,
            // replays the stored target, turns counted steps into one seek, or resumes play if
            // requested.
            _logger.Debug("CheckNextSeek");
            _logger.Debug("CheckNextSeek, ActionAfterSeek = " + _actionAfterSeek);
            if (_actionAfterSeek == ActionAfterSeek.Close)
            {
                _actionAfterSeek = ActionAfterSeek.None;
                Close();
            }
            else
            {
                _CanSeek = 1;
                if (_SeekTime != -1) //если при перемотке был вызван вновь SeekTo или Step
                {
                    var seek = _SeekTime;

                    // When steps were counted, mustSet lets the next CurrentTime report rebind the
                    // slider once.
                    if (CurrentTimeChange == null)
                    {
                        if (_CountSteps != 0) //если есть шаги, вызываем обновление свойств
                            mustSet = true;
                    }
                    else
                    {
                        if (_CountSteps != 0 && CurrentTimeChange.GetInvocationList().Length == 0)
                            mustSet = true;
                    }


                    SeekTo(seek, playState); //seek в позицию, куда в последний раз отработал SeekTo 
                }
                else
                {                    
                    // After a seek to the end, long.MaxValue is replaced with the control's real
                    // position before steps are added to it.
                    if (_CurrentTime == Int64.MaxValue) _CurrentTime = player.CTime;
                    if (_CountSteps != 0) 
                    {
                        // Net steps become one jump, for example 2,000,000 + 3 × 40,001 =
                        // 2,120,003. A single step uses frame bounds instead.
                        var seek = (_CurrentTime + (_CountSteps * _FrameDur));
                
                        if (MustSetSliderBinding != null) MustSetSliderBinding();
                        TimeSpan start, stop;
                            CurrentTimeStartEndFrame(out start, out stop);
                        // The range check keeps the cast to int from wrapping a huge count onto 1
                        // or -1. Outside the range, the jump above is used directly.
                        if (_CountSteps >= -1000 && _CountSteps <= 1000)
                        {
                            switch ((int)_CountSteps)
                            {
                                case 1: //шаг вперед
                                    {
                                        if (stop != TimeSpan.FromTicks(-1))
                                        {
                                            SeekTo(stop.Ticks / 10, PlayState.Pause, true);
                                        }                                        
                                        else SeekTo(_CurrentTime + _FrameDur, PlayState.Pause, false);                                                  
                                        break;
                                    }
                                case -1: //шаг назад
                                    {
                                        if (start != TimeSpan.FromTicks(-1))
                                        {
                                            SeekTo(start.Ticks / 10 - 1, PlayState.Pause, true);//не выбрасывает на предыдущий кадр
                                        }
                                        
                                        else SeekTo(_CurrentTime - (_FrameDur - 1), PlayState.Pause, false); //не выбросит назад
                                        break;
                                    }
                                default:
                                    {
                                        // Two or more net steps seek to the computed jump with the
                                        // stored play state.
                                        SeekTo(seek, playState); 
                                        break;
                                    }
                            }
                        }
                        else
                            SeekTo(seek, playState);

                    }
                    else //если нет seek, стоим на месте
                    {
                        //если плеер играл до seek, проиграем
                        if (playState == PlayState.Play)
                        {
                            // Reset before resuming, so a later CheckNextSeek does not resume
                            // again.
                            playState = PlayState.Pause;
                            _logger.Debug("Play after seek");
                            
                            if (!fmplayerUC.Play())
                            {
                                _logger.Debug("Play returned false");
                            }
                        }                      
                        if (MustSetSliderBinding != null) MustSetSliderBinding();
                        if (SeekStatusChange != null) SeekStatusChange(false);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the stored target so CheckNextSeek will not replay it, and leaves counted steps
        /// and the gate unchanged.
        /// </summary>
        public void StopSeek()
        {
            _logger.Debug("Stop seek");            
            _SeekTime = -1;
        }
        
        public void Refresh()
        {
            fmplayerUC.Refresh();
        }

        /// <summary>
        /// Width and height are narrowed to Int16, so values above 32767 wrap.
        /// </summary>
        public void SetSize(int width, int height)
        {
            _logger.Debug("fmplayer.SetSize");
            fmplayerUC.SetSize((Int16)width, (Int16)height);
        }

        public void SetVisible(bool visible)
        {
            fmplayerUC.Visible = visible;
        }

        public bool SetAudio(byte audioIndex)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Forwards the control's ButtonDblL event as Maximized when there is a listener.
        /// </summary>
        private void fmplayer_ButtonDblL(object sender, AxPlayerMSLib._DPlayerMSEvents_ButtonDblLEvent e)
        {
            if (Maximized != null)
            {
                Maximized();
            }
        }

        /// <summary>
        /// Pauses first if playing, then starts the search. IsSearching and the true notification
        /// follow only when the control accepts.
        /// </summary>
        public bool SceneSearchStart()
        {
            _logger.Debug("ScreenSearch");
            if (fmplayerUC.PlayState == (int)PlayState.Play) Pause();
            
            if (fmplayerUC.SceneSearchStart())
            {
                IsSearching = true;
                if (SceneSearchingCnange != null) SceneSearchingCnange(true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only asks the control to stop and raises the false notification. IsSearching stays true
        /// until the control reports the search ended, which is when parked actions and stored
        /// seeks run.
        /// </summary>
        public bool SceneSearchStop()
        {
            if (fmplayerUC.SceneSearchStop())
            {
                if (SceneSearchingCnange != null) SceneSearchingCnange(false);
                return true;
            }
            return false;
        }
    }
    #endregion

}
