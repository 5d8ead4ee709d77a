using System;
using Common.Tools;
using ConverterCommon.Models;
using Microsoft.Win32;
using VideoConverter.ViewModels;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class SettingsTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");

        private class PresetEditor : VideoUserPresetViewModel
        {
            public PresetEditor(IOptions options) : base(false, false, null, options, null)
            {
            }

            public void Save() => SaveInternal();
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        [Fact]
        public void UserPresetEditorShowsThePresetAndWritesTheChosenSizeAndBitrate()
        {
            var mp4 = global::ConverterCommon.Models.Presets.PresetsByGroup("MP4")[0];
            var editor = new PresetEditor(new Options(new Regedit(_path)));

            var userPreset = editor.CreateUserPreset(mp4);

            Assert.Equal(new[] { "H.264" }, editor.VideoCodecCollection);
            Assert.Equal(editor.FrameSizeCollection.IndexOf(global::Common.QuavaLia.CustomPresetSizeUpTo), editor.FrameSizeIndex);
            Assert.Equal("1280x720", editor.Width + "x" + editor.Height);
            Assert.Equal(2500, editor.VideoBitrate);

            editor.FrameSizeIndex = editor.FrameSizeCollection.IndexOf("640 x 360");
            editor.VideoBitrate = 900;
            editor.PresetName = "My MP4";
            editor.Save();

            Assert.Equal("My MP4", userPreset.Name);
            Assert.Equal("H264", userPreset.Video.CodecProfile);
            Assert.Equal(900000, userPreset.Video.Bitrate.Value);
            Assert.Equal(new[] { 640, 360, 0, 0 }, new[] { userPreset.Video.FrameRect.Width.Value, userPreset.Video.FrameRect.Height.Value,
                userPreset.Video.FrameRect.Width.Max, userPreset.Video.FrameRect.Height.Max });
            Assert.Equal(1280, mp4.Video.FrameRect.Width.Max);
        }
    }
}
