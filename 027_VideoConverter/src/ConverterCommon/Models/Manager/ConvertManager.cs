using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Common.DravotoDialogs;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.ConversionRatio;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using WelroTo;

namespace ConverterCommon.Models.Manager
{
    /// <summary>
    /// Runs a conversion to a file format: a row per track, the converter over the engine, and the
    /// rows kept in step with the converter's sources.
    /// </summary>
    public class ConvertManager : ProcessManagerBase
    {
        protected readonly IConversionRatioUpdater _conversionRatioUpdater;
        protected readonly IDravotoDialogShower _dravotoDialogShower;
        protected readonly bool _isBusiness;

        public ConvertManager(FormatSettings settings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager,
            LogoJoiner logoJoiner, WatermarkService watermarkService, IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings,
            bool isBusiness, IConversionRatioUpdater conversionRatioUpdater, IDravotoDialogShower dravotoDialogShower, DownloaderBase downloader = null)
            : base(settings, options, downloader)
        {
            FormatSettings = settings;
            _tempFolderManager = tempFolderManager;
            _environmentProvider = environmentProvider;
            _applicationSettings = applicationSettings;
            _isBusiness = isBusiness;
            _conversionRatioUpdater = conversionRatioUpdater;
            _dravotoDialogShower = dravotoDialogShower;
            SetConverter(new FormatConverter(settings, options, needToAddBranding, tempFolderManager, logoJoiner, watermarkService,
                environmentProvider, applicationSettings, isBusiness));
        }

        public FormatConverter Converter { get; protected set; }

        public FormatSettings FormatSettings { get; private set; }

        /// <summary>
        /// The job's state follows its converter's once it runs; a cancelled job ends once its downloads have stopped.
        /// </summary>
        public override ProcessState State
        {
            get
            {
                switch (Converter?.State)
                {
                    case OperationState.Running:
                        return ProcessState.Converting;
                    case OperationState.Paused:
                        return ProcessState.Paused;
                    case OperationState.Cancelling:
                        return ProcessState.Cancelling;
                    case OperationState.Cancelled:
                        return Downloader?.State == OperationState.Cancelling ? ProcessState.Cancelling : ProcessState.Cancelled;
                    case OperationState.Finished:
                        return ProcessState.Finished;
                    case OperationState.Error:
                        return ProcessState.Error;
                    default:
                        return base.State;
                }
            }
            set { base.State = value; }
        }

        public override double Progress
        {
            get { return RecalculateProgress(Converter.Progress); }
        }

        /// <summary>
        /// The converter of the format (a subclass's own, e.g. HTML5's), its sources tied to the rows.
        /// </summary>
        protected void SetConverter(FormatConverter converter)
        {
            if (Converter != null)
            {
                Converter.StateChanged -= ConvertTrackStateChangedHandler;
                Converter.PercentChanged -= ConvertTrackPercentChangedHandler;
                Converter.ConvertFinished -= ConvertTrackManageFinishedHandler;
                Converter.Dispose();
            }
            BaseConverter = Converter = converter;
            Converter.StateChanged += ConvertTrackStateChangedHandler;
            Converter.PercentChanged += ConvertTrackPercentChangedHandler;
            Converter.ConvertFinished += ConvertTrackManageFinishedHandler;
        }

        public void UpdateSettings(FormatSettings settings)
        {
            FormatSettings = settings;
            Converter.FormatSettings = settings;
        }

        /// <summary>
        /// The output name of each track: the chosen file name when joining or for a single track,
        /// else the track's title, with the preset's extension; unless existing files are overwritten,
        /// a name already in the output folder or repeated gets a number.
        /// </summary>
        public override void FillOutputFileNames()
        {
            string extension = "." + FormatSettings.Preset.FormatFile.Extension;
            var fileNames = new List<string>();
            for (int i = 0; i < Track.Tracks.Count; i++)
            {
                string name = (i == 0 && (JoinSettings.Join || Track.Tracks.Count == 1) && !string.IsNullOrEmpty(FormatSettings.OutputFileName))
                    ? Path.ChangeExtension(FormatSettings.OutputFileName, extension)
                    : Track.Tracks[i].Title + extension;
                ConverterBase.ContainsUnwantedSymbols(ref name);
                fileNames.Add(name);
            }
            if (SettingsBase.RewriteExistenedFile == false)
                fileNames = UniqueFileNames(fileNames, FormatSettings.OutputDirectory);
            for (int i = 0; i < fileNames.Count; i++)
                Track.Tracks[i].OutputFileName = fileNames[i];
        }

