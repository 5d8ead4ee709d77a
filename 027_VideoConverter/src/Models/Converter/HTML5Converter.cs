/*
 * Turns queued tracks into one output file per chosen preset. Each queue entry is an
 * HTML5ConvertSource that keeps parallel per-preset lists of formats and output paths, and its
 * Index picks which slot the overridden properties expose. CreateSourceQueue builds entries for
 * tracks already present, or one joined entry. AddURLTrack builds them as downloads arrive, and
 * both fill each preset's formats through FillFormats. PrepareToConvert must run first.
 * CheckConvertStatus then drives the run, stepping through presets in HandleFinishedConversion and
 * through entries in StartNextConversion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Common.Presets;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using WelroTo;
using FMMediaSourceLib;
using ValviNia;
using NLog;
using Monetization;
using ConverterCommon.Services.Watermark;
using Common.Tools;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using static ConverterCommon.Models.ConvertSettings.SettingsBase;
using Common.CodecProfiles;

namespace VideoConverter.Models.Converter
{
    public partial class HTML5Converter : FormatConverter
    {
        static HTML5Converter()
        {
            // The logger is static, so it is created once and shared by every instance.
            _logger = LogManager.GetCurrentClassLogger();
        }

        protected override FormatCodecVideo GetOutputVideoFormat()
        {
            // Reads the current entry's slot for its current preset. The result is null when that
            // entry is a plain ConvertSource, such as the placeholder that AddURLTrack adds on a
            // failed join.
            HTML5ConvertSource ms = SourceQueue[CurrentTrackIndex] as HTML5ConvertSource;
            return ms?.VideoFormat;
        }

        protected override FormatCodecAudio GetOutputAudioFormat()
        {
            HTML5ConvertSource ms = SourceQueue[CurrentTrackIndex] as HTML5ConvertSource;
            return ms?.AudioFormat;
        }

        /// <summary>
        /// The four lists hold one slot per chosen preset and are kept the same length. They start
        /// empty, so the overridden properties throw ArgumentOutOfRangeException until a slot
        /// exists at Index.
        /// </summary>
        public class HTML5ConvertSource : ConvertSource
        {
            public HTML5ConvertSource()
            {
                VideoFormats = new List<FormatCodecVideo>();
                AudioFormats = new List<FormatCodecAudio>();
                FileFormats = new List<FormatFile>();
                OutputPaths = new List<string>();
            }

            private int _index;

            public List<FormatCodecVideo> VideoFormats { get; set; }

            public List<FormatCodecAudio> AudioFormats { get; set; }

            public List<FormatFile> FileFormats { get; set; }

            public List<string> OutputPaths { get; set; }

            public int Index
            {
                get { return _index; }
                // Negative values are clamped to 0; there is no upper bound, so callers must add a
                // slot before moving Index onto it.
                set { _index = value < 0 ? 0 : value; }
            }

            public override FormatCodecVideo VideoFormat
            {
                get { return VideoFormats[_index]; }
                set { VideoFormats[_index] = value; }
            }

            public override FormatCodecAudio AudioFormat
            {
                get { return AudioFormats[_index]; }
                set { AudioFormats[_index] = value; }
            }

            public override FormatFile FormatFile
            {
                get { return FileFormats[_index]; }
                set { FileFormats[_index] = value; }
            }

            public override string OutputPath
            {
                get { return OutputPaths[_index]; }
                set { OutputPaths[_index] = value; }
            }
        }

        public HTML5Converter(HTML5Settings settings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager, LogoJoiner logoJoiner,
            WatermarkService watermarkService, IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings, bool isBusiness)
            : base(settings, options, needToAddBranding, tempFolderManager, logoJoiner, watermarkService, environmentProvider, applicationSettings, isBusiness)
        {
            // The settings are kept as HTML5Settings so ChosenPresets and
            // OutputDirectoryWithSubDir can be read without casting.
            _settings = settings;
        }

        /// <summary>
        /// Rebuilds the queue from scratch and returns the estimated output size in bytes, summed
        /// over every track and preset.
        /// </summary>
        public override double CreateSourceQueue()
        {
            _logger.Info("CreateSourceQueue function begin", HTML5ConverterString);
            SourceQueue.Clear();
            _sizeInBytes = 0;
            HTML5ConvertSource newSrc;
            // With join on and more than one track, one entry is built whose output paths share a
            // single base name.
            if (JoinSettings.Join && TrackCount > 1)
            {
                // A join that holds downloads is queued by AddURLTrack, after the last one.
                if (Tracks.Count < TrackCount)
                    return 0;
                newSrc = new HTML5ConvertSource();
                List<string> names = new List<string>();
                names.Add(FormatSettings.OutputFileName);

                // The output directory is passed to UniqueFileNames only when existing files may
                // not be rewritten; otherwise null goes in its place.
                if (SettingsBase.RewriteExistenedFile)
                {
                    names = HTML5Manager.UniqueFileNames(names, null, _settings);
                }
                else
                {
                    names = HTML5Manager.UniqueFileNames(names, _settings.OutputDirectoryWithSubDir, _settings);
                }
                newSrc.Name = names[0];
                // Gives one path per preset with that preset's extension; for example, base name
                // "clip" with mp4 and webm presets gives clip.mp4 and clip.webm in the output
                // directory.
                for (int i = 0; i < _settings.ChosenPresets.Count; i++)
                {
                    newSrc.OutputPaths.Add( System.IO.Path.ChangeExtension(Path.Combine(_settings.OutputDirectoryWithSubDir, names[0]), _settings.ChosenPresets[i].FormatFile.Extension));
                }
                SourceQueue.Add(newSrc);

                // The format slots of the joined entry are filled by CreateJoinSource, and its
                // return becomes this method's result.
                return CreateJoinSource(newSrc);
            }
            else
            {
                for (int j = 0; j < Tracks.Count(); j++)
                {
                    newSrc = new HTML5ConvertSource()
                    {
                        Track = Tracks[j],
                        Duration = Tracks[j].Duration.Convert(),
                        Name = Tracks[j].Title
                    };

                    // Name is passed by ref, so it is a field, and the call may rewrite it in
                    // place.
                    ContainsUnwantedSymbols(ref newSrc.Name);

                    for (int i = 0; i < _settings.ChosenPresets.Count; i++)
                    {
                        Preset p = _settings.ChosenPresets[i];
                        VideoCodecPreset codecPreset = LoadCodecPreset(_settings);
                        newSrc.OutputPaths.Add(System.IO.Path.ChangeExtension(Path.Combine(_settings.OutputDirectoryWithSubDir, Tracks[j].OutputFileName), _settings.ChosenPresets[i].FormatFile.Extension));

                        // A null slot is added in every list and Index is moved onto it, so
                        // FillFormats writes this preset's formats into the new slot.
                        newSrc.VideoFormats.Add(null);
                        newSrc.AudioFormats.Add(null);
                        newSrc.FileFormats.Add(null);
                        newSrc.Index = i;

                        // For each preset after the first, the track's output formats are cleared
                        // so the next fill starts without those left by the previous preset.
                        if (i > 0)
                        {
                            newSrc.Track.OutputAudioFormat = null;
                            newSrc.Track.OutputVideoFormat = null;
                        }
                        _sizeInBytes += FillFormats(p, codecPreset, newSrc);
                    }
                    // Conversion always begins with the first preset's slot.
                    newSrc.Index = 0;
                    SourceQueue.Add(newSrc);
                }
            }
            return _sizeInBytes;
        }

        /// <summary>
        /// Fills the per-preset format slots of a joined entry and returns -1 if the entry is not
        /// an HTML5ConvertSource.
        /// </summary>
        public override double CreateJoinSource(ConvertSource source)
        {

            if (!(source is HTML5ConvertSource))
            {
                _logger.Error("sourc is not HTML5ConvertSource");
                return -1;
            }

            HTML5ConvertSource newOut = source as HTML5ConvertSource;
            // The joined entry's duration comes from the estimator's combined duration of all
            // parts.
            newOut.Duration = Estimator.JoinDuration.Convert();

            Preset preset = base.LoadPreset();

            VideoCodecPreset codecPreset = base.LoadCodecPreset(_settings);
            FormatCodecVideo vFormat;
            FormatCodecAudio aFormat;
            // TrackIndexForJoin picks the track that represents the join and also returns its
            // video and audio formats.
            int ti = TrackIndexForJoin(out vFormat, out aFormat);
            newOut.Track = Tracks[ti];
            double size = 0;

            for (int i = 0; i < _settings.ChosenPresets.Count; i++)
            {
                newOut.VideoFormats.Add(null);
                newOut.AudioFormats.Add(null);
                newOut.FileFormats.Add(null);
                newOut.Index = i;
                preset = _settings.ChosenPresets[i];
                if (i > 0)
                {
                    newOut.Track.OutputAudioFormat = null;
                    newOut.Track.OutputVideoFormat = null;
                }
                // size is overwritten on each pass, so the value returned is the size from the
                // last preset only.
                size = FillFormats(preset, codecPreset, newOut);
                // source and newOut are the same object, so this checks the slot at the current
                // Index. If FillFormats left it null, audio is derived from the preset and the
                // join's audio format.
                if (source.AudioFormat == null)
                {
                    source.AudioFormat = OutputPropertiesCalcBase.OutputFormatAudio(preset, aFormat);
                }
            }
            newOut.Index = 0;
            return size;
        }

        /// <summary>
        /// Runs as an event handler. It reports progress and, whenever the underlying converter
        /// reports -1, advances the work.
        /// </summary>
        public override void CheckConvertStatus(object obj, EventArgs e)
        {
            // Speed display is reset on each call, before any early return.
            Mediator.Instance.NotifyColleagues(ViewModelMessage.NullifySpeed, null);
            if (CheckDelayPause()) return;
            if (_converter == null)
            {
                return;
            }
            int progress = ConvertProgress;
            int effectiveProgress = progress;
            if (CurrentTrackIndex >= 0 && progress != -1)
            {
                HTML5ConvertSource h5 = SourceQueue[CurrentTrackIndex] as HTML5ConvertSource;
                if (h5 != null)
                {
                    // Spreads the preset progress across all presets of the entry. With 3 presets,
                    // Index 1 and progress 50, the result is (100*1+50)/3 = 50.
                    effectiveProgress = (int)((100d * h5.Index + progress) / h5.FileFormats.Count);
                }
            }

            // A cancel completes only once the underlying converter reports -1.
            if (State == OperationState.Cancelling && progress == -1)
            {
                FinishCancel();
                return;
            }

            // No entries and no expected tracks mean nothing can be converted. The state is set to
            // Error and the method continues, so the Error check below runs Close again.
            if (SourceQueue.Count == 0 && TrackCount == 0)
            {
                Close();
                Error = ErrorType.CorruptedSource;
                State = OperationState.Error;
            }

            // -1 with the run still going means nothing is converting right now, so the next step
            // is chosen here.
            if (progress == -1 && State == OperationState.Running && SourceQueue.Count > 0)
            {
                // An index of -1 is left by PrepareToConvert, which means no entry has started
                // yet.
                if (CurrentTrackIndex == -1)
                {
                    StartFirstConversion();
                    return;
                }
                else
                {
                    if (SourceQueue[CurrentTrackIndex].State == OperationState.Running)
                    {
                        HandleFinishedConversion();
                    }
                    // The state is read again because HandleFinishedConversion may have started
                    // the next preset, leaving the entry Running.
                    if (SourceQueue[CurrentTrackIndex].State != OperationState.Running)
                    {
                        StartNextConversion();
                    }
                }
            }

            if (State == OperationState.Error)
            {
                Close();
            }

            UpdateProgress(effectiveProgress);
        }

        /// <summary>
        /// Deletes every preset output of the current entry, including those already finished.
        /// Delete failures are only logged, and cancelling still completes.
        /// </summary>
        public override void FinishCancel()
        {
            _logger.Info("Convert cancelled", HTML5ConverterString);
            if (CurrentTrackIndex >= 0)
            {
                for (int i = 0; i < (SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).OutputPaths.Count; i++)
                {
                    if (File.Exists((SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).OutputPaths[i]))
                    {
                        _logger.Info("Delete cancelled file", HTML5ConverterString);
                        try
                        {
                            File.Delete((SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).OutputPaths[i]);
                        }
                        catch (Exception ex)
                        {
                            _logger.Info(ex.ToString() + " Can not delete file " + (SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).OutputPaths[i], HTML5ConverterString);
                        }
                    }
                }
            }
            Close();
            State = OperationState.Cancelled;

            _logger.Info("Converter cancelled", HTML5ConverterString);
        }

        /// <summary>
        /// Called after a preset's conversion ends. It checks that preset's output file, then
        /// either starts the entry's next preset or closes out the entry.
        /// </summary>
        public override void HandleFinishedConversion()
        {
            if (File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
            {
                // Only the last preset marks the entry Finished; before that, Index advances and
                // ConvertTrack starts the next preset while the state stays Running.
                if ((SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).Index == _settings.ChosenPresets.Count - 1)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Finished;
                    // Downloaded tracks carry their own adult flag and the file of every format
                    // is hidden.
                    if (SourceQueue[CurrentTrackIndex].Track is URLTrackBase)
                    {
                        if ((SourceQueue[CurrentTrackIndex].Track as URLTrackBase).IsAdultVideo && _options.MakeAdultVideoHidden)
                        {
                            foreach (string outputPath in (SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).OutputPaths)
                                File.SetAttributes(outputPath, FileAttributes.Hidden);
                        }
                    }
                    else
                    {
                        // This branch handles an entry whose own track is not a download. Its
                        // outputs are hidden if any joined track is a download marked adult.
                        if (JoinSettings.Join && Tracks.Count() > 1 && _options.MakeAdultVideoHidden)
                        {
                            for (int i = 0; i < Tracks.Count; i++)
                            {
                                if (Tracks[i] is URLTrackBase && (Tracks[i] as URLTrackBase).IsAdultVideo)
                                {
                                    foreach (string outputPath in (SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).OutputPaths)
                                        File.SetAttributes(outputPath, FileAttributes.Hidden);
                                    // One adult track is enough, so the scan stops at the first
                                    // match.
                                    break;
                                }
                                }
                        }
                    }
                }
                else
                {
                    (SourceQueue[CurrentTrackIndex] as HTML5ConvertSource).Index++;
                    ConvertTrack();
                }
            }
            else
            {
                _logger.Info("Convert error: After converting output file doesn't exist", HTML5ConverterString);
                SourceQueue[CurrentTrackIndex].State = OperationState.Error;
            }

            // The end time is stamped after every preset, so it ends up holding the last preset's
            // finish.
            SourceQueue[CurrentTrackIndex].ConversionEndTime = DateTime.Now;
            LogConversionParams();

            // Totals move only when the entry leaves Running. For example, 30 seconds converted
            // out of 120 total gives progress 25.
            if (SourceQueue[CurrentTrackIndex].State != OperationState.Running)
            {
                ConvertFinishedCall(CurrentTrackIndex);
                _convertedTracksDuration += SourceQueue[CurrentTrackIndex].Duration;
                _progress = 100d * _convertedTracksDuration / TotalDuration;
            }
            _logger.Info("Convert track finished", HTML5ConverterString);
        }

        /// <summary>
        /// Must run before conversion. It resets the state, creates a new underlying converter and
        /// makes sure the output directory exists, returning false with FailOutputDirectory if
        /// creating it throws.
        /// </summary>
        public override bool PrepareToConvert(int trackCount)
        {
            _delayPause = false;
            TrackCount = trackCount;
            _converter = new ValviNia.VideoConverter();
            CurrentTrackIndex = -1;
            State = OperationState.Wait;
            string dir = _settings.OutputDirectoryWithSubDir;

            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception)
                {
                    State = OperationState.Error;
                    Error = ErrorType.FailOutputDirectory;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Advances to the next entry in Wait state and starts it. Entries in other states, such as
        /// failed downloads, are skipped.
        /// </summary>
        public override void StartNextConversion()
        {
            if (CurrentTrackIndex < SourceQueue.Count - 1)
            {
                CurrentTrackIndex++;
                while (CurrentTrackIndex < SourceQueue.Count)
                {
                    if (SourceQueue[CurrentTrackIndex].State == OperationState.Wait)
                    {
                        SourceQueue[CurrentTrackIndex].State = OperationState.Running;
                        StateChangedCall(CurrentTrackIndex);
                        ConvertTrack();
                        break;
                    }
                    CurrentTrackIndex++;
                }
                // Running past the end with every expected track present ends the whole run; it is
                // marked Finished unless CheckConvertErrors reports a problem.
                if (CurrentTrackIndex == SourceQueue.Count && Tracks.Count == TrackCount)
                {
                    Close();
                    if (!CheckConvertErrors())
                    {
                        State = OperationState.Finished;
                    }
                }
                else if (CurrentTrackIndex == SourceQueue.Count)
                {
                    // Some downloads are still pending, so the index stays on the last entry; once
                    // AddURLTrack appends more, the next call moves on to them.
                    CurrentTrackIndex = SourceQueue.Count - 1;
                }
            }
            else
            {
                // With the index already on the last entry, the run can finish only when every
                // expected track has been added; on success, CreateHtmlIfNecessary also runs.
                if (Tracks.Count == TrackCount)
                {
                    Close();
                    if (!CheckConvertErrors())
                    {
                        State = OperationState.Finished;
                        CreateHtmlIfNecessary();
                    }
                }
            }
        }

        /// <summary>
        /// Called for each finished download. It opens the file from the temp folder, queues an
        /// entry for it, and returns false if the file can't be opened.
        /// </summary>
        public override bool AddURLTrack(URLTrackBase track, int positionInJoin, out long sizeInBytes)
        {
            _logger.Info("AddURLTrack to converter");
            MediaSourceFile mediaSource = new MediaSourceFile();
            Tracks.Add(track);
            if (JoinSettings.Join == true && TrackCount > 1)
            {
                // KeepPositionInJoin is given the download's position in the join, since downloads
                // can finish out of order.
                KeepPositionInJoin(track, positionInJoin);
            }
            HTML5ConvertSource newOutH5 = new HTML5ConvertSource();
            // A nonzero result from Open is treated as a failure to open the downloaded file.
            if (mediaSource.Open(Path.Combine(_options.TempFolder, track.FileName)) != 0)
            {
                sizeInBytes = 0;
                // For a join or a single track, one failed download fails the whole run, using
                // slot 0, which gets a plain ConvertSource placeholder if the queue is empty.
                if((JoinSettings.Join == true && TrackCount > 1) || TrackCount == 1)
                {
                    if (SourceQueue.Count == 0)
                    {
                        ConvertSource newOut = new ConvertSource();
                        SourceQueue.Add(newOut);
                        SourceQueue[0].Track = track;
                    }
                    SourceQueue[0].State = OperationState.Error;
                    State = OperationState.Error;
                    Close();
                }
                else
                {
                    // Otherwise an Error entry is queued so the other tracks go on;
                    // StartNextConversion skips it because it is not in Wait.
                    newOutH5.Duration = track.Duration.Convert();
                    newOutH5.Name = track.Title;
                    newOutH5.Track = Tracks[Tracks.Count - 1];
                    newOutH5.State = OperationState.Error;
                    SourceQueue.Add(newOutH5);
                }
                
                StateChangedCall(SourceQueue.Count-1);
                return false;
            }
            _logger.Info("Downloaded track duration: " + mediaSource.Duration.Convert().ToString());
            track.MediaSource = mediaSource as MediaSource;
            // A zero duration means the track had not been counted yet, so the total grows by the
            // real media duration.
            if (track.Duration == TimeSpan.Zero)
            {
                TotalDuration += mediaSource.Duration;
            }

            track.Duration = mediaSource.Duration.Convert();

            // After the last part of a join arrives, ReorganizeURLTracks runs and the position
            // record is dropped.
            if (JoinSettings.Join && TrackCount > 1 && TrackCount == Tracks.Count)
            {
                ReorganizeURLTracks();
                _URLTracksInJoin = null;
            }

            _logger.Info("CreateSourceQueue function begin", HTML5ConverterString);
            Preset preset = base.LoadPreset();
            VideoCodecPreset codecPreset = LoadCodecPreset(_settings);

            if (JoinSettings.Join && TrackCount > 1)
            {
                // A join is queued and started only when its last part arrives; earlier calls
                // return true without queuing anything.
                if (TrackCount == Tracks.Count)
                {
                    if (SourceQueue.Count == 0)
                    {
                        newOutH5 = new HTML5ConvertSource();
                        List<string> names = new List<string>() { FormatSettings.OutputFileName };

                        // Each preset swaps in its own extension and the name is made unique in
                        // the output directory; Name ends up holding the last preset's name.
                        for (int i = 0; i < _settings.ChosenPresets.Count; i++)
                        {
                            names[0] = System.IO.Path.ChangeExtension(names[0], _settings.ChosenPresets[i].FormatFile.Extension);
                            names = HTML5Manager.UniqueFileNames(names, _settings.OutputDirectoryWithSubDir, _settings);
                            newOutH5.Name = names[0];
                            newOutH5.OutputPaths.Add(null);
                            newOutH5.Index = i;
                            newOutH5.OutputPath = Path.Combine(_settings.OutputDirectoryWithSubDir, names[0]);
                        }
                        newOutH5.Index = 0;
                        SourceQueue.Add(newOutH5);
                    }
                    // CreateJoinSource fills the format slots, and Convert then starts the run.
                    _sizeInBytes = (long)CreateJoinSource(SourceQueue[0]);
                    Convert();
                }
            }
            else
            {
                // Without a join, each download gets its own entry built from the newest track.
                newOutH5 = new HTML5ConvertSource()
                {
                    Track = Tracks[Tracks.Count - 1]
                };
                newOutH5.Duration = newOutH5.Track.Duration.Convert();
                newOutH5.Name = newOutH5.Track.Title;

                ContainsUnwantedSymbols(ref newOutH5.Name);
                string outputFileName = newOutH5.Track.OutputFileName;

                for (int i = 0; i < _settings.ChosenPresets.Count; i++)
                {
                    preset = _settings.ChosenPresets[i];
                    codecPreset = base.LoadCodecPreset(_settings);
                    // The extension is replaced on the same name each time; for example, movie.avi
                    // becomes movie.mp4, then movie.webm.
                    outputFileName = System.IO.Path.ChangeExtension(outputFileName, _settings.ChosenPresets[i].FormatFile.Extension);

                        newOutH5.VideoFormats.Add(null);
                        newOutH5.AudioFormats.Add(null);
                        newOutH5.FileFormats.Add(null);
                        newOutH5.OutputPaths.Add(null);
                        newOutH5.Index = i;
                        newOutH5.OutputPath = Path.Combine(_settings.OutputDirectoryWithSubDir, outputFileName);

                        // Here the track's output formats are cleared before every preset,
                        // including the first.
                        newOutH5.Track.OutputAudioFormat = null;
                        newOutH5.Track.OutputVideoFormat = null;

                        _sizeInBytes += FillFormats(preset, codecPreset, newOutH5);
                    
                }

                newOutH5.Index = 0;
                SourceQueue.Add(newOutH5);
            }
            // The running total is returned, so it includes the sizes of earlier downloads.
            sizeInBytes = (long)_sizeInBytes;
            return true;
        }
    }
}
