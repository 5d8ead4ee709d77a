using System;
using System.Reflection;
using System.Runtime.Serialization;
using RalreRia;
using Xunit;

namespace VideoConverter.Tests.RalreRia
{
    public class AudioProfileTests
    {
        /// <summary>
        /// Runs AudioProfile's own constructor; without WMVCore.dll only its last step, the WMA codecs, fails.
        /// </summary>
        private static AudioProfile Create()
        {
            var profile = (AudioProfile)FormatterServices.GetUninitializedObject(typeof(AudioProfile));
            try
            {
                typeof(AudioProfile).GetConstructor(Type.EmptyTypes).Invoke(profile, null);
            }
            catch (TargetInvocationException e) when (e.InnerException is DllNotFoundException || e.InnerException is EntryPointNotFoundException)
            {
            }
            return profile;
        }

        [Theory]
        [InlineData("FLV", "flv", "MP3", new[] { 11025, 22050, 44100 })]
        [InlineData("MP4", "mp4", "MP3", new[] { 16000, 22050, 24000, 32000, 44100, 48000 })]
        [InlineData("SWF", "swf", "", new[] { 11025, 22050, 44100 })]
        [InlineData("BD", "", "", new[] { 48000 })]
        [InlineData("NOSUCHGROUP", "", "", new int[0])]
        public void FilterOffersTheSampleRatesOfTheChosenGroupAndFormat(string group, string format, string codec, int[] rates)
        {
            var profile = Create();
            profile.SetDefaultProperties();
            profile.Group = group;
            profile.Format = format;
            profile.CodecsName = codec;

            Assert.True(profile.SetFilter());

            Assert.Equal(rates, profile.GetSamplePerSec());
        }

        [Fact]
        public void AnyBitrateCodecShowsOnlyItsBandEdgeUnlessGuiViewIsChosen()
        {
            var profile = Create();
            profile.SetDefaultProperties();
            profile.Group = "MP4";
            profile.Format = "mp4";
            profile.CodecsName = "AAC";
            profile.Channels = 2;
            profile.SamplePerSec = 44100;

            profile.SetFilter();
            Assert.Equal(new[] { 529200 }, profile.GetBytesPerSec());

            profile.GUIView = 1;
            profile.SetFilter();
            Assert.Equal(new[] { 96000, 128000, 160000, 240000, 320000, 448000 }, profile.GetBytesPerSec());
            Assert.True(profile.isAnyBitrate("libfaac"));
            Assert.True(profile.isLossless("flac"));
            Assert.False(profile.isLossless("libmp3lame"));
        }

        [Fact]
        public void StereoVorbisAt48000OffersTheBitratesOfItsBand()
        {
            var profile = Create();
            profile.SetDefaultProperties();
            profile.Group = "OGG";
            profile.Format = "ogg";
            profile.CodecsName = "Vorbis";
            profile.Channels = 2;
            profile.SamplePerSec = 48000;
            profile.GUIView = 1;

            profile.SetFilter();
            Assert.Equal(new[] { 160000, 240000, 320000, 448000 }, profile.GetBytesPerSec());
        }
    }
}
