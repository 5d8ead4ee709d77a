/*
 * Turns each queued track into several output files, one per chosen preset, using a per-source
 * index that picks the current video codec, audio codec, file format and output path.
 * CheckConvertStatus is a polling handler: it starts the first track, passes a finished run to
 * HandleFinishedConversion, then moves on through StartNextConversion. HandleFinishedConversion
 * either raises the source index and converts the same track again, or marks the track finished.
 * PrepareToConvert has to run first, because it creates the converter, resets CurrentTrackIndex to
 * -1 and sets State to Ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools.Mediator;
using WelroTo;
using NLog;
using VideoConverter.Models.ConvertSettings;
using IBusinessFeature = Common.Features.IBusinessFeature;


namespace VideoConverter.Models.Converter
{
    public class HTML5Converter : FormatConverter
    {
        #region Nested Types

        /// <summary>
        /// Holds four parallel lists with one entry per output, and Index selects the active entry.
        /// The constructor leaves the lists empty, so they must be filled before any overridden
        /// property is read.
        /// </summary>
        public class HTML5ConvertSource : ConvertSource
        {
            #region Constructor

            public HTML5ConvertSource()
            {
                VideoFormats = new List<FormatCodecVideo>();
                AudioFormats = new List<FormatCodecAudio>();
                FileFormats = new List<FormatFile>();
                OutputPaths = new List<string>();
            }
            #endregion

            #region Public Properties

            private int _index;

            public int Index
            {
                get { return _index; }
                // Negative values are clamped to 0, so setting -3 stores 0. There is no upper
                // bound, so an Index past the end of a list makes the overridden properties throw.
                set { _index = Math.Max(value, 0); }
            }

            //output files properties
            public List<FormatCodecVideo> VideoFormats { get; set; }
            public List<FormatCodecAudio> AudioFormats { get; set; }
            public List<FormatFile> FileFormats { get; set; }
            public List<string> OutputPaths { get; set; }

            /// <summary>
            /// Each override reads or writes the list entry at the current Index, so base-class
            /// code only ever sees one output of the track at a time.
            /// </summary>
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
            #endregion
        }
        #endregion

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private const string HTML5ConverterString = "HTML5Converter";
        private HTML5Settings _settings;

        /// <summary>
        /// Returns null when the current source is not an HTML5ConvertSource. CurrentTrackIndex
        /// must be a valid position in SourceQueue.
        /// </summary>
        protected override FormatCodecVideo GetOutputVideoFormat()
        {
            var source = SourceQueue[CurrentTrackIndex] as HTML5ConvertSource;
            return source != null ? source.VideoFormat : null;
        }

        protected override FormatCodecAudio GetOutputAudioFormat()
        {
            HTML5ConvertSource source = SourceQueue[CurrentTrackIndex] as HTML5ConvertSource;
            return source != null ? source.AudioFormat : null;
        }

        public HTML5Converter(HTML5Settings settings, IBusinessFeature videoBrandingFeature, LogoJoiner logoJoiner)
            : base(settings, videoBrandingFeature, logoJoiner)
        {
            _settings = settings;
        }

        public override void CheckConvertStatus(object obj, EventArgs e)
        {
            Mediator.Instance.NotifyColleagues(ViewModelMessage.ConvertingStatusChanged, null);

            if (CheckDelayPause())
            {
                return;
            }

            if (_converter == null)
            {
                return;
            }

            int convertProgress = ConvertProgress;
            int totalConvertProgress = convertProgress;
            // Spreads the current file's progress over all outputs of the track. With Index 1,
            // progress 40 and 3 file formats, the result is (100*1+40)/3 = 46.
            if (CurrentTrackIndex >= 0 && convertProgress != -1)
            {
                var source = SourceQueue[CurrentTrackIndex] as HTML5ConvertSource;
                if (source != null) totalConvertProgress = (int)((100.0 * source.Index + convertProgress) / source.FileFormats.Count);
            }

            // A cancel only completes once the converter reports -1, meaning nothing is running.
            // Until then the method keeps polling.
            if (State == OperationState.Cancelling && convertProgress == -1)
            {
                FinishCancel();
                return;
            }

            // An empty queue with no expected tracks closes the converter and records the error.
            // It does not return here, so the later checks and UpdateProgress still run.
            if (SourceQueue.Count == 0 && TrackCount == 0)
            {
                Close();
                Error = ErrorType.EmptyQueue;
            }

            // A progress of -1 means the converter is idle, so the next output or track can be
            // started.
            if (convertProgress == -1 && State == OperationState.InProgress && SourceQueue.Count > 0)
            {
                if (CurrentTrackIndex == -1)
                {//first track
                    StartFirstConversion();
                    return;
                }

                //finished track
                if (SourceQueue[CurrentTrackIndex].State == OperationState.InProgress)
                {
                    // A source that is still InProgress while the converter is idle has just
                    // finished one of its outputs.
                    HandleFinishedConversion();
                }

                //new track
                if (SourceQueue[CurrentTrackIndex].State != OperationState.InProgress)
                {
                    // HandleFinishedConversion leaves the source InProgress when it has started
                    // the next preset, so this second check skips StartNextConversion in that
                    // case.
                    StartNextConversion();
                }
            }

            if (State == OperationState.Error)
            {
                Close();
            }

            // Runs on every call except the early returns above.
            UpdateProgress(totalConvertProgress);
        }

        /// <summary>
        /// Deletes every existing output path of the current source and logs each deletion failure
        /// without stopping. It then closes the converter and sets State to Cancelled. The casts
        /// throw if the source is not an HTML5ConvertSource.
        /// </summary>
        public override void FinishCancel()
        {
            _logger.Info("Convert cancelled", HTML5ConverterString);

            //remove current track files
            if (CurrentTrackIndex >= 0)
            {
                for (int i = 0; i < ((HTML5ConvertSource)SourceQueue[CurrentTrackIndex]).OutputPaths.Count; i++)
                {
                    if (File.Exists(((HTML5ConvertSource)SourceQueue[CurrentTrackIndex]).OutputPaths[i]))
                    {
                        _logger.Info("Delete cancelled file", HTML5ConverterString);
                        try
                        {
                            File.Delete(((HTML5ConvertSource)SourceQueue[CurrentTrackIndex]).OutputPaths[i]);
                        }
                        catch (Exception ex)
                        {
                            _logger.Info(ex + " Can not delete file " + ((HTML5ConvertSource)SourceQueue[CurrentTrackIndex]).OutputPaths[i], HTML5ConverterString);
                        }
                    }
                }
            }
            Close();

            State = OperationState.Cancelled;
            _logger.Info("Converter cancelled", HTML5ConverterString);
            // State was set to Cancelled just above, so the conditional passes Cancelled.
            UpdateConvertationStatistics(State == OperationState.InProgress ? OperationState.Finished : State);
        }

        /// <summary>
        /// Update progress bar, stop previous conversion and start new one if required
        /// </summary>
        public override void HandleFinishedConversion()
        {
            UpdateConvertationStatistics(State == OperationState.InProgress ? OperationState.Finished : State);
            // OutputPath resolves through the current Index, so only the file of the latest preset
            // is checked.
            if (File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
            {
                // Compares against the count of chosen presets rather than FileFormats. With 3
                // presets, the track finishes when Index is 2.
                if (((HTML5ConvertSource)SourceQueue[CurrentTrackIndex]).Index == _settings.ChosenPresets.Count - 1)
                {
                    SourceQueue[CurrentTrackIndex].State = OperationState.Finished;
                    // For URL tracks, only the final output path gets the hidden attribute.
                    if (SourceQueue[CurrentTrackIndex].Track is URLTrackBase)
                    {
                        if (((URLTrackBase)SourceQueue[CurrentTrackIndex].Track).IsAdultVideo && _options.MakeAdultVideoHidden)
                        {
                            File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath, FileAttributes.Hidden);
                        }
                    }
                    else
                    {
                        // A non-URL source with joining on is hidden if there is more than one
                        // track and any of them is an adult URL track.
                        if (JoinSettings.Join)
                        {
                            if (Tracks.Count > 1 && _options.MakeAdultVideoHidden)
                            {
                                for (int i = 0; i < Tracks.Count; i++)
                                {
                                    if (Tracks[i] is URLTrackBase && ((URLTrackBase)Tracks[i]).IsAdultVideo)
                                    {
                                        File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath, FileAttributes.Hidden);
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    ((HTML5ConvertSource)SourceQueue[CurrentTrackIndex]).Index += 1;
                    // Moves to the next preset and converts again. The source state stays
                    // InProgress, so the completion steps below are skipped.
                    ConvertTrack();
                }

            }
            else
            {
                _logger.Info("Convert error: After converting output file doesn't exist", HTML5ConverterString);
                SourceQueue[CurrentTrackIndex].State = OperationState.Error;
            }

            SourceQueue[CurrentTrackIndex].ConversionEndTime = DateTime.Now;
            LogConversionParams();

            // Runs only once a track is finished or has failed. Progress is based on duration: 30
            // of 120 seconds converted gives 25.
            if (SourceQueue[CurrentTrackIndex].State != OperationState.InProgress)
            {
                ConvertFinishedCall(CurrentTrackIndex);

                _convertedTracksDuration += SourceQueue[CurrentTrackIndex].Duration;
                _progress = 100.0 * _convertedTracksDuration / TotalDuration;
            }
            _logger.Info("Convert track finished", HTML5ConverterString);
        }

        /// <summary>
        /// Returns false, with State set to Error and Error set to IncorrectPath, when the output
        /// directory cannot be created. Otherwise it returns true and leaves State as Ready.
        /// </summary>
        public override bool PrepareToConvert(int trackCount)
        {
            _delayPause = false;
            TrackCount = trackCount;
            // A new converter instance is created on each preparation.
            _converter = new ValviNia.VideoConverter();

            // A value of -1 makes CheckConvertStatus call StartFirstConversion on its next idle
            // poll.
            CurrentTrackIndex = -1;
            State = OperationState.Ready;

            //create output dir if needed
            string outputDir = _settings.OutputDirectoryWithSubDir;

            if (!Directory.Exists(outputDir))
            {                
                try
                {
                    Directory.CreateDirectory(outputDir);
                }
                catch (Exception)
                {
                    State = OperationState.Error;
                    Error = ErrorType.IncorrectPath;
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Start convert if no any other track is in progress or wait
        /// </summary>
        public override void StartNextConversion()
        {
            // Scans forward from the next position for the first source in the Ready state,
            // skipping any others, and starts it.
            if (CurrentTrackIndex < SourceQueue.Count - 1)
            {
                CurrentTrackIndex++;
                while (CurrentTrackIndex < SourceQueue.Count)
                {
                    if (SourceQueue[CurrentTrackIndex].State == OperationState.Ready)
                    {
                        SourceQueue[CurrentTrackIndex].State = OperationState.InProgress;
                        StateChangedCall(CurrentTrackIndex);
                        ConvertTrack();
                        break;
                    }
                    CurrentTrackIndex++;
                }

                // An index equal to the count means no Ready source was found. The run finishes
                // only when every expected track has been added to Tracks.
                if (CurrentTrackIndex == SourceQueue.Count && Tracks.Count == TrackCount)
                {
                    Close();
                    // When CheckConvertErrors returns true, State is not set to Finished here.
                    if (!CheckConvertErrors())
                    {
                        State = OperationState.Finished;
                        return;
                    }
                }

                if (CurrentTrackIndex == SourceQueue.Count)
                {
                    // Moves back to the last valid position so later
                    // SourceQueue[CurrentTrackIndex] reads stay in range while more tracks are
                    // still expected.
                    CurrentTrackIndex = SourceQueue.Count - 1;
                }
            }
            else
            {
                // Last element
                if (Tracks.Count == TrackCount)
                {
                    // This branch runs when the last entry was already current. Only here does a
                    // finish also call CreateHtmlIfNecessary.
                    Close();
                    if (!CheckConvertErrors())
                    {
                        State = OperationState.Finished;                        
                        CreateHtmlIfNecessary();
                    }
                }
            }
        }
    }
}
