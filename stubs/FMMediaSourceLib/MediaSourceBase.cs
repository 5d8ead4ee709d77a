// Stand-in for the engine's FMMediaSourceLib COM library: what every media source keeps; a file's streams are read by MediaInfo; it decodes no media.
using System.Collections.Generic;
using System.Globalization;
using WelroTo;

namespace FMMediaSourceLib
{
    public class MediaSourceBase
    {
        readonly Dictionary<(int, int), object> _formats = new Dictionary<(int, int), object>();
        readonly Dictionary<(int, int), int> _enabled = new Dictionary<(int, int), int>();
        readonly Dictionary<(int, int), object> _transforms = new Dictionary<(int, int), object>();
        DeleteInterval _deleteInterval;

        public virtual long Duration { get { return DurationOriginal; } }
        public long DurationOriginal { get; set; }
        public FM_ACCELERATION Acceleration { get; set; }
        public string FileName { get; private set; }
        public object FileFormat { get; set; }

        /// <summary>
        /// The files the source reads, in the order it plays them.
        /// </summary>
        public virtual IEnumerable<string> FileNames { get { return FileName == null ? new string[0] : new[] { FileName }; } }

        /// <summary>
        /// Opens an existing file: its video, audio and subtitle streams and its duration as MediaInfo reads them.
        /// </summary>
        public virtual int Open(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
                return 1;
            FileName = fileName;
            using (var info = new global::MediaInfo.DotNetWrapper.MediaInfo())
            {
                if (info.Open(fileName) == 0)
                    return 0;
                DurationOriginal = (long)(Number(Inform(info, "General;%Duration%")) * 1000);
                string[] videos = Streams(info, "Video;%Width%|%Height%|%PixelAspectRatio%|%FrameRate_Num%|%FrameRate_Den%|%FrameRate%|%BitRate%|%Format%");
                for (int i = 0; i < videos.Length; i++)
                {
                    string[] values = videos[i].Split('|');
                    var video = new FormatCodecVideoClass { Bitrate = (int)Number(values[6]), CodecBSTR = values[7] };
                    int aspectX = Number(values[2]) > 0 ? (int)System.Math.Round(Number(values[2]) * 1000) : 1000, aspectY = 1000, divisor = Divisor(aspectX, aspectY);
                    video.InitBySampleAspect((int)Number(values[0]), (int)Number(values[1]), aspectX / divisor, aspectY / divisor);
                    if (Number(values[3]) > 0 && Number(values[4]) > 0)
                    {
                        video.TimeBaseNum = (int)Number(values[4]);
                        video.TimeBaseDen = (int)Number(values[3]);
                    }
                    else
                        video.FrameRate = Number(values[5]);
                    SetTrackCodecFormat(16, i, video);
                }
                string[] audios = Streams(info, "Audio;%SamplingRate%|%Channel(s)%|%BitRate%|%Format%");
                for (int i = 0; i < audios.Length; i++)
                {
                    string[] values = audios[i].Split('|');
                    SetTrackCodecFormat(32, i, new FormatCodecAudioClass
                    {
                        SampleRate = (int)Number(values[0]), Channels = (int)Number(values[1]), Bitrate = (int)Number(values[2]), CodecBSTR = values[3]
                    });
                }
                string[] subtitles = Streams(info, "Text;%Format%");
                for (int i = 0; i < subtitles.Length; i++)
                    SetTrackCodecFormat(64, i, new FormatCodecSubtitleClass());
            }
            return 0;
        }

        static string Inform(global::MediaInfo.DotNetWrapper.MediaInfo info, string template)
        {
            info.Option("Inform", template);
            return info.Inform() ?? string.Empty;
        }

