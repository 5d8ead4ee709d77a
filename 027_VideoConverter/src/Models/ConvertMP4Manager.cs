/*
 * Converts sources to MP4 and, when the converter reports that a source has finished, updates the
 * matching track manager and primes the next queued source's manager. If export is enabled, each
 * successful output path goes into a lock-protected list. A single background worker drains that
 * list by adding each file through the iTunes processor. The processor is created and probed
 * lazily on the first successful track, then freed after each worker run. Errors are reported
 * through ExportToiTunesErrorMsg rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Common;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using FMiTunesLib.State;
using NLog;
using ErrorCode = FMiTunesLib.State.ErrorCode;

namespace VideoConverter.Models
{
    public class ConvertMP4Manager : ConvertManager
    {
        #region Fields

        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Output paths waiting for export. The list is created lazily and is read or modified only
        /// under _filesToiTunesLock, because the finished handler and the worker thread both touch
        /// it.
        /// </summary>
        public List<string> FilesToiTunes;
        /// <summary>
        /// Holds the last export error text; an empty string means no error has been recorded.
        /// </summary>
        public string ExportToiTunesErrorMsg = "";
        /// <summary>
        /// One worker is reused across tracks and is restarted only when it is not busy.
        /// </summary>
        private BackgroundWorker _exportToiTunesWorker;
        private readonly object _filesToiTunesLock = new object();
        /// <summary>
        /// Created by the finished handler, initialized and used by the worker, and set back to
        /// null when a worker run completes.
        /// </summary>
        public FMiTunesLib.iTunesProcessor ITunesProc;

        #endregion

        #region Constructor

        public ConvertMP4Manager(FormatMP4Settings formatMP4Settings, Downloader downloader = null)
            : base(formatMP4Settings, downloader)
        {
            ConvertMP4Settings = formatMP4Settings;
            ExportToiTunesErrorMsg = "";
        }

        #endregion

        #region Public properties

        public FormatMP4Settings ConvertMP4Settings { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Takes the converter's queue index of the finished source. A failed track is moved right
        /// away. A successful track first gets its output path as FileName, so the export list
        /// receives the converted file, and is moved at the end.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);

            int trackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            switch (this.Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Failed:
                    MoveFinishedTrack(trackManagerIndex);
                    break;

                case OperationState.Successful:
                    this.TrackManagers[trackManagerIndex].FileName =
                        this.Converter.SourceQueue[sourceIndex].OutputPath;
                    break;
            }

            this.TrackManagerStateChangedCall(trackManagerIndex);

            // The next source in the queue, if there is one, is mirrored to its track manager. An
            // InProcess source gets format properties, with its duration converted from
            // microseconds, and the Started state. An index of -1 means no track manager maps to
            // that source.
            if (sourceIndex < this.Converter.SourceQueue.Count - 1)
            {
                int nextTrackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex + 1);
                if (nextTrackManagerIndex != -1)
                {
                    switch (this.Converter.SourceQueue[sourceIndex + 1].State)
                    {
                        case OperationState.InProcess:
                            this.TrackManagers[nextTrackManagerIndex].FormatProperties = this.FormatProperties(
                                this.Converter.SourceQueue[sourceIndex + 1].VideoFormat,
                                this.Converter.SourceQueue[sourceIndex + 1].AudioFormat,
                                MicroSecsToTimeSpanConverter.Convert(this.Converter.SourceQueue[sourceIndex + 1].Duration));
                            this.TrackManagers[nextTrackManagerIndex].State = ProcessState.Started;
                            break;

                        case OperationState.Failed:
                            this.TrackManagers[nextTrackManagerIndex].State = ProcessState.Failed;
                            break;

                        case OperationState.Successful:
                            this.TrackManagers[nextTrackManagerIndex].State = ProcessState.Successful;
                            break;
                    }

                    this.TrackManagerStateChangedCall(nextTrackManagerIndex);
                }
            }

            if (ConvertMP4Settings.ExportToiTunes)
            {
                // Only successful conversions are exported.
                if (this.Converter.SourceQueue[sourceIndex].State == OperationState.Successful)
                {
                    if (ITunesProc == null)
                    {
                        ITunesProc = new FMiTunesLib.iTunesProcessor();
                        bool detect = true;
                        ErrorCode error = ITunesProc.detectITunes(ref detect);
                        // This is true both when detection returns an error and when it succeeds
                        // but reports iTunes absent. The track is moved before returning, because
                        // the early return skips the move at the end.
                        if ((error == ErrorCode.Ok && !detect) || error != ErrorCode.Ok)
                        {
                            ExportToiTunesErrorMsg = QuavaLia.MsgTextErrInitiTunes;
                            ITunesProc.freeITunesLib();
                            ITunesProc = null;
                            //Clean up the unmanaged code calls.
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
                    
                    // If the worker is already busy, its loop re-reads the count on each pass, so
                    // the file just added is still picked up.
                    if (_exportToiTunesWorker == null)
                    {
                        _exportToiTunesWorker = new BackgroundWorker();
                        _exportToiTunesWorker.DoWork += ExportToiTunesWorkerDoWork;
                        _exportToiTunesWorker.RunWorkerCompleted += ExportToiTunesWorkerRunWorkerCompleted;
                        _exportToiTunesWorker.RunWorkerAsync();
                    }
                    else
                    {
                        if (!_exportToiTunesWorker.IsBusy)
                        {
                            _exportToiTunesWorker.RunWorkerAsync();
                        }
                    }
                }
            }
            
            // Failed tracks were already moved in the first switch.
            if (this.Converter.SourceQueue[sourceIndex].State != OperationState.Failed)
            {
                MoveFinishedTrack(trackManagerIndex);
            }
        }

        /// <summary>
        /// The read is locked so the worker's loop bound sees files added from the finished
        /// handler.
        /// </summary>
        private int FilesToiTunesCount()
        {
            lock (_filesToiTunesLock)
            {
                return FilesToiTunes.Count;
            }
        }

        /// <summary>
        /// Runs after every drain, so the next successful track creates and probes a fresh
        /// processor.
        /// </summary>
        private void ExportToiTunesWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ITunesProc.freeITunesLib();
            ITunesProc = null;
            //Clean up the unmanaged code calls.
            GC.Collect();
        }

        private void ExportToiTunesWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread takes the configured culture so that any text it produces follows
            // the app's options.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Options.Instance.CultureInfo;
            ExportToiTunes();
        }

        private void ExportToiTunes()
        {
            try
            {
                _logger.Debug("iTunes initilialization begin: " + DateTime.Now);
                ErrorCode error = ITunesProc.initialize();
                _logger.Debug("iTunes initilialization end: " + DateTime.Now);
                if (error != ErrorCode.Ok)
                {
                    ExportToiTunesErrorMsg = QuavaLia.MsgTextErrInitiTunes;
                    return;
                }

                _logger.Debug("iTunes add track begin: " + DateTime.Now);
                // Each pass handles the item at i, removes it and decrements i, so the loop keeps
                // consuming the head of the list until the count is zero. This includes files
                // appended during the drain. Example: with two files, i=0 exports the first and
                // removes it; i goes to -1, the increment brings it back to 0, and the second file
                // is exported.
                for (int i = 0; i < FilesToiTunesCount(); i++)
                {
                    string file;
                    lock (_filesToiTunesLock)
                    {
                        file = FilesToiTunes[i];
                    }
                    error = ITunesProc.addTrack(file);
                    // A failed add records the message, but the file is still removed and the loop
                    // goes on.
                    if (error != ErrorCode.Ok)
                    {
                        ExportToiTunesErrorMsg = QuavaLia.MsgTextErrExpToiTunes;
                    }

                    lock (_filesToiTunesLock)
                    {
                        FilesToiTunes.RemoveRange(i, 1);
                    }
                    i--;
                }

                _logger.Debug("iTunes add track end: " + DateTime.Now);
            }
            catch
            {
                // Any exception ends the drain with the export error message, and files not yet
                // processed stay in the list.
                ExportToiTunesErrorMsg = QuavaLia.MsgTextErrExpToiTunes;
            }
        }

        #endregion
    }
}
