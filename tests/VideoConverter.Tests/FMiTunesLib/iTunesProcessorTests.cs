using System;
using System.IO;
using FMiTunesLib;
using Xunit;

namespace VideoConverter.Tests.FMiTunesLib
{
    [Collection("Serial")]
    public class iTunesProcessorTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "clip-" + Guid.NewGuid().ToString("N") + ".mp4");
        private readonly iTunesProcessor _processor = new iTunesProcessor();

        public iTunesProcessorTests()
        {
            File.WriteAllBytes(_file, new byte[16]);
            Assert.Equal(State.ErrorCode.ALL_RIGHT, _processor.initialize());
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void TrackAddedToAPlaylistIsListedUnderIt()
        {
            Assert.Equal(State.ErrorCode.ALL_RIGHT, _processor.createPlaylist("Videos"));
            Assert.Equal(State.ErrorCode.ALL_RIGHT, _processor.addTrack(_file, "Videos"));

            string[] names = null;
            Assert.Equal(State.ErrorCode.ALL_RIGHT, _processor.getTrackNames("Videos", ref names));
            Assert.Equal(new[] { Path.GetFileNameWithoutExtension(_file) }, names);

            var properties = new TrackProperties();
            Assert.Equal(State.ErrorCode.ALL_RIGHT, _processor.getTrackProperties(names[0], ref properties));
            Assert.Equal(_file, properties.Location);

            Assert.Equal(State.ErrorCode.ALL_RIGHT, _processor.deleteTrack(names[0]));
            Assert.Equal(State.ErrorCode.ALL_RIGHT, _processor.getTrackNames("Videos", ref names));
            Assert.Empty(names);
        }

        [Fact]
        public void FailuresAreReportedAsCodes()
        {
            Assert.Equal(State.ErrorCode.CAN_NOT_FIND_PLAYLIST, _processor.addTrack(_file, "Missing"));
            Assert.Equal(State.ErrorCode.CAN_NOT_ADD_TRACK, _processor.addTrack(_file + ".gone"));
            Assert.Equal(State.ErrorCode.CAN_NOT_FIND_TRACK, _processor.deleteTrack("Missing"));
            // The library playlist is no user playlist, so it cannot be deleted.
            Assert.Equal(State.ErrorCode.CAN_NOT_DELETE_PLAYLIST, _processor.deletePlaylist("Library"));

            _processor.freeITunesLib();
            Assert.Equal(State.ErrorCode.CAN_NOT_ADD_TRACK, _processor.addTrack(_file));
        }
    }
}
