/*
 * Works out the Blu-ray output video and audio properties for a list of tracks, either on the
 * caller's thread or on the `_calculator` background worker. `CalculateProperties(out async)`
 * clears earlier results and defers with a timer and a placeholder string while any URL track is
 * still parsing or a previous run is busy. `CalcTimerTick` polls until every parser is done, then
 * reruns the calculation and raises `CalculationFinished`. Lists with more tracks than
 * `MaxSyncTracksCount` go to the worker, and `CalculateCompleted` reports the result unless the
 * run was cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using WelroTo;
using NLog;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.DownloadURL;
using Logger = NLog.Logger;


namespace VideoConverter.Tools
{
    public partial class OutputBDPropertiesCalc : OutputPropertiesCalcBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        public readonly BDSettings _BDSettings;
        #region Constructors

        public OutputBDPropertiesCalc(BDSettings convertProperties, List<Track> tracks)
            : base(convertProperties, tracks)
        {
            // The same handler serves the background path here and the inline path in
            // `CalculateProperties(out async)`.
            _calculator.DoWork += CalculateProperties;
            _calculator.RunWorkerCompleted += CalculateCompleted;
            _BDSettings = convertProperties;
        }

        #endregion

        #region Members

        #region Interface Members

        #region OutputVersatileProperties

        public string VideoProperties { get; private set; }

        public string AudioProperties { get; private set; }

        #endregion

        #region OutputPropertiesCalcBase

        public string CalculateProperties(out bool async)
        {
            // `async` tells the caller whether the returned `PropertiesString` is only a
            // placeholder that a later `CalculationFinished` will replace.
            async = false;

            ClearOutputProperties();

            // URL tracks whose parser has not completed lack usable formats, so the timer retries
            // in `CalcTimerTick` instead of computing now.
            if (IsCalculating())
            {
                SetTimer();
                SetCalculatingString();
                async = true;
                return PropertiesString;
            }

            // A run still in progress is cancelled, and the timer starts a fresh one;
            // `CalculateCompleted` will not report the cancelled run.
            if (_calculator.IsBusy)
            {
                CancelCalculation();
                SetTimer();
                SetCalculatingString();
                async = true;
                return PropertiesString;
            }

            // URL tracks receive the current settings before their formats are read.
            foreach (Track track in _tracks)
            {
                if (track is URLTrack)
                    (track as URLTrack).FillProperties(_convertProperties);
            }

            if (_tracks.Count > MaxSyncTracksCount)
            {
                _calculator.RunWorkerAsync();
                async = true; 
                SetCalculatingString();
                return PropertiesString;
            }

            // Calling the handler with null sender and args runs the whole calculation
            // synchronously on this thread.
            CalculateProperties(null, null);
            return PropertiesString;
        }

        private void CalculateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Finishing is reported only when neither the worker result, a pending cancel, nor a
            // user cancel marks the run as abandoned.
            if (CalculationFinished != null)
                if (!e.Cancelled && !_calculator.CancellationPending && !_userCancel)
                    CalculationFinished();

            // Clearing the flag lets the next completed run be reported normally.
            if (_userCancel)
                _userCancel = false;
        }
        #endregion

        #endregion

        #region Private

        /// <summary>
        /// Fills three parallel lists in track order, so index i in each list describes the same
        /// track.
        /// </summary>
        private void FillInputProperties(out List<FormatCodecVideo> videoFormats, out List<FormatCodecAudio> audioFormats,
                                         out List<TimeSpan> durations)
        {
            videoFormats = new List<FormatCodecVideo>();
            audioFormats = new List<FormatCodecAudio>();
            durations = new List<TimeSpan>();

            foreach (Track track in _tracks)
            {
                audioFormats.Add(track.AudioFormat);
                // Each video entry is taken from `CreateCopy` on the track's aspect-aware format.
                FormatCodecVideo formatCodecVideo = track.VideoFormatWithAspect.CreateCopy();
                videoFormats.Add(formatCodecVideo);
                durations.Add(track.Duration);
            }
        }
        protected override void CalcTimerTick(object sender, EventArgs e)
        {
            // Returning leaves the timer running, so the check repeats on the next tick until
            // every URL parser has completed.
            foreach (Track track in _tracks)
                if (track is URLTrack && !(track as URLTrack).Parser.IsCompleted)
                    return;
            _calcTimer.Stop();
            bool async;
            // `IsCalculating` is now false, so this call cannot defer for parsing again, though it
            // can still defer if the worker is busy.
            PropertiesString = CalculateProperties(out async);
            if (CalculationFinished != null)
                CalculationFinished();
        }

           #region Static methods

        /// <summary>
        /// Single-track wrapper: a null input format becomes an empty list, and the matching output
        /// is null when the result list is empty.
        /// </summary>
        public static BDWriter.BDQualityType OutputBDProperties(IBDSettings cProps, FormatCodecAudio audioFormat,
                                                                FormatCodecVideo videoFormat,
                                                                out FormatCodecAudio outputAudioFormat,
                                                                out FormatCodecVideo outputVideoFormat,
                                                                TimeSpan duration)
        {
            var audioFormats = new List<FormatCodecAudio>();
            var videoFormats = new List<FormatCodecVideo>();
            if (audioFormat != null) audioFormats.Add(audioFormat);
            if (videoFormat != null) videoFormats.Add(videoFormat);
            var durations = new List<TimeSpan> { duration };
            BDWriter.BDQualityType retVal = OutputBDProperties(cProps, audioFormats, videoFormats, out audioFormats, out videoFormats,
                                                           durations, false);
            outputAudioFormat = audioFormats.Count > 0 ? audioFormats[0] : null;
            outputVideoFormat = videoFormats.Count > 0 ? videoFormats[0] : null;
            return retVal;
        }

        #endregion
        /// <summary>
        /// Returns true as soon as one URL track's parser is incomplete; an empty track list gives
        /// false.
        /// </summary>
        private bool IsCalculating()
        {
            bool result = false;
            foreach (Track track in _tracks)
            {
                if (track is URLTrack && !(track as URLTrack).Parser.IsCompleted)
                {
                    result = true;
                    break;
                }

            }

            return result;
        }
        #endregion

        #endregion
    }
}
