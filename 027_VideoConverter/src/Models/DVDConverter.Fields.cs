using System.Collections.Generic;
using System.IO;
using System.Text;
using Common.Presets;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;

namespace VideoConverter.Models
{
    public partial class DVDConverter
    {
        private readonly List<MediaSource> _openedSources = new List<MediaSource>();
        private int _slideShowWidth;
        private int _slideShowHeight;

        /// <summary>
        /// Gives the menu every track (a video resized to the DVD frame at the DVD frame rate, branded when the licence
        /// asks for it), the DVD formats and the menu wizard, and starts writing the disc; a path with non-ASCII
        /// characters is built in the temp folder.
        /// </summary>
        private void CreateDVD()
        {
            Preset preset = _DVDSettings.LoadPreset();
            var transforms = new DVDTransformQueueGenerator(_DVDSettings);
            foreach (var track in Tracks)
            {
                var source = new ConvertSource { Track = track, Name = track.Title };
                MediaSource media = track is SlideShowTrack ? (MediaSource)OpenEditedSource((SlideShowTrack)track, preset) : OpenSource(source);
                if (track.MediaSource == null)
                    _openedSources.Add(media);
                if (track is IVideoTrack video)
                    transforms.SetTransforms(media, video);
                _DVDMenu.AddSource(AddBranding(source, media), track.Title);
            }
            _DVDMenu.SetTempDirectory(_tmpDVDPath);
            // Menu index 4 is wizard 3 without chapters.
            _DVDMenu.Wizard = _DVDSettings.MenuIndex == 4 ? 3 : _DVDSettings.MenuIndex;
            _DVDMenu.ChapterTime = _DVDSettings.MenuIndex == 4 ? 0 : (long)DVDSettings.DVDMenuChapterTime;
            _DVDMenu.SetFormatVideo(_DVDSettings.VideoFormat);
            _DVDMenu.SetFormatAudio(_DVDSettings.AudioFormat);
            _DVDMenu.SetFormatVideoMenu(_DVDSettings.MenuVideoFormat);
            _DVDMenu.LoopEnabled = _DVDSettings.Loop ? 1 : 0;
            _DVDMenu.ReturnToMenuAfterTitle = 0;
            _DVDMenu.TextCaption = Path.GetFileName(SourceQueue[0].Name);
            _DVDIntTemp = SourceQueue[0].OutputPath.Length != Encoding.UTF8.GetByteCount(SourceQueue[0].OutputPath);
            _DVDMenu.Save(_DVDIntTemp ? _DVDPath : SourceQueue[0].OutputPath);
            SourceQueue[0].State = OperationState.Converting;
            StateChangedCall(0);
        }

        private void CloseURLTrackMediaSources()
        {
            foreach (var source in _openedSources)
                source.Close();
            _openedSources.Clear();
        }

        /// <summary>
        /// Takes the branding transforms off the tracks' own sources.
        /// </summary>
        private void RestoreTransformDeleteIntervals()
        {
            foreach (var track in Tracks)
                track.MediaSource?.SetTrackTransform((int)MSS_TRACK_TYPE.MST_VIDEO, 0, null);
        }
    }
}
