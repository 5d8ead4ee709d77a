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
        /// A source per track (the manager's conversion row, source 0's, follows them all): its stream in the disc folder,
        /// in the formats the dialog's calculation gave the track, else the preset's for the track's own.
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
                    Duration = TimeSpanToMicroSecsConverter.Convert(Tracks[i].Duration),
                    OutputPath = Path.Combine(OutputFolder, i.ToString("00000") + ".m2ts"),
                    FormatFile = new FormatFile { FormatBSTR = preset.FormatFile.Format },
                    VideoFormat = Tracks[i].OutputVideoFormat ?? OutputPropertiesCalcBase.OutputFormatVideo(preset, Tracks[i].VideoFormat),
                    AudioFormat = Tracks[i].OutputAudioFormat ?? OutputPropertiesCalcBase.OutputFormatAudio(preset, Tracks[i].AudioFormat)
                };
                TotalDuration += source.Duration;
                _sizeInBytes += SettingsBase.FileSize(source.AudioFormat, source.VideoFormat?.Bitrate ?? 0, Tracks[i].Duration);
                SourceQueue.Add(source);
            }
            TrackCount = Tracks.Count;
            return _sizeInBytes;
        }
    }
}
