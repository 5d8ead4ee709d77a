/*
 * Drives a job that downloads, converts and uploads the user's tracks to YouTube, and keeps one
 * TrackManager row per visible item in step with all three stages. Upload (or Convert) builds the
 * rows, queues local tracks into the converter and URL tracks into the downloader, and starts
 * whichever stage can run first. Converter, downloader and uploader events then come back through
 * the handlers here. Each handler maps a queue index to a row through IndexInConverter,
 * IndexInDownloader or IndexInUploader, so those indices and the row order are the state every
 * method shares. Finished conversions and short downloads are pushed into the uploader, while
 * downloads over the YouTube length limit go to the converter to be split into parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Common;
using Common.DravotoDialogs;
using Common.Tools;
using ConverterCommon;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using static ConverterCommon.Models.DownloaderBase;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using WelroTo;
using FMMediaSourceLib;
using FMTransformBaseLib;
using NewApiYouTubeUpload;
using NLog;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Converter;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Models.Manager.YouTubeUploader;
using VideoConverter.Tools;
using VideoConverter.Views;

namespace VideoConverter.Models.Manager
{
    public partial class UploadManager : ProcessManagerBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public YouTubeSettings YouTubeSettings
        {
            get
            {
                return _youTubeSettings;
            }
        }

        /// <summary>
        /// Reads as 0 until the uploader has left the None state, so a value left over from an
        /// earlier job is not shown.
        /// </summary>
        public double UploadProgress
        {
            get
            {
                if (Uploader.State == OperationState.None)
                    return 0;
                return Uploader.Progress;
            }
        }

        /// <summary>
        /// Creates its own uploader and YouTube converter and subscribes to their events here, so a
        /// single instance handles callbacks for the whole job. The downloader is optional and goes
        /// to the base class. BaseConverter and Converter refer to the same YoutubeConverter
        /// object.
        /// </summary>
        public UploadManager(YouTubeSettings youTubeSettings, LogoJoiner logoJoiner, WatermarkService watermarkService, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager, 
            IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings, Downloader downloader = null)
            : base(youTubeSettings, options, downloader)
        {
            CurrentYoutubeAccount = new Account();
            _youTubeSettings = youTubeSettings;
            _options = options;
            _tempFolderManager = tempFolderManager;
            _environmentProvider = environmentProvider;
            _applicationSettings = applicationSettings;
            
            // The uploader's four events route back into the handlers below by queue index; every
            // handler assumes the index refers to Uploader.UploadSourceQueue.
            Uploader = new YouTubeUploader.Uploader(_youTubeSettings);
            Uploader.UploadFinished += UploadTrackManageFinishedHandler;
            Uploader.StateChanged += UploadTrackStateChangedHandler;
            Uploader.PlayListLinkCreated += PlayListLinkCreated;
            Uploader.PercentChanged += UploadTrackPercentChangedHandler;

            // BaseConverter is the base-class view of this converter; pause checks in CanPause
            // read its state through that reference.
            BaseConverter = Converter = new YoutubeConverter(_youTubeSettings, _options, needToAddBranding, _tempFolderManager, logoJoiner, watermarkService, _environmentProvider, _applicationSettings);
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
        }

        #region CreateTempFolder

        /// <summary>
        /// A temp folder is only needed when something will be converted or downloaded. With both
        /// queues empty this returns true without creating anything, so direct uploads go ahead
        /// even when the folder cannot be made.
        /// </summary>
        public override bool CreateTempFolder(long sizeInBytes)
        {
            if (Converter.SourceQueue.Count > 0 || Downloader.DownloadSourceQueue.Count > 0)
            {
                // A null result from the temp folder manager is treated as failure; the user is
                // told how much space was asked for and the caller gets false.
                if (_tempFolderManager.CreateTempFolder(sizeInBytes, true) == null)
                {
                    ShowTempFolderFailed(sizeInBytes);
                    return false;
                }
            }

            return true;
        }

        // The main window owns the message; it is a method of its own so the check runs where the window's type can't load (the tests under Mono).
        private void ShowTempFolderFailed(long sizeInBytes)
        {
            // For a slide show the message leaves out the required size; every other job also
            // shows the size.
            if (Converter.SlideShowTrack != null)
            {
                DravotoDialog.Show(MainView._MainView, QuavaLia.MsgTitleFailedToCreateTempFolder, QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory);
            }
            else
            {
                // The size is shown in whole megabytes by integer division: 5,000,000 bytes gives
                // 5,000,000 / 1024 = 4882, then 4882 / 1024 = 4 MB.
                DravotoDialog.Show(MainView._MainView, QuavaLia.MsgTitleFailedToCreateTempFolder, QuavaLia.MsgTextNoFreeSpaceOrCanNotCreateTempDirectory + ".\n\n" + 
                                          string.Format(QuavaLia.MsgTextRequiredFreeSpace, sizeInBytes / 1024 / 1024));
            }
        }

        #endregion
       
        #region track manage area

        /// <summary>
        /// Runs when the converter finishes one source. The row state is first synced through
        /// ConvertTrackStateChangedHandler. A successful output is then queued for upload, a failed
        /// one is taken out of the uploader's totals, and the next source's row is refreshed before
        /// the finished row is moved.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            // Called first so the row's format text, percent and state match the finished source
            // before the upload decision below overwrites the state.
            ConvertTrackStateChangedHandler(sourceIndex);
            
            int trackManagerIndex = TrackManagerIndexByIndexInConverter(sourceIndex);
            switch (Converter.SourceQueue[sourceIndex].State)
            {
                case OperationState.Done:
                    {
                        // add source to upload queue
                        var uploadSource = new UploadSource();
                        uploadSource.FileName = Converter.SourceQueue[sourceIndex].OutputPath;
                        uploadSource.Name = TrackManagers[trackManagerIndex].Name;
                        uploadSource.Duration = Converter.SourceQueue[sourceIndex].Duration;
                        uploadSource.Playlist = Converter.SourceQueue[sourceIndex].Playlist;
                        
                        // The expected number of YouTube uploads is _toYoutubeCount less each
                        // ordinary row (not a playlist header) whose conversion failed. For
                        // example, 4 expected uploads and 1 failed conversion give 3.
                        int trackCount = _toYoutubeCount;

                        for (int i = 0; i < TrackManagers.Count; i++)
                        {
                            if (!TrackManagers[i].IsPlayList && TrackManagers[i].State == ProcessState.ErrorConversion)
                                trackCount--;
                        }

                        // The queue length before the call becomes this row's uploader index;
                        // uploader callbacks find the row again through
                        // TrackManagerIndexByIndexInUploader. The second Upload argument is true
                        // only for the row at index 0.
                        TrackManagers[trackManagerIndex].IndexInUploader = Uploader.UploadSourceQueue.Count;

                        // if error adding source to upload queue
                        if (!Uploader.Upload(uploadSource, TrackManagers[trackManagerIndex].IndexInUploader == 0, trackCount))
                        {
                            // If the uploader refuses the source, both the source and the row are
                            // marked failed, so the row shows an upload error instead of waiting.
                            uploadSource.State = OperationState.Error;
                            TrackManagers[trackManagerIndex].State = ProcessState.ErrorUpload;
                        }
                        else
                        {
                            // Pending means converted and waiting in the upload queue.
                            TrackManagers[trackManagerIndex].State = ProcessState.Pending;
                        }

                        // call event
                        TrackManagerStateChangedCall(trackManagerIndex);
                        break;
                    }
                case OperationState.Error:
                    {
                        // A failed conversion will never upload, so its duration and one track are
                        // removed from the uploader's totals. Without this, the weighted Progress
                        // would wait on work that never happens.
                        Uploader.TotalDuration -= Converter.SourceQueue[sourceIndex].Duration;
                        Uploader.TrackCount--;
                        MoveFinishedTrack(trackManagerIndex);
                        break;
                    }
            }

            TrackManagerStateChangedCall(trackManagerIndex);

            // set state for next track manager
            if (sourceIndex < Converter.SourceQueue.Count - 1)
            {
                // The converter moves on to the following source on its own, so that source's row
                // is updated here from its current state. A result of -1 means no row maps to it.
                int index = TrackManagerIndexByIndexInConverter(sourceIndex + 1);

                if (index != -1)
                {
                    switch (Converter.SourceQueue[sourceIndex + 1].State)
                    {
                        case OperationState.Working:
                            TrackManagers[index].FormatProperties = FormatProperties(Converter.SourceQueue[sourceIndex + 1].VideoFormat,
                                Converter.SourceQueue[sourceIndex + 1].AudioFormat, MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex + 1].Duration));
                            TrackManagers[index].State = ProcessState.Converting;
                            break;
                        case OperationState.Error:
                            TrackManagers[index].State = ProcessState.ErrorConversion;
                            break;
                        case OperationState.Done:
                            TrackManagers[index].State = ProcessState.ConvertingDone;
                            break;
                    }

                    TrackManagerStateChangedCall(index);
                }
            }
            // The finished row is moved whatever the outcome.
            MoveFinishedTrack(trackManagerIndex);
        }

        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            int index = 0;
            index = TrackManagerIndexByIndexInConverter(sourceIndex);
            // Assumes the source has a row; unlike the uploader percent handler, there is no -1
            // check here.
            TrackManagers[index].Percent = Converter.SourceQueue[sourceIndex].Percent;
            TrackManagerPercentChangedCall(index);
        }

        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            int index = TrackManagerIndexByIndexInConverter(sourceIndex);
            // A playlist header row shows the summed duration of every converter source in its
            // playlist, not the duration of this one source.
            if (TrackManagers[index].IsPlayList)
            {
                TrackManagers[index].FormatProperties = FormatProperties(
                    Converter.SourceQueue[sourceIndex].VideoFormat,
                        Converter.SourceQueue[sourceIndex].AudioFormat,
                        CalculatePlayListDuration(Converter.SourceQueue[sourceIndex].Playlist));
            }
            else if (TrackManagers[index].IsSubTrack)
            {
                // A sub-track's header is the nearest playlist row above it. The walk needs such a
                // row before the sub-track, since rows are built header first, then parts. Only
                // the header's format text is updated and announced; the part's own state is not
                // changed here.
                int plIndex = index - 1;
                while (!TrackManagers[plIndex].IsPlayList) 
                    plIndex--;

                TrackManagers[plIndex].FormatProperties = FormatProperties(
                Converter.SourceQueue[sourceIndex].VideoFormat,
                    Converter.SourceQueue[sourceIndex].AudioFormat,
                    TrackManagers[plIndex].Duration);
                TrackManagerStateChangedCall(plIndex);
            }
            else
            {
                TrackManagers[index].FormatProperties = FormatProperties(Converter.SourceQueue[sourceIndex].VideoFormat,
                    Converter.SourceQueue[sourceIndex].AudioFormat, MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[sourceIndex].Duration));
                TrackManagers[index].Percent = Converter.SourceQueue[sourceIndex].Percent;
                // States without a case (such as None) leave the row's previous state in place.
                switch (Converter.SourceQueue[sourceIndex].State)
                {
                    case OperationState.Working:
                        TrackManagers[index].State = ProcessState.Converting;
                        break;
                    case OperationState.Error:
                        TrackManagers[index].State = ProcessState.ErrorConversion;
                        break;
                    case OperationState.Aborting:
                        TrackManagers[index].State = ProcessState.Aborting;
                        break;
                    case OperationState.Paused:
                        TrackManagers[index].State = ProcessState.Paused;
                        break;
                    // Done maps to Pending, not to a finished state, because the converted file
                    // still has to be uploaded; the finished handler sets the real next state.
                    case OperationState.Done:
                        TrackManagers[index].State = ProcessState.Pending;
                        break;
                }
                TrackManagerStateChangedCall(index);
            }
        }

        public YouTubeLoginResult NewYoutubeLogin()
        {
            // DVD tracks are refused before any authorization attempt is made.
            if (Track.UploadStatus == Track.CanUploadStatus.DVD)
            {
                return YouTubeLoginResult.DVDFailed;
            }

            try
            {
                AuthorizationResult = Uploader.Authorize();
            }
            catch (FileLoadException)
            {
                // A FileLoadException from Authorize opens the patch advice page for the user's
                // culture in the default handler and counts as a failed login.
                Process.Start(PatchUrlHelper.AdvicePatchUrl(new CultureInfo(_applicationSettings.Culture)));
                return YouTubeLoginResult.Failed;
            }

            // Only GoogleAuthorizationResult.Success gives OK; every other result, including ones
            // added to that enum later, gives Failed.
            switch (AuthorizationResult)
            {
                case GoogleAuthorizationResult.Success:
                    return YouTubeLoginResult.OK;
            }

            return YouTubeLoginResult.Failed;
        }

        #region Uploader callbacks

        private void UploadTrackStateChangedHandler(int sourceIndex)
        {
            int index = TrackManagerIndexByIndexInUploader(sourceIndex);

            // Uploader states without a case here (None, Cancelling) keep the row's existing
            // state, but the percent and change event below still apply.
            switch (Uploader.UploadSourceQueue[sourceIndex].State)
            {
                case OperationState.Done:
                    TrackManagers[index].State = ProcessState.Uploaded;
                    break;
                case OperationState.Paused:
                    TrackManagers[index].State = ProcessState.Paused;
                    break;
                case OperationState.Error:
                    TrackManagers[index].State = ProcessState.ErrorUpload;
                    break;
                case OperationState.Working:
                    TrackManagers[index].State = ProcessState.Uploading;
                    break;
                case OperationState.Aborting:
                    TrackManagers[index].State = ProcessState.Aborting;
                    break;
            }

            TrackManagers[index].Percent = Uploader.UploadSourceQueue[sourceIndex].Percent;

            TrackManagerStateChangedCall(index);
        }

        private void UploadTrackManageFinishedHandler(int sourceIndex)
        {
            int trackManagerIndex = TrackManagerIndexByIndexInUploader(sourceIndex);

            #region set state

            // Error is the only state that gives ErrorUpload here; any other finished state counts
            // as uploaded.
            if (Uploader.UploadSourceQueue[sourceIndex].State == OperationState.Error)
            {
                TrackManagers[trackManagerIndex].State = ProcessState.ErrorUpload;
            }
            else
            {
                TrackManagers[trackManagerIndex].State = ProcessState.Uploaded;
                // The row's file name becomes the YouTube watch link built from the uploaded
                // video's ID, so the list can open the result.
                TrackManagers[trackManagerIndex].FileName = "http://www.youtube.com/watch?v=" + Uploader.UploadSourceQueue[sourceIndex].VideoID;
            }

            #endregion

            #region delete file

            // delete temporary file
            if (TrackManagers[trackManagerIndex].IndexInConverter != -1)
            {
                // Only rows with a converter index delete their file after upload, because that
                // file is converter output. Rows built by TrackManagerWithoutConversion have -1,
                // so a user's own video uploaded as it is stays in place. A failed delete is only
                // logged.
                try
                {
                    File.Delete(Uploader.UploadSourceQueue[sourceIndex].FileName);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                }
            }

            #endregion

            // call event
            TrackManagerStateChangedCall(trackManagerIndex);

            // set state for the next track
            int index = TrackManagerIndexByIndexInUploader(sourceIndex + 1);
            // -1 means no row uses the next uploader index, for example after the last upload.
            if (index != -1)
            {
                // Also checks the queue length, since a row's IndexInUploader can exist before its
                // source is queued.
                if (Uploader.UploadSourceQueue.Count > sourceIndex + 1)
                {
                    switch (Uploader.UploadSourceQueue[sourceIndex + 1].State)
                    {
                        case OperationState.Working:
                            TrackManagers[index].State = ProcessState.Uploading;
                            break;
                        case OperationState.Error:
                            TrackManagers[index].State = ProcessState.ErrorUpload;
                            break;
                        case OperationState.Done:
                            TrackManagers[index].State = ProcessState.Uploaded;
                            break;
                    }
                    TrackManagerStateChangedCall(index);
                }
            }
            
            // Parts of a playlist stay under their header and are not moved when they finish.
            if (!TrackManagers[trackManagerIndex].IsSubTrack)
            {
                MoveFinishedTrack(trackManagerIndex);
            }
        }

        private void UploadTrackPercentChangedHandler(int sourceIndex)
        {
            int index = TrackManagerIndexByIndexInUploader(sourceIndex);
            // Percent events for an uploader index with no row are ignored.
            if (index != -1)
            {
                TrackManagers[index].Percent = Uploader.UploadSourceQueue[sourceIndex].Percent;
                TrackManagerPercentChangedCall(index);
            }
        }

        private void PlayListLinkCreated(string playList, string link)
        {
            for (int i = 0; i < TrackManagers.Count; i++)
            {
                // Header rows get Name set equal to PlaylistName when built, so matching on Name
                // finds the header for the uploader's playlist name. Only the first match gets the
                // link.
                if (TrackManagers[i].IsPlayList && TrackManagers[i].Name == playList)
                {
                    TrackManagers[i].FileName = link;
                    TrackManagerStateChangedCall(i);
                    break;
                }
            }
        }

        #endregion

        #region Downloader track manage area

        public override void DownloaderDetectionFinished(object sizeInBytesObj)
        {
            // The size arrives boxed because the callback takes an object; it must hold a long, or
            // the unboxing cast throws.
            long sizeInBytes = (long) sizeInBytesObj;

            _logger.Info("DownloaderDetectionFinished");
                        
            // Starts from the downloader's own size plus the converter's temp needs; converter
            // output estimates are added below.
            long downloaderTempFreeSpaceRequired = sizeInBytes;
            long tempFreeSpaceRequired = 0;
            Common.Presets.Preset preset = Converter.LoadPreset();
            downloaderTempFreeSpaceRequired += Converter.SizeForTempInBytes;

            FormatCodecVideo fVideo;
            FormatCodecAudio fAudio;

            // Without joining, only downloads over the YouTube length limit pass through the
            // converter, so only their estimated converted size adds to the temp space. Shorter
            // downloads are uploaded as they are.
            if (!JoinSettings.Join || Track.Tracks.Count <= 1)
            {
                foreach (DownloadSource item in Downloader.DownloadSourceQueue)
                {
                    if (item.State == OperationState.Error)
                        continue;

                    FormatProperties(item.QualityInfo, preset, item.Track.Duration, out fVideo, out fAudio);

                    int videoBitrate = 0;

                    if (fVideo != null)
                    {
                        videoBitrate = fVideo.Bitrate;
                    }

                    // Example: with a 15-minute limit, a 40-minute download adds the estimated
                    // size of its converted output, built from the preset audio format and the
                    // source's video bitrate over the full 40 minutes.
                    if (item.Track.Duration > Converter.MaxYoutubeVideoLength && item.State != OperationState.Error)
                    {
                        downloaderTempFreeSpaceRequired += Estimator.FileSize(OutputPropertiesCalcBase.OutputFormatAudio(preset,
                            fAudio), videoBitrate, item.Track.Duration);
                    }
                }
            }
            else
            {
                // join
                // join audio and video tracks
                var video = new List<FormatCodecVideo>();
                var audio = new List<FormatCodecAudio>();
                // Join mode collects the likely video and audio formats of every download that has
                // not failed, then adds the first converter source to stand for the local tracks.
                // All of them are compared to pick the joined output format.
                for (int i = 0; i < Downloader.DownloadSourceQueue.Count; i++)
                {
                    if (Downloader.DownloadSourceQueue[i].State != OperationState.Error)
                    {
                        FormatCodecVideo videoFormat = null;
                        FormatCodecAudio audioFormat = null;
                        FormatProperties(Downloader.DownloadSourceQueue[i].QualityInfo, preset, Downloader.DownloadSourceQueue[i].Track.Duration, out videoFormat, out audioFormat);
                        video.Add(videoFormat);
                        audio.Add(audioFormat);
                    }
                }
                if (Converter.SourceQueue.Count > 0)
                {
                    video.Add(Converter.SourceQueue[0].VideoFormat);
                    audio.Add(Converter.SourceQueue[0].AudioFormat);
                }

                // compare
                int maxIndexVideo;
                int maxIndexAudio;

                // maxIndexVideo and maxIndexAudio are read back as positions in the lists built
                // above; the range checks below guard against values outside them.
                FormatCodecVideo outVideo = Converter.OutputFormatVideo(Converter.LoadPreset(), Converter.LoadCodecPreset(), video, out maxIndexVideo);
                FormatCodecAudio outAudio = Converter.OutputFormatAudio(Converter.LoadPreset(), audio, out maxIndexAudio);

                int videoBitrate = 0;
                if (outVideo != null)
                {
                    videoBitrate = outVideo.Bitrate;
                    if (0 <= maxIndexVideo && maxIndexVideo < video.Count)
                    {
                        // If the source picked for the video format has no valid time base (either
                        // part is zero or negative), the output's time base is cleared to 0 too,
                        // rather than keeping a value that source does not have.
                        if (video[maxIndexVideo].TimeBaseDen <= 0 || video[maxIndexVideo].TimeBaseNum <= 0)
                        {
                            outVideo.TimeBaseNum = 0;
                            outVideo.TimeBaseDen = 0;
                        }
                    }
                }

                // Each audio property the chosen source lacks (non-positive, or NONE for the
                // sample format) is zeroed in the output format in the same way.
                if (outAudio != null && 0 <= maxIndexAudio && maxIndexAudio < audio.Count)
                {
                    if (audio[maxIndexAudio].SampleRate <= 0) outAudio.SampleRate = 0;
                    if (audio[maxIndexAudio].Bitrate <= 0) outAudio.Bitrate = 0;
                    if (audio[maxIndexAudio].SampleFormat == FM_SampleFormat.FM_SAMPLE_FMT_NONE) outAudio.SampleFormat = FM_SampleFormat.FM_SAMPLE_FMT_NONE;
                    if (audio[maxIndexAudio].FrameSize <= 0) outAudio.FrameSize = 0;
                    if (audio[maxIndexAudio].Channels <= 0) outAudio.Channels = 0;
                }



                // The joined format goes to the first playlist header. With no header, it goes to
                // the last row, which is the single joined output row.
                for (int i = 0; i < TrackManagers.Count; i++)
                {
                    if (TrackManagers[i].IsPlayList || (i == TrackManagers.Count - 1))
                    {
                        TrackManagers[i].FormatProperties = FormatProperties(outVideo, outAudio, Estimator.JoinDuration);
                        TrackManagerStateChangedCall(i);
                        break;
                    }
                }

                // Join mode needs temp space for the whole joined output, estimated over
                // Estimator.JoinDuration.
                downloaderTempFreeSpaceRequired += Estimator.FileSize(outAudio, videoBitrate, Estimator.JoinDuration);
            }

            if (tempFreeSpaceRequired > 0 && !_tempFolderManager.CheckFreeSpace(tempFreeSpaceRequired, _options.TempFolder))
            {
                DravotoDialog.Show(QuavaLia.MsgTitleNoFreeSpace, QuavaLia.MsgTextNoFreeSpaceOnOutputPath + ".\n\n" +
                                    string.Format(QuavaLia.MsgTextRequiredFreeSpace, tempFreeSpaceRequired / 1024 / 1024));
                Cancel();
                Mediator.Instance.NotifyColleagues(ViewModelMessage.CloseProgress, null);
            }
            else
            {
                // With downloads in the job, the temp folder is created here rather than in
                // PrepareConverterToConvert, after sizes are known. Failure cancels the job and
                // closes the progress view.
                if (CreateTempFolder(downloaderTempFreeSpaceRequired))
                {
                    for (int i = 0; i < Downloader.Tracks.Count; i++)
                    {
                        if (Downloader.DownloadSourceQueue[i].State != OperationState.Error)
                        {
                            // Each downloaded file goes into the temp folder under its output name
                            // with the download's own extension. For example, an output name
                            // "Clip.mp4" with a "webm" download becomes "Clip.webm" in the temp
                            // folder. The loop pairs Downloader.Tracks and DownloadSourceQueue by
                            // index, so both must be in the same order.
                            string tempFileName = Path.GetFileNameWithoutExtension(Downloader.Tracks[i].OutputFileName) + "." + 
                                Downloader.DownloadSourceQueue[i].QualityInfo.Extension;

                            // When the target format is MP3 and the source is set to extract
                            // audio, the file takes the extraction extension instead.
                            if (_youTubeSettings.Format == "MP3" && Downloader.DownloadSourceQueue[i].TryExtractAudio)
                            {
                                tempFileName = Path.ChangeExtension(tempFileName, Downloader.DownloadSourceQueue[i].QualityInfo.ExtractAudioExtension);
                            }

                            ConverterBase.ContainsUnwantedSymbols(ref tempFileName);
                            Downloader.Tracks[i].FileName = Path.Combine(_options.TempFolder, tempFileName);
                        }
                    }

                    // Without joining, conversion starts now that the temp folder exists; in join
                    // mode the converter is not started here.
                    if (!JoinSettings.Join || Track.Tracks.Count <= 1)
                    {
                        Converter.Convert();
                    }
                }
                else
                {
                    Cancel();
                    Mediator.Instance.NotifyColleagues(ViewModelMessage.CloseProgress, null);
                }
            }
        }

        public override void DownloadTrackStateChangedHandler(object sourceIndexObj)
        {
            // The index arrives boxed and must be an int.
            int sourceIndex = (int)sourceIndexObj;
            int trackManagerIndex = TrackManagerIndexByIndexInDownloader(sourceIndex);

            switch (Downloader.DownloadSourceQueue[sourceIndex].State)
            {
                case OperationState.Working:
                    TrackManagers[trackManagerIndex].State = ProcessState.Downloading;
                    break;
                case OperationState.Paused:
                    TrackManagers[trackManagerIndex].State = ProcessState.Paused;
                    break;
                case OperationState.Done:
                    // A finished detect step means the real download comes next; ConvertDownload
                    // marks the row for the converter status check below.
                    switch (Downloader.DownloadSourceQueue[sourceIndex].Operation)
                    {
                        case OperationType.DetectAndDownload:
                        case OperationType.DetectAndExtractAudio:
                        case OperationType.DetectAndDonloadDASH:
                            {
                                TrackManagers[trackManagerIndex].State = ProcessState.ConvertDownload;
                                break;
                            }
                        case OperationType.Download:
                            {
                                Common.Presets.Preset preset = Converter.LoadPreset();
                                // The row's format text is filled from the chosen download quality
                                // unless several tracks are being joined into something other than
                                // the "Youtube" format. In that case the joined row holds the
                                // format instead.
                                if (!JoinSettings.Join || Track.Tracks.Count <= 1 || _youTubeSettings.Format == "Youtube")
                                {
                                    TrackManagers[trackManagerIndex].FormatProperties = FormatProperties(Downloader.DownloadSourceQueue[sourceIndex].QualityInfo, preset, TrackManagers[trackManagerIndex].Duration);
                                }
                                TrackManagers[trackManagerIndex].State = ProcessState.Downloading;
                                break;
                            }
                    }
                    break;
                case OperationState.Error:
                    TrackManagers[trackManagerIndex].State = ProcessState.ErrorDownload;
                    TrackManagerStateChangedCall(trackManagerIndex);
                    break;
                case OperationState.Aborting:
                    TrackManagers[trackManagerIndex].State = ProcessState.Aborting;
                    break;
                case OperationState.None:
                    // A detect operation still in the None state already shows as Downloading, so
                    // the row does not flash back to an idle state between steps.
                    if (Downloader.DownloadSourceQueue[sourceIndex].Operation == OperationType.DetectAndDownload ||
                        Downloader.DownloadSourceQueue[sourceIndex].Operation == OperationType.DetectAndExtractAudio ||
                        Downloader.DownloadSourceQueue[sourceIndex].Operation == OperationType.DetectAndDonloadDASH )
                    {
                        TrackManagers[trackManagerIndex].State = ProcessState.Downloading;
                    }
                    else
                    {
                        TrackManagers[trackManagerIndex].State = ProcessState.None;
                    }
                    break;
            }

            TrackManagers[trackManagerIndex].Percent = Downloader.DownloadSourceQueue[sourceIndex].Percent;

            // When nobody listens to row changes, nothing below runs.
            if (IsTrackManagerStateChangedNotNull())
            {
                if (TrackManagers[trackManagerIndex].State == ProcessState.ConvertDownload)
                {
                    if (Track.Tracks.Count <= 1 || JoinSettings.Join == false || _youTubeSettings.Format == "Youtube")
                    {
                        // Once a row reaches ConvertDownload and no row is converting, the
                        // converter is asked to check its status, and the method returns without
                        // raising the row's own change event.
                        if (TrackManagers.Count(track => track.State == ProcessState.Converting) == 0)
                        {
                            Converter.CheckConvertStatus(null, null);
                            return;
                        }
                    }
                }
                TrackManagerStateChangedCall(trackManagerIndex);
            }
        }

        public override void DownloadTrackManageFinishedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            int trackManagerIndex = TrackManagerIndexByIndexInDownloader(sourceIndex);
            // Counts every finished download, failed or not; RaiseDownloadsFinished fires when
            // this reaches DownloadsCount.
            DownloadedFileCount++;

            if (!JoinSettings.Join || Track.Tracks.Count <= 1)
            {
                #region set state and progress

                switch (Downloader.DownloadSourceQueue[sourceIndex].State)
                {
                    case OperationState.Done:
                    {
                        // Downloads within the YouTube length limit go straight to the upload
                        // queue, the same way as converted files in
                        // ConvertTrackManageFinishedHandler. Longer ones are handed to the
                        // converter to be split into parts.
                        if (Downloader.DownloadSourceQueue[sourceIndex].Track.Duration <= Converter.MaxYoutubeVideoLength)
                        {
                            // add source to upload queue
                            var uploadSource = new UploadSource();
                            uploadSource.FileName = Downloader.DownloadSourceQueue[sourceIndex].OutputPath;
                            uploadSource.Name = TrackManagers[trackManagerIndex].Name;
                            uploadSource.Duration = Downloader.DownloadSourceQueue[sourceIndex].Duration;
                            uploadSource.Playlist = null;

                            // Same count as in ConvertTrackManageFinishedHandler: expected uploads
                            // less ordinary rows that failed conversion.
                            int trackCount = _toYoutubeCount;

                            for (int i = 0; i < TrackManagers.Count; i++)
                            {
                                if (!TrackManagers[i].IsPlayList && TrackManagers[i].State == ProcessState.ErrorConversion) trackCount--;
                            }

                            // Stored before Upload for the same reason as in the converter path,
                            // so uploader callbacks can find this row.
                            TrackManagers[trackManagerIndex].IndexInUploader = Uploader.UploadSourceQueue.Count;

                            // if error adding source to upload queue
                            if (!Uploader.Upload(uploadSource, TrackManagers[trackManagerIndex].IndexInUploader == 0, trackCount))
                            {
                                uploadSource.State = OperationState.Error;
                                TrackManagers[trackManagerIndex].State = ProcessState.ErrorUpload;
                            }
                            else
                            {
                                TrackManagers[trackManagerIndex].State = ProcessState.Pending;
                            }

                            // open file to see if if is valid or no
                            var src = new MediaSourceFile();
                            // The downloaded file is opened only to read its track formats for the
                            // row's format text. They are read only when Open returns 0; otherwise
                            // the row keeps its earlier text. The upload was already queued above.
                            int res = src.Open(Downloader.DownloadSourceQueue[sourceIndex].OutputPath);
                            if (res == 0)
                            {
                                FormatCodecVideo v = (FormatCodecVideo)src.GetTrackCodecFormat(16, 0);
                                FormatCodecAudio a = (FormatCodecAudio)src.GetTrackCodecFormat(32, 0);

                                TrackManagers[trackManagerIndex].FormatProperties = FormatProperties(v, a, 
                                    MicroSecsToTimeSpanConverter.Convert(uploadSource.Duration));
                            }

                            // The media source is released at once when it is a COM object, so its
                            // handle is not held until garbage collection.
                            if (Marshal.IsComObject(src)) Marshal.ReleaseComObject(src);
                        }
                        else
                        {
                            // add url track to video converter
                            int urlTrackDuration =
                                (int)
                                    (TrackManagers[trackManagerIndex].Track.Duration.Ticks/
                                     Converter.MaxYoutubeVideoLength.Ticks);

                            // Part count is the duration divided by the limit, rounded up. Example
                            // with a 15-minute limit: 35 minutes gives 35 / 15 = 2, and since 2 ×
                            // 15 = 30 < 35 it becomes 3.
                            if (Converter.MaxYoutubeVideoLength.Ticks*urlTrackDuration <
                                TrackManagers[trackManagerIndex].Track.Duration.Ticks)
                                urlTrackDuration++;

                            long sizeInBytes;
                            // Adding the URL track is expected to append its parts to the end of
                            // the converter queue; the loop below relies on that.
                            Converter.AddURLTrack(Downloader.DownloadSourceQueue[sourceIndex].Track, 0,
                                out sizeInBytes);

                            // The part rows sit right after this header row, and the parts are the
                            // last urlTrackDuration sources in the queue. Example: 3 parts and a
                            // queue of 5 give sources 2, 3 and 4 for rows header+1, header+2 and
                            // header+3.
                            for (int i = 0; i < urlTrackDuration; i++)
                            {
                                TrackManagers[trackManagerIndex + i + 1].IndexInConverter = Converter.SourceQueue.Count - urlTrackDuration + i;
                                TrackManagers[trackManagerIndex + i + 1].FileName =
                                    Converter.SourceQueue[Converter.SourceQueue.Count - urlTrackDuration + i].
                                        OutputPath;
                            }
                        }
                        break;
                    }
                    case OperationState.Error:
                    {
                        // A failed download never uploads, so it leaves the uploader's totals.
                        Uploader.TotalDuration -= Downloader.DownloadSourceQueue[sourceIndex].Duration;
                        Uploader.TrackCount--;
                        // Tracks over the limit were also counted in the converter's totals when
                        // the job was built, so they are removed there as well.
                        if (Downloader.DownloadSourceQueue[sourceIndex].Track.Duration > Converter.MaxYoutubeVideoLength)
                        {
                            Converter.TotalDuration -= Downloader.DownloadSourceQueue[sourceIndex].Duration;
                            Converter.TrackCount--;
                        }

                        TrackManagers[trackManagerIndex].State = ProcessState.ErrorDownload;
                        TrackManagerStateChangedCall(trackManagerIndex);
                        MoveFinishedTrack(trackManagerIndex);
                        break;
                    }
                }

                #endregion
            }
            else
            {
                #region Set state to download queue

                switch (Downloader.DownloadSourceQueue[sourceIndex].State)
                {
                    case OperationState.Done:
                        // add URL track to converter for work with it at the end
                        TrackManagers[trackManagerIndex].State = ProcessState.Done;
                        // The downloads list row (IsDownloadsList) becomes Done only when every
                        // download row is Done; rows that are not downloads do not affect it.
                        bool joinState = true;
                        int downloadRootIndex = -1;
                        for (int i = 0; i < TrackManagers.Count; i++)
                        {
                            if (TrackManagers[i].IsDownloadsList)
                            {
                                downloadRootIndex = i;
                            }
                            else if (TrackManagers[i].State != ProcessState.Done)
                            {
                                if (TrackManagers[i].IsDownload)
                                {
                                    joinState = false;
                                }
                            }
                        }
                        if (joinState && downloadRootIndex != -1)
                        {
                            TrackManagers[downloadRootIndex].State = ProcessState.Done;
                        }

                        long sizeInBytes1;
                        // Passing the track's position in Track.Tracks lets the converter keep the
                        // user's order in the joined output even though downloads finish in any
                        // order.
                        Converter.AddURLTrack(Downloader.DownloadSourceQueue[sourceIndex].Track, Track.Tracks.IndexOf(Downloader.DownloadSourceQueue[sourceIndex].Track), out sizeInBytes1);



                        // In join mode the expected upload count is reset to the converter queue
                        // length after each added download.
                        if (JoinSettings.Join && Track.Tracks.Count > 1)
                        {
                            _toYoutubeCount = Converter.SourceQueue.Count();
                        }
                        TrackManagerStateChangedCall(trackManagerIndex);
                        if (downloadRootIndex != -1)
                            TrackManagerStateChangedCall(downloadRootIndex);
                        MoveFinishedTrack(trackManagerIndex);
                        break;
                    case OperationState.Error:
                        TrackManagers[trackManagerIndex].State = ProcessState.ErrorDownload;
                        TrackManagerStateChangedCall(trackManagerIndex);

                        // A failed download stops a join job: every row still downloading is reset
                        // (the downloads list row to error, others to None), both converter and
                        // downloader are cancelled, and the last row is marked as a conversion
                        // error.
                        for (int i = 0; i < TrackManagers.Count; i++)
                        {
                            if (TrackManagers[i].State == ProcessState.Downloading)
                            {
                                if (TrackManagers[i].IsDownloadsList)
                                    TrackManagers[i].State = ProcessState.ErrorDownload;
                                else
                                    TrackManagers[i].State = ProcessState.None;
                                TrackManagerStateChangedCall(i);
                            }
                        }
                        
                        Converter.Cancel();
                        Downloader.Cancel(null);
                        // The last row is the joined output row, or its last part when split.
                        TrackManagers[TrackManagers.Count - 1].State = ProcessState.ErrorConversion;
                        TrackManagerStateChangedCall(TrackManagers.Count - 1);
                        break;
                }
                #endregion
            }

            // Raised once every download queued by Upload or Convert has finished, whether it
            // succeeded or failed.
            if (DownloadsCount == DownloadedFileCount)
            {
                RaiseDownloadsFinished();
            }
            UpdateDownloadListTrack();
        }

        #endregion

        #endregion

        /// <summary>
        /// Folds the three stage states into one job state. The checks run in order and the first
        /// match wins, so paused and cancelling take priority over everything and errors are only
        /// reported when no stage combination above applies.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                // Paused
                if (Converter.State == OperationState.Paused || Downloader.State == OperationState.Paused || Uploader.State == OperationState.Paused)
                {
                    return ProcessState.Paused;
                }
                // Cancelling
                if (Converter.State == OperationState.Cancelling || Downloader.State == OperationState.Cancelling || Uploader.State == OperationState.Cancelling)
                {
                    return ProcessState.Cancelling;
                }
                // Converting
                if (Converter.State == OperationState.Working && Downloader.State != OperationState.Working && Uploader.State != OperationState.Working)
                {
                    return ProcessState.Converting;
                }
                // downloading and converting
                if (Converter.State == OperationState.Working && Downloader.State == OperationState.Working && Uploader.State != OperationState.Working)
                {
                    return ProcessState.ConvertDownload;
                }
                // downloading
                if (Converter.State != OperationState.Working && Downloader.State == OperationState.Working && Uploader.State != OperationState.Working)
                {
                    return ProcessState.Downloading;
                }
                // uploading and converting
                if (Converter.State == OperationState.Working && Downloader.State != OperationState.Working && Uploader.State == OperationState.Working)
                {
                    // Converting while uploading is reported as Pending.
                    return ProcessState.Pending;
                }
                // converting, uploading and downloading
                if (Converter.State == OperationState.Working && Downloader.State == OperationState.Working && Uploader.State == OperationState.Working)
                {
                    return ProcessState.ConvertUploadDownload;
                }

                // A conversion error counts only while the uploader is neither working nor done,
                // so finished uploads from earlier tracks still report success.
                if (Converter.State == OperationState.Error && Uploader.State != OperationState.Working && Uploader.State != OperationState.Done)
                {
                    return ProcessState.ErrorConversion;
                }
                // A download error counts for the whole job only when the downloader holds every
                // track, i.e. the job is made only of downloads.
                if (Downloader.State == OperationState.Error && Downloader.Tracks.Count == Track.Tracks.Count)
                {
                    return ProcessState.ErrorDownload;
                }
                // uploading is error => overall processing is error too
                if (Uploader.State == OperationState.Error)
                {
                    return ProcessState.ErrorUpload;
                }
                // check on uploader done state
                if (Uploader.State == OperationState.Done)
                {
                    return ProcessState.Uploaded;
                }
                // uploading
                if (Uploader.State == OperationState.Working && Converter.State != OperationState.Working && Downloader.State != OperationState.Working)
                {
                    return ProcessState.Uploading;
                }
                // uploading and downloading
                if (Uploader.State == OperationState.Working && Downloader.State == OperationState.Working && Converter.State != OperationState.Working)
                {
                    return ProcessState.UploadDownload;
                }
                // Aborting by the downloader or uploader is shown only when the converter is not
                // working; converter aborting is always shown.
                if (Converter.State == OperationState.Aborting)
                    return ProcessState.Aborting;
                if (Downloader.State == OperationState.Aborting && Converter.State != OperationState.Working)
                    return ProcessState.Aborting;
                if (Uploader.State == OperationState.Aborting && Converter.State != OperationState.Working)
                    return ProcessState.Aborting;
                return ProcessState.None;
            }
        }

        #region Convert, Upload, Download

        
        /// <summary>
        /// Builds the rows for an upload job and returns how many YouTube uploads to expect. It
        /// also lists the URL tracks to download, the videos to upload without conversion and the
        /// tracks to convert, and outputs how many items go through the converter. Rows are
        /// appended in a fixed order that the index-mapping code in Upload depends on.
        /// </summary>
        public int CreateTrackManagerListToUpload(out List<URLTrackBase> urlTracks, out List<Track> tracksToUpload, out List<Track> tracksToConvert, out int convertCount)
        {
            int count = 0;
            convertCount = 0;
            urlTracks = new List<URLTrackBase>();
            tracksToConvert = new List<Track>();
            tracksToUpload = new List<Track>();

            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                // Join mode puts the download rows first, then one root row for the joined result.
                List<TrackManager> downloadTrackManagers = CreateDownloadTrackManagersList(out urlTracks);
                TrackManagers.AddRange(downloadTrackManagers);

                // When the joined length needs several parts, the root becomes a playlist header
                // with no converter index of its own, and each part row takes the converter index
                // equal to its part number.
                int c = PartsCountInJoinToYoutube();
                var root = new TrackManager
                               {
                                   Name = JoinSettings.Instance.Title,
                                   IndexInConverter = 0,
                                   Duration = Estimator.JoinDuration
                               };
                TrackManagers.Add(root);

                if (c > 1)
                {
                    root.PlaylistName = PlayListNameBuilder.Build(JoinSettings.Instance.Title);
                    root.Name = root.PlaylistName;
                    root.IsPlayList = true;
                    root.IndexInConverter = -1;
                    for (int p = 0; p < c; p++)
                    {
                        var sub = new TrackManager
                                      {
                                          IsSubTrack = true,
                                          IndexInConverter = p,
                                          PlaylistName = root.PlaylistName,
                                          Name = MiroVia.Part + " " + (p + 1)
                                      };
                        TrackManagers.Add(sub);
                    }
                }
                else
                {
                    // A single joined upload is the first and only upload, so its uploader index
                    // is fixed at 0 now.
                    root.IndexInUploader = 0;
                }
                count = c;
                // Every track counts toward the converter here, but only tracks that are not URL
                // tracks are listed; downloads are added later when they finish.
                convertCount = Track.Tracks.Count;

                for (int i = 0; i < Track.Tracks.Count; i++)
                    if (!(Track.Tracks[i] is URLTrackBase)) tracksToConvert.Add(Track.Tracks[i]);

                // Kept at least 1 so the converter's weight in Progress is never zero.
                Converter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration), 1);
            }
            else
            {
                for (int iTrack = 0; iTrack < Track.Tracks.Count; iTrack++)
                {
                    // track doesn't required conversion before upload - add it to upload queue without conversion...
                    if (Track.Tracks[iTrack] is VideoTrack && !(Track.Tracks[iTrack] is DVDTitleTrack))
                    {
                        var t = Track.Tracks[iTrack] as VideoTrack;
                        // A video that needs no conversion is queued for upload as it is, gets a
                        // row with converter index -1, and skips the rest of the loop.
                        if (!VideoMustBeConvertedBeforeUpload(t))
                        {
                            // add into upload queue for upload without conversion
                            tracksToUpload.Add(t);
                            TrackManagers.Add(TrackManagerWithoutConversion(t));
                            count++;
                            continue;
                        }
                    }

                    // add into convert queue...
                    TrackManager trackManager = null;
                    // URL tracks are always downloaded. Only those over the length limit also add
                    // to convertCount and the converter's duration, since only they will be split
                    // by the converter.
                    if (Track.Tracks[iTrack] is URLTrackBase)
                    {
                        urlTracks.Add(Track.Tracks[iTrack] as URLTrackBase);
                        DownloadsCount++;
                        trackManager = TrackManagerWithoutConversion(Track.Tracks[iTrack]);
                        trackManager.IndexInDownloader = urlTracks.Count - 1;
                        if (Track.Tracks[iTrack].Duration > Converter.MaxYoutubeVideoLength)
                        {
                            convertCount++;
                            Converter.TotalDuration += Math.Max(
                                TimeSpanToMicroSecsConverter.Convert(Track.Tracks[iTrack].Duration), 1);
                        }
                    }
                    else
                    {
                        Converter.TotalDuration += Math.Max(TimeSpanToMicroSecsConverter.Convert(Track.Tracks[iTrack].Duration), 1);
                        tracksToConvert.Add(Track.Tracks[iTrack]);
                        trackManager = new TrackManager();
                        trackManager.Track = Track.Tracks[iTrack];
                        trackManager.Duration = Track.Tracks[iTrack].Duration;
                        trackManager.FileName = Track.Tracks[iTrack].OutputFileName;
                        trackManager.Name = Track.Tracks[iTrack].Title;
                        convertCount++;
                    }
                    TrackManagers.Add(trackManager);
                    // Tracks over the limit get a playlist header row followed by one row per
                    // part; the header's name is replaced by the playlist name, which
                    // PlayListLinkCreated later matches on.
                    if (Track.Tracks[iTrack].Duration > Converter.MaxYoutubeVideoLength)
                    {
                        // add youtube's playlist header with name as UploadSource.Playlist property for track...
                        TrackManagers.Last().IsPlayList = true;
                        TrackManagers.Last().PlaylistName = PlayListNameBuilder.Build(Track.Tracks[iTrack].Title);
                        TrackManagers.Last().Name = TrackManagers.Last().PlaylistName;
                        // Part count rounds up in the same way as in
                        // DownloadTrackManageFinishedHandler.
                        int playListTrackCount = (int)(Track.Tracks[iTrack].Duration.Ticks / Converter.MaxYoutubeVideoLength.Ticks);

                        if (Converter.MaxYoutubeVideoLength.Ticks * playListTrackCount < Track.Tracks[iTrack].Duration.Ticks)
                            playListTrackCount++;

                        for (int j = 0; j < playListTrackCount; j++)
                        {
                            TrackManager subTrackManager = new TrackManager();
                            subTrackManager.IsSubTrack = true;
                            subTrackManager.Name = MiroVia.Part + " " + (j + 1);
                            subTrackManager.PlaylistName = PlayListNameBuilder.Build(Track.Tracks[iTrack].Title);
                            subTrackManager.Track = Track.Tracks[iTrack];
                            // Every part but the last lasts the full limit; the last gets the
                            // remainder. With a 15-minute limit and 35 minutes: parts of 15, 15
                            // and 35 mod 15 = 5 minutes.
                            if (j < playListTrackCount - 1)
                            {
                                subTrackManager.Duration = Converter.MaxYoutubeVideoLength;
                            }
                            else
                            {
                                subTrackManager.Duration = TimeSpan.FromTicks(
                                    Track.Tracks[iTrack].Duration.Ticks % Converter.MaxYoutubeVideoLength.Ticks);
                            }
                            TrackManagers.Add(subTrackManager);
                        }
                        count += playListTrackCount;
                    }
                    else
                    {
                        // A track within the limit counts as one upload, whether it is converted
                        // or downloaded.
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Starts an upload job. Output names are filled before the rows are built, since the rows
        /// copy OutputFileName. Converter and downloader are reset, and the row list is rebuilt.
        /// Then conversion, direct uploads and downloads are started, in that order of setup.
        /// Returns false only when the converter cannot be prepared.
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

            List<URLTrackBase> urlTracks = new List<URLTrackBase>();
            List<Track> tracksToConvert;
            List<Track> tracksToUpload;
            int convertCount =0;

            // The returned count becomes _toYoutubeCount, which the finished handlers use as the
            // number of expected uploads.
            _toYoutubeCount = CreateTrackManagerListToUpload(out urlTracks, out tracksToUpload, out tracksToConvert, out convertCount );
            Converter.Tracks.AddRange(tracksToConvert);

            // On failure the object is disposed and no stage has been started.
            if (!PrepareConverterToConvert(convertCount))
            {
                Dispose();
                return false;
            }

            // Init track managers and url tracks
            int index = 0;
            bool first = true;
            int j;
            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                // The uploader's total duration is the joined length in join mode, otherwise the
                // estimated total of all tracks.
                Uploader.Init(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration));
            }
            else
            {
                Uploader.Init(TimeSpanToMicroSecsConverter.Convert(SizeEstimator.TotalDuration));

                // Walks converter sources and rows together. Each source's row is the next row
                // holding the same Track, which relies on sources being in row order. A playlist
                // header hands consecutive sources to its part rows.
                for (j = 0; j < Converter.SourceQueue.Count; j++)
                {
                    // If a source's Track has no row at or after the current position, the walk
                    // runs past the end of the list.
                    while (TrackManagers[index].Track != Converter.SourceQueue[j].Track)
                    {
                        index++;
                    }
                    TrackManagers[index].FormatProperties = FormatProperties(Converter.SourceQueue[j].VideoFormat,
                        Converter.SourceQueue[j].AudioFormat, TrackManagers[index].Duration);
                    if (TrackManagers[index].IsPlayList)
                    {
                        index++;
                        while (TrackManagers[index].IsSubTrack)
                        {
                            TrackManagers[index].IndexInConverter = j;
                            index++;
                            j++;
                            if (j >= Converter.SourceQueue.Count || index >= TrackManagers.Count)
                                break;
                        }
                        // Steps back one place each because the loop's index++ and j++ are still
                        // to come. Example: header at 2 with parts 3–5 starting at j = 1 leaves
                        // index 6 and j 4, which become 5 and 3 and then 6 and 4 again.
                        index--;
                        j--;
                    }
                    else
                    {
                        TrackManagers[index].FileName = Converter.SourceQueue[j].OutputPath;
                        TrackManagers[index].Name = Converter.SourceQueue[j].Name;
                        TrackManagers[index].IndexInConverter = j;
                    }
                    index++;
                }
            }
            index = 0;
            // The LINQ Join yields the rows in TrackManagers order, one per row whose Track is in
            // tracksToUpload; other rows are skipped.
            foreach (var trackManager in TrackManagers.Join(tracksToUpload, trackManager => trackManager.Track, track => track, (trackManager, track) => trackManager))
            {
                string fileName = ((VideoTrack) trackManager.Track).FileName;
                string name = trackManager.Name;

                UploadSource uploadSource = new UploadSource
                                                {
                                                    FileName = fileName,
                                                    Name = name,
                                                    Playlist = null,
                                                    Duration = TimeSpanToMicroSecsConverter.Convert(trackManager.Track.Duration)
                                                };

                // As in the handlers, the queue length before Upload becomes the row's uploader
                // index.
                trackManager.IndexInUploader = Uploader.UploadSourceQueue.Count;
                if (!Uploader.Upload(uploadSource, index == 0, _toYoutubeCount))
                {
                    uploadSource.State = OperationState.Error;
                    trackManager.State = ProcessState.ErrorUpload;
                    // A failed first entry also clears the flag, so no later row is shown as
                    // Uploading from here.
                    first = false;
                    TrackManagerStateChangedCall(index);
                }
                else if (first)
                {
                    trackManager.State = ProcessState.Uploading;
                    first = false;
                    TrackManagerStateChangedCall(index);
                }
                index++;
            }

            // Downloads start even when the list is empty; conversion then starts from
            // DownloaderDetectionFinished when there are URL tracks.
            Downloader.Download(urlTracks);

            // With no downloads, the first converter source's row, and its playlist header if it
            // is a part, show Converting before the converter starts.
            if (urlTracks.Count == 0)
            {
                if (Converter.SourceQueue.Count > 0)
                {
                    index = TrackManagerIndexByIndexInConverter(0);
                    TrackManager t = TrackManagers[index];
                    t.State = ProcessState.Converting;
                    if (t.IsSubTrack && index > 0 && TrackManagers[index-1].IsPlayList)
                    {
                        TrackManagers[index - 1].State = ProcessState.Converting;
                    }
                }
                Converter.Convert();
            }

            return true;
        }

        #endregion

        #region private method area

        /// <summary>
        /// Builds a row for a track that is uploaded as it is or downloaded. Converter index -1
        /// marks it as not converter output, which stops the uploaded file from being deleted
        /// afterwards. The file name is a fixed YouTube page until an upload replaces it with the
        /// video's watch link.
        /// </summary>
        private TrackManager TrackManagerWithoutConversion(Track track)
        {
            TrackManager trackManager = new TrackManager();
            trackManager.Track = track;
            trackManager.Name = track.Title;
            trackManager.IndexInConverter = -1;
            trackManager.Duration = track.Duration;
            if (track is VideoTrack)
            {
                trackManager.FormatProperties = FormatProperties(track as VideoTrack);
            }
            if (track is URLTrack)
            {
                // URL tracks show only their duration, since no format is known before detection.
                trackManager.FormatProperties = TimeSpanToStringConverter.Convert(trackManager.Duration);
            }
            trackManager.FileName = "http://www.youtube.com/my_videos";
            return trackManager;
        }

        /// <summary>
        /// Sums the durations, in microseconds converted to TimeSpan, of every converter source in
        /// the named playlist; an unknown name gives TimeSpan.Zero.
        /// </summary>
        private TimeSpan CalculatePlayListDuration(string playListName)
        {
            TimeSpan duration = TimeSpan.Zero;
            foreach (var source in Converter.SourceQueue)
            {
                if (source.Playlist == playListName)
                {
                    duration = duration.Add(MicroSecsToTimeSpanConverter.Convert(source.Duration));
                }
            }
            return duration;
        }

        /// <summary>
        /// Returns false, meaning upload the file as it is, only when all of the following hold:
        /// the video is untrimmed; it is within the length limit; it has at most one audio stream,
        /// or two with the first selected; it is not rotated; it has no subtitles; it has no crop;
        /// and no join of several tracks is requested. Any other case needs conversion.
        /// </summary>
        public bool VideoMustBeConvertedBeforeUpload(VideoTrack videoTrack)
        {
            if (videoTrack.Duration == videoTrack.OriginalDuration &&
                videoTrack.Duration <= Converter.MaxYoutubeVideoLength &&
                (videoTrack.CollectionAudioProps.Count < 2
                 || (videoTrack.CollectionAudioProps.Count == 2 && videoTrack.CurrentAudioIndex == 0))
                && (videoTrack.RotateMode == FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_0_DEG || (int)videoTrack.RotateMode == 0x00)
                && !videoTrack.Subtitles.HasSubtitles
                && (videoTrack.FrameCrop.IsEmpty || (!videoTrack.IsFrameCropped))
                && (!JoinSettings.Join || Track.Tracks.Count <= 1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Estimates how many YouTube uploads a join produces. Long tracks are split on their own,
        /// and short tracks are packed in a running group until adding the next one would pass the
        /// limit.
        /// </summary>
        public int PartsCountInJoinToYoutube()
        {
            int count = 0;
            TimeSpan duration = TimeSpan.Zero;
            for (int i = 0; i < Track.Tracks.Count; i++)
            {
                if (Track.Tracks[i].Duration > Converter.MaxYoutubeVideoLength)
                {
                    // Example with a 15-minute limit and tracks of 10, 8 and 40 minutes. 10 opens
                    // a group (count 1). 8 would make 18, so it starts a new group (count 2). 40 /
                    // 15 = 2.67 adds 2 and 1 for the fraction, giving 5, and the running group is
                    // reset.
                    double doubleCount = Track.Tracks[i].Duration.TotalMilliseconds / Converter.MaxYoutubeVideoLength.TotalMilliseconds;
                    count+= (int)doubleCount;
                    if (doubleCount - Math.Truncate(doubleCount) > 0) count++;
                    if (duration != TimeSpan.Zero) duration = TimeSpan.Zero;
                }
                else
                {
                    // An empty running group means this short track opens a new part.
                    if (duration == TimeSpan.Zero) count++;
                    // When this track would push the group past the limit, it starts the next part
                    // with its own duration.
                    if (duration + Track.Tracks[i].Duration > Converter.MaxYoutubeVideoLength)
                    {
                        count++;
                        duration = Track.Tracks[i].Duration;
                    }
                    else
                    {
                        duration += Track.Tracks[i].Duration;
                    }
                }
            }
            return count;
        }

        #endregion

        #region IProcess

        /// <summary>
        /// The uploader is stopped rather than paused; Resume later resumes it only if its state is
        /// Paused.
        /// </summary>
        public override void Pause()
        {
            if (Converter.State == OperationState.Working)
            {
                Converter.Pause();
            }

            if (Uploader.State == OperationState.Working)
            {
                Uploader.Stop();
            }

            if (Downloader.State == OperationState.Working)
            {
                Downloader.Pause();
            }
            // The downloads list row, which is always first when present, follows the pause by
            // hand.
            if (TrackManagers.Count > 0 && TrackManagers[0].IsDownloadsList && TrackManagers[0].State == ProcessState.Downloading)
            {
                TrackManagers[0].State = ProcessState.Paused;
                TrackManagerStateChangedCall(0);
            }
        }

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

            if (Uploader.State == OperationState.Paused)
            {
                Uploader.Resume();
            }

            // Mirrors Pause: the downloads list row goes back to Downloading only if it was shown
            // as Paused.
            if (TrackManagers.Count > 0 && TrackManagers[0].IsDownloadsList && TrackManagers[0].State == ProcessState.Paused)
            {
                TrackManagers[0].State = ProcessState.Downloading;
                TrackManagerStateChangedCall(0);
            }
        }

        public override void Cancel()
        {
            // The downloader is cancelled only when it has queued sources; uploader and converter
            // are always cancelled.
            if (Downloader.DownloadSourceQueue.Count > 0)
            {
                Downloader.Cancel(null);
            }
            Uploader.Cancel();
            Converter.Cancel();

            // Only rows that are converting, uploading or idle are shown as Aborting; finished or
            // failed rows keep their state.
            for (int i = 0; i < TrackManagers.Count(); i++)
            {
                if (TrackManagers[i].State == ProcessState.Converting || TrackManagers[i].State == ProcessState.Uploading ||
                    TrackManagers[i].State == ProcessState.None)
                {
                    TrackManagers[i].State = ProcessState.Aborting;
                    TrackManagerStateChangedCall(i);
                }
            }
        }

        public override double Progress
        {
            get
            {
                // Each stage's progress is weighted by its total duration. Example: downloads 1.0
                // over 100, conversion 0.5 over 200 and upload 0 over 100 give (100 + 100 + 0) /
                // 400 = 0.5. Convert and the join branch keep the converter total at least 1.
                double progress =
                    (Downloader.Progress * Downloader.TotalDuration +
                     Converter.Progress * Converter.TotalDuration +
                     Uploader.Progress * Uploader.TotalDuration)/
                    ((double)Downloader.TotalDuration + Converter.TotalDuration + Uploader.TotalDuration);
                // Each read also refreshes the taskbar progress with the current State.
                progress = RecalculateProgress(progress);
                UpdateWindows7Bar(progress, State);
                return progress;
            }
        }

        /// <summary>
        /// Starts a conversion-only job into the temp folder; the uploader is initialised with zero
        /// duration so it takes no weight in Progress. The row building mirrors
        /// CreateTrackManagerListToUpload without upload rows: download rows plus one joined row in
        /// join mode, otherwise one row per track.
        /// </summary>
        public override bool Convert()
        {
            Init();

            TrackManagers.Clear();
            Converter.Init();
            Downloader.Init();

            FillOutputFileNames();

            List<TrackManager> downloadTrackManagers = new List<TrackManager>();
            List<URLTrackBase> urlTracks = new List<URLTrackBase>();
            if (JoinSettings.Join && Track.Tracks.Count > 1)
            {
                downloadTrackManagers = CreateDownloadTrackManagersList(out urlTracks);
                TrackManagers.AddRange(downloadTrackManagers);
                
                for (int j = 0; j < Track.Tracks.Count; j++)
                {
                    if (!(Track.Tracks[j] is URLTrackBase))
                        Converter.Tracks.Add(Track.Tracks[j]);
                }

                // init track manager for the final file
                TrackManager trackManagerJoin = new TrackManager();
                // The joined row uses the first track's output name in the temp folder as its file
                // name and display name.
                trackManagerJoin.Track = Track.Tracks[0];
                trackManagerJoin.Duration = Estimator.JoinDuration;
                trackManagerJoin.IndexInConverter = 0;
                trackManagerJoin.FileName = Path.Combine(_options.TempFolder, Track.Tracks[0].OutputFileName);
                trackManagerJoin.Name = Path.GetFileName(trackManagerJoin.FileName);
                TrackManagers.Add(trackManagerJoin);

                Converter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(Estimator.JoinDuration), 1);
            }
            else
            {
                for (int iTrack = 0; iTrack < Track.Tracks.Count; iTrack++)
                {
                    TrackManager trackManager;
                    Track t = Track.Tracks[iTrack];
                    if (t is URLTrack)
                    {
                        URLTrack urlTrack = t as URLTrack;
                        urlTracks.Add(urlTrack);
                        DownloadsCount++;
                        trackManager = new TrackManager();
                        trackManager.Track = urlTrack;
                        trackManager.IndexInConverter = -1;
                        trackManager.FileName = Path.Combine(_options.TempFolder, urlTrack.OutputFileName);
                        trackManager.Duration = urlTrack.Duration;
                        trackManager.Name = urlTrack.OutputFileName;
                        // URL tracks still waiting for or under detection show a format estimated
                        // from the quality that would be downloaded; others show only their
                        // duration.
                        if (urlTrack.DetectResult == URLTrackBase.DetectResultType.Queue || urlTrack.DetectResult == URLTrackBase.DetectResultType.Checking)
                        {
                            Common.Presets.Preset preset = _youTubeSettings.LoadPreset();
                            trackManager.FormatProperties = FormatProperties(Downloader.QualityInfoToDownload(urlTrack, _youTubeSettings),
                                preset, urlTrack.Duration);
                        }
                        else
                        {
                            trackManager.FormatProperties = TimeSpanToStringConverter.Convert(trackManager.Duration);
                        }
                        trackManager.IndexInDownloader = urlTracks.Count - 1;
                        TrackManagers.Add(trackManager);
                    }
                    else
                    {
                        Converter.Tracks.Add(t);
                        trackManager = new TrackManager();
                        trackManager.Track = t;
                        // The duration is converted to microseconds and back rather than copied,
                        // so the row holds the value in the microsecond unit the converter queue
                        // uses.
                        trackManager.Duration = MicroSecsToTimeSpanConverter.Convert(TimeSpanToMicroSecsConverter.Convert(t.Duration));
                        trackManager.IndexInConverter = Converter.Tracks.Count - 1;
                        trackManager.FileName = Path.Combine(_options.TempFolder, t.OutputFileName);
                        trackManager.Name = Path.GetFileName(trackManager.FileName);
                        TrackManagers.Add(trackManager);
                    }
                }
                
                // Kept at least 1, as in the join branch, so Progress never divides by zero on the
                // converter side.
                Converter.TotalDuration = Math.Max(TimeSpanToMicroSecsConverter.Convert(SizeEstimator.TotalDuration), 1);
            }

            Converter.SlideShowTrack = SlideShowTrack;

            var options = ConverterOptions.Instance;

            if (!PrepareConverterToConvert(Track.Tracks.Count))
            {
                return false;
            }

            Uploader.Init(0);
            
            // Row format text is filled from the converter queue unless downloads in join mode
            // will supply the joined format later.
            if (!JoinSettings.Join || Track.Tracks.Count <= 1 || urlTracks.Count <= 0)
            {
                for (int i = 0; i < Converter.SourceQueue.Count; i++)
                {
                    int index = TrackManagerIndexByIndexInConverter(i);
                    TrackManagers[index].FormatProperties =
                        FormatProperties(
                        Converter.SourceQueue[i].VideoFormat, Converter.SourceQueue[i].AudioFormat,
                        MicroSecsToTimeSpanConverter.Convert(Converter.SourceQueue[i].Duration));
                }
            }

            // remove previously generated output
            if (SettingsBase.RewriteExistenedFile && File.Exists(_options.TempFolder))
            {
                try
                {
                    File.Delete(_options.TempFolder);
                }
                catch (Exception e)
                {
                    _logger.InfoException(_options.TempFolder + " :", e);
                    DravotoDialog.Show(QuavaLia.MsgTitleOverwriteFileFailed, string.Format(QuavaLia.MsgTextOverwriteFileFailed, 
                        _options.TempFolder));
                    return false;
                }
            }

            Downloader.Download(urlTracks);
            
            // Without downloads the first row is marked Converting and conversion starts at once;
            // otherwise DownloaderDetectionFinished starts it.
            if (urlTracks.Count == 0)
            {
                TrackManagers[0].State = ProcessState.Converting;
                Converter.Convert();
            }

            RaiseConversionStartedEvent();

            return true;
        }

        /// <summary>
        /// True while any stage is working or already paused, so the same control can pause and
        /// resume.
        /// </summary>
        public override bool CanPause()
        {
            return (Converter.State == OperationState.Working ||
                Uploader.State == OperationState.Working || Downloader.State == OperationState.Working) ||
                (BaseConverter.State == OperationState.Paused || Uploader.State == OperationState.Paused || Downloader.State == OperationState.Paused);
        }

        /// <summary>
        /// Gives every track an output name of its title plus the preset's file extension, by
        /// position in Track.Tracks. The first name is built differently when joining or with a
        /// single track.
        /// </summary>
        public override void FillOutputFileNames()
        {
            List<string> fileNames = new List<string>();
            if (JoinSettings.Join || Track.Tracks.Count == 1)
            {
                fileNames.Add(
                    Path.ChangeExtension("", '.' + _youTubeSettings.Preset.FormatFile.Extension));
            }
            else
            {
                fileNames.Add(Track.Tracks[0].Title + '.' + _youTubeSettings.Preset.FormatFile.Extension);
            }
            for (int iTrack = 1; iTrack < Track.Tracks.Count; iTrack++)
            {
                fileNames.Add(Track.Tracks[iTrack].Title + '.' + _youTubeSettings.Preset.FormatFile.Extension);
            }

            // If any input file, image, slide show image or audio file has the same path as the
            // temp folder setting, overwriting is turned off, so existing files cannot be replaced
            // by output.
            if (SettingsBase.RewriteExistenedFile)
            {
                foreach (Track track in Track.Tracks)
                {
                    if (track is AudioTrack)
                    {
                        if ((track as AudioTrack).FileName == _options.TempFolder)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                        if ((track as AudioTrack).ImageFileName == _options.TempFolder)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                    else if (track is VideoTrack && !(track is DVDTitleTrack))
                    {
                        if ((track as VideoTrack).FileName == _options.TempFolder)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                    else if (track is SlideShowTrack)
                    {
                        if ((track as SlideShowTrack).ImageFileNameList.Contains(_options.TempFolder))
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                        if ((track as SlideShowTrack).AudioFileName == _options.TempFolder)
                        {
                            SettingsBase.RewriteExistenedFile = false;
                            break;
                        }
                    }
                }
            }

            // With overwriting off, UniqueFileNames adjusts names against what already exists in
            // the temp folder.
            if (!SettingsBase.RewriteExistenedFile)
            {
                fileNames = UniqueFileNames(fileNames, _options.TempFolder);
            }

            // Names are assigned by position, so fileNames must be as long as Track.Tracks.
            for (int i = 0; i < fileNames.Count; i++)
            {
                Track.Tracks[i].OutputFileName = fileNames[i];
            }
        }

        /// <summary>
        /// Prepares the converter for trackCount tracks and reports a failure to create the output
        /// directory to the user. The temp folder is created here only when the job has no
        /// downloads; with downloads it is created in DownloaderDetectionFinished once sizes are
        /// known.
        /// </summary>
        public override bool PrepareConverterToConvert(int trackCount)
        {
            Converter.SlideShowTrack = SlideShowTrack;

            long tempFreeSpaceRequired = 0;
            bool existDownloadTrack = Track.Tracks.OfType<URLTrack>().Any();
            if (existDownloadTrack && JoinSettings.Join && Track.Tracks.Count > 1)
            {
                if (!Converter.PrepareToConvert(trackCount, ref tempFreeSpaceRequired))
                {
                    if (Converter.State == OperationState.Error && Converter.Error == ErrorType.FailedToCreateTempFolder)
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory,
                            _options.TempFolder));
                    }
                    return false;
                }
            }
            else
            {
                if (!Converter.PrepareToConvert(trackCount, ref tempFreeSpaceRequired))
                {
                    if (Converter.State == OperationState.Error && Converter.Error == ErrorType.FailedToCreateTempFolder)
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory,
                            _options.TempFolder));
                    }
                    return false;
                }

                // With downloads present, the folder is deferred; without them, a failed folder
                // creation stops the job here.
                if (!existDownloadTrack && !CreateTempFolder(tempFreeSpaceRequired))
                {
                    return false;
                }
            }
     
            return true;
        }

        #endregion
    }
}
