using System;
using System.IO;
using Common;
using Common.Presets;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using VideoConverter.Models.ConvertSettings;
using WelroTo;

namespace VideoConverter.Models.Converter
{
    /// <summary>
    /// Converts the Blu-ray job with the BD preset into the disc folder (DiscName in the output directory when the folder is
    /// saved, else in the job's temp folder, where the burner takes it); SizeInBytes is the estimate the disc checks compare
    /// with the disc.
    /// </summary>
    public class BDConverter : ConverterBase
    {
        private readonly BDSettings _BDSettings;
        private BDWriter.BDStructureManager _bdStructure;
        private string _tempDiscFolder;

        public BDConverter(BDSettings settings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager,
            LogoJoiner logoJoiner, WatermarkService watermarkService, IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings)
            : base(settings, options, needToAddBranding, tempFolderManager, logoJoiner, watermarkService, environmentProvider, applicationSettings)
        {
            _BDSettings = settings;
        }

        public long SizeInBytes
        {
            get { return (long)_sizeInBytes; }
        }

        /// <summary>
        /// A disc to burn or to image is built in the job's temp folder, which is made once the job's size is known: it has
        /// a folder from Convert on.
        /// </summary>
        public override string OutputFolder
        {
            get
            {
                return _BDSettings.BurnAction == BurnActionEnum.SaveFolder
                    ? Path.Combine(_BDSettings.OutputDirectory, _BDSettings.DiscName ?? string.Empty) : _tempDiscFolder;
            }
        }

        /// <summary>
        /// While the stream is remuxed into the disc folder the source is still running.
        /// </summary>
        public override int ConvertProgress
        {
            get { return _bdStructure == null ? base.ConvertProgress : _bdStructure.getProgress(); }
        }

        /// <summary>
        /// The engine's stream is remuxed into the Blu-ray folder (OutputFolder/BDMV, the source's clip numbered by its
        /// place in the queue) before the source is done; the stream is then removed and the source's output is the clip.
        /// </summary>
        public override void HandleFinishedConversion()
        {
            ConvertSource current = SourceQueue[CurrentTrackIndex];
            if (_bdStructure == null && File.Exists(current.OutputPath))
            {
                _bdStructure = new BDWriter.BDStructureManager(current.OutputPath, null, CurrentTrackIndex, OutputFolder,
                    (int)Math.Round(current.VideoFormat?.FrameRate ?? 0), (uint)(current.Duration / 1000000));
                return;
            }
            if (_bdStructure != null)
            {
                bool authored = _bdStructure.getError() == BDWriter.BDState.FM_OK;
                _bdStructure = null;
                File.Delete(current.OutputPath);
                if (authored)
                    current.OutputPath = Path.Combine(OutputFolder, "BDMV", "STREAM", CurrentTrackIndex.ToString("00000") + ".m2ts");
            }
            base.HandleFinishedConversion();
        }

        public Preset LoadPreset()
        {
            return _BDSettings.LoadPreset();
        }

        /// <summary>
        /// A source per track (the manager's conversion row, source 0's, follows them all).
        /// </summary>
        public override double CreateSourceQueue()
        {
            SourceQueue.Clear();
            _sizeInBytes = 0;
            TotalDuration = 0;
            Preset preset = LoadPreset();
            for (int i = 0; i < Tracks.Count; i++)
            {
                var source = new ConvertSource
                {
                    Track = Tracks[i],
                    Name = Tracks[i].Title,
                    State = OperationState.Wait,
                    Duration = TimeSpanToMicroSecsConverter.Convert(Tracks[i].Duration)
                };
                SourceQueue.Add(source);
                FillSource(source, preset);
            }
            return _sizeInBytes;
        }

        /// <summary>
        /// A downloaded track joins the disc as a file track does, at its place in the user's list: the last expected track
        /// puts the sources in the list's order (a clip is numbered by its place) and starts the conversion. One that can't be
        /// opened fails the disc (false).
        /// </summary>
        public override bool AddURLTrack(URLTrackBase track, int positionInJoin, out long sizeInBytes)
        {
            if (!base.AddURLTrack(track, positionInJoin, out sizeInBytes))
            {
                FailDisc(SourceQueue.Count - 1);
                return false;
            }
            sizeInBytes = FillSource(SourceQueue[SourceQueue.Count - 1], LoadPreset());
            if (KeepPositionUntilLastTrack(track, positionInJoin))
            {
                SourceQueue.Sort((a, b) => Tracks.IndexOf(a.Track).CompareTo(Tracks.IndexOf(b.Track)));
                Convert();
            }
            return true;
        }

        public override void Init()
        {
            _tempDiscFolder = null;
            base.Init();
        }

        /// <summary>
        /// Waits (the job stays Waiting) until the last expected track (a download) has come; that track starts it.
        /// </summary>
        public override void Convert()
        {
            if (Tracks.Count != TrackCount)
                return;
            if (_BDSettings.BurnAction != BurnActionEnum.SaveFolder)
            {
                _tempDiscFolder = Path.Combine(_options.TempFolder, _BDSettings.DiscName ?? string.Empty);
                Directory.CreateDirectory(_tempDiscFolder);
            }
            base.Convert();
        }

        /// <summary>
        /// The source's stream goes in the disc folder, numbered by its place in the queue.
        /// </summary>
        public override void ConvertTrack()
        {
            SourceQueue[CurrentTrackIndex].OutputPath = Path.Combine(OutputFolder, CurrentTrackIndex.ToString("00000") + ".m2ts");
            base.ConvertTrack();
        }

        /// <summary>
        /// The source's formats: the ones the dialog's calculation gave its track, else the preset's for the track's own;
        /// its estimated size, added to the job's.
        /// </summary>
        private long FillSource(ConvertSource source, Preset preset)
        {
            Track track = source.Track;
            source.FormatFile = new FormatFile { FormatBSTR = preset.FormatFile.Format };
            source.VideoFormat = track.OutputVideoFormat ?? OutputPropertiesCalcBase.OutputFormatVideo(preset, track.VideoFormat);
            source.AudioFormat = track.OutputAudioFormat ?? OutputPropertiesCalcBase.OutputFormatAudio(preset, track.AudioFormat);
            long size = SettingsBase.FileSize(source.AudioFormat, source.VideoFormat?.Bitrate ?? 0, track.Duration);
            TotalDuration += source.Duration;
            _sizeInBytes += size;
            return size;
        }
    }
}
