/*
 * Handles each finished conversion source for MP4 output. It maps the converter's source index to
 * a track manager, records the output path or error, and mirrors the next source's state onto its
 * track. When iTunes export is enabled, each successful output file is queued in FilesToiTunes,
 * and a background worker adds queued files to iTunes one at a time. The conversion handler
 * appends to that list while the worker drains it, so both take _filesToiTunesLock. Export
 * failures are kept in ExportToiTunesErrorMsg and shown once the whole queue has ended and no
 * export is running.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Common;
using Common.DravotoDialogs;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionRatio;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services.Watermark;
using FMiTunesLib;
using NLog;
using static FMiTunesLib.State;
using VideoConverter.Models.DownloadURL;

#endregion

namespace VideoConverter.Models.Manager
{
    public partial class ConvertMP4Manager : ConvertManager
    {
        /// <summary>
        /// Guards FilesToiTunes, which the finish handler appends to while the export worker thread
        /// reads and removes from it.
        /// </summary>
        private readonly object _filesToiTunesLock = new object();

        static ConvertMP4Manager()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public ConvertMP4Manager(FormatMP4Settings formatMP4Settings, IOptions options, Func<bool> needToAddBranding,
                                 ITempFolderManager tempFolderManager, LogoJoiner logoJoiner, WatermarkService watermarkService, IEnvironmentProvider environmentProvider,
                                 bool isBusiness, IConversionRatioUpdater conversionRatioUpdater, ApplicationSettings applicationSettings, IDravotoDialogShower dravotoDialogShower, Downloader downloader = null) : base(formatMP4Settings,
                                                                                                                                                                                                                           options, needToAddBranding,
                                                                                                                                                                                                                           tempFolderManager, logoJoiner, watermarkService,
                                                                                                                                                                                                                           environmentProvider, applicationSettings,
                                                                                                                                                                                                                           isBusiness, conversionRatioUpdater, dravotoDialogShower, downloader)
        {
            // An empty message means no export error; ShowExportToiTunesError shows nothing while
            // it stays empty.
            ExportToiTunesErrorMsg = "";
            _options = options;
            ConvertMP4Settings = formatMP4Settings;
            ExportToiTunesErrorMsg = string.Empty;
        }

        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            // Source indexes in Converter.SourceQueue differ from track manager indexes, so every
            // TrackManagers access below goes through the mapped trackIndex.
            ConvertTrackStateChangedHandler(sourceIndex);
            int trackIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            
            OperationState sourceOperationState = Converter.SourceQueue[sourceIndex].State;
            switch (sourceOperationState)
            {   
                // The output path becomes the track's FileName, and that is the value later queued
                // for iTunes export.
                case OperationState.Ready:
                    TrackManagers[trackIndex].FileName = Converter.SourceQueue[sourceIndex].OutputPath;
                    break;
                case OperationState.Error:
                    MoveFinishedTrack(trackIndex);
                    break;
                default:

                    break;
            }

            TrackManagerStateChangedCall(trackIndex);

            // Only the following source is updated here. A mapped index of -1 means that source
            // has no track manager, so it is skipped.
            if (sourceIndex < Converter.SourceQueue.Count - 1)
            {
                int nextTrackIndex = TrackManagerIndexByIndexInConverter(sourceIndex + 1);
                if (nextTrackIndex != -1)
                {
                    switch (Converter.SourceQueue[sourceIndex + 1].State)
                    {
                        case OperationState.Busy:
                            // For a source now converting, its duration arrives in microseconds
                            // and is converted to a TimeSpan before being shown with its video and
                            // audio formats.
                            TrackManagers[nextTrackIndex].FormatProperties =
                                FormatProperties(Converter.SourceQueue[sourceIndex + 1].VideoFormat,
                                                 Converter.SourceQueue[sourceIndex + 1].AudioFormat,
                                                 MicroSecsToTimeSpanConverter.Convert(
                                                     Converter.SourceQueue[sourceIndex + 1].Duration));
                            TrackManagers[nextTrackIndex].State = ProcessState.CurrentConverting;
                            break;

                        case OperationState.Error:
                            TrackManagers[nextTrackIndex].State = ProcessState.Error;
                            break;
                        case OperationState.Ready:
                            TrackManagers[nextTrackIndex].State = ProcessState.Finished;
                            break;
                    }
                    TrackManagerStateChangedCall(nextTrackIndex);
                }
            }

            // Only sources that ended Ready are exported; failed conversions skip the iTunes
            // steps.
            if (ConvertMP4Settings.ExportToiTunes && Converter.SourceQueue[sourceIndex].State == OperationState.Ready)
            {
                // The iTunes processor is created on the first exportable file, and again after
                // each worker pass has freed it.
                if (ITunesProc == null)
                {
                    ITunesProc = new iTunesProcessor();
                    bool isInstalled = true;
                    var errorCode = ITunesProc.detectITunes(ref isInstalled);
                    // A non-ok code or a missing install fails the export. The processor is
                    // released and this file's track is finished here, and the early return skips
                    // queueing and the final MoveFinishedTrack call.
                    if ((errorCode == ErrorCode.ok && isInstalled == false) || errorCode != ErrorCode.ok)
                    {
                        ExportToiTunesErrorMsg = QuavaLia.MsgTextErrInitiTunes;
                        ITunesProc.freeITunesLib();
                        ITunesProc = null;
                        GC.Collect();
                        MoveFinishedTrack(trackIndex);
                        ShowExportToiTunesError();
                        return;
                    }
                }

                lock (_filesToiTunesLock)
                {
                    if (FilesToiTunes == null)
                    {
                        FilesToiTunes = new List<string>();
                    }

                    FilesToiTunes.Add(TrackManagers[trackIndex].FileName);
                }

                // A busy worker needs no restart, because its loop rereads the list under the lock
                // and picks up this file. An idle worker is started again for a new pass.
                if (_exportToiTunesWorker == null)
                {
                    _exportToiTunesWorker = new BackgroundWorker();
                    _exportToiTunesWorker.DoWork += ExportToiTunesWorkerDoWork;
                    _exportToiTunesWorker.RunWorkerCompleted += ExportToiTunesWorkerRunWorkerCompleted;
                    _exportToiTunesWorker.RunWorkerAsync();
                }
                else
                {
                    if (_exportToiTunesWorker.IsBusy == false)
                    {
                        _exportToiTunesWorker.RunWorkerAsync();
                    }
                }
            }
            // The error dialog appears only if this was the last source to end and no export is
            // running.
            MoveFinishedTrack(trackIndex);
            ShowExportToiTunesError();
        }

        /// <summary>
        /// Runs after each export pass. It releases the iTunes library and clears the processor so
        /// the next exportable file detects iTunes again. It then retries showing the error,
        /// because the handler may have skipped it while the worker was busy.
        /// </summary>
        private void ExportToiTunesWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ITunesProc.freeITunesLib();
            ITunesProc = null;
            GC.Collect();
            ShowExportToiTunesError();
        }

        /// <summary>
        /// Once the job has ended (every source finished or failed) and no export runs, an export
        /// error is shown.
        /// </summary>
        private void ShowExportToiTunesError()
        {
            // Returns unless there is a message, the worker is idle, and every source is Finished
            // or Error.
            if (ExportToiTunesErrorMsg == string.Empty || (_exportToiTunesWorker != null && _exportToiTunesWorker.IsBusy)
                || !Converter.SourceQueue.All(s => s.State == OperationState.Finished || s.State == OperationState.Error))
                return;
            _dravotoDialogShower.Show(QuavaLia.MsgTitleConversionIsComplete, ExportToiTunesErrorMsg);
        }

        private void ExportToiTunesWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread takes the configured culture, so culture-dependent work on it
            // follows the user's setting rather than the system default.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = _options.CultureInfo;
            ExportToiTunes();
        }

        /// <summary>
        /// Any failure leaves its message in ExportToiTunesErrorMsg and does not stop later files.
        /// Initialisation failure ends the pass before any file is added.
        /// </summary>
        private void ExportToiTunes()
        {
            try
            {
                _logger.Debug("iTunes initilialization begin: " + DateTime.Now);
                var errorCode = ITunesProc.initialize();
                _logger.Debug("iTunes initilialization end: " + DateTime.Now);
                if (errorCode != ErrorCode.ok)
                {
                    ExportToiTunesErrorMsg = QuavaLia.MsgTextErrInitiTunes;
                    return;
                }
                _logger.Debug("iTunes add track begin: " + DateTime.Now);
                // i is never incremented. The loop always takes the first entry and removes it
                // after trying it, so the list drains like a queue, and the loop stops once the
                // list is empty. Example: with two files queued, pass one takes the first and
                // removes it, pass two takes the second, pass three finds Count 0 and breaks.
                for (int i = 0; ;)
                {
                    string file;
                    // The lock is held only while reading, so the slow addTrack call runs unlocked
                    // and the handler can keep appending.
                    lock (_filesToiTunesLock)
                    {
                        if (i >= FilesToiTunes.Count())
                        {
                            break;
                        }
                        file = FilesToiTunes[i];
                    }
                    if (ITunesProc.addTrack(file) != ErrorCode.ok)
                    {
                        // A failed file sets the error but the loop continues with the remaining
                        // files.
                        ExportToiTunesErrorMsg = QuavaLia.MsgTextErrExpToiTunes;
                    }
                    lock (_filesToiTunesLock)
                    {
                        // The entry is removed even after a failure, so a failed file is not
                        // retried.
                        FilesToiTunes.RemoveRange(i, 1);
                    }
                }
                _logger.Debug("iTunes add track end: " + DateTime.Now);
            }
            catch
            {
                // An exception ends the pass with the export error message, and any files not yet
                // reached stay in the list.
                ExportToiTunesErrorMsg = QuavaLia.MsgTextErrExpToiTunes;
            }
        }
    }
}
