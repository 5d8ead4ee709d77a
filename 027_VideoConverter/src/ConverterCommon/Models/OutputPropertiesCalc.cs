using System.Collections.Generic;
using Common.Presets;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using WelroTo;

namespace ConverterCommon.Models
{
    /// <summary>
    /// A format dialog's calculation: the output formats the chosen preset gives each track (the video bitrate
    /// scaled by the size limit's factor), their description and the output size.
    /// </summary>
    public class OutputPropertiesCalc : OutputPropertiesCalcBase
    {
        private readonly FormatSettings _settings;
        private readonly SizeEstimator _sizeEstimator;

        public OutputPropertiesCalc(FormatSettings settings, List<Track> tracks, IOptions options, SizeEstimator sizeEstimator)
            : base(settings, tracks, options.UseCUDA)
        {
            _settings = settings;
            _sizeEstimator = sizeEstimator;
        }

        /// <summary>
        /// Bytes of the outputs at the preset's own bitrates.
        /// </summary>
        public long AutoSizeInBytes { get; private set; }

        /// <summary>
        /// Bytes of the outputs with the size limit applied.
        /// </summary>
        public long SizeInBytes { get; private set; }

        public void Init()
        {
            _userCancel = false;
            ClearOutputProperties();
        }

        /// <summary>
        /// Calculates the outputs of the chosen preset; with setTrackFormats the tracks take them, so the conversion uses them.
        /// fileSizeWasChanged tells whether the output size changed.
        /// </summary>
        public void CalculateProperties(bool setTrackFormats, ref bool fileSizeWasChanged)
        {
            Preset preset = _settings.Preset;
            long autoSize = 0, size = 0;
            FormatCodecVideo firstVideo = null;
            FormatCodecAudio firstAudio = null;
            foreach (Track track in _tracks)
            {
                FormatCodecVideo video = OutputFormatVideo(preset, track.VideoFormat);
                FormatCodecAudio audio = OutputFormatAudio(preset, track.AudioFormat);
                autoSize += _sizeEstimator.FileSize(audio, video.Bitrate, track.Duration);
                video.Bitrate = (int)(video.Bitrate * FormatSettings.CorrectnessFileSizeFactor);
                size += _sizeEstimator.FileSize(audio, video.Bitrate, track.Duration);
                if (setTrackFormats)
                {
                    track.OutputVideoFormat = video;
                    track.OutputAudioFormat = audio;
                }
                firstVideo = firstVideo ?? video;
                firstAudio = firstAudio ?? audio;
            }
            fileSizeWasChanged = size != SizeInBytes;
            AutoSizeInBytes = autoSize;
            SizeInBytes = size;
            VideoProperties = VideoPropsString(firstVideo, VideoPropType.All);
            AudioProperties = firstAudio == null ? Common.QuavaLia.NoAudio : AudioPropsString(firstAudio, AudioPropType.All);
            PropertiesString = VideoProperties + " — " + AudioProperties;
            CalculationFinished?.Invoke();
        }
    }
}