        /// <summary>
        /// One line per stream of the template's kind.
        /// </summary>
        static string[] Streams(global::MediaInfo.DotNetWrapper.MediaInfo info, string template)
        {
            return Inform(info, template + "\\n").Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        static int Divisor(int a, int b) { return b == 0 ? a : Divisor(b, a % b); }

        static double Number(string value)
        {
            double number;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0;
        }

        public virtual void Close() { }
        public void ReleaseInternalData() { }

        /// <summary>
        /// A reader's tracks are changed between Lock and Unlock; Update makes it read them again. The stand-in reads
        /// nothing ahead, so there is nothing to hold or refresh.
        /// </summary>
        public void Lock() { }
        public void Unlock() { }
        public void Update() { }

        public virtual object GetTrackCodecFormat(int trackType, int trackIndex)
        {
            object format;
            return _formats.TryGetValue((trackType, trackIndex), out format) ? format : null;
        }

        public dynamic GetTrackCodecFormat(TrackTypeEnum trackType, int trackIndex) { return GetTrackCodecFormat((int)trackType, trackIndex); }

        public void SetTrackCodecFormat(int trackType, int trackIndex, object format) { _formats[(trackType, trackIndex)] = format; }

        static readonly int[] TrackTypes = { 16, 32, 64, 128 };

        /// <summary>
        /// Track types are bits (video 16, audio 32, subtitle 64, other 128); trackType may combine them.
        /// </summary>
        public int GetTrackCount(int trackType)
        {
            int count = 0;
            foreach (int type in TrackTypes)
                for (int index = 0; (type & trackType) != 0 && GetTrackCodecFormat(type, index) != null; index++)
                    count++;
            return count;
        }

        public void GetTrackIndex(int position, out int trackType, out int trackNumber)
        {
            foreach (int type in TrackTypes)
            {
                int count = GetTrackCount(type);
                if (position < count)
                {
                    trackType = type;
                    trackNumber = position;
                    return;
                }
                position -= count;
            }
            trackType = 0;
            trackNumber = 0;
        }

        public int GetTrackCount(MediaSourceTrackTypes trackType) { return GetTrackCount((int)trackType); }
        public int GetTrackCount(FM_TRACK_TYPE trackType) { return GetTrackCount((int)trackType); }
        public dynamic GetTrackCodecFormat(FM_TRACK_TYPE trackType, int trackIndex) { return GetTrackCodecFormat((int)trackType, trackIndex); }
        public void SetTrackEnabled(FM_TRACK_TYPE trackType, int trackIndex, int enabled) { SetTrackEnabled((int)trackType, trackIndex, enabled); }

        public int GetTrackEnabled(int trackType, int trackIndex)
        {
            int enabled;
            return _enabled.TryGetValue((trackType, trackIndex), out enabled) ? enabled : (GetTrackCodecFormat(trackType, trackIndex) != null ? 1 : 0);
        }

        public void SetTrackEnabled(int trackType, int trackIndex, int enabled) { _enabled[(trackType, trackIndex)] = enabled; }
        public void SetTrackCompressed(int trackType, int trackIndex, int compressed) { }

        public void SetTrackTransform(int trackType, int trackIndex, object transform) { _transforms[(trackType, trackIndex)] = transform; }

        public dynamic GetTrackTransform(int trackType, int trackIndex)
        {
            object transform;
            return _transforms.TryGetValue((trackType, trackIndex), out transform) ? transform : null;
        }

        public void SetSizeBySampleAspect(int width, int height, int sampleAspectX, int sampleAspectY)
        {
            var video = GetTrackCodecFormat(16, 0) as FormatCodecVideo ?? new FormatCodecVideo();
            video.InitBySampleAspect(width, height, sampleAspectX, sampleAspectY);
            SetTrackCodecFormat(16, 0, video);
        }

        public void SetDeleteInterval(object deleteInterval) { _deleteInterval = deleteInterval as DeleteInterval; }
        public DeleteInterval GetDeleteInterval() { return _deleteInterval ?? (_deleteInterval = new DeleteIntervalClass()); }
        public dynamic GetFormat() { return FileFormat; }
    }
}