        /// <summary>
        /// Starts converting the program's tracks, the web tracks once each is downloaded (a join that holds them once the
        /// last is: each of its rows follows the join and shows its output); false (nothing started) when there are none,
        /// or the output folder (a message says so) or temp folder can't be made.
        /// </summary>
        public override bool Convert()
        {
            Init();
            if (Track.Tracks.Count == 0)
                return false;
            FillOutputFileNames();
            Converter.Init();
            Converter.Tracks.Clear();
            Converter.Tracks.AddRange(Track.Tracks.Where(t => !(t is URLTrackBase)));
            if (!Converter.PrepareToConvert(Track.Tracks.Count))
            {
                if (Converter.State == OperationState.Error && Converter.Error == ErrorType.CanNotCreateOutputDirectory)
                    _dravotoDialogShower.Show(QuavaLia.MsgTitleConversionError, string.Format(QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, FormatSettings.OutputDirectory));
                return false;
            }
            double sizeInBytes = Converter.CreateSourceQueue();
            if (!CreateTempFolder((long)sizeInBytes))
                return false;
            for (int i = 0; i < Converter.SourceQueue.Count; i++)
            {
                ConvertSource source = Converter.SourceQueue[i];
                TrackManagers.Add(new TrackManager
                {
                    Track = source.Track,
                    Name = source.Name,
                    FileName = source.OutputPath,
                    Duration = MicroSecsToTimeSpanConverter.Convert(source.Duration),
                    IndexInConverter = i,
                    State = ProcessState.Waiting,
                    FormatProperties = FormatProperties(source.VideoFormat, source.AudioFormat, MicroSecsToTimeSpanConverter.Convert(source.Duration))
                });
            }
            List<URLTrackBase> urlTracks = Track.Tracks.OfType<URLTrackBase>().ToList();
            bool joinWithDownloads = Converter.IsJoined && urlTracks.Count > 0;
            string joinPath = joinWithDownloads ? Path.Combine(FormatSettings.OutputDirectory ?? string.Empty, Track.Tracks[0].OutputFileName ?? string.Empty) : null;
            if (joinWithDownloads)
                foreach (Track track in Converter.Tracks)
                    TrackManagers.Add(new TrackManager
                    {
                        Track = track,
                        Name = track.Title,
                        FileName = joinPath,
                        Duration = track.Duration,
                        IndexInConverter = 0,
                        State = ProcessState.Waiting
                    });
            for (int i = 0; i < urlTracks.Count; i++)
            {
                TrackManagers.Add(new TrackManager
                {
                    Track = urlTracks[i],
                    Name = urlTracks[i].Title,
                    FileName = joinWithDownloads ? joinPath : Path.Combine(FormatSettings.OutputDirectory ?? string.Empty, urlTracks[i].OutputFileName),
                    Duration = urlTracks[i].Duration,
                    IndexInDownloader = i,
                    State = ProcessState.WaitingDownload
                });
            }
            State = ProcessState.Converting;
            if (urlTracks.Count > 0)
            {
                Downloader.Init();
                Downloader.Download(urlTracks);
            }
            Converter.Convert();
            RaiseConversionStartedEvent();
            return true;
        }

        public override bool CreateTempFolder(long sizeInBytes)
        {
            return _tempFolderManager == null || _tempFolderManager.CreateTempFolder(sizeInBytes) != null;
        }

        public override bool CanPause()
        {
            return Converter.CanPause;
        }

        public override void Pause()
        {
            Converter.Pause();
        }

        public override void Resume()
        {
            Converter.Resume();
        }

        /// <summary>
        /// Stops the downloads and the conversion; the rows still waiting (a join's, before its one source exists) end cancelled.
        /// </summary>
        public override void Cancel()
        {
            Downloader?.Cancel();
            Converter.Cancel();
            for (int i = 0; i < TrackManagers.Count; i++)
            {
                if (TrackManagers[i].State != ProcessState.Waiting)
                    continue;
                TrackManagers[i].State = ProcessState.Cancelled;
                TrackManagerStateChangedCall(i);
            }
        }

        /// <summary>
        /// The rows of the source (each of a join's) follow its state.
        /// </summary>
        public override void ConvertTrackStateChangedHandler(int sourceIndex)
        {
            foreach (int index in TrackManagerIndexesOfSource(sourceIndex))
                ConvertTrackStateChangedHandler(TrackManagers[index], Converter.SourceQueue[sourceIndex], index);
        }

