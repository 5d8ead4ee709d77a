using System;
using System.IO;
using System.Linq;
using Common;
using Common.Presets;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using ConverterCommon.Tools;
using FMMediaSourceLib;
using WelroTo;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Converts each track to the chosen preset of a file format, one output per track (one for a join).
    /// </summary>
    public class FormatConverter : ConverterBase
    {
        protected readonly bool _isBusiness;

        public FormatConverter(FormatSettings settings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager,
            LogoJoiner logoJoiner, WatermarkService watermarkService, IEnvironmentProvider environmentProvider = null,
            ApplicationSettings applicationSettings = null, bool isBusiness = false)
            : base(settings, options, needToAddBranding, tempFolderManager, logoJoiner, watermarkService, environmentProvider, applicationSettings)
        {
            FormatSettings = settings;
            _isBusiness = isBusiness;
        }

        public FormatSettings FormatSettings { get; set; }

        /// <summary>
        /// Where the outputs go; the free space is checked there.
        /// </summary>
        public override string OutputFolder
        {
            get { return FormatSettings.OutputDirectory; }
        }

        /// <summary>
        /// The codec options of the settings' preset (its codec profile); none for a preset without one.
        /// </summary>
        public virtual VideoCodecPreset LoadCodecPreset(FormatSettings settings)
        {
            return base.LoadCodecPreset();
        }

        /// <summary>
        /// The single source of a join: all tracks' duration, with the formats of the track
        /// TrackIndexForJoin picks; returns its estimated size in bytes.
        /// </summary>
        public override double CreateJoinSource(ConvertSource source)
        {
            source.Duration = Estimator.JoinDuration.Convert();
            FormatCodecVideo videoFormat;
            FormatCodecAudio audioFormat;
            source.Track = Tracks[TrackIndexForJoin(out videoFormat, out audioFormat)];
            return FillFormats(LoadPreset(), LoadCodecPreset(FormatSettings), source);
        }

        /// <summary>
        /// The track whose formats a join takes: the one with the largest picture (the first if none
        /// has video).
        /// </summary>
        public int TrackIndexForJoin(out FormatCodecVideo videoFormat, out FormatCodecAudio audioFormat)
        {
            int index = 0;
            for (int i = 1; i < Tracks.Count; i++)
            {
                FormatCodecVideo video = Tracks[i].VideoFormat;
                FormatCodecVideo best = Tracks[index].VideoFormat;
                if (video != null && (best == null || video.Width * video.Height > best.Width * best.Height))
                    index = i;
            }
            videoFormat = Tracks.Count > 0 ? Tracks[index].VideoFormat : null;
            audioFormat = Tracks.Count > 0 ? Tracks[index].AudioFormat : null;
            return index;
        }

        /// <summary>
        /// Only FLV and SWF outputs get an HTML page, sized to the output video.
        /// </summary>
        protected virtual void CreateHtmlIfNecessary()
        {
            if (FormatSettings.Format != "FLV" && FormatSettings.Format != "SWF")
                return;
            foreach (ConvertSource source in SourceQueue.Where(s => s.State == OperationState.Finished))
            {
                var embedFlashGenerator = new EmbedFlashGenerator(source.OutputPath);
                embedFlashGenerator.VideoWidth = source.VideoFormat.Width;
                embedFlashGenerator.VideoHeight = source.VideoFormat.Height;
                embedFlashGenerator.EditHtml(FormatSettings.Format);
            }
        }

        /// <summary>
        /// Once the last source has finished, the outputs' pages are written.
        /// </summary>
        public override void StartNextConversion()
        {
            base.StartNextConversion();
            if (State == OperationState.Finished)
                CreateHtmlIfNecessary();
        }

        public virtual Preset LoadPreset()
        {
            return FormatSettings.LoadPreset();
        }

        /// <summary>
        /// One waiting source per track, written to the output folder under the track's output
        /// name; a join of all tracks is one source, under the first track's output name (a join
        /// that holds downloads is queued by AddURLTrack, after the last). Returns the estimated
        /// size of the outputs in bytes.
        /// </summary>
        public override double CreateSourceQueue()
        {
            SourceQueue.Clear();
            _sizeInBytes = 0;
            TotalDuration = 0;
            if (IsJoin)
            {
                string name = Tracks[0].OutputFileName ?? string.Empty;
                var join = new ConvertSource { Name = name, State = OperationState.Wait, OutputPath = Path.Combine(FormatSettings.OutputDirectory ?? string.Empty, name) };
                _sizeInBytes = CreateJoinSource(join);
                TotalDuration = join.Duration;
                SourceQueue.Add(join);
                return _sizeInBytes;
            }
            if (IsJoined)
                return _sizeInBytes;
            Preset preset = LoadPreset();
            foreach (var track in Tracks)
            {
                var source = new ConvertSource
                {
                    Track = track,
                    Duration = TimeSpanToMicroSecsConverter.Convert(track.Duration),
                    Name = track.Title,
                    State = OperationState.Wait,
                    OutputPath = Path.Combine(FormatSettings.OutputDirectory ?? string.Empty, track.OutputFileName ?? track.Title ?? string.Empty)
                };
                ContainsUnwantedSymbols(ref source.Name);
                _sizeInBytes += FillFormats(preset, LoadCodecPreset(FormatSettings), source);
                TotalDuration += source.Duration;
                SourceQueue.Add(source);
            }
            return _sizeInBytes;
        }

        /// <summary>
        /// The job's tracks are joined into one output (the join box is ticked and there is more than one).
        /// </summary>
        public bool IsJoined
        {
            get { return JoinSettings.Join && TrackCount > 1; }
        }

        /// <summary>
        /// The tracks, the downloads among them once all have come, are joined into one output.
        /// </summary>
        private bool IsJoin
        {
            get { return IsJoined && Tracks.Count == TrackCount; }
        }

        /// <summary>
        /// The join's source is all tracks one after another, at its output frame.
        /// </summary>
        protected override MediaSource OpenSource(ConvertSource convertSource)
        {
            if (!IsJoin || SourceQueue.Count != 1)
                return base.OpenSource(convertSource);
            PrepareMediaSources();
            return CreateJoin(convertSource.VideoFormat, 0, Tracks.Count - 1);
        }

        /// <summary>
        /// A downloaded track joins the job as a file does: written to the output folder under its output name, in the
        /// preset's formats. In a join it keeps its place in the user's list, one that can't be opened fails the join (its
        /// source stays, in error), and the one join source is queued once the last has come.
        /// </summary>
        public override bool AddURLTrack(URLTrackBase track, int positionInJoin, out long sizeInBytes)
        {
            bool opened = base.AddURLTrack(track, positionInJoin, out sizeInBytes);
            ConvertSource source = SourceQueue[SourceQueue.Count - 1];
            if (IsJoined)
            {
                if (!opened)
                {
                    State = OperationState.Error;
                    return false;
                }
                SourceQueue.Remove(source);
                if (KeepPositionUntilLastTrack(track, positionInJoin))
                    sizeInBytes = (long)CreateSourceQueue();
                return true;
            }
            source.OutputPath = Path.Combine(FormatSettings.OutputDirectory ?? string.Empty, track.OutputFileName ?? track.Title ?? string.Empty);
            sizeInBytes = (long)FillFormats(LoadPreset(), LoadCodecPreset(FormatSettings), source);
            _sizeInBytes += sizeInBytes;
            TotalDuration += source.Duration;
            return opened;
        }

        /// <summary>
        /// The engine formats of the preset for this source (no video for MP3); returns its estimated size in bytes.
        /// </summary>
        public virtual double FillFormats(Preset preset, VideoCodecPreset codecPreset, ConvertSource source)
        {
            source.FormatFile = new FormatFile { FormatBSTR = preset.FormatFile.Format };
            source.VideoFormat = SettingsBase.CurrentFormat == "MP3" ? null
                : source.Track.OutputVideoFormat ?? OutputPropertiesCalcBase.OutputFormatVideo(preset, source.Track.VideoFormat);
            source.AudioFormat = source.Track.OutputAudioFormat ?? OutputPropertiesCalcBase.OutputFormatAudio(preset, source.Track.AudioFormat);
            if (source.VideoFormat != null && codecPreset != null && codecPreset.PassCount > 0)
                source.VideoFormat.PassCount = codecPreset.PassCount;
            source.Track.OutputVideoFormat = source.VideoFormat;
            source.Track.OutputAudioFormat = source.AudioFormat;
            TimeSpan duration = MicroSecsToTimeSpanConverter.Convert(source.Duration);
            return SettingsBase.FileSize(source.AudioFormat, source.VideoFormat?.Bitrate ?? 0, duration);
        }
    }
}
