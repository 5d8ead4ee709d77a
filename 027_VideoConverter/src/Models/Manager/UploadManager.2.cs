/*
 * Coordinates sending video tracks to YouTube through three workers: a downloader for URL tracks,
 * a converter, and an uploader. The workers' queues are mapped onto one list of TrackManager rows
 * that the UI observes. Upload (or Convert, which skips uploading) builds those rows from
 * Track.Tracks, records each row's position in each worker queue, starts downloads, and starts
 * conversion at once only when nothing needs downloading. Handlers wired in the constructor turn
 * each source's OperationState into a ProcessState on the matching row, and each finished
 * conversion is handed to the uploader. Tracks or joined output longer than
 * Converter.MaxYoutubeVideoLength become a playlist row followed by one sub-track row per part,
 * and State and Progress combine all three workers into one overall value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Common;
using Common.Presets;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Statistics;
using NewApiYouTubeUpload;
using NewApiYouTubeUpload.Exceptions;
using NLog;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Converter;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Tools;
using VideoConverter.Views;

namespace VideoConverter.Models.Manager
{
    /// <summary>
    /// Owns the uploader and the YouTube converter, and inherits the downloader, the TrackManagers
    /// list and the index-mapping helpers from ProcessManagerBase; every handler below relies on
    /// those helpers to turn a queue index back into a row index.
    /// </summary>
    public class UploadManager : ProcessManagerBase
    {
        /// <summary>
        /// Result of NewYoutubeLogin; that method returns only OK, Failed or DVDFailed.
        /// </summary>
        public enum YouTubeLoginResult
        {
            OK,
            Cancelled,
            Failed,
            InProgress,
            DVDFailed
        }

        /// <summary>
        /// Multiplies every term of Progress in both numerator and denominator; at 1 it cancels
        /// out, so each worker's share is weighted by its TotalDuration alone.
        /// </summary>
        public const double UploadCoeff = 1D;
        private readonly YouTubeSettings _youTubeSettings;
        private bool _loginSuccess;
        private Uploader _uploader;
        private YoutubeConverter _converter;
        /// <summary>
        /// Set to true by LaunchBrowserMethod after the modal browser dialog has closed.
        /// </summary>
        public bool IsLoginWindowDisplayed { get; set; }
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        
        public YouTubeSettings YouTubeSettings
        {
            get { return _youTubeSettings; }
        }

        public bool LoginSuccess
        {
            get { return _loginSuccess; }
        }

        public Uploader Uploader
        {
            get { return _uploader; }
            set { _uploader = value; }
        }

        /// <summary>
        /// Reports 0 while the uploader is still in OperationState.Unknown, and the uploader's own
        /// Progress once it has reached any other state.
        /// </summary>
        public double UploadProgress
        {
            get
            {
                if (_uploader.State != OperationState.Unknown)
                    return _uploader.Progress;
                return 0D;
            }
        }

        public YoutubeConverter Converter
        {
            get { return _converter; }
            set { _converter = value; }
        }

        /// <summary>
        /// Reset to a new Account by CancelLogin.
        /// </summary>
        public Account CurrentYoutubeAccount;
        /// <summary>
        /// Holds the last value returned by Uploader.Authorize in NewYoutubeLogin, including
        /// results that map to Failed.
        /// </summary>
        public GoogleAuthorizationResult AuthorizationResult;

        /// <summary>
        /// The settings object is shared by the base class, the uploader and the converter, so the
        /// browser callback set on it here is the one the uploader's authorization uses. The
        /// handlers must be attached before Upload or Convert runs, because they are the only path
        /// that moves rows through their states.
        /// </summary>
        public UploadManager(YouTubeSettings youTubeSettings, Window mainView, LogoJoiner logoJoiner, Downloader downloader = null)
            : base(youTubeSettings, downloader)
        {
            _youTubeSettings = youTubeSettings;
            // ShowDialog blocks until the user closes the browser view. If the view never reached
            // the localhost redirect, BrowserClosedException aborts the authorization flow that
            // called this method.
            _youTubeSettings.LaunchBrowserMethod = (url) =>
            {
                var view = new BrowserView(url, youTubeSettings.ForceLogin) { Owner = mainView };
                view.ShowDialog();
                IsLoginWindowDisplayed = true;

                if (!view.IsRedirectedToLocalHost)
                {
                    throw new BrowserClosedException();
                }
            };

            // Every uploader event carries an index into UploadSourceQueue, which the handlers
            // turn into a row index through TrackManagerIndexByIndexInUploader.
            _uploader = new Uploader(_youTubeSettings);
            _uploader.UploadFinished += UploadTrackManageFinishedHandler;
            _uploader.StateChanged += UploadTrackStateChangedHandler;
            _uploader.PlayListLinkCreated += PlayListLinkCreated;
            _uploader.PercentChanged += UploadTrackPercentChangedHandler;

            // One YoutubeConverter instance is stored both as BaseConverter and as Converter, so
            // the base class and this class observe the same queue and state.
            BaseConverter = Converter = new YoutubeConverter(_youTubeSettings, logoJoiner);
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
        }

        /// <summary>
        /// Does nothing and returns true when neither the converter nor the downloader has queued
        /// work. Otherwise it asks Options for a temp folder of the given size and shows an error
        /// dialog when null comes back.
        /// </summary>
        public override Boolean CreateTempFolder(long sizeInBytes)
        {
            if (Converter.SourceQueue.Count > 0 || Downloader.DownloadSourceQueue.Count > 0)
            {
                if (Options.Instance.CreateTempFolder(sizeInBytes, true, null) == null)
                {
                    if (Converter.SlideShowTrack != null)
                    {
                        DravotoDialog.Show(MainView._MainView, QuavaLia.MsgTitleFailedToCreateTempFolder,
                            QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory);
                    }
                    else
                    {
                        // The required size is shown in whole megabytes through integer division,
                        // e.g. 1,610,612,736 bytes / 1024 / 1024 = 1536; the slideshow branch
                        // omits the size.
                        DravotoDialog.Show(MainView._MainView, QuavaLia.MsgTitleFailedToCreateTempFolder,
                            QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory + ".\n\n" +
                            string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes/1024/1024));
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Refreshes the row through ConvertTrackStateChangedHandler first, then acts on the
        /// converter result. A failed source is removed from the uploader totals, a finished source
        /// is queued for upload, the next converter source's row is updated, statistics are sent
        /// and the finished row is moved.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);

            int oldTrackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Failed:
                    // Removing a failed source's duration and count from the uploader keeps the
                    // Progress denominator and the uploader's planned count from including a video
                    // that will never be uploaded.
                    Uploader.TotalDuration -= Converter.SourceQueue[sourceIndex].Duration;
                    Uploader.TrackCount -= 1;

                    MoveFinishedTrack(oldTrackManagerIndex);
                    break;
                case OperationState.Finished:
                    {
                        Uploader.UploadSource source = new Uploader.UploadSource();
                        source.FileName = Converter.SourceQueue[sourceIndex].OutputPath;
                        source.Name = TrackManagers[oldTrackManagerIndex].Name;
                        source.Duration = Converter.SourceQueue[sourceIndex].Duration;
                        source.Playlist = Converter.SourceQueue[sourceIndex].Playlist;

                        // Starts from the number of YouTube videos planned by
                        // CreateTrackManagerListToUpload and subtracts every non-playlist row
                        // whose conversion failed. For example, 5 planned with 1 failed conversion
                        // passes 4 to Upload.
                        int toYoutubeTrackCount = _toYoutubeCount;
                        for (int i = 0; i < TrackManagers.Count; i++)
                        {
                            if ((!TrackManagers[i].IsPlayList) && (TrackManagers[i].State == ProcessState.ConvertionFailed))
                            {
                                toYoutubeTrackCount--;
                            }
                        }

                        // Taken before Upload appends the source, so it equals the new source's
                        // position in UploadSourceQueue; 0 marks the very first upload, which is
                        // what the second argument of Upload receives.
                        TrackManagers[oldTrackManagerIndex].IndexInUploader = Uploader.UploadSourceQueue.Count;

                        // A false return from Upload marks both the source and its row as failed;
                        // otherwise the row shows its conversion is done and the upload is queued.
                        if ((!Uploader.Upload(source, (0 == TrackManagers[oldTrackManagerIndex].IndexInUploader), toYoutubeTrackCount)))
                        {
                            source.State = OperationState.Failed;
                            TrackManagers[oldTrackManagerIndex].State = ProcessState.UploadFailed;
                        }
                        else
                        {
                            TrackManagers[oldTrackManagerIndex].State = ProcessState.ConvertInProgressAndUploadQueued;
                        }

                        TrackManagerStateChangedCall(oldTrackManagerIndex);
                    }
                    break;
            }

            // Raised for every converter state, including states the switch above does not handle.
            TrackManagerStateChangedCall(oldTrackManagerIndex);

            // The converter has moved on to the next source, so that source's row is updated from
            // its current state. The bound check avoids reading past the queue end, and -1 means
            // no row maps to that source.
            if (sourceIndex < Converter.SourceQueue.Count - 1)
            {
                int newTrackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex + 1);

                if (newTrackManagerIndex != -1)
                {
                    switch (Converter.SourceQueue[sourceIndex + 1].State)
                    {
                        case OperationState.InProgress:
                            TrackManagers[newTrackManagerIndex].FormatProperties =
                                FormatProperties(
                                    Converter.SourceQueue[sourceIndex + 1].VideoFormat,
                                    Converter.SourceQueue[sourceIndex + 1].AudioFormat,
                                    MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex + 1].Duration));
                            TrackManagers[newTrackManagerIndex].State = ProcessState.ConvertInProgress;
                            break;
                        case OperationState.Failed:
                            TrackManagers[newTrackManagerIndex].State = ProcessState.ConvertionFailed;
                            break;
                        case OperationState.Finished:
                            TrackManagers[newTrackManagerIndex].State = ProcessState.ConvertionFinished;
                            break;
                    }

                    TrackManagerStateChangedCall(newTrackManagerIndex);
                }
            }

            // Conversion statistics are sent for every finished source, whatever its final state,
            // before the row is handed to MoveFinishedTrack.
            UpdateConvertationStatistics(Converter.SourceQueue[sourceIndex]);
            MoveFinishedTrack(oldTrackManagerIndex);
        }

        private static void UpdateConvertationStatistics(ConvertSource source)
        {
            // Builds a collector bound to the conversion statistics sender and filled from the
            // source and the global Options, then sends one message.
            var collector = new FvcStatisticsCollectorBuilder()
                .WithStatisticsSender(StatisticsSenders.Instance.Conversion)
                .UpdateConversionInfo(source, Options.Instance)
                .GetCollector();

            collector.SendMessage();
        }

        /// <summary>
        /// Copies the converter source's percent onto its row and raises the percent-changed
        /// notification for that row.
        /// </summary>
        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            int index = 0;
            index = TrackManagerIndexByIndexInConverter(sourceIndex);
            TrackManagers[index].Percent = Converter.SourceQueue[sourceIndex].Percent;
            TrackManagerPercentChangedCall(index);
        }

        /// <summary>
        /// Handles three kinds of row. A playlist row only gets its format text refreshed, using
        /// the summed duration of its parts. A sub-track refreshes its owning playlist row instead
        /// and returns early. Only an ordinary row gets percent and state copied from the converter
        /// source.
        /// </summary>
        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            int oldTrackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);

            // Returns before the state switch, so a playlist row's ProcessState is never changed
            // here.
            if (TrackManagers[oldTrackManagerIndex].IsPlayList)
            {
                TrackManagers[oldTrackManagerIndex].FormatProperties =
                    FormatProperties(
                        Converter.SourceQueue[sourceIndex].VideoFormat,
                        Converter.SourceQueue[sourceIndex].AudioFormat,
                        CalculatePlayListDuration(Converter.SourceQueue[sourceIndex].Playlist));
                return;
            }
            else
            {
                if (TrackManagers[oldTrackManagerIndex].IsSubTrack)
                {
                    // Sub-track rows are always added directly after their playlist row, so
                    // walking backwards from a sub-track reaches its owning playlist row.
                    int playlistManagerIndex = oldTrackManagerIndex - 1;
                    while (!TrackManagers[playlistManagerIndex].IsPlayList) { playlistManagerIndex--; }

                    // The playlist row's own Duration is used here, not the part's, so the format
                    // text describes the whole playlist.
                    TrackManagers[playlistManagerIndex].FormatProperties = FormatProperties(
                        Converter.SourceQueue[sourceIndex].VideoFormat,
                        Converter.SourceQueue[sourceIndex].AudioFormat,
                        TrackManagers[playlistManagerIndex].Duration);

                    TrackManagerStateChangedCall(playlistManagerIndex);
                    return;
                }
                else
                {
                    TrackManagers[oldTrackManagerIndex].FormatProperties =
                        FormatProperties(
                            Converter.SourceQueue[sourceIndex].VideoFormat,
                            Converter.SourceQueue[sourceIndex].AudioFormat,
                            MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex].Duration));
                }
            }

            TrackManagers[oldTrackManagerIndex].Percent = Converter.SourceQueue[sourceIndex].Percent;

            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.InProgress:
                    TrackManagers[oldTrackManagerIndex].State = ProcessState.ConvertInProgress;
                    break;
                case OperationState.Failed:
                    TrackManagers[oldTrackManagerIndex].State = ProcessState.ConvertionFailed;
                    break;
                case OperationState.Canceled:
                    TrackManagers[oldTrackManagerIndex].State = ProcessState.ConvertionCanceled;
                    break;
                case OperationState.Paused:
                    TrackManagers[oldTrackManagerIndex].State = ProcessState.ConvertionPaused;
                    break;
                case OperationState.Finished:
                    // A finished conversion is shown as waiting for upload;
                    // ConvertTrackManageFinishedHandler may then turn the row into UploadFailed if
                    // queuing the upload fails.
                    TrackManagers[oldTrackManagerIndex].State = ProcessState.ConvertInProgressAndUploadQueued;
                    break;
            }

            TrackManagerStateChangedCall(oldTrackManagerIndex);
        }


        /// <summary>
        /// Returns DVDFailed without contacting Google when Track.UploadStatus reports the DVD
        /// upload restriction. A FileLoadException from Authorize opens a patch advice page and
        /// returns Failed. Of all authorization results, only Good maps to OK; Cancalled,
        /// AccessDenied, InvalidClient and any other value all fall through to Failed.
        /// </summary>
        public YouTubeLoginResult NewYoutubeLogin()
        {
            if (Track.UploadStatus == Track.CanUploadStatus.DVDUploadRestriction)
                return YouTubeLoginResult.DVDFailed;

            try
            {
                AuthorizationResult = Uploader.Authorize();
            }
            catch (FileLoadException)
            {
                // The culture comes from ApplicationSettings, so the advice page matches the
                // configured UI language rather than the system culture.
                CultureInfo culture = new CultureInfo(ApplicationSettings.Instance.Culture);
                Process.Start(PatchUrlHelper.AdvicePatchUrl(culture));

                return YouTubeLoginResult.Failed;
            }

            switch (AuthorizationResult)
            {
                case GoogleAuthorizationResult.Good:
                    return YouTubeLoginResult.OK;
                case GoogleAuthorizationResult.Cancalled:
                    break;
                case GoogleAuthorizationResult.AccessDenied:
                case GoogleAuthorizationResult.InvalidClient:
                default:
                    break;
            }

            return YouTubeLoginResult.Failed;
        }


        /// <summary>
        /// Maps uploader states onto the row. Paused and Canceled reuse the conversion paused and
        /// canceled states, since this mapping has no upload-specific paused or canceled state;
        /// states not listed leave the row's state unchanged, but the percent is still copied.
        /// </summary>
        private void UploadTrackStateChangedHandler(int sourceIndex)
        {
            int index = TrackManagerIndexByIndexInUploader(sourceIndex);
            switch (Uploader.UploadSourceQueue[sourceIndex].State)
            {
                case OperationState.Finished:
                    TrackManagers[index].State = ProcessState.UploadFinished;
                    break;
                case OperationState.Paused:
                    TrackManagers[index].State = ProcessState.ConvertionPaused;
                    break;
                case OperationState.Failed:
                    TrackManagers[index].State = ProcessState.UploadFailed;
                    break;
                case OperationState.InProgress:
                    TrackManagers[index].State = ProcessState.UploadInProgress;
                    break;
                case OperationState.Canceled:
                    TrackManagers[index].State = ProcessState.ConvertionCanceled;
                    break;
            }
            TrackManagers[index].Percent = Uploader.UploadSourceQueue[sourceIndex].Percent;
            TrackManagerStateChangedCall(index);
        }
        

        /// <summary>
        /// On success the row's FileName becomes a YouTube watch-page URL built from the uploaded
        /// VideoID, so the UI can link to the video.
        /// </summary>
        private void UploadTrackManageFinishedHandler(int sourceIndex)
        {
            int index = TrackManagerIndexByIndexInUploader(sourceIndex);
            if (Uploader.UploadSourceQueue[sourceIndex].State == OperationState.Failed)
            {
                TrackManagers[index].State = ProcessState.UploadFailed;
            }
            else
            {
                TrackManagers[index].State = ProcessState.UploadFinished;
                TrackManagers[index].FileName =
                    "http://www.youtube.com/watch?v=" + Uploader.UploadSourceQueue[sourceIndex].VideoID;
            }

            // Only files produced by conversion (IndexInConverter not -1) are deleted after
            // upload. A track uploaded without conversion has IndexInConverter -1 and is uploaded
            // from its own FileName, so its source file is left in place.
            if (TrackManagers[index].IndexInConverter != -1)
            {
                try
                {
                    File.Delete(Uploader.UploadSourceQueue[sourceIndex].FileName);
                }
                catch (Exception exception)
                {
                    // A failed delete is only logged, so a locked or missing temp file never stops
                    // the upload sequence.
                    _logger.Error(exception.ToString());
                }
            }

            TrackManagerStateChangedCall(index);

            // The next uploader source's row is updated from its state; both a mapped row and an
            // existing queue entry are required before reading index sourceIndex + 1.
            int nextIndex = TrackManagerIndexByIndexInUploader(sourceIndex + 1);

            if ((nextIndex != -1) && (Uploader.UploadSourceQueue.Count > (sourceIndex + 1)))
            {
                switch (Uploader.UploadSourceQueue[sourceIndex + 1].State)
                {
                    case OperationState.InProgress:
                        TrackManagers[nextIndex].State = ProcessState.UploadInProgress;
                        break;
                    case OperationState.Failed:
                        TrackManagers[nextIndex].State = ProcessState.UploadFailed;
                        break;
                    case OperationState.Finished:
                        TrackManagers[nextIndex].State = ProcessState.UploadFinished;
                        break;
                }

                TrackManagerStateChangedCall(nextIndex);
            }

            // Sub-track rows are not moved, so they stay grouped under their playlist row; every
            // other row goes through MoveFinishedTrack.
            if (!TrackManagers[index].IsSubTrack)
            {
                MoveFinishedTrack(index);
            }
        }

        private void UploadTrackPercentChangedHandler(int sourceIndex)
        {
            int index = TrackManagerIndexByIndexInUploader(sourceIndex);

            // Percent updates for an upload source with no matching row are ignored.
            if (index != -1)
            {
                TrackManagers[index].Percent = Uploader.UploadSourceQueue[sourceIndex].Percent;
                TrackManagerPercentChangedCall(index);
            }
        }


        /// <summary>
        /// Gives the playlist link to the first playlist row whose Name equals the playlist name.
        /// This match works because playlist rows have their Name set to their PlaylistName when
        /// they are created.
        /// </summary>
        private void PlayListLinkCreated(string playList, string link)
        {
            for (int i = 0; i < TrackManagers.Count; i++)
            {
                if (TrackManagers[i].IsPlayList && TrackManagers[i].Name == playList)
                {
                    TrackManagers[i].FileName = link;
                    TrackManagerStateChangedCall(i);
                    break;
                }
            }
        }

        /// <summary>
        /// The argument arrives boxed as object and is unboxed to int, so any other runtime type
        /// throws InvalidCastException.
        /// </summary>
        public override void DownloadTrackStateChangedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            int index = TrackManagerIndexByIndexInDownloader(sourceIndex);
            switch (Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case OperationState.InProgress:
                    TrackManagers[index].State = ProcessState.DownloadInProgress;
                    break;
                case OperationState.Paused:
                    TrackManagers[index].State = ProcessState.ConvertionPaused;
                    break;
                case OperationState.Finished:
                    // A finished detection step fills in the row's format text from the detected
                    // quality and the converter preset. It does so only when several tracks are
                    // not being joined, or when the format is "Youtube"; the row then stays in the
                    // downloading state. A finished download, convert or upload step shows
                    // combined converting and downloading.
                    switch (Downloader.DownloadSourceQueue[sourceIndex].Operation)
                    {
                        case DownloaderBase.OperationType.Detection:
                            Preset p = Converter.LoadPreset();
                            if ((!JoinSettings.Join || Track.Tracks.Count <= 1) || _youTubeSettings.Format == "Youtube")
                            {
                                TrackManagers[index].FormatProperties = FormatProperties(Downloader.DownloadSourceQueue[sourceIndex].QualityInfo,
                                                                                      p, TrackManagers[index].Duration);
                            }

                            TrackManagers[index].State = ProcessState.DownloadInProgress;
                            break;
                        case DownloaderBase.OperationType.Download:
                        case DownloaderBase.OperationType.Convert:
                        case DownloaderBase.OperationType.Upload:
                            TrackManagers[index].State = ProcessState.ConverAndDownloadInProgress;
                            break;
                    }

                    break;
                case OperationState.Failed:
                    // The change is raised here and again at the end of the method when a handler
                    // is attached, so a failed download notifies listeners twice.
                    TrackManagers[index].State = ProcessState.DownloadFailed;
                    TrackManagerStateChangedCall(index);
                    break;
                case OperationState.Canceled:
                    TrackManagers[index].State = ProcessState.ConvertionCanceled;
                    break;
                case OperationState.Unknown:
                    // An Unknown state counts as downloading when the source's operation is past
                    // detection (Download, Convert or Upload), and as Unknown otherwise.
                    if ((Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Convert) ||
                        (Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Upload) ||
                        (Downloader.DownloadSourceQueue[sourceIndex].Operation == DownloaderBase.OperationType.Download))
                    {
                        TrackManagers[index].State = ProcessState.DownloadInProgress;
                    }
                    else
                    {
                        TrackManagers[index].State = ProcessState.Unknown;
                    }

                    break;
            }

            TrackManagers[index].Percent = Downloader.DownloadSourceQueue[sourceIndex].Percent;
            // Row notifications are raised only when something is subscribed.
            if (IsTrackManagerStateChangedNotNull())
            {
                // When a download has moved into the combined state and no row is currently
                // converting, outside a multi-track join or when the format is "Youtube", control
                // passes to Converter.CheckConvertStatus. The method then returns without raising
                // this row's change.
                if (TrackManagers[index].State == ProcessState.ConverAndDownloadInProgress)
                {
                    if (Track.Tracks.Count <= 1 || !JoinSettings.Join || _youTubeSettings.Format == "Youtube")
                    {
                        if (TrackManagers.Where(track => track.State == ProcessState.ConvertInProgress).Count() == 0)
                        {
                            Converter.CheckConvertStatus(null, null);
                            return;
                        }
                    }
                }

                TrackManagerStateChangedCall(index);
            }
        }

        /// <summary>
        /// Cancels the login in the uploader, replaces the current account with an empty Account,
        /// and flags the converter options as changed.
        /// </summary>
        public void CancelLogin()
        {
            Uploader.CancelLogin();
            CurrentYoutubeAccount = new Account();
            ConverterOptions.Instance.SetOptoinsChanged(true);
        }

        /// <summary>
        /// Checks run in a fixed priority order: any worker paused, then any stopped, then
        /// combinations of running workers, then failures, upload finished, upload-only running,
        /// cancellations, and finally Unknown. For example, after Pause the converter is Paused and
        /// the uploader Stopped; this reports ConvertionPaused because the paused check comes
        /// first.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                if (Converter.State == OperationState.Paused ||
                    Downloader.State == OperationState.Paused ||
                    Uploader.State == OperationState.Paused)
                    return ProcessState.ConvertionPaused;

                if (Converter.State == OperationState.Stopped ||
                    Downloader.State == OperationState.Stopped ||
                    Uploader.State == OperationState.Stopped)
                    return ProcessState.ConvertionStopped;

                // Only the converter is running, so this is the plain conversion state.
                if (
                    (Converter.State == OperationState.InProgress &&
                        (Downloader.State != OperationState.InProgress && Uploader.State != OperationState.InProgress))
                        )
                {
                    return ProcessState.ConvertInProgress;
                }
                
                if (
                    (Converter.State == OperationState.InProgress &&
                        (Downloader.State == OperationState.InProgress &&
                          Uploader.State != OperationState.InProgress))
                        )
                {
                    return ProcessState.ConverAndDownloadInProgress;
                }

                if (
                    (Converter.State != OperationState.InProgress &&
                        (Downloader.State == OperationState.InProgress &&
                          Uploader.State != OperationState.InProgress))
                        )
                {
                    return ProcessState.DownloadInProgress;
                }

                // The converter and uploader are running while the downloader is not.
                if ((Converter.State == OperationState.InProgress &&
                      (Downloader.State != OperationState.InProgress &&
                        Uploader.State == OperationState.InProgress)))
                {
                    return ProcessState.ConvertInProgressAndUploadQueued;
                }

                if ((Converter.State == OperationState.InProgress &&
                      (Downloader.State == OperationState.InProgress &&
                        Uploader.State == OperationState.InProgress)))
                {
                    return ProcessState.ConvertingAndDownloadingAndUploadQueued;
                }

                // A conversion failure is reported only while no upload is running or finished, so
                // a successful upload is not hidden by the failure of another source.
                if (Converter.State == OperationState.Failed && (Uploader.State != OperationState.InProgress &&
                                                                 Uploader.State != OperationState.Finished))
                {
                    return ProcessState.ConvertionFailed;
                }

                // A download failure becomes the overall state only when the downloader holds as
                // many tracks as Track.Tracks.
                if (Downloader.State == OperationState.Failed && Downloader.Tracks.Count == Track.Tracks.Count)
                {
                    return ProcessState.DownloadFailed;
                }

                if (Uploader.State == OperationState.Failed)
                {
                    return ProcessState.UploadFailed;
                }

                if (Uploader.State == OperationState.Finished)
                {
                    return ProcessState.UploadFinished;
                }

                // Uploading alone: both the converter and the downloader are idle.
                if (
                    (Uploader.State == OperationState.InProgress && Converter.State != OperationState.InProgress &&
                         Downloader.State != OperationState.InProgress)
                        )
                {
                    return ProcessState.UploadInProgress;
                }

                if (
                    (Uploader.State == OperationState.InProgress && Downloader.State == OperationState.InProgress &&
                        Converter.State != OperationState.InProgress)
                        )
                {
                    return ProcessState.DownloadAndUploadInProgress;
                }

                if (Converter.State == OperationState.Canceled)
                {
                    return ProcessState.ConvertionCanceled;
                }

                // Downloader and uploader cancellations count as overall cancellation only while
                // the converter is not still running.
                if (Downloader.State == OperationState.Canceled && Converter.State != OperationState.InProgress)
                {
                    return ProcessState.ConvertionCanceled;
                }

                if (Uploader.State == OperationState.Canceled && Converter.State != OperationState.InProgress)
                {
                    return ProcessState.ConvertionCanceled;
                }
                return ProcessState.Unknown;
            }
        }

        /// <summary>
        /// Builds the rows for an upload run and returns the number of YouTube videos planned. The
        /// out lists receive the URL tracks to download, the tracks uploaded as they are, and the
        /// tracks to convert; convertCount receives the number of conversions. Joining several
        /// tracks adds download rows and then a single row, or a playlist with parts, for the
        /// joined video. Otherwise each track gets its own row, with parts when it is too long.
        /// </summary>
        public int CreateTrackManagerListToUpload(out List<URLTrackBase> urlTracks,
                                                  out List<Track> tracksToUpload,
                                                  out List<Track> tracksToConvert,
                                                  out int convertCount)
        {
            int youTubeTrackCount = 0;
            convertCount = 0;

            urlTracks = new List<URLTrackBase>();
            tracksToConvert = new List<Track>();
            tracksToUpload = new List<Track>();

            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                List<TrackManager> downloadManagers = CreateDownloadTrackManagersList(out urlTracks);
                TrackManagers.AddRange(downloadManagers);

                // When the joined output needs more than one video, the joined row becomes a
                // playlist row with IndexInConverter -1, and each part row takes the part number
                // as its converter index.
                int resultPartCount = PartsCountInJoinToYoutube();

                TrackManager video = new TrackManager();
                video.Name = JoinSettings.Instance.Title;
                video.IndexInConverter = 0;
                video.Duration = Estimator.JoinDuration;
                TrackManagers.Add(video);

                if (resultPartCount > 1)
                {
                    video.PlaylistName = Uploader.ValidPlaylistName(JoinSettings.Instance.Title);
                    video.Name = video.PlaylistName;
                    video.IsPlayList = true;
                    video.IndexInConverter = -1;

                    for (int i = 0; i < resultPartCount; i++)
                    {
                        TrackManager part = new TrackManager();
                        part.IsSubTrack = true;
                        part.IndexInConverter = i;
                        part.PlaylistName = video.PlaylistName;
                        part.Name = MiroVia.Part + " " + (i + 1);
                        TrackManagers.Add(part);
                    }
                }
                else
                {
                    // A single joined video is the first and only upload, so its uploader index is
                    // fixed at 0.
                    video.IndexInUploader = 0;
                }

                youTubeTrackCount = resultPartCount;
                convertCount = Track.Tracks.Count;
                for (int i = 0; i < Track.Tracks.Count; i++)
                {
                    if (!(Track.Tracks[i] is URLTrackBase))
                    {
                        tracksToConvert.Add(Track.Tracks[i]);
                    }
                }

                // Math.Max keeps the converter's total at 1 microsecond or more, so a zero
                // estimate never gives the converter a zero or negative Progress weight.
                Converter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration), 1);
            }
            else
            {
                for (int i = 0; i < Track.Tracks.Count; i++)
                {
                    // Video files other than DVD titles that need no conversion skip the
                    // converter. They are listed for direct upload and count as one YouTube video
                    // each.
                    if ((Track.Tracks[i] is VideoTrack) && !(Track.Tracks[i] is DVDTitleTrack))
                    {
                        VideoTrack videoTrack = Track.Tracks[i] as VideoTrack;
                        if (
                            (!VideoMustBeConvertedBeforeUpload(videoTrack))
                            )
                        {
                            tracksToUpload.Add(videoTrack);
                            TrackManagers.Add(TrackManagerWithoutConversion(videoTrack));
                            youTubeTrackCount++;
                            continue;
                        }
                    }

                    TrackManager manager = null;
                    // A URL track gets a download row with an index into urlTracks. Only a URL
                    // track longer than the YouTube limit adds to convertCount and to the
                    // converter's total, since it is split into playlist parts below.
                    if (Track.Tracks[i] is URLTrackBase)
                    {
                        urlTracks.Add(Track.Tracks[i] as URLTrackBase);
                        manager = TrackManagerWithoutConversion(Track.Tracks[i]);
                        manager.IndexInDownloader = (urlTracks.Count) - 1;
                        
                        if (Track.Tracks[i].Duration > Converter.MaxYoutubeVideoLength)
                        {
                            convertCount++;                            
                            Converter.TotalDuration += Math.Max(TimeSpanToMicroSecsConverter.Convert(Track.Tracks[i].Duration), 1);
                        }
                    }
                    else
                    {
                        // Each converted track adds at least 1 microsecond to the converter total,
                        // so even zero-length tracks carry some Progress weight.
                        Converter.TotalDuration += Math.Max(TimeSpanToMicroSecsConverter.Convert(Track.Tracks[i].Duration), 1);
                        tracksToConvert.Add(Track.Tracks[i]);
                        manager = new TrackManager();
                        manager.Track = Track.Tracks[i];
                        manager.Duration = Track.Tracks[i].Duration;
                        manager.FileName = Track.Tracks[i].OutputFileName;
                        manager.Name = Track.Tracks[i].Title;
                        convertCount++;
                    }

                    TrackManagers.Add(manager);
                    // A track longer than the limit turns its row into a playlist row named by
                    // Uploader.ValidPlaylistName, and a sub-track row is added for each part.
                    if (Track.Tracks[i].Duration > Converter.MaxYoutubeVideoLength)
                    {
                        TrackManagers.Last().IsPlayList = true;
                        TrackManagers.Last().PlaylistName = Uploader.ValidPlaylistName(Track.Tracks[i].Title);
                        TrackManagers.Last().Name = TrackManagers.Last().PlaylistName;

                        TimeSpan playListDuration = Track.Tracks[i].Duration;
                        // The part count is the duration divided by the limit, rounded up. For
                        // example, 35 minutes with a 15-minute limit gives 2 by integer division;
                        // 2 × 15 = 30 is less than 35, so it becomes 3.
                        int countOfPlayListParts = (int)(playListDuration.Ticks / Converter.MaxYoutubeVideoLength.Ticks);
                        if (Converter.MaxYoutubeVideoLength.Ticks * countOfPlayListParts < Track.Tracks[i].Duration.Ticks)
                            countOfPlayListParts++;

                        for (int j = 0; j < countOfPlayListParts; j++)
                        {
                            TrackManager subTrack = new TrackManager();
                            subTrack.IsSubTrack = true;
                            subTrack.Name = MiroVia.Part + " " + (j + 1);
                            subTrack.PlaylistName = Uploader.ValidPlaylistName(Track.Tracks[i].Title);
                            subTrack.Track = Track.Tracks[i];

                            // Every part except the last gets the full limit as its duration, and
                            // the last gets the remainder: 35 minutes mod 15 gives 5 minutes.
                            if (j < countOfPlayListParts - 1)
                            {
                                subTrack.Duration = Converter.MaxYoutubeVideoLength;
                            }
                            else
                            {
                                subTrack.Duration = TimeSpan.FromTicks(Track.Tracks[i].Duration.Ticks % Converter.MaxYoutubeVideoLength.Ticks);
                            }

                            TrackManagers.Add(subTrack);
                        }

                        youTubeTrackCount += countOfPlayListParts;
                    }
                    else
                    {
                        youTubeTrackCount++;
                    }
                }
            }

            return youTubeTrackCount;
        }

        /// <summary>
        /// Runs a full upload. It resets counters and rows, builds rows and worker lists, and
        /// prepares the converter, disposing and returning false if that fails. It then initialises
        /// the uploader with the total duration and binds rows to converter sources. Direct uploads
        /// are queued, downloads start, and conversion starts only when there is nothing to
        /// download.
        /// </summary>
        public bool Upload()
        {
            Init();
            DownloadedFileCount = 0;
            DownloadsCount = 0;

            FillOutputFileNames();
            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();

            List<URLTrackBase> urlTracksToDetect = new List<URLTrackBase>();
            List<Track> tracksToUpload;
            List<Track> tracksToConvert;

            int convertCount = 0;
            // The planned video count is kept in _toYoutubeCount, which
            // ConvertTrackManageFinishedHandler later reduces by failed conversions when it queues
            // each upload.
            _toYoutubeCount = CreateTrackManagerListToUpload(out urlTracksToDetect,
                                                             out tracksToUpload,
                                                             out tracksToConvert,
                                                             out convertCount);

            Converter.Tracks.AddRange(tracksToConvert);

            if (!PrepareConverterToConvert(convertCount))
            {
                Dispose();
                return false;
            }

            int index = 0;
            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                // Joined output is measured by the join estimate; separate tracks use the size
                // estimator's total duration.
                Uploader.Init(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration));
            }
            else
            {
                Uploader.Init(TimeSpanToMicroSecsConverter.Convert(SizeEstimator.TotalDuration));

                // Each converter source is matched to its row by Track reference, skipping rows in
                // between such as direct-upload and URL rows. For a playlist row, the following
                // sub-track rows take consecutive converter indices, one source per part.
                for (int i = 0; i < Converter.SourceQueue.Count; i++)
                {
                    while (TrackManagers[index].Track != Converter.SourceQueue[i].Track)
                    {
                        index++;
                    }

                    TrackManagers[index].FormatProperties = FormatProperties(
                        Converter.SourceQueue[i].VideoFormat,
                        Converter.SourceQueue[i].AudioFormat,
                        TrackManagers[index].Duration);

                    if (TrackManagers[index].IsPlayList)
                    {
                        index++;
                        // Part rows take converter indices i, i+1, and so on. For example, a
                        // playlist at row 3 with 3 parts and i = 0 leaves rows 4, 5 and 6 at
                        // indices 0, 1 and 2, with index at 7 and i at 3.
                        while (TrackManagers[index].IsSubTrack)
                        {
                            TrackManagers[index].IndexInConverter = i;
                            index++;
                            i++;
                            if ((i >= Converter.SourceQueue.Count) || (index >= TrackManagers.Count))
                            {
                                break;
                            }
                        }
                        // The two decrements undo the last increments from the part loop, so the
                        // outer index++ and i++ land on the next unmatched row and source (row 7
                        // and source 3 in that example).
                        index--;
                        i--;
                    }
                    else
                    {
                        TrackManagers[index].FileName = Converter.SourceQueue[i].OutputPath;
                        TrackManagers[index].Name = Converter.SourceQueue[i].Name;
                        TrackManagers[index].IndexInConverter = i;
                    }

                    index++;
                }
            }

            bool isFirst = true;
            int track_index = 0;
            // Joining on the Track reference keeps only rows for tracks uploaded without
            // conversion, in TrackManagers order. track_index counts the sources queued here, so 0
            // marks the first one for Upload.
            foreach (var item in TrackManagers.Join(tracksToUpload, 
                trackManager => trackManager.Track, 
                track => track, 
                (trackManager,track) => trackManager)
                )
            {
                var trackManager = item;

                Uploader.UploadSource source = new Uploader.UploadSource();
                source.FileName = (trackManager.Track as VideoTrack).FileName;
                source.Name = trackManager.Name;
                source.Playlist = null;
                source.Duration = TimeSpanToMicroSecsConverter.Convert(trackManager.Track.Duration);

                {
                    trackManager.IndexInUploader = Uploader.UploadSourceQueue.Count;
                    if ((!Uploader.Upload(source, (0 == track_index), _toYoutubeCount)))
                    {
                        source.State = OperationState.Failed;
                        trackManager.State = ProcessState.UploadFailed;
                        isFirst = false;
                        TrackManagerStateChangedCall(track_index);
                    }
                    else
                    {
                        // Only the first successfully queued direct upload is shown as uploading;
                        // later ones keep their current row state.
                        if (isFirst)
                        {
                            trackManager.State = ProcessState.UploadInProgress;
                            isFirst = false;
                            TrackManagerStateChangedCall(track_index);
                        }
                    }
                    track_index++;
                }
            }

            // Downloads are started even when the list is empty.
            Downloader.Download(urlTracksToDetect);

            // With nothing to download, the first converter row is shown as converting, together
            // with its playlist row when it is a part, and conversion begins. Otherwise the
            // download handlers move things forward once downloads finish.
            if (urlTracksToDetect.Count == 0)
            {
                if (Converter.SourceQueue.Count > 0)
                {
                    index = TrackManagerIndexByIndexInConverter(0);
                    TrackManager firstTrack = TrackManagers[index];

                    firstTrack.State = ProcessState.ConvertInProgress;
                    if ((firstTrack.IsSubTrack) && (index > 0) && (TrackManagers[index - 1].IsPlayList))
                    {
                        TrackManagers[index - 1].State = ProcessState.ConvertInProgress;
                    }
                }

                Converter.Convert();
            }

            return true;
        }

        /// <summary>
        /// Builds a row for a track that is not converted: IndexInConverter -1, with duration and
        /// title taken from the track. Its format text comes from the video file, or for a URLTrack
        /// from the duration with milliseconds kept.
        /// </summary>
        private TrackManager TrackManagerWithoutConversion(Track track)
        {
            TrackManager manager = new TrackManager();
            manager.Track = track;
            manager.Name = track.Title;
            manager.IndexInConverter = -1;
            manager.Duration = track.Duration;
            if (track is VideoTrack)
            {
                manager.FormatProperties = FormatProperties(track as VideoTrack);
            }
            if (track is URLTrack)
            {
                manager.FormatProperties = TimeSpanToStringConverter.Convert(manager.Duration, 
                    trimMilliseconds: false);
            }

            // FileName starts as a fixed YouTube page link; UploadTrackManageFinishedHandler
            // replaces it with the watch-page URL after a successful upload.
            manager.FileName = "http://www.youtube.com/my_videos";

            return manager;
        }

        /// <summary>
        /// Adds up the durations, converted from microseconds, of every converter source whose
        /// Playlist equals the given name; with no match the result is TimeSpan.Zero.
        /// </summary>
        private TimeSpan CalculatePlayListDuration(string playListName)
        {
            TimeSpan result = TimeSpan.Zero;
            foreach (ConvertSource source in Converter.SourceQueue)
            {
                if (source.Playlist == playListName)
                {
                    result = result.Add(MicroSecsToTimeSpanConverter.Convert(source.Duration));
                }
            }

            return result;
        }

        /// <summary>
        /// Estimates how many YouTube videos the joined output needs. A track longer than the limit
        /// contributes its own part count rounded up and closes the open part. Shorter tracks are
        /// packed greedily into parts. With a 15-minute limit and tracks of 10, 10 and 20 minutes,
        /// the result is 1 after the first track, 2 after the second (10 + 10 &gt; 15) and 4 after
        /// the third (20/15 rounds up to 2).
        /// </summary>
        public int PartsCountInJoinToYoutube()
        {
            int result = 0;
            TimeSpan part = TimeSpan.Zero;
            for (int i = 0; i < Track.Tracks.Count; i++)
            {
                if (Track.Tracks[i].Duration > Converter.MaxYoutubeVideoLength)
                {
                    double partCount = Track.Tracks[i].Duration.TotalMilliseconds / Converter.MaxYoutubeVideoLength.TotalMilliseconds;
                    result += (int)partCount;
                    if ((partCount - Math.Truncate(partCount)) > 0)
                    {
                        result++;
                    }

                    if (part != TimeSpan.Zero)
                    {
                        part = TimeSpan.Zero;
                    }
                }
                else
                {
                    // A zero-length open part means a new video starts here, so it is counted
                    // before the track is added to it.
                    if (part == TimeSpan.Zero)
                    {
                        result++;
                    }

                    // When the track does not fit into the open part, another video is counted and
                    // the track starts the new part.
                    if ((part + Track.Tracks[i].Duration) > Converter.MaxYoutubeVideoLength)
                    {
                        result++;
                        part = Track.Tracks[i].Duration;
                    }
                    else
                    {
                        part += Track.Tracks[i].Duration;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The uploader is stopped rather than paused. Resume restarts it from Paused or Stopped.
        /// </summary>
        public override void Pause()
        {
            // Only running workers are paused or stopped.
            if (Converter.State == OperationState.InProgress)
            {
                Converter.Pause();
            }
            if (_uploader.State == OperationState.InProgress)
            {
                _uploader.Stop();
            }
            if (Downloader.State == OperationState.InProgress)
            {
                Downloader.Pause();
            }

            // When the first row is a downloads-list row still shown as downloading, it is
            // switched to paused so the UI matches the paused downloader.
            if (TrackManagers.Count > 0)
            {
                if (TrackManagers[0].IsDownloadsList)
                {
                    if (TrackManagers[0].State == ProcessState.DownloadInProgress)
                    {
                        TrackManagers[0].State = ProcessState.ConvertionPaused;
                        TrackManagerStateChangedCall(0);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors Pause: the uploader is resumed from either Paused or Stopped. A paused
        /// downloads-list row in first position goes back to showing DownloadInProgress.
        /// </summary>
        public override void Resume()
        {
            if (Converter.State == OperationState.Paused)
            {
                Converter.Resume();
            }
            if (Downloader.State == OperationState.Paused)
            {
                Downloader.Resume();
            }
            if (_uploader.State == OperationState.Paused || _uploader.State == OperationState.Stopped)
            {
                _uploader.Resume();
            }

            if (TrackManagers.Count > 0)
            {
                if (TrackManagers[0].IsDownloadsList)
                {
                    if (TrackManagers[0].State == ProcessState.ConvertionPaused)
                    {
                        TrackManagers[0].State = ProcessState.DownloadInProgress;
                        TrackManagerStateChangedCall(0);
                    }
                }
            }
        }
        /// <summary>
        /// The downloader is cancelled only when it has queued sources; the uploader and converter
        /// are always cancelled. Only rows that are converting, uploading or Unknown are marked
        /// canceled; finished, failed and queued rows keep their state.
        /// </summary>
        public override void Cancel()
        {
            if (Downloader.DownloadSourceQueue.Count > 0)
            {
                Downloader.Cancel(null);
            }

            Uploader.Cancel();
            Converter.Cancel();
            for (int i = 0; i < TrackManagers.Count; i ++ )
            {
                if ((TrackManagers[i].State == ProcessState.ConvertInProgress) ||
                    (TrackManagers[i].State == ProcessState.UploadInProgress) ||
                    (TrackManagers[i].State == ProcessState.Unknown))
                {
                    TrackManagers[i].State = ProcessState.ConvertionCanceled;
                    TrackManagerStateChangedCall(i);
                }
            }
        }

        /// <summary>
        /// Weighted mean of the three workers' progress by TotalDuration. For example, a converter
        /// at 0.5 of 100 and an uploader at 0.2 of 100, with no download duration, gives (50 + 20)
        /// / 200 = 0.35. Each read also pushes the value and State to the Windows taskbar progress.
        /// </summary>
        public override double Progress
        {
            get
            {
                double result = (
                                    + Downloader.Progress * Downloader.TotalDuration * UploadCoeff
                                    + Converter.Progress * Converter.TotalDuration * UploadCoeff
                                    + Uploader.Progress * Uploader.TotalDuration * UploadCoeff) / (
                                    Downloader.TotalDuration * UploadCoeff
                                    + Converter.TotalDuration * UploadCoeff
                                    + Uploader.TotalDuration * UploadCoeff);

                UpdateWindows7Bar(result, State);
                return result;
            }
        }

        /// <summary>
        /// Converts without uploading. Rows point at output files inside
        /// Options.Instance.TempFolder, and Uploader.Init(0) gives the uploader no weight in
        /// Progress.
        /// </summary>
        public override bool Convert()
        {
            Init();
            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();
            FillOutputFileNames();
            List<TrackManager> downloadManagers = new List<TrackManager>();
            List<URLTrackBase> urlTracksToDetect = new List<URLTrackBase>();

            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                downloadManagers = CreateDownloadTrackManagersList(out urlTracksToDetect);
                TrackManagers.AddRange(downloadManagers);

                for (int i = 0; i < Track.Tracks.Count; i++)
                {
                    if (!(Track.Tracks[i] is URLTrackBase))
                    {
                        Converter.Tracks.Add(Track.Tracks[i]);
                    }
                }

                // In a join, one row stands for the whole joined output; its file name comes from
                // the first track's output name inside the temp folder.
                TrackManager result = new TrackManager();
                result.Track = Track.Tracks[0];
                result.Duration = Estimator.JoinDuration;
                result.IndexInConverter = 0;
                result.FileName = Path.Combine(Options.Instance.TempFolder, Track.Tracks[0].OutputFileName);
                result.Name = Path.GetFileName(result.FileName);
                TrackManagers.Add(result);
                
                Converter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration), 1);
            }
            else
            {
                for (int i = 0; i < Track.Tracks.Count; i++)
                {
                    // Only URLTrack instances are downloaded here; every other track, including
                    // other URLTrackBase kinds, goes to the converter.
                    if (Track.Tracks[i] is URLTrack)
                    {
                        URLTrack urlTrack = Track.Tracks[i] as URLTrack;
                        urlTracksToDetect.Add(urlTrack);
                        DownloadsCount++;
                        TrackManager manager = new TrackManager();
                        manager.Track = urlTrack;
                        manager.IndexInConverter = -1;
                        manager.FileName = Path.Combine(Options.Instance.TempFolder, urlTrack.OutputFileName);
                        manager.Duration = urlTrack.Duration;
                        manager.Name = urlTrack.OutputFileName;

                        // For tracks whose detection result is ShouldReload or NeedsYoutubeDL, the
                        // format text is built from the quality the downloader would pick and the
                        // preset. Other URL tracks show only their duration.
                        if (urlTrack.DetectResult == URLTrackBase.DetectResultType.ShouldReload ||
                            urlTrack.DetectResult == URLTrackBase.DetectResultType.NeedsYoutubeDL)
                        {
                            Preset p = _youTubeSettings.LoadPreset();
                            manager.FormatProperties = FormatProperties(Downloader.QualityInfoToDownload(urlTrack, _youTubeSettings), p, urlTrack.Duration);
                        }
                        else
                        {
                            manager.FormatProperties = TimeSpanToStringConverter.Convert(manager.Duration, 
                                trimMilliseconds: false);
                        }

                        manager.IndexInDownloader = (urlTracksToDetect.Count) - 1;
                        TrackManagers.Add(manager);                        
                    }
                    else
                    {
                        Converter.Tracks.Add(Track.Tracks[i]);

                        TrackManager manager = new TrackManager();
                        manager.Track = Track.Tracks[i];
                        manager.Duration = MicroSecsToTimeSpanConverter.Convert(
                            TimeSpanToMicroSecsConverter.Convert(Track.Tracks[i].Duration));
                        // A converted track's converter index is its position in Converter.Tracks,
                        // so the index counts only non-URL tracks.
                        manager.IndexInConverter = Converter.Tracks.Count - 1;
                        manager.FileName = Path.Combine(Options.Instance.TempFolder, Track.Tracks[i].OutputFileName);
                        manager.Name = Path.GetFileName(manager.FileName);
                        TrackManagers.Add(manager);
                    }
                }

                Converter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(SizeEstimator.TotalDuration), 1);
            }

            Converter.SlideShowTrack = SlideShowTrack;
            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                return false;
            }

            Uploader.Init(0);
            
            // cycle on converter manager can't be used, because in result slideshow has the same properties 
            // like another tracks
            if (!JoinSettings.Join || Track.Tracks.Count <= 1 || urlTracksToDetect.Count <= 0)
            {          
                // Format text is refreshed from each converter source unless several tracks are
                // joined with downloads pending.
                for (int i = 0; Converter.SourceQueue.Count != i; i++)
                {
                    int index = TrackManagerIndexByIndexInConverter(i);

                    TrackManagers[index].FormatProperties = FormatProperties(
                        Converter.SourceQueue[i].VideoFormat,
                        Converter.SourceQueue[i].AudioFormat, 
                        MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[i].Duration));
                }
            }
                      
            // When overwriting is allowed and a file exists at the temp-folder path, that file is
            // deleted. If deletion fails, the error is logged, a dialog is shown and Convert
            // returns false before anything starts.
            if (SettingsBase.RewriteExistenedFile)
            {
                if (File.Exists(Options.Instance.TempFolder))
                {
                    try
                    {
                        File.Delete(Options.Instance.TempFolder);
                    }
                    catch (Exception exception)
                    {
                        _logger.InfoException( Options.Instance.TempFolder + " :", exception);
                        DravotoDialog.Show(QuavaLia.MsgTitleOverwriteFileFailed, string.Format(QuavaLia.MsgTextOverwriteFileFailed, Options.Instance.TempFolder));
                        return false;
                    }
                }
            }

            Downloader.Download(urlTracksToDetect);

            // With nothing to download, the first row is shown converting and conversion starts at
            // once.
            if (urlTracksToDetect.Count == 0)
            {
                TrackManagers[0].State = ProcessState.ConvertInProgress;
                Converter.Convert();
            }

            return true;
        }

        /// <summary>
        /// True while any worker is running or paused; BaseConverter is the same instance as
        /// Converter.
        /// </summary>
        public override bool CanPause()
        {
            return Converter.State == OperationState.InProgress ||
                  Uploader.State == OperationState.InProgress ||
                  Downloader.State == OperationState.InProgress ||
                  BaseConverter.State == OperationState.Paused ||
                  Uploader.State == OperationState.Paused ||
                  Downloader.State == OperationState.Paused;
        }

        /// <summary>
        /// Builds one output name per track, using the preset's file extension. When joining or
        /// converting a single track, the first name is built without the first track's title;
        /// otherwise it uses the title. Names are assigned back to the tracks in order.
        /// </summary>
        public override void FillOutputFileNames()
        {
            List<string> outputFileNames = new List<string>();

            if (JoinSettings.Join || Track.Tracks.Count == 1)
            {
                outputFileNames.Add(Path.ChangeExtension("", "." + (_youTubeSettings as ConverterCommon.Models.ConvertSettings.ConvertSettings).Preset.FormatFile.Extension));
            }
            else
            {
                outputFileNames.Add(Track.Tracks[0].Title + "." + (_youTubeSettings as ConverterCommon.Models.ConvertSettings.ConvertSettings).Preset.FormatFile.Extension);
            }

            for (int i = 1; i < Track.Tracks.Count; i++)
            {
                outputFileNames.Add(Track.Tracks[i].Title + "." + (_youTubeSettings as ConverterCommon.Models.ConvertSettings.ConvertSettings).Preset.FormatFile.Extension);
            }

            // Overwriting is switched off when any input file equals the temp-folder path, whether
            // it is an audio file, its image, a video file, a slideshow image or slideshow audio.
            // Only the first match matters, because the loop breaks there.
            if (SettingsBase.RewriteExistenedFile)
            {
                foreach (Track track in Track.Tracks)
                {
                    if (track is AudioTrack)
                    {
                        if ((track as AudioTrack).FileName == Options.Instance.TempFolder)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }

                        if ((track as AudioTrack).ImageFileName != Options.Instance.TempFolder) continue;

                        SettingsBase.RewriteExistenedFile = false;
                        break;
                    }

                    if (track is VideoTrack && !(track is DVDTitleTrack))
                    {
                        if ((track as VideoTrack).FileName != Options.Instance.TempFolder) continue;

                        SettingsBase.RewriteExistenedFile = false;
                        break;
                    }

                    if (track is SlideShowTrack)
                    {
                        if ((track as SlideShowTrack).ImageFileNameList.Contains(Options.Instance.TempFolder))
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }

                        if ((track as SlideShowTrack).AudioFileName == Options.Instance.TempFolder)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                }
            }

            // Without overwriting, the names are made unique within the temp folder before they
            // are assigned.
            if (!SettingsBase.RewriteExistenedFile)
                outputFileNames = UniqueFileNames(outputFileNames, Options.Instance.TempFolder);

            for (int i = 0; i < outputFileNames.Count; i++)
            {
                Track.Tracks[i].OutputFileName = outputFileNames[i];
            }
        }

        /// <summary>
        /// Both branches call Converter.PrepareToConvert. On failure, an OutputDirectory error
        /// shows a dialog, and the method returns false for any failure. The free-space check runs
        /// only outside the join-with-downloads case and only when no URLTrack exists, using the
        /// size PrepareToConvert reports.
        /// </summary>
        public override bool PrepareConverterToConvert(int trackCount )
        {
            Converter.SlideShowTrack = SlideShowTrack;
            long size;
            // Only URLTrack instances count as downloads here, via OfType, not every URLTrackBase.
            bool isDownloading = Track.Tracks.OfType<URLTrack>().Any();

            if ((isDownloading && JoinSettings.Join && Track.Tracks.Count > 1))
            {
                if (!Converter.PrepareToConvert(trackCount, out size))
                {
                    if (Converter.State == OperationState.Failed)
                    {
                        switch (Converter.Error)
                        {
                            case ErrorType.OutputDirectory:
                                DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, Options.Instance.TempFolder));
                                break;
                        }
                    }

                    return false;
                }
            }
            else
            {
                if (!Converter.PrepareToConvert(trackCount, out size))
                {
                    if (Converter.State == OperationState.Failed)
                    {
                        switch (Converter.Error)
                        {
                            case ErrorType.OutputDirectory:
                                DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, Options.Instance.TempFolder));
                                break;
                        }
                    }

                    return false;
                }

                if (!isDownloading)
                {
                    if (!CreateTempFolder(size))
                        return false;
                }
            }

            return true;
        }
    }
}
