/*
 * Turns the track list into a queue of conversion sources for YouTube output and converts them one
 * at a time from a timer callback. CreateSourceQueue builds the queue and splits any track not
 * under the maximum length into parts by adding delete intervals. PrepareToConvert creates the
 * encoder, and Convert gives each source a unique output path and starts the timer. On each tick,
 * CheckConvertStatus reads the encoder progress, where -1 means idle; an idle encoder finishes the
 * current source and starts the next Unstarted one. Pause, Resume and Cancel change State and the
 * current source's state, and later ticks act on those changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConverterCommon;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using Common.CodecProfiles;
using Common.GoogleAnalytics;
using Common.Presets;
using FMMediaSourceLib;
using FMTransformBaseLib;
using ValviNia;
using NLog;
using VideoConverter.Models.Converter.YouTubeUploader.Uploader;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;

namespace VideoConverter.Models.Converter
{
  #region YoutubeConverter class

  /// <summary>
  /// Youtube converter class
  /// </summary>
  public partial class YoutubeConverter : ConverterBase
  {
    private static Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Kept alongside the base settings for the YouTube preset, format name and output extension
    /// used throughout this class.
    /// </summary>
    private readonly YouTubeSettings _youTubeSettings;

    
    
    /// <summary>
    /// Source for conversion (inherited ConvertSource with additional indexes)
    /// </summary>
    private class YoutubeConvertSource : ConvertSource
    {
      /// <summary>
      /// First track index in join
      /// </summary>
      public int FirstIndexInJoin
      {
        get; set;
      }

      /// <summary>
      /// Last track index in join
      /// </summary>
      public int LastIndexInJoin
      {
        get; set;
      }

      /// <summary>
      /// Constructor
      /// </summary>
      public YoutubeConvertSource()
      {
        // -1 marks that neither join index has been assigned yet.
        FirstIndexInJoin = -1;
        LastIndexInJoin = -1;
      }
    }

    /// <summary>
    /// Youtube max video length
    /// </summary>
    public TimeSpan MaxYoutubeVideoLength = TimeSpan.FromHours(10);

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="youTubeSettings"></param>
    /// <param name="logoJoiner"></param>
    public YoutubeConverter(YouTubeSettings youTubeSettings, LogoJoiner logoJoiner) :
      base(youTubeSettings, logoJoiner)
    {
      _youTubeSettings = youTubeSettings;
    }

    /// <summary>
    /// Conversion files output folder
    /// </summary>
    public override string OutputFolder
    {
      get
      {
        // Empty without settings; otherwise the global temp folder, or empty when no temp folder
        // is set.
        if (_youTubeSettings == null)
          return "";
        if (Options.Instance.TempFolder != null)
          return Options.Instance.TempFolder;
        return String.Empty;
      }
    }

    #region Methods

    /// <summary>
    /// Initialize all parameters
    /// </summary>
    public override void Init()
    {
      _logger.Info("Init");

      // Clears counters, state, queues and tracks so the next batch starts from zero; base.Init
      // runs only after this.
      SlideShowTrack = null;
      _progress = 0;
      State = OperationState.Unstarted;
      TotalDuration = 0;
      _convertedTracksDuration = 0;

      SourceQueue.Clear();
      _URLTracksInJoin = null;
      Tracks.Clear();

      // A leftover temporary image is removed; a failed delete is only logged so Init still
      // completes.
      if (File.Exists(_tmpNoImagePath))
      {
        try
        {
          File.Delete(_tmpNoImagePath);
        }
        catch (Exception)
        {
          _logger.Info("Can not delete no image");
        }
      }

      base.Init();
    }

    /// <summary>
    /// Prepare all parameters to convert from complete source queue
    /// </summary>
    /// <param name="trackCount">Source count (using for join)</param>
    /// <returns>Returns success or failure</returns>
    public override bool PrepareToConvert(int trackCount)
    {
      _logger.Info("PrepareToConvert function begin");

      TrackCount = trackCount;

      // A new encoder for each run; CheckConvertStatus does nothing while this is null.
      _converter = new ValviNia.VideoConverter();

      // -1 tells CheckConvertStatus that no source has started, so its first idle tick scans for
      // the first Unstarted source.
      CurrentTrackIndex = -1;
      State = OperationState.Unstarted;
      return true;
    }

    /// <summary>
    /// Convert all tracks in sequence
    /// </summary>
    public override void Convert()
    {
      _logger.Info("Convert function begin");

      // With nothing to convert the run ends at once and the timer is never started.
      if (TrackCount == 0)
      {
        State = OperationState.Ended;
        return;
      }

      // Fill all output names for all sources
      for (int i = 0; i < SourceQueue.Count; i++)
      {
        // GetFileNameWithoutExtension drops both folder and extension, then the current tick count
        // is appended so repeated runs don't reuse a name; e.g. "Clip.avi" becomes "Clip" + ticks
        // + "." + preset extension inside the temp folder.
        SourceQueue[i].OutputPath = Path.Combine(_options.TempFolder ?? String.Empty,
                                                 Path.GetFileNameWithoutExtension(SourceQueue[i].OutputPath) + DateTime.Now.Ticks + "." + _youTubeSettings.Preset.FormatFile.Extension);
      }

      State = OperationState.Active;
      // Conversion does not start here: the timer drives CheckConvertStatus, which starts the
      // first source on its first idle tick.
      _timer.Start();

      _logger.Info("Convert function end");
    }

    /// Send statistics about conversion when single track finished conversion
    private void SendConvertationStatistics()
    {
      // Sends one conversion message under a fresh id, built from the current source's track and
      // the preset's codecs; CurrentTrackIndex must point into SourceQueue.
      FvcStatisticsCollectorBuilder builder = new FvcStatisticsCollectorBuilder();
      builder
        .WithStatisticsSender(StatisticsSenders.Instance.Conversion)
        .SetConversionInfo(Guid.NewGuid(), SourceQueue[CurrentTrackIndex].Track, _youTubeSettings.Preset.Video.CodecProfile,
          _youTubeSettings.Preset.Audio.CodecSTR, _youTubeSettings, _options)
        .GetCollector()
        .SendMessage();
    }

    /// <summary>
    /// Check converting status during file conversion
    /// </summary>
    /// <param name="obj">sender (unused)</param>
    /// <param name="e">unused</param>
    public override void CheckConvertStatus(object obj, EventArgs e)
    {
      // Pumps pending UI events first so the interface stays responsive during long conversions.
      App.DoEvents(null);
      _logger.Debug("CheckConvertStatus");

      // When CheckDelayPause returns true, the rest of this tick is skipped.
      if (CheckDelayPause())
      {
        return;
      }

      if (_converter != null)
      {
        _logger.Debug("Before progress");
        // Read once so every check in this tick sees the same value; -1 means the encoder is idle,
        // with no file being encoded.
        int progress = ConvertProgress;
        _logger.Debug("CheckConvertStatus:      Progress " + progress + "          State: " + State);

        // A cancel finishes only once the encoder reports idle; the partial output of the current
        // source is deleted, a failed delete is only logged, and the converter closes.
        if (State == OperationState.Canceling && progress == -1)
        {
          _logger.Info("Convert cancelled");

          // Delete cancelled file
          if (CurrentTrackIndex >= 0 && File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
          {
            _logger.Info("Delete cancelled file");
            try
            {
              File.Delete(SourceQueue[CurrentTrackIndex].OutputPath);
            }
            catch (Exception ex)
            {
              _logger.WarnException(" Can not delete file ", ex);
            }
          }

          Close();
          State = OperationState.Cancelled;
          _logger.Info("Converter cancelled");
          return;
        }

        // An empty queue with no expected tracks closes the converter and sets the error.
        if (SourceQueue.Count == 0 && TrackCount == 0)
        {
          Close();
          Error = ErrorType.OuputFileNeverAppeared;
        }

        // Sources only advance while the encoder is idle and the run is Active, so a paused or
        // cancelling run never starts a new source.
        if (progress == -1 &&
            State == OperationState.Active &&
            SourceQueue.Count > 0)
        {
          // No source started yet: this tick only picks the first one and returns.
          if (CurrentTrackIndex == -1)
          {
            _progress = 0;

            // When joining, starting waits until every expected track has been added, i.e.
            // Tracks.Count has reached TrackCount.
            if (TrackCount != Tracks.Count && JoinSettings.Join && TrackCount > 0)
            {
              return;
            }

            CurrentTrackIndex = 0;

            // Skips sources already Ended, Failed or Cancelled and starts the first Unstarted one.
            while (CurrentTrackIndex < SourceQueue.Count)
            {
              if (SourceQueue[CurrentTrackIndex].State == OperationState.Unstarted)
              {
                SourceQueue[CurrentTrackIndex].State = OperationState.Active;
                _logger.Info("ConvertTrack");
                ConvertTrack();
                break;
              }
              CurrentTrackIndex++;
            }

            // Check out of range
            if (CurrentTrackIndex == SourceQueue.Count)
            {
              // Nothing to start, so the index goes back to -1 and the next tick scans again.
              CurrentTrackIndex = -1;
            }

            return;
          }

          // If current track is not unstarted
          if (SourceQueue[CurrentTrackIndex].State == OperationState.Active)
          {
            // Convert finished normally
            if (File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
            {
              // The existence of the output file is the only success test; the source is stamped
              // with its end time and marked Ended.
              SourceQueue[CurrentTrackIndex].ConversionEndTime = DateTime.Now;
              LogConversionParams();

              SourceQueue[CurrentTrackIndex].State = OperationState.Ended;

              // A single adult URL track's output is hidden when the option is on.
              if (SourceQueue[CurrentTrackIndex].Track is URLTrack)
              {
                if ((SourceQueue[CurrentTrackIndex].Track as URLTrack).IsAdultVideo &&
                     _options.MakeAdultVideoHidden)
                {
                  File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath, FileAttributes.Hidden);
                }
              }
              else if (JoinSettings.Join && Tracks.Count > 1 && _options.MakeAdultVideoHidden)
              {
                // For a joined output of several tracks, the file is hidden if any one of the
                // tracks is an adult URL track.
                for (int i = 0; i < Tracks.Count; i++)
                {
                  if (Tracks[i] is URLTrack && (Tracks[i] as URLTrack).IsAdultVideo)
                  {
                    File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath, FileAttributes.Hidden);
                    break;
                  }
                }
              }
            }
            // Something wrong with output file (doesn't exist)
            else
            {
              _logger.Error("Convert error: After converting output file doesn't exist");
              SourceQueue[CurrentTrackIndex].State = OperationState.Failed;
            }

            // Listeners are notified for both a finished and a failed source.
            ConvertFinishedCall(CurrentTrackIndex);

            _convertedTracksDuration += SourceQueue[CurrentTrackIndex].Duration;
            // Overall percent counts finished durations only; e.g. 30 of a 120 total gives 25.
            _progress = (100d * _convertedTracksDuration) / TotalDuration;
            _logger.Info("Convert track finished");
          }

          if (CurrentTrackIndex < SourceQueue.Count - 1)
          {
            // Looks for the next Unstarted source; if the scan runs past the end while more tracks
            // are still expected, the index is clamped to the last source so later ticks re-check
            // from there.
            CurrentTrackIndex++;

            while (CurrentTrackIndex < SourceQueue.Count)
            {
              if (SourceQueue[CurrentTrackIndex].State == OperationState.Unstarted)
              {
                SourceQueue[CurrentTrackIndex].State = OperationState.Active;
                StateChangedCall(CurrentTrackIndex);
                ConvertTrack();
                break;
              }
              CurrentTrackIndex++;
            }

            // IF there are no more tracks to convert
            if (CurrentTrackIndex == SourceQueue.Count && Tracks.Count == TrackCount)
            {
              // All sources handled and all expected tracks present: close, and end unless
              // CheckConvertErrors reports errors.
              Close();
              if (!CheckConvertErrors())
              {
                State = OperationState.Ended;
              }
            }
            else if (CurrentTrackIndex == SourceQueue.Count)
              CurrentTrackIndex = SourceQueue.Count - 1;
          }
          else if (Tracks.Count == TrackCount)
          {
            // The last source was already current, so the run ends once all expected tracks are
            // present.
            Close();
            if (!CheckConvertErrors())
            {
              State = OperationState.Ended;
            }
          }
        }

        // A failed run closes the converter on every tick it stays Failed.
        if (State == OperationState.Failed)
        {
          Close();
        }

        // The idle value -1 is passed too, and UpdateProgress ignores it.
        UpdateProgress(progress);

      }
    }

    /// <summary>
    /// Update convert progress
    /// </summary>
    /// <param name="progress">Current converting progress</param>
    public override void UpdateProgress(int progress)
    {
      // Negative progress, such as the idle -1, leaves the shown percent unchanged.
      if (progress >= 0)
      {
        if (TrackCount == 1 && SourceQueue.Count == 1)
        {
          // A single source shows the encoder percent directly.
          _progress = progress;
          SourceQueue[0].Percent = _progress;
          PercentChangedCall(0);
        }
        else
        {
          // Weights the current source by its duration; e.g. 60 finished, current 40 at 50% and a
          // 200 total gives (60 + 20) / 200 = 40%.
          _progress = (100d * (_convertedTracksDuration + SourceQueue[CurrentTrackIndex].Duration * (double)progress / 100d)) / TotalDuration;

          SourceQueue[CurrentTrackIndex].Percent = progress;

          PercentChangedCall(CurrentTrackIndex);
        }
      }
    }

    /// <summary>
    /// Create conversion source queue
    /// </summary>
    /// <returns>Returns all files size</returns>
    public override double CreateSourceQueue()
    {
      _logger.Info("CreateSourceQueue function begin");

      SourceQueue.Clear();
      // Size is summed again from zero by the queue builders.
      _sizeInBytes = 0;

      return CreateYoutubeSourceQueue();
    }
    #region Get sources methods

    /// <summary>
    /// Create youtube source queue
    /// </summary>
    /// <returns>Returns all files size</returns>
    private double CreateYoutubeSourceQueue()
    {
      SourceQueue.Clear();

      // Joining builds its own queue and size; none of the steps below run.
      if (JoinSettings.Join)
      {
        _sizeInBytes = CreateYoutubeJoinSourceQueue();
        return _sizeInBytes;
      }
      
      // Both presets are loaded once and shared by all sources.
      var preset = LoadPreset();
      var videoPreset = LoadCodecPreset(_youTubeSettings);

      // A track can add several sources when it is split into parts.
      foreach (var track in Tracks)
      {
        CreateYoutubeSource(track);
      }

      for (int i = 0; i < SourceQueue.Count; i++)
      {
        // A source that fails to fill formats is logged and adds nothing to the size; the
        // remaining sources are still counted.
        try
        {
          _logger.Debug("Fill formats for youtube (before)");
          _sizeInBytes += FillFormats(preset, videoPreset, SourceQueue[i]);
          _logger.Debug("Fill formats for youtube (after)");
        }
        catch (Exception ex)
        {
          _logger.Error(ex.ToString());
        }
       
      }

      return _sizeInBytes;
    }

    /// <summary>
    /// Create convert sources for track
    /// </summary>
    /// <param name="track">Youtube track</param>
    private void CreateYoutubeSource(ITrack track)
    {
      ConvertSource conSource;
      // Only a track shorter than MaxYoutubeVideoLength becomes one whole source.
      if (track.Duration < MaxYoutubeVideoLength)
      {
        conSource = new ConvertSource();

        conSource.Track = track;
        conSource.Name = track.Title;
        conSource.Duration = TimeSpanToMicroSecsConverter.Convert(track.Duration);
        // Strips unwanted symbols from the name in place, through the ref argument.
        ContainsUnwantedSymbols(ref conSource.Name);

        // Create target file name
        if (_options.TempFolder != null)
        {
          conSource.OutputPath = Path.Combine(_options.TempFolder, track.OutputFileName);
        }
        else
        {
          // Without a temp folder the cleaned title alone is the output path.
          conSource.OutputPath = conSource.Name;
        }

        SourceQueue.Add(conSource);
        return;
      }

      // All parts of a split track share one playlist name built from its title.
      string playlistTitle = Uploader.ValidPlaylistName(track.Title);
      // All durations below are in microseconds.
      long trackDuration = TimeSpanToMicroSecsConverter.Convert(track.Duration);
      // durationDelSource is the length not yet assigned to a part.
      long durationDelSource = trackDuration;
      int iPart = 1;
      long maxDuration = TimeSpanToMicroSecsConverter.Convert(MaxYoutubeVideoLength);
      DeleteInterval segmentDelete = null;
      // Tweak for tracks which have more than 10 hours duration
      long durationSource = durationDelSource;

      // For a video track the user's cut intervals are used, and durationSource becomes the
      // original file length before cuts.
      if (track is VideoTrack)
      {
        segmentDelete = (track as VideoTrack).DeleteInterval;
        durationSource = ((MediaSourceFile)track.MediaSource).DurationOriginal;
      }

      // Tweak for non-edited tracks
      if (segmentDelete == null)
      {
        // Without cuts each part keeps a window of the maximum length by deleting before and after
        // it; e.g. 25 h with a 10 h maximum gives part 1 deleting 10–25 h, part 2 deleting 0–10
        // and 20–25 h, part 3 deleting 0–20 h with 5 h left.
        while (durationDelSource > 0)
        {
          // Part name is MiroVia.Part followed by the part number, starting at 1.
          conSource = new ConvertSource { Name = MiroVia.Part + " " + iPart };
          ContainsUnwantedSymbols(ref conSource.Name);

          conSource.Track = track;
          // Create target file name
          if (_options.TempFolder != null)
          {
            // Output name is the track file name without extension, then the part name, then the
            // preset extension.
            conSource.OutputPath = Path.Combine(_options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) +
                                                                     conSource.Name) + "." +
                                   _youTubeSettings.Preset.FormatFile.Extension;
          }
          else
          {
            conSource.OutputPath = Path.GetFileNameWithoutExtension(track.OutputFileName) +
                                   conSource.Name + "." + _youTubeSettings.Preset.FormatFile.Extension;
          }

          DeleteInterval deleteInterval = new DeleteInterval();

          // Add initial delete interval
          if (iPart != 1)
          {
            // Everything before the start of this part, i.e. what earlier parts already cover, is
            // cut.
            long currentDuration = trackDuration - durationDelSource;
            deleteInterval.AddInterval(0, currentDuration);
          }

          // Add end delete interval
          if (durationDelSource > maxDuration)
          {
            // Cuts from this part's start plus the maximum to the end of the track, so the part is
            // exactly the maximum length.
            long durationDel = trackDuration - durationDelSource + maxDuration;
            long durationAll = trackDuration;

            deleteInterval.AddInterval(durationDel, durationAll);
            conSource.Duration = maxDuration;
          }
          else
          {
            conSource.Duration = durationDelSource;
          }

          conSource.DelInterval = deleteInterval;
          conSource.Playlist = playlistTitle;
          SourceQueue.Add(conSource);

          // The loop ends once the remaining length drops to zero or below.
          durationDelSource -= maxDuration;
          iPart++;
        }

        return;
      }

      // Result duration of current convert source in microseconds
      long resDuration = 0;
      // Edited tracks work on two timelines: the original file and the result after cuts;
      // resDuration holds the original-file position where the previous part ended.
      while (true)
      {
        conSource = new ConvertSource { Name = MiroVia.Part + " " + iPart };
        ContainsUnwantedSymbols(ref conSource.Name);

        conSource.Track = track;
        // Create target file name
        if (_options.TempFolder != null)
        {
          conSource.OutputPath = Path.Combine(_options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) +
                                                                   conSource.Name) + "." +
                                 _youTubeSettings.Preset.FormatFile.Extension;
        }
        else
        {
          conSource.OutputPath = Path.GetFileNameWithoutExtension(track.OutputFileName) +
                                 conSource.Name + "." + _youTubeSettings.Preset.FormatFile.Extension;
        }

        // A copy, so each part adds its own bounds without changing the track's cut intervals.
        DeleteInterval deleteInterval = segmentDelete.CreateCopy();

        long currDurSourceRes = resDuration;
        // Add initial delete interval
        if (iPart != 1)
        {
          currDurSourceRes = resDuration;
          // The part drops everything in the original file before the previous part's end.
          deleteInterval.AddInterval(0, currDurSourceRes);
        }

        // Source2Result maps that original-file position onto the cut timeline, and the part may
        // run a maximum length further from there.
        long currDurSource = segmentDelete.Source2Result(currDurSourceRes);
        // Add end delete interval
        long resDelStart = currDurSource + maxDuration;
        // If that end reaches the cut track's length the part runs to the original end; otherwise
        // Result2Source maps it back to a file position.
        if (resDelStart >= trackDuration)
        {
          resDuration = durationSource;
        }
        else
        {
          resDuration = segmentDelete.Result2Source(resDelStart);
        }

        if (resDuration < durationSource)
        {
          // A part ending before the original end cuts the rest and has the full maximum length;
          // the last part gets only what remains of the cut timeline.
          deleteInterval.AddInterval(resDuration, durationSource);
          conSource.Duration = maxDuration;
        }
        else
        {
          conSource.Duration = trackDuration - currDurSource;
        }

        conSource.DelInterval = deleteInterval;
        conSource.Playlist = playlistTitle;
        SourceQueue.Add(conSource);

        // The loop stops only after a part reaches the end of the original file.
        if (resDuration >= durationSource)
        {
          break;
        }

        iPart++;
      }
    }

    #endregion Get sources methods

    #region Open audio/video sources methods

    #region Open slideshow audio/video source

    /// <summary>
    /// Open source MediaSourceStreams (Make slideshow)
    /// </summary>
    /// <param name="track">SlideShow track</param>
    /// <param name="preset">Conversion preset</param>
    /// <returns>Returns source MediaSourceStreams</returns>
    public override MediaSourceStreams OpenEditedSource(SlideShowTrack track, Preset preset)
    {
      _logger.Info("OpenEditedSource(SlideShowTrack) function begin");

      // Init first image
      MediaSourceImage inOb = track.MediaSources[0];

      // Microsecond duration of one image from the track interval.
      inOb.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval);

      MediaSourceJoin join = new MediaSourceJoin();

      // Add images to MediaSourceJoin
      List<object> sources = new List<object>();
      // One entry per image file name, taken from MediaSources in the same order.
      for (int i = 0; i < track.ImageFileNameList.Count; i++)
      {
        sources.Add(track.MediaSources[i]);
      }

      for (int i = 0; i < track.ImageFileNameList.Count; i++)
      {
        inOb = sources[i] as MediaSourceImage;
        // Transition time is in milliseconds, so *1000 gives microseconds; first and last images
        // take part in one fade and get half of it, middle images two fades and all of it. E.g. 3
        // s interval, 1000 ms fade: ends 3,500,000 µs, middle 4,000,000 µs.
        if (i == 0 || i == track.ImageFileNameList.Count - 1)
        {
          inOb.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 500L;
        }
        else
        {
          inOb.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 1000L;
        }

        // Each image fades into the next one; the last has no transition.
        if (i < track.ImageFileNameList.Count - 1)
        {
          join.Add(inOb, FM_TRANSITION.FM_TRANSITION_FADE, track.TransitionTimeMillisec * 1000L);
        }
        else
        {
          join.Add(inOb, FM_TRANSITION.FM_TRANSITION_NONE, 0);
        }
      }

      string formatName = _youTubeSettings.Format;
      int width, height;
      // The format named "MP3" uses a 2×2 frame; any other format takes the track's video size.
      switch (formatName)
      {
        case "MP3":
          width = 2;
          height = 2;
          break;
        default:
          // Get width/height
          if (track.VideoFormat.Width <= 0 || track.VideoFormat.Height <= 0)
          {
            // While the size is still being computed, waits and pumps UI events, stopping early if
            // the run is cancelling or cancelled.
            if (track.IsSizeCalculating)
            {
              while (track.IsSizeCalculating)
              {
                App.DoEvents(null);

                if (State == OperationState.Cancelled || State == OperationState.Canceling)
                {
                  break;
                }
              }
            }
          }
          width = track.VideoFormat.Width;
          height = track.VideoFormat.Height;

          // The preset may change the output size derived from the source size.
          if (preset != null)
          {
            OutputPropertiesCalcBase.OutputWidthHeight(preset, width, height,
              out width, out height);
          }
          break;
      }

      // Slideshow size is kept in fields shared with other members.
      _slideShowWidth = width;
      _slideShowHeight = height;

      // Set images size
      for (int i = 0; i < sources.Count; i++)
      {
        (sources[i] as MediaSourceImage).SetSizeBySampleAspect(width, height, 1, 1);
      }

      // Add video to MediaSourceSyncReader
      MediaSourceSyncReader sync = new MediaSourceSyncReader();
      sync.AddTrack(16, 0, join, 0);


      // Volume rises from 5 to 100 over the first SlideShowTrack.FadeStart of the slideshow.
      TransformAudioFade fadeStart = new TransformAudioFade();

      fadeStart.SetTimeAction(0, TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeStart));

      fadeStart.VolumeStart = 5;
      fadeStart.VolumeEnd = 100;

      TransformAudioFade fadeEnd = new TransformAudioFade();

      // Volume falls from 100 to 5 over the last SlideShowTrack.FadeEnd before the slideshow ends.
      fadeEnd.SetTimeAction(join.Duration - TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeEnd), join.Duration);

      fadeEnd.VolumeStart = 100;
      fadeEnd.VolumeEnd = 5;

      TransformQueue queue = new TransformQueue();

      queue.Add(fadeStart);
      queue.Add(fadeEnd);

      // Audio is added only with a set file name, IsAudio true and an existing file; otherwise the
      // slideshow is silent.
      if (!String.IsNullOrEmpty(track.AudioFileName) && track.IsAudio && File.Exists(track.AudioFileName))
      {
        MediaSourceFile audioFile = new MediaSourceFile();
        audioFile.Open(track.AudioFileName);

        if (join.Duration > audioFile.Duration)
        {
          MediaSourceJoin audioFileJoin = new MediaSourceJoin();
          // Audio shorter than the slideshow is repeated enough times to cover it; e.g. 50 s of
          // images and 20 s of audio gives 50 / 20 + 1 = 3 copies, 60 s.
          int duration = (int)(join.Duration / audioFile.Duration) + 1;
          for (int i = 0; i < duration; i++)
          {
            audioFileJoin.Add(audioFile, FM_TRANSITION.FM_TRANSITION_NONE, 0);
          }

          DeleteInterval delIntervalAudio = new DeleteInterval();
          // Audio past the slideshow's end is cut, so both tracks end together.
          delIntervalAudio.AddInterval(join.Duration + 1, audioFileJoin.Duration);

          audioFileJoin.SetDeleteInterval(delIntervalAudio);
          audioFileJoin.SetTrackTransform(32, 0, queue);
          sync.AddTrack(32, 0, audioFileJoin, 0);
        }
        else
        {
          DeleteInterval delIntervalAudio = new DeleteInterval();
          // Longer audio is cut at the slideshow's end.
          delIntervalAudio.AddInterval(join.Duration + 1, audioFile.Duration);

          audioFile.SetDeleteInterval(delIntervalAudio);
          audioFile.SetTrackTransform(32, 0, queue);
          sync.AddTrack(32, 0, audioFile, 0);
        }
      }

      _logger.Info("OpenEditedSource(SlideShowTrack) function end");
      return sync as MediaSourceStreams;
    }

    #endregion Open slideshow audio/video source
    #endregion Open audio/video sources methods

    #region Presets methods

    /// <summary>
    /// Load codec preset for encoding
    /// </summary>
    /// <returns>Returns loaded preset</returns>
    public override VideoCodecPreset LoadCodecPreset()
    {
      return LoadCodecPreset(_youTubeSettings);
    }
    #endregion Presets methods

    #region Convert methods

    /// <summary>
    /// Pause conversion
    /// </summary>
    public override void Pause()
    {
      // Only an active run can pause.
      if (State != OperationState.Active)
        return;

      // State turns Paused even when the encoder can't pause now; _delayPause records that case
      // and Resume clears it.
      State = OperationState.Paused;

      if (!CanPause)
      {
        _delayPause = true;
        return;
      }

      // Stopping the timer halts status ticks while paused.
      _timer.Stop();

      // Guards the index, which is -1 before the first source starts.
      if (0 <= CurrentTrackIndex && 
          CurrentTrackIndex < SourceQueue.Count &&
          SourceQueue[CurrentTrackIndex].State == OperationState.Active)
      {
        SourceQueue[CurrentTrackIndex].State = OperationState.Paused;
        _converter.Pause();
        StateChangedCall(CurrentTrackIndex);
      }
    }

    /// <summary>
    /// Resume conversion
    /// </summary>
    public override void Resume()
    {
      if (_delayPause)
      {
        // A deferred pause never reached the encoder, so resuming only sets State back.
        _delayPause = false;
        State = OperationState.Active;
        return;
      }

      if (State != OperationState.Paused || !CanPause)
        return;

      State = OperationState.Active;

      // The timer restarts so status ticks resume.
      _timer.Start();

      if (0 <= CurrentTrackIndex && 
          CurrentTrackIndex < SourceQueue.Count &&
          SourceQueue[CurrentTrackIndex].State == OperationState.Paused)
      {
        SourceQueue[CurrentTrackIndex].State = OperationState.Active;
        _converter.Resume();
        StateChangedCall(CurrentTrackIndex);
      }
    }

    /// <summary>
    /// Cancel conversion
    /// </summary>
    public override void Cancel()
    {
      _logger.Info("Cancel function begin");

      if (State == OperationState.Active || State == OperationState.Paused)
      {
        _logger.Info("Cancel");
        // Cancellation finishes in CheckConvertStatus, once the encoder reports idle.
        _converter.Cancel();

        if (CurrentTrackIndex != -1)
        {
          // The current source is marked Cancelled and listeners are notified now, before the
          // encoder stops.
          SourceQueue[CurrentTrackIndex].State = OperationState.Cancelled;
          ConvertFinishedCall(CurrentTrackIndex);
        }

        if (State == OperationState.Paused)
        {
          // A paused run has its timer stopped, so it restarts to let a tick see the cancel
          // finish.
          _timer.Start();
        }

        State = OperationState.Canceling;
      }
      else
      {
        // Nothing is running, so the run is cancelled and closed at once.
        State = OperationState.Cancelled;
        Close();
      }

      _logger.Info("Cancel function end");
    }

    #endregion Convert methods

    #region Properties
    /// <summary>
    /// Get Progess percentage
    /// </summary>
    public override int ConvertProgress
    {
      get
      {
        // A failing read is logged and reported as 0, not -1, so it is never taken for an idle
        // encoder.
        try
        {
         return _converter.Progress;

        }
        catch (Exception ex)
        {
          _logger.InfoException("ConvertProgress get property",ex);
        }
       return 0;
      }
    }

    #endregion Properties

    #endregion Methods
  }

  #endregion YoutubeConverter class
}