        private void ConvertTrackStateChangedHandler(TrackManager row, ConvertSource source, int index)
        {
            switch (source.State)
            {
                case OperationState.Running:
                    row.State = ProcessState.CurrentConverting;
                    break;
                case OperationState.Paused:
                    row.State = ProcessState.Paused;
                    break;
                case OperationState.Finished:
                    row.State = ProcessState.Finished;
                    row.Percent = 100;
                    break;
                case OperationState.Error:
                    row.State = ProcessState.ErrorConversion;
                    break;
                case OperationState.Cancelled:
                    row.State = ProcessState.Cancelled;
                    break;
            }
            TrackManagerStateChangedCall(index);
        }

        public override void ConvertTrackPercentChangedHandler(int sourceIndex)
        {
            foreach (int index in TrackManagerIndexesOfSource(sourceIndex))
            {
                TrackManagers[index].Percent = Converter.SourceQueue[sourceIndex].Percent;
                TrackManagerPercentChangedCall(index);
            }
        }

        /// <summary>
        /// The rows that follow the source: its track's, or every row of a join.
        /// </summary>
        private List<int> TrackManagerIndexesOfSource(int sourceIndex)
        {
            return Enumerable.Range(0, TrackManagers.Count).Where(i => TrackManagers[i].IndexInConverter == sourceIndex).ToList();
        }

        /// <summary>
        /// The downloads are measured: each web track still to download gets its file in the temp folder, under its
        /// output name with the downloaded format's extension.
        /// </summary>
        public override void DownloaderDetectionFinished(object sizeInBytesObj)
        {
            for (int i = 0; i < Downloader.Tracks.Count; i++)
            {
                if (Downloader.DownloadSourceQueue[i].State == OperationState.Error)
                    continue;
                string fileName = Path.GetFileNameWithoutExtension(Downloader.Tracks[i].OutputFileName) + "." + Downloader.DownloadSourceQueue[i].QualityInfo.Extension;
                ConverterBase.ContainsUnwantedSymbols(ref fileName);
                Downloader.Tracks[i].FileName = Path.Combine(_options.TempFolder, fileName);
            }
        }

        /// <summary>
        /// The row of a web track follows its download; a failed download ends its row and the converter no longer
        /// waits for the track (a join fails with it: the job is cancelled).
        /// </summary>
        public override void DownloadTrackStateChangedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            int index = TrackManagerIndexByIndexInDownloader(sourceIndex);
            DownloadSource source = Downloader.DownloadSourceQueue[sourceIndex];
            switch (source.State)
            {
                case OperationState.Running:
                    TrackManagers[index].State = ProcessState.Downloading;
                    break;
                case OperationState.Paused:
                    TrackManagers[index].State = ProcessState.Paused;
                    break;
                case OperationState.Error:
                    TrackManagers[index].State = ProcessState.ErrorDownload;
                    if (Converter.IsJoined)
                        Cancel();
                    else
                        Converter.TrackCount--;
                    break;
                case OperationState.Cancelled:
                    TrackManagers[index].State = ProcessState.Cancelled;
                    break;
            }
            TrackManagers[index].Percent = source.Percent;
            TrackManagerStateChangedCall(index);
            if (source.State == OperationState.Error)
                MoveFinishedTrack(index);
        }

        /// <summary>
        /// A downloaded web track joins the conversion; its row then follows the converter (a join's one source). A join
        /// fails with a track it can't open: the job is cancelled.
        /// </summary>
        public override void DownloadTrackManageFinishedHandler(object sourceIndexObj)
        {
            int sourceIndex = (int)sourceIndexObj;
            DownloadSource source = Downloader.DownloadSourceQueue[sourceIndex];
            if (source.State != OperationState.Finished)
                return;
            TrackManager row = TrackManagers[TrackManagerIndexByIndexInDownloader(sourceIndex)];
            row.IndexInConverter = Converter.IsJoined ? 0 : Converter.SourceQueue.Count;
            row.State = ProcessState.Waiting;
            long sizeInBytes;
            if (!Converter.AddURLTrack(source.Track, Track.Tracks.IndexOf(source.Track), out sizeInBytes) && Converter.IsJoined)
                Cancel();
        }

        /// <summary>
        /// A source ended: its row is updated and moved below the running ones.
        /// </summary>
        public override void ConvertTrackManageFinishedHandler(int sourceIndex)
        {
            ConvertTrackStateChangedHandler(sourceIndex);
            MoveFinishedTrack(TrackManagerIndexByIndexInConverter(sourceIndex));
        }
    }
}
