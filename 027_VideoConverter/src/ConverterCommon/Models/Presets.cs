using System.Collections.Generic;
using System.Linq;
using Common.CodecProfiles;
using Common.Presets;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The conversion presets the program knows, by group (MP4, WebM, DVD, ...).
    /// </summary>
    public static class Presets
    {
        /// <summary>
        /// The codec's name as the rows show it, e.g. "ac3" -> "AC3".
        /// </summary>
        public static string AudioCodecToString(string codec)
        {
            return codec?.ToUpperInvariant();
        }

        /// <summary>
        /// The encoders' limits; no codec table is in the tree, so the preset editor keeps its own (null).
        /// </summary>
        public static VideoCodecManager VideoCodecManager { get; set; }

        /// <summary>
        /// The codecs the presets name, by CUID.
        /// </summary>
        public static Dictionary<string, CodecProfile> CodecProfiles { get; } = new Dictionary<string, CodecProfile>
        {
            { "H264", new CodecProfile { CUID = "H264", CodecSTR = "libx264" } },
            { "MPEG4", new CodecProfile { CUID = "MPEG4", CodecSTR = "mpeg4" } },
            { "WMV2", new CodecProfile { CUID = "WMV2", CodecSTR = "wmv2" } },
            { "MPEG2", new CodecProfile { CUID = "MPEG2", CodecSTR = "mpeg2video" } },
            { "H263", new CodecProfile { CUID = "H263", CodecSTR = "h263" } },
            { "FLV1", new CodecProfile { CUID = "FLV1", CodecSTR = "flv" } },
            { "VP8", new CodecProfile { CUID = "VP8", CodecSTR = "libvpx" } },
            { "THEORA", new CodecProfile { CUID = "THEORA", CodecSTR = "libtheora" } }
        };

        public static GroupProfileCollection GroupProfiles { get; } = new GroupProfileCollection(new List<GroupProfile>
        {
            new GroupProfile
            {
                Name = "MP4",
                CodecProfiles = { new CodecProfileInGroup { CUID = "H264", Name = "H.264", Extension = "mp4", UserPresetEnable = true } }
            }
        });

        private static readonly List<Preset> _presets = new List<Preset>
        {
            Mp4Preset("MP4 HD 720p", 1280, 720, 2500000),
            Mp4Preset("MP4 480p", 854, 480, 1200000),
            Mp4Preset("YouTube HD 720p", 1280, 720, 2500000, "Youtube"),
            NewPreset("AVI", "AVI 480p", "avi", "MPEG4", 854, 480, 1200000, "MP3", 128000),
            NewPreset("WMV", "WMV 480p", "wmv", "WMV2", 854, 480, 1200000, "WMA", 128000),
            NewPreset("MP3", "MP3 192 Kbps", "mp3", null, 0, 0, 0, "MP3", 192000),
            NewPreset("MPG", "MPEG-2 480p", "mpg", "MPEG2", 720, 480, 4000000, "MP2", 192000),
            NewPreset("3GP", "3GP 176x144", "3gp", "H263", 176, 144, 200000, "AAC", 64000),
            NewPreset("MKV", "MKV HD 720p", "mkv", "H264", 1280, 720, 2500000, "AAC", 128000),
            NewPreset("FLV", "FLV 480p", "flv", "FLV1", 854, 480, 800000, "MP3", 128000),
            NewPreset("SWF", "SWF 480p", "swf", "FLV1", 854, 480, 800000, "MP3", 128000),
            NewPreset("HTML5", "H.264 480p", "mp4", "H264", 854, 480, 1200000, "AAC", 128000),
            NewPreset("WebM", "WebM 480p", "webm", "VP8", 854, 480, 1200000, "VORBIS", 128000),
            NewPreset("OGG", "Ogg Theora 480p", "ogv", "THEORA", 854, 480, 1200000, "VORBIS", 128000),
            Mp4Preset("Sony PSP", 480, 272, 768000, "Sony"),
            Mp4Preset("Xbox 720p", 1280, 720, 2500000, "Xbox"),
            Mp4Preset("Samsung Galaxy 720p", 1280, 720, 2500000, "Samsung"),
            Mp4Preset("Android 720p", 1280, 720, 2500000, "Android"),
            Mp4Preset("iPhone 720p", 1280, 720, 2500000, "Apple"),
            Mp4Preset("Nokia 640x360", 640, 360, 800000, "Nokia"),
            Mp4Preset("BlackBerry 480x360", 480, 360, 800000, "BlackBerry")
        };

        public static List<Preset> PresetsByGroup(string groupName)
        {
            return _presets.Where(p => p.GroupName == groupName).ToList();
        }

        /// <summary>
        /// H.264/AAC in MP4, the source's size kept within width x height.
        /// </summary>
        private static Preset Mp4Preset(string name, int width, int height, int videoBitrate, string groupName = "MP4")
        {
            return NewPreset(groupName, name, "mp4", "H264", width, height, videoBitrate, "AAC", 128000);
        }

        /// <summary>
        /// The container of the extension with these codecs (no video codec: audio only), the source's size kept
        /// within width x height.
        /// </summary>
        private static Preset NewPreset(string groupName, string name, string extension, string videoCodec, int width, int height,
            int videoBitrate, string audioCodec, int audioBitrate)
        {
            var preset = new Preset { Name = name, GroupName = groupName };
            preset.FormatFile.Format = extension;
            preset.FormatFile.Extension = extension;
            preset.Video.CodecProfile = videoCodec;
            preset.Video.FrameRect.Width.Max = width;
            preset.Video.FrameRect.Height.Max = height;
            preset.Video.Bitrate.Value = videoBitrate;
            preset.Video.FrameRate.Max = 30;
            preset.Audio.CodecSTR = audioCodec;
            preset.Audio.Bitrate.Value = audioBitrate;
            preset.Audio.SampleRate.Value = 44100;
            preset.Audio.Channels.Value = 2;
            return preset;
        }

        public static IEnumerable<string> PresetGroupNames()
        {
            return _presets.Select(p => p.GroupName).Distinct();
        }
    }
}
