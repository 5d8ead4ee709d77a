using System.Collections.Generic;
using System.Linq;
using Common.Presets;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The conversion presets the program knows, by group (MP4, WebM, DVD, ...).
    /// </summary>
    public static class Presets
    {
        private static readonly List<Preset> _presets = new List<Preset>
        {
            Mp4Preset("MP4 HD 720p", 1280, 720, 2500000),
            Mp4Preset("MP4 480p", 854, 480, 1200000)
        };

        public static List<Preset> PresetsByGroup(string groupName)
        {
            return _presets.Where(p => p.GroupName == groupName).ToList();
        }

        /// <summary>
        /// H.264/AAC in MP4, the source's size kept within width x height.
        /// </summary>
        private static Preset Mp4Preset(string name, int width, int height, int videoBitrate)
        {
            var preset = new Preset { Name = name, GroupName = "MP4" };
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
