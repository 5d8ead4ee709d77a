using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using AxPlayerMSLib;
using FMMediaSourceLib;
using PlayerLib;
using Xunit;

namespace VideoConverter.Tests.PlayerLib
{
    /// <summary>
    /// The player's seek queue, run without the ActiveX control or a display: the control is a
    /// subclass whose calls are recorded.
    /// </summary>
    public class PlayerSeekTests
    {
        private class RecordingControl : AxPlayerMS
        {
            public List<long> Seeks;
            public bool RejectSeeks;
            public int Plays;

            public override byte LoadState { get { return (byte)global::PlayerLib.LoadState.Loaded; } set { } }
            public override byte PlayState { get { return (byte)global::PlayerLib.PlayState.Pause; } set { } }
            public override bool Open(object pSourceVideo, long rtPos) { return true; }
            public override bool GetCurrentTimeFrame(ref long start, ref long stop, ref long now) { return false; }
            public override bool Play() { Plays++; return true; }
            public override bool SceneSearchStart() { return true; }
            public override bool SceneSearchStop() { return true; }

            public override bool SeekTo(long rtPos)
            {
                Seeks.Add(rtPos);
                return !RejectSeeks;
            }
        }

        private readonly RecordingControl _control = (RecordingControl)FormatterServices.GetUninitializedObject(typeof(RecordingControl));
        private readonly Player _player;

        /// <summary>
        /// Player's field initializers run before the WinForms base constructor, which needs a
        /// display and fails here; the seek logic does not use what that constructor sets up.
        /// </summary>
        public PlayerSeekTests()
        {
            _player = (Player)FormatterServices.GetUninitializedObject(typeof(Player));
            try
            {
                typeof(Player).GetConstructor(Type.EmptyTypes).Invoke(_player, null);
            }
            catch (TargetInvocationException)
            {
            }
            _control.Seeks = new List<long>();
            _player.player = _control;
            var source = new MediaSource();
            source.DurationOriginal = 10000000;
            Assert.True(_player.Open(source));
        }

        private void ControlReportsSeekDone()
        {
            typeof(Player).GetMethod("fmplayer_StatusChange", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_player, new object[] { _control, new _DPlayerMSEvents_StatusChangeEvent((int)StateType.SeekStepState, 0) });
        }

        [Fact]
        public void SeeksAskedDuringASeekCollapseIntoTheLastOne()
        {
            _player.SeekTo(TimeSpan.FromSeconds(2));
            _player.SeekTo(TimeSpan.FromSeconds(3));
            _player.SeekTo(TimeSpan.FromSeconds(5));

            Assert.True(_player.IsSeeking);
            Assert.Equal(new long[] { 2000000 }, _control.Seeks);

            ControlReportsSeekDone();
            Assert.Equal(new long[] { 2000000, 5000000 }, _control.Seeks);

            ControlReportsSeekDone();
            Assert.False(_player.IsSeeking);
            Assert.Equal(TimeSpan.FromSeconds(5), _player.CurrentTime);
        }

        [Fact]
        public void SeekAskedDuringASceneSearchIsSentWhenTheSearchEnds()
        {
            Assert.True(_player.SceneSearchStart());
            _player.SeekTo(TimeSpan.FromSeconds(2));
            Assert.Empty(_control.Seeks);

            typeof(Player).GetMethod("fmplayer_StatusChange", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_player, new object[] { _control, new _DPlayerMSEvents_StatusChangeEvent((int)StateType.SeekStepState, (int)StopType.SceneSearch) });

            Assert.False(_player.IsSearching);
            Assert.Equal(new long[] { 2000000 }, _control.Seeks);
        }

        [Fact]
        public void RejectedSeekFreesThePlayerAndStillPlays()
        {
            _control.RejectSeeks = true;

            Assert.True(_player.Play(TimeSpan.FromSeconds(20)));

            Assert.Equal(new long[] { long.MaxValue }, _control.Seeks);
            Assert.False(_player.IsSeeking);
            Assert.Equal(1, _control.Plays);
        }
    }
}
