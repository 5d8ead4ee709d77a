/*
 * Converts tracks to MP4 and, when the settings ask for it, hands each successfully converted file
 * to iTunes. When the converter reports a source as finished, the handler updates that source's
 * track manager, presets the state of the next source's track manager, and for a done source
 * appends its output path to a shared list. A single background worker drains that list through an
 * iTunesProcessor, which the handler creates lazily and the worker's completion releases. The lock
 * guards the list because the handler keeps appending while the worker removes entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using Common;
using Common.Features;
using ConverterCommon;
using Common.BusinessModels;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.DownloadURL.DownloadSettings;
using NLog;
using FMiTunesLib;
using FMiTunesLib.State;


namespace VideoConverter.Models.Manager
{
    public class ConvertMP4Manager : ConvertManager
    {
        /// <summary>
        /// Pending output paths to export. It is created on first use and read and shrunk by the
        /// worker, and this class touches it only under _filesToiTunesLock.
        /// </summary>
        public List<string> FilesToiTunes;
        private readonly object _filesToiTunesLock = new object();
        /// <summary>
        /// Created once and then reused; it is restarted only when not busy, so at most one export
        /// pass runs at a time.
        /// </summary>
        private BackgroundWorker _exportToiTunesWorker;
        /// <summary>
        /// Set to null when detection fails and after each worker run, so a later done track
        /// creates and detects a fresh processor.
        /// </summary>
        public iTunesProcessor ITunesProc;
        public FormatMP4Settings ConvertMP4Settings { get; private set; }

        /// <summary>
        /// Holds the last export failure text. Only the constructor clears it, so a failure stays
        /// visible after later successes.
        /// </summary>
        public string ExportToiTunesErrorMsg = "";

        public ConvertMP4Manager(FormatMP4Settings formatMP4Settings, IBusinessFeature videoBrandingFeature, LogoJoiner logoJoiner, Downloader downloader = null)
            : base(formatMP4Settings, videoBrandingFeature, logoJoiner, downloader)
        {
            ConvertMP4Settings = formatMP4Settings;
            ExportToiTunesErrorMsg = "";
        }

        static NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);

            // Maps the converter queue index to the track manager list index; the lookup for the
            // next source below can return -1, meaning it has no track manager.
            int trackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);

            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.finished:
                    MoveFinishedTrack(trackManagerIndex);
                    break;
                case OperationState.done:
                    // A done source takes the converter's output path as its file name, and that
                    // path is what gets queued for iTunes below.
                    TrackManagers[trackManagerIndex].FileName = Converter.SourceQueue[sourceIndex].OutputPath;
                    break;
            }

            TrackManagerStateChangedCall(trackManagerIndex);

            // Runs only when another source follows. Its track manager gets a state derived from
            // the converter: processed gives format details and wait_relay, finished marks a
            // formatting error, and done marks it finished.
            if (sourceIndex < Converter.SourceQueue.Count - 1)
            {
                int nextTrackManagerIndex =
                    TrackManagerIndexByIndexInConverter(sourceIndex + 1);
                if (nextTrackManagerIndex != -1)
                {
                    switch (Converter.SourceQueue[sourceIndex + 1].State)
                    {
                        case OperationState.processed:
                            TrackManagers[nextTrackManagerIndex].FormatProperties = FormatProperties(Converter.SourceQueue[sourceIndex + 1].VideoFormat, Converter.SourceQueue[sourceIndex + 1].AudioFormat, MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex + 1].Duration));
                            TrackManagers[nextTrackManagerIndex].State = ProcessState.wait_relay;
                            break;
                        case OperationState.finished:
                            TrackManagers[nextTrackManagerIndex].State = ProcessState.video_formatting_error;
                            break;
                        case OperationState.done:
                            TrackManagers[nextTrackManagerIndex].State = ProcessState.finished;
                            break;
                    }
                    TrackManagerStateChangedCall(nextTrackManagerIndex);
                }
            }

            if (ConvertMP4Settings.ExportToiTunes && Converter.SourceQueue[sourceIndex].State == OperationState.done)
            {
                if (ITunesProc == null)
                {
                    ITunesProc = new iTunesProcessor();
                    bool detected = true;
                        ErrorCode err = ITunesProc.detectITunes(ref detected);
                    // Fails when detection returns an error or reports iTunes as absent. The
                    // processor is released and the track is moved on without being queued,
                    // leaving ExportToiTunesErrorMsg set.
                    if ((err == ErrorCode.NOERROR && !detected) || err != ErrorCode.NOERROR)
                    {
                        ExportToiTunesErrorMsg = QuavaLia.MsgTextErrInitiTunes;
                        ITunesProc.freeITunesLib();
                        ITunesProc = null;
                        GC.Collect();
                        MoveFinishedTrack(trackManagerIndex);
                        return;
                    }
                }

                lock (_filesToiTunesLock)
                {
                    if (FilesToiTunes == null)
                    {
                        FilesToiTunes = new List<string>();
                    }
                    FilesToiTunes.Add(TrackManagers[trackManagerIndex].FileName);
                }

                // If a pass is already running, its loop rereads the list count under the lock on
                // each pass, so it can still take the file just added.
                if (_exportToiTunesWorker == null)
                {
                    _exportToiTunesWorker = new BackgroundWorker();
                    _exportToiTunesWorker.DoWork += ExportToiTunesWorkerDoWork;
                    _exportToiTunesWorker.RunWorkerCompleted += ExportToiTunesWorkerRunWorkerCompleted;
                    _exportToiTunesWorker.RunWorkerAsync();
                }
                else if (!_exportToiTunesWorker.IsBusy)
                {
                    _exportToiTunesWorker.RunWorkerAsync();
                }
            }

            MoveFinishedTrack(trackManagerIndex);
        }

        private void ExportToiTunesWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Releases the library after every pass, whether or not it succeeded.
            ITunesProc.freeITunesLib();
            ITunesProc = null;
            GC.Collect();
        }

        private void ExportToiTunesWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Gives the worker thread the culture configured in Options, since a BackgroundWorker
            // thread does not take the caller's culture.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Options.Instance.CultureInfo;
            ExportToiTunes();
        }

        private void ExportToiTunes()
        {
            try
            {
                _logger.Debug("iTunes initilialization begin: " + DateTime.Now);
                ErrorCode err = ITunesProc.initialize();
                _logger.Debug("iTunes initilialization end: " + DateTime.Now);

                // An initialization failure leaves every queued path in FilesToiTunes for the next
                // pass.
                if (err != ErrorCode.NOERROR)
                {
                    ExportToiTunesErrorMsg = QuavaLia.MsgTextErrInitiTunes;
                    return;
                }
                _logger.Debug("iTunes add track begin: " + DateTime.Now);
                // i-- then i++ keeps i at 0, so each pass reads and removes the head of the list.
                // For example, with paths A and B queued, A is added and removed, then B, then
                // Count is 0 and the loop breaks.
                for (int i = 0; ; i--, i++)
                {
                    string file;
                    lock (_filesToiTunesLock)
                    {
                        if (i >= FilesToiTunes.Count())
                        {
                            break;
                        }
                        file = FilesToiTunes[i];
                    }
                    // addTrack runs outside the lock so the handler can append while iTunes works.
                    // A failed add records the message, but the path is still removed and the loop
                    // goes on.
                    err = ITunesProc.addTrack(file);
                    if (err != ErrorCode.NOERROR)
                    {
                        ExportToiTunesErrorMsg = QuavaLia.MsgTextErrExpToiTunes;
                    }
                    lock (_filesToiTunesLock)
                    {
                        FilesToiTunes.RemoveRange(i, 1);
                    }
                }
                _logger.Debug("iTunes add track end: " + DateTime.Now);
            }
            catch
            {
                // Any exception ends the pass, and paths not yet removed stay queued.
                ExportToiTunesErrorMsg = QuavaLia.MsgTextErrExpToiTunes;
            }
        }
    }
}
