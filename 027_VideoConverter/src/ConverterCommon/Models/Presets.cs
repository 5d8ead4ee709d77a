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
        /// The codecs the presets name (H264: the MP4 presets' codec).
        /// </summary>
        public static Dictionary<string, CodecProfile> CodecProfiles { get; } = new Dictionary<string, CodecProfile>
        {
            { "H264", new CodecProfile { CUID = "H264", CodecSTR = "libx264" } }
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
            Mp4Preset("YouTube HD 720p", 1280, 720, 2500000, "Youtube")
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
            var preset = new Preset { Name = name, GroupName = groupName };
            preset.FormatFile.Format = "mp4";
            preset.FormatFile.Extension = "mp4";
            preset.Video.CodecProfile = "H264";
            preset.Video.FrameRect.Width.Max = width;
            preset.Video.FrameRect.Height.Max = height;
            preset.Video.Bitrate.Value = videoBitrate;
            preset.Video.FrameRate.Max = 30;
            preset.Audio.CodecSTR = "AAC";
            preset.Audio.Bitrate.Value = 128000;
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
