using System;
using System.IO;
using Common;
using Common.Presets;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services.Watermark;
using WelroTo;

namespace VideoConverter.Models.Converter
{
    /// <summary>
    /// Converts the Blu-ray job with the BD preset into the disc folder (DiscName in the output directory);
    /// SizeInBytes is the estimate the disc checks compare with the disc.
    /// </summary>
    public class BDConverter : ConverterBase
    {
        private readonly BDSettings _BDSettings;
        private BDWriter.BDStructureManager _bdStructure;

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

        public override string OutputFolder
        {
            get { return Path.Combine(_BDSettings.OutputDirectory, _BDSettings.DiscName ?? string.Empty); }
        }

        /// <summary>
        /// While the stream is remuxed into the disc folder the source is still running.
        /// </summary>
        public override int ConvertProgress
        {
            get { return _bdStructure == null ? base.ConvertProgress : _bdStructure.getProgress(); }
        }

        /// <summary>
        /// The engine's stream is remuxed into the Blu-ray folder (OutputFolder/BDMV) before the source is done;
        /// the stream is then removed and the source's output is the folder's clip.
        /// </summary>
        public override void HandleFinishedConversion()
        {
            ConvertSource current = SourceQueue[CurrentTrackIndex];
            if (_bdStructure == null && File.Exists(current.OutputPath))
            {
                _bdStructure = new BDWriter.BDStructureManager(current.OutputPath, null, 0, OutputFolder,
                    (int)Math.Round(current.VideoFormat?.FrameRate ?? 0), (uint)(current.Duration / 1000000));
                return;
            }
            if (_bdStructure != null)
            {
                bool authored = _bdStructure.getError() == BDWriter.BDState.FM_OK;
                _bdStructure = null;
                File.Delete(current.OutputPath);
                if (authored)
                    current.OutputPath = Path.Combine(OutputFolder, "BDMV", "STREAM", "00000.m2ts");
            }
            base.HandleFinishedConversion();
        }

        public Preset LoadPreset()
        {
            return _BDSettings.LoadPreset();
        }

        /// <summary>
        /// The disc is one source (the manager's conversion row is source 0): the tracks' titles in the disc
        /// folder, sized and timed as all tracks together.
        /// </summary>
        public override double CreateSourceQueue()
        {
            SourceQueue.Clear();
            _sizeInBytes = 0;
            TotalDuration = 0;
            if (Tracks.Count == 0)
                return 0;
            Preset preset = LoadPreset();
            var source = new ConvertSource
            {
                Track = Tracks[0],
                Name = _BDSettings.DiscName,
                State = OperationState.Wait,
                OutputPath = Path.Combine(OutputFolder, (_BDSettings.DiscName ?? string.Empty) + ".m2ts"),
                FormatFile = new FormatFile { FormatBSTR = preset.FormatFile.Format },
                VideoFormat = OutputPropertiesCalcBase.OutputFormatVideo(preset, Tracks[0].VideoFormat),
                AudioFormat = OutputPropertiesCalcBase.OutputFormatAudio(preset, Tracks[0].AudioFormat)
            };
            foreach (var track in Tracks)
            {
                TotalDuration += TimeSpanToMicroSecsConverter.Convert(track.Duration);
                _sizeInBytes += SettingsBase.FileSize(source.AudioFormat, source.VideoFormat?.Bitrate ?? 0, track.Duration);
            }
            source.Duration = TotalDuration;
            SourceQueue.Add(source);
            TrackCount = Tracks.Count;
            return _sizeInBytes;
        }
    }
}
